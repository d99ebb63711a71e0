// Flight on the battle maps: the free fly camera and the cinematic camera on the main camera,
// and the in-game menu's Exit To Menu label.
using UnityEngine;

public static partial class Scenes
{
    static partial void AddFlight(MapParts map)
    {
        // The flycam moves the camera itself, so it flies free of the rig: under a turning rig
        // the mouse would swing it round the rig and turn it twice over. Esc then stops its own
        // mouse look (ms), since ms2 is no longer its parent's.
        map.Cam.transform.SetParent(null, true);
        var fly = map.Cam.gameObject.AddComponent<ExtendedFlycam>();
        fly.GroundCollision = 1 << GroundLayer;
        // The camera keeps 40 units inside the grid's edge.
        fly.CamRestrict = 40;

        var cinematic = map.Cam.gameObject.AddComponent<AutoCinematic>();
        cinematic.PressAny = Label("PressAny", "Press Any Key To Start", false, map.Canvas).gameObject;

        // Only the label of the menu's button to the main menu is made: no button is wired here.
        // The device's `call Main_Camera LoadMenu` (fly.LoadMenu) and `call InGameMenu Cini`
        // (map.Hud.Cini) stand in for the Exit To Menu and Cinematic buttons.
        Label("ExitToMenu", "Exit To Menu", true, map.Hud.Menu.transform);
    }
}
