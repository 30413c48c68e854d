// Stand-in helper (not a Unity API): runs the outside SDK stand-ins' answers on a later frame, from StandIn.Engine.Ticked.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class SdkLater
{
    private struct Entry
    {
        public int DueFrame;
        public Action Action;
    }

    private static readonly List<Entry> pending = new List<Entry>();

    static SdkLater()
    {
        StandIn.Engine.Ticked += Tick;
        StandIn.Engine.Resetting += () => pending.Clear();
    }

    // Runs action in the Ticked of the frame that is `frames` frames after the current one (at least 1),
    // so never within the call that posted it.
    internal static void Run(int frames, Action action)
    {
        pending.Add(new Entry { DueFrame = Time.frameCount + Math.Max(1, frames), Action = action });
    }

    private static void Tick()
    {
        if (pending.Count == 0)
            return;
        int now = Time.frameCount;
        List<Action> due = new List<Action>();
        for (int i = 0; i < pending.Count; i++)
        {
            if (pending[i].DueFrame <= now)
            {
                due.Add(pending[i].Action);
                pending.RemoveAt(i);
                i--;
            }
        }
        // As in Unity, an exception in one answer is reported and the others still run.
        foreach (Action action in due)
        {
            try { action(); }
            catch (Exception e) { StandIn.Engine.ReportException(e); }
        }
    }
}
