// Stand-in for DOTween (DG.Tweening): Tween and Tweener, a timeline advanced over stand-in time by the TweenManager.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool customEase;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate;
        internal bool isRelative;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal bool active = true;
        internal bool started;

        // Times add up in double with a small tolerance, so a tween of n frames' length ends on frame n.
        const double Tolerance = 1e-5;
        bool delayDone;
        double delayElapsed;
        double elapsed;
        int completedLoops;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        // Reads the start values; runs when the delay has passed (From() runs it earlier).
        internal virtual void Startup()
        {
        }

        // Sets the target to the value at the eased position (0 = start, 1 = end).
        internal virtual void Apply(float easedPosition)
        {
        }

        internal void Update(float dt)
        {
            if (target is UnityEngine.Object obj && obj == null)
            {
                // Safe mode: the target was destroyed, so the tween is killed without completing.
                DoKill(false);
                return;
            }

            if (!delayDone)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - Tolerance)
                {
                    return;
                }
                dt = (float)Math.Max(0.0, delayElapsed - delay);
                delayDone = true;
            }

            if (!started)
            {
                started = true;
                if (!Guard(Startup))
                {
                    return;
                }
            }

            elapsed += dt;
            bool finished;
            int loopIndex;
            int crossed;
            float position;
            if (duration <= 0f)
            {
                position = 1f;
                if (loops < 0)
                {
                    finished = false;
                    loopIndex = completedLoops++;
                    crossed = 1;
                }
                else
                {
                    finished = true;
                    loopIndex = loops - 1;
                    crossed = loops - completedLoops;
                    completedLoops = loops;
                }
            }
            else
            {
                int done = (int)((elapsed + Tolerance) / duration);
                if (loops >= 0 && done >= loops)
                {
                    finished = true;
                    done = loops;
                    loopIndex = loops - 1;
                    position = 1f;
                }
                else
                {
                    finished = false;
                    loopIndex = done;
                    position = (float)Math.Max(0.0, (elapsed - done * (double)duration) / duration);
                }
                crossed = done - completedLoops;
                completedLoops = done;
            }

            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
            {
                position = 1f - position;
            }
            float eased = EaseValue(position);
            if (!Guard(() => Apply(eased)) || !Fire(onUpdate))
            {
                return;
            }
            for (int i = 0; i < crossed; i++)
            {
                if (!Fire(onStepComplete))
                {
                    return;
                }
            }
            if (finished && Fire(onComplete))
            {
                DoKill(false);
            }
        }

        // Kill(true): jumps to the end and fires OnComplete first (not for infinite loops), then OnKill.
        internal void DoKill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete && loops >= 0)
            {
                if (!started)
                {
                    started = true;
                    if (!Guard(Startup))
                    {
                        return;
                    }
                }
                float position = loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f;
                if (!Guard(() => Apply(EaseValue(position))) || !Fire(onComplete))
                {
                    return;
                }
            }
            active = false;
            if (onKill != null)
            {
                Call(onKill);
            }
        }

        float EaseValue(float t)
        {
            if (customEase)
            {
                // A serialized AnimationCurve is never null in Unity; a null one here eases linearly.
                return easeCurve == null ? t : easeCurve.Evaluate(t);
            }
            return Eases.Evaluate(ease, t);
        }

        // Calls a callback; false when the tween is no longer active afterwards.
        bool Fire(TweenCallback callback)
        {
            if (callback != null)
            {
                Call(callback);
            }
            return active;
        }

        // Safe mode: an error inside a callback is reported as the engine reports game errors, and the tween goes on.
        static void Call(TweenCallback callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                StandIn.Engine.ReportException(e);
            }
        }

        // Safe mode: an error while reading or setting the target kills the tween.
        bool Guard(Action action)
        {
            try
            {
                action();
                return active;
            }
            catch (Exception e)
            {
                StandIn.Engine.ReportException(e);
                DoKill(false);
                return false;
            }
        }
    }

    public abstract class Tweener : Tween
    {
        // From(): the target jumps to the given value at once and tweens back to its current one.
        internal abstract void SetFrom();
    }
}
