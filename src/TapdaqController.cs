using System;
using Tapdaq;

/// <summary>
/// The game's access to the Tapdaq ads: loads and shows an ad by type and hands the SDK's callbacks on
/// as its own events (an ad available or not, an ad displayed, a rewarded video validated, an error).
/// ShouldShowAd tells from an ad setting whether the ad is due at a count.
/// </summary>
public static class TapdaqController
{
    public static event Action<TDAdEvent> AdAvailable;
    public static event Action<TDAdEvent> AdNotAvailable;
    public static event Action<TDAdEvent> AdDidDisplay;
    public static event Action OnRewarded;
    public static event Action OnError;

    static TapdaqController()
    {
        TDCallbacks.AdAvailable += e => { if (AdAvailable != null) AdAvailable(e); };
        TDCallbacks.AdNotAvailable += e => { if (AdNotAvailable != null) AdNotAvailable(e); };
        TDCallbacks.AdDidDisplay += e => { if (AdDidDisplay != null) AdDidDisplay(e); };
        TDCallbacks.RewardVideoValidated += e => { if (OnRewarded != null) OnRewarded(); };
        TDCallbacks.AdError += e => { if (OnError != null) OnError(); };
        AdManager.Init();
    }

    public static bool IsRewardedVideoReady(string tag)
    {
        return AdManager.IsReady(TDAdType.REWARDED_VIDEO, tag);
    }

    public static bool IsInterstitialReady(string tag)
    {
        return AdManager.IsReady(TDAdType.INTERSTITIAL, tag);
    }

    /// <summary>
    /// Loads an ad; AdAvailable or AdNotAvailable tells the outcome.
    /// </summary>
    public static void LoadAd(TDAdType type, string tag = "")
    {
        AdManager.Load(type, tag);
    }

    public static void ShowAd(TDAdType type, string tag = "")
    {
        AdManager.Show(type, tag);
    }

    /// <summary>
    /// Always, never (Disable), or on odd or even counts.
    /// </summary>
    public static bool ShouldShowAd(AdSetting.LoadAdsMode mode, int counter)
    {
        switch (mode)
        {
            case AdSetting.LoadAdsMode.Always:
                return true;
            case AdSetting.LoadAdsMode.Odd:
                return counter % 2 == 1;
            case AdSetting.LoadAdsMode.Even:
                return counter % 2 == 0;
            default:
                return false;
        }
    }
}
