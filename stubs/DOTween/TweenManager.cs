// Stand-in for DOTween's update loop: every live tween advances once per StandIn.Engine tick; a reset drops them all.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            StandIn.Engine.Ticked += Tick;
            StandIn.Engine.Resetting += Clear;
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        // Tweens made during this tick (in a callback) are not in the copy: they start on the next tick.
        static void Tick()
        {
            tweens.RemoveAll(t => !t.active);
            if (tweens.Count == 0)
            {
                return;
            }
            Tween[] current = tweens.ToArray();
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            foreach (Tween t in current)
            {
                if (t.active)
                {
                    t.Update(t.isIndependentUpdate ? unscaled : scaled);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        // Matches a tween by its id or by its target, as DOTween.Kill(targetOrId) does.
        internal static int Kill(object targetOrId, bool complete)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && (targetOrId.Equals(t.id) || ReferenceEquals(targetOrId, t.target)))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
        }
    }
}
