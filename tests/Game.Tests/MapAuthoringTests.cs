/*
 * Loads the map-authoring scene, sets the map's info flag and runs one frame, then checks that the
 * flag was cleared and that the map, its prefab data and a straight-down orthographic camera all
 * sit at the centre of its width. It then sets the image flag, runs another frame, and reads the
 * written PNG back to check its size and colour.
 */
using System.IO;
using BigGustave;
using StandIn;
using UnityEngine;
using Xunit;

// In the editor, the map's ticks frame the grid with the map camera and export its image.
public class MapAuthoringTests : GameTest
{
    [Fact]
    public void TheTicksFrameTheGridThenWriteTheMapImageAsAPng()
    {
        Engine.LoadScene(Scenes.MapAuthoring);
        var map = Device.Find("Map").GetComponent<MapData>();
        Camera camera = map.CameraMap;
        map.UpdateMapInfo = true;
        Engine.Frame();
        Assert.False(map.UpdateMapInfo);
        Assert.Equal(50, map.MapWidth);
        Assert.Equal(new Vector3(50, 0, 50), map.transform.position);
        Assert.True(camera.orthographic);
        Assert.Equal(50, camera.orthographicSize);
        Assert.Equal(new Vector3(50, 200, 50), camera.transform.position);
        // Compared within a tolerance rather than exactly, since a rotated transform's forward
        // vector carries float rounding.
        Assert.True(Vector3.Distance(Vector3.down, camera.transform.forward) < 1e-5f);
        Assert.Equal(new Vector3(50, 0, 50), map.MapDataPrefab.CenterPos);
        Assert.Equal("DesertCity", map.MapDataPrefab.MapName);
        Assert.Equal(50, map.MapDataPrefab.MapWidth);

        map.UpdateMapImage = true;
        Engine.Frame();
        Assert.False(map.UpdateMapImage);
        Assert.Equal(64, map.MapImage.width);
        string file = Application.dataPath + "/MapsUEBS/DesertCity.png";
        // Reading the file from disk checks what was actually written, not only the in-memory
        // texture.
        Png png = Png.Open(File.ReadAllBytes(file));
        Assert.Equal(64, png.Width);
        Assert.Equal(64, png.Height);
        // Nothing renders here: the camera's texture, and so the image, is opaque black.
        Pixel corner = png.GetPixel(0, 63);
        Assert.Equal((0, 0, 0, 255), (corner.R, corner.G, corner.B, corner.A));
    }
}
