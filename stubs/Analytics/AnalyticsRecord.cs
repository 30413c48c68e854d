// Stand-in helper (not an SDK API): one event an analytics stand-in received (Flurry, Unity Analytics, AppsFlyer).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal sealed class AnalyticsRecord
{
    public readonly string Name;
    // A copy of the parameters as the game passed them (empty when none).
    public readonly Dictionary<string, object> Parameters;
    // Whether the SDK had been started (Flurry session, AppsFlyer init) when the event came; always true for Unity Analytics.
    public readonly bool Started;

    internal AnalyticsRecord(string name, IEnumerable<KeyValuePair<string, object>> parameters, bool started)
    {
        Name = name;
        Parameters = new Dictionary<string, object>();
        if (parameters != null)
            foreach (KeyValuePair<string, object> p in parameters)
                Parameters[p.Key] = p.Value;
        Started = started;
    }

    // Records the event in list and writes it to the log: "<sdk> event <name> {k=v, ...}".
    internal static void Add(List<AnalyticsRecord> list, string sdk, AnalyticsRecord record)
    {
        list.Add(record);
        string parameters = string.Join(", ", record.Parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log(sdk + " event " + record.Name + " {" + parameters + "}" + (record.Started ? "" : " (not started)"));
    }

    internal static IEnumerable<KeyValuePair<string, object>> Of(Dictionary<string, string> parameters)
    {
        return parameters == null ? null : parameters.Select(p => new KeyValuePair<string, object>(p.Key, p.Value));
    }
}
