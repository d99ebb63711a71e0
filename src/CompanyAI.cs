/*
 * Runs one company of soldiers. Start finds the projectile, blood and sound components by tag and
 * splits every other "company" object into enemy and ally lists by Team. It then builds rank
 * marker transforms with AddRank and spawns soldiers onto them with AddAll. Each Update reports
 * crowd-sound counts, picks the nearest enemy company that still has units, chooses to advance,
 * attack or retreat, and moves the company transform. It then makes one pass over the soldiers:
 * the dying get blood, corpse piling on the UnitGrid and a death animation, and the living get
 * muzzle flashes, voice timers and melee or ranged attacks. Soldiers are shared with
 * ThreadedMovement.Units and the CharacterRenderer list, so every spawn adds to both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompanyAI : MonoBehaviour
{
	public bool Render = true;
	public bool AvoidCliffs = true;
	public float Accuracy = 0.1f;
	/// <summary>
	/// Start looks up the object with this tag and takes its MassProjectile component, so a scene
	/// without it leaves Proj unusable.
	/// </summary>
	public string ProjectileTag = "Arrows";
	/// <summary>
	/// Added to the shooter's y to get the point a projectile starts from; the target point gets
	/// the victim company's CharacterHeight added instead.
	/// </summary>
	public float ProjectileStartHeight = 0.3f;
	/// <summary>
	/// Counted through scatterstart: once Update has passed the character lookup more than 10
	/// times, Scatter is switched on and this flag clears itself.
	/// </summary>
	public bool ScatterAtStart;
	private int scatterstart;
	public bool DisableAI;
	public bool LimitAIByDistance;
	public string DisplayedName = "Soldier";
	public int UnitHealth = 100;
	public int UnitDamage = 10;
	/// <summary>
	/// Start overwrites this with UnitDamage, so splash hits always deal the same damage as a
	/// direct hit.
	/// </summary>
	public int SplashDamage = 20;
	/// <summary>
	/// Zero turns splash off. Otherwise each melee hit also damages living non-team soldiers in the
	/// target's grid cell that stand closer than this to the attacker.
	/// </summary>
	public float SplashRange;
	/// <summary>
	/// Read from the defending company. A hit is blocked when a roll in [0,1] exceeds 1 -
	/// BlockChance, so 0.25 blocks about a quarter of the hits on a defender in its AttackIdle
	/// pause.
	/// </summary>
	public float BlockChance;
	public float CounterAttackChance;
	public float VisionRange = 200f;
	/// <summary>
	/// Number of spawn attempts in AddAll. Positions that fail CheckWalkable are skipped, so Units
	/// can end up smaller than this.
	/// </summary>
	public int Amount = 100;
	public float Spacing = 3f;
	public float SpacingRanks = 2f;
	/// <summary>
	/// Slots per rank; AddAll and ReArrange wrap to a new rank after this many. With Amount 100 and
	/// FrontRow 20 that gives ranks 0 to 4, and changing it at runtime triggers ReArrange in
	/// Update.
	/// </summary>
	public int FrontRow = 20;
	public float CharacterWidth = 0.4f;
	public float TrueWidth = 0.6f;
	public float CharacterHeight = 1f;
	public int GridSpaces = 1;
	/// <summary>
	/// Compared on both sides of a fight: an attacker rams when it is more than 1.5 times the
	/// target's weight, and a hit only knocks a target back when HitForce exceeds the target
	/// company's weight.
	/// </summary>
	public float CharacterWeight = 150f;
	public int Team;
	public float HitForce = 1f;
	/// <summary>
	/// Height each corpse adds to its grid cell's GroundBoost. It also sets the pile heights (this
	/// value and twice it) at which a corpse is moved to a lower neighbouring cell.
	/// </summary>
	public float DeadBodyBoost = 0.2f;
	/// <summary>
	/// A soldier above this CurrentSpeed that also outweighs its target keeps moving through the
	/// target instead of stopping to swing.
	/// </summary>
	public float RamSpeedMin = 2f;
	public float RamWidth = 1f;
	public float UnitHeight = 1f;
	public bool ShowGSpace;
	public bool TestPath;
	/// <summary>
	/// FrontRow value at the last rearrangement; Update compares the two to detect changes.
	/// </summary>
	private int lastfront;
	/// <summary>
	/// Spawned soldiers get CheckGround from rcount, which cycles 0 to MaxRays-1, so ground checks
	/// are spread across soldiers.
	/// </summary>
	public int MaxRays = 20;
	public int raycounter;
	private int looptracker;
	private int arrangecounter;
	public LayerMask GroundCollision;
	public float SmoothTurnDist = 20f;
	public int DistanceTurningFrames = 4;
	public float RayInc = 0.5f;
	/// <summary>
	/// acount cycles 0 to MaxAvoids-1 and each soldier keeps the value it was spawned with in
	/// CheckAvoid. A non-fighting soldier with waypoints only starts moving on the frame acount
	/// equals its CheckAvoid, which spreads movement starts over MaxAvoids frames.
	/// </summary>
	public int MaxAvoids = 6;
	public int MaxReArrange = 20;
	public float SquadWalkSpeed = 1f;
	/// <summary>
	/// Capped at 22 in Start. Used as the company's running speed, the speed at which corpses slide
	/// to their rest position, and as part of framemlt.
	/// </summary>
	public float UnitMoveSpeed = 1f;
	public float MinAcceleration = 1.5f;
	public float MaxAcceleration = 6f;
	/// <summary>
	/// Turning is a Lerp toward the facing target with factor MaxTurn * limitmove. With 5 and a
	/// 0.034 cap, a soldier closes at most 17% of the angle each frame.
	/// </summary>
	public float MaxTurn = 5f;
	public float ProximitySpeed = 2f;
	public int MaxUnitWayPoint = 6;
	/// <summary>
	/// Walk toward the movement target at SquadWalkSpeed; RunForward uses UnitMoveSpeed instead.
	/// </summary>
	public bool MoveForward;
	public bool RunForward;
	private bool lastmove;
	public bool Ranged;
	public bool Scatter;
	public bool ScatterMap;
	public bool StayInFormation;
	public bool AttackCompany;
	public bool Defend;
	public bool HoldPosition;
	public bool Cheer;
	private bool lastcheer;
	/// <summary>
	/// Past this distance to EnemyCompany the company runs toward it. Inside it, the company
	/// engages or retreats depending on OutNumer and Cowardice.
	/// </summary>
	public float CompanyAttackRange = 20f;
	/// <summary>
	/// Compared with each soldier's edst. Inside it the soldier stops and swings, and melee damage
	/// is applied.
	/// </summary>
	public float UnitAttackRange = 2f;
	public bool AttackNow;
	public float VisibilityGridRange = 1f;
	public int LocalSearchSpeed = 2;
	public bool FourLegs;
	/// <summary>
	/// Current target company. LastEnemy remembers the one whose CurrentEnemies list holds this
	/// company, so a switch can remove the old entry.
	/// </summary>
	public CompanyAI EnemyCompany;
	private CompanyAI LastEnemy;
	private Vector3 EnemyCompanyPosition;
	private Vector3 EnemyCompanyDirection;
	private GameObject[] All;
	/// <summary>
	/// Enemy company transforms, sorted nearest first each frame. ccount walks this list to skip
	/// companies with no units left.
	/// </summary>
	public List<Transform> Enemys;
	public List<CompanyAI> EnemysAI;
	public List<CompanyAI> Allies;
	public List<CompanyAI> CurrentEnemies;
	private MassProjectile Proj;
	public string CharacterName;
	public GameObject CharacterPrefab;
	public bool DefenseHotKey = true;
	private bool SearchAgain;
	public int WalkAnimId = 1;
	public int RunAnimId = 2;
	public int IdleAnimId;
	public int[] AttackAnimsId;
	public int DeathAnimId;
	public int CheerAnim;
	public int BlockAnimId;
	public int FallAnimId;
	public float IdleAnimationSpeed = 0.3f;
	public float CheerAnimationSpeed = 0.5f;
	public float WalkAnimationSpeed = 1f;
	public float RunAnimationSpeed = 1f;
	public float AttackAnimationSpeed = 1f;
	/// <summary>
	/// Lower bound on attack animation speed. When AttackAnimationSpeed is slower than this, Start
	/// also sets IdleTime = SlowestAttackAnim / AttackAnimationSpeed.
	/// </summary>
	public float SlowestAttackAnim = 1f;
	/// <summary>
	/// Fraction of a one-shot attack animation that must have played before damage lands; 0.6 means
	/// PlayTime / MaxPlay has reached 0.6.
	/// </summary>
	public float AttackTimeDamage = 0.6f;
	/// <summary>
	/// Attack speed is scaled by a factor in [1 - AttackRandomRange, 1]; with 0.1 each swing plays
	/// at 90% to 100% of the base speed.
	/// </summary>
	public float AttackRandomRange = 0.1f;
	public float DeathAnimationSpeed = 1f;
	public float BlockAnimationSpeed = 2f;
	/// <summary>
	/// The company retreats once OutNumer reaches this value and engages while OutNumer stays below
	/// it.
	/// </summary>
	public float Cowardice = 3f;
	/// <summary>
	/// Point the company heads for when it retreats. Without it, a retreating company that is
	/// attacking heads directly away from the enemy.
	/// </summary>
	public Transform MyAllie;
	private bool lastscat;
	public List<Transform> Ranks;
	public List<Vector3> RankPosition;
	/// <summary>
	/// Soldiers still in play. A soldier is removed once its death has been processed, and corpses
	/// that must still slide move to DeadMove.
	/// </summary>
	public List<SpriteManager.Soldier> Units;
	/// <summary>
	/// Corpses still sliding toward their DeadPosition; each is removed and its grid cell freed
	/// once it arrives.
	/// </summary>
	private List<SpriteManager.Soldier> DeadMove;
	public bool RaiseDead;
	private Vector3 middle;
	private Vector3 lastpos;
	private int pcounter;
	private bool Move;
	private bool arrange;
	private Vector3 complastpos;
	private Quaternion complastrot;
	private bool watfrt;
	private bool AddCharacter;
	private int characterslot;
	/// <summary>
	/// Base cooldown after each attack, in scaled seconds. It stays 0 unless the attack animation
	/// is slower than SlowestAttackAnim.
	/// </summary>
	private float IdleTime;
	/// <summary>
	/// Ramps by 0.1 per scaled second while the company moves and is capped at 1. It restarts from
	/// 0 when movement resumes after a stop.
	/// </summary>
	private float timesincestart;
	private float delttime;
	private bool Resettime;
	private bool NoEnemy;
	private int rcount;
	/// <summary>
	/// Avoidance slot counter shared by spawning and Update; see MaxAvoids.
	/// </summary>
	public int acount;
	private int ccount;
	/// <summary>
	/// While set, the next AI pass asks every living soldier to apply its animation offset. The
	/// pass then clears it, so this happens once per trigger: at start and when RunForward changes.
	/// </summary>
	private bool offset;
	public Vector3 SquadForward;
	public Vector3 SquadRight;
	private float frameadd;
	private Quaternion SquadRot;
	private bool startchr;
	public int UnitsLeft;
	public int EnemiesKilled;
	public int UnitsFighting;
	public int UnitsRunning;
	/// <summary>
	/// Frame time capped at 0.034 s so large frame gaps don't make turns jump. movelimited is the
	/// fraction of the real step this cap keeps.
	/// </summary>
	public float limitmove;
	private float movelimited;
	private bool PathFind;
	private int PathId;
	public bool Retreat;
	private int AllieUnitsArea;
	public float OutNumer;
	/// <summary>
	/// Multiplies Time.deltaTime for all company timing and movement.
	/// </summary>
	public float TimeMult;
	public string BloodTag = "blood";
	public string BloodExplodeTag = "bloodsplat";
	public PartielRender BloodParticle;
	public bool NoBlood;
	public PartielRender BloodExplodeParticle;
	public AudioClip SplatSound;
	public bool DisableRendererOnDeath;
	public CharacterRenderer.RendererDisable[] MuzzleFlash;
	public bool UseMuzzle;
	public float FlashTime = 0.05f;
	public float FireRate = 0.2f;
	public int FlashesPerShot = 3;
	public AudioClip[] SwordHits;
	public AudioClip[] SwordBlocks;
	public float LocalSoundRange = 50f;
	public float SwordPitchVar = 0.5f;
	public float HitVolume = 0.7f;
	public float BlockVolume = 1f;
	private UnitSoundManage LocalSounds;
	public AudioClip[] InBattle;
	public AudioClip[] ChargingSounds;
	public AudioClip[] DeathSounds;
	public AudioClip[] Rally;
	public AudioClip[] FireSound;
	public float CheerTime = 4f;
	public float DialogTime = 15f;
	public float FirePitchVar = 0.1f;
	public float BattlePitchVar = 0.2f;
	public float VoicePitchStart = 1f;
	public float BattleVolume = 0.7f;
	public bool DisableMove;
	/// <summary>
	/// A per-frame factor kept in [0.1, 1]. With delttime 0.02, UnitMoveSpeed 1 and ProximitySpeed
	/// 2 it is 1 - 0.02 * 4 = 0.92.
	/// </summary>
	public float framemlt;
	public int RandomMaterialAmount;
	/// <summary>
	/// Negative picks any material in [0, RandomMaterialAmount). Otherwise the pick starts at
	/// material SetRandom * ColorsPerTeam; SetRandom 2 with 3 colours starts at 6.
	/// </summary>
	public int SetRandom = -1;
	public int ColorsPerTeam = 1;
	private bool MoveThreadDone;
	private RaycastHit hit;
	/// <summary>
	/// Never assigned, so it stays (0,0,0). It serves as the prefab spawn point, a "no direction"
	/// test value and a RayPos that GetGroundHeight2 ignores.
	/// </summary>
	private Vector3 zero;
	/// <summary>
	/// While false, Update copies every rank transform's position into RankPosition each frame, and
	/// WaitForFront reads those copies.
	/// </summary>
	private bool UseTransforms;
	public bool LeapTest;
	public int MultipleEnemies;
	private bool notfound;
	/// <summary>
	/// Character names whose prefab has been instantiated, shared by all companies so each prefab
	/// is created once. Every Awake creates a new list.
	/// </summary>
	public static List<string> Instantiated;
	public static bool BattleOver;
	/// <summary>
	/// Set when a soldier of an IsChuck company lands a melee hit on a soldier of another IsChuck
	/// company.
	/// </summary>
	public static bool ChuckError;
	/// <summary>
	/// Soldiers of this company get their HP back to UnitHealth whenever it drops to zero, and
	/// killing them doesn't add to EnemiesKilled.
	/// </summary>
	public bool IsChuck;
	private List<float> LODs;
	/// <summary>
	/// A NoCombat company is left out of every enemy and ally list. Its soldiers are not counted in
	/// UnitsLeft and skip the per-soldier combat block, and CheckWalkable accepts any position for
	/// it.
	/// </summary>
	public bool NoCombat;
	private System.Random rnd;
	/// <summary>
	/// Hits never launch soldiers of this company into the air.
	/// </summary>
	public bool NoFly;
	/// <summary>
	/// Each death in this company decrements InvasionGame.ZombiesRemaining and increments
	/// TotalZombiesKilled.
	/// </summary>
	public bool RemoveZombieCount;

	/// <summary>
	/// Resets the static error flag and the instantiated-prefab list. FireSound defaults to an
	/// empty array so the Length checks in Update work without a null test.
	/// </summary>
	private void Awake()
	{
		this.characterslot = -1;
		CompanyAI.ChuckError = false;
		if (this.FireSound == null)
		{
			this.FireSound = new AudioClip[0];
		}
		CompanyAI.Instantiated = new List<string>();
	}

	/// <summary>
	/// Order matters: the character slot is resolved before the prefab fallback, enemies and allies
	/// are gathered before the first sort, and AddRank must run before AddAll because AddAll reads
	/// the rank transforms.
	/// </summary>
	private void Start()
	{
		this.rnd = new System.Random();
		this.SplashDamage = this.UnitDamage;
		this.LODs = new List<float>();
		this.Proj = (MassProjectile)GameObject.FindGameObjectWithTag(this.ProjectileTag).GetComponent("MassProjectile");
		this.UnitMoveSpeed = Mathf.Min(22f, this.UnitMoveSpeed);
		GameObject tagged = GameObject.FindGameObjectWithTag(this.BloodTag);
		this.BloodParticle = (PartielRender)tagged.GetComponent("PartielRender");
		if (this.NoBlood)
		{
			this.BloodParticle = null;
		}
		tagged = GameObject.FindGameObjectWithTag(this.BloodExplodeTag);
		this.BloodExplodeParticle = (PartielRender)tagged.GetComponent("PartielRender");
		this.IdleTime = 0f;
		// With SlowestAttackAnim 1 and AttackAnimationSpeed 0.5, IdleTime becomes 2. When the
		// attack speed is already fast enough, IdleTime stays 0.
		if (this.AttackAnimationSpeed < this.SlowestAttackAnim)
		{
			this.IdleTime = this.SlowestAttackAnim / this.AttackAnimationSpeed;
		}
		this.startchr = true;
		this.hit = default(RaycastHit);
		this.MoveThreadDone = true;
		this.DeadMove = new List<SpriteManager.Soldier>();
		tagged = GameObject.FindGameObjectWithTag("unitsounds");
		this.LocalSounds = (UnitSoundManage)tagged.GetComponent("UnitSoundManage");
		this.notfound = true;
		if (CharacterRenderer.AllCharacters != null)
		{
			// The loop doesn't stop at a match, so the last renderer with this CharacterName
			// supplies the slot.
			for (int i = 0; i < CharacterRenderer.AllCharacters.Count; i++)
			{
				if (this.CharacterName == CharacterRenderer.AllCharacters[i].CharacterName)
				{
					this.characterslot = i;
					this.notfound = false;
				}
			}
		}
		// When no renderer with this name exists yet, the prefab is instantiated once per name
		// across all companies; Update keeps retrying the lookup while notfound holds.
		if (this.notfound && this.CharacterPrefab)
		{
			bool alreadyInstantiated = false;
			for (int j = 0; j < CompanyAI.Instantiated.Count; j++)
			{
				if (this.CharacterName == CompanyAI.Instantiated[j])
				{
					alreadyInstantiated = true;
				}
			}
			if (!alreadyInstantiated)
			{
				UnityEngine.Object.Instantiate<GameObject>(this.CharacterPrefab, this.zero, this.CharacterPrefab.transform.rotation);
				CompanyAI.Instantiated.Add(this.CharacterName);
			}
		}
		this.frameadd = 1f / (float)this.MaxAvoids;
		CrowdSounds.CheeringMedium = false;
		CrowdSounds.CheeringLoud = false;
		this.offset = true;
		this.All = GameObject.FindGameObjectsWithTag("company");
		for (int k = 0; k < this.All.Length; k++)
		{
			CompanyAI companyAI = (CompanyAI)this.All[k].GetComponent("CompanyAI");
			// Both sides must allow combat. If this company's own object carries the tag, its
			// matching Team puts it in Allies.
			if (!this.NoCombat && !companyAI.NoCombat)
			{
				if (companyAI.Team != this.Team)
				{
					this.Enemys.Add(this.All[k].transform);
					this.EnemysAI.Add(companyAI);
				}
				else
				{
					this.Allies.Add(companyAI);
				}
			}
		}
		// Nearest first, by distance from this company's transform.
		this.Enemys.Sort((Transform p1, Transform p2) => Vector3.Distance(p1.transform.position, base.transform.position).CompareTo(Vector3.Distance(p2.transform.position, base.transform.position)));
		this.timesincestart = 1f;
		this.lastpos = base.transform.position;
		this.middle = base.transform.position;
		this.Units = new List<SpriteManager.Soldier>();
		this.AddRank();
		this.AddAll();
		// Deferred to the first Update, which adds every soldier's transform to the renderer list
		// for characterslot.
		this.AddCharacter = true;
		this.lastfront = this.FrontRow;
	}

	private void Update()
	{
		Vector3 push = new Vector3(0f, 0f, 0f);
		if (this.NoCombat)
		{
			CrowdSounds.UnitsTotal += this.Units.Count;
			CrowdSounds.CheeringFight = true;
		}
		// Retries the renderer lookup each frame until a renderer with CharacterName appears.
		if (this.notfound)
		{
			for (int i = 0; i < CharacterRenderer.AllCharacters.Count; i++)
			{
				if (this.CharacterName == CharacterRenderer.AllCharacters[i].CharacterName)
				{
					this.characterslot = i;
					this.notfound = false;
				}
			}
		}
		// No renderer to draw with yet, so the company does nothing this frame.
		if (this.characterslot < 0)
		{
			return;
		}
		this.MultipleEnemies = 0;
		if (this.ScatterAtStart)
		{
			this.scatterstart++;
			if (this.scatterstart > 10)
			{
				this.Scatter = true;
				this.ScatterAtStart = false;
				this.scatterstart = 0;
			}
		}
		// Rank markers are children of the company, so their world positions change as it moves or
		// turns.
		if (!this.UseTransforms)
		{
			for (int k = 0; k < this.Ranks.Count; k++)
			{
				this.RankPosition[k] = this.Ranks[k].position;
			}
		}
		if (this.TestPath)
		{
			this.PathFind = true;
			this.TestPath = false;
			this.PathId = UnitGrid.ComputePathToTarget(base.transform);
		}
		this.SquadForward = base.transform.forward;
		this.SquadRight = base.transform.right;
		// With Time.deltaTime 0.05 and TimeMult 1: delttime is 0.05, limitmove is capped at 0.034
		// and movelimited is 0.68.
		this.delttime = Time.deltaTime * this.TimeMult;
		this.limitmove = Mathf.Min(0.034f, this.delttime);
		this.movelimited = this.limitmove / this.delttime;
		this.framemlt = Mathf.Max(0.1f, Mathf.Min(1f, 1f - this.delttime * (this.UnitMoveSpeed + 1f + this.ProximitySpeed)));
		// Ranged companies don't add to the fighting count. The counters report last frame's
		// totals and are then zeroed, because the per-soldier pass later in this Update refills
		// them.
		if (!this.Ranged)
		{
			CrowdSounds.UnitsFighting += this.UnitsFighting;
		}
		CrowdSounds.UnitsRunning += this.UnitsRunning;
		CrowdSounds.UnitsTotal += this.UnitsLeft;
		this.UnitsFighting = 0;
		this.UnitsRunning = 0;
		// Only once the menu and renderer are ready. The first press also switches on loud and
		// fight cheering.
		if (InGameMenu.Ready && CharacterRenderer.AllCharacters[this.characterslot].IsComplete && this.DefenseHotKey && Input.GetKeyUp(CustomControl.StartBattle))
		{
			this.Defend = !this.Defend;
			if (this.startchr)
			{
				this.startchr = false;
				CrowdSounds.CheeringLoud = true;
				CrowdSounds.CheeringMedium = false;
				CrowdSounds.CheeringFight = true;
			}
		}
		// Rearranges on a change of FrontRow or Scatter. While moving, waypoints to the current
		// slots are queued before ReArrange when the front row grows, and after it when the front
		// row shrinks.
		if (this.lastfront != this.FrontRow || this.lastscat != this.Scatter)
		{
			this.arrange = true;
			this.lastscat = this.Scatter;
			if (this.MoveForward && this.lastfront < this.FrontRow)
			{
				this.watfrt = false;
				this.WaitForFront();
			}
			this.ReArrange();
			if (this.MoveForward && this.lastfront > this.FrontRow)
			{
				this.watfrt = true;
				this.WaitForFront();
			}
			this.lastfront = this.FrontRow;
		}
		if (InGameMenu.Ready && CharacterRenderer.AllCharacters[this.characterslot].IsComplete)
		{
			if (this.lastcheer != this.Cheer)
			{
				if (this.Cheer)
				{
					CrowdSounds.CheeringMedium = true;
				}
				else
				{
					CrowdSounds.CheeringMedium = false;
				}
				this.lastcheer = this.Cheer;
			}
			// Target selection: ccount indexes the freshly sorted list. A company with no units
			// left moves ccount to the next entry for the following frame, wrapping to 0 at the
			// end; the first company found with units resets ccount and becomes EnemyCompany.
			if (this.Enemys.Count > 0 && InGameMenu.Ready && CharacterRenderer.AllCharacters[this.characterslot].IsComplete)
			{
				this.Enemys.Sort((Transform p1, Transform p2) => Vector3.Distance(p1.transform.position, base.transform.position).CompareTo(Vector3.Distance(p2.transform.position, base.transform.position)));
				CompanyAI companyAI = (CompanyAI)this.Enemys[this.ccount].GetComponent("CompanyAI");
				if (companyAI)
				{
					if (companyAI.UnitsLeft > 0)
					{
						this.EnemyCompany = companyAI;
						this.ccount = 0;
						if (!this.Defend)
						{
							this.AttackCompany = true;
						}
					}
					else if (this.ccount < this.Enemys.Count - 1)
					{
						this.ccount++;
					}
					else
					{
						this.ccount = 0;
					}
				}
			}
			// Outside CompanyAttackRange the company charges unless it is defending; inside it,
			// the company engages or retreats.
			if (this.AttackCompany && this.EnemyCompany)
			{
				this.EnemyCompanyPosition = this.EnemyCompany.transform.position;
				this.EnemyCompanyDirection = Vector3.Normalize(this.EnemyCompany.transform.position - base.transform.position);
				float enemyDistance = Vector3.Distance(base.transform.position, this.EnemyCompany.transform.position);
				// An enemy this close cancels Defend, so the company can't hold back while the
				// enemy is in range.
				if (enemyDistance < this.CompanyAttackRange && this.Defend)
				{
					this.Defend = false;
				}
				if (enemyDistance > this.CompanyAttackRange)
				{
					if (!this.Defend)
					{
						this.Cheer = false;
						this.RunForward = true;
						if (!this.StayInFormation)
						{
							this.Scatter = true;
						}
					}
				}
				else
				{
					// Keeps the enemy's CurrentEnemies list in step: this company is removed from
					// the previous enemy's list and added once to the new one's.
					if (this.EnemyCompany != this.LastEnemy && !this.NoCombat)
					{
						CompanyAI thisCompany = (CompanyAI)base.GetComponent("CompanyAI");
						if (!thisCompany.NoCombat)
						{
							if (this.LastEnemy != null)
							{
								this.LastEnemy.CurrentEnemies.Remove(thisCompany);
							}
							this.LastEnemy = this.EnemyCompany;
							this.EnemyCompany.CurrentEnemies.Add(thisCompany);
						}
					}
					// OutNumer is compared with Cowardice: with Cowardice 3, OutNumer 2.5 engages
					// and 3.5 retreats at a run.
					if (this.OutNumer < this.Cowardice)
					{
						this.Retreat = false;
						this.AttackNow = true;
						this.RunForward = false;
						this.MoveForward = false;
						this.Defend = false;
					}
					else
					{
						this.Retreat = true;
						this.RunForward = true;
						this.MoveForward = true;
					}
					// The enemy has been wiped out, so both companies drop their attack state and
					// this company looks for a new target.
					if (this.EnemyCompany.UnitsLeft <= 0)
					{
						this.Scatter = false;
						this.AttackNow = false;
						this.AttackCompany = false;
						this.EnemyCompany.EnemyCompany = null;
						this.EnemyCompany.AttackNow = false;
						this.EnemyCompany = null;
					}
				}
			}
			// Movement target: 10 units along the company's right by default, the enemy's position
			// when attacking, and MyAllie or a point far behind when retreating.
			if (this.MoveForward || this.RunForward)
			{
				if (this.lastmove != this.RunForward)
				{
					this.offset = true;
					this.lastmove = this.RunForward;
				}
				if (this.Resettime)
				{
					this.timesincestart = 0f;
					this.Resettime = false;
				}
				this.timesincestart += this.delttime * 0.1f;
				this.timesincestart = Mathf.Min(1f, this.timesincestart);
				float speed = this.SquadWalkSpeed;
				if (this.RunForward)
				{
					speed = this.UnitMoveSpeed;
				}
				Vector3 target = base.transform.position + base.transform.right * 10f;
				if (this.AttackCompany)
				{
					target = this.EnemyCompany.transform.position;
				}
				if (this.Retreat)
				{
					if (this.MyAllie)
					{
						target = this.MyAllie.position;
					}
					else if (this.AttackCompany)
					{
						Vector3 toEnemy = this.EnemyCompany.transform.position - base.transform.position;
						// Mirrors the enemy offset 100 times behind the company. An enemy 20 units
						// ahead gives a target 2000 units behind, so a retreat doesn't reach it
						// and stop.
						target = base.transform.position - toEnemy * 100f;
					}
				}
				// MoveTowards never overshoots target, and the step is speed times scaled frame
				// time.
				base.transform.position = Vector3.MoveTowards(base.transform.position, target, speed * Time.deltaTime * this.TimeMult);
			}
			// Marks the next movement start so timesincestart ramps up again from 0.
			if (!this.MoveForward && !this.RunForward)
			{
				this.Resettime = true;
			}
		}
		this.middle = base.transform.position;
		// Any change of company position or rotation makes DrawPaths clear every soldier's
		// GoalReached, which sends idle soldiers back through the movement branch.
		if (this.complastpos != base.transform.position || this.complastrot != base.transform.rotation)
		{
			this.Move = true;
			this.lastpos = this.middle;
			this.complastpos = base.transform.position;
			this.complastrot = base.transform.rotation;
		}
		if (this.Move)
		{
			this.DrawPaths();
		}
		if (this.AddCharacter)
		{
			for (int n = 0; n < CharacterRenderer.AllCharacters.Count; n++)
			{
				if (this.CharacterName == CharacterRenderer.AllCharacters[n].CharacterName)
				{
					this.characterslot = n;
				}
			}
		}
		// An attacking company that isn't defending also puts its enemy into attack mode.
		if (this.AttackCompany && this.EnemyCompany && !this.Defend)
		{
			this.EnemyCompany.AttackCompany = true;
		}
		// One-time registration: each soldier's transform joins the renderer list and starts in
		// the idle animation with its death not yet played.
		if (this.AddCharacter)
		{
			for (int unit = 0; unit < this.Units.Count; unit++)
			{
				CharacterRenderer.AllCharacters[this.characterslot].CharacterRenders.Add(this.Units[unit].Trans);
				this.Units[unit].Trans.Animation = this.IdleAnimId;
				this.Units[unit].Trans.Speed = this.IdleAnimationSpeed;
				this.Units[unit].PlayDeath = true;
			}
			this.AddCharacter = false;
		}
		if (!this.DisableAI && InGameMenu.Ready && CharacterRenderer.AllCharacters[this.characterslot].IsComplete)
		{
			int idleAnim = this.IdleAnimId;
			// Corpses slide toward their DeadPosition at UnitMoveSpeed and play the death
			// animation. Once within 0.001 of that position they free their grid cell and leave
			// DeadMove.
			for (int body = 0; body < this.DeadMove.Count; body++)
			{
				float restDistance = Vector3.Distance(this.DeadMove[body].Trans.Position, this.DeadMove[body].DeadPosition);
				if (restDistance > 0.001f)
				{
					if (this.DeadMove[body].Trans.Animation != this.DeathAnimId)
					{
						this.DeadMove[body].Trans.Animation = this.DeathAnimId;
						this.DeadMove[body].Trans.Loop = false;
						this.DeadMove[body].Trans.Reset = true;
						this.DeadMove[body].Trans.PlayOnce = true;
						this.DeadMove[body].Trans.Speed = this.DeathAnimationSpeed;
						this.DeadMove[body].PlayDeath = false;
					}
					this.DeadMove[body].Trans.Position = Vector3.MoveTowards(this.DeadMove[body].Trans.Position, this.DeadMove[body].DeadPosition, this.UnitMoveSpeed * this.delttime);
				}
				else
				{
					UnitGrid.UnoccupyPosition(this.DeadMove[body].Trans.GridPoint, this.DeadMove[body].Trans, this.GridSpaces);
					this.DeadMove.RemoveAt(body);
				}
			}
			for (int unit = 0; unit < this.Units.Count; unit++)
			{
				// IsChuck soldiers never stay dead; their HP is refilled before the death check.
				if (this.IsChuck && this.Units[unit].HP <= 0)
				{
					this.Units[unit].HP = this.UnitHealth;
				}
				// A soldier still counts as alive while it is flying or off the ground even at
				// zero HP, so launched soldiers die only after they land.
				bool alive = false;
				if (this.Units[unit].HP > 0 || this.Units[unit].Flying || !this.Units[unit].Trans.Grounded)
				{
					alive = true;
				}
				if (this.Units[unit].HP <= 0 && !alive)
				{
					this.Units[unit].Trans.AttackingPlayer = false;
					// PlayDeath guards the one-time death handling below.
					if (this.Units[unit].PlayDeath)
					{
						if (this.Units[unit].InputMove)
						{
							PlayerControl.PlayerDeath++;
						}
						if (this.DisableRendererOnDeath)
						{
							this.Units[unit].Trans.RenderCharacter = false;
						}
						this.Units[unit].Trans.EnableDisabled = false;
						PlayerControl.AiToCommand.Remove(this.Units[unit].Trans);
						Vector3 position = this.Units[unit].Trans.Position;
						this.Units[unit].DeadPosition = this.Units[unit].Trans.Position;
						UnitGrid.UnoccupyPosition(this.Units[unit].Trans.GridPoint, this.Units[unit].Trans, this.GridSpaces);
						// Explosive blood is used when the soldier died on landing, when the last
						// hit took more than half its health (above 50 for UnitHealth 100), or
						// when its renderer is hidden on death.
						if (this.Units[unit].Trans.DeathOnLand || this.Units[unit].LastDamage > (float)this.UnitHealth / 2f || this.DisableRendererOnDeath)
						{
							if (this.BloodExplodeParticle)
							{
								if (this.SplatSound)
								{
									this.LocalSounds.RequestLocalSound(this.Units[unit], this.SplatSound, this.SwordPitchVar, 1f, true, this.VoicePitchStart);
								}
								this.BloodExplodeParticle.SpawnParticle(new Vector3(this.Units[unit].Trans.Position.x + (-0.1f + UnityEngine.Random.value * 0.2f), this.Units[unit].GroundHeight, this.Units[unit].Trans.Position.z + (-0.1f + UnityEngine.Random.value * 0.2f)), true, this.Units[unit].Trans.PlayerDistance, this.Units[unit].Trans.GroundNorm, this.Units[unit].Trans.Rotation);
							}
							else if (this.BloodParticle)
							{
								this.BloodParticle.SpawnParticle(new Vector3(this.Units[unit].Trans.Position.x + (-0.1f + UnityEngine.Random.value * 0.2f), this.Units[unit].GroundHeight, this.Units[unit].Trans.Position.z + (-0.1f + UnityEngine.Random.value * 0.2f)), true, this.Units[unit].Trans.PlayerDistance, this.Units[unit].Trans.GroundNorm, this.Units[unit].Trans.Rotation);
							}
						}
						else if (this.BloodParticle)
						{
							this.BloodParticle.SpawnParticle(new Vector3(this.Units[unit].Trans.Position.x + (-0.1f + UnityEngine.Random.value * 0.2f), this.Units[unit].GroundHeight, this.Units[unit].Trans.Position.z + (-0.1f + UnityEngine.Random.value * 0.2f)), true, this.Units[unit].Trans.PlayerDistance, this.Units[unit].Trans.GroundNorm, this.Units[unit].Trans.Rotation);
						}
						bool sinkIntoPile = false;
						// Corpse piling: on a cell raised by more than DeadBodyBoost, the body
						// moves to the free neighbour with the lowest top whose boost is below the
						// current boost / 1.3. With DeadBodyBoost 0.2 and a cell boost of 0.6, a
						// neighbour needs a boost under about 0.46.
						if (UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost > this.DeadBodyBoost)
						{
							int lowestCell = -1;
							float lowestTop = UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost + UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundHeight;
							for (int c = 0; c < UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].Connections.Length; c++)
							{
								UnitGrid.GridPoint neighbour = UnitGrid.TheGrid[UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].Connections[c]];
								if (!neighbour.Occupied)
								{
									float top = neighbour.GroundBoost + neighbour.GroundHeight;
									if (top < lowestTop && neighbour.GroundBoost < UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost / 1.3f)
									{
										lowestTop = top;
										lowestCell = UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].Connections[c];
									}
								}
							}
							if (lowestCell != -1)
							{
								UnitGrid.GridPoint lowest = UnitGrid.TheGrid[lowestCell];
								// A grid point's Position holds world x in x and world z in y. The
								// random offset of up to 1 unit on each axis keeps bodies in one
								// cell from stacking exactly.
								this.Units[unit].Trans.Position = new Vector3(lowest.Position.x + UnityEngine.Random.value, lowest.GroundHeight + lowest.GroundBoost, lowest.Position.y + UnityEngine.Random.value);
								this.Units[unit].Trans.GridPoint = lowestCell;
							}
						}
						// Second, stricter pass on tall piles: above twice DeadBodyBoost (0.4 for
						// 0.2), only neighbours with under a quarter of the boost qualify, for
						// example below 0.15 when the boost is 0.6.
						if (UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost > this.DeadBodyBoost * 2f)
						{
							int lowestCell = -1;
							float lowestTop = UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost + UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundHeight;
							for (int c = 0; c < UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].Connections.Length; c++)
							{
								UnitGrid.GridPoint neighbour = UnitGrid.TheGrid[UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].Connections[c]];
								if (!neighbour.Occupied)
								{
									float top = neighbour.GroundBoost + neighbour.GroundHeight;
									if (top < lowestTop && neighbour.GroundBoost < UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost / 4f)
									{
										lowestTop = top;
										lowestCell = UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].Connections[c];
									}
								}
							}
							if (lowestCell != -1)
							{
								UnitGrid.GridPoint lowest = UnitGrid.TheGrid[lowestCell];
								this.Units[unit].Trans.Position = new Vector3(lowest.Position.x + UnityEngine.Random.value, lowest.GroundHeight + lowest.GroundBoost, lowest.Position.y + UnityEngine.Random.value);
								this.Units[unit].Trans.GridPoint = lowestCell;
							}
						}
						// Raises the final cell by one body's height, unless it is already at
						// UnitGrid.RoofBody and infinite piles are off; in that case the soldier
						// is marked Groundmaxed instead.
						if (UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost < UnitGrid.RoofBody || ThreadedMovement.InfinitePiles)
						{
							UnitGrid.TheGrid[this.Units[unit].Trans.GridPoint].GroundBoost += this.DeadBodyBoost;
						}
						else
						{
							this.Units[unit].Trans.Groundmaxed = true;
						}
						// Death voices play only within LocalSoundRange of the player, with an
						// extra splat for a death on landing.
						if (this.DeathSounds.Length > 0 && this.Units[unit].Trans.PlayerDistance < this.LocalSoundRange)
						{
							if (this.Units[unit].Trans.DeathOnLand && this.SplatSound)
							{
								this.LocalSounds.RequestLocalSound(this.Units[unit], this.SplatSound, this.BattlePitchVar, this.BattleVolume, false, this.VoicePitchStart);
							}
							this.LocalSounds.RequestLocalSound(this.Units[unit], this.DeathSounds[(int)((this.DeathSounds.Length - 1) * UnityEngine.Random.value)], this.BattlePitchVar, this.BattleVolume, false, this.VoicePitchStart);
						}
						if (this.RemoveZombieCount)
						{
							InvasionGame.ZombiesRemaining--;
							InvasionGame.TotalZombiesKilled++;
						}
						// Non-looping, reset, one-shot death animation; clearing PlayDeath keeps
						// this block from running for this soldier again.
						this.Units[unit].Trans.Animation = this.DeathAnimId;
						this.Units[unit].Trans.Loop = false;
						this.Units[unit].Trans.Reset = true;
						this.Units[unit].Trans.PlayOnce = true;
						this.Units[unit].Trans.Speed = this.DeathAnimationSpeed;
						this.Units[unit].PlayDeath = false;
						if (this.Units[unit].Enemy != null && !this.NoCombat)
						{
							this.Units[unit].Enemies.Remove(this.Units[unit].Trans);
						}
						// Frees the cell the body finally sits in, which may be the neighbour
						// chosen above.
						UnitGrid.UnoccupyPosition(this.Units[unit].Trans.GridPoint, this.Units[unit].Trans, this.GridSpaces);
						Vector3 rayPos = this.Units[unit].Trans.Position;
						rayPos.y = 999f;
						if (sinkIntoPile)
						{
							// The height comes from GetGroundHeight2, which reads the grid cell,
							// blends it with its neighbours, and ignores rayPos.
							this.Units[unit].Trans.Position = new Vector3(this.Units[unit].Trans.Position.x, this.GetGroundHeight2(rayPos, this.Units[unit].Trans.GridPoint, unit) - this.DeadBodyBoost, this.Units[unit].Trans.Position.z);
						}
						else
						{
							this.Units[unit].Trans.Position = new Vector3(this.Units[unit].Trans.Position.x, this.GetGroundHeight2(rayPos, this.Units[unit].Trans.GridPoint, unit), this.Units[unit].Trans.Position.z);
						}
						// When the settled spot differs from where the soldier died, the body goes
						// back to its death position and joins DeadMove to slide there. A NoCombat
						// company keeps the death position set earlier as DeadPosition.
						if (position != this.Units[unit].Trans.Position)
						{
							if (!this.NoCombat)
							{
								this.Units[unit].DeadPosition = this.Units[unit].Trans.Position;
							}
							this.DeadMove.Add(this.Units[unit]);
							this.Units[unit].Trans.Position = position;
						}
						// The soldier leaves Units; if its corpse still has to slide, DeadMove
						// keeps a reference to it.
						this.Units.RemoveAt(unit);
					}
				}
			}
			// UnitsLeft is rebuilt each frame from living soldiers, and other companies read it to
			// decide whether this company is beaten.
			this.UnitsLeft = 0;
			for (int unit = 0; unit < this.Units.Count; unit++)
			{
				bool alive = false;
				if (this.Units[unit].HP > 0 || this.Units[unit].Flying || !this.Units[unit].Trans.Grounded)
				{
					alive = true;
				}
				if (alive && !this.NoCombat)
				{
					this.UnitsLeft++;
					if (this.Units[unit].BleedNow)
					{
						this.Units[unit].BleedNow = false;
						if (this.BloodParticle)
						{
							this.BloodParticle.SpawnParticle(new Vector3(this.Units[unit].Trans.Position.x + (-0.1f + UnityEngine.Random.value * 0.2f), this.Units[unit].GroundHeight, this.Units[unit].Trans.Position.z + (-0.1f + UnityEngine.Random.value * 0.2f)), true, this.Units[unit].Trans.PlayerDistance, this.Units[unit].Trans.GroundNorm, this.Units[unit].Trans.Rotation);
						}
					}
					// Applies the animation offset once after a start or a run/walk change;
					// cheering soldiers are also set to the idle animation then.
					if (this.offset)
					{
						this.Units[unit].Trans.ApplyOffset = true;
						if (this.Cheer)
						{
							this.Units[unit].Trans.Animation = idleAnim;
						}
					}
					// Set by ApplyFlyForce for heavy launches, so the death cry plays as the
					// soldier is thrown.
					if (this.Units[unit].DeathSound)
					{
						this.Units[unit].DeathSound = false;
						if (this.DeathSounds.Length > 0 && this.Units[unit].Trans.PlayerDistance < this.LocalSoundRange)
						{
							if (this.Units[unit].Trans.DeathOnLand && this.SplatSound)
							{
								this.LocalSounds.RequestLocalSound(this.Units[unit], this.SplatSound, this.BattlePitchVar, this.BattleVolume, false, this.VoicePitchStart);
							}
							this.LocalSounds.RequestLocalSound(this.Units[unit], this.DeathSounds[(int)((this.DeathSounds.Length - 1) * UnityEngine.Random.value)], this.BattlePitchVar, this.BattleVolume, false, this.VoicePitchStart);
						}
					}
					// Cooldown between swings. For a player-controlled soldier the timer jumps
					// straight to IdleTime and the pause ends only while PlayerAttack is held.
					if (this.Units[unit].AttackIdle)
					{
						this.Units[unit].ATTimer += this.delttime;
						bool mayResume = true;
						if (this.Units[unit].InputMove)
						{
							this.Units[unit].ATTimer = this.Units[unit].IdleTime;
							if (this.Units[unit].ATTimer >= this.Units[unit].IdleTime)
							{
								mayResume = PlayerControl.PlayerAttack;
							}
						}
						if (this.Units[unit].ATTimer >= this.Units[unit].IdleTime && mayResume)
						{
							this.Units[unit].ATTimer = 0f;
							this.Units[unit].AttackIdle = false;
							this.Units[unit].Block = false;
						}
					}
					// Muzzle fire while Attacking: each FireRate cycle fires one projectile during
					// its first FlashTime, up to FlashesPerShot per attack. With FlashTime 0.05,
					// FireRate 0.2 and 3 flashes, three shots go out about 0.2 s apart.
					if (this.UseMuzzle)
					{
						if (this.Units[unit].Attacking)
						{
							if (this.Units[unit].FlashCounter < this.FlashesPerShot)
							{
								if (this.Units[unit].FlashCounter == 0 && this.Units[unit].FireSound)
								{
									this.Units[unit].FireSound = false;
									if (this.FireSound.Length > 0)
									{
										this.LocalSounds.RequestLocalSound(this.Units[unit], this.FireSound[(int)(UnityEngine.Random.value * (float)(this.FireSound.Length - 1))], this.FirePitchVar, 1f, false, 1f);
									}
								}
								if (this.Units[unit].MuzzleTimer < this.FlashTime)
								{
									// EnableDisabled doubles as the flash-visible flag, so only
									// one projectile spawns per flash window.
									if (!this.Units[unit].Trans.EnableDisabled)
									{
										Vector3 shotFrom = this.Units[unit].Trans.Position;
										shotFrom.y += this.ProjectileStartHeight;
										Vector3 shotAt = this.Units[unit].Enemy.Trans.Position;
										shotAt.y += this.Units[unit].Enemy.MyMaster.CharacterHeight;
										if (this.Units[unit].InputMove)
										{
											shotAt = PlayerControl.PlayerLook;
										}
										if (this.Units[unit].InputMove)
										{
											// The player-controlled soldier aims at PlayerLook and
											// passes half the company's Accuracy.
											this.Proj.SpawnProjectile(shotFrom, shotAt, this.Units[unit].Enemy.Trans, this.UnitDamage, this.Units[unit].MyMaster, this.Units[unit].Trans, this.Accuracy * 0.5f, this.Units[unit].Enemy.MoveDirection);
										}
										else
										{
											this.Proj.SpawnProjectile(shotFrom, shotAt, this.Units[unit].Enemy.Trans, this.UnitDamage, this.Units[unit].MyMaster, this.Units[unit].Trans, this.Accuracy, this.Units[unit].Enemy.MoveDirection);
										}
										this.Units[unit].FlashCounter++;
									}
									this.Units[unit].Trans.EnableDisabled = true;
								}
								if (this.Units[unit].MuzzleTimer >= this.FlashTime)
								{
									this.Units[unit].Trans.EnableDisabled = false;
								}
								if (this.Units[unit].MuzzleTimer >= this.FireRate)
								{
									this.Units[unit].MuzzleTimer = 0f;
								}
							}
							else
							{
								this.Units[unit].Trans.EnableDisabled = false;
							}
							this.Units[unit].MuzzleTimer += this.delttime;
						}
						else
						{
							this.Units[unit].MuzzleTimer = 0f;
							this.Units[unit].Trans.EnableDisabled = false;
						}
					}
					// A soldier fights when the company is attacking a live target or the soldier
					// has its own enemy, but never without an EnemyCompany.
					bool fighting = false;
					// Retreating drops every soldier's target and ends its attack, so none of them
					// fights while withdrawing.
					if (this.Retreat)
					{
						this.Units[unit].Enemy = null;
						this.Units[unit].Attacking = false;
					}
					if (!this.Retreat && ((this.AttackNow && this.EnemyCompany) || this.Units[unit].Enemy != null))
					{
						fighting = true;
					}
					if (!this.EnemyCompany)
					{
						fighting = false;
					}
					// While charging without a fight, each soldier calls out every CheerTime
					// seconds; its timer starts at a random phase, so the calls don't come in
					// unison.
					if (!fighting && !this.Defend && this.AttackCompany)
					{
						this.Units[unit].CheerTimer += this.delttime;
						if (this.Units[unit].CheerTimer >= this.CheerTime)
						{
							this.Units[unit].CheerTimer = 0f;
							if (this.ChargingSounds.Length > 0 && this.Units[unit].Trans.PlayerDistance < this.LocalSoundRange)
							{
								this.LocalSounds.RequestLocalSound(this.Units[unit], this.ChargingSounds[(int)((this.ChargingSounds.Length - 1) * UnityEngine.Random.value)], this.BattlePitchVar, this.BattleVolume, true, this.VoicePitchStart);
							}
						}
					}
					// Battle chatter every DialogTime seconds. A pending order from the player's
					// soldier is answered at once with a Rally clip.
					if (fighting || this.Cheer)
					{
						this.Units[unit].DialogTimer += this.delttime;
						if (this.Units[unit].InputMove && PlayerControl.PlayerOrdered && this.Rally.Length > 0)
						{
							PlayerControl.PlayerOrdered = false;
							this.LocalSounds.RequestLocalSound(this.Units[unit], this.Rally[(int)((this.Rally.Length - 1) * UnityEngine.Random.value)], this.BattlePitchVar, this.BattleVolume, true, this.VoicePitchStart);
						}
						if (this.Units[unit].DialogTimer >= this.DialogTime)
						{
							this.Units[unit].DialogTimer = 0f;
							if (this.InBattle.Length > 0 && this.Units[unit].Trans.PlayerDistance < this.LocalSoundRange)
							{
								this.LocalSounds.RequestLocalSound(this.Units[unit], this.InBattle[(int)((this.InBattle.Length - 1) * UnityEngine.Random.value)], this.BattlePitchVar, this.BattleVolume, true, this.VoicePitchStart);
							}
						}
					}
					if (fighting || this.Units[unit].InputMove)
					{
						// Drops a target that has died or died on landing so the soldier can pick
						// another.
						if (this.Units[unit].Enemy != null && (this.Units[unit].Enemy.HP <= 0 || this.Units[unit].Enemy.Trans.DeathOnLand))
						{
							this.Units[unit].Enemy = null;
							this.Units[unit].Attacking = false;
						}
						if (this.Units[unit].Enemy != null || this.Units[unit].InputMove)
						{
							bool ramming = false;
							// Ramming example: a 150-weight soldier against a 90-weight one rams,
							// because 150 > 135, provided it moves faster than RamSpeedMin and the
							// company is melee.
							if (this.Units[unit].Enemy != null && this.Units[unit].CurrentSpeed > this.RamSpeedMin && this.CharacterWeight > this.Units[unit].Enemy.MyMaster.CharacterWeight * 1.5f && !this.Ranged)
							{
								ramming = true;
							}
							bool goingToLocation = false;
							if (this.Units[unit].GotoLocation && !this.Units[unit].ForceAttack)
							{
								goingToLocation = true;
							}
							bool inReach = false;
							if (this.Units[unit].InputMove && PlayerControl.PlayerAttack)
							{
								inReach = true;
								this.Units[unit].EnemyVisible = true;
							}
							else if (this.Units[unit].edst < this.UnitAttackRange)
							{
								inReach = true;
							}
							// Out of reach, ramming, heading to a location, target hidden, or
							// airborne: the soldier chases enemydr through its first waypoint
							// unless a one-shot animation is playing.
							if (!inReach || ramming || goingToLocation || !this.Units[unit].EnemyVisible || this.Units[unit].Flying || !this.Units[unit].Trans.Grounded)
							{
								if (!this.Units[unit].Trans.PlayOnce)
								{
									this.Units[unit].Trans.Loop = true;
									this.GetTargetPos(unit, this.Units[unit].enemydr);
									this.Units[unit].Moving = true;
								}
							}
							else
							{
								if (this.Units[unit].InputDirection == this.zero)
								{
									this.Units[unit].Moving = false;
								}
								this.UnitsFighting++;
								if (this.Units[unit].Trans.DeathOnLand)
								{
									this.Units[unit].HP = 0;
								}
								// Damage is applied once per swing: DoDamage is set when a swing
								// starts and cleared here once the swing passes AttackTimeDamage
								// (or at once for looping animations).
								if (this.Units[unit].DoDamage && this.Units[unit].Enemy != null && !this.Units[unit].Trans.DeathOnLand && !this.Units[unit].AttackIdle)
								{
									float played = this.Units[unit].Trans.PlayTime / this.Units[unit].Trans.MaxPlay;
									if (played >= this.AttackTimeDamage || !this.Units[unit].Trans.PlayOnce)
									{
										this.Units[unit].DoDamage = false;
										this.Units[unit].MuzzleTimer = 0f;
										this.Units[unit].Trans.EnableDisabled = false;
										this.Units[unit].AttackIdle = true;
										// The cooldown is drawn between half and full IdleTime;
										// IdleTime 2 gives 1 to 2 seconds.
										this.Units[unit].IdleTime = this.IdleTime * 0.5f * UnityEngine.Random.value + this.IdleTime * 0.5f;
										if (!this.NoCombat)
										{
											// Remove then Add moves this attacker to the end of
											// the target's Enemies list without duplicating it.
											this.Units[unit].Enemy.Enemies.Remove(this.Units[unit].Trans);
											this.Units[unit].Enemy.Enemies.Add(this.Units[unit].Trans);
										}
										this.Units[unit].GroundHeight = this.GetGroundHeight2(this.zero, this.Units[unit].Trans.GridPoint, unit);
										this.Units[unit].Trans.Position.y = this.Units[unit].GroundHeight;
										if (this.Ranged)
										{
											if (!this.UseMuzzle)
											{
												Vector3 shotFrom = this.Units[unit].Trans.Position;
												shotFrom.y += this.ProjectileStartHeight;
												Vector3 shotAt = this.Units[unit].Enemy.Trans.Position;
												shotAt.y += this.Units[unit].Enemy.MyMaster.CharacterHeight;
												if (this.Units[unit].InputMove)
												{
													shotAt = PlayerControl.PlayerLook;
												}
												this.Proj.SpawnProjectile(shotFrom, shotAt, this.Units[unit].Enemy.Trans, this.UnitDamage, this.Units[unit].MyMaster, this.Units[unit].Trans, this.Accuracy, this.Units[unit].Enemy.MoveDirection);
												if (!this.UseMuzzle && this.FireSound.Length > 0)
												{
													this.LocalSounds.RequestLocalSound(this.Units[unit], this.FireSound[(int)(UnityEngine.Random.value * (float)(this.FireSound.Length - 1))], this.FirePitchVar, 1f, false, 1f);
												}
											}
										}
										else
										{
											// HP before this hit, so a kill is counted only on the
											// hit that takes it from above zero to zero or less.
											int hp = this.Units[unit].Enemy.HP;
											bool blocked = false;
											// Blocking needs the defender to be in its AttackIdle
											// pause, and either a lucky roll or the player holding
											// block.
											if (this.Units[unit].Enemy.MyMaster.BlockChance > 0f && this.Units[unit].Enemy.AttackIdle)
											{
												float roll = UnityEngine.Random.value;
												if (roll > 1f - this.Units[unit].Enemy.MyMaster.BlockChance || this.Units[unit].Enemy.PlayerBlock)
												{
													Vector3 toAttacker = this.Units[unit].Trans.Position - this.Units[unit].Enemy.Trans.Position;
													Vector3 attackerDir = toAttacker.normalized;
													float facing = Vector3.Dot(attackerDir, this.Units[unit].Enemy.Trans.Rotation * Vector3.forward);
													blocked = true;
													if (facing > 0f && this.Units[unit].Enemy.PlayerBlock)
													{
														Debug.Log("player blocked");
													}
													if (facing > 0f && !this.Units[unit].Enemy.Trans.PlayOnce && this.Units[unit].Enemy.AttackIdle)
													{
														this.Units[unit].Enemy.Block = true;
													}
												}
											}
											if (this.Units[unit].edst < this.UnitAttackRange)
											{
												if (!blocked)
												{
													this.Units[unit].Enemy.HP -= this.UnitDamage;
													// Knockback points away from the attacker and is
													// raised by 0.4 so the target lifts off;
													// ApplyFlyForce makes the final weight check.
													if (this.HitForce > this.Units[unit].Enemy.MyMaster.CharacterWeight)
													{
														Vector3 away = this.Units[unit].Enemy.Trans.Position - this.Units[unit].Trans.Position;
														push = away.normalized;
														push.y = 0f;
														push.y += 0.4f;
														this.ApplyFlyForce(this.Units[unit].Enemy, push, this.HitForce);
													}
													if (this.Units[unit].InputMove)
													{
														PlayerControl.PlayerDamage += this.UnitDamage;
														if (this.Units[unit].Enemy.HP <= 0)
														{
															PlayerControl.PlayerKill++;
															PlayerControl.KillName = this.Units[unit].Enemy.MyMaster.DisplayedName;
														}
													}
													if (this.IsChuck && this.Units[unit].Enemy.MyMaster.IsChuck)
													{
														CompanyAI.ChuckError = true;
													}
												}
												// Splash covers only the units registered in the
												// target's own grid cell; the main target is in that
												// cell, so it can take splash damage as well.
												if (this.SplashRange > 0f)
												{
													for (int other = 0; other < UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits.Count; other++)
													{
														if (UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.Team != this.Team && UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.HP > 0)
														{
															float splashDistance = Vector3.Distance(UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Position, this.Units[unit].Trans.Position);
															if (splashDistance < this.SplashRange)
															{
																float roll = UnityEngine.Random.value;
																Vector3 toAttacker = this.Units[unit].Trans.Position - UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Position;
																Vector3 attackerDir = toAttacker.normalized;
																float facing = Vector3.Dot(attackerDir, UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.RotationDirection);
																bool playerBlock = false;
																if (facing > 0f && roll > UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.MyMaster.BlockChance)
																{
																	if (this.Units[unit].Enemy.PlayerBlock)
																	{
																		playerBlock = true;
																	}
																	if (facing > 0f && !this.Units[unit].Enemy.Trans.PlayOnce && this.Units[unit].Enemy.AttackIdle)
																	{
																		this.Units[unit].Enemy.Block = true;
																	}
																}
																UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.HP -= this.SplashDamage;
																if (this.HitForce > UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.MyMaster.CharacterWeight)
																{
																	Vector3 away = UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.Trans.Position - this.Units[unit].Trans.Position;
																	push = away.normalized;
																	push.y = 0f;
																	push.y += 0.4f;
																	this.ApplyFlyForce(UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold, push, this.HitForce);
																}
																if (this.Units[unit].InputMove)
																{
																	PlayerControl.PlayerDamage += this.SplashDamage;
																	if (UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.HP <= 0)
																	{
																		PlayerControl.PlayerKill++;
																		PlayerControl.KillName = UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.MyMaster.DisplayedName;
																	}
																}
																UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.BleedNow = true;
																if (this.SwordHits.Length > 0)
																{
																	this.LocalSounds.RequestLocalSound(this.Units[unit], this.SwordHits[(int)(UnityEngine.Random.value * (float)(this.SwordHits.Length - 1))], this.SwordPitchVar, this.HitVolume, false, 1f);
																}
																// Counts splash kills other than the main target,
																// which the HP snapshot check below counts.
																if (UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.HP <= 0 && UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold != this.Units[unit].Enemy && !UnitGrid.TheGrid[this.Units[unit].Enemy.Trans.GridPoint].AllUnits[other].Sold.MyMaster.IsChuck)
																{
																	this.EnemiesKilled++;
																}
															}
														}
													}
												}
												if (this.Units[unit].Enemy.HP <= 0 && hp > 0)
												{
													if (!this.Units[unit].Enemy.MyMaster.IsChuck)
													{
														this.EnemiesKilled++;
													}
													// RaiseDead turns each kill into a new soldier of
													// this company at the victim's position and facing.
													if (this.RaiseDead)
													{
														this.SpawnIndividual(this.Units[unit].Enemy.Trans.Position, this.Units[unit].Enemy.Trans.Rotation, this.zero);
													}
												}
												this.Units[unit].Trans.Position.y = this.Units[unit].GroundHeight;
												if (this.Units[unit].Trans.PlayerDistance < this.LocalSoundRange)
												{
													if (this.SwordHits.Length > 0 && !blocked)
													{
														this.LocalSounds.RequestLocalSound(this.Units[unit], this.SwordHits[(int)(UnityEngine.Random.value * (float)(this.SwordHits.Length - 1))], this.SwordPitchVar, this.HitVolume, false, 1f);
													}
													if (this.SwordBlocks.Length > 0 && blocked)
													{
														this.LocalSounds.RequestLocalSound(this.Units[unit], this.SwordBlocks[(int)(UnityEngine.Random.value * (float)(this.SwordBlocks.Length - 1))], this.SwordPitchVar, this.BlockVolume, false, 1f);
													}
												}
												if (this.Units[unit].edst < this.UnitAttackRange)
												{
													if (!blocked)
													{
														this.Units[unit].Enemy.BleedNow = true;
													}
													this.Units[unit].Enemy.LastDamage = this.UnitDamage;
												}
												// Makes the target fight back against this attacker
												// when it has no target of its own or that target
												// is not attacking.
												if (!this.Ranged && (this.Units[unit].Enemy.Enemy == null || !this.Units[unit].Enemy.Enemy.Attacking))
								                {
													this.Units[unit].Enemy.Enemy = this.Units[unit];
												}
												// A company that isn't on the attack stops defending
												// once one of its soldiers has struck.
												if (!this.AttackCompany)
												{
													this.Defend = false;
												}
											}
										}
									}
								}
								// During the cooldown, a pending block plays the block animation
								// once; otherwise the soldier idles, restarting the idle clip when
								// it switches to it.
								if (this.Units[unit].AttackIdle)
								{
									if (this.Units[unit].Block)
									{
										if (this.Units[unit].Trans.Animation != this.BlockAnimId)
										{
											this.Units[unit].Block = false;
											this.Units[unit].Trans.Loop = false;
											this.Units[unit].Trans.PlayOnce = true;
											this.Units[unit].Trans.Reset = true;
											this.Units[unit].Trans.Animation = this.BlockAnimId;
											this.Units[unit].Trans.Speed = this.BlockAnimationSpeed;
										}
									}
									else if (!this.Units[unit].Trans.PlayOnce)
									{
										this.Units[unit].Trans.Loop = true;
										if (this.Units[unit].Trans.Animation != this.IdleAnimId)
										{
											this.Units[unit].Trans.PlayTime = 0f;
										}
										this.Units[unit].Trans.Animation = this.IdleAnimId;
										this.Units[unit].Trans.Speed = this.IdleAnimationSpeed;
									}
								}
								// The player-controlled soldier swings only while PlayerAttack is
								// held; releasing it puts the soldier into the cooldown pause.
								bool mayAttack = true;
								if (this.Units[unit].InputMove)
								{
									mayAttack = PlayerControl.PlayerAttack;
									if (!this.Units[unit].Trans.PlayOnce && !this.Units[unit].AttackIdle && !mayAttack)
									{
										this.Units[unit].AttackIdle = true;
									}
								}
								// Starts a new swing when no one-shot animation is playing and the
								// cooldown is over.
								if (!this.Units[unit].Trans.PlayOnce && !this.Units[unit].AttackIdle && mayAttack)
								{
									this.Units[unit].Trans.PlayOnce = true;
									this.Units[unit].Trans.Loop = false;
									if (!this.Ranged && !this.UseMuzzle && this.FireSound != null && this.FireSound.Length > 0)
									{
										this.LocalSounds.RequestLocalSound(this.Units[unit], this.FireSound[(int)(UnityEngine.Random.value * (float)(this.FireSound.Length - 1))], this.FirePitchVar, 1f, false, 1f);
									}
									// Index is in [0, Length): Random.value can be 1, so the
									// integer Range is used. An empty AttackAnimsId would throw here.
									int attack = UnityEngine.Random.Range(0, this.AttackAnimsId.Length);
									this.Units[unit].Trans.Animation = this.AttackAnimsId[attack];
									float attackSpeed = this.AttackAnimationSpeed;
									if (this.AttackAnimationSpeed < this.SlowestAttackAnim)
									{
										attackSpeed = this.SlowestAttackAnim;
									}
									// Example: AttackAnimationSpeed 0.8 is raised to
									// SlowestAttackAnim 1, then scaled to between 0.9 and 1.0 with
									// AttackRandomRange 0.1.
									this.Units[unit].Trans.Speed = attackSpeed * (UnityEngine.Random.value * this.AttackRandomRange + (1f - this.AttackRandomRange));
									this.Units[unit].Trans.Reset = true;
									if (this.Units[unit].Enemy == null || this.Units[unit].Enemy.HP <= 0 || this.Units[unit].Enemy.Trans.DeathOnLand)
									{
										this.Units[unit].Attacking = false;
										this.Units[unit].Enemy = null;
									}
									else
									{
										Vector3 grounded = this.Units[unit].Trans.Position;
										grounded.y = this.Units[unit].GroundHeight;
										this.Units[unit].Trans.Position = grounded;
										// Pins the soldier to the ground and drops its current
										// waypoint, because it attacks where it stands.
										if (this.Units[unit].WayPoints.Count > 0)
										{
											this.Units[unit].WayPoints.RemoveAt(0);
										}
										this.Units[unit].Attacking = true;
										this.Units[unit].DoDamage = true;
										this.Units[unit].FireSound = true;
										this.Units[unit].FlashCounter = 0;
									}
								}
								// Turns toward the enemy direction; a ranged player soldier faces
								// PlayerLook flattened to its own height instead.
								if (this.Units[unit].enemydr != this.zero)
								{
									Quaternion turnTo = Quaternion.LookRotation(this.Units[unit].enemydr);
									if (this.Units[unit].InputMove && this.Ranged)
									{
										Vector3 lookPoint = PlayerControl.PlayerLook;
										lookPoint.y = this.Units[unit].Trans.Position.y;
										turnTo = Quaternion.LookRotation((lookPoint - this.Units[unit].Trans.Position).normalized);
									}
									this.Units[unit].Trans.Rotation = Quaternion.Lerp(this.Units[unit].Trans.Rotation, turnTo, this.MaxTurn * this.limitmove);
								}
							}
						}
					}
					else if (!this.Units[unit].GoalReached)
					{
						// A soldier that is neither fighting nor at its goal: with waypoints it
						// starts moving on its avoidance frame, otherwise it plays one cheer or
						// idle cycle at half speed.
						this.Units[unit].Trans.Loop = true;
						if (this.Units[unit].WayPoints.Count > 0)
						{
							if (this.acount == this.Units[unit].CheckAvoid)
							{
								this.Units[unit].Moving = true;
							}
						}
						else
						{
							this.Units[unit].Moving = false;
							if (this.Cheer)
							{
								if (!this.Units[unit].Trans.PlayOnce)
								{
									this.Units[unit].Trans.Animation = this.CheerAnim;
									this.Units[unit].Trans.Speed = this.CheerAnimationSpeed / 2f;
									this.Units[unit].Trans.PlayOnce = true;
								}
							}
							else if (!this.Units[unit].Trans.PlayOnce)
							{
								this.Units[unit].Trans.Animation = this.IdleAnimId;
								this.Units[unit].Trans.Speed = this.IdleAnimationSpeed / 2f;
								this.Units[unit].Trans.PlayOnce = true;
							}
						}
					}
				}
			}
			// Advances the shared avoidance slot once per AI pass, wrapping at MaxAvoids.
			this.acount++;
			if (this.acount >= this.MaxAvoids)
			{
				this.acount = 0;
			}
			this.offset = false;
		}
	}

	/// <summary>
	/// Marks every soldier as not at its goal so the AI pass starts them moving again, and clears
	/// the Move flag that triggered the call.
	/// </summary>
	private void DrawPaths()
	{
		for (int i = 0; i < this.Units.Count; i++)
		{
			this.Units[i].GoalReached = false;
		}
		this.Move = false;
	}

	/// <summary>
	/// Walks spawn slots the way ReArrange walks soldiers: slot runs 0 to FrontRow-1, then rank
	/// grows. With FrontRow 20, attempt 25 lands in slot 5 of rank 1. Each rank sits SpacingRanks
	/// further back along the marker's right axis.
	/// </summary>
	private void AddAll()
	{
		int slot = 0;
		int rank = 0;
		for (int i = 0; i < this.Amount; i++)
		{
			Vector3 position = this.Ranks[slot].position;
			// ScatterMap ignores the markers and drops soldiers at random over a square near the
			// grid centre.
			if (this.ScatterMap)
			{
				position = UnitGrid.GridCenter;
				float spread = UnitGrid.gs * 0.75f;
				position.x += UnitGrid.us * (spread * UnityEngine.Random.value) + UnitGrid.us * 20f;
				position.z += UnitGrid.us * (spread * UnityEngine.Random.value) + UnitGrid.us * 20f;
			}
			Quaternion rotation = this.Ranks[slot].rotation;
			position -= this.Ranks[slot].right * this.SpacingRanks * (float)rank;
			// Rank markers sit 500 above the company, so the downward ray finds the ground below;
			// the soldier is then raised by UnitHeight and jittered up to 40% of Spacing.
			Physics.Raycast(position, Vector3.down, out this.hit, 2000f, this.GroundCollision);
			position = this.hit.point;
			position.y += this.UnitHeight;
			position.x += UnityEngine.Random.value * (this.Spacing * 0.4f);
			position.z += UnityEngine.Random.value * (this.Spacing * 0.4f);
			// Positions that are occupied, in a damage zone or too near the grid edge are skipped;
			// the slot still advances, leaving a gap.
			if (this.CheckWalkable(position))
			{
				SpriteManager.Soldier soldier = new SpriteManager.Soldier();
				soldier.GoalReached = true;
				soldier.SpinDirection = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
				soldier.Spin.y = UnityEngine.Random.value * 360f;
				soldier.Rank = rank;
				soldier.FireSound = true;
				soldier.RankFront = slot;
				soldier.MyMaster = (CompanyAI)base.GetComponent("CompanyAI");
				soldier.Trans = new CharacterRenderer.CharacterTransform();
				soldier.Trans.Position = position;
				soldier.Trans.Rotation = rotation;
				soldier.GroundedTimer = -1f;
				soldier.Trans.Grounded = true;
				soldier.Trans.mymat = new Matrix4x4[1];
				soldier.Trans.mymat[0].SetTRS(position, rotation, new Vector3(1f, 1f, 1f));
				soldier.Trans.ApplyOffset = true;
				soldier.Surrounded = true;
				soldier.Trans.Speed = this.IdleAnimationSpeed;
				soldier.Trans.OffSet = UnityEngine.Random.value * 0.9f;
				soldier.Trans.Loop = true;
				soldier.Trans.StartOffset = true;
				soldier.Trans.Animation = 0;
				soldier.HP = this.UnitHealth;
				soldier.WayPoints = new List<Vector3>();
				soldier.Trans.RenderCharacter = true;
				// Staggers ground checks and avoidance across soldiers by handing out the rotating
				// counters.
				soldier.CheckGround = this.rcount;
				soldier.CheckAvoid = this.acount;
				soldier.GroundHeight = position.y;
				soldier.Enemies = new List<CharacterRenderer.CharacterTransform>();
				soldier.Trans.OffSet = UnityEngine.Random.value;
				soldier.Team = this.Team;
				soldier.RotationDirection = this.SquadRight;
				soldier.Trans.Sold = soldier;
				soldier.DistanceTravel = 999f;
				// Random value used to spread level-of-detail checks across soldiers.
				soldier.Trans.LodTest = (int)(UnityEngine.Random.value * 4f);
				soldier.FramesHeld = 1f;
				soldier.Trans.CWidth = this.CharacterWidth;
				soldier.Trans.CWeight = this.CharacterWeight;
				soldier.Trans.RendererToDisable = this.MuzzleFlash;
				soldier.DialogTimer = this.DialogTime * UnityEngine.Random.value;
				soldier.CheerTimer = this.CheerTime * UnityEngine.Random.value;
				soldier.Path = new List<int>();
				if (this.SetRandom < 0)
				{
					soldier.Trans.SelectedMaterial = (int)((float)this.RandomMaterialAmount * UnityEngine.Random.value);
				}
				else
				{
					float firstMaterial = (float)this.SetRandom * (float)this.ColorsPerTeam;
					soldier.Trans.SelectedMaterial = (int)UnityEngine.Random.Range(firstMaterial, firstMaterial + (float)this.ColorsPerTeam);
				}
				this.rcount++;
				this.acount++;
				if (this.rcount >= this.MaxRays)
				{
					this.rcount = 0;
				}
				if (this.acount >= this.MaxAvoids)
				{
					this.acount = 0;
				}
				// Target offset behind the front row. In formation it is Spacing * rank, so rank 2
				// with Spacing 3 sits 6 back; scattered, it is stretched by 1.25 and jittered
				// sideways.
				if (this.Scatter)
				{
					soldier.FrontRowDistance.x = this.Spacing * (float)rank * 1.25f + UnityEngine.Random.value * this.Spacing;
					soldier.FrontRowDistance.y = UnityEngine.Random.value * this.Spacing;
				}
				else
				{
					soldier.FrontRowDistance.x = this.Spacing * (float)rank;
					soldier.FrontRowDistance.y = 0f;
				}
				this.Units.Add(soldier);
				ThreadedMovement.Units.Add(soldier);
			}
			if (slot >= this.FrontRow - 1)
			{
				slot = 0;
				rank++;
			}
			else
			{
				slot++;
			}
		}
	}

	/// <summary>
	/// Rebuilds the rank markers: the old ones are destroyed, then FrontRow empty objects are laid
	/// along the company's forward axis, 500 above it and parented to it. With Spacing 3 and
	/// FrontRow 20, the row starts 30 back and markers sit 3 apart; Scatter starts 40 back and
	/// widens each gap by up to Spacing.
	/// </summary>
	private void AddRank()
	{
		Vector3 forward = base.transform.forward;
		Quaternion rotation = base.transform.rotation;
		for (int i = 0; i < this.Ranks.Count; i++)
		{
			UnityEngine.Object.Destroy(this.Ranks[i].gameObject);
		}
		this.Ranks.Clear();
		Vector3 slotPos = this.middle;
		slotPos.y += 500f;
		float step = this.Spacing / 2f;
		if (this.Scatter)
		{
			step = (this.Spacing + this.Spacing) / 3f;
		}
		slotPos -= forward * ((float)this.FrontRow * step);
		float gap = 0f;
		for (int j = 0; j < this.FrontRow; j++)
		{
			if (this.Scatter)
			{
				gap = this.Spacing * UnityEngine.Random.value;
			}
			GameObject marker = new GameObject();
			this.Ranks.Add(marker.transform);
			this.RankPosition.Add(marker.transform.position);
			marker.transform.position = slotPos;
			marker.transform.rotation = rotation;
			marker.transform.parent = base.transform;
			slotPos += forward * (this.Spacing + gap);
		}
	}

	/// <summary>
	/// Recreates the markers and reassigns every soldier's slot, rank and row offset in list order,
	/// then clears GoalReached so soldiers move to their new places.
	/// </summary>
	private void ReArrange()
	{
		this.AddRank();
		int slot = 0;
		int rank = 0;
		for (int i = 0; i < this.Units.Count; i++)
		{
			this.Units[i].Rank = rank;
			this.Units[i].RankFront = slot;
			if (this.Scatter)
			{
				this.Units[i].FrontRowDistance.x = this.Spacing * (float)rank * 1.25f + UnityEngine.Random.value * this.Spacing;
				this.Units[i].FrontRowDistance.y = UnityEngine.Random.value * this.Spacing;
			}
			else
			{
				this.Units[i].FrontRowDistance.x = this.Spacing * (float)rank;
				this.Units[i].FrontRowDistance.y = 0f;
			}
			if (slot >= this.FrontRow - 1)
			{
				slot = 0;
				rank++;
			}
			else
			{
				slot++;
			}
		}
		this.DrawPaths();
	}

	/// <summary>
	/// Empties every soldier's waypoint list.
	/// </summary>
	private void ClearPaths()
	{
		for (int i = 0; i < this.Units.Count; i++)
		{
			this.Units[i].WayPoints.Clear();
		}
	}

	/// <summary>
	/// Returns the cached GroundHeight and ignores its arguments.
	/// </summary>
	private float GetGroundHeight(Vector3 RayPos, int GridPoint, int unit)
	{
		return this.Units[unit].GroundHeight;
	}

	/// <summary>
	/// Queues a waypoint to each soldier's slot position, kept at the soldier's current height so
	/// the move stays level.
	/// </summary>
	private void WaitForFront()
	{
		for (int i = 0; i < this.Units.Count; i++)
		{
			Vector3 b = this.RankPosition[this.Units[i].RankFront];
			if (this.UseTransforms)
			{
				b = this.Ranks[this.Units[i].RankFront].position;
			}
			b.y = this.Units[i].Trans.Position.y;
			this.Units[i].WayPoints.Add(b);
		}
	}

	/// <summary>
	/// Keeps the waypoint list non-empty with the chase target in slot 0, overwriting the previous
	/// target instead of queueing it.
	/// </summary>
	private void GetTargetPos(int unit, Vector3 TargDr)
	{
		if (this.Units[unit].WayPoints.Count <= 0)
		{
			this.Units[unit].WayPoints.Add(TargDr);
		}
		else
		{
			this.Units[unit].WayPoints[0] = TargDr;
		}
	}

	/// <summary>
	/// Blends the cell's height and corpse boost with each of the first 8 connected cells, weighted
	/// by how close the soldier is to that neighbour. A neighbour 0.25 units away (in grid units)
	/// gets weight 0.75. Neighbours 2 or more higher or lower still blend their boost but not their
	/// height, and cell 0 returns its raw height.
	/// </summary>
	private float GetGroundHeight2(Vector3 RayPos, int GridPoint, int unit)
	{
		float height = UnitGrid.TheGrid[GridPoint].GroundHeight;
		if (GridPoint != 0)
		{
			this.Units[unit].BodyBoost = UnitGrid.TheGrid[GridPoint].GroundBoost;
			for (int i = 0; i < 8; i++)
			{
				float weight = Vector3.Distance(this.Units[unit].Trans.Position, new Vector3(UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].Position.x, this.Units[unit].Trans.Position.y, UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].Position.y)) / UnitGrid.us;
				weight = Mathf.Min(1f, weight);
				weight = 1f - weight;
				this.Units[unit].BodyBoost = Mathf.Lerp(this.Units[unit].BodyBoost, UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].GroundBoost, weight);
				if (Mathf.Abs(UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].GroundHeight - height) < 2f)
				{
					height = Mathf.Lerp(height, UnitGrid.TheGrid[UnitGrid.TheGrid[GridPoint].Connections[i]].GroundHeight, weight);
				}
			}
			height += this.Units[unit].BodyBoost;
			this.Units[unit].Trans.GroundNorm = UnitGrid.TheGrid[GridPoint].GroundNorm;
		}
		return height;
	}

	/// <summary>
	/// Adds one soldier at runtime with the same setup as AddAll, but it registers with the
	/// renderer and takes its grid cell at once. Force is its starting movement, so it can be
	/// spawned already in motion.
	/// </summary>
	public void SpawnIndividual(Vector3 Position, Quaternion Rotation, Vector3 Force)
	{
		SpriteManager.Soldier soldier = new SpriteManager.Soldier();
		soldier.GoalReached = true;
		soldier.FireSound = true;
		soldier.SpinDirection = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
		soldier.Spin.y = UnityEngine.Random.value * 360f;
		soldier.MyMaster = (CompanyAI)base.GetComponent("CompanyAI");
		soldier.Trans = new CharacterRenderer.CharacterTransform();
		soldier.Trans.Position = Position;
		soldier.Trans.Rotation = Rotation;
		soldier.Surrounded = true;
		soldier.Trans.Speed = this.IdleAnimationSpeed;
		soldier.Trans.OffSet = UnityEngine.Random.value * 0.9f;
		soldier.Trans.Loop = true;
		soldier.Trans.StartOffset = true;
		soldier.Trans.Animation = 0;
		soldier.HP = this.UnitHealth;
		soldier.WayPoints = new List<Vector3>();
		soldier.Trans.RenderCharacter = true;
		soldier.CheckGround = this.rcount;
		soldier.CheckAvoid = this.acount;
		soldier.GroundHeight = Position.y;
		soldier.Enemies = new List<CharacterRenderer.CharacterTransform>();
		soldier.Trans.OffSet = UnityEngine.Random.value;
		soldier.Team = this.Team;
		soldier.RotationDirection = this.SquadRight;
		soldier.Trans.Sold = soldier;
		soldier.DistanceTravel = 999f;
		soldier.Trans.LodTest = (int)(UnityEngine.Random.value * 4f);
		soldier.FramesHeld = 1f;
		soldier.Trans.CWidth = this.CharacterWidth;
		soldier.Trans.CWeight = this.CharacterWeight;
		soldier.Trans.RendererToDisable = this.MuzzleFlash;
		soldier.DialogTimer = this.DialogTime * UnityEngine.Random.value;
		soldier.CheerTimer = this.CheerTime * UnityEngine.Random.value;
		soldier.Path = new List<int>();
		soldier.PlayDeath = true;
		soldier.Trans.Grounded = true;
		soldier.MoveDirection = Force;
		soldier.LastDr = Force;
		if (this.SetRandom < 0)
		{
			soldier.Trans.SelectedMaterial = (int)((float)this.RandomMaterialAmount * UnityEngine.Random.value);
		}
		else
		{
			float firstMaterial = (float)this.SetRandom * (float)this.ColorsPerTeam;
			soldier.Trans.SelectedMaterial = (int)UnityEngine.Random.Range(firstMaterial, firstMaterial + (float)this.ColorsPerTeam);
		}
		soldier.Trans.GridPoint = UnitGrid.GetGridPosition(Position);
		soldier.LastClear = soldier.Trans.GridPoint;
		this.rcount++;
		this.acount++;
		if (this.rcount >= this.MaxRays)
		{
			this.rcount = 0;
		}
		if (this.acount >= this.MaxAvoids)
		{
			this.acount = 0;
		}
		CharacterRenderer.AllCharacters[this.characterslot].CharacterRenders.Add(soldier.Trans);
		this.Units.Add(soldier);
		ThreadedMovement.Units.Add(soldier);
	}

	/// <summary>
	/// Rejects occupied cells, damage zones, and points farther than gs * us / 2 - 80 from the
	/// shifted grid centre on x or z; with gs 200 and us 2 that limit is 120. NoCombat companies
	/// accept any point.
	/// </summary>
	private bool CheckWalkable(Vector3 pos)
	{
		int gridPosition = UnitGrid.GetGridPosition(pos);
		bool result = true;
		if (!this.NoCombat)
		{
			if (UnitGrid.TheGrid[gridPosition].Occupied || UnitGrid.TheGrid[gridPosition].DamageZone > 0)
			{
				result = false;
			}
			else
			{
				float half = UnitGrid.gs / 2f;
				Vector3 gridCenter = UnitGrid.GridCenter;
				gridCenter.x += half;
				gridCenter.z += half;
				float limit = UnitGrid.gs * UnitGrid.us / 2f - 80f;
				float fromCentre = pos.x - gridCenter.x;
				if (fromCentre > limit)
				{
					result = false;
				}
				if (fromCentre < -limit)
				{
					result = false;
				}
				fromCentre = pos.z - gridCenter.z;
				if (fromCentre > limit)
				{
					result = false;
				}
				if (fromCentre < -limit)
				{
					result = false;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Launch only when hitForce reaches the unit's weight and its company allows flying. The push
	/// is scaled by hitForce / max(weight, 100): HitForce 300 on weight 150 doubles it, and 2.2 or
	/// more also sets DeathSound. hforce ends holding the new velocity's magnitude.
	/// </summary>
	public void ApplyFlyForce(SpriteManager.Soldier unit, Vector3 push, float hitForce)
	{
		if (hitForce >= unit.MyMaster.CharacterWeight && !unit.MyMaster.NoFly)
		{
			float weight = Mathf.Max(unit.MyMaster.CharacterWeight, 100f);
			unit.hforce = hitForce / weight;
			float magnitude = (unit.MoveDirection + push * unit.hforce).magnitude;
			push *= unit.hforce;
			unit.Flying = true;
			// The soldier is lifted 0.3 at once and given a small extra upward velocity so it
			// leaves the ground on the first movement step.
			unit.Trans.Position.y = unit.Trans.Position.y + 0.3f;
			unit.Trans.Loop = true;
			unit.Trans.PlayOnce = false;
			unit.MoveDirection += push;
			unit.LastDr += push;
			unit.Trans.CrossFading = false;
			unit.MoveDirection.y = unit.MoveDirection.y + 0.1f;
			unit.LastDr.y = unit.LastDr.y + 0.1f;
			if (unit.hforce >= 2.2f)
			{
				unit.DeathSound = true;
			}
			unit.hforce = magnitude;
			unit.GenerateRandomSpin = true;
		}
	}

	/// <summary>
	/// Drops this company's list; the soldiers stay wherever else they are referenced.
	/// </summary>
	private void OnDestroy()
	{
		this.Units = null;
	}
}
