// The tests' start: a fresh engine with the start program's registry, a new save and storage folder.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    /// <summary>
    /// Resets the engine, points saves and storage at new folders (or the given one), registers everything and
    /// starts the program: with the expansion file in storage (unless told not to), that is on to scene Main.
    /// </summary>
    public static string Start(string folder = null, bool expansionFile = true)
    {
        folder = folder ?? Path.Combine(Path.GetTempPath(), "bus-test-" + Guid.NewGuid().ToString("N"));
        Engine.Reset();
        // A new process: the game's static state starts anew.
        GameController.Instance = null;
        BusSimulator.Modules.GameMode.FREE_MODE = new BusSimulator.Modules.FreeMode();
        BusSimulator.Modules.GameMode.CAREER_MODE = new BusSimulator.Modules.CareerMode();
        BusSimulator.Modules.GameMode.MULTIPLAYER_MODE = new BusSimulator.Modules.MultiplayerMode();
        Settings.Use(Path.Combine(folder, "save"), Path.Combine(folder, "storage"));
        if (expansionFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Registry.ExpansionFile(Settings.StorageFolder)));
            File.WriteAllText(Registry.ExpansionFile(Settings.StorageFolder), "expansion");
        }
        Registry.RegisterAll();
        Program.Boot();
        // On to Main, and the title's login with the back end's answers, a frame each.
        Engine.Frames(10);
        return folder;
    }

    /// <summary>Runs typed commands as the start program reads them.</summary>
    public static void Run(params string[] lines)
    {
        foreach (var l in lines) Commands.Run(l);
    }
}
