/*
 * Serializable ad configuration: on/off flags for fallback, preloading and start or exit
 * interstitials, a map load mode, and two provider config objects.
 */
using System;
using UnityEngine;

[Serializable]
public class AdSetting
{
    public enum LoadAdsMode
    {
        Disable,
        Always,
        Odd,
        Even
    }
    public bool enableRvToInterFallback = false;
    public bool enableAlwaysInterWhenNoWifi = false;
    public bool loadRvEarly;
    public bool loadRvAfterClosed;
    public bool enableInterOnExitGame;
    public bool enableInterOnStartGame;
    public LoadAdsMode inGameMapLoadMode;
    public TapdaqConfig tapdaq;
    public GreedyConfig greedygame;
}
