using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// On the battle map: the free fly camera, the in-game menu and the way back to the
// main menu, slow motion and the cinematic camera.
public class FlightTests : GameTest
{
    /// <summary>The map with no armies, as the menu's hand-over leaves it, so the start prompt
    /// shows at once.</summary>
    static void EmptyField()
    {
        CharacterRenderer.AllCharacters = new List<CharacterRenderer.CharacterClass>();
        Engine.LoadScene(Scenes.DesertCity);
        RunUntil(() => InGameMenu.Ready, 30);
    }

    static Transform Cam => Camera.main.transform;

    /// <summary>A device command, then the frames it takes to act (a key press acts on its
    /// release, two frames on, and the menu's state shows a frame later).</summary>
    static void Do(string command, int frames = 3)
    {
        Device.Execute(command);
        Engine.Run(frames);
    }

    /// <summary>A key other than K ends the pre-battle cinematic; the free camera starts from the
    /// middle of the map, level and facing +Z.</summary>
    static Transform FreeCamera()
    {
        EmptyField();
        Do("key Space");
        Cam.position = new Vector3(150, 20, 150);
        Engine.Run(40);
        return Cam;
    }

    /// <summary>Holds the keys for the frames, then lets the camera coast to a stop; the distance
    /// flown.</summary>
    static Vector3 Fly(int frames, params string[] keys)
    {
        Vector3 start = Cam.position;
        foreach (string k in keys) Device.Execute("hold " + k);
        Engine.Run(frames);
        foreach (string k in keys) Device.Execute("release " + k);
        Engine.Run(20);
        return Cam.position - start;
    }

    [Fact]
    public void TheFlycamFliesWithTheBoundKeysAndTurnsWithTheMouse()
    {
        FreeCamera();
        Assert.True(Screen.lockCursor);
        Assert.False(Cursor.visible);
        Vector3 forward = Fly(30, "W");
        Assert.InRange(forward.z, 4, 11);
        Assert.Equal(0, forward.x, 2);
        Assert.InRange(Fly(30, "S").z, -11, -4);
        Assert.InRange(Fly(30, "D").x, 4, 11);
        Assert.InRange(Fly(30, "A").x, -11, -4);
        Assert.InRange(Fly(30, "Q").y, 4, 11);
        Assert.InRange(Fly(30, "E").y, -11, -4);

        // A quarter turn of the mouse: forward is now +X.
        Do("mouse 90 0", 40);
        Assert.Equal(90, Cam.eulerAngles.y, 0);
        forward = Fly(30, "W");
        Assert.InRange(forward.x, 4, 11);
        Assert.Equal(0, forward.z, 1);
    }

    [Fact]
    public void TheFlycamKeepsAboveTheGroundBelowTheSkyAndInsideTheGrid()
    {
        FreeCamera();
        // Sprint triples the speed from the frame after it is pressed.
        float walk = Fly(30, "W").z, sprint = Fly(30, "LeftShift", "W").z;
        Assert.InRange(sprint / walk, 2.6f, 3f);

        Fly(100, "LeftShift", "E");
        Assert.Equal(1, Cam.position.y, 3);
        Fly(200, "LeftShift", "Q");
        Assert.Equal(150, Cam.position.y, 3);
        // Over a house (8 high) the floor is its roof.
        Cam.position = new Vector3(70, 20, 70);
        Fly(60, "LeftShift", "E");
        Assert.Equal(9, Cam.position.y, 3);

        // The grid is 300 wide about 150; the camera keeps 40 inside its edge, and only the +X
        // edge logs.
        Cam.position = new Vector3(150, 20, 150);
        Fly(150, "LeftShift", "D");
        Assert.Equal(260, Cam.position.x, 3);
        Assert.Contains(Engine.Output, line => Regex.IsMatch(line, @"^1\d\d\.\d+ 150$"));
        int logged = Engine.Output.Count(line => line.EndsWith(" 150"));
        Fly(250, "LeftShift", "A");
        Assert.Equal(40, Cam.position.x, 3);
        Fly(150, "LeftShift", "W");
        Assert.Equal(260, Cam.position.z, 3);
        Fly(250, "LeftShift", "S");
        Assert.Equal(40, Cam.position.z, 3);
        Assert.Equal(logged, Engine.Output.Count(line => line.EndsWith(" 150")));
    }

    [Fact]
    public void EscOpensAndClosesTheMenuAndExitToMenuLeavesTheBattle()
    {
        FreeCamera();
        MousetimeC look = Cam.GetComponent<MousetimeC>();
        InGameMenu hud = Device.Find("InGameMenu").GetComponent<InGameMenu>();
        Do("key Escape");
        Assert.True(hud.Menu.activeSelf);
        Assert.True(InGameMenu.inmenu);
        Assert.True(Printed("[ExitToMenu] Exit To Menu"));
        Assert.False(Screen.lockCursor);
        Assert.True(Cursor.visible);
        Assert.False(look.enabled);
        Assert.False(hud.ms2.enabled);
        // The mouse does not turn the camera in the menu; the game goes on at full speed.
        Do("mouse 90 0", 20);
        Assert.Equal(0, Mathf.DeltaAngle(0, Cam.eulerAngles.y), 1);
        Assert.Equal(1, Time.timeScale);
        Do("key Escape");
        Assert.False(hud.Menu.activeSelf);
        Assert.True(Screen.lockCursor);
        Assert.True(look.enabled);

        // With the help message up, Esc is ignored.
        hud.HelpMessage.SetActive(true);
        Do("key Escape");
        Assert.False(hud.Menu.activeSelf);
        hud.HelpMessage.SetActive(false);

        Device.Execute("key Escape");
        Do("call InGameMenu Cini", 2);
        Assert.True(InGameMenu.Cinimatic);
        Device.Execute("call Main_Camera LoadMenu");
        Assert.True(ExtendedFlycam.Loading);
        // The camera stays put while the menu loads behind a black screen.
        Vector3 at = Cam.position;
        Do("hold W");
        Assert.Equal(at, Cam.position);
        Assert.True(Printed("[GUI] Loading Menu.. 0%"));
        Assert.True(Printed("[GUI] Loading Menu.. 45%"));
        RunUntil(() => Engine.ActiveScene == Scenes.MainMenu, 10);

        Assert.False(hud);
        Assert.False(InGameMenu.Ready);
        Assert.False(InGameMenu.Cinimatic);
        // ThreadedMovement's OnDestroy fails before it could end the game.
        Assert.True(Printed("(in ThreadedMovement.OnDestroy"));
        Engine.Run(2);
        Assert.NotNull(Device.Find("BattleMenu").GetComponent<BattleMenu>());
    }

    [Fact]
    public void AChuckErrorShutsTheMenuAndStopsTimeButTheCameraStillFlies()
    {
        FreeCamera();
        InGameMenu hud = Device.Find("InGameMenu").GetComponent<InGameMenu>();
        Do("key Escape");
        CompanyAI.ChuckError = true;
        Engine.Run(2);
        Assert.False(hud.Menu.activeSelf);
        Assert.True(hud.ChuckErr.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Do("key Escape");
        Assert.False(hud.Menu.activeSelf);
        Assert.InRange(Fly(30, "W").z, 4, 11);
    }

    [Fact]
    public void TheCinematicFramesTheFightersAndASecondBattleInheritsNothing()
    {
        Menu((2, 0, 5), (1, 1, 5));
        StartAndSpawn();
        Device.Execute("key K");
        // K starts the fight but leaves the cinematic on; each shot starts near a soldier.
        var cine = Cam.GetComponent<AutoCinematic>();
        for (int i = 0; i < 2; i++)
        {
            int shot = cine.CurrentShot;
            RunUntil(() => cine.CurrentShot != shot, 9 * 30 + 5);
            Assert.True(AutoCinematic.AutoActive);
            Assert.InRange(Vector3.Distance(Cam.position, cine.CharacterFocus.Position), 0, 60);
        }
        RunUntil(() => CompanyAI.BattleOver, 2000);
        Do("key Escape");
        Device.Execute("call Main_Camera LoadMenu");
        RunUntil(() => Engine.ActiveScene == Scenes.MainMenu, 10);
        Assert.False(CompanyAI.BattleOver);
        Assert.False(InGameMenu.Ready);
        Assert.False(InGameMenu.BattleStarted);
        Assert.Null(CharacterRenderer.AllCharacters);
        Assert.False(CharacterRenderer.MadeList);

        // Back in the menu, the same armies again.
        Engine.Run(2);
        Slots((2, 0, 5), (1, 1, 5));
        CompanyAI[] companies = StartAndSpawn();
        Assert.Equal(2, companies.Length);
        Assert.Equal(companies.Sum(c => c.Units.Count), ThreadedMovement.Units.Count);
        Assert.False(ExtendedFlycam.Loading);
        Assert.False(Device.Find("Victorious").activeSelf);
        Device.Execute("key K");
        RunUntil(() => CompanyAI.BattleOver, 2000);
        Assert.Single(companies, c => c.UnitsLeft > 0);
    }

    [Fact]
    public void SlowMotionEasesTimeToTheSliderAndBackAndKeepsTheRate()
    {
        Engine.LoadScene(Scenes.DesertCity);
        Engine.Run(2);
        Assert.True(Printed("[TimeValue] 0.5X"));
        Device.Execute("set TimeScale 0.3");
        Device.Execute("key P");
        var scales = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            Engine.Run(1);
            scales.Add(Time.timeScale);
        }
        Assert.True(Printed("[TimeValue] 0.3X"));
        Assert.True(Device.Find("SlowMotion").GetComponent<Toggle>().isOn);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("tmscl"));
        // One unit a real second: 21 frames from 1 down to 0.3, where it stays.
        for (int i = 1; i < scales.Count; i++)
            Assert.Equal(scales[i - 1] > 0.3f ? Mathf.Max(0.3f, scales[i - 1] - 1 / 30f) : 0.3f, scales[i], 4);
        Assert.Equal(0.3f, scales[^1]);

        // The slider leads while slow motion is on, up as well as down.
        Do("set TimeScale 0.8", 20);
        Assert.Equal(0.8f, Time.timeScale);
        Do("set SlowMotion off", 10);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("tmscl"));

        // The next battle starts at full speed with the saved rate on the slider.
        Engine.LoadScene(Scenes.DesertCity);
        Engine.Run(2);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0.8f, Device.Find("TimeScale").GetComponent<Slider>().value);
    }

    [Fact]
    public void CinematicCameraCutsBetweenShotsAndTogglesWithCAndTheButton()
    {
        EmptyField();
        var cine = Cam.GetComponent<AutoCinematic>();
        MousetimeC look = Cam.GetComponent<MousetimeC>();
        GameObject cross = Device.Find("Crosshair");
        // Before the battle the cinematic runs until a key other than K.
        Assert.Equal(50, cine.Shots.Count);
        Assert.True(Printed("[PressAny] Press Any Key To Start"));
        Assert.True(AutoCinematic.AutoActive && ExtendedFlycam.AutoMode);
        Assert.False(look.enabled);
        Assert.False(cross.activeSelf);
        Do("key K");
        Assert.True(AutoCinematic.AutoActive);
        Do("key Space");
        Assert.False(AutoCinematic.AutoActive || ExtendedFlycam.AutoMode);
        Assert.True(look.enabled);
        Assert.False(Device.Find("PressAny").activeSelf);
        Assert.True(cross.activeSelf);

        Do("key C");
        Assert.True(AutoCinematic.AutoActive && InGameMenu.Cinimatic && ExtendedFlycam.AutoMode);
        Assert.True(Printed("[CinematicText] Cinematic Mode On"));
        Assert.False(look.enabled);
        Assert.False(cross.activeSelf);
        // A shot ends after its time, or at a click; the camera cuts to a new place.
        int shot = cine.CurrentShot;
        RunUntil(() => cine.CurrentShot != shot, 9 * 30 + 5);
        // A cut may land close to the last place; over a few clicks the camera moves away.
        float jump = 0;
        for (int click = 0; click < 5; click++)
        {
            shot = cine.CurrentShot;
            Vector3 at = Cam.position;
            Do("key Mouse0", 2);
            Assert.Equal((shot + 1) % (cine.Shots.Count - 1), cine.CurrentShot);
            jump = Mathf.Max(jump, Vector3.Distance(at, Cam.position));
        }
        Assert.True(jump > 0.5f);

        Do("key C");
        Assert.False(AutoCinematic.AutoActive || InGameMenu.Cinimatic || ExtendedFlycam.AutoMode);
        Assert.Equal("Cinematic Mode Off", Device.Find("CinematicText").GetComponent<Text>().text);
        Assert.True(look.enabled);

        // The button's cinematic mode hides the crosshair but keeps the free camera; switched off,
        // it ends the auto camera too.
        Do("call InGameMenu Cini", 2);
        Assert.True(InGameMenu.Cinimatic);
        Assert.False(AutoCinematic.AutoActive);
        Assert.False(cross.activeSelf);
        Do("call InGameMenu Cini", 2);
        Assert.True(cross.activeSelf);
        Do("key C");
        Do("call InGameMenu Cini", 2);
        Assert.False(AutoCinematic.AutoActive || ExtendedFlycam.AutoMode);

        // C pressed in the menu takes effect on the cameras once the menu closes.
        Do("key Escape");
        Do("key C");
        Assert.True(AutoCinematic.AutoActive);
        Assert.False(ExtendedFlycam.AutoMode);
        Do("key Escape");
        Assert.True(ExtendedFlycam.AutoMode);
        Assert.False(look.enabled);
    }
}
