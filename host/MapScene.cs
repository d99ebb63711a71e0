// The battle map "DesertCity": a ground with a few buildings under the battle grid, the
// crowd simulation, the tagged managers the companies look up (battle, sounds, blood,
// projectiles), the camera and the battle HUD. Only the objects and references the scripts look up.
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    public const string DesertCity = "DesertCity";
    public const int GridSize = 300;

    // What the parts of a battle map share: the camera rig, the HUD canvas and the scripts on it.
    public class MapParts
    {
        public GameObject Rig;
        public Camera Cam;
        public MousetimeC Ms, Ms2;
        public Transform Canvas;
        public InGameMenu Hud;
        public PlayerControl Player;
        public UnitGrid Grid;
        public DayNightCycle DayNight;
        public RenderGIPlane GI;
    }

    // The other parts of the battle maps, each in its own file.
    static partial void AddFlight(MapParts map);
    static partial void AddPlayer(MapParts map);
    static partial void AddGodPowers(MapParts map);
    static partial void AddWeather(MapParts map);
    static partial void AddSounds(MapParts map);

    static void BuildDesertCity() => BuildBattleMap();

    // A battle map: ground and houses under the grid, the crowd simulation, the tagged managers,
    // the camera and the HUD. Other maps build on it.
    static MapParts BuildBattleMap()
    {
        Engine.Layers["Ground"] = GroundLayer;
        GameObject rig = Object("CameraRig", new Vector3(GridSize / 2f, 20, GridSize / 2f));
        var ms2 = rig.AddComponent<MousetimeC>();
        Camera cam = MainCamera(rig.transform.position);
        cam.transform.SetParent(rig.transform, true);
        var ms = cam.gameObject.AddComponent<MousetimeC>();

        Box("Ground", new Vector3(GridSize / 2f, -5, GridSize / 2f), new Vector3(GridSize * 2, 10, GridSize * 2)).layer = GroundLayer;
        // The city: a few blocks of houses away from the middle of the map.
        for (int i = 0; i < 4; i++)
            Box("House" + i, new Vector3(70 + 160 * (i % 2), 4, 70 + 160 * (i / 2)), new Vector3(16, 8, 12)).layer = GroundLayer;

        var grid = Object("UnitGrid", Vector3.zero).AddComponent<UnitGrid>();
        grid.GridSize = GridSize;
        grid.GroundLayers = 1 << GroundLayer;
        var movement = Object("Movement", Vector3.zero).AddComponent<ThreadedMovement>();
        movement.Cam = cam.transform;
        movement.StressAmount = 1;

        Transform canvas = Control<RectTransform>("Canvas");
        GameObject battle = Object("Battle", Vector3.zero);
        battle.tag = "battle";
        var slow = battle.AddComponent<SlowTime>();
        slow.Victorious = Label("Victorious", "", false, canvas);
        slow.Active = Control<Toggle>("SlowMotion", canvas);
        slow.Active.isOn = false;
        slow.TimeScaler = Control<Slider>("TimeScale", canvas);
        slow.TimeScaler.minValue = 0.1f;
        slow.TimeValue = Label("TimeValue", "", true, canvas);

        Tagged("UnitSounds", "unitsounds").AddComponent<UnitSoundManage>();
        Blood("Blood", "blood", 8);
        Blood("BloodSplat", "bloodsplat", 20);
        foreach (string tag in ProjectileTags)
        {
            var shots = Tagged(tag + "Manager", tag).AddComponent<MassProjectile>();
            shots.ProjectileName = tag;
            shots.Mesh = Cube();
            shots.Mat = Material(tag);
            shots.MoveSpeed = 60;
            shots.GravSpeed = 10;
            shots.BulletHits = Sounds(tag + "Hit", 2);
        }

        var hud = Object("InGameMenu", Vector3.zero).AddComponent<InGameMenu>();
        hud.Menu = Object("Menu", Vector3.zero, canvas);
        hud.Menu.SetActive(false);
        hud.Slider = Object("TimeSlider", Vector3.zero, canvas);
        hud.ChuckErr = Label("ChuckError", "Chuck Mode units cannot fight each other.", false, canvas).gameObject;
        hud.LoadingUnits = Label("LoadingUnits", "Loading Units", true, canvas).gameObject;
        hud.PressK = Label("PressK", "", false, canvas).gameObject;
        hud.ms = ms;
        hud.ms2 = ms2;
        hud.HelpMessage = Object("HelpMessage", Vector3.zero, canvas);
        hud.HelpMessage.SetActive(false);
        hud.Cross = Object("Crosshair", Vector3.zero, canvas);
        hud.CiniText = Label("CinematicText", "", true, canvas);

        var player = Object("PlayerControl", Vector3.zero).AddComponent<PlayerControl>();
        player.Cam = cam.transform;
        player.UnitCam = Object("UnitCam", Vector3.zero).transform;
        player.mousecam = ms;
        player.RayLay = 1 << GroundLayer;
        player.PossessMessage = Label("PossessMessage", "Possess: Right Click", false, canvas).gameObject;
        player.Rallied = Label("Rallied", "", true, canvas);
        player.OrderOptions = Object("OrderOptions", Vector3.zero, canvas).transform;
        player.OrderOptions.gameObject.SetActive(false);
        string[] orders = { "1. Rally", "2. Attack Target", "3. Guard", "4. Hold Ground", "5. Follow Me", "6. Disband", "V. Cancel" };
        player.Orders = new Text[orders.Length];
        for (int i = 0; i < orders.Length; i++) player.Orders[i] = Label("Order" + (i + 1), orders[i], true, player.OrderOptions);

        var parts = new MapParts { Rig = rig, Cam = cam, Ms = ms, Ms2 = ms2, Canvas = canvas, Hud = hud, Player = player, Grid = grid };
        AddFlight(parts);
        AddPlayer(parts);
        // Before the god powers: the nuke flashes the sky through the weather's DayNight and GI.
        AddWeather(parts);
        AddGodPowers(parts);
        AddSounds(parts);
        return parts;
    }

    static GameObject Tagged(string name, string tag)
    {
        GameObject go = Object(name, Vector3.zero);
        go.tag = tag;
        return go;
    }

    // A blood (or dust) decal emitter: a burst of particles baked once into mesh frames, replayed per hit.
    static PartielRender Blood(string name, string tag, int amount)
    {
        GameObject particle = Engine.Prefab(name + "Drop");
        particle.AddComponent<MeshFilter>().sharedMesh = Cube();
        particle.AddComponent<MeshRenderer>().sharedMaterial = Material(name);
        var blood = Tagged(name, tag).AddComponent<PartielRender>();
        blood.Particle = particle;
        blood.Amount = amount;
        blood.BakeParticles = true;
        blood.CaptureTime = 1;
        return blood;
    }
}
