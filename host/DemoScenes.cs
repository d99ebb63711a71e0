// The demo and sample scenes, built in code: only the objects and references their scripts
// look up. Art is a blank placeholder.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using StandIn;

public static partial class Scenes
{
    public const string Longbow = "Longbow";
    public const string Bots = "Bots";
    public const string Interior = "Interior";
    public const string AnimationDemo = "AnimationDemo";
    public const string Showcase = "Showcase";
    public const string DebugTools = "DebugTools";
    /// <summary>
    /// These are layer indices, not masks. The code below shifts them into masks, so WallLayer 10
    /// becomes 1 &lt;&lt; 10 = 1024, and ~(1 &lt;&lt; 9) is every bit except 512.
    /// </summary>
    const int PlayerLayer = 9, WallLayer = 10;

    static partial void RegisterDemoScenes()
    {
        // Each scene name constant is paired with the builder method that creates that scene's
        // objects.
        Engine.RegisterScene(Longbow, BuildLongbow);
        Engine.RegisterScene(Bots, BuildBots);
        Engine.RegisterScene(Interior, BuildInterior);
        Engine.RegisterScene(AnimationDemo, BuildAnimationDemo);
        Engine.RegisterScene(Showcase, BuildShowcase);
        Engine.RegisterScene(DebugTools, BuildDebugTools);
    }

    /// <summary>
    /// Adds one Animation component and one clip for each (name, length) pair, in order. It returns
    /// the component so callers can reach the clips' states by name, as BuildAnimationDemo does
    /// with "Swing".
    /// </summary>
    static Animation Clips(GameObject go, params (string name, float length)[] clips)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (var (name, length) in clips) Clip(anim, name, length);
        return anim;
    }

    /// <summary>
    /// Makes a clip, adds it to the component and returns the clip. This lets a caller keep the
    /// reference in a script field as well, as Bot does for Walk, Run and the rest.
    /// </summary>
    static AnimationClip Clip(Animation anim, string name, float length, WrapMode wrap = WrapMode.Default)
    {
        AnimationClip clip = Assets.AnimationClip(name, length, wrap);
        Assets.AddClip(anim, clip);
        return clip;
    }

    // A slider whose change event calls a method of a script on its object, as a scene's
    // On Value Changed entry would (Unity's event system invokes it by reflection).
    static void Slider(MonoBehaviour target, string method, float min, float max, float value)
    {
        // The slider goes on the target's own object, so each GUIControls object in BuildLongbow
        // carries exactly one slider.
        Slider slider = target.gameObject.AddComponent<Slider>();
        // The bounds are set before the value because Unity clamps a slider's value to its current
        // range. If the value were set first, PowerMultiplier's 2000 would be clamped to the
        // default maximum of 1.
        slider.maxValue = max;
        slider.minValue = min;
        slider.value = value;
        // The method is looked up once, by exact name, on the target's runtime type, whether
        // public or not. The callback passes no arguments, so it must be a parameterless instance
        // method, such as SetMaxPower.
        MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // The lambda captures m and target and ignores the slider's new value, so every change
        // runs the same call.
        Device.Wire(slider, () => m.Invoke(target, null));
    }

    // A first-person archer with a longbow, a target bale 20 m ahead, a pause panel and the
    // bow's setting sliders.
    static void BuildLongbow()
    {
        // Maps the name "Player" to layer 9 for this scene. This is the same index the player
        // object gets and that the arrow and shooter masks leave out.
        Engine.Layers["Player"] = PlayerLayer;
        // The ground is 60 wide and 80 deep, centred at z 20 with its top at y 0, so it runs from
        // z -20 to 60 under both the archer and the bale.
        Box("Ground", new Vector3(0, -0.5f, 20), new Vector3(60, 1, 80));
        GameObject bale = Box("Target", new Vector3(0, 1, 20), new Vector3(2, 2, 1));
        // The bale's Rigidbody has mass 5; each arrow's has mass 2.
        bale.AddComponent<Rigidbody>().mass = 5;

        GameObject player = Object("Player", Vector3.zero);
        player.tag = "Player";
        player.layer = PlayerLayer;
        // The pivot is the weapon hold. The bow and the arrow spawn are its children, so they move
        // with whatever LongbowShoot does to weaponHold.
        Transform pivot = Object("CharacterPivot", new Vector3(0, 1.5f, 0), player.transform).transform;
        GameObject bow = Object("Longbow", new Vector3(0.2f, 1.4f, 0.5f), pivot);
        Clips(bow, ("Bow_draw", 2), ("Bow_shoot", 1), ("Bow_ready", 1), ("Bow_aim", 1), ("Bow_idle", 1));
        bow.AddComponent<AudioSource>();
        // The arrow spawn sits 0.1 above and 0.1 ahead of the bow's position.
        GameObject nocked = Object("ArrowSpawn", new Vector3(0.2f, 1.5f, 0.6f), pivot);
        nocked.AddComponent<MeshRenderer>();
        // The eye is tagged MainCamera and carries both the camera and the audio listener, at head
        // height 1.6 above the player.
        GameObject eye = Object("FirstPersonCharacter", new Vector3(0, 1.6f, 0), player.transform);
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();
        eye.AddComponent<AudioListener>();
        player.AddComponent<CharacterStats>();

        // The arrow template is handed to LongbowShoot as its projectile. Its box collider is 0.8
        // long and 0.05 across.
        GameObject arrow = Engine.Prefab("Arrow");
        arrow.AddComponent<Rigidbody>().mass = 2;
        arrow.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.8f);
        arrow.AddComponent<AudioSource>();
        var stuck = arrow.AddComponent<ArrowStuck>();
        stuck.hitSound = Assets.AudioClip("ArrowHit", 0.5f);
        // This is the same mask the shooter gets: every layer except the player's, so checks made
        // with it skip the archer's layer.
        stuck.layerMask = ~(1 << PlayerLayer);

        var shoot = player.AddComponent<LongbowShoot>();
        shoot.longbow = bow.transform;
        shoot.weaponHold = pivot;
        shoot.arrowSpawn = nocked.transform;
        shoot.projectile = arrow.transform;
        shoot.drawSound = Assets.AudioClip("BowDraw", 2);
        shoot.shootSound = Assets.AudioClip("BowShoot", 1);
        shoot.layerMask = ~(1 << PlayerLayer);

        GameObject panel = Object("PausePanel", Vector3.zero);
        // Alpha 0 makes the panel's image invisible; the panel serves as the parent that holds the
        // setting controls.
        panel.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        var pause = Object("Pause", Vector3.zero).AddComponent<PauseScript>();
        pause.longbowScript = shoot;
        pause.panel = panel.transform;
        // Each tuple is (name, min, max, start), and the name yields both the child object's name
        // and the method "Set" + name. For example, MaxPower makes a slider from 1 to 6 that
        // starts at 5 and calls SetMaxPower; TimeBetweenShots can reach 0.
        foreach (var (name, min, max, value) in new[] { ("MaxPower", 1f, 6f, 5f), ("PowerMultiplier", 500f, 2000f, 2000f),
            ("MinPower", 0.1f, 1f, 0.5f), ("DrawSpeed", 0.1f, 3f, 0.5f), ("TimeBetweenShots", 0f, 2f, 0.5f) })
        {
            var controls = Object(name, Vector3.zero, panel.transform).AddComponent<GUIControls>();
            // Every control points at the same player object, which is the one carrying
            // LongbowShoot.
            controls.player = player.transform;
            Slider(controls, "Set" + name, min, max, value);
        }
        Device.Watch(bale);
    }

    // Two bot teams in a lit yard with a wall; a blocker by the blue gate follows the red bot.
    static void BuildBots()
    {
        // The ground is 80 by 80 with its top at y 0, so bots placed at y 1 have their 2-high
        // colliders resting on it.
        Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(80, 1, 80));
        // The wall is the only object in this scene on layer 10, the layer the bots' vision and
        // visibility masks test. It stands at x -10, off the line between the two bots.
        Box("Wall", new Vector3(-10, 1.5f, 0), new Vector3(1, 3, 12)).layer = WallLayer;
        GameObject lamp = Object("Lamp", new Vector3(0, 6, 0));
        lamp.tag = "light";
        Light light = lamp.AddComponent<Light>();
        light.intensity = 2;
        light.range = 40;
        light.shadows = LightShadows.Hard;

        // Red (team 0) starts at z -12 facing +z, and blue (team 1) starts at z 12 turned 180
        // degrees, so they face each other 24 apart. Red's Damage is 25 and blue's is 10.
        GameObject red = Bot("RedBot", 0, new Vector3(0, 1, -12), 0, 25);
        GameObject blue = Bot("BlueBot", 1, new Vector3(2, 1, 12), 180, 10);
        Transform gate = Object("BlueGate", new Vector3(0, 0, 16)).transform;
        // The blocker is created at the gate's position as its child, and its TargetDefend is the
        // red bot.
        var blocker = Object("Blocker", new Vector3(0, 1, 16), gate).AddComponent<AIBlocker>();
        blocker.TargetDefend = red.transform;
        Device.Watch(red);
        Device.Watch(blue);
    }

    /// <summary>
    /// Builds one bot: a 1 x 2 x 1 box body of mass 80 with a team, vision, audio, a child model
    /// holding every clip, and an eye 0.7 up and 0.3 along +z from the body's centre.
    /// </summary>
    static GameObject Bot(string name, int team, Vector3 position, float yaw, int damage)
    {
        GameObject go = Object(name, position);
        // The yaw is set before any child is added, so the children are created under an already
        // turned parent.
        go.transform.eulerAngles = new Vector3(0, yaw, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        go.AddComponent<Rigidbody>().mass = 80;
        go.AddComponent<TeamHealth>().MyTeam = team;
        // Both masks hold only the wall layer, 1 << 10 = 1024.
        go.AddComponent<ObjectVisibility>().Layers = 1 << WallLayer;
        // The model sits 1 below the body's centre, at its feet, and carries the Animation that
        // the bot's clips are added to.
        Animation anim = Object("Model", position - Vector3.up, go.transform).AddComponent<Animation>();
        var bot = go.AddComponent<Bot>();
        bot.source = go.AddComponent<AudioSource>();
        bot.SawSomething = new[] { Assets.AudioClip("Huh", 1) };
        bot.ChargeEnemy = new[] { Assets.AudioClip("Charge", 1) };
        bot.HuntEnemy = new[] { Assets.AudioClip("WhereAreYou", 1) };
        bot.Eye = Object("Eye", position + new Vector3(0, 0.7f, 0.3f), go.transform).transform;
        bot.CharacterToAnimate = anim;
        bot.Walk = Clip(anim, "Walk", 1);
        bot.Run = Clip(anim, "Run", 0.8f);
        bot.Idle = Clip(anim, "Idle", 2);
        bot.IdleAlert = Clip(anim, "IdleAlert", 2);
        bot.Hit = Clip(anim, "Hit", 0.5f);
        bot.Death = Clip(anim, "Death", 1.5f);
        // The two attacks are separate clips on the same Animation component.
        bot.Attacks = new[] { Clip(anim, "Slash", 1), Clip(anim, "Stab", 1) };
        bot.VisionLayers = 1 << WallLayer;
        bot.Damage = damage;
        return go;
    }

    // A walker (the project's first-person controller, keys from the saved bindings, the gun
    // holstered) in front of a house with two joined rooms, a hall and a kitchen.
    static void BuildInterior()
    {
        Object("Controls", Vector3.zero).AddComponent<CustomControl>();
        GameObject player = Object("Player", new Vector3(0, 1, -14));
        player.tag = "Player";
        player.AddComponent<FirstPersonController>();
        GameObject gun = Object("Gun", new Vector3(0.3f, 1.4f, -13.5f), player.transform);
        gun.AddComponent<AnimateGun>().enabled = false;
        player.AddComponent<SprintDisable>().AnimateGun = gun.transform;
        player.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.8f, 0.6f);
        // Unity reports trigger contacts only when one side has a Rigidbody, and the rooms'
        // trigger boxes have none. This kinematic body lets them register the player while physics
        // never moves it.
        player.AddComponent<Rigidbody>().isKinematic = true;
        Camera cam = MainCamera(new Vector3(0, 1.7f, -14));
        // Parenting with worldPositionStays true keeps the camera at y 1.7, which is 0.7 above the
        // player's origin at y 1.
        cam.transform.SetParent(player.transform, true);

        // The garden lies 6 units past the player's start on the -z side, outside both rooms, and
        // each room hides it.
        GameObject garden = Box("Garden", new Vector3(0, 0.5f, -20), new Vector3(4, 1, 4));
        GameObject house = Object("House", new Vector3(0, 0, 5));
        // Room positions are world positions. The hall at z 0 and the kitchen at z 10 are each
        // scaled to 10 deep, so the hall spans z -5 to 5 and the kitchen 5 to 15, sharing the face
        // at z 5.
        OCRoom hall = Room("Hall", new Vector3(0, 1.5f, 0), house.transform, player, garden);
        OCRoom kitchen = Room("Kitchen", new Vector3(0, 1.5f, 10), house.transform, player, garden);
        // The partner link is set from both sides, one array per room.
        hall.Partners = new[] { kitchen };
        kitchen.Partners = new[] { hall };
        var load = house.AddComponent<LoadInterior>();
        // Visible[0] is each room's furniture object, the only entry Room puts in that array.
        load.Interior = new[] { hall.Visible[0], kitchen.Visible[0] };
        var probe = Object("RoomProbe", Vector3.zero).AddComponent<PositionRoom>();
        probe.Player = player.transform;
        probe.YOff = 0.7f;
        // These names must match the boxes made for the garden and in Room (name + "Table"),
        // because they are looked up by name.
        foreach (string shown in new[] { "Garden", "HallTable", "KitchenTable" }) Device.Watch(Device.Find(shown));
        Device.Watch(player);
    }

    // A room: a trigger volume, its furniture shown while the player is inside and the garden hidden.
    static OCRoom Room(string name, Vector3 position, Transform house, GameObject player, GameObject outside)
    {
        GameObject room = Object(name, position, house);
        // The 8 x 3 x 10 scale stretches the unit BoxCollider into the room's volume. That is why
        // the furniture is made a sibling under the house rather than a child, where it would be
        // stretched too.
        room.transform.localScale = new Vector3(8, 3, 10);
        room.AddComponent<BoxCollider>().isTrigger = true;
        GameObject furniture = Object(name + "Furniture", position, house);
        // The table is 2 to the side of the room centre and 1 below it; for the hall at (0, 1.5,
        // 0) that puts the table at (2, 0.5, 0).
        Box(name + "Table", position + new Vector3(2, -1, 0), new Vector3(2, 1, 1), furniture.transform);
        Box(name + "Lamp", position + new Vector3(-3, 0, 3), new Vector3(0.3f, 2, 0.3f), furniture.transform);
        var oc = room.AddComponent<OCRoom>();
        oc.Player = player.transform;
        oc.Visible = new[] { furniture };
        // The only object hidden is the one passed as outside, which is the garden for both rooms.
        oc.NotVisible = new[] { outside };
        return oc;
    }

    // A soldier driven by the event buttons, a clip tester, and a rig whose helpers follow a
    // viewer that the mouse turns.
    static void BuildAnimationDemo()
    {
        Object("EventManager", Vector3.zero).AddComponent<EventManager>();
        // All five clips are 1 long, and their order matters: index 0 is the idle clip, and index
        // 4, Aim, goes to the spine alone.
        string[] clipNames = { "Idle", "Walk", "Run", "Shoot", "Aim" };
        var clips = System.Array.ConvertAll(clipNames, n => Assets.AnimationClip(n, 1));
        GameObject soldier = Object("Soldier", new Vector3(0, 0, 3));
        Animator animator = soldier.AddComponent<Animator>();
        animator.runtimeAnimatorController = Assets.Controller(new[] { "jump", "dodgeRight", "dodgeLeft", "speed", "direction",
            "shot", "turnLeft", "turnRight", "death_1", "death_2" }, clips);
        soldier.AddComponent<AnimatorControl>();
        var mec = soldier.AddComponent<MecTest>();
        mec.Anim = animator;
        // clips[..4] takes indices 0 to 3 (Idle, Walk, Run and Shoot), leaving Aim out of the
        // tester's list.
        mec.Clips = clips[..4];
        mec.Idle = clips[0];
        mec.Speed = 1;
        mec.CrossFade = false;

        GameObject viewer = Object("Viewer", new Vector3(0, 1.7f, 0));
        viewer.AddComponent<FirstPersonController>();
        // The main camera becomes the head. It is renamed, then parented to the viewer while
        // keeping its world position, which equals the viewer's, so its local offset is zero.
        Transform head = MainCamera(new Vector3(0, 1.7f, 0)).transform;
        head.name = "Head";
        head.SetParent(viewer.transform, true);
        Transform body = Object("Body", new Vector3(0, 1, 0)).transform;
        // The body is not under the viewer; RotateView links it to the head only through this
        // reference.
        body.gameObject.AddComponent<RotateView>().Head = head;
        body.gameObject.AddComponent<VisualizeJoint>();
        Object("Swivel", new Vector3(0, 1.2f, 0), body).AddComponent<Swivel>().Cam = head;
        GameObject hand = Object("Hand", new Vector3(0.3f, 1.2f, 0.3f), body);
        var pos = hand.AddComponent<Poshand>();
        pos.HeadPos = head;
        pos.HandPos = hand.transform;
        var loc = hand.AddComponent<HandLoc>();
        loc.ControllerPos = hand.transform;
        Transform focus = Object("Focus", new Vector3(0, 1.6f, 5)).transform;
        // The neck looks at a focus point 5 ahead of the origin at height 1.6.
        Object("Neck", new Vector3(0, 1.5f, 0), body).AddComponent<JointLook>().Target = focus;
        GameObject hips = Object("Hips", new Vector3(0, 1, 0), body);
        var offset = hips.AddComponent<BoneOffset>();
        offset.Offset = new Vector3(0, 0.05f, 0);
        offset.KeepStartLocal = true;
        var spine = Object("Spine", new Vector3(0, 1.2f, 0), hips.transform).AddComponent<FreezRotation>();
        spine.anim = animator;
        spine.Animations = new[] { clips[4] };

        Transform right = Object("RightArm", new Vector3(0.4f, 1.3f, 0), body).transform;
        Transform left = Object("LeftArm", new Vector3(-0.4f, 1.3f, 0), body).transform;
        var mirror = body.gameObject.AddComponent<Animationmirror>();
        // The start offset is the left arm's x minus the right arm's x: -0.4 - 0.4 = -0.8.
        mirror.Bones.Add(new Animationmirror.BoneMirror { Mybone = left, BoneToMirror = right, MirrorLocalStartPos = new Vector3(-0.8f, 0, 0) });
        var group = Object("MirrorGroup", new Vector3(0, 1, 0), body).AddComponent<GroupMirrorControl>();
        group.mirrorKey = KeyCode.M;
        group.mirrorYZ = true;
        // The sword sits under the mirror group, which M toggles with mirrorYZ set.
        Object("Sword", new Vector3(0.6f, 1, 0.2f), group.transform).AddComponent<SimpleMirrorAnimation>();

        GameObject shield = Object("Shield", new Vector3(-0.5f, 1, 0), body);
        Mesh plate = new Mesh { name = "Shield" };
        plate.vertices = new[] { new Vector3(-0.3f, -0.3f, 0), new Vector3(0.3f, -0.3f, 0), new Vector3(0, 0.3f, 0) };
        var assign = shield.AddComponent<BoneAssign>();
        assign.rend = shield.AddComponent<MeshFilter>();
        assign.rend.sharedMesh = plate;
        // The same MeshFilter serves as both rend and target, and ModelTarg is the left arm.
        assign.target = assign.rend;
        assign.ModelTarg = left;
        assign.anim = Clips(shield, ("Swing", 1));
        // Indexing by "Swing" relies on Clips having just added a clip under that name. The loop
        // mode is set before Play so the clip repeats.
        assign.anim["Swing"].wrapMode = WrapMode.Loop;
        assign.anim.Play("Swing");

        GameObject face = Object("Face", new Vector3(0, 1.7f, 0.1f), body);
        var driver = face.AddComponent<WrinkleMapsDriver>();
        driver.Target = face.AddComponent<MeshRenderer>();
        Object("AnimSaver", Vector3.zero).AddComponent<saveanim>().Save = true;
    }

    // A unit preview stage: an orbiting showcase camera, a turntable, a preview dude shown
    // with key 5, its render into a texture, a video screen (key 6), and the MeshBaker sample
    // notes and movers (key 7).
    static void BuildShowcase()
    {
        Transform stage = Object("Stage", Vector3.zero).transform;
        var cam = MainCamera(new Vector3(0, 2, -10));
        // The camera's rotation point is the stage, which also parents the turntable.
        cam.gameObject.AddComponent<showcasecam>().rotationPoint = stage;
        Named<spin>("Turntable", Vector3.zero, stage);

        GameObject dude = Engine.Prefab("Dude");
        dude.AddComponent<MeshRenderer>();
        GameObject view = Object("DudeView", new Vector3(0, 0.5f, 0), stage);
        view.SetActive(false);
        view.AddComponent<SpawnDudeView>().DudeToSpawn = dude;
        // Named<T> returns the component, so the camera is added to the DudeCam object itself, a
        // child of the inactive preview.
        var render = Named<RenderDude>("DudeCam", new Vector3(0, 1, 3), view.transform);
        render.cam = render.gameObject.AddComponent<Camera>();
        render.mat = Material("DudePortrait");

        GameObject screen = Object("VideoScreen", new Vector3(5, 2, 0));
        screen.AddComponent<MeshRenderer>();
        screen.AddComponent<PlayVideo>().tex = new MovieTexture { name = "Trailer" };
        GameObject notes = Object("Samples", Vector3.zero);
        notes.AddComponent<MB_ExampleSkinnedMeshDescription>();
        notes.AddComponent<MB_PrepareObjectsForDynamicBatchingDescription>();
        notes.AddComponent<MB_BatchPrepareObjectsForDynamicBatchingDescription>();
        // There are three movers, with axis 0, 1 and 2, all children of the samples object.
        for (int axis = 0; axis < 3; axis++)
            Named<MB_ExampleMover>("Mover" + axis, Vector3.zero, notes.transform).axis = axis;
        // object1 to object3 are the preview, the video screen and the samples, in that order.
        var group = Named<GroupOnOff>("Switches", Vector3.zero);
        group.object1 = view;
        group.object2 = screen;
        group.object3 = notes;
        Device.Watch(cam.gameObject);
        Device.Watch(view);
    }

    // A field with one small company (its grid, movement, projectiles, blood, sounds and
    // character renderer), a spawner that adds soldiers to it (Space), and the debug helpers.
    static void BuildDebugTools()
    {
        MainCamera(new Vector3(100, 20, 60));
        // The ground is 400 x 10 x 400, centred at (100, -5, 100), so its top is at y 0 and it
        // spans -100 to 300 on both x and z.
        GameObject ground = Box("Ground", new Vector3(100, -5, 100), new Vector3(400, 10, 400));
        ground.layer = GroundLayer;
        ground.AddComponent<GetLayer>();
        UnitGrid grid = Named<UnitGrid>("Grid", Vector3.zero);
        grid.GridSize = 200;
        grid.GroundLayers = 1 << GroundLayer;
        Named<ThreadedMovement>("Movement", Vector3.zero);
        var arrows = Named<MassProjectile>("Arrows", Vector3.zero);
        arrows.tag = "Arrows";
        arrows.gameObject.AddComponent<AudioSource>();
        // Two emitters, tagged "blood" and "bloodsplat", each get a 0.1 cube child as their
        // particle.
        foreach (string tag in new[] { "blood", "bloodsplat" })
        {
            var blood = Named<PartielRender>(tag, Vector3.zero);
            blood.tag = tag;
            blood.Particle = Box(tag + "Drop", Vector3.zero, Vector3.one * 0.1f, blood.transform);
        }
        Named<UnitSoundManage>("UnitSounds", Vector3.zero).tag = "unitsounds";

        GameObject dude = Engine.Prefab("Dude");
        var look = dude.AddComponent<CharacterRenderer>();
        Animation pose = Clips(dude, ("Idle", 1));
        look.TheDude.CharacterName = "Dude";
        look.TheDude.CharacterAnimator = pose;
        // There is one Idle animation at frame rate 10, taken from the Animation's clip property.
        look.TheDude.Animations = new[] { new CharacterRenderer.SolidAnimation { AnimationName = "Idle", TheAnimation = pose.clip, FrameRate = 10 } };
        // There is one LOD level at distance 100, using the dude's own MeshRenderer and empty
        // combine lists.
        look.TheDude.CharacterMeshLOD = new[] { new CharacterRenderer.SkinnedRenderers { LODDistance = 100,
            CharacterMeshs = new[] { new CharacterRenderer.SkinnedMeshes { MMesh = dude.AddComponent<MeshRenderer>(),
                CombineSkins = new SkinnedMeshRenderer[0], CombineSolids = new Renderer[0] } } } };
        dude.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Dude" };

        GameObject company = Object("Company", new Vector3(100, 0, 100));
        company.tag = "company";
        var ai = company.AddComponent<CompanyAI>();
        ai.Amount = 4;
        ai.FrontRow = 2;
        // The company's CharacterName "Dude" matches the name given to the renderer on the same
        // template.
        ai.CharacterName = "Dude";
        ai.CharacterPrefab = dude;
        ai.GroundCollision = 1 << GroundLayer;
        ai.NoCombat = true;
        // BattalionDebug and AILimit both take the same CompanyAI, and the debug component also
        // gets the grid made above.
        var battalion = company.AddComponent<BattalionDebug>();
        battalion.Battalion = ai;
        battalion.Grid = grid;
        var limit = company.AddComponent<AILimit>();
        limit.myai = ai;

        // The spawner is a child of the company, placed 10 toward -z and 1 up from it.
        GameObject spawner = Object("Spawner", new Vector3(100, 1, 90), company.transform);
        spawner.AddComponent<TestAISpawn>().ai = ai;
        spawner.AddComponent<TestGridPos>();
        spawner.AddComponent<NoParent>();
        // The map test's testob is the spawner's transform.
        Named<PlanePosTest>("Map", new Vector3(100, 0, 100)).testob = spawner.transform;
        var banner = Named<DisableAtStart>("StartBanner", new Vector3(100, 3, 95));
        Named<DisableCols>("SpawnFence", new Vector3(100, 1, 92)).gameObject.AddComponent<BoxCollider>();
        Named<ScrollButton>("ScrollButton", Vector3.zero);
        Device.Watch(banner.gameObject);
    }
}
