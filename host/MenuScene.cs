// The main menu: the battle setup with its army slots and map list, the unit library its
// armies come from (prefabs, configured as their inspector values would be), and the custom
// unit editor. Only the objects and references the scripts look up.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    public const string MainMenu = "MainMenu";
    public const int GroundLayer = 8;
    public const int Slots = 4;
    /// <summary>
    /// The animation ids used across the menu are indexes into this array: Unit gives CompanyAI
    /// Idle 0 through Fall 6, and Importing's HumanAnim sets use the same 3 to 6 for Attack, Death,
    /// Block and Fall, so reordering it changes which clip every id plays.
    /// </summary>
    static readonly string[] AnimationNames = { "Idle", "Walk", "Run", "Attack", "Death", "Block", "Fall" };
    /// <summary>
    /// These are clip lengths in seconds, matched to AnimationNames by index: for example Run,
    /// index 2, gets a 0.7 s clip.
    /// </summary>
    static readonly float[] AnimationLengths = { 2, 1, 0.7f, 1, 1.5f, 0.5f, 1 };
    /// <summary>
    /// These are paired by index with the editor's projectile labels in BuildUnitEditor, and both
    /// arrays hold five entries; "Arrows" at index 0 is also the tag ranged library units fire.
    /// </summary>
    static readonly string[] ProjectileTags = { "Arrows", "bullet", "rocks", "lasersmall", "laser" };

    // The library prefab: a TheBattleMaker holding the units and their categories. It is an
    // asset, so it outlives the menu, and every battle gets its own clone of it.
    static TheBattleMaker Library()
    {
        // The "Ground" layer name maps to layer 8; CompanyAI's and UnitGrid's masks use 1 << 8 =
        // 256 for it.
        Engine.Layers["Ground"] = GroundLayer;
        var library = Engine.Prefab("BattleLibrary").AddComponent<TheBattleMaker>();
        // A unit's library id is its list index (Swordsman 0, Archer 1); categories refer to units
        // by these ids, and AddImporting pads the list up to id 4.
        library.UnitLibrary = new List<TheBattleMaker.BattleUnit>
        {
            Unit("Swordsman", false),
            Unit("Archer", true),
        };
        library.CategoryLibrary = new List<TheBattleMaker.UnitCategory>
        {
            new TheBattleMaker.UnitCategory { CategoryName = "Infantry", Units = new List<int> { 0 }, StartingAmount = 100 },
            new TheBattleMaker.UnitCategory { CategoryName = "Archers", Units = new List<int> { 1 }, StartingAmount = 80 },
        };
        return library;
    }

    /// <summary>
    /// Builds a character prefab and an army prefab whose CompanyAI is configured but disabled,
    /// then returns the library entry describing them.
    /// </summary>
    static TheBattleMaker.BattleUnit Unit(string name, bool ranged)
    {
        GameObject character = CharacterPrefab(name);
        GameObject army = Engine.Prefab(name + " Army");
        army.tag = "company";
        var ai = army.AddComponent<CompanyAI>();
        ai.enabled = false;
        ai.CharacterName = name;
        ai.DisplayedName = name;
        ai.CharacterPrefab = character;
        ai.GroundCollision = 1 << GroundLayer;
        ai.Defend = true;
        ai.TimeMult = 1;
        ai.Spacing = 2.5f;
        ai.SpacingRanks = 2.5f;
        ai.UnitMoveSpeed = 5;
        ai.SquadWalkSpeed = 2;
        // These ids index AnimationNames, so 0 plays Idle and 6 plays Fall.
        ai.IdleAnimId = 0;
        ai.WalkAnimId = 1;
        ai.RunAnimId = 2;
        ai.AttackAnimsId = new[] { 3 };
        ai.DeathAnimId = 4;
        ai.BlockAnimId = 5;
        ai.FallAnimId = 6;
        ai.SwordHits = Sounds("SwordHit", 2);
        ai.SwordBlocks = Sounds("SwordBlock", 2);
        ai.InBattle = Sounds("Shout", 2);
        ai.ChargingSounds = Sounds("Charge", 2);
        ai.DeathSounds = Sounds("DeathCry", 2);
        // The ranged branch makes an archer with 25 damage and 60 range; the melee branch instead
        // gives 20 damage and a 0.3 chance to block.
        if (ranged)
        {
            ai.Ranged = true;
            ai.ProjectileTag = "Arrows";
            ai.UnitDamage = 25;
            ai.UnitAttackRange = 60;
            ai.CompanyAttackRange = 60;
            ai.FireSound = Sounds("BowShot", 2);
        }
        else
        {
            ai.UnitDamage = 20;
            ai.BlockChance = 0.3f;
        }
        // The entry copies damage, speed and health from the configured CompanyAI, so it must come
        // after the branch: Archer gets Unitdamage 25 and Swordsman 20. HP takes whatever
        // UnitHealth the component already holds, since nothing here sets it.
        return new TheBattleMaker.BattleUnit
        {
            UnitName = name, CharacterPrefab = character, ArmyPrefab = army,
            HP = ai.UnitHealth, Unitdamage = ai.UnitDamage, AttackSpeed = 1, RunSpeed = ai.UnitMoveSpeed, Acceleration = 2,
        };
    }

    // A character the crowd renderer bakes: a legacy-animated model with a near and a far skinned
    // mesh, its seven animations and a baked transition from Idle into Walk.
    static GameObject CharacterPrefab(string name)
    {
        GameObject root = Engine.Prefab(name + " Character");
        var renderer = root.AddComponent<CharacterRenderer>();
        GameObject model = Engine.Prefab("Model", root.transform);
        var animation = model.AddComponent<Animation>();
        CharacterRenderer.SolidAnimation[] baked = BakedAnimations();
        foreach (var a in baked) Assets.AddClip(animation, a.TheAnimation);
        // This array has one slot more than the baked clips: indexes 0 to 6 hold the seven clips,
        // and index 7 holds the IdleToWalk transition.
        var animations = new CharacterRenderer.SolidAnimation[baked.Length + 1];
        baked.CopyTo(animations, 0);
        animations[baked.Length] = new CharacterRenderer.SolidAnimation
        {
            AnimationName = "IdleToWalk", FromAnimation = baked[0].TheAnimation, TheAnimation = baked[1].TheAnimation,
            IsCrossFade = true, CrossFadeTime = 0.3f, FrameRate = 15, AnimationsToCross = new Vector2[0],
        };
        // Walk, at index 1, gets the pair (0, 7): it links Idle at index 0 to the transition at
        // index 7.
        animations[1].AnimationsToCross = new[] { new Vector2(0, baked.Length) };
        renderer.TheDude = new CharacterRenderer.Character
        {
            CharacterName = name,
            CharacterAnimator = animation,
            Animations = animations,
            CharacterMeshLOD = new[] { Lod(model, name, 0, "Body"), Lod(model, name, 60, "BodyFar") },
        };
        return root;
    }

    /// <summary>
    /// Each level of detail is a SkinnedMeshRenderer child of the model with a cube mesh and a
    /// material named after the character; distance 0 is the near body and 60 the far one.
    /// </summary>
    static CharacterRenderer.SkinnedRenderers Lod(GameObject model, string name, float distance, string part)
    {
        var body = Engine.Prefab(part, model.transform).AddComponent<SkinnedMeshRenderer>();
        body.sharedMesh = Cube();
        body.sharedMaterials = new[] { Material(name) };
        return new CharacterRenderer.SkinnedRenderers
        {
            LODDistance = distance,
            CharacterMeshs = new[] { new CharacterRenderer.SkinnedMeshes { CMesh = body, RenderAllMaterials = true } },
        };
    }

    // The clips a library character bakes, one per animation name.
    static CharacterRenderer.SolidAnimation[] BakedAnimations()
    {
        // Each entry's clip comes from the same index of AnimationNames and AnimationLengths; all
        // of them bake at 15 frames per second and cross into nothing.
        var animations = new CharacterRenderer.SolidAnimation[AnimationNames.Length];
        for (int i = 0; i < animations.Length; i++)
            animations[i] = new CharacterRenderer.SolidAnimation
            {
                AnimationName = AnimationNames[i], TheAnimation = Assets.AnimationClip(AnimationNames[i], AnimationLengths[i]), FrameRate = 15,
                AnimationsToCross = new Vector2[0],
            };
        return animations;
    }

    static void BuildMainMenu()
    {
        // The library is built first because the menu, the unit editor and the importer all hold
        // it.
        TheBattleMaker units = Library();
        Camera cam = MainCamera(new Vector3(0, 10, -20));
        // AddSettings finds this camera by this exact name to put the music limiter on it, so
        // renaming it breaks that lookup.
        cam.name = "MENUCAM1n3";
        Object("GICAM", Vector3.zero).AddComponent<Camera>();
        Object("THESUN1r5", Vector3.zero).AddComponent<Light>().type = LightType.Directional;

        Transform canvas = Control<RectTransform>("Canvas");
        var menu = Object("BattleMenu", Vector3.zero).AddComponent<BattleMenu>();
        // Desert City is index 0 of MapSel. If the two partial map methods below have no body, the
        // calls to them vanish and it stays the only map.
        var maps = new List<MapData> { MapEntry("Desert City", DesertCity) };
        AddFpsMap(maps);
        AddHazardMap(maps);
        menu.MapsDat = maps.ToArray();
        menu.BattleLibrary = units;
        menu.MapImage = Control<Image>("MapImage", canvas);
        menu.MapSel = Dropdown("MapSel", canvas);
        // Option n after "Random" must line up with weather n - 1 in the weather planner's
        // Weathers array.
        menu.Weather = Dropdown("Weather", canvas, "Random", "Clear", "Cloudy", "Rain");
        var hours = new string[24];
        // The labels run from "00:00" to "23:00", so an option's index is its hour.
        for (int h = 0; h < 24; h++) hours[h] = h.ToString("00") + ":00";
        menu.TimeD = Dropdown("TimeD", canvas, hours);
        Device.Wire(menu.MapSel, menu.ChangeMap);

        // The map the army markers stand on: 400 x 400 screen pixels, its corner at (440, 160).
        var panel = Control<RectTransform>("MapPanel", canvas);
        var mapRect = Control<RectTransform>("Map", panel);
        mapRect.sizeDelta = new Vector2(400, 400);
        mapRect.position = new Vector3(440, 160, 0);
        var zoom = panel.gameObject.AddComponent<ZoomUI>();
        zoom.mytrans = mapRect;
        zoom.parent = panel;
        zoom.Canv = (RectTransform)canvas;
        var scale = panel.gameObject.AddComponent<ScaleMin>();
        scale.ParTrans = (RectTransform)canvas;
        scale.MyTrans = panel;

        Color[] colours = { Color.red, Color.blue, Color.green, Color.yellow };
        menu.PlayerBattle = new BattleMenu.UnitUI[Slots];
        for (int i = 0; i < Slots; i++)
        {
            string n = (i + 1).ToString();
            var slot = menu.PlayerBattle[i] = new BattleMenu.UnitUI
            {
                category = Dropdown("Category" + n, canvas),
                unit = Dropdown("Unit" + n, canvas),
                team = Dropdown("Team" + n, canvas, "Team 1", "Team 2", "Team 3", "Team 4"),
                Orders = Dropdown("Orders" + n, canvas, "Attack", "Hold Position"),
                amount = Field("Amount" + n, "0", canvas),
                rank = Field("Rank" + n, "1.5", canvas),
                Army = Control<Image>("Army" + n, mapRect),
                UnitColor = colours[i],
            };
            // Team alternates by slot: slots 1 and 3 start on Team 1 (value 0), slots 2 and 4 on
            // Team 2.
            slot.team.value = i % 2;
            slot.ArmyArrow = Control<Image>("Arrow" + n, slot.Army.transform);
            // Left slots face right (+x), right slots face left, across the map.
            slot.Army.rectTransform.localPosition = new Vector3(i % 2 == 0 ? 120 : 280, 240 - 80 * (i / 2), 0);
            // A z-rotation of 90 degrees turns the left armies, and 270 the right ones.
            slot.Army.rectTransform.localEulerAngles = new Vector3(0, 0, i % 2 == 0 ? 90 : 270);
            var drag = slot.Army.gameObject.AddComponent<DragArmy>();
            drag.Father = mapRect;
            // Each slot's category dropdown calls UpdateUnitSubs when it changes.
            Device.Wire(slot.category, menu.UpdateUnitSubs);
        }

        GameObject loading = Object("LoadingScreen", Vector3.zero, canvas);
        menu.LoadTxt = Label("LoadText", "Loading..", true, loading.transform);
        // The loading screen is built under the canvas and then hidden; the menu keeps it in
        // LoadMenus.
        loading.SetActive(false);
        menu.LoadMenus = new[] { loading };
        menu.NotEnough = Label("NotEnough", "", false, canvas);
        var music = Engine.Prefab("MusicPlayer").AddComponent<MusicPlayer>();
        // The battle's songs, minutes long, with samples the listener mixes.
        music.Songs = new[] { Tone("Song0", 150, 0.4f), Tone("Song1", 120, 0.4f), Tone("Song2", 180, 0.4f) };
        menu.MusicPlayer = music.gameObject;

        // Order matters here. The editor only makes views for the units present now (Swordsman and
        // Archer), before AddImporting pads the library to five, and AddSettings needs the camera
        // named above to exist.
        BuildUnitEditor(menu, units, canvas);
        AddImporting(menu, units, canvas);
        AddSettings(menu, canvas);
    }

    // The menu's other parts and extra maps, each in its own file.
    static partial void AddImporting(BattleMenu menu, TheBattleMaker units, Transform canvas);
    static partial void AddSettings(BattleMenu menu, Transform canvas);
    static partial void AddFpsMap(List<MapData> maps);
    static partial void AddHazardMap(List<MapData> maps);

    // A map the menu offers: its name, the scene that holds it and where its middle is.
    static MapData MapEntry(string name, string scene)
    {
        // One prefab per map. The centre and width are both half of GridSize, so the centre sits
        // half a grid in from the origin on x and z.
        var map = Engine.Prefab(scene + " Map").AddComponent<MapData>();
        map.MapName = name;
        map.SceneName = scene;
        map.CenterPos = new Vector3(GridSize / 2f, 0, GridSize / 2f);
        map.MapWidth = GridSize / 2f;
        return map;
    }

    // The custom unit editor: preview models, the stat fields and the projectiles the maps carry.
    static void BuildUnitEditor(BattleMenu menu, TheBattleMaker units, Transform canvas)
    {
        var editor = Object("UnitCustomize", Vector3.zero).AddComponent<UnitCustomize>();
        editor.bm = units;
        editor.BattleMen = menu;
        // Start selects the default character; a change of the dropdown (from 0) loads its stats.
        editor.DefaultCharacter = 1;
        editor.CharactersView = new List<UnitCustomize.CharacterView>();
        // Every view sits at the same spot, (0, 0, 5), and is linked to its unit by LibraryId;
        // only the active one shows.
        for (int i = 0; i < units.UnitLibrary.Count; i++)
        {
            GameObject view = Object(units.UnitLibrary[i].UnitName + " View", new Vector3(0, 0, 5));
            view.SetActive(i == editor.DefaultCharacter);
            editor.CharactersView.Add(new UnitCustomize.CharacterView { Model = view, LibraryId = i });
        }
        string[] labels = { "Arrow", "Bullet", "Rock", "Small Laser", "Laser" };
        editor.ProjectileList = new List<UnitCustomize.ProjectileSel>();
        // Each selection takes its tag from ProjectileTags at the same index and fire sounds named
        // after its label, such as "Small LaserFire".
        for (int i = 0; i < labels.Length; i++)
            editor.ProjectileList.Add(new UnitCustomize.ProjectileSel
            {
                ProjectileLabel = labels[i], ProjectileTag = ProjectileTags[i], MaxRange = 200, gunfire = Sounds(labels[i] + "Fire", 2),
            });
        editor.CharacterViewList = Dropdown("CharacterView", canvas);
        editor.CustomViewList = Dropdown("CustomView", canvas);
        editor.ProjectileViewList = Dropdown("ProjectileView", canvas);
        editor.Name = Field("UnitName", "", canvas);
        editor.Health = Field("Health", "100", canvas);
        editor.Damage = Field("Damage", "20", canvas);
        editor.AttackRange = Field("AttackRange", "2", canvas);
        editor.AccuracyIn = Field("Accuracy", "90", canvas);
        editor.AttackSpeed = Field("AttackSpeed", "1", canvas);
        editor.BlockChance = Field("BlockChance", "0", canvas);
        editor.Move = Field("Move", "1", canvas);
        editor.IsMelee = Control<Toggle>("IsMelee", canvas);
        editor.IsRanged = Control<Toggle>("IsRanged", canvas);
        // Only the ranged toggle is switched off here; the melee toggle keeps its initial state.
        editor.IsRanged.isOn = false;
        Device.Wire(editor.CharacterViewList, editor.UpdateCharacterView);
        // The toggles call ToggleMeleeRanged with 0 for melee and 1 for ranged.
        Device.Wire(editor.IsMelee, () => editor.ToggleMeleeRanged(0));
        Device.Wire(editor.IsRanged, () => editor.ToggleMeleeRanged(1));
    }
}
