// The tests' start: a fresh engine with the start program's registry, a new save and storage folder.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    /// <summary>Resets the engine, points saves and storage at new folders, registers everything and loads the first scene.</summary>
    public static string Start(string firstScene = null, string folder = null)
    {
        folder = folder ?? Path.Combine(Path.GetTempPath(), "bus-test-" + Guid.NewGuid().ToString("N"));
        Engine.Reset();
        Settings.Use(Path.Combine(folder, "save"), Path.Combine(folder, "storage"));
        Registry.RegisterAll();
        Engine.LoadNow(firstScene ?? Registry.FirstScene, UnityEngine.SceneManagement.LoadSceneMode.Single);
        Engine.Step();
        return folder;
    }

    /// <summary>Runs typed commands as the start program reads them.</summary>
    public static void Run(params string[] lines)
    {
        foreach (var l in lines) Commands.Run(l);
    }
}
