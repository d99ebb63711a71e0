// The start: registers the scenes, loads the one named on the command line (default: the intro)
// and hands standard input to the device.
using System;
using System.Globalization;
using StandIn;

static class Program
{
    static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.LoadScene(args.Length > 0 ? args[0] : Scenes.Intro);
        Device.Run(Console.In);
    }
}
