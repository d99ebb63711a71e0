// The demo and sample scenes (S6), built in code: only the objects and references their scripts
// look up. Art is a blank placeholder.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    public const string Longbow = "Longbow";
    const int PlayerLayer = 8;

    static partial void RegisterDemoScenes()
    {
        Engine.RegisterScene(Longbow, BuildLongbow);
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        GameObject go = Object(name, position, parent);
        go.transform.localScale = size;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static Animation Clips(GameObject go, params (string name, float length)[] clips)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (var (name, length) in clips) Clip(anim, name, length);
        return anim;
    }

    static AnimationClip Clip(Animation anim, string name, float length)
    {
        AnimationClip clip = Assets.AnimationClip(name, length);
        Assets.AddClip(anim, clip);
        return clip;
    }

    // A slider whose change event calls a method of a script on its object, as a scene's
    // On Value Changed entry would (Unity's event system invokes it by reflection).
    static void Slider(MonoBehaviour target, string method, float min, float max, float value)
    {
        Slider slider = target.gameObject.AddComponent<Slider>();
        slider.maxValue = max;
        slider.minValue = min;
        slider.value = value;
        MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Device.Wire(slider, () => m.Invoke(target, null));
    }

    // J29: a first-person archer with a longbow, a target bale 20 m ahead, a pause panel and the
    // bow's setting sliders.
    static void BuildLongbow()
    {
        Engine.Layers["Player"] = PlayerLayer;
        Box("Ground", new Vector3(0, -0.5f, 20), new Vector3(60, 1, 80));
        GameObject bale = Box("Target", new Vector3(0, 1, 20), new Vector3(2, 2, 1));
        bale.AddComponent<Rigidbody>().mass = 5;

        GameObject player = Object("Player", Vector3.zero);
        player.tag = "Player";
        player.layer = PlayerLayer;
        Transform pivot = Object("CharacterPivot", new Vector3(0, 1.5f, 0), player.transform).transform;
        GameObject bow = Object("Longbow", new Vector3(0.2f, 1.4f, 0.5f), pivot);
        Clips(bow, ("Bow_draw", 2), ("Bow_shoot", 1), ("Bow_ready", 1), ("Bow_aim", 1), ("Bow_idle", 1));
        bow.AddComponent<AudioSource>();
        GameObject nocked = Object("ArrowSpawn", new Vector3(0.2f, 1.5f, 0.6f), pivot);
        nocked.AddComponent<MeshRenderer>();
        GameObject eye = Object("FirstPersonCharacter", new Vector3(0, 1.6f, 0), player.transform);
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();
        eye.AddComponent<AudioListener>();
        player.AddComponent<CharacterStats>();

        GameObject arrow = Engine.Prefab("Arrow");
        arrow.AddComponent<Rigidbody>().mass = 2;
        arrow.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.8f);
        arrow.AddComponent<AudioSource>();
        var stuck = arrow.AddComponent<ArrowStuck>();
        stuck.hitSound = Assets.AudioClip("ArrowHit", 0.5f);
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
        panel.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        var pause = Object("Pause", Vector3.zero).AddComponent<PauseScript>();
        pause.longbowScript = shoot;
        pause.panel = panel.transform;
        foreach (var (name, min, max, value) in new[] { ("MaxPower", 1f, 6f, 5f), ("PowerMultiplier", 500f, 2000f, 2000f),
            ("MinPower", 0.1f, 1f, 0.5f), ("DrawSpeed", 0.1f, 3f, 0.5f), ("TimeBetweenShots", 0f, 2f, 0.5f) })
        {
            var controls = Object(name, Vector3.zero, panel.transform).AddComponent<GUIControls>();
            controls.player = player.transform;
            Slider(controls, "Set" + name, min, max, value);
        }
        Device.Watch(bale);
    }
}
