// Stand-in for UnityEngine.RenderTexture: a pixel array that cameras never draw into; Graphics.Blit copies into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static RenderTexture activeTexture;

        static RenderTexture()
        {
            StandIn.Engine.Resetting += () => activeTexture = null;
        }

        internal RenderTextureFormat format;
        internal int depth;

        // A blank placeholder: 256x256 ARGB32, as a new render texture asset is in Unity.
        protected RenderTexture() : this(256, 256, 0, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height)
        {
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active
        {
            get { return activeTexture; }
            set { activeTexture = value; }
        }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
            FreePixels();
        }
    }
}
