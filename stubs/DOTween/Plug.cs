// Stand-in for DOTween's plugins: how each value type is interpolated (unclamped) and added (SetRelative).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Plug
    {
        internal static TweenerCore<float> Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, object target)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, target);
        }

        internal static TweenerCore<int> Int(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration, object target)
        {
            return new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b, target);
        }

        internal static TweenerCore<Vector2> Vector2(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration, object target, bool snapping = false)
        {
            return new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, t) =>
            {
                Vector2 v = new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
                return snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
            }, (a, b) => new Vector2(a.x + b.x, a.y + b.y), target);
        }

        internal static TweenerCore<Vector3> Vector3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target, bool snapping = false)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) =>
            {
                Vector3 v = Lerp(a, b, t);
                return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
            }, (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z), target);
        }

        internal static TweenerCore<Color> Color(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target)
        {
            // No add function is passed, so in this stub SetRelative leaves a color tween's end
            // value as given, unlike DOTween, which adds the start color to it.
            return new TweenerCore<Color>(getter, setter, endValue, duration, (a, b, t) =>
                new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), null, target);
        }

        // DOFade: only the alpha moves; the other channels stay as the target has them at each step.
        internal static TweenerCore<float> Alpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration, object target)
        {
            return Float(() => getter().a, x =>
            {
                Color c = getter();
                c.a = x;
                setter(c);
            }, endValue, duration, target);
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }
}
