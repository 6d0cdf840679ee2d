// Stand-in for the Tapdaq SDK (Tapdaq): the callbacks the SDK raises. Ads are always ready here, so
// AdNotAvailable and AdError are never raised.
using System;

namespace Tapdaq
{
    public static class TDCallbacks
    {
        public static event Action<TDAdEvent> AdAvailable;
        public static event Action<TDAdEvent> AdNotAvailable;
        public static event Action<TDAdEvent> AdDidDisplay;
        public static event Action<TDAdEvent> AdError;
        /// <summary>A rewarded video was watched to its end: the reward is valid.</summary>
        public static event Action<TDAdEvent> RewardVideoValidated;

        internal static void RaiseAvailable(TDAdEvent e) => AdAvailable?.Invoke(e);
        internal static void RaiseDidDisplay(TDAdEvent e) => AdDidDisplay?.Invoke(e);
        internal static void RaiseRewardValidated(TDAdEvent e) => RewardVideoValidated?.Invoke(e);
    }
}
