// The scenes a Unity build would load from files, built in code: only the objects and references
// the scripts look up. Art is a blank placeholder.
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    public const string Intro = "Intro";

    /// <summary>
    /// Parenting comes before the position is set: with worldPositionStays false, the position
    /// given is always world space, whatever the parent's own transform.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(Intro, BuildIntro);
        Engine.RegisterScene(MainMenu, BuildMainMenu);
        Engine.RegisterScene(DesertCity, BuildDesertCity);
        Engine.RegisterScene(SoundDemo, BuildSoundDemo);
        RegisterDemoScenes();
        RegisterToolScenes();
        RegisterFpsMap();
        RegisterHazardMap();
    }

    // The demo and sample scenes, the mesh-tool scenes and the other battle maps, each in
    // its own file.
    static partial void RegisterDemoScenes();
    static partial void RegisterToolScenes();
    static partial void RegisterFpsMap();
    static partial void RegisterHazardMap();

    static GameObject Object(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    // A solid box: a collider the size of the object, and a renderer.
    static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        GameObject go = Object(name, position, parent);
        // The scale, not the collider's size, carries the dimensions, so the collider grows and
        // shrinks with the object.
        go.transform.localScale = size;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static Camera MainCamera(Vector3 position)
    {
        GameObject go = Object("Main Camera", position);
        // Camera.main finds the camera by this tag. The listener lets the scene's AudioSources be
        // heard.
        go.tag = "MainCamera";
        go.AddComponent<AudioListener>();
        return go.AddComponent<Camera>();
    }

    static Text Label(string name, string text, bool active = true, Transform parent = null)
    {
        GameObject go = Object(name, Vector3.zero, parent);
        go.SetActive(active);
        Text t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    static T Named<T>(string name, Vector3 position, Transform parent = null) where T : Component
        => Object(name, position, parent).AddComponent<T>();

    static T Control<T>(string name, Transform parent = null) where T : Component => Named<T>(name, Vector3.zero, parent);

    static Dropdown Dropdown(string name, Transform parent, params string[] options)
    {
        var d = Control<Dropdown>(name, parent);
        d.image = Control<Image>(name + "Image", d.transform);
        d.captionText = Label(name + "Caption", "", true, d.transform);
        foreach (string o in options) d.options.Add(new Dropdown.OptionData(o));
        // This runs after the options are added, so the caption shows the selected option instead
        // of staying blank.
        d.RefreshShownValue();
        return d;
    }

    static InputField Field(string name, string text, Transform parent = null)
    {
        var f = Control<InputField>(name, parent);
        f.text = text;
        return f;
    }

    // Placeholder art: a unit cube.
    static Mesh Cube()
    {
        var m = new Mesh { name = "Cube" };
        var v = new Vector3[8];
        // Bits 0, 1 and 2 of i choose -0.5 or +0.5 on x, y and z. For example, i = 5 (binary 101)
        // gives (0.5, -0.5, 0.5).
        for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
        m.vertices = v;
        // Twelve triangles, two per face, index the eight corners above.
        m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        m.RecalculateNormals();
        return m;
    }

    static Material Material(string name) => new Material(Shader.Find("Standard")) { name = name };

    static AudioClip[] Sounds(string name, int count)
    {
        var clips = new AudioClip[count];
        // Clips are named with the name plus their index. For example, Sounds("Step", 3) gives
        // Step0, Step1 and Step2.
        for (int i = 0; i < count; i++) clips[i] = Assets.AudioClip(name + i, 1);
        return clips;
    }

    // The title rises out of the water, the theme starts, the screen fades and MainMenu loads.
    static void BuildIntro()
    {
        Camera cam = MainCamera(new Vector3(0, 4, -15));
        GameObject title = Object("Title", new Vector3(0, -6, 0));
        var move = title.AddComponent<TextMove>();
        move.MaxHeight = 8;
        move.SplashHeight = 0;
        move.ThemeHeight = 4;
        move.Cam = cam.transform;
        move.source = title.AddComponent<AudioSource>();
        move.source2 = cam.gameObject.AddComponent<AudioSource>();
        move.DeepSound = Assets.AudioClip("DeepSound", 4);
        move.SurfaceSound = Assets.AudioClip("SurfaceSound", 2);
        move.Theme = Object("Theme", Vector3.zero);
        move.Theme.AddComponent<AudioSource>().clip = Assets.AudioClip("Theme", 60);
        move.Theme.SetActive(false);
        move.fade = Object("Fade", Vector3.zero).AddComponent<Fading>();
        move.LoadingText = Label("LoadingText", "Loading..", false).transform;
        Device.Watch(title);
    }
}
