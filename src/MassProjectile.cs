/*
 * Simulates and draws many projectiles as plain data objects rather than GameObjects.
 * SpawnProjectile queues a MyProjectile in AllProjectiles. Each Update then plays hit sounds the
 * physics pass queued, hands ProjectilePhysics to MagicThread6.Start whenever the last pass
 * reported finished, RestartThread6 is set, or three frames have passed without a report, and
 * moves and draws every projectile with Graphics.DrawMesh. Each pass aims new projectiles once
 * through CalculateCompensation and ApplyAccuracy, marches a ray through UnitGrid cells with
 * RayCast, bends the flight direction by gravity, applies hits to units or the ground, and removes
 * spent entries. Update and the pass share AllProjectiles and HitSounds under locks, and share
 * delttime, checkamount and CamPos, which Update writes and the pass reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniExtensions.Async;
public class MassProjectile : MonoBehaviour
{

   public string ProjectileName;
    public float MoveSpeed = 10;
    public float GravSpeed = 10;
    public float Accuracy = 0.01f;
    public float Life = 5;
    public int checkamount = 1;
    public bool StickIntoGround;
    public bool RandomSpin;
    public Mesh Mesh;
    public Material Mat;
    public List<MyProjectile> AllProjectiles;
    public bool TestSpawn = false;
    public Transform Cam;
    public AudioClip[] BulletHits;
    public AudioClip[] BulletWizz;
    /// <summary>
    /// Awake needs an enabled camera tagged MainCamera, since Camera.main must be non-null. When
    /// GenerateMesh has entries they are merged into one Mesh that replaces the assigned one.
    /// </summary>
    void Awake()
    {
        Cam = Camera.main.transform;
        HitSounds = new List<SpriteManager.Soldier>();
        if (GenerateMesh.Length > 0)
        {
            List<CombineInstance> combine = new List<CombineInstance>();
            for (int i = 0; i < GenerateMesh.Length; i++)
            {
                CombineInstance ci = new CombineInstance();
                Mesh r = new Mesh();
                r = GenerateMesh[i].GetComponent<MeshFilter>().mesh;
                ci.mesh = r;
                // Each renderer is moved to its grandparent for the read, so localPosition and
                // localRotation are relative to that object, then returned to its parent; its
                // parent must be non-null.
                Transform p = GenerateMesh[i].transform.parent;
                GenerateMesh[i].transform.parent = p.parent;
                Vector3 pos = GenerateMesh[i].transform.localPosition;
                Vector3 scale = GenerateMesh[i].transform.lossyScale;
                Quaternion rotat = GenerateMesh[i].transform.localRotation;
                // The position is scaled by this object's lossyScale per axis while the renderer's
                // own lossyScale becomes the matrix scale; e.g. a local offset (0, 1, 0) under a
                // scale of 2 lands at (0, 2, 0).
                pos.x = pos.x * transform.lossyScale.x;
                pos.y = pos.y * transform.lossyScale.y;
                pos.z = pos.z * transform.lossyScale.z;
                ci.transform = Matrix4x4.TRS(pos, rotat, scale);
                combine.Add(ci);
                GenerateMesh[i].transform.parent = p;
            }
            CombineInstance[] c = combine.ToArray();
            Mesh = new Mesh();
            // mergeSubMeshes true yields a single submesh, so the one Mat draws the whole combined
            // mesh.
            Mesh.CombineMeshes(c, true);
        }
    }
    void Start()
    {
        Rot = transform.rotation;
        rnd = new System.Random();
        // Starts true so the first Update launches a physics pass.
        ThreadFinished = true;
        mhit = new RayHit();
        AllProjectiles = new List<MyProjectile>();
        // Requires an object tagged unitsounds; hit sounds are played through its UnitSoundManage
        // component.
        LocalSounds = (UnitSoundManage)GameObject.FindGameObjectWithTag("unitsounds").GetComponent("UnitSoundManage");
    }
    public class MyProjectile
    {
        public Vector3 StartPosition;
        /// <summary>
        /// Drawn position: Update adds MoveApply to it every frame, and each pass resets it to
        /// RealPosition, so between passes the drawn mesh runs ahead on the last step.
        /// </summary>
        public Vector3 MyPosition;
        public Vector3 RealPosition;
        public Quaternion myrot;
        public Vector3 EurAngle; 
        public Vector3 MyVelocity;
        /// <summary>
        /// Holds the target point until the first pass; from then on it is the flight direction,
        /// and Vector3.zero marks a projectile lying stuck in the ground.
        /// </summary>
        public Vector3 GoalPosition;
        public Vector3 MoveApply;
        public Vector3 LastPos;
        public float Grav;
        public int Damage;
        public CharacterRenderer.CharacterTransform Target;
        public CharacterRenderer.CharacterTransform Self;
        public float timealive;
        public CompanyAI ai;
        public bool Render;
        /// <summary>
        /// True from spawning until the first pass has aimed the projectile.
        /// </summary>
        public bool CalculateDir;
        public float accuracy;
        public Vector3 TargMove;
        /// <summary>
        /// Set only for the first RayCast after aiming, so that ray ignores the shooter's teammates
        /// while later rays do not.
        /// </summary>
        public bool NoTeam;
        public Vector3 RandDr;
    }
    public float FrameDistance;
    RayHit mhit;
    void Update()
    {
        Debug.DrawLine(transform.position, UnitGrid.ActualCenter);
        CamPos = Cam.position;
        // Removing by index while i moves forward skips every other entry, so a frame may play
        // only some of the queued hit sounds and leave the rest for later frames. The physics
        // thread adds to the list, so both hold its lock.
        lock (HitSounds)
        if (HitSounds.Count > 0)
        {
            for (int i = 0; i < HitSounds.Count; i++)
            {
                if (HitSounds[i] != null)
                {
                    LocalSounds.RequestLocalSound(HitSounds[i], BulletHits[(int)(Random.value * (BulletHits.Length - 1))], 0.3f, 0.8f);
                }
                HitSounds.RemoveAt(i);
            }
        }
        delttime = Time.deltaTime;
        Quaternion camrot = Cam.rotation;  
       FrameDistance = delttime * MoveSpeed;
        // The number of points RayCast samples per pass, at least one: with deltaTime 0.02 and
        // MoveSpeed 10 the frame covers 0.2 units, so if UnitGrid.us were 0.05 there would be 4
        // samples. The value is truncated, so any distance under two spacings gives 1.
        checkamount = (int)Mathf.Max(1, FrameDistance / UnitGrid.us);
        if (!ThreadFinished)
        {
            // ttest counts Updates since a pass was started without finishing; on the third one
            // ThreadFinished is forced true so a new pass starts even if the last never reported
            // back.
            ttest++;
            if (ttest > 2)
            {
                ttest = 0;
                ThreadFinished = true;
            }
        }
        if (ThreadFinished || MagicThread6.RestartThread6)
        {
            ThreadFinished = false;
            MagicThread6.RestartThread6 = false;
            MagicThread6.Start(ProjectilePhysics(), true);
            ttest = 0;

        }
        // The physics thread changes the list too, so both hold its lock.
        lock (AllProjectiles)
        for (int i = 0; i < AllProjectiles.Count; i++)
        {
            if (AllProjectiles[i] != null)
            {
                // Stuck projectiles have a zero GoalPosition and are drawn without moving; zero is
                // never assigned, so it stays Vector3.zero.
                if (AllProjectiles[i].GoalPosition != zero)
                {
                    AllProjectiles[i].MyPosition += AllProjectiles[i].MoveApply;
                }

                if (AllProjectiles[i].Render)
                {
                    // A null camera draws in every camera; the last two arguments turn shadow
                    // casting and receiving off.
                    Graphics.DrawMesh(Mesh, AllProjectiles[i].MyPosition, AllProjectiles[i].myrot, Mat, 0, null, 0, null, false, false);
                }
            }
            else
            {
                AllProjectiles.RemoveAt(i);
            }
        }
        if (TestSpawn)
        {
            Vector3 s = transform.position;
            s += transform.forward * 100;

            TestSpawn = false;
        }

    }
    /// <summary>
    /// Goal is a world point here; the next pass turns it into a direction because CalculateDir is
    /// set. Until then myrot faces along the Goal vector itself.
    /// </summary>
    public void SpawnProjectile(Vector3 StartPos,Vector3 Goal, CharacterRenderer.CharacterTransform targ, int Damage, CompanyAI ai,CharacterRenderer.CharacterTransform me, float accuracy,Vector3 TargMove)
    {
        MyProjectile p;
        p = new MyProjectile();
        p.CalculateDir = true;
        p.myrot = Quaternion.LookRotation(Goal);
        p.MyPosition = StartPos;
        p.RealPosition = StartPos;
        p.StartPosition = StartPos;
        p.GoalPosition = Goal;
        p.Target = targ;
        p.LastPos = StartPos;
        p.Damage = Damage;
        p.ai = ai;
        p.Self = me;
        p.accuracy = accuracy;
        p.TargMove = TargMove;
        lock (AllProjectiles) AllProjectiles.Add(p);
    }
    public PartielRender Impact;
    public List<SpriteManager.Soldier> HitSounds;
    public float DamageRadias;
    /// <summary>
    /// Updates counted while a pass is outstanding; reset whenever a pass starts.
    /// </summary>
    int ttest = 0;
    Vector3 tempm;
    Vector3 zero;
    System.Random rnd;
                            Quaternion Rot;
                            Vector3 hf;
    /// <summary>
    /// Samples GridDistance points along Direction spaced UnitGrid.us apart and returns the first
    /// unit found; Hit stays false and HitDude null when none is. A unit is tested only if it is
    /// not ai, has HP above 0, is not ai's teammate when TeamHit is set, and the sample is above
    /// its cell's ground height plus boost.
    /// </summary>
    public static RayHit RayCast(Vector3 StartPosition, Vector3 Direction, int GridDistance,CharacterRenderer.CharacterTransform ai,bool TeamHit)
    {
        RayHit r = new RayHit();
        float t = 999;
        int geo = UnitGrid.GetGridPosition(StartPosition);
        bool ok = false;
        Vector3 linestart = StartPosition;
        for (int i = 0; i < GridDistance; i++)
        {
            if (!r.Hit)
            {
                if (i > 0)
                {
                    linestart = StartPosition + (Direction * (UnitGrid.us * i));
                    geo = UnitGrid.GetGridPosition(linestart);
                }
                // Cell index 0 and the last 100 indices count as outside the grid; such samples
                // are skipped.
                if (geo > 0 && geo < UnitGrid.TheGrid.Length - 100)
                {
                    if (UnitGrid.TheGrid[geo].AllUnits.Count > 0)
                    {
                        for (int ss = 0; ss < UnitGrid.TheGrid[geo].AllUnits.Count; ss++)
                        {
                            if (!r.Hit)
                            {
                                ok = false;
                                if (TeamHit && UnitGrid.TheGrid[geo].AllUnits[ss].Sold.Team == ai.Sold.Team && UnitGrid.TheGrid[geo].AllUnits[ss]!= ai)
                                {
                                    ok = true;
                                }
                                if (UnitGrid.TheGrid[geo].AllUnits[ss] != ai && UnitGrid.TheGrid[geo].AllUnits[ss].Sold.HP > 0 && ok == false &&
                                   linestart.y > UnitGrid.TheGrid[geo].GroundHeight + UnitGrid.TheGrid[geo].GroundBoost)
                                {
                                    float FinalDistance = Vector2.Distance(new Vector2(linestart.x, linestart.z), new Vector2(UnitGrid.TheGrid[geo].AllUnits[ss].Position.x, UnitGrid.TheGrid[geo].AllUnits[ss].Position.z));
                                    // Coarse test: the sample's horizontal distance to the unit is
                                    // under the unit's TrueWidth or under one and a half sample
                                    // spacings.
                                    if (FinalDistance < UnitGrid.TheGrid[geo].AllUnits[ss].Sold.MyMaster.TrueWidth || FinalDistance < UnitGrid.us * 1.5f)
                                    {
                                        Vector2 op1 = (new Vector2(UnitGrid.TheGrid[geo].AllUnits[ss].Position.x, UnitGrid.TheGrid[geo].AllUnits[ss].Position.z) - new Vector2(linestart.x, linestart.z)).normalized;
                                        // The sample is slid along Direction by the cosine between
                                        // Direction's horizontal part and the way to the unit,
                                        // e.g. d = 1 for a unit straight ahead and a level
                                        // unit-length Direction; the fine test then needs the slid
                                        // point within TrueWidth horizontally and below the unit's
                                        // top, its CharacterHeight over the ground.
                                        float d = Vector2.Dot(op1, new Vector2(Direction.x, Direction.z));
                                        linestart = linestart + (Direction * d);
                                        FinalDistance = Vector2.Distance(new Vector2(linestart.x, linestart.z), new Vector2(UnitGrid.TheGrid[geo].AllUnits[ss].Position.x, UnitGrid.TheGrid[geo].AllUnits[ss].Position.z));
                                        float de = UnitGrid.TheGrid[geo].AllUnits[ss].Sold.MyMaster.CharacterHeight + UnitGrid.TheGrid[geo].GroundHeight + UnitGrid.TheGrid[geo].GroundBoost;
                                        if (linestart.y < de && FinalDistance < UnitGrid.TheGrid[geo].AllUnits[ss].Sold.MyMaster.TrueWidth)
                                        {
                                            // Setting Hit makes every remaining loop step skip, so
                                            // the result is the first qualifying unit met.
                                            r.Hit = true;
                                            r.HitDude = UnitGrid.TheGrid[geo].AllUnits[ss];
                                            r.HitPoint = linestart;
                                        }
                                    }

                                }
                            }
                        }


                    }


                }
                else
                {
                    geo = 100;
                }
            }
        }
        return r;
    }
    bool ThreadFinished;
    UnitSoundManage LocalSounds;
    /// <summary>
    /// Runs as one pass over all projectiles. Items removed with RemoveAt are not matched by a step
    /// back in o, so the item after a removed one waits for the next pass. Every access below is
    /// therefore guarded with o &lt; Count. The pass holds the list's lock, as Update and
    /// SpawnProjectile do.
    /// </summary>
    private IEnumerator ProjectilePhysics()
    {
        float gdst = 0;
        lock (AllProjectiles)
        for (int o = 0; o < AllProjectiles.Count; o++)
        {
            if (AllProjectiles[o] == null)
            {
                AllProjectiles.RemoveAt(o);
            }

            else
            {
                //if out of grid range
                if (Mathf.Abs(AllProjectiles[o].MyPosition.x - UnitGrid.ActualCenter.x) >= (UnitGrid.gs / 2) - 10 ||
                    Mathf.Abs(AllProjectiles[o].MyPosition.z - UnitGrid.ActualCenter.z) >= (UnitGrid.gs / 2) - 10)
                {
                    // Removes projectiles within 10 units of the grid's edge: the grid spans gs
                    // around ActualCenter, so with gs 200 one is dropped once x or z is 90 or more
                    // from the centre.
                    AllProjectiles.RemoveAt(o);
                }
            }
            if (o < AllProjectiles.Count && AllProjectiles[o] != null)
            {
                AllProjectiles[o].Render = true;
                if (AllProjectiles[o].CalculateDir)
                {
                    AllProjectiles[o].NoTeam = true;
                    // Aiming runs once: x and z take the led target point, the 3D offset to it is
                    // normalized, and y is then replaced by CalculateCompensation's launch angle
                    // in radians. ApplyAccuracy renormalizes, so on a level shot an angle of 0.3
                    // turns (1, 0.3, 0) into about (0.96, 0.29, 0), an elevation near atan 0.3.
                    Vector3 aim = CalculateCompensation(AllProjectiles[o].RealPosition, AllProjectiles[o].GoalPosition, AllProjectiles[o].TargMove);
                    AllProjectiles[o].GoalPosition.x = aim.x;
                    AllProjectiles[o].GoalPosition.z = aim.z;
                    AllProjectiles[o].GoalPosition = (AllProjectiles[o].GoalPosition - AllProjectiles[o].RealPosition).normalized;
                    AllProjectiles[o].GoalPosition.y = aim.y;
                    AllProjectiles[o].GoalPosition = ApplyAccuracy(AllProjectiles[o].RealPosition, AllProjectiles[o].GoalPosition, AllProjectiles[o].accuracy);
                    AllProjectiles[o].CalculateDir = false;
                    if (RandomSpin)
                    {
                        // Spin rates per axis fall in [-1, 1): rnd.Next(0, 1000) / 500 gives 0 to
                        // 1.998, offset by -1.
                        AllProjectiles[o].RandDr.y = -1;
                        AllProjectiles[o].RandDr.z = -1;
                        AllProjectiles[o].RandDr.y += rnd.Next(0, 1000) / 500f;
                        AllProjectiles[o].RandDr.z += rnd.Next(0, 1000) / 500f;
                    }
                }
                AllProjectiles[o].timealive += delttime;
                AllProjectiles[o].MyPosition = AllProjectiles[o].RealPosition;
                bool destroyed = false;
                bool nomove = false;
                float goaldist = 999;
                int geo = UnitGrid.GetGridPosition(AllProjectiles[o].MyPosition);
                if (AllProjectiles[o].GoalPosition != zero)
                {
                    Vector3 s = AllProjectiles[o].MyPosition;
                    // The ray starts at the current position and covers checkamount samples ahead
                    // of it; NoTeam is cleared right after, so only this first ray skips
                    // teammates.
                    mhit = RayCast(s, AllProjectiles[o].GoalPosition, checkamount, AllProjectiles[o].Self, AllProjectiles[o].NoTeam);
                    AllProjectiles[o].NoTeam = false;
                    // MoveApply is one frame's step, the same amount Update adds to MyPosition
                    // each frame until the next pass.
                    AllProjectiles[o].MoveApply = AllProjectiles[o].GoalPosition * MoveSpeed * delttime;



                            AllProjectiles[o].RealPosition = AllProjectiles[o].MyPosition + AllProjectiles[o].MoveApply;
                   // Gravity lowers only the direction's y and leaves it unnormalized, so
                   // horizontal speed stays MoveSpeed and vertical speed, y times MoveSpeed, drops
                   // by GravSpeed times delttime per pass: with GravSpeed 10, MoveSpeed 10 and
                   // delttime 0.02, y falls 0.02 and vertical speed 0.2.
                   AllProjectiles[o].GoalPosition.y -= delttime * GravSpeed / MoveSpeed;
                    Vector3 LastState = AllProjectiles[o].RealPosition;

                    if (RandomSpin)
                    {
                        // Euler angles turn at 1000 degrees per second times the rate; values
                        // above 360 wrap to 0.
                        AllProjectiles[o].EurAngle.y += AllProjectiles[o].RandDr.y * delttime * 1000;
                        AllProjectiles[o].EurAngle.z += AllProjectiles[o].RandDr.z * delttime * 1000;
                        if (AllProjectiles[o].EurAngle.y > 360)
                        {
                            AllProjectiles[o].EurAngle.y = 0;
                        }
                        if (AllProjectiles[o].EurAngle.z > 360)
                        {
                            AllProjectiles[o].EurAngle.z = 0;
                        }
           
                        AllProjectiles[o].myrot = Quaternion.Euler(AllProjectiles[o].EurAngle);
                    }
                    else
                    {
                        AllProjectiles[o].myrot = Quaternion.LookRotation(AllProjectiles[o].GoalPosition);
                    }
              
                        geo = UnitGrid.GetGridPosition(AllProjectiles[o].RealPosition);
                    if (mhit.Hit)
                    {
                        AllProjectiles[o].Target = mhit.HitDude;
                    }
                        bool Ghit = false;
                        // A ground hit is a new position below its cell's ground height plus
                        // boost, in a cell inside the grid.
                        if (geo > 0 && geo < UnitGrid.TheGrid.Length - 100 && UnitGrid.TheGrid[geo].GroundHeight + UnitGrid.TheGrid[geo].GroundBoost > AllProjectiles[o].RealPosition.y)
                        {
                            Ghit = true;
                        }
                        if (mhit.Hit || Ghit)
                        {
                        // Damage applies only to a living target whose team differs from the
                        // firing CompanyAI's team; knockback then pushes along the flight
                        // direction with y set to 0.4, skipped for flying units or when Hitforce
                        // is 0 or less.
                        if (mhit.Hit && AllProjectiles[o].Target != null && AllProjectiles[o].Target.Sold.HP > 0)
                        {
                            if (AllProjectiles[o].Target.Sold.Team != AllProjectiles[o].ai.Team)
                            {
                                AllProjectiles[o].Target.Sold.HP -= AllProjectiles[o].Damage;
                                if (AllProjectiles[o].Target.Sold.Flying == false && Hitforce > 0)
                                {
                                    hf = AllProjectiles[o].GoalPosition;
                                    hf.y = 0.4f;
                                    AllProjectiles[o].Target.Sold.MyMaster.ApplyFlyForce(AllProjectiles[o].Target.Sold, hf, Hitforce);
                                }
                                // Shots by the unit the player possesses add to the player's
                                // damage and, on a kill, to the kill count and last-killed name.
                                if (PlayerControl.Posses == true && AllProjectiles[o].Self == PlayerControl.Dude)
                                {
                                    PlayerControl.PlayerDamage += AllProjectiles[o].Damage;
                                    if (AllProjectiles[o].Target.Sold.HP <= 0)
                                    {
                                        PlayerControl.PlayerKill++;
                                        PlayerControl.KillName = AllProjectiles[o].Target.Sold.MyMaster.DisplayedName;
                                    }
                                }
                                AllProjectiles[o].Target.Sold.BleedNow = true;
                                if (BulletHits.Length > 0)
                                {
                                    // The hit sound is only queued here; Update plays it from
                                    // HitSounds.
                                    lock (HitSounds) HitSounds.Add(AllProjectiles[o].Target.Sold);
                                }
                            }
                            // This sits outside the team test, so the firing company's
                            // EnemiesKilled rises whenever the struck unit ends this step at 0 HP
                            // or below.
                            if (AllProjectiles[o].Target.Sold.HP <= 0)
                            {
                                AllProjectiles[o].ai.EnemiesKilled++;
                            }

                        }
                        // A projectile sticks only when StickIntoGround is set, at most 2000
                        // projectiles exist and no unit was struck; otherwise it is removed.
                        // Explosion runs first because it reads the projectile at index o.
                        if (!StickIntoGround || AllProjectiles.Count > 2000 || mhit.HitDude != null)
                        {


                            destroyed = true;

                            Explosion(AllProjectiles[o].RealPosition, AllProjectiles[o].Damage, AllProjectiles[o].ai.Team,o);
                            AllProjectiles.RemoveAt(o);
                        }
                        else
                        {
                            // No unit was struck on this branch, so the ground test passed and geo
                            // is a valid cell; the projectile rests 0.5 above the ground and a
                            // zero GoalPosition marks it stuck.
                            AllProjectiles[o].GoalPosition = zero;
                            AllProjectiles[o].RealPosition.y = UnitGrid.TheGrid[geo].GroundHeight + UnitGrid.TheGrid[geo].GroundBoost + 0.5f;
                            AllProjectiles[o].MyPosition = AllProjectiles[o].RealPosition;

                        }
                        }

                     // Index o may have been removed above, so it is checked before writing.
                     if (o < AllProjectiles.Count)
                    {
                        AllProjectiles[o].LastPos = LastState;
                    }
                }



                // A projectile whose new position falls outside the grid explodes and is removed.
                if (geo > 0 && geo < UnitGrid.TheGrid.Length - 100)
                {

                }
                else
                {
                    destroyed = true;

                    Explosion(AllProjectiles[o].RealPosition, AllProjectiles[o].Damage, AllProjectiles[o].ai.Team,o);
                    AllProjectiles.RemoveAt(o);
                }
                if (StickIntoGround && o < AllProjectiles.Count)
                {
                    if (AllProjectiles[o].GoalPosition == zero)
                    {
                        // grav equals RealPosition because GoalPosition is zero here; the stuck
                        // projectile follows the interpolated ground and is removed, with
                        // Explosion, once more than 40 units from the camera.
                        geo = UnitGrid.GetGridPosition(AllProjectiles[o].RealPosition);
                        
                        Vector3 grav = AllProjectiles[o].RealPosition - AllProjectiles[o].GoalPosition;
                        AllProjectiles[o].RealPosition.y = GetGroundHeight(grav, geo);
                        AllProjectiles[o].MyPosition = AllProjectiles[o].RealPosition;
                        float Dist = Vector3.Distance(CamPos, AllProjectiles[o].MyPosition);
                        if (Dist > 40)
                        {
                            Explosion(AllProjectiles[o].RealPosition, AllProjectiles[o].Damage, AllProjectiles[o].ai.Team,o);
                            AllProjectiles.RemoveAt(o);
                            destroyed = true;
                        }
                    }
                   
                }
                if (!destroyed)
                {
                    // Projectiles older than Life are removed without Explosion, stuck ones
                    // included unless already removed by distance.
                    if (AllProjectiles[o].timealive > Life)
                    {

                        AllProjectiles.RemoveAt(o);
                    }
                }


            }
        }
        // Marks the pass done so the next Update starts another; the single yield ends the
        // coroutine.
        ThreadFinished = true;
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Smooths the ground under Position: starting from the cell's height and boost, it lerps
    /// toward each of the eight Connections with weight 1 - min(1, horizontal distance /
    /// UnitGrid.us), so a neighbour 0.25 spacings away pulls 75% of the way. Heights differing by 2
    /// or more are not blended, boost always is, and later neighbours act on the already blended
    /// value. Grid index 0 returns its plain height without boost.
    /// </summary>
    private float GetGroundHeight(Vector3 Position, int GridPoint)
    {
        float height = UnitGrid.TheGrid[GridPoint].GroundHeight;
        if (GridPoint != 0)
        {
            float boost = UnitGrid.TheGrid[GridPoint].GroundBoost;
            for (int j = 0; j < 8; j++)
            {
                // The neighbour's Position.x and Position.y serve as x and z, paired with
                // Position's own y, so the distance is horizontal.
                float h = Vector3.Distance(Position, new Vector3(UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[j]].Position.x, Position.y, UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[j]].Position.y)) / UnitGrid.us;
                h = Mathf.Min(1, h);
                h = 1 - h;
                boost = Mathf.Lerp(boost, UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[j]].GroundBoost, h);
                if (Mathf.Abs(UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[j]].GroundHeight - height) < 2)
                {
                    height = Mathf.Lerp(height, UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[j]].GroundHeight, h);
                }
            }
            height += boost;
        }
        return height;
    }
    /// <summary>
    /// Leads the target by TargMove multiplied by the flight time, distance / MoveSpeed. The
    /// returned y is not a height: it is the lower launch angle from atan((v^2 - sqrt(v^4 - g(g x^2
    /// + 2 h v^2))) / (g x)), slightly raised, or 0.65 when the target is out of reach. Without
    /// gravity it is the straight line's angle, atan(h / x).
    /// </summary>
    private Vector3 CalculateCompensation(Vector3 StartPos, Vector3 Goal,Vector3 TargMove)
    {
        if(GravSpeed > 1)
        {
            // With GravSpeed above 1 the aim point is lowered by 0.3 before any other step.
            Goal.y -= 0.3f;

        }
        float Distance1 = Vector3.Distance(StartPos, Goal);
        // Leads the target by its motion over the flight time: 20 units at MoveSpeed 10 take 2
        // seconds, so a TargMove of (1, 0, 0) shifts the goal 2 units along x.
        Goal += TargMove * (Distance1 / MoveSpeed);
        Vector2 p1 = new Vector2(StartPos.x,StartPos.z);
        Vector2 p2 = new Vector2(Goal.x, Goal.z);
        float XZ = Vector2.Distance(p1, p2);
        float Height = -(StartPos.y - Goal.y);
        float g = Mathf.Abs(GravSpeed);
        float x2 = XZ * XZ;
        float v2 = MoveSpeed * MoveSpeed;
        float v4 = MoveSpeed * MoveSpeed * MoveSpeed * MoveSpeed;
        float Num = 1;
        // A positive Sum means the goal is reachable at this speed. Example: MoveSpeed 10,
        // GravSpeed 10, XZ 5 and Height 0 give Sum 7500, Num 100 - 86.6 = 13.4, Denom 50 and an
        // angle of atan 0.268, about 0.262; the final step raises it to about 0.265.
        float Sum = v4 - g * (g * x2 + 2 * Height * v2);
        float Finval = 0.65f;
        if (Sum > 0)
        {
             Num = (v2 - Mathf.Sqrt(v4 - g * (g * x2 + 2 * Height * v2)));
            float Denom = (g * XZ);

             Finval = g > 0 ? Mathf.Atan(Num / Denom) : Mathf.Atan(Height / XZ);
        }
        

        Goal.y = Finval * ((Finval * 0.05f)+1);


        return Goal;

       

    }
    /// <summary>
    /// Shifts each component of the direction by a uniform amount in [-accuracy/2, accuracy/2) and
    /// renormalizes: accuracy 0.1 moves each by up to 0.05 before normalizing, and 0 leaves the
    /// direction unchanged apart from normalizing.
    /// </summary>
    private Vector3 ApplyAccuracy(Vector3 StartPos, Vector3 Goal,float accuracy)
    {
        float ad = accuracy * 0.5f;

        Goal.x = Goal.x - ad;
        Goal.y = Goal.y - ad;
        Goal.z = Goal.z - ad;
        Goal.x = Goal.x + (accuracy * random());
        Goal.y = Goal.y + (accuracy * random());
        Goal.z = Goal.z + (accuracy * random());
        Goal = Goal.normalized;
        return Goal;

    }
    private float random()
    {
        // Returns a uniform value in [0, 1) from rnd, in steps of one billionth before float
        // rounding.
        float ret = rnd.Next(0, 1000000000);
        ret = ret / 1000000000;
        return ret;
    }
    /// <summary>
    /// Runs only when an Impact effect is set or DamageRadias is positive. Position drops to its
    /// cell's ground plus boost; splash damage then deals full Dam to enemy units in that one cell
    /// within DamageRadias, so units listed in other cells are not reached. AllProjectiles[proj] is
    /// read for knockback direction and shooter, so callers pass a projectile still in the list.
    /// </summary>
    public void Explosion(Vector3 Position,int Dam,int Team,int proj)
    {
        if (Impact || DamageRadias > 0)
        {
            int geo = UnitGrid.GetGridPosition(Position);
            Position.y = UnitGrid.TheGrid[geo].GroundHeight + UnitGrid.TheGrid[geo].GroundBoost;
            if (Impact)
            {
                Impact.SpawnParticle(Position, false, Vector3.Distance(CamPos, Position), zero, Rot);
            }
            if (DamageRadias > 0)
            {
                for (int h = 0; h < UnitGrid.TheGrid[geo].AllUnits.Count; h++)
                {
                    if (UnitGrid.TheGrid[geo].AllUnits[h].Sold.Team != Team)
                    {
                        float distance = Vector3.Distance(UnitGrid.TheGrid[geo].AllUnits[h].Position, Position);
                        if (distance < DamageRadias)
                        {
                            UnitGrid.TheGrid[geo].AllUnits[h].Sold.HP -= Dam;
                            if (UnitGrid.TheGrid[geo].AllUnits[h].Sold.Flying == false && Hitforce > 0)
                            {
                                hf = AllProjectiles[proj].GoalPosition;
                                hf.y = 0.4f;
                                UnitGrid.TheGrid[geo].AllUnits[h].Sold.MyMaster.ApplyFlyForce(UnitGrid.TheGrid[geo].AllUnits[h].Sold, hf, Hitforce);
                            }
                            if (PlayerControl.Posses == true && AllProjectiles[proj].Self == PlayerControl.Dude)
                            {
                                PlayerControl.PlayerDamage += Dam;
                                if (UnitGrid.TheGrid[geo].AllUnits[h].Sold.HP <= 0)
                                {
                                    PlayerControl.PlayerKill++;
                                    PlayerControl.KillName = UnitGrid.TheGrid[geo].AllUnits[h].Sold.MyMaster.DisplayedName;
                                }
                            }


                        }
                    }
                }
            }

        }
    }
    /// <summary>
    /// Result of RayCast: Hit false and HitDude null when nothing was struck.
    /// </summary>
    public class RayHit
    {
        public bool Hit;
        public CharacterRenderer.CharacterTransform HitDude;
        public Vector3 HitPoint;
    }
    public Renderer[] GenerateMesh;
    /// <summary>
    /// Written by Update from Time.deltaTime and read by the physics pass.
    /// </summary>
    float delttime;
    public bool SpriteX;
    public bool SpriteY;
    public bool SpriteZ;
    /// <summary>
    /// Update copies Cam.position here every frame; the pass and Explosion read this copy for
    /// camera distances.
    /// </summary>
    public Vector3 CamPos;



    public AnimationCurve YCurve;
    public float Hitforce;
}
