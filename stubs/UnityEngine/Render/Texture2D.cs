// Stand-in for UnityEngine.Texture2D: pixels in memory; ReadPixels copies from the active RenderTexture (or a black
// screen); EncodeToPNG/LoadImage go through StbImageWriteSharp/StbImageSharp.
using System.IO;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        internal TextureFormat format;

        // A blank placeholder: 4x4 RGBA32.
        private Texture2D() : this(4, 4, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            format = textureFormat;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, w - 1);
            y = Mathf.Clamp(y, 0, h - 1);
            return ToColor(Pixels[y * w + x]);
        }

        // Not called by the scripts: lets a test or the host paint a texture (e.g. a hit mask).
        internal void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            Pixels[y * w + x] = ToColor32(color);
        }

        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        // Reads from RenderTexture.active, or from the screen (which shows black) when none is active.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active;
            int sx0 = (int)source.x;
            int sy0 = (int)source.y;
            int sw = (int)source.width;
            int sh = (int)source.height;
            Color32[] dst = Pixels;
            Color32[] src = from != null ? from.Pixels : null;
            Color32 black = new Color32(0, 0, 0, 255);
            for (int y = 0; y < sh; y++)
            {
                int dy = destY + y;
                if (dy < 0 || dy >= h) continue;
                for (int x = 0; x < sw; x++)
                {
                    int dx = destX + x;
                    if (dx < 0 || dx >= w) continue;
                    if (src == null)
                    {
                        dst[dy * w + dx] = black;
                        continue;
                    }
                    int sx = sx0 + x;
                    int sy = sy0 + y;
                    if (sx < 0 || sy < 0 || sx >= from.w || sy >= from.h) continue;
                    dst[dy * w + dx] = src[sy * from.w + sx];
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            bool rgb = format == TextureFormat.RGB24;
            int n = rgb ? 3 : 4;
            Color32[] p = Pixels;
            byte[] data = new byte[w * h * n];
            int i = 0;
            // PNG rows run top to bottom; Unity's run bottom to top.
            for (int y = h - 1; y >= 0; y--)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = p[y * w + x];
                    data[i++] = c.r;
                    data[i++] = c.g;
                    data[i++] = c.b;
                    if (!rgb) data[i++] = c.a;
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, w, h,
                    rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        // Replaces size and pixels with the image's (PNG, JPG, ...); false when the data is no image.
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (System.Exception)
            {
                return false;
            }
            if (image == null) return false;
            Resize(image.Width, image.Height);
            format = TextureFormat.RGBA32;
            Color32[] p = Pixels;
            int i = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                for (int x = 0; x < w; x++)
                {
                    p[y * w + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                    i += 4;
                }
            }
            return true;
        }
    }
}
