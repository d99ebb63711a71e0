using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The render helpers hand the shaders their globals, keywords and textures, and schedule
// their cameras; in the editor the occlusion baker and the light camera.
public class RenderHelperTests : GameTest
{
    static T On<T>(string name) where T : Component => Device.Find(name).GetComponent<T>();

    [Fact]
    public void TheSunSchedulesCloseFarAndGIPassesAndTheMapsHelpersFeedTheShaders()
    {
        Engine.LoadScene(Scenes.DesertCity);
        var sun = On<SunLightGI>("SunShadows");
        Camera cam = sun.Cam;
        Engine.Run(2);
        // Three Res² float textures; the close pass went out at once, with the sun's frame.
        Assert.All(new[] { sun.CloseDepth, sun.FarDepth, sun.GI }, t => Assert.Equal((512, 512), (t.width, t.height)));
        Assert.Same(sun.CloseDepth, cam.targetTexture);
        Assert.True(cam.enabled);
        Assert.Equal(50, cam.orthographicSize);
        Assert.Same(sun.CloseDepth, Shader.GetGlobalTexture("SunDepth"));
        Assert.Equal((Vector4)sun.MyLight.transform.forward, Shader.GetGlobalVector("SunDirection"));
        Assert.Equal((Vector4)Camera.main.transform.position, Shader.GetGlobalVector("PlayerPos"));
        Assert.True(new[] { "ShadOn", "SunOn", "SoftShadOn", "DistShadOn" }.All(Shader.IsKeywordEnabled));
        Assert.False(Shader.IsKeywordEnabled("FarOn"));
        // A static sun then rests until its next pass.
        Engine.Run(2);
        Assert.False(cam.enabled);

        // One frame in five (counted from the first) is a GI frame; the far pass comes about
        // 0.4 s after the close one.
        int gi = 0, frames = 0;
        while (!Shader.IsKeywordEnabled("FarOn"))
        {
            Engine.Frame();
            frames++;
            if (sun.UpdateGI) gi++;
            if (sun.UpdateGI) Assert.Same(sun.GI, Shader.GetGlobalTexture("SunGI"));
            Assert.True(frames < 20, "no far pass");
        }
        Assert.InRange(frames, 9, 13);
        Assert.Equal((4 + frames) / 5, gi);
        Assert.Same(sun.FarDepth, cam.targetTexture);
        Assert.Equal(250, cam.orthographicSize);
        Assert.Same(sun.FarDepth, Shader.GetGlobalTexture("SunFarDepth"));
        // The clouds scroll by their speed and the day's scale.
        float clouds = Shader.GetGlobalFloat("CloudMove");
        Engine.Frame();
        Assert.Equal(-sun.CloudMoveSpeed * DayNightCycle.DayScale * Time.deltaTime, Shader.GetGlobalFloat("CloudMove") - clouds, 3);

        // Without shadows the keyword is off, and even a dynamic sun's close pass leaves the
        // camera off: only GI frames use it.
        sun.EnableShadows = false;
        sun.Dynamic = true;
        Engine.Run(6);
        Assert.False(Shader.IsKeywordEnabled("ShadOn"));
        Assert.False(cam.enabled && !sun.UpdateGI);

        // The water's depth was captured in its first three frames, then camera and script went off.
        var water = On<WaterDepthRender>("Water");
        Assert.Same(water.texx, Shader.GetGlobalTexture("_WATT"));
        Assert.Equal((512, 512), (water.texx.width, water.texx.height));
        Assert.Same(water.texx, water.GetComponent<Camera>().targetTexture);
        Assert.False(water.enabled || water.GetComponent<Camera>().enabled);
        Assert.Equal(water.Depth, Shader.GetGlobalFloat("depthh"));
        Assert.Equal((Vector4)water.transform.position, Shader.GetGlobalVector("ycpos"));

        // The dome's globals follow it; its radius is half its width.
        Transform dome = Device.Find("Dome").transform;
        dome.position = new Vector3(10, 2, 30);
        dome.localScale = new Vector3(5, 1, 1);
        Engine.Frame();
        Assert.Equal(new Vector4(10, 2, 30, 0), Shader.GetGlobalVector("SpherePos"));
        Assert.Equal(2.5f, Shader.GetGlobalFloat("SphereScale"));
    }

    [Fact]
    public void TheFireStepsThroughItsFlipbookRowByRowAndWraps()
    {
        Engine.LoadScene(Scenes.DesertCity);
        Material fire = On<ParticleAnim>("Fire").Mat;
        Engine.Run(1);
        Assert.Equal(new Vector2(0.125f, 0), fire.mainTextureOffset);
        Engine.Run(7);
        Assert.Equal(new Vector2(0, -0.125f), fire.mainTextureOffset);
        Engine.Run(8 * 7 - 1);
        Assert.Equal(new Vector2(0.875f, -0.875f), fire.mainTextureOffset);
        Engine.Run(1);
        Assert.Equal(Vector2.zero, fire.mainTextureOffset);
    }

    [Fact]
    public void InTheEditorTheOcclusionBakeDarkensBehindTheWallAndTheLightCamFeedsTheShaders()
    {
        Engine.LoadScene(Scenes.LightBaking);
        Assert.False(Application.isPlaying);
        var baker = On<OcclusionMapGen>("Occlusion");
        Engine.Frame();
        Assert.Null(baker.Map);
        Assert.Equal(-200, baker.PlaneOb.position.y);

        baker.GenerateMap = true;
        Engine.Frame();
        Assert.False(baker.GenerateMap);
        Assert.Equal((16, 16), (baker.Map.width, baker.Map.height));
        Assert.Same(baker.Map, baker.PlaneOb.GetComponent<Renderer>().sharedMaterial.mainTexture);
        // Cell (row, column) stands at x = 2 - column / 4, z = row / 4 - 2; the wall at x = -1
        // shades the cells beyond it from the rest of the yard, their mirror images are open.
        float Light(int row, int column) => baker.Colors[row * 16 + column].r;
        for (int row = 4; row < 12; row++)
            Assert.True(Light(row, 13) < Light(row, 3) * 0.8f, "row " + row + ": " + Light(row, 13) + " vs " + Light(row, 3));
        // The texture is the bake turned half round.
        Assert.Equal(baker.Colors[0], baker.Map.GetPixels()[255]);

        var lights = On<LightCam>("LightCam");
        Assert.Equal((512, 512), (lights.RendTex.width, lights.RendTex.height));
        Assert.Same(lights.RendTex, lights.MyCam.targetTexture);
        Assert.Same(lights.RendTex, Shader.GetGlobalTexture("Lightstex"));
        Assert.Equal(10f / 512, Shader.GetGlobalFloat("GridSize"));
        Assert.Equal(new Vector4(0, 20, 0, 0), Shader.GetGlobalVector("lcampos"));
        Assert.Equal(new Vector4(0.5f, 0.7f, 1, 1), Shader.GetGlobalVector("SkyColor"));
        Assert.True(Printed(lights.transform.forward.ToString()));
        // Made once; the tick makes them anew.
        RenderTexture made = lights.RendTex;
        Engine.Frame();
        Assert.Same(made, lights.RendTex);
        lights.CreateTextures = true;
        Engine.Frame();
        Assert.NotSame(made, lights.RendTex);
    }

    // Rows of length cells, each a cell ahead of the last, however wide; without a plane the
    // bake is kept all the same.
    [Fact]
    public void TheOcclusionGridStepsRowByRowAndBakesWithoutAPlane()
    {
        Engine.LoadScene(Scenes.LightBaking);
        var baker = On<OcclusionMapGen>("Occlusion");
        baker.length = 8;
        baker.PlaneOb = null;
        baker.GenerateMap = true;
        Engine.Frame();
        Assert.False(baker.GenerateMap);
        Assert.Equal((8, 16), (baker.Map.width, baker.Map.height));
        for (int u = 8; u < baker.Grid.Length; u++)
            Assert.Equal(0, Vector3.Distance(baker.Grid[u - 8] + Vector3.forward * 0.25f, baker.Grid[u]), 4);
    }
}
