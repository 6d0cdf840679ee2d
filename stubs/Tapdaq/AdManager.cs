// Stand-in for the Tapdaq SDK (Tapdaq): the ad manager. An ad is always ready; loading reports it
// available at once; showing one displays it, completes at once and, for a rewarded video, reports the
// reward.
using System;
using System.Collections.Generic;

namespace Tapdaq
{
    public static class AdManager
    {
        /// <summary>Every ad shown so far, as "REWARDED_VIDEO" and the like.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static bool IsInitialised { get; private set; }

        public static void Init() => IsInitialised = true;

        public static bool IsReady(TDAdType type, string tag) => true;

        public static void Load(TDAdType type, string tag)
        {
            TDCallbacks.RaiseAvailable(new TDAdEvent(type, tag));
        }

        public static void Show(TDAdType type, string tag)
        {
            var e = new TDAdEvent(type, tag);
            Shown.Add(type.ToString());
            Console.WriteLine("Tapdaq: showed " + type + (string.IsNullOrEmpty(tag) ? "" : " " + tag));
            TDCallbacks.RaiseDidDisplay(e);
            if (type == TDAdType.REWARDED_VIDEO) TDCallbacks.RaiseRewardValidated(e);
        }
    }
}
