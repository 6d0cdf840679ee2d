using System;

/// <summary>
/// GreedyGame part of the ad settings. radius is the width and depth of the ad trigger box on the
/// player's bus; loadingBased refreshes the ads when a route section loads; refreshDelay is the
/// seconds the HUD's floating ad unit stays hidden after a refresh.
/// </summary>
[Serializable]
public class GreedyConfig
{
    public int radius;
    public bool loadingBased;
    public float refreshDelay;
}
