// The mod import part of the main menu: Importing with what it looks up — the unit library, one
// animation set per CharacterSetup.DefAnim value, where imported characters wait, the loading and
// error UI, the voice sets and the workshop popup — and the build's "Character Mods" folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    // BattleMenu gives a modded army library id 4: the army is built from that unit's prefab.
    const int ModdedBase = 4;

    static partial void AddImporting(BattleMenu menu, TheBattleMaker units, Transform canvas)
    {
        Directory.CreateDirectory(Application.streamingAssetsPath + "/Character Mods");
        // Units 2 and 3 stand for the game's other units; the "Modded Units" category shows its
        // one unit until the first mod takes its place.
        while (units.UnitLibrary.Count <= ModdedBase) units.UnitLibrary.Add(Unit("Soldier" + units.UnitLibrary.Count, false));
        units.UnitLibrary[ModdedBase].ArmyPrefab.name = "ModdedArmy";
        units.CategoryLibrary.Add(new TheBattleMaker.UnitCategory { CategoryName = "Modded Units", Units = new List<int> { ModdedBase }, StartingAmount = 100 });

        var importing = Object("Importing", Vector3.zero).AddComponent<Importing>();
        importing.Library = units;
        importing.bm = menu;
        importing.ViewLocation = Object("ModView", new Vector3(0, 0, 5)).transform;
        importing.AnimationLibrary = Array.ConvertAll(Enum.GetNames(typeof(CharacterSetup.DefAnim)), AnimationSet);
        importing.GIShader = Shader.Find("GI/Character");
        importing.GIShaderTrans = Shader.Find("GI/CharacterTransparent");
        importing.MainUi = canvas.gameObject;
        importing.LoadModsUi = Label("LoadModsUi", "Loading mods..", false).gameObject;
        importing.ErrorWindow = Control<Image>("ErrorWindow", canvas);
        importing.ErrorLog = Label("ErrorLog", "", true, importing.ErrorWindow.transform);
        importing.ErrorWindow.gameObject.SetActive(false);
        importing.pop = Object("WorkshopPopup", Vector3.zero).AddComponent<SteamWorkshopBrowseExamplePopup>();

        // Voice sets: CompanyAI prefabs whose sounds a mod picks by its Voices value (None is 0).
        string[] voices = Enum.GetNames(typeof(CharacterSetup.Voices));
        importing.SoundRef = new CompanyAI[voices.Length - 1];
        for (int i = 1; i < voices.Length; i++)
        {
            var set = importing.SoundRef[i - 1] = Engine.Prefab(voices[i] + " Voices").AddComponent<CompanyAI>();
            set.ChargingSounds = Sounds(voices[i] + "Charge", 2);
            set.InBattle = Sounds(voices[i] + "Shout", 2);
            set.DeathSounds = Sounds(voices[i] + "Death", 2);
        }
    }

    // A library character a mod borrows its clips from: an animator and the renderer's baked set,
    // with the clip ids a battle gives the mod's army.
    static Importing.HumanAnim AnimationSet(string name)
    {
        var copy = Engine.Prefab(name).AddComponent<CharacterRenderer>();
        var animations = BakedAnimations();
        var clips = Array.ConvertAll(animations, a => a.TheAnimation);
        copy.gameObject.AddComponent<Animator>().runtimeAnimatorController = Assets.Controller(null, clips);
        copy.TheDude = new CharacterRenderer.Character { CharacterName = name, Animations = animations };
        return new Importing.HumanAnim { CharacterCopy = copy, Attacksid = new[] { 3 }, Deathid = 4, Block = 5, Fallid = 6 };
    }
}
