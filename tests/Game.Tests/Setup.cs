using System;
using System.Globalization;
using System.IO;
using StandIn;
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
    }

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
