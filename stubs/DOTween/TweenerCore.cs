// Stand-in for DOTween (DG.Tweening.Core): the tweener of one value, read through a getter and written through a setter.
using System;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Unlike DOTween's public TweenerCore, which has three type parameters and works through
    /// plugins, this one has a single value type and computes each frame with the lerp delegate it
    /// is given.
    /// </summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        internal T startValue;
        internal T endValue;
        // Runs after the start value is read (shortest rotation, shake points, path waypoints).
        internal Action onStartup;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add, object target)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            this.target = target;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (isRelative && add != null)
            {
                endValue = add(startValue, endValue);
            }
            if (onStartup != null)
            {
                onStartup();
            }
        }

        internal override void Apply(float easedPosition)
        {
            setter(lerp(startValue, endValue, easedPosition));
        }

        internal override void SetFrom()
        {
            T current = getter();
            startValue = isRelative && add != null ? add(current, endValue) : endValue;
            endValue = current;
            started = true;
            if (onStartup != null)
            {
                onStartup();
            }
            setter(startValue);
        }
    }
}
