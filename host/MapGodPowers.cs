// On the battle maps: the god-power library and selector, the wind beam on the camera and the
// nuke with its dust, sky flash, explosion and sounds. Only the objects and references the
// scripts look up.
using UnityEngine;
using StandIn;

public static partial class Scenes
{
    // Key n selects power n-1; the wind answers to index 1 and the nuke to its InventoryId.
    static readonly string[] GodPowerNames = { "None", "Wind", "Nuke" };
    public const int NukeId = 2;

    static partial void AddGodPowers(MapParts map)
    {
        // The library lists the powers and unlocks them all: with three unlocked, keys 1 to 4
        // select and keys 5 to 8 stay locked.
        var library = Object("GodPowerLibrary", Vector3.zero).AddComponent<GodPowers>();
        library.IsLibrary = true;
        library.UnlockAll = true;
        library.AllGodPowers = new GodPowers.GPower[GodPowerNames.Length];
        for (int i = 0; i < GodPowerNames.Length; i++) library.AllGodPowers[i] = new GodPowers.GPower { Name = GodPowerNames[i] };
        Object("GodPowers", Vector3.zero).AddComponent<GodPowers>();

        // The wind blows from the view: its beam starts at the camera and looks where it looks.
        var wind = Object("Wind", map.Cam.transform.position, map.Cam.transform).AddComponent<WindAbility>();
        wind.Ground = 1 << GroundLayer;
        wind.InventoryId = 1;
        GameObject gust = Object("WindPart", wind.transform.position, wind.transform);
        wind.WindPart = gust.AddComponent<ParticleSystem>();
        Looping(gust, Assets.AudioClip("Wind", 6)).volume = 0;

        var nuke = Object("Nuke", Vector3.zero).AddComponent<DeathShockWave>();
        nuke.InventoryId = NukeId;
        nuke.TestRange = 50;
        nuke.SkyFlash = new Color(1, 0.8f, 0.6f);
        nuke.Dust = Blood("Dust", "Untagged", 12);
        // The flash needs the sky of the map, the weather's.
        nuke.gi = map.GI;
        nuke.dn = map.DayNight;
        GameObject blast = Engine.Prefab("Explosion");
        blast.AddComponent<MeshRenderer>().sharedMaterial = Material("Explosion");
        blast.AddComponent<DestroyTime>().DestroyIn = 6;
        nuke.ExplosionPrefab = blast;
        GameObject boom = Engine.Prefab("ExplosionSound");
        var sound = boom.AddComponent<AudioSource>();
        sound.clip = Assets.AudioClip("Explosion", 5);
        sound.Play();
        var fade = boom.AddComponent<DestroyTime>();
        fade.DestroyIn = 6;
        fade.Volume = sound;
        fade.VolBoost = 1;
        nuke.ExplosionSound = boom;
    }
}
