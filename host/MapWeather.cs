// Weather and light on the battle map: the day's clock and sky (DayNightCycle, RenderGIPlane), the
// weather planner with the menu's weathers in the menu's order, the rain that follows the camera,
// and the render helpers (sun shadows and GI, the water's depth and light, a sphere occluder, a
// flipbook fire). Only the objects and references the scripts look up.
using UnityEngine;
using StandIn;

public static partial class Scenes
{
    static partial void AddWeather(MapParts map)
    {
        Light sun = Object("Sun", new Vector3(GridSize / 2f, 100, GridSize / 2f)).AddComponent<Light>();
        sun.type = LightType.Directional;
        var gi = Object("GIPlane", Vector3.zero).AddComponent<RenderGIPlane>();
        // The sun's path runs a little off east-west.
        var day = Object("DayNight", Vector3.zero).AddComponent<DayNightCycle>();
        day.transform.rotation = Quaternion.Euler(0, 30, 0);
        day.DayLength = 50;
        day.GI = gi;
        day.Sun = sun;
        map.DayNight = day;
        map.GI = gi;

        // Rain: drops spawned round the camera; the drop model under it is what the drops look like.
        var rain = Object("Rain", map.Cam.transform.position, map.Cam.transform).AddComponent<BGWeatherParticles>();
        Transform model = Object("RainDrop", rain.transform.position, rain.transform).transform;
        GameObject streak = Object("Streak", model.position, model);
        streak.transform.localScale = new Vector3(0.02f, 0.6f, 0.02f);
        streak.AddComponent<MeshFilter>().sharedMesh = Cube();
        rain.GenerateMesh = new Renderer[] { streak.AddComponent<MeshRenderer>() };
        rain.Mat = Material("Rain");
        rain.Life = 1.5f;
        rain.SpawnRate = 0;
        rain.ForceMult = 25;
        rain.SpawnRadius = new Vector3(80, 10, 80);
        rain.SpawnOffset = new Vector3(0, 25, 0);
        rain.LockVert = true;
        var sound = Looping(rain.gameObject, Assets.AudioClip("Rain", 20));
        sound.volume = 0;

        var weather = Object("Weather", Vector3.zero).AddComponent<WeatherGenerator>();
        weather.DayNight = day;
        weather.GI = gi;
        weather.RainPrefab = model;
        weather.RainPart = rain;
        weather.RainSound = sound;
        weather.RandomWeather = true;
        weather.Scheduale = new int[24];
        // The menu's order: index n of its Weather dropdown (n > 0) is weather n - 1.
        weather.Weathers = new[]
        {
            Weather("Clear", "Sun", new Color(0.25f, 0.5f, 0.9f), new Color(1, 0.95f, 0.85f), 0, 3, 1),
            Weather("Cloudy", "Clouds", new Color(0.55f, 0.6f, 0.66f), new Color(0.75f, 0.75f, 0.75f), 0, 2, 0, 2),
            Weather("Rain", "Rain", new Color(0.3f, 0.33f, 0.38f), new Color(0.45f, 0.47f, 0.5f), 12000, 1, 1),
        };

        // The sun's shadow and GI camera, pointed by the sun.
        GameObject shadows = Object("SunShadows", sun.transform.position);
        Camera shadowCam = shadows.AddComponent<Camera>();
        shadowCam.orthographic = true;
        shadowCam.enabled = false;
        var sunGI = shadows.AddComponent<SunLightGI>();
        sunGI.MyLight = sun;
        sunGI.Cam = shadowCam;
        sunGI.DepthShader = Shader.Find("Hidden/SunDepth");
        sunGI.CloudMap = new Texture2D(64, 64) { name = "Clouds" };
        sunGI.StaticSetting = 1 << GroundLayer;
        sunGI.DynamicSetting = -1;
        sunGI.Res = 512;

        // The oasis: its depth is captured once from above; its light takes the horizon's colour.
        var depth = DownCamera("Water", new Vector3(150, 30, 230), 20).gameObject.AddComponent<WaterDepthRender>();
        depth.WaterObject = Object("WaterSurface", new Vector3(150, 0.2f, 230)).transform;
        depth.shad = Shader.Find("Hidden/WaterDepth");
        depth.Res = 512;
        Light waterLight = Object("WaterLight", new Vector3(150, 5, 230)).AddComponent<Light>();
        waterLight.gameObject.AddComponent<WaterLight>().MyLight = waterLight;

        // A dome that the shaders darken round, and a fire playing an 8 x 8 flipbook.
        GameObject dome = Object("Dome", new Vector3(230, 8, 70));
        dome.transform.localScale = Vector3.one * 12;
        dome.AddComponent<SphereOcclude>();
        GameObject fire = Object("Fire", new Vector3(86, 9, 70));
        var fireRenderer = fire.AddComponent<MeshRenderer>();
        fireRenderer.sharedMaterial = Material("Fire");
        fire.AddComponent<ParticleAnim>().Mat = fireRenderer.sharedMaterial;
    }

    // An orthographic camera looking straight down.
    static Camera DownCamera(string name, Vector3 position, float size)
    {
        GameObject go = Object(name, position);
        go.transform.rotation = Quaternion.Euler(90, 0, 0);
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = size;
        return cam;
    }

    // A weather's colours from its day sky and sun: an orange morning, a dark blue night.
    static WeatherGenerator.WeatherColor Weather(string name, string name2, Color sky, Color sun, int rain, int common, params int[] connections)
    {
        Color dawn = new Color(1, 0.55f, 0.3f), night = new Color(0.03f, 0.04f, 0.1f);
        return new WeatherGenerator.WeatherColor
        {
            WeatherName = name, WeatherName2 = name2,
            DaySkyTop = sky, DaySkyHor = Color.Lerp(sky, Color.white, 0.4f),
            MornSkyTop = Color.Lerp(sky, dawn, 0.3f), MornSkyHor = Color.Lerp(sky, dawn, 0.7f),
            NightSkyTop = night, NightSkyHor = Color.Lerp(night, sky, 0.15f),
            DaySunColor = sun, MornSunColor = Color.Lerp(sun, dawn, 0.6f), NightSunColor = Color.Lerp(night, sun, 0.1f),
            Connections = new System.Collections.Generic.List<int>(connections),
            RainAmount = rain, Common = common,
        };
    }
}
