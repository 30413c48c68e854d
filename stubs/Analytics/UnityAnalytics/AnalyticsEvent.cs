// Stand-in for Unity Analytics (UnityEngine.Analytics): AnalyticsEvent.Custom keeps each accepted event (name, parameters) in a list and logs it.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2,
        TooManyItems = 3,
        SizeLimitReached = 4,
        TooManyRequests = 5,
        InvalidData = 6,
        UnsupportedPlatform = 7
    }

    public static class AnalyticsEvent
    {
        // Unity Analytics takes at most this many parameters in a custom event.
        internal const int MaxParameters = 10;

        // The events the service accepted, for tests to read (cleared at StandIn.Engine.Reset).
        internal static readonly List<AnalyticsRecord> Events = new List<AnalyticsRecord>();

        static AnalyticsEvent()
        {
            StandIn.Engine.Resetting += () => Events.Clear();
        }

        // An event with more than 10 parameters is refused with TooManyItems and not sent, as by Unity Analytics.
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            if (eventData != null && eventData.Count > MaxParameters)
            {
                Debug.Log("UnityAnalytics event " + customEventName + " refused: " + AnalyticsResult.TooManyItems + " (" + eventData.Count + " parameters)");
                return AnalyticsResult.TooManyItems;
            }
            AnalyticsRecord.Add(Events, "UnityAnalytics", new AnalyticsRecord(customEventName, eventData, true));
            return AnalyticsResult.Ok;
        }
    }
}
