using System;

/// <summary>
/// Tapdaq part of the ad settings. Nothing in the game reads a field of it yet.
/// </summary>
[Serializable]
public class TapdaqConfig
{
}
