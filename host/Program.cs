// The start: registers the scenes, loads the intro and hands standard input to the device.
using System;
using System.Globalization;
using StandIn;

static class Program
{
    static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.LoadScene(Scenes.Intro);
        Device.Run(Console.In);
    }
}
