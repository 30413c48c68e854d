// Stand-in for the PlayFab cloud store: keeps each user's save (a string map) in host-cloud beside the data folder, shared by all data folders; a save is stored when sent, and every request answers on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class PlayFab
{
    // Knob a test sets (cleared at StandIn.Engine.Reset): every request answers with an error instead.
    internal static bool Fail;

    static PlayFab()
    {
        StandIn.Engine.Resetting += () => Fail = false;
    }

    internal static string PathOf(string token)
    {
        return Path.GetFullPath(Path.Combine(Application.persistentDataPath, "..", "host-cloud", "PlayFab-" + token + ".json"));
    }

    // Answers the user's save, or null when there is none.
    public static void GetSave(string token, Action<Dictionary<string, string>> onSave, Action<string> onError)
    {
        SdkLater.Run(1, () =>
        {
            if (Fail) onError("Cloud save is not available.");
            else onSave(File.Exists(PathOf(token)) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PathOf(token))) : null);
        });
    }

    public static void SetSave(string token, Dictionary<string, string> save, Action onSaved, Action<string> onError)
    {
        // The request reaches the server as it is sent, so a save sent as the app quits is kept.
        if (!Fail)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(token)));
            File.WriteAllText(PathOf(token), JsonSerializer.Serialize(save));
        }
        bool failed = Fail;
        SdkLater.Run(1, () =>
        {
            if (failed) onError("Cloud save is not available.");
            else onSaved();
        });
    }
}
