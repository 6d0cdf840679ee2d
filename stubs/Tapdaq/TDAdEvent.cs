// Stand-in for the Tapdaq SDK (Tapdaq): the event an ad callback carries.
namespace Tapdaq
{
    public class TDAdEvent
    {
        public readonly TDAdType adType;
        public readonly string tag;
        public readonly string message;

        public TDAdEvent(TDAdType adType, string tag, string message = null)
        {
            this.adType = adType;
            this.tag = tag;
            this.message = message;
        }

        public TDAdType GetTypeOfEvent() => adType;
        public bool IsRewardedVideoEvent() => adType == TDAdType.REWARDED_VIDEO;
        public bool IsInterstitialEvent() => adType == TDAdType.INTERSTITIAL;
    }
}
