/*
 * Static helpers that send purchase, tutorial, level, video and interstitial events to AppsFlyer.
 * When IsEnabled is false, Start skips SDK setup and each helper prints its event instead of
 * tracking it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerWrapper : MonoBehaviour
{

    /// <summary>
    /// Start reads this once, and each helper reads it on every call, so changing it later affects
    /// only tracking.
    /// </summary>
    public static bool IsEnabled = true;

    // Use this for initialization
    void Start()
    {
        if (!AppsFlyerWrapper.IsEnabled)
        {
            return;
        }

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }

    /// <summary>
    /// The event dictionary is built even when tracking is disabled, so the printed line shows the
    /// same values that would be sent. The quantity is converted to a string because every value
    /// must be a string.
    /// </summary>
    public static void LogPurchase(string revenue, string currency, int quantity, string price, string contentId)
    {
        Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();
        string afQuantity = quantity.ToString();
        string afPrice = revenue;
        purchaseEvent.Add(AFInAppEvents.REVENUE, revenue);
        purchaseEvent.Add(AFInAppEvents.CURRENCY, currency);
        purchaseEvent.Add(AFInAppEvents.QUANTITY, afQuantity);
        purchaseEvent.Add(AFInAppEvents.PRICE, afPrice);
        purchaseEvent.Add(AFInAppEvents.CONTENT_ID, contentId);
        if (AppsFlyerWrapper.IsEnabled)
        {
            AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, purchaseEvent);
        }
        else
        {
            print("AppsFlyer " + AFInAppEvents.PURCHASE + ":" + revenue + ", " + currency + ", " + afQuantity + ", " + afPrice + ", " + contentId);
        }
    }

    /// <summary>
    /// Each of these helpers sends the SUCCESS key with the value "1" under its own event name.
    /// </summary>
    public static void LogTutorialCompletion()
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add(AFInAppEvents.SUCCESS, "1");
        if (AppsFlyerWrapper.IsEnabled)
        {
            AppsFlyer.trackRichEvent("af_tutorial_completition", eventValue);
        }
        else
        {
            print("AppsFlyer af_tutorial_completition");
        }
    }

    public static void LogLevelAchieved()
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add(AFInAppEvents.SUCCESS, "1");
        if (AppsFlyerWrapper.IsEnabled)
        {
            AppsFlyer.trackRichEvent(AFInAppEvents.LEVEL_ACHIEVED, eventValue);
        }
        else
        {
            print("AppsFlyer " + AFInAppEvents.LEVEL_ACHIEVED);
        }
    }

    public static void LogVideoWatched()
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add(AFInAppEvents.SUCCESS, "1");
        if (AppsFlyerWrapper.IsEnabled)
        {
            AppsFlyer.trackRichEvent("af_videoWatched", eventValue);
        }
        else
        {
            print("AppsFlyer af_videoWatched");
        }
    }

    public static void LogInterstitialView()
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add(AFInAppEvents.SUCCESS, "1");
        if (AppsFlyerWrapper.IsEnabled)
        {
            AppsFlyer.trackRichEvent("af_interstitialView", eventValue);
        }
        else
        {
            print("AppsFlyer af_interstitialView");
        }
    }
}
