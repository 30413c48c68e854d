// Stand-in for the IronSource SDK's IronSource.Agent: a rewarded video is available and every ad answers through IronSourceEvents on later frames.
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
    // Knobs a test or the host sets (cleared at StandIn.Engine.Reset).
    // isRewardedVideoAvailable's answer; showRewardedVideo while false fails to show.
    internal static bool RewardedVideoAvailable = true;
    // The next showRewardedVideo or showInterstitial raises its show-failed event instead (used once).
    internal static bool FailNextAd;
    // loadInterstitial answers onInterstitialAdLoadFailedEvent instead of onInterstitialAdReadyEvent.
    internal static bool InterstitialLoadFails;
    // Frames from showRewardedVideo to its rewarded event (closed comes at 2): more makes the reward
    // come late, after closed, as the SDK's reward can.
    internal static int RewardFrames = 1;

    // What the game asked, in order, for tests to read ("init ...", "showRewardedVideo Mission", "loadInterstitial", ...).
    internal static readonly List<string> Calls = new List<string>();

    private static IronSource agent;
    private bool interstitialLoaded;

    static IronSource()
    {
        StandIn.Engine.Resetting += Reset;
    }

    private static void Reset()
    {
        RewardedVideoAvailable = true;
        FailNextAd = false;
        InterstitialLoadFails = false;
        RewardFrames = 1;
        Calls.Clear();
        agent = null;
    }

    public static IronSource Agent
    {
        get
        {
            if (agent == null)
                agent = new IronSource();
            return agent;
        }
    }

    private static void Record(string call)
    {
        Calls.Add(call);
        Debug.Log("IronSource: " + call);
    }

    public void setAdaptersDebug(bool enabled)
    {
        Record("setAdaptersDebug " + enabled);
    }

    // Reports the rewarded video's availability on a later frame, as the SDK does after init.
    public void init(string appKey, params string[] adUnits)
    {
        Record("init " + string.Join(",", adUnits));
        SdkLater.Run(1, delegate { IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(RewardedVideoAvailable); });
    }

    public void onApplicationPause(bool isPaused)
    {
        Calls.Add("onApplicationPause " + isPaused);
    }

    public bool isRewardedVideoAvailable()
    {
        return RewardedVideoAvailable;
    }

    // Rewarded (unless RewardFrames is set), then closed, each on a later frame; show-failed alone when no video is available or FailNextAd is set.
    public void showRewardedVideo(string placementName)
    {
        Record("showRewardedVideo " + placementName);
        if (FailNextAd || !RewardedVideoAvailable)
        {
            FailNextAd = false;
            // As closed, not before the game's wait window has had a frame to show.
            SdkLater.Run(2, delegate { IronSourceEvents.RaiseRewardedVideoAdShowFailed(new IronSourceError(509, "Show Fail - No ads to show")); });
            return;
        }
        IronSourcePlacement placement = new IronSourcePlacement(placementName, "Reward", 1);
        SdkLater.Run(RewardFrames, delegate { IronSourceEvents.RaiseRewardedVideoAdRewarded(placement); });
        SdkLater.Run(2, delegate { IronSourceEvents.RaiseRewardedVideoAdClosed(); });
    }

    // Ready (or load failed) on a later frame.
    public void loadInterstitial()
    {
        Record("loadInterstitial");
        bool fails = InterstitialLoadFails;
        SdkLater.Run(1, delegate
        {
            if (fails)
            {
                IronSourceEvents.RaiseInterstitialAdLoadFailed(new IronSourceError(509, "Load Fail - No ads to show"));
            }
            else
            {
                interstitialLoaded = true;
                IronSourceEvents.RaiseInterstitialAdReady();
            }
        });
    }

    // Opened, show succeeded, then closed, each on a later frame; show-failed alone when none is loaded or FailNextAd is set.
    public void showInterstitial()
    {
        Record("showInterstitial");
        if (FailNextAd || !interstitialLoaded)
        {
            FailNextAd = false;
            SdkLater.Run(1, delegate { IronSourceEvents.RaiseInterstitialAdShowFailed(new IronSourceError(509, "Show Fail - No ads to show")); });
            return;
        }
        interstitialLoaded = false;
        SdkLater.Run(1, delegate { IronSourceEvents.RaiseInterstitialAdOpened(); });
        SdkLater.Run(2, delegate { IronSourceEvents.RaiseInterstitialAdShowSucceeded(); });
        SdkLater.Run(3, delegate { IronSourceEvents.RaiseInterstitialAdClosed(); });
    }
}
