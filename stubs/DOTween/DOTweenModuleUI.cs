// Stand-in for DOTween's UI module: the shortcuts on RectTransform, Graphic, CanvasGroup and ScrollRect the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Plug.Vector2(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, target, snapping);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Plug.Float(() => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(x, p.y);
            }, endValue, duration, target);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return Plug.Vector3(() => target.anchoredPosition3D, x => target.anchoredPosition3D = x, endValue, duration, target);
        }

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
        {
            return Plug.Vector2(() => target.anchorMax, x => target.anchorMax = x, endValue, duration, target);
        }

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration)
        {
            return Plug.Vector2(() => target.anchorMin, x => target.anchorMin = x, endValue, duration, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Plug.Vector2(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Plug.Color(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Plug.Alpha(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Plug.Float(() => target.alpha, x => target.alpha = x, endValue, duration, target);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return Plug.Float(() => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue, duration, target);
        }
    }
}
