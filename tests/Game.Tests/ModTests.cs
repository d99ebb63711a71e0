/*
 * Checks that character mods, written as text bundles into the bundled folder and into numbered
 * workshop folders, are imported by the main menu, listed under "Modded Units" and applied in
 * battle. Mod writes a bundle, Import points the "modlocation" preference at the workshop folder
 * and waits for the menu to finish loading, and PickModded chooses the modded category for a
 * battle slot. Each test builds its folders first, then imports, then inspects the Importing
 * component, BattleMenu.ModdedUnits or a battle. Static members (Importing.fileid, Subbed,
 * UnSubbed) and the "subbed" preference carry the workshop subscription state between the page and
 * the importer.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Character mods from StreamingAssets/Character Mods and the workshop folders join the
// battle menu, and a battle with one applies the mod's stats.
public class ModTests : GameTest
{
    /// <summary>
    /// Path.Combine throws ArgumentNullException when the GAME_DATA environment variable is unset.
    /// </summary>
    static string Workshop => Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA"), "Workshop");
    static string Bundled => Application.streamingAssetsPath + "/Character Mods";

    // A mod's bundle: a CharacterSetup named after the mod (the settings may rename it), its
    // animated model and mesh, then whatever else the settings add.
    static void Mod(string folder, string name, params string[] settings)
    {
        // CreateDirectory does nothing when the folder already exists, so several mods can be
        // written into one folder.
        Directory.CreateDirectory(folder);
        // The first seven lines describe the bundle, the root object and its CharacterSetup
        // fields. The next line, "object name/Model", opens the next object.
        string[] lines =
        {
            "bundle Assets/Mods/" + name + ".unity", "object " + name, "+ CharacterSetup", "UnitName = " + name,
            "CharacterAnimator = " + name + "/Model", "Meshes.SkinnedMeshes[0].Skinned = " + name + "/Model/Body",
            "Meshes.UniqueMaterials[0] = Skin", "object " + name + "/Model", "+ Animator",
            "object " + name + "/Model/Body", "+ SkinnedMeshRenderer", "sharedMesh = Body", "sharedMaterials[0] = Skin",
        };
        // Settings are spliced in after the seventh line, so plain assignments land among the
        // CharacterSetup fields. A later assignment there replaces an earlier one: "UnitName =
        // Knight" after "UnitName = Knight2" lists the mod as Knight. A setting starting with
        // "object" opens a new object, and the model lines then resume after it.
        File.WriteAllLines(Path.Combine(folder, name + ".unity3d"), lines.Take(7).Concat(settings).Concat(lines.Skip(7)));
    }

    // Opens the menu with the workshop folder set and runs until the mods are in the menu.
    static Importing Import()
    {
        // Set before the menu loads, so that the import it starts scans this workshop folder.
        PlayerPrefs.SetString("modlocation", Workshop);
        Engine.LoadScene(Scenes.MainMenu);
        // Waits for the load message for up to 20; the two extra frames let the menu switch its
        // panels before the Importing component is read.
        RunUntil(() => Printed("All Mods loaded to memory"), 20);
        Engine.Run(2);
        return Device.Find("Importing").GetComponent<Importing>();
    }

    /// <summary>
    /// Finds the position of "Modded Units" among the slot's category options and selects it. For
    /// slot 1 this sends "set Category1" with that index; without the option, IndexOf yields -1.
    /// </summary>
    static void PickModded(int slot) => Device.Execute("set Category" + slot + " " + Array.IndexOf(Options("Category" + slot), "Modded Units"));

    /// <summary>
    /// One bundled mod carrying an extra light and camera, and one workshop mod on the archer
    /// animation set.
    /// </summary>
    [Fact]
    public void ModsInTheFoldersJoinTheBattleMenu()
    {
        Mod(Bundled, "Knight", "object Lamp", "+ Light", "object ModCam", "+ Camera");
        Mod(Path.Combine(Workshop, "1001"), "Slinger", "AnimationSettings.AnimationSet = ArcherHumanoid");
        Importing importing = Import();

        Assert.True(Printed("Found Steam mods"));
        // Sorted because the test does not fix the order in which the two folders are read.
        Assert.Equal(new[] { "Knight", "Slinger" }, importing.LoadedAssetNames.OrderBy(n => n));
        Assert.Equal(new[] { "Knight", "Slinger" }, BattleMenu.ModdedUnits.Select(m => m.Name).OrderBy(n => n));
        PickModded(1);
        Assert.Equal(new[] { "Knight", "Slinger" }, Options("Unit1").OrderBy(n => n));
        Assert.False(importing.LoadModsUi.activeSelf);
        Assert.True(importing.MainUi.activeSelf);
        foreach (BattleMenu.ModdedUnit mod in BattleMenu.ModdedUnits)
        {
            CharacterSetup dude = mod.RiggedCharacter;
            Assert.Equal(("Modded Units", "Modded Units"), (mod.Category, dude.UnitCategory));
            Assert.False(dude.gameObject.activeSelf);
            // Each imported character is kept inactive and parked at the view location.
            Assert.Equal(importing.ViewLocation.position, dude.transform.position);
            var renderer = dude.CharacterAnimator.GetComponent<CharacterRenderer>();
            Assert.Equal(mod.Name, renderer.TheDude.CharacterName);
            // The animation library is indexed by the numeric value of the mod's AnimationSet.
            Assert.Same(importing.AnimationLibrary[(int)dude.AnimationSettings.AnimationSet].CharacterCopy, renderer.CopyAnims);
            Assert.Same(dude.Meshes.SkinnedMeshes[0].Skinned, renderer.TheDude.CharacterMeshLOD[0].CharacterMeshs[0].CombineSkins.Single());
        }
        // The mod scene's own light and camera are gone; the menu's named ones stay.
        Assert.Equal(new[] { "THESUN1r5" }, UnityEngine.Object.FindObjectsOfType<Light>().Select(l => l.name));
        Assert.Equal(new[] { "GICAM", "MENUCAM1n3" }, UnityEngine.Object.FindObjectsOfType<Camera>().Select(c => c.name).OrderBy(n => n));
    }

    /// <summary>
    /// The mod's settings override health, damage, ranged fire, size, voice and animation set.
    /// </summary>
    [Fact]
    public void ABattleWithAModdedUnitUsesItsStats()
    {
        Mod(Path.Combine(Workshop, "1001"), "Slinger", "UnitStats.Health = 90", "UnitStats.Damage = 12",
            "UnitStats.Ranged = true", "UnitStats.RangedSettings.RangedProjectile = Rock", "CharacterHeight = 2.2",
            "CharacterWidth = 0.8", "soundSettings.Voices = Spartan", "AnimationSettings.AnimationSet = ArcherHumanoid");
        Import();
        PickModded(1);
        Device.Execute("set Amount1 10");
        // The second slot gets category index 1 and ten units, so the battle has an opposing
        // company.
        Device.Execute("set Category2 1");
        Device.Execute("set Amount2 10");
        Engine.Run(1);
        // soundRef is indexed by the Voices value minus one.
        AudioClip[] spartans = Importing.soundRef[(int)CharacterSetup.Voices.Spartan - 1].InBattle;
        // The first spawned company is the slot-1 modded company.
        CompanyAI slingers = StartAndSpawn()[0];

        Assert.Equal(("Slinger", 90, 12), (slingers.CharacterName, slingers.UnitHealth, slingers.UnitDamage));
        // Spacing 1.6 is twice the mod's 0.8 width.
        Assert.Equal((2.2f, 0.8f, 1.6f), (slingers.CharacterHeight, slingers.TrueWidth, slingers.Spacing));
        Assert.True(slingers.Ranged);
        // The Rock projectile gives the tag "rocks" and the fire sound of projectileList entry 2.
        Assert.Equal("rocks", slingers.ProjectileTag);
        Assert.Same(UnitCustomize.projectileList[2].gunfire, slingers.FireSound);
        Assert.Same(spartans, slingers.InBattle);
        Assert.Equal(Importing.AnimationLibraryStat[1].Attacksid, slingers.AttackAnimsId);
        // The mod's character baked from the library's archer clips, so the start prompt shows.
        Assert.True(CharacterRenderer.AllCharacters.Single(c => c.CharacterName == "Slinger").IsComplete);
        Assert.Equal("Press K To Start Battle", Device.Find("PressK").GetComponent<Text>().text);
        // The fight is drawn from the clips the mod borrowed, to its end.
        Device.Execute("key K");
        // Runs the whole fight, up to 3000, and then requires no renderer errors in the output.
        RunUntil(() => CompanyAI.BattleOver, 3000);
        Assert.DoesNotContain(Engine.Output, l => l.StartsWith("Error") && l.Contains("CharacterRenderer"));
    }

    [Fact]
    public void ABrokenBundleIsReportedAndListedWhileTheOthersLoad()
    {
        Directory.CreateDirectory(Bundled);
        // A plain text file with the bundle extension, which the importer cannot load.
        File.WriteAllText(Path.Combine(Bundled, "Broken.unity3d"), "not a bundle");
        Mod(Path.Combine(Workshop, "1001"), "Knight");
        Importing importing = Import();

        Assert.True(Printed("Mod could not be loaded: Broken.unity3d"));
        Assert.Equal(new[] { "Broken.unity3d" }, importing.ErrorMods);
        // The failed file is recorded in ErrorMods, and the workshop mod still loads.
        Assert.Equal("Knight", BattleMenu.ModdedUnits.Single().Name);
    }

    [Fact]
    public void ModsOfOneNameAreBothListedAndABattleTakesTheLastLoaded()
    {
        Mod(Path.Combine(Workshop, "1001"), "Knight", "UnitStats.Health = 300");
        // The file is named Knight2, but the UnitName setting renames the unit, so both mods are
        // listed as Knight.
        Mod(Path.Combine(Workshop, "1002"), "Knight2", "UnitName = Knight", "UnitStats.Health = 500");
        Importing importing = Import();

        Assert.Equal(new[] { "Knight", "Knight" }, BattleMenu.ModdedUnits.Select(m => m.Name));
        // The conflicting-name window is never raised: nothing in Importing sets its flag.
        Assert.False(importing.ErrorWindow.gameObject.activeSelf);
        PickModded(1);
        Device.Execute("set Amount1 10");
        Device.Execute("set Category2 1");
        Device.Execute("set Amount2 10");
        Engine.Run(1);
        BattleMenu menu = Device.Find("BattleMenu").GetComponent<BattleMenu>();
        // StartBattle is called directly, so the test can check which character the first slot was
        // given.
        Device.Execute("call BattleMenu StartBattle");
        // Entry 1, the second and later-loaded Knight with 500 health, is the one used.
        Assert.Same(BattleMenu.ModdedUnits[1].RiggedCharacter, menu.bl[0].Modded);
    }

    [Fact]
    public void DisabledWorkshopFoldersAreSkippedAndTheListIsSaved()
    {
        Mod(Path.Combine(Workshop, "1001"), "Knight");
        Mod(Path.Combine(Workshop, "1002"), "Slinger");
        // The blank entries are dropped: only "1002" reaches UnSubbedFolders, and the saved list
        // later reads "1002,1001,".
        PlayerPrefs.SetString("subbed", "1002, ,");
        Importing importing = Import();

        Assert.Equal("Knight", BattleMenu.ModdedUnits.Single().Name);
        Assert.Equal(new[] { "1002" }, Importing.UnSubbedFolders);
        // A disabled folder still appears in LoadedAssets, while its unit stays out of the menu.
        Assert.Contains("1002", Importing.LoadedAssets);
        // The workshop page disables a folder, then enables another; each change is saved at once.
        Importing.fileid = "1001";
        Importing.UnSubbed = true;
        Engine.Run(1);
        Assert.Equal("1002,1001,", PlayerPrefs.GetString("subbed"));
        Importing.fileid = "1002";
        Importing.Subbed = true;
        Engine.Run(1);
        Assert.Equal("1001,", PlayerPrefs.GetString("subbed"));
    }

    [Fact]
    public void CustomAttacksFillTheSlotsInOrderAndALegacyAnimatedModIsSetUp()
    {
        // Only Attack1 and Attack3Optional are given among the attacks, with no Attack2.
        Mod(Path.Combine(Workshop, "1001"), "Ogre", "AnimationSettings.UseCustomAnimations = true",
            "AnimationSettings.CustomAnimationSettings.Idle = OgreIdle", "AnimationSettings.CustomAnimationSettings.Walk = OgreWalk",
            "AnimationSettings.CustomAnimationSettings.Run = OgreRun", "AnimationSettings.CustomAnimationSettings.Death = OgreDeath",
            "AnimationSettings.CustomAnimationSettings.Attack1 = OgreSwing", "AnimationSettings.CustomAnimationSettings.Attack3Optional = OgreStomp");
        // A model with a legacy Animation and no Animator, on the library's clips.
        Mod(Path.Combine(Workshop, "1002"), "Golem");
        string golem = Path.Combine(Workshop, "1002", "Golem.unity3d");
        // Rewrites the Golem bundle so that its model uses a legacy Animation component in place
        // of an Animator.
        File.WriteAllText(golem, File.ReadAllText(golem).Replace("CharacterAnimator =", "CharacterAnimationLegacy =").Replace("+ Animator", "+ Animation"));
        Importing importing = Import();

        Assert.Equal(new[] { "Ogre", "Golem" }, BattleMenu.ModdedUnits.Select(m => m.Name).OrderByDescending(n => n));
        var ogre = BattleMenu.ModdedUnits.Single(m => m.Name == "Ogre").RiggedCharacter.CharacterAnimator.GetComponent<CharacterRenderer>();
        // The null-conditional covers empty slots. Attack1 becomes "Attack" and Attack3Optional
        // becomes "Attack3", followed by Death and the four generated transitions.
        Assert.Equal(new[] { "Idle", "Walk", "Run", "Attack", "Attack3", "Death", "Idletowalk", "Walktoidle", "Walktorun", "Runtowalk" },
            ogre.TheDude.Animations.Select(a => a?.AnimationName));
        Assert.Equal("OgreStomp", ogre.TheDude.Animations[4].TheAnimation.name);
        CharacterSetup dude = BattleMenu.ModdedUnits.Single(m => m.Name == "Golem").RiggedCharacter;
        var renderer = dude.CharacterAnimationLegacy.GetComponent<CharacterRenderer>();
        Assert.Same(dude.CharacterAnimationLegacy, renderer.TheDude.CharacterAnimator);
        // Golem gives no AnimationSet, so its enum value is 0 and library entry 0 is used.
        Assert.Same(importing.AnimationLibrary[0].CharacterCopy, renderer.CopyAnims);
        Assert.Same(dude.Meshes.SkinnedMeshes[0].Skinned, renderer.TheDude.CharacterMeshLOD[0].CharacterMeshs[0].CombineSkins.Single());
    }

    [Fact]
    public void WhenEveryModFailsTheMenuStillOpens()
    {
        // The only mod in this test fails to load.
        Directory.CreateDirectory(Path.Combine(Workshop, "1001"));
        File.WriteAllText(Path.Combine(Workshop, "1001", "Broken.unity3d"), "not a bundle");
        PlayerPrefs.SetString("modlocation", Workshop);
        Engine.LoadScene(Scenes.MainMenu);
        // No load message is awaited here; ten frames are run and the menu must still reach its
        // main panel.
        Engine.Run(10);

        Importing importing = Device.Find("Importing").GetComponent<Importing>();
        Assert.Equal(new[] { "Broken.unity3d" }, importing.ErrorMods);
        Assert.False(importing.LoadModsUi.activeSelf);
        Assert.True(importing.MainUi.activeSelf);
        Assert.Empty(BattleMenu.ModdedUnits);
    }

    [Fact]
    public void AnUnsubscribeAfterASubscribeIsSaved()
    {
        Mod(Path.Combine(Workshop, "1001"), "Knight");
        Import();
        Importing.fileid = "1001";
        Importing.Subbed = true;
        Engine.Run(1);
        Importing.fileid = "1002";
        Importing.UnSubbed = true;
        Engine.Run(1);
        // Enabling 1001, which was never disabled, leaves the list empty; disabling 1002 then
        // saves "1002,".
        Assert.Equal("1002,", PlayerPrefs.GetString("subbed"));
        // Both flags are cleared once Importing has handled them.
        Assert.False(Importing.Subbed || Importing.UnSubbed);
    }

    [Fact]
    public void WithoutAModFolderTheWorkshopPopupOpensAndImportingStops()
    {
        // This test sets no "modlocation" preference before the menu opens.
        Menu((1, 0, 20));
        Engine.Run(5);

        Assert.True(Printed("Steam Workshop browser is not available here."));
        Assert.False(Device.Find("Importing").GetComponent<Importing>().enabled);
        Assert.DoesNotContain(Engine.Output, l => l.StartsWith("Error"));
        Assert.DoesNotContain("Modded Units", Options("Category1"));
        Assert.Empty(BattleMenu.ModdedUnits);
    }
}
