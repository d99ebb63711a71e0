using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Every test starts from a clean engine, its own data folder and the host's scenes.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        Engine.Reset();
        Scenes.Register();
        // The battle's statics outlive a scene; the scripts reset them only when a battle starts or ends.
        InGameMenu.Ready = InGameMenu.BattleStarted = InGameMenu.Cinimatic = CompanyAI.BattleOver = CompanyAI.ChuckError = false;
        CharacterRenderer.AllCharacters = null;
        CharacterRenderer.MadeList = false;
        CharacterRenderer.AwakeRenderers = 0;
        Languages.SelectedLanguage = GraphicsSettings.TerrainQuality = GraphicsSettings.PostQuality = 0;
        GraphicsSettings.ShadowQual = 4;
        GraphicsSettings.animationResolution = GraphicsSettings.CharacterLOD = 1;
        WeatherGenerator.GenerateRandom = true;
        DayNightCycle.SetTime = false;
        // A menu imports mods only while no mod characters are known, as at the game's start.
        CharacterSetup.AllImportedDudes = null;
        Importing.AddedRender = Importing.Subbed = Importing.UnSubbed = false;
        PlayerControl.Posses = false;
        PlayerControl.Dude = null;
    }

    /// <summary>Opens the menu and fills slots as a player would: category (1 Infantry, 2
    /// Archers), team, amount.</summary>
    protected static BattleMenu Menu(params (int category, int team, int amount)[] slots)
    {
        Engine.LoadScene(Scenes.MainMenu);
        Engine.Run(2);
        return Slots(slots);
    }

    /// <summary>Fills slots of the open menu.</summary>
    protected static BattleMenu Slots(params (int category, int team, int amount)[] slots)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            string n = (i + 1).ToString();
            Device.Execute("set Category" + n + " " + slots[i].category);
            Device.Execute("set Team" + n + " " + slots[i].team);
            Device.Execute("set Amount" + n + " " + slots[i].amount);
        }
        return Device.Find("BattleMenu").GetComponent<BattleMenu>();
    }

    /// <summary>Drags the slot's army marker to the map point (x, z), as a player would: the menu's
    /// map is 400 pixels wide for the 300 units of the grid.</summary>
    protected static void Place(int slot, float x, float z)
    {
        Vector3 screen = Device.Find("Army" + slot).transform.parent.TransformPoint(new Vector3(x, z, 0) / 0.75f);
        Device.Execute("hold Mouse0");
        Engine.Run(2);
        Device.Execute(FormattableString.Invariant($"mousepos {screen.x} {screen.y}"));
        Device.Execute("call Army" + slot + " OnDrag");
        Device.Execute("release Mouse0");
        Engine.Run(2);
    }

    /// <summary>Starts the battle and runs until the armies have spawned and the start prompt
    /// shows; the companies come ordered by team.</summary>
    protected static CompanyAI[] StartAndSpawn()
    {
        Device.Execute("call BattleMenu StartBattle");
        RunUntil(() => Engine.ActiveScene != Scenes.MainMenu, 20);
        RunUntil(() => InGameMenu.Ready, 400);
        return UnityEngine.Object.FindObjectsOfType<CompanyAI>().OrderBy(c => c.Team).ToArray();
    }

    /// <summary>The texts of a dropdown's options.</summary>
    protected static string[] Options(string dropdown) => Device.Find(dropdown).GetComponent<Dropdown>().options.Select(o => o.text).ToArray();

    protected static bool Printed(string text) => Engine.Output.Exists(line => line.Contains(text));

    /// <summary>Runs frames until the condition holds; fails after the limit.</summary>
    protected static int RunUntil(Func<bool> condition, int limit)
    {
        for (int frames = 0; frames < limit; frames++)
        {
            if (condition()) return frames;
            Engine.Frame();
        }
        Assert.Fail("condition not reached in " + limit + " frames");
        return limit;
    }
}
