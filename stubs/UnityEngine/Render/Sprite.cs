// Stand-in for UnityEngine.Sprite: a texture, a rect in it, a pivot in pixels and pixels per unit.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D tex;
        private Rect spriteRect;
        private Vector2 pivotPixels;
        private float ppu;

        // A blank placeholder: a 100x100 blank texture, pivot at the centre, 100 pixels per unit (one world unit).
        private Sprite() : this(null, new Rect(0f, 0f, 100f, 100f), new Vector2(50f, 50f), 100f) { }

        // Not called by the scripts (they take sprites from data): lets a test or the host make one. The pivot is in
        // pixels from the rect's corner, as Sprite.pivot reads; a null texture gets a blank one the size of the rect.
        internal Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
                texture = new Texture2D((int)rect.xMax, (int)rect.yMax, TextureFormat.RGBA32, false);
            tex = texture;
            spriteRect = rect;
            pivotPixels = pivot;
            ppu = pixelsPerUnit;
        }

        public Texture2D texture { get { return tex; } }
        public Rect rect { get { return spriteRect; } }
        public Rect textureRect { get { return spriteRect; } }
        public Vector2 pivot { get { return pivotPixels; } }
        public float pixelsPerUnit { get { return ppu; } }
    }
}
