/*
 * An editor-only tool driven by two inspector tick boxes; it runs only while the game is not
 * playing. UpdateMapInfo centres this object and the map camera over the unit grid and copies the
 * name, centre, width and image into MapDataPrefab. UpdateMapImage renders the camera top-down
 * into its target texture and saves it as a PNG under Assets/MapsUEBS. The image step reads
 * CenterPos and MapWidth, so the info step should run first. Each flag clears itself after one
 * run.
 */
using UnityEngine;
using System.IO;

[ExecuteInEditMode]
public class MapData : MonoBehaviour {

    public string MapName = "Map";

    public string SceneName = "DesertCity";

    public int MapTexRes = 4096;

    //Tick on to regenerate the map image
    public bool UpdateMapImage;


    //Tick on to update the map info
    public bool UpdateMapInfo;

    public MapData MapDataPrefab;

    public UnitGrid MapGrid;

    public Vector3 CenterPos;

    public float MapWidth;

    public Texture2D MapImage;

    public Sprite MapSprite;

    public Texture2D MapImageFile;

    public Camera CameraMap;

    // Use this for initialization
    void Start () {
        

	}
	
	// Update is called once per frame
	void Update () {

        if(!Application.isPlaying)
        {


            if(UpdateMapInfo)
            {
                // Half the grid size. With GridSize 1000, MapWidth is 500 and the centre sits 500
                // units in on both x and z.
                MapWidth = (MapGrid.GridSize / 2);

                CenterPos = MapGrid.transform.position;

                CenterPos.x += MapWidth;
                CenterPos.z += MapWidth;

                transform.position = CenterPos;


                CameraMap.orthographic = true;
                // An orthographic size is half the view's height, so a size equal to MapWidth
                // frames the whole grid.
                CameraMap.orthographicSize = MapWidth;

                CameraMap.transform.GetComponent<Transform>().rotation = Quaternion.LookRotation(Vector3.down);

                Vector3 mp = CenterPos;
                // The camera sits 200 units above the centre, looking straight down.
                mp.y += 200;

                CameraMap.transform.GetComponent<Transform>().position = mp;


                MapDataPrefab.CenterPos = CenterPos;
                MapDataPrefab.MapName = MapName;
                MapDataPrefab.MapImageFile = MapImageFile;
                MapDataPrefab.MapWidth = MapWidth;

                UpdateMapInfo = false;
            }

            if(UpdateMapImage)
            {
                CameraMap.orthographic = true;
                CameraMap.orthographicSize = MapWidth;

                CameraMap.transform.GetComponent<Transform>().rotation = Quaternion.LookRotation(Vector3.down);

                Vector3 mp = CenterPos;
                mp.y += 200;

                CameraMap.transform.GetComponent<Transform>().position = mp;

                // Both sides use the render texture's width, so the image is square; ReadPixels
                // copies from whatever RenderTexture.active is, once the camera has rendered from
                // where it now stands.
                Texture2D MapPic = new Texture2D(CameraMap.targetTexture.width, CameraMap.targetTexture.width);
                CameraMap.Render();

                RenderTexture.active = CameraMap.targetTexture;
                MapPic.ReadPixels(new Rect(0, 0, CameraMap.targetTexture.width, CameraMap.targetTexture.height), 0, 0);
                MapPic.Apply();

                byte[] dat = MapPic.EncodeToPNG();

                // In the editor, Application.dataPath is the Assets folder. File.WriteAllBytes
                // throws if the MapsUEBS folder does not exist.
                File.WriteAllBytes(Application.dataPath + "/MapsUEBS/" + MapName  + ".png", dat);

                MapImage = MapPic;

                UpdateMapImage = false;


            }

        }

	}



}
