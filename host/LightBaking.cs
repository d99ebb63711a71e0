// In the editor (not playing): the ambient-occlusion baker over a small yard with a wall, and
// the light-space camera that hands its texture and frame to the shaders.
using UnityEngine;
using StandIn;

public static partial class Scenes
{
    public const string LightBaking = "LightBaking";

    static void BuildLightBaking()
    {
        Engine.EditMode = true;
        var occlusion = Object("Occlusion", Vector3.zero).AddComponent<OcclusionMapGen>();
        GameObject plane = Object("OcclusionPlane", Vector3.zero);
        plane.AddComponent<MeshRenderer>().sharedMaterial = Material("Occlusion");
        occlusion.PlaneOb = plane.transform;
        // The yard is 16 x 16 cells of 0.25 round the baker; the wall stands on its -x side.
        Box("Wall", new Vector3(-1, 0, 0), new Vector3(0.1f, 1, 3));

        Camera cam = DownCamera("LightCam", new Vector3(0, 20, 0), 10);
        var lightCam = cam.gameObject.AddComponent<LightCam>();
        lightCam.MyCam = cam;
        lightCam.RenderWith = Shader.Find("Hidden/LightPos");
        lightCam.SkyColor = new Color(0.5f, 0.7f, 1);
    }
}
