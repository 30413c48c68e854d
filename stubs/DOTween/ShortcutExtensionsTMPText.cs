// Stand-in for DOTween Pro's TextMesh Pro module: the TMP_Text shortcuts the game calls.
using System;
using System.Text;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return Plug.Color(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return Plug.Alpha(() => target.color, x => target.color = x, endValue, duration, target);
        }

        // Scales the text's transform.
        public static Tweener DOScale(this TMP_Text target, float endValue, float duration)
        {
            Transform trans = target.transform;
            return Plug.Vector3(() => trans.localScale, x => trans.localScale = x, new Vector3(endValue, endValue, endValue), duration, target);
        }

        public static Tweener DOMaxVisibleCharacters(this TMP_Text target, int endValue, float duration)
        {
            return Plug.Int(() => target.maxVisibleCharacters, x => target.maxVisibleCharacters = x, endValue, duration, target);
        }

        // Writes the new string over the old one char by char; what is left of the old one shrinks away.
        public static Tweener DOText(this TMP_Text target, string endValue, float duration)
        {
            return new Core.TweenerCore<string>(() => target.text ?? "", x => target.text = x, endValue ?? "", duration, Reveal, null, target);
        }

        static string Reveal(string start, string end, float t)
        {
            int len = (int)Math.Round(end.Length * t);
            len = Math.Clamp(len, 0, end.Length);
            StringBuilder sb = new StringBuilder(end, 0, len, Math.Max(start.Length, end.Length));
            if (len < end.Length && len < start.Length)
            {
                int keep = (int)Math.Round((start.Length - len) * (1f - Math.Clamp(t, 0f, 1f)));
                sb.Append(start, len, Math.Min(keep, start.Length - len));
            }
            return sb.ToString();
        }
    }
}
