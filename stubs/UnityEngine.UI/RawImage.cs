// Stand-in for UnityEngine.UI.RawImage: shows a texture (kept, not drawn).
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
