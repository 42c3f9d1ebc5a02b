// Stands in for the Chartboost SDK's Chartboost class (interstitials only; CBEnums.cs is in the tree).
// No ad network here: an interstitial asked for is cached on the next frame; showing a cached one asks
// shouldDisplayInterstitial, then it is at once watched and closed (dismissed, then closed); showing
// one that is not cached fails to load.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        private static readonly HashSet<CBLocation> Cached = new HashSet<CBLocation>();

        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;

        public static void cacheInterstitial(CBLocation location)
        {
            NextFrame.Run(() =>
            {
                Cached.Add(location);
                if (didCacheInterstitial != null) didCacheInterstitial(location);
            });
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return Cached.Contains(location);
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!Cached.Contains(location))
            {
                if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
                return;
            }
            if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) return;
            Cached.Remove(location);
            Debug.Log("Chartboost: interstitial shown at " + location);
            if (didDismissInterstitial != null) didDismissInterstitial(location);
            if (didCloseInterstitial != null) didCloseInterstitial(location);
        }
    }
}
