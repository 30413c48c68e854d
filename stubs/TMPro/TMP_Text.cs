// Stand-in for TMPro.TMP_Text and TMP_TextInfo: text, colour, alpha and visible characters with no layout engine;
// characterCount counts the text without its rich-text tags, preferredWidth is that count times a fixed glyph width.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        // The width one character is taken to have (half of TextMesh Pro's default font size, 36).
        internal const float CharacterWidth = 18f;

        private string textValue = "";

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public int maxVisibleCharacters { get; set; } = 99999;

        public virtual float preferredWidth
        {
            get { return TMP_TextInfo.CountCharacters(textValue) * CharacterWidth; }
        }

        public TMP_TextInfo textInfo
        {
            get { return new TMP_TextInfo { characterCount = TMP_TextInfo.CountCharacters(textValue) }; }
        }
    }

    public class TMP_TextInfo
    {
        public int characterCount;

        // Characters outside <...> tags; a <sprite ...> tag counts as one character, as in TextMesh Pro.
        internal static int CountCharacters(string s)
        {
            int count = 0;
            int i = 0;
            while (i < s.Length)
            {
                if (s[i] == '<')
                {
                    int end = s.IndexOf('>', i + 1);
                    if (end > i)
                    {
                        if (string.CompareOrdinal(s, i + 1, "sprite", 0, 6) == 0) count++;
                        i = end + 1;
                        continue;
                    }
                }
                count++;
                i++;
            }
            return count;
        }
    }
}
