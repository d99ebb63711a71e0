// Possession on the battle maps: the HUD of PlayerControl (the order prompt, the damage, kill and
// death notes, the counters, the possessed soldier's health bar), the crowd's answer to an order,
// the range marks shown while the order menu is open, and the flycam it hands the camera back to.
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    static partial void AddPlayer(MapParts map)
    {
        PlayerControl player = map.Player;
        // The flycam that the flight part puts on the camera.
        player.fly = map.Cam.GetComponent<ExtendedFlycam>();

        player.PressV = Label("PressV", "Press V: Orders", false, map.Canvas).gameObject;
        player.DamageInd = Label("DamageInd", "", false, map.Canvas);
        player.KillInd = Label("KillInd", "", false, map.Canvas);
        player.DeathInd = Label("DeathInd", "You Died", false, map.Canvas);
        player.KillsText = Label("KillsText", "", true, map.Canvas);
        player.DeathsText = Label("DeathsText", "", true, map.Canvas);

        player.HPUI = Object("HPUI", Vector3.zero, map.Canvas).transform;
        player.bar = Control<Image>("HPBar", player.HPUI);
        player.Txt = Label("HPText", "", true, player.HPUI);
        player.HPUI.gameObject.SetActive(false);

        player.CSound = player.gameObject.AddComponent<AudioSource>();
        player.CrowdResponse = Assets.AudioClip("CrowdResponse", 2);
        player.Selected = Color.yellow;
        player.Normal = Color.white;

        player.PlayerRangeProjector = Object("RangeProjector", Vector3.zero);
        player.PlayerRangeProjector.SetActive(false);
        player.ArrowLocator = Object("ArrowLocator", Vector3.zero);
        player.ArrowLocator.SetActive(false);
    }
}
