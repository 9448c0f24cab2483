// The host example: does the part that Unity plays on the tablet. It builds the scene's core objects in
// the order the scene needs them, runs the frame loop at about 60 frames a second until Ctrl-C, until
// the app quits or for the number of seconds given on the command line, then raises OnApplicationQuit.
// The persistent data path comes from UNITY_PERSISTENT_DATA_PATH.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
        bool stop = false;
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            stop = true;
        };

        new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        var core = new GameObject("Manager");
        core.AddComponent<Manager>();
        core.AddComponent<ServerMessageHandler>();
        new GameObject("SaveLoadManager").AddComponent<SaveLoadManager>();

        const double frame = 1 / 60.0;
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!stop && !Host.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
        {
            double now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)(now - last));
            last = now;
            double wait = last + frame - clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
        Host.Quit();
        Host.Frame((float)frame);
    }
}
