// Stand-in for UnityEngine.Texture: a size and a plain pixel array (row 0 at the bottom, as in Unity); nothing is drawn.
// Abstract here (Unity's is not, but nothing makes a bare Texture): a blank Texture placeholder must be a Texture2D.
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        internal int w;
        internal int h;
        private Color32[] pixels;

        internal Texture(int width, int height)
        {
            w = width < 1 ? 1 : width;
            h = height < 1 ? 1 : height;
        }

        public virtual int width { get { return w; } }
        public virtual int height { get { return h; } }

        // The pixels, made on first use so large blank textures cost nothing until read or written.
        internal Color32[] Pixels
        {
            get
            {
                if (pixels == null)
                    pixels = new Color32[w * h];
                return pixels;
            }
            set { pixels = value; }
        }

        internal void Resize(int width, int height)
        {
            w = width < 1 ? 1 : width;
            h = height < 1 ? 1 : height;
            pixels = null;
        }

        internal void FreePixels()
        {
            pixels = null;
        }

        internal static Color ToColor(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        internal static Color32 ToColor32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        private static byte ToByte(float f)
        {
            if (f <= 0f) return 0;
            if (f >= 1f) return 255;
            return (byte)System.Math.Round(f * 255f);
        }
    }
}
