/*
 * Checks the main menu's settings panel: five quality dropdowns, a body-pile toggle, key
 * rebinding, volume and mouse sliders, and the language list. Each test drives widgets with "set",
 * "key" and "call" device commands, reads what was written to PlayerPrefs, and then loads a menu
 * or battle scene to see the saved values read back and applied. Quality choices reach terrain,
 * shadows and the baked characters' frame rates and LOD distances.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu's settings panel (graphics, key bindings, volume and mouse, language) and
// what the battle makes of them.
public class SettingsTests : GameTest
{
    /// <summary>
    /// This array pairs index by index with QualityDropdowns. A saved level is one above the
    /// dropdown value: setting Overall to 4 saves 5, and setting Post to 1 saves 2.
    /// </summary>
    static readonly string[] QualityKeys = { "TQ", "Post", "Shad", "CD", "CA" };
    static readonly string[] QualityDropdowns = { "TerrainQ", "Post", "Shad", "CharacterDetail", "CharacterAnimation" };

    static string TextOf(string name) => Device.Find(name).GetComponent<Text>().text;
    static Dropdown DropdownOf(string name) => Device.Find(name).GetComponent<Dropdown>();

    [Fact]
    public void GraphicsChosenInTheMenuApplyInTheNextBattle()
    {
        BattleMenu menu = Menu((1, 0, 10), (1, 1, 10));
        // Expected values are taken from the library prefab before the battle, which the baked
        // characters are then compared against.
        CharacterRenderer.Character dude = menu.BattleLibrary.UnitLibrary[0].CharacterPrefab.GetComponent<CharacterRenderer>().TheDude;
        // The cast truncates, so a 25 fps clip at factor 0.3 (7.5) is expected at 7.
        int[] rates = dude.Animations.Select(a => (int)(a.FrameRate * 0.3f)).ToArray();
        float[] lods = dude.CharacterMeshLOD.Select(l => l.LODDistance * 0.3f).ToArray();
        // Overall 0 first sets all five dropdowns to 0, saved as 1. TerrainQ 2 and Shad 4 then
        // change two of them, giving {3, 1, 5, 1, 1}.
        Device.Execute("set Overall 0");
        Device.Execute("set TerrainQ 2");
        Device.Execute("set Shad 4");
        Device.Execute("set BodyPiles 1");
        Assert.Equal(new[] { 3, 1, 5, 1, 1 }, QualityKeys.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Equal(1, PlayerPrefs.GetInt("infpiles"));

        StartAndSpawn();
        Terrain terrain = Object.FindObjectsOfType<Terrain>().Single();
        // These are the terrain values for saved terrain level 3.
        Assert.Equal((16f, 60f, 50f), (terrain.heightmapPixelError, terrain.treeBillboardDistance, terrain.detailObjectDistance));
        // Saved shadow level 5 gives all shadows at a distance of 250 with two cascades and very
        // high resolution.
        Assert.Equal((ShadowQuality.All, 250f, 2, ShadowResolution.VeryHigh),
            (QualitySettings.shadows, QualitySettings.shadowDistance, QualitySettings.shadowCascades, QualitySettings.shadowResolution));
        Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
        Assert.True(ThreadedMovement.InfinitePiles);
        // Very low animation and detail (0.3) on the baked swordsmen; ultra shadows turn theirs on.
        CharacterRenderer[] characters = Object.FindObjectsOfType<CharacterRenderer>();
        Assert.NotEmpty(characters);
        Assert.All(characters, c =>
        {
            Assert.Equal(rates, c.TheDude.Animations.Select(a => a.FrameRate));
            Assert.Equal(lods, c.TheDude.CharacterMeshLOD.Select(l => l.LODDistance));
            Assert.True(c.CastShadows);
        });
    }

    [Fact]
    public void OverallCopiesToTheFiveAndTheNextMenuRestoresWhatWasSaved()
    {
        Menu();
        // The first run writes every level from the dropdowns' default, High.
        Assert.Equal(new[] { 4, 4, 4, 4, 4 }, QualityKeys.Select(k => PlayerPrefs.GetInt(k)));
        Assert.False(Device.Find("BodyPiles").GetComponent<Toggle>().isOn);
        // Overall copies its value into all five dropdowns, which can then be changed one by one.
        Device.Execute("set Overall 4");
        Assert.All(QualityDropdowns, d => Assert.Equal(4, DropdownOf(d).value));
        Device.Execute("set Post 1");
        Device.Execute("set BodyPiles 1");
        Assert.Equal(new[] { 5, 2, 5, 5, 5 }, QualityKeys.Select(k => PlayerPrefs.GetInt(k)));

        // Reloading the menu sets each dropdown back to its saved value minus one, and restores
        // the toggle from "infpiles".
        Engine.LoadScene(Scenes.MainMenu);
        Engine.Run(2);
        Assert.Equal(new[] { 4, 1, 4, 4, 4 }, QualityDropdowns.Select(d => DropdownOf(d).value));
        Assert.Equal("Ultra", TextOf("TerrainQCaption"));
        Assert.True(Device.Find("BodyPiles").GetComponent<Toggle>().isOn);
        // Overall itself is not saved.
        Assert.Equal(3, DropdownOf("Overall").value);
    }

    [Fact]
    public void AReboundStartKeyStartsTheBattleAndTheOldOneNoLonger()
    {
        Menu((1, 0, 10), (1, 1, 10));
        // SetControl makes the start-key widget wait for the next key pressed.
        Device.Execute("call KeyStartBattle SetControl");
        Device.Execute("key J");
        Engine.Run(2);
        Assert.Equal("J", TextOf("StartBattleKey"));

        CompanyAI[] companies = StartAndSpawn();
        Assert.Equal("Press J To Start Battle", TextOf("PressK"));
        Device.Execute("key K");
        Engine.Run(3);
        // The old key K no longer starts the battle, and the companies stay in Defend until the
        // new key J is pressed.
        Assert.False(InGameMenu.BattleStarted);
        Assert.All(companies, c => Assert.True(c.Defend));
        Device.Execute("key J");
        Engine.Run(3);
        Assert.True(InGameMenu.BattleStarted);
        Assert.All(companies, c => Assert.False(c.Defend));
    }

    [Fact]
    public void ARebindIsSavedAsTheKeyCodeOfTheLastKeyHeldAndLoadedBackByTheNextMenu()
    {
        Menu();
        // No widget waits for a key: nothing is saved.
        Device.Execute("key G");
        Engine.Run(2);
        Assert.False(PlayerPrefs.HasKey("godp"));

        // Z and B are held in the same frame. KeyCode.Z has a higher value than KeyCode.B, so Z is
        // saved.
        Device.Execute("call KeyGodP SetControl");
        Device.Execute("hold Z");
        Device.Execute("hold B");
        Engine.Run(1);
        Device.Execute("release Z");
        Device.Execute("release B");
        Engine.Run(1);
        // Of the keys held together the last in enum order wins.
        Assert.Equal((int)KeyCode.Z, PlayerPrefs.GetInt("godp"));
        Assert.Equal("Z", TextOf("GodPKey"));
        // The shared binding changes only when the bindings are loaded again.
        Assert.Equal(KeyCode.N, CustomControl.GodP);

        // Loading the menu reads the saved bindings back into CustomControl.
        Engine.LoadScene(Scenes.MainMenu);
        Engine.Run(2);
        Assert.Equal(KeyCode.Z, CustomControl.GodP);
        Assert.Equal("Z", TextOf("GodPKey"));
        // Bindings that were never rebound keep their defaults.
        Assert.Equal((KeyCode.W, KeyCode.K), (CustomControl.MoveForward, CustomControl.StartBattle));
    }

    [Fact]
    public void VolumeAndMouseSlidersReachTheLimiterTheMusicAndTheBattleCamera()
    {
        Menu();
        Device.Execute("set VolumeFx 0.999");
        Device.Execute("set VolumeMusic 0.25");
        Device.Execute("set Mslider 2.345");
        Device.Execute("set Mslider2 5");
        // The labels are cut to hundredths, never rounded up.
        Assert.Equal(("0.99", "0.25", "2.34", "5"), (TextOf("VAmount"), TextOf("VAmount2"), TextOf("AmountText"), TextOf("AmountText2")));
        var limiter = Device.Find("MENUCAM1n3").GetComponent<AudioLimit>();
        // The limiter's goal is the effects volume times 0.8; the music slider sets the music
        // source's volume directly.
        Assert.Equal(0.999f * 0.8f, limiter.Goal, 5);
        Assert.Equal(0.25f, Device.Find("MenuMusic").GetComponent<AudioSource>().volume);
        Engine.Run(2);
        // After two frames the listener volume has reached the limiter's goal.
        Assert.Equal(limiter.Goal, AudioListener.volume, 5);

        // The battle camera reads the saved sensitivity, smoothing and volume values.
        Engine.LoadScene(Scenes.DesertCity);
        Engine.Run(2);
        GameObject cam = Camera.main.gameObject;
        var look = cam.GetComponent<MousetimeC>();
        Assert.Equal(2.345f, look.sensitivityX, 4);
        Assert.Equal(2.345f, look.sensitivityY, 4);
        // Smoothing 5 gives (1 - 4.9 / 10) * 10.
        Assert.Equal(5.1f, look.smoothTimeX, 4);
        Assert.Equal(0.999f * 0.8f, cam.GetComponent<AudioLimit>().Goal, 5);
    }

    [Fact]
    public void ChineseSwitchesTheMenuIsKeptForTheNextRunAndReachesTheBattle()
    {
        Menu();
        Device.Execute("set LanguageList 1");
        Engine.Run(1);
        Assert.Equal(("设置", "阴影", "高"), (TextOf("SettingsTitle"), TextOf("ShadLabel"), TextOf("ShadCaption")));
        Assert.Equal(new[] { "极低", "低", "中", "高", "极高" }, DropdownOf("Overall").options.Select(o => o.text));
        // The chosen language is saved to the "language" preference at once.
        Assert.Equal(1, PlayerPrefs.GetInt("language"));
        Device.Execute("set LanguageList 0");
        Engine.Run(1);
        Assert.Equal(("Settings", "Shadows", "High"), (TextOf("SettingsTitle"), TextOf("ShadLabel"), TextOf("ShadCaption")));

        // Chinese is chosen again before the reload, so the saved value is 1 and the next menu and
        // battle start in Chinese.
        Device.Execute("set LanguageList 1");
        Engine.LoadScene(Scenes.MainMenu);
        Engine.Run(2);
        Assert.Equal(1, DropdownOf("LanguageList").value);
        Assert.Equal("设置", TextOf("SettingsTitle"));
        Engine.LoadScene(Scenes.DesertCity);
        Engine.Run(2);
        Assert.Equal("下载人物..", TextOf("LoadingUnits"));
    }
}
