// Stand-in for DOTween (DG.Tweening): DOTween.To and DOTween.Kill, and DOVirtual.DelayedCall/Float.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Plug.Float(getter, setter, endValue, duration, null);
        }

        // Kills every tween whose id or target is targetOrId; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.Kill(targetOrId, complete);
        }
    }

    public static class DOVirtual
    {
        // As in DOTween, a delayed call ignores Time.timeScale unless told otherwise.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new DelayedCallTween(delay, callback, ignoreTimeScale);
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return Plug.Float(() => value, x =>
            {
                value = x;
                onVirtualUpdate(x);
            }, to, duration, null);
        }
    }

    // An empty interval of the delay's length whose end fires the callback (DOTween: a Sequence with one interval).
    internal sealed class DelayedCallTween : Tween
    {
        internal DelayedCallTween(float delay, TweenCallback callback, bool ignoreTimeScale)
        {
            duration = delay;
            onStepComplete = callback;
            isIndependentUpdate = ignoreTimeScale;
        }
    }
}
