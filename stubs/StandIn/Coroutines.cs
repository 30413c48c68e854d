// Stand-in runtime: runs coroutines (null, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, nested IEnumerator, Coroutine, WWW, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static bool s_InEndOfFrame;

        internal static void Reset()
        {
            foreach (Coroutine c in s_All) c.done = true;
            s_All.Clear();
            s_InEndOfFrame = false;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine logs an error and returns null here; Unity's StartCoroutine throws a
            // NullReferenceException instead.
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.destroyed || !World.IsLive(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            c.owner.coroutines.Remove(c);
            s_All.Remove(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (owner.coroutines.Count == 0) return;
            foreach (Coroutine c in owner.coroutines.ToArray()) Stop(c);
        }

        // Runs the coroutine until its next yield that waits.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Stop(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.done) continue;
                c.waitingOn = y;
                c.yieldFrame = Time.frameCount;
                c.endOfFrame = y is WaitForEndOfFrame;
                if (y is WaitForSeconds w) c.resumeAt = Time.s_Time + w.m_Seconds;
                else if (y is WaitForSecondsRealtime r) c.resumeAt = Time.s_UnscaledTime + r.m_Seconds;
                // WaitForEndOfFrame: this frame's end when yielded during a frame before its end, else the next one's.
                if (c.endOfFrame && (s_InEndOfFrame || !Engine.InFrame)) c.yieldFrame = Time.frameCount + 1;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            object y = c.waitingOn;
            int frame = Time.frameCount;
            if (y is WaitForSeconds) return frame > c.yieldFrame && Time.s_Time >= c.resumeAt - 1e-5;
            if (y is WaitForSecondsRealtime) return frame > c.yieldFrame && Time.s_UnscaledTime >= c.resumeAt - 1e-5;
            if (y is Coroutine other) return other.done;
            if (y is AsyncOperation op) return op.isDone;
            return frame > c.yieldFrame;
        }

        // The pass after Update (endOfFrame false) or after LateUpdate (endOfFrame true).
        internal static void Run(bool endOfFrame)
        {
            if (s_All.Count == 0) return;
            s_InEndOfFrame = endOfFrame;
            try
            {
                foreach (Coroutine c in s_All.ToArray())
                {
                    if (c.done) continue;
                    if (c.owner.destroyed || !World.IsLive(c.owner.gameObject)) { Stop(c); continue; }
                    if (c.endOfFrame != endOfFrame) continue;
                    if (endOfFrame ? c.yieldFrame <= Time.frameCount : Ready(c)) Advance(c);
                }
            }
            finally
            {
                s_InEndOfFrame = false;
            }
        }
    }
}
