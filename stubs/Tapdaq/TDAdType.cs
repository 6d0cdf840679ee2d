// Stand-in for the Tapdaq SDK (Tapdaq): the ad types.
namespace Tapdaq
{
    public enum TDAdType
    {
        INTERSTITIAL,
        VIDEO,
        REWARDED_VIDEO
    }
}
