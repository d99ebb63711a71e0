// The battle map's sound and graphics parts: GraphicsSettings with the map's terrain, the crowd
// emitter with its seven looping sources, the limiter on the listener; and a small sound demo in
// which a volley of bullets spawns impact-sound prefabs at a wall, beside two ambience loops that K
// and C switch. Only the objects and references the scripts look up.
using UnityEngine;
using StandIn;

public static partial class Scenes
{
    public const string SoundDemo = "SoundDemo";

    static partial void AddSounds(MapParts map)
    {
        var graphics = Object("GraphicsSettings", Vector3.zero).AddComponent<GraphicsSettings>();
        graphics.terrain = Object("Terrain", Vector3.zero).AddComponent<Terrain>();

        var crowd = Object("CrowdSounds", new Vector3(GridSize / 2f, 0, GridSize / 2f)).AddComponent<CrowdSounds>();
        crowd.Cam = map.Cam.transform;
        crowd.CheerMed = Loop("CheerMedium", crowd.transform, 0.3f);
        crowd.CheerLoud = Loop("CheerLoud", crowd.transform, 0.5f);
        crowd.CheerFight = Loop("CheerFight", crowd.transform, 0.4f);
        crowd.CheerFightSmall = Loop("CheerFightSmall", crowd.transform, 0.2f);
        crowd.Running = Loop("Running", crowd.transform, 0.3f);
        crowd.Swords = Loop("Swords", crowd.transform, 0.5f);
        crowd.SwordsSmall = Loop("SwordsSmall", crowd.transform, 0.3f);

        map.Cam.gameObject.AddComponent<AudioLimit>();
    }

    // A looping source that plays from the start (Play On Awake) with a tone of the given loudness.
    static AudioSource Loop(string name, Transform parent, float loudness)
        => Looping(Object(name, parent.position, parent), Tone(name, 10, loudness));

    // A source on the object that loops the clip from the start (Play On Awake).
    static AudioSource Looping(GameObject go, AudioClip clip)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = true;
        source.Play();
        return source;
    }

    // Placeholder sound whose samples the listener mixes: a tone peaking at the given loudness.
    static AudioClip Tone(string name, float seconds, float loudness)
    {
        const int rate = 1000;
        var samples = new float[(int)(seconds * rate)];
        for (int i = 0; i < samples.Length; i++) samples[i] = loudness * Mathf.Sin(i * 0.7f);
        return Assets.AudioClip(name, seconds, samples, rate);
    }

    // Impact sounds: a volley of six bullets and a seventh, later one in flight at a wall,
    // each spawning an impact-sound prefab where it hits; two ambience loops under EnableKey.
    static void BuildSoundDemo()
    {
        Camera cam = MainCamera(new Vector3(0, 2, -5));
        cam.name = "Listener";
        cam.gameObject.AddComponent<AudioLimit>();
        Box("Ground", new Vector3(0, -5, 0), new Vector3(100, 10, 100)).layer = GroundLayer;
        Box("Wall", new Vector3(0, 2, 15), new Vector3(20, 4, 1)).layer = WallLayer;
        var grid = Object("UnitGrid", new Vector3(-30, 0, -50)).AddComponent<UnitGrid>();
        grid.GridSize = 70;
        grid.GroundLayers = 1 << GroundLayer;

        GameObject impact = Engine.Prefab("BulletImpact");
        impact.tag = "impact";
        var source = impact.AddComponent<AudioSource>();
        impact.AddComponent<ImpactSound>().Sounds = new[] { Tone("Ricochet0", 0.8f, 0.6f), Tone("Ricochet1", 0.6f, 0.6f), Tone("Ricochet2", 1, 0.6f) };
        var life = impact.AddComponent<DestroyTime>();
        life.DestroyIn = 1.5f;
        life.Volume = source;
        life.VolBoost = 0.8f;
        for (int i = 0; i < 7; i++)
        {
            var bullet = Object("Bullet" + (i + 1), new Vector3(-6 + 2 * i, 1.5f, i < 6 ? 0 : -40)).AddComponent<Projectile>();
            bullet.Impact = impact;
            bullet.Layers = 1 << WallLayer;
            bullet.DestroyTime = 1;
        }

        var ambience = Object("Ambience", Vector3.zero).AddComponent<EnableKey>();
        ambience.Ob = Loop("Wind", ambience.transform, 0.2f);
        ambience.Ob2 = Loop("Birds", ambience.transform, 0.1f);
    }
}
