// Stand-in for DOTween (DG.Tweening): the Transform shortcuts the game calls, and DOKill.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Kills the tweens whose target (or id) is this component; returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Plug.Vector3(() => target.position, x => target.position = x, endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Plug.Vector3(() => target.localPosition, x => target.localPosition = x, endValue, duration, target, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Plug.Float(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(x, p.y, p.z);
            }, endValue, duration, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Plug.Float(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration, target);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return Plug.Float(() => target.localPosition.z, z =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, p.y, z);
            }, endValue, duration, target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(() => target.rotation, q => target.rotation = q, endValue, duration, mode, target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(() => target.localRotation, q => target.localRotation = q, endValue, duration, mode, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Plug.Vector3(() => target.localScale, x => target.localScale = x, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Plug.Float(() => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(x, s.y, s.z);
            }, endValue, duration, target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Plug.Float(() => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, y, s.z);
            }, endValue, duration, target);
        }

        // Shakes the local rotation by random offsets (fading out if asked) and ends on the start rotation.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Vector3[] offsets = null;
            TweenerCore<Vector3> t = null;
            t = new TweenerCore<Vector3>(() => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), Vector3.zero, duration,
                (start, end, f) => Offset(start, offsets, f), null, target);
            t.onStartup = () =>
            {
                t.endValue = t.startValue;
                offsets = ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
            };
            t.ease = Ease.Linear;
            return t;
        }

        // Moves along a Catmull-Rom curve from the current position through the path's points.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType)
        {
            Vector3[] points = null;
            TweenerCore<Vector3> t = null;
            // The pathType argument is ignored in this stub, so PathType.Linear also follows a
            // curve, unlike DOTween, which moves in straight segments for Linear.
            t = new TweenerCore<Vector3>(() => target.position, x => target.position = x, path.Length > 0 ? path[path.Length - 1] : Vector3.zero, duration,
                (start, end, f) => CatmullRom(points, f), null, target);
            t.onStartup = () =>
            {
                points = new Vector3[path.Length + 1];
                points[0] = t.startValue;
                Array.Copy(path, 0, points, 1, path.Length);
            };
            return t;
        }

        // Rotations tween euler angles: Fast takes the shortest way on each axis, FastBeyond360 the literal
        // angles, LocalAxisAdd adds the given angles to the start rotation around its local axes.
        static Tweener Rotate(Func<Quaternion> get, Action<Quaternion> set, Vector3 endValue, float duration, RotateMode mode, object target)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion baseRotation = Quaternion.identity;
                TweenerCore<Vector3> added = Plug.Vector3(() => Vector3.zero, x => set(baseRotation * Quaternion.Euler(x)), endValue, duration, target);
                added.onStartup = () => baseRotation = get();
                return added;
            }
            TweenerCore<Vector3> t = null;
            t = Plug.Vector3(() => get().eulerAngles, x => set(Quaternion.Euler(x)), endValue, duration, target);
            if (mode == RotateMode.Fast)
            {
                t.onStartup = () =>
                {
                    Vector3 s = t.startValue;
                    Vector3 e = t.endValue;
                    t.endValue = new Vector3(s.x + Shortest(e.x - s.x), s.y + Shortest(e.y - s.y), s.z + Shortest(e.z - s.z));
                };
            }
            return t;
        }

        static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f) delta -= 360f;
            else if (delta < -180f) delta += 360f;
            return delta;
        }

        static Vector3[] ShakeOffsets(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[count + 1];
            Vector3 dir = RandomDirection();
            for (int i = 1; i < count; i++)
            {
                float decay = fadeOut ? 1f - (float)(i - 1) / (count - 1) : 1f;
                // Each kick turns back against the last one, off by up to `randomness` degrees' worth.
                Vector3 r = RandomDirection();
                float mix = Math.Min(1f, Math.Abs(randomness) / 180f);
                dir = Normalize(new Vector3(-dir.x + r.x * mix, -dir.y + r.y * mix, -dir.z + r.z * mix));
                offsets[i] = new Vector3(dir.x * strength * decay, dir.y * strength * decay, dir.z * strength * decay);
            }
            return offsets;
        }

        static Vector3 RandomDirection()
        {
            return Normalize(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)));
        }

        static Vector3 Normalize(Vector3 v)
        {
            float m = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            return m < 1e-5f ? new Vector3(0f, 0f, 1f) : new Vector3(v.x / m, v.y / m, v.z / m);
        }

        static Vector3 Offset(Vector3 start, Vector3[] offsets, float f)
        {
            int segments = offsets.Length - 1;
            float p = Math.Clamp(f, 0f, 1f) * segments;
            int i = Math.Min((int)p, segments - 1);
            Vector3 o = Plug.Lerp(offsets[i], offsets[i + 1], p - i);
            return new Vector3(start.x + o.x, start.y + o.y, start.z + o.z);
        }

        static Vector3 CatmullRom(Vector3[] points, float f)
        {
            int n = points.Length;
            if (n == 1) return points[0];
            float[] lengths = new float[n - 1];
            float total = 0f;
            for (int i = 0; i < n - 1; i++)
            {
                Vector3 d = new Vector3(points[i + 1].x - points[i].x, points[i + 1].y - points[i].y, points[i + 1].z - points[i].z);
                lengths[i] = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
                total += lengths[i];
            }
            if (f >= 1f || total <= 0f) return f >= 1f ? points[n - 1] : points[0];
            float along = Math.Max(0f, f) * total;
            int s = 0;
            while (s < n - 2 && along > lengths[s])
            {
                along -= lengths[s];
                s++;
            }
            float u = lengths[s] > 0f ? Math.Min(1f, along / lengths[s]) : 1f;
            Vector3 p0 = points[s > 0 ? s - 1 : s];
            Vector3 p1 = points[s];
            Vector3 p2 = points[s + 1];
            Vector3 p3 = points[s + 2 < n ? s + 2 : s + 1];
            float u2 = u * u;
            float u3 = u2 * u;
            return new Vector3(
                CatmullRom(p0.x, p1.x, p2.x, p3.x, u, u2, u3),
                CatmullRom(p0.y, p1.y, p2.y, p3.y, u, u2, u3),
                CatmullRom(p0.z, p1.z, p2.z, p3.z, u, u2, u3));
        }

        static float CatmullRom(float p0, float p1, float p2, float p3, float u, float u2, float u3)
        {
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}
