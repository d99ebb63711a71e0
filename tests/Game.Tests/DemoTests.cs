/*
 * Scene-level checks for six demo scenes: the longbow, the bots, the interior, the animation demo,
 * the showcase and the debug tools. Each class loads its scene, either in its constructor or at
 * the start of each test, then acts only through Device commands, frame steps and public component
 * fields. Helpers such as Loose, Place and Walk wrap a held input or a placement followed by
 * enough frames for the scene to react. Frame counts turn into seconds at 30 frames per second,
 * which the worked numbers in the comments assume, while the arrow's push uses a 0.02 s physics
 * step.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

// The longbow demo: draw, loose, stick, pause, and the sliders that tune the bow.
public class LongbowTests : GameTest
{
    readonly LongbowShoot bow;

    /// <summary>
    /// Each test gets a freshly loaded Longbow scene and 50 frames run before any input reaches the
    /// bow.
    /// </summary>
    public LongbowTests()
    {
        Engine.LoadScene(Scenes.Longbow);
        bow = Device.Find("Player").GetComponent<LongbowShoot>();
        Engine.Run(50);
    }

    /// <summary>
    /// Only instantiated arrows carry the "(Clone)" suffix Unity gives copies, so only fired arrows
    /// are counted.
    /// </summary>
    static Rigidbody[] Arrows() => Array.FindAll(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), r => r.name == "Arrow(Clone)");

    /// <summary>
    /// Holds the mouse for drawFrames frames, releases it, then runs two frames for the arrow to
    /// spawn and get its push. It returns the last arrow found when the count grew and null when
    /// the release fired nothing. Comparing counts keeps arrows left from earlier shots from being
    /// returned.
    /// </summary>
    static Rigidbody Loose(int drawFrames)
    {
        int before = Arrows().Length;
        Device.Execute("hold Mouse0");
        Engine.Run(drawFrames);
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Rigidbody[] now = Arrows();
        return now.Length > before ? now[now.Length - 1] : null;
    }

    [Fact]
    public void AFullDrawSticksAnArrowInTheTargetAndEscPausesTheBow()
    {
        Transform target = Device.Find("Target").transform;
        // At the default draw speed 0.5 the 2 s draw takes 4 s.
        Rigidbody arrow = Loose(125);
        // Full power 5 times the multiplier 2000 pushes the 2 kg arrow with 10000 N for one
        // 0.02 s step.
        Assert.Equal(100, arrow.velocity.magnitude, 0);
        // Nearly all of the 100 m/s is along +z, straight at the target.
        Assert.True(arrow.velocity.z > 99);
        Engine.Run(30);
        // Thirty frames later the arrow is parented to the bale, and its ArrowStuck script, its
        // collider and its motion are all switched off.
        Assert.Equal(target, arrow.transform.parent);
        Assert.False(arrow.GetComponent<ArrowStuck>().enabled);
        Assert.Equal(RigidbodyConstraints.FreezeAll, arrow.constraints);
        Assert.False(arrow.GetComponent<BoxCollider>().enabled);
        Assert.True(target.position.z > 20.1f, "the hit pushes the bale");
        Assert.InRange(arrow.transform.position.z, 19.4f, target.position.z);

        Assert.False(Cursor.visible);
        Escape(true);
        // While paused, even a 70-frame draw looses nothing. At 30 frames per second that is 2.33
        // s of the 4 s draw, about 0.58 of it and power 2.9, which fires once resumed.
        Assert.Null(Loose(70));
        Assert.True(Printed("[PausePanel] shown"));
        Escape(false);
        Assert.NotNull(Loose(70));
    }

    // Esc toggles the pause: the cursor, the bow script and the panel's alpha follow.
    void Escape(bool paused)
    {
        // Each call flips the pause, so calls must alternate, paused first and then resumed.
        Device.Execute("key Escape");
        Engine.Run(2);
        Assert.Equal(paused, Cursor.visible);
        Assert.Equal(!paused, bow.enabled);
        Assert.Equal(paused ? 0.75f : 0f, Device.Find("PausePanel").GetComponent<UnityEngine.UI.Image>().color.a);
    }

    [Fact]
    public void TheDrawLastsItsLengthOverTheDrawSpeed()
    {
        Animation anim = bow.longbow.GetComponent<Animation>();
        // At the default speed 0.5 the bow still draws after 1.5 s; three eighths of the draw
        // (power 1.9) loose nothing.
        Device.Execute("hold Mouse0");
        Engine.Run(45);
        // The draw clip is still playing when the mouse is released, so the release ends a draw
        // that is not finished.
        Assert.True(anim.IsPlaying("Bow_draw"));
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Assert.Empty(Arrows());
    }

    [Fact]
    public void PowerFollowsTheDrawAndADrawUnderTheMinimumLoosesNothing()
    {
        // The DrawSpeed slider writes drawSpeed directly; at 1 the 2 s draw takes 60 frames.
        Device.Execute("set DrawSpeed 1");
        Assert.Equal(1f, bow.drawSpeed);
        Animation anim = bow.longbow.GetComponent<Animation>();

        // Half a second of a 2 s draw is a quarter: power 1.25, under half of maxPower 5.
        Assert.Null(Loose(15));
        Assert.True(anim.IsPlaying("Bow_draw"));
        // After the too-weak release the draw clip keeps playing at speed -2, that is in reverse.
        Assert.Equal(-2f, anim["Bow_draw"].speed);
        Engine.Run(20);

        // 48 frames is 0.8 of the draw: power 4 gives the 2 kg arrow 80 m/s.
        Assert.Equal(80, Loose(48).velocity.magnitude, 0);
        Engine.Run(80);

        Device.Execute("set MinPower 0.2");
        // A minPower of 0.2 of maxPower 5 is 1, so the 15-frame quarter draw, power 1.25, now
        // fires at 1.25 x 2000 x 0.02 / 2 = 25 m/s.
        Assert.Equal(0.2f, bow.minPower, 3);
        Assert.Equal(25, Loose(15).velocity.magnitude, 1);
        Engine.Run(80);
        Device.Execute("set MaxPower 2");
        // At speed 1, 70 frames exceed the 60-frame draw, so power is capped at maxPower 2: 2 x
        // 2000 x 0.02 / 2 = 40 m/s.
        Assert.Equal(40, Loose(70).velocity.magnitude, 0);
        Engine.Run(80);
        Device.Execute("set PowerMultiplier 500");
        // With the multiplier cut to 500 the same full draw gives 2 x 500 x 0.02 / 2 = 10 m/s.
        Assert.Equal(10, Loose(70).velocity.magnitude, 0);
    }
}

// Physics bots in teams that see what the lights show.
public class BotTests : GameTest
{
    readonly Bot red, blue;

    public BotTests()
    {
        // The static TeamHealth.initalized flag outlives a scene load, so it is cleared before
        // each load.
        TeamHealth.initalized = false;
        Engine.LoadScene(Scenes.Bots);
        red = Device.Find("RedBot").GetComponent<Bot>();
        blue = Device.Find("BlueBot").GetComponent<Bot>();
    }

    static void Place(Bot bot, float x, float z, float yaw)
    {
        // Bots stand 1 unit up, and the yaw about y is what turns them toward or away from each
        // other in the cases below.
        bot.transform.position = new Vector3(x, 1, z);
        bot.transform.eulerAngles = new Vector3(0, yaw, 0);
    }

    // A light-tagged object without a Light is no light: the lamp still lights a newcomer.
    [Fact]
    public void ALightTaggedObjectWithoutALightIsLeftOut()
    {
        // The torch is a bare GameObject with the light tag and no Light component. Any log line
        // naming ObjectVisibility fails the test, as does a visibility outside 0.5 to 1.
        new GameObject("Torch").tag = "light";
        var scout = new GameObject("Scout").AddComponent<ObjectVisibility>();
        Engine.Run(2);
        Assert.InRange(scout.Visibility, 0.5f, 1f);
        Assert.DoesNotContain(Engine.Output, l => l.Contains("ObjectVisibility"));
    }

    [Fact]
    public void TwoTeamsChargeAndFightUntilTheWeakerBotDies()
    {
        var blueHealth = blue.GetComponent<TeamHealth>();
        // The team lists exist right after the load: blue's TeamHealth is among team 0's enemies
        // and team 1's units.
        Assert.Contains(TeamHealth.Teams[0].EnemyUnits, u => u.HP == blueHealth);
        Assert.Contains(TeamHealth.Teams[1].Units, u => u.HP == blueHealth);
        Engine.Run(30);
        Assert.True(red.Charge && blue.Charge);
        Assert.Equal(blue.transform, red.Target);
        Assert.InRange(red.GetComponent<ObjectVisibility>().Visibility, 0.05f, 1f);

        // Blue gets up to 600 frames to die. Afterwards red must be hurt but alive, without target
        // or attack, and still in range, while blue turns kinematic with its collider off and
        // plays Death.
        RunUntil(() => blue.HP.CurrentHealth <= 0, 600);
        Engine.Run(2);
        Assert.True(red.HP.CurrentHealth > 0 && red.HP.CurrentHealth < 100);
        Assert.Null(red.Target);
        Assert.False(red.Attack);
        Assert.True(blue.GetComponent<Rigidbody>().isKinematic);
        Assert.False(blue.GetComponent<Collider>().enabled);
        Assert.True(blue.CharacterToAnimate.IsPlaying("Death"));
        Assert.True(Vector3.Distance(red.transform.position, blue.transform.position) < red.AttackRange);

        Transform blocker = Device.Find("Blocker").transform;
        Assert.True(blocker.localPosition.x <= 0.4f);
        // The blocker's local z follows its local x as z = -(0.4 - x) x 0.5, so x 0.2 gives z
        // -0.1.
        Assert.Equal(-(0.4f - blocker.localPosition.x) * 0.5f, blocker.localPosition.z, 3);
        Assert.Equal(red.transform.position.y, blocker.position.y, 1);
    }

    // Red stands at (0, -12) facing +z; blue stands where given, facing away from red.
    [Theory]
    [InlineData(2, 12, 180, 2, true)]    // lit, 24 m ahead
    [InlineData(2, 8, 0, 0, false)]      // dark: seen only within 80 x 0.05 = 4 m
    [InlineData(0, -9, 0, 0, true)]      // dark but 3 m ahead
    [InlineData(0, -20, 180, 2, false)]  // lit, behind red's back
    [InlineData(-14, 0, 270, 2, false)]  // behind the wall
    public void ABotSeesOnlyLitEnemiesInFrontAndNotThroughWalls(float x, float z, float yaw, float light, bool seen)
    {
        Light lamp = Device.Find("Lamp").GetComponent<Light>();
        lamp.intensity = light;
        lamp.shadows = LightShadows.None;
        Place(blue, x, z, yaw);
        Engine.Run(40);
        // The seen flag must match both red's target and its charge-or-attack state after 40
        // frames.
        Assert.Equal(seen, red.Target == blue.transform);
        Assert.Equal(seen, red.Charge || red.Attack);
    }

    [Fact]
    public void DamageLandsOncePerAttackCycleAndAnIdleVictimTurnsOnItsAttacker()
    {
        // Blue stands 3 m in front of red, facing the same way, so red strikes first. The loop
        // records every frame in which blue's health drops, for up to 240 frames or until blue
        // reaches 0.
        Place(blue, 0, -9, 0);
        TeamHealth hp = blue.GetComponent<TeamHealth>();
        var drops = new List<(int frame, int damage)>();
        int last = hp.CurrentHealth;
        for (int frame = 0; frame < 240 && hp.CurrentHealth > 0; frame++)
        {
            Engine.Frame();
            if (hp.CurrentHealth == last) continue;
            drops.Add((frame, last - hp.CurrentHealth));
            if (drops.Count == 1)
            {
                // On the first drop blue must already have turned on red, within the same frame as
                // the hit.
                Assert.Equal(red.transform, blue.Target);
                Assert.True(blue.Charge || blue.Attack);
            }
            last = hp.CurrentHealth;
        }
        // Four hits of 25 take blue to 0, which ends the loop.
        Assert.Equal(4, drops.Count);
        // A cycle is AttackSpeedAnimation 0.5 plus 0.5 to 1 of AttackSpeedWait 1: 30 to 45 frames.
        for (int i = 0; i < drops.Count; i++)
        {
            Assert.Equal(25, drops[i].damage);
            // The 29 to 46 bounds allow one frame of slack on each side of the 30 to 45 frame
            // cycle.
            if (i > 0) Assert.InRange(drops[i].frame - drops[i - 1].frame, 29, 46);
        }
    }

    [Fact]
    public void ABotStillLooksAfterAnEnemyItWasAboutToCheckChangesSides()
    {
        // Two blue bots stand behind red's back, where its scan passes over both in turn.
        Place(blue, 2, -30, 180);
        // The copy keeps blue's components, so a second blue-team bot stands 4 m from the first.
        GameObject other = UnityEngine.Object.Instantiate(blue.gameObject);
        other.transform.position = new Vector3(-2, 1, -30);
        Engine.Run(12);
        // Red must list both enemies and be about to check the first, with up to 10 frames to get
        // there.
        RunUntil(() => red.Enemys.Count == 2 && red.CurrentCheck == 0, 10);
        // One of them changes to red's side just as red's scan moves on to the second; then blue
        // comes into view.
        Device.Execute("inspect BlueBot(Clone) TeamHealth.MyTeam 0");
        Engine.Run(2);
        Place(blue, 2, 12, 180);
        Engine.Run(20);
        Assert.Equal(blue.transform, red.Target);
    }
}

// Rooms show their furniture and hide the garden while the walker is inside.
public class InteriorTests : GameTest
{
    readonly OCRoom hall, kitchen;

    public InteriorTests()
    {
        Engine.LoadScene(Scenes.Interior);
        hall = Device.Find("Hall").GetComponent<OCRoom>();
        kitchen = Device.Find("Kitchen").GetComponent<OCRoom>();
        Engine.Run(2);
    }

    /// <summary>
    /// A piece counts as shown when its Renderer is enabled; HallFurniture is checked through
    /// activeSelf instead.
    /// </summary>
    static bool Shown(string name) => Device.Find(name).GetComponent<Renderer>().enabled;

    /// <summary>
    /// Holds the key until the condition holds or the limit runs out, releases it, then runs two
    /// frames so the rooms react to the final position.
    /// </summary>
    static void Walk(string key, Func<bool> until, int limit)
    {
        Device.Execute("hold " + key);
        RunUntil(until, limit);
        Device.Execute("release " + key);
        Engine.Run(2);
    }

    [Fact]
    public void WalkingThroughTheHouseShowsItsRoomsAndWalkingAwayUnloadsThem()
    {
        Transform player = Device.Find("Player").transform;
        Assert.False(Shown("HallTable") || Shown("KitchenLamp"));
        Assert.True(Shown("Garden"));
        Walk("W", () => hall.PlayerPresent, 90);
        Assert.True(Shown("HallTable") && Shown("HallLamp"));
        Assert.False(Shown("Garden") || Shown("KitchenTable"));

        // Past z 10, with neither room holding the player, both rooms' furniture is hidden and the
        // garden shows again.
        Walk("W", () => !hall.PlayerPresent && !kitchen.PlayerPresent && player.position.z > 10, 200);
        Assert.False(Shown("HallTable") || Shown("KitchenTable"));
        Assert.True(Shown("Garden"));
        // RoomProbe follows the player 0.7 units higher.
        Assert.Equal(player.position + new Vector3(0, 0.7f, 0), Device.Find("RoomProbe").transform.position);

        GameObject furniture = Device.Find("HallFurniture");
        // Past z 43 the whole furniture object is deactivated, and back under z 35 it is active
        // again.
        Walk("W", () => player.position.z > 5 + 38, 200);
        Assert.False(furniture.activeSelf);
        Walk("S", () => player.position.z < 5 + 30, 60);
        Assert.True(furniture.activeSelf);
    }

    [Fact]
    public void APartnerRoomHoldingThePlayerLeavesTheOtherRoomAsItWas()
    {
        // In the doorway both rooms hold the player, yet the kitchen's table stays hidden until
        // the player has left the hall; from then on both rooms' tables stay shown.
        Walk("W", () => kitchen.PlayerPresent, 200);
        Assert.True(hall.PlayerPresent, "the doorway lies in both rooms");
        Assert.False(Shown("KitchenTable"));
        Walk("W", () => !hall.PlayerPresent, 30);
        Assert.True(Shown("KitchenTable") && Shown("HallTable"));
        Assert.False(Shown("Garden"));

        Walk("S", () => hall.PlayerPresent && !kitchen.PlayerPresent, 60);
        Assert.True(Shown("KitchenTable") && Shown("HallTable"));
        // Leaving the hall through its far side hides both rooms and brings back the garden.
        Walk("S", () => !hall.PlayerPresent, 120);
        Assert.False(Shown("KitchenTable") || Shown("HallTable"));
        Assert.True(Shown("Garden"));
    }
}

// The event buttons drive the animator; the clip tester and the rig helpers.
public class AnimationDemoTests : GameTest
{
    public AnimationDemoTests() => Engine.LoadScene(Scenes.AnimationDemo);

    [Fact]
    public void TheButtonsSetTheTriggersAndTheSpeedEasesToHalfTheTarget()
    {
        Animator animator = Device.Find("Soldier").GetComponent<Animator>();
        Engine.Run(2);
        Assert.True(Printed("Animation is: Idle"));
        // The two arrays are parallel and differ only at gunShot, which sets the "shot" trigger.
        string[] buttons = { "jump", "dodgeRight", "dodgeLeft", "gunShot", "turnLeft", "turnRight", "death_1", "death_2" };
        string[] triggers = { "jump", "dodgeRight", "dodgeLeft", "shot", "turnLeft", "turnRight", "death_1", "death_2" };
        for (int i = 0; i < buttons.Length; i++)
        {
            Assert.False(animator.GetBool(Animator.StringToHash(triggers[i])));
            Device.Execute("call EventManager " + buttons[i]);
            Assert.True(animator.GetBool(Animator.StringToHash(triggers[i])), triggers[i]);
        }

        Device.Execute("call Soldier ChangeSpeed 2");
        Device.Execute("call Soldier ChangeDirection -1");
        // After 30 frames speed and direction are still easing toward their targets. Speed must
        // then reach exactly 1, half of the target 2, within 400 frames.
        Engine.Run(30);
        float speed = animator.GetFloat(Animator.StringToHash("speed"));
        Assert.InRange(speed, 0.5f, 0.99f);
        Assert.InRange(animator.GetFloat(Animator.StringToHash("direction")), -0.49f, -0.1f);
        RunUntil(() => animator.GetFloat(Animator.StringToHash("speed")) == 1, 400);

        // Setting CurrentAnim to 2 must, within one frame, log Run and make Run the clip playing
        // on layer 0.
        Device.Find("Soldier").GetComponent<MecTest>().CurrentAnim = 2;
        Engine.Run(1);
        Assert.True(Printed("Animation is: Run"));
        Assert.Equal("Run", animator.GetCurrentAnimatorClipInfo(0)[0].clip.name);
    }

    // The body carrying the shield is turned; the shield's mesh is drawn at the left arm's pose,
    // and the mesh it replaces is destroyed.
    [Fact]
    public void TheShieldFollowsTheArmOnATurnedBody()
    {
        Engine.Run(2);
        Transform shield = Device.Find("Shield").transform, arm = Device.Find("LeftArm").transform;
        Assert.Equal(270f, shield.eulerAngles.y, 1);
        Mesh mesh = shield.GetComponent<MeshFilter>().sharedMesh;
        // The first vertex, carried to world space, sits at the arm's local point (-0.3, -0.3, 0),
        // so the mesh follows the arm's pose.
        Assert.Equal(0, Vector3.Distance(arm.TransformPoint(new Vector3(-0.3f, -0.3f, 0)), shield.TransformPoint(mesh.vertices[0])), 3);
        Engine.Frame();
        // A destroyed UnityEngine.Object compares equal to null with ==, so this shows that the
        // replaced mesh was destroyed.
        Assert.True(mesh == null);
    }

    [Fact]
    public void TheRigHelpersFollowTheViewerAndTheMirrorKey()
    {
        Engine.Run(2);
        Transform head = Device.Find("Head").transform, hand = Device.Find("Hand").transform;
        Assert.Null(hand.parent);
        Assert.Equal(270f, Device.Find("Body").transform.eulerAngles.y, 1);
        Device.Execute("mouse 45 0");
        Engine.Run(2);
        Assert.Equal(90f, head.eulerAngles.y, 1);
        Assert.Equal(270f, Device.Find("Swivel").transform.eulerAngles.y, 1);
        // The hand keeps a fixed offset from the head: 0.3 below it and 0.3 to its right, while
        // the Swivel stays at 270.
        Assert.Equal(0, Vector3.Distance(head.position - head.up * 0.3f + head.right * 0.3f, hand.position), 3);
        Device.Execute("mouse 45 0");
        Engine.Run(2);
        // A second 45 move turns the body as well, to 90.
        Assert.Equal(90f, Device.Find("Body").transform.eulerAngles.y, 1);

        Transform left = Device.Find("LeftArm").transform, sword = Device.Find("Sword").transform;
        Assert.Equal(Device.Find("RightArm").transform, left.parent);
        Assert.Equal(new Vector3(-0.8f, 0, 0), left.localPosition);
        float x = sword.localPosition.x;
        Device.Execute("key M");
        Engine.Run(2);
        Assert.True(sword.GetComponent<SimpleMirrorAnimation>().mirrorYZ);
        // The M key sets mirrorYZ, which negates the sword's local x.
        Assert.Equal(-x, sword.localPosition.x, 4);

        Transform bone = Device.Find("NEWTRANS").transform;
        Assert.Equal(0, Vector3.Distance(left.position, bone.position), 5);
        MeshFilter filter = Device.Find("Shield").GetComponent<MeshFilter>();
        Mesh mesh = filter.sharedMesh;
        Engine.Run(1);
        // Each frame the shield receives a newly built mesh, again placed at the arm's (-0.3,
        // -0.3, 0).
        Assert.NotSame(mesh, filter.sharedMesh);
        Assert.Equal(0, Vector3.Distance(left.TransformPoint(new Vector3(-0.3f, -0.3f, 0)), Device.Find("Shield").transform.TransformPoint(filter.sharedMesh.vertices[0])), 3);
        Assert.Equal(0.05f, Device.Find("Hips").transform.localPosition.y, 3);
        var wrinkles = Device.Find("Face").GetComponent<WrinkleMapsDriver>();
        // At least four will-render calls must have been counted, and the render counter must
        // equal it.
        Assert.True(wrinkles.willRenderCalls >= 4 && wrinkles.renderCalls == wrinkles.willRenderCalls);
        Assert.False(Device.Find("AnimSaver").GetComponent<saveanim>().Save);
    }

    [Fact]
    public void TheBodyKeepsItsYawThroughSmallTurnsAndSitsBesideTheHeadAfterLargeOnes()
    {
        Engine.Run(2);
        Transform head = Device.Find("Head").transform, body = Device.Find("Body").transform;
        // A small turn to the left takes the head across 0 degrees.
        Device.Execute("mouse -2 0");
        Engine.Run(2);
        // The head's yaw wraps from 0 to 356, but the body stays at 270, so the wrapped angle does
        // not count as a large turn.
        Assert.Equal((356f, 270f), (head.eulerAngles.y, body.eulerAngles.y));
        // Each large turn sets the body 90 degrees left of the head.
        Device.Execute("mouse 90 0");
        Engine.Run(2);
        // A body at 86 means the head is at 176; after the second turn the body at 266 puts the
        // head at 356.
        Assert.Equal(86f, body.eulerAngles.y, 1);
        Device.Execute("mouse 90 0");
        Engine.Run(2);
        Assert.Equal(266f, body.eulerAngles.y, 1);
    }
}

// The showcase: orbiting camera, turntable, preview dude, render texture, video, samples.
public class ShowcaseTests : GameTest
{
    [Fact]
    public void TheCameraOrbitsTheTableTurnsAndTheKeysSwitchThePreviews()
    {
        Engine.LoadScene(Scenes.Showcase);
        Transform cam = Device.Find("Main Camera").transform, table = Device.Find("Turntable").transform;
        Engine.Run(30);
        // One second: 20 degrees round the stage, and two 2-degree steps of the turntable.
        Assert.Equal(-20f, Mathf.Atan2(cam.position.x, -cam.position.z) * Mathf.Rad2Deg, 0);
        // The camera keeps 10 units from the stage's vertical axis, and its yaw of 20 matches the
        // orbit angle.
        Assert.Equal(10f, new Vector2(cam.position.x, cam.position.z).magnitude, 3);
        Assert.Equal(20f, cam.eulerAngles.y, 0);
        Assert.Equal(2f, table.eulerAngles.y, 3);
        // Mover0 swings along x as 5 sin(time), read against the same Time.time.
        Assert.Equal(5 * Mathf.Sin(Time.time), Device.Find("Mover0").transform.position.x, 3);
        Assert.True(Printed("[GUI] This scene is set up to create a combined material"));

        Device.Execute("key 5");
        Engine.Run(2);
        var view = Device.Find("DudeView").GetComponent<SpawnDudeView>();
        Assert.Equal("Dude(Clone)", view.Spawned.name);
        Assert.Equal(view.transform.position, view.Spawned.transform.position);
        var render = Device.Find("DudeCam").GetComponent<RenderDude>();
        // The Dude is drawn into a 128-wide texture that the camera and the material share.
        Assert.Equal(128, render.tex.width);
        Assert.Same(render.tex, render.cam.targetTexture);
        Assert.Same(render.tex, render.mat.mainTexture);
        GameObject dude = view.Spawned;
        Device.Execute("key 5");
        Engine.Run(2);
        // Pressing 5 again destroys the clone, which then converts to false.
        Assert.False(dude);

        var video = Device.Find("VideoScreen").GetComponent<PlayVideo>();
        video.PlayMovie = true;
        Engine.Run(1);
        Assert.True(video.tex.isPlaying);
        Device.Execute("key 6");
        Engine.Run(2);
        // PlayMovie starts the video texture; key 6 deactivates the screen.
        Assert.False(video.gameObject.activeSelf);
    }
}

// The debug spawner adds soldiers to a company; the debug helpers.
public class DebugToolsTests : GameTest
{
    [Fact]
    public void HoldingSpaceAddsASoldierToTheCompanyEachFrame()
    {
        Engine.LoadScene(Scenes.DebugTools);
        var ai = Device.Find("Company").GetComponent<CompanyAI>();
        Transform spawner = Device.Find("Spawner").transform;
        Engine.Run(20);
        Assert.True(Printed("Ground layer is " + Scenes.GroundLayer));
        Assert.Null(spawner.parent);
        // The front row is (int)(sqrt(4) x 1.5) = (int)3.0 = 3.
        Assert.Equal((int)(Mathf.Sqrt(4) * 1.5f), ai.FrontRow);
        Assert.False(Device.Find("StartBanner").activeSelf);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<DisableCols>());
        Assert.Equal(UnitGrid.GetGridPosition(spawner.position), spawner.GetComponent<TestGridPos>().mygridpoint);

        int before = ai.Units.Count;
        Device.Execute("hold Space");
        Engine.Run(3);
        Device.Execute("release Space");
        Engine.Run(5);
        // Three held frames add exactly three soldiers. The last one stands at the spawner, moves
        // at 25 along its forward, is registered with ThreadedMovement and has a render entry in
        // the first character.
        Assert.Equal(before + 3, ai.Units.Count);
        var soldier = ai.Units[ai.Units.Count - 1];
        Assert.Equal(spawner.position, soldier.Trans.Position);
        Assert.Equal(spawner.forward * 25, soldier.MoveDirection);
        Assert.Contains(soldier, ThreadedMovement.Units);
        Assert.Equal(ai.Units.Count, CharacterRenderer.AllCharacters[0].CharacterRenders.Count);
    }

    [Fact]
    public void TheOutlineKeepsTheFrontRowAtItsLengthRatioEvenForAnEmptyCompany()
    {
        Engine.LoadScene(Scenes.DebugTools);
        var ai = Device.Find("Company").GetComponent<CompanyAI>();
        Device.Execute("inspect Company BattalionDebug.LengthRatio 2");
        Engine.Run(2);
        // With LengthRatio 2 the row becomes (int)(sqrt(4) x 2) = 4.
        Assert.Equal(4, ai.FrontRow);
        Device.Execute("inspect Company CompanyAI.Amount 0");
        Engine.Run(2);
        // An empty company gives a row of 0, and BattalionDebug.Update must log no exception along
        // the way.
        Assert.Equal(0, ai.FrontRow);
        Assert.DoesNotContain(Engine.Output, l => l.Contains("(in BattalionDebug.Update"));
    }
}
