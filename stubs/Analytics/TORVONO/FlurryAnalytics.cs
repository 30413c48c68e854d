// Stand-in for the TORVONO Flurry plugin's FlurryAnalytics: keeps each event (name, parameters) in a list and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace TORVONO
{
    public class FlurryAnalytics : SingletonCrossSceneAutoCreate<FlurryAnalytics>
    {
        // What the game sent, for tests to read (cleared at StandIn.Engine.Reset).
        internal static readonly List<AnalyticsRecord> Events = new List<AnalyticsRecord>();
        internal static bool SessionStarted;
        internal static string AppVersion;

        static FlurryAnalytics()
        {
            StandIn.Engine.Resetting += delegate
            {
                Events.Clear();
                SessionStarted = false;
                AppVersion = null;
            };
        }

        public void SetAppVersion(string version)
        {
            AppVersion = version;
            Debug.Log("Flurry: SetAppVersion " + version);
        }

        public void StartSession(string iOSApiKey, string androidApiKey, bool sendErrorsToFlurry)
        {
            SessionStarted = true;
            Debug.Log("Flurry: StartSession");
        }

        public void LogEvent(string eventName)
        {
            AnalyticsRecord.Add(Events, "Flurry", new AnalyticsRecord(eventName, null, SessionStarted));
        }

        public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
        {
            AnalyticsRecord.Add(Events, "Flurry", new AnalyticsRecord(eventName, AnalyticsRecord.Of(parameters), SessionStarted));
        }
    }
}
