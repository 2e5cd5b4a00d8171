// Stand-in for the IronSource ads SDK (its Unity plug-in's global IronSource, IronSourceEvents, IronSourcePlacement):
// only what ShowRewardedVideoScript calls. A rewarded video "plays" at once: on the next frame it reports its reward
// through IronSourceEvents.onRewardedVideoAdRewardedEvent, as the SDK does when the user has watched it to the end.
using System;
using UnityEngine;

public class IronSource
{
    static readonly IronSource agent = new IronSource();
    public static IronSource Agent { get { return agent; } }

    public void showRewardedVideo() { showRewardedVideo("DefaultRewardedVideo"); }

    public void showRewardedVideo(string placementName)
    {
        IronSourcePlacement placement = new IronSourcePlacement(placementName);
        // Rewards on the next frame without showing an ad, unlike the SDK.
        UnityHost.AtNextFrame(() => IronSourceEvents.Rewarded(placement));
    }
}

public static class IronSourceEvents
{
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    internal static void Rewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
}

public class IronSourcePlacement
{
    readonly string placementName;
    public IronSourcePlacement(string placementName) { this.placementName = placementName; }
    public string getPlacementName() { return placementName; }
}
