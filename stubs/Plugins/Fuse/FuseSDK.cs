// Stands in for the Fuse (FusePowered) SDK's FuseSDK class. No ad network here: the session login
// starts the session on the next frame; every zone has rewarded ads; an ad preloaded for a zone is
// reported available on the next frame; showing a preloaded ad completes at once, rewarded and then
// closed, and showing one that was not preloaded fails to display.
using System;
using System.Collections.Generic;
using FuseMisc;
using StandIns;
using UnityEngine;

public static class FuseSDK
{
    private static readonly HashSet<string> Preloaded = new HashSet<string>();

    public static event Action SessionStartReceived;
    public static event Action<FuseError> SessionLoginError;
    public static event Action<bool, FuseError> AdAvailabilityResponse;
    public static event Action<RewardedInfo> RewardedAdCompletedWithObject;
    public static event Action AdWillClose;
    public static event Action AdFailedToDisplay;

    public static void SetAppUserId(string userId)
    {
    }

    public static void SetAppId(string appId)
    {
    }

    public static void Setup()
    {
        Debug.Log("FuseSDK: local ads, no ad network");
    }

    public static void OneTimeSessionLogin(string configurationKey)
    {
        NextFrame.Run(() =>
        {
            if (SessionStartReceived != null) SessionStartReceived();
        });
    }

    public static void UnparkPlacementRequests()
    {
    }

    public static bool ZoneHasRewarded(string zoneId)
    {
        return true;
    }

    public static void PreloadAdForZoneID(string zoneId)
    {
        NextFrame.Run(() =>
        {
            Preloaded.Add(zoneId);
            if (AdAvailabilityResponse != null) AdAvailabilityResponse(true, FuseError.NONE);
        });
    }

    public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options)
    {
        if (!Preloaded.Remove(zoneId))
        {
            if (AdFailedToDisplay != null) AdFailedToDisplay();
            return;
        }
        Debug.Log("FuseSDK: rewarded ad watched in zone " + zoneId);
        if (RewardedAdCompletedWithObject != null) RewardedAdCompletedWithObject(new RewardedInfo());
        if (AdWillClose != null) AdWillClose();
    }
}
