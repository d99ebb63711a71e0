// The scenes a Unity build would load from files, built in code: only the objects and references
// the scripts look up. Art is a blank placeholder.
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    public const string Intro = "Intro";

    public static void Register()
    {
        Engine.RegisterScene(Intro, BuildIntro);
        RegisterDemoScenes();
        RegisterToolScenes();
    }

    // The demo and sample scenes (S6) and the mesh-tool scenes, each in its own file.
    static partial void RegisterDemoScenes();
    static partial void RegisterToolScenes();

    static GameObject Object(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    static Camera MainCamera(Vector3 position)
    {
        GameObject go = Object("Main Camera", position);
        go.tag = "MainCamera";
        go.AddComponent<AudioListener>();
        return go.AddComponent<Camera>();
    }

    static Text Label(string name, string text, bool active = true)
    {
        GameObject go = Object(name, Vector3.zero);
        go.SetActive(active);
        Text t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    // S1: the title rises out of the water, the theme starts, the screen fades and MainMenu loads.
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
