using System;
using UnityEngine;

/// <summary>
/// Answers the system's low-memory warning by releasing unused assets and collecting garbage.
/// Initialize hooks it once per run.
/// </summary>
public static class LowMemoryCheck
{
    private static bool _initialized;

    public static void Initialize()
    {
        if (_initialized)
        {
            return;
        }

        _initialized = true;
        Application.lowMemory += OnLowMemory;
    }

    private static void OnLowMemory()
    {
        Debug.Log("Low memory: releasing unused assets");
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
