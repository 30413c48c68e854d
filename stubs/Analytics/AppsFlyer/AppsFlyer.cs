// Stand-in for the AppsFlyer SDK's AppsFlyer class: keeps each event (name, values) in a list and logs it; calls nothing back.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
    // What the game sent, for tests to read (cleared at StandIn.Engine.Reset).
    internal static readonly List<AnalyticsRecord> Events = new List<AnalyticsRecord>();
    internal static string DevKey;
    internal static string AppID;
    internal static bool Initialized;

    static AppsFlyer()
    {
        StandIn.Engine.Resetting += delegate
        {
            Events.Clear();
            DevKey = null;
            AppID = null;
            Initialized = false;
        };
    }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appleAppId)
    {
        AppID = appleAppId;
    }

    public static void init(string devKey, string callbackObject)
    {
        DevKey = devKey;
        Initialized = true;
        Debug.Log("AppsFlyer: init");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        AnalyticsRecord.Add(Events, "AppsFlyer", new AnalyticsRecord(eventName, AnalyticsRecord.Of(eventValues), Initialized));
    }
}
