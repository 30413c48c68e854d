// Stand-in for UnityEngine.UI.LayoutElement, RectMask2D and CanvasScaler: they keep their values; no layout runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public virtual float minHeight { get; set; } = -1f;
    }

    public class RectMask2D : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
        // Unity's default is 800x600; the scenes that set it are not written, so here it is the stand-in screen's size.
        public Vector2 referenceResolution { get; set; } = new Vector2(1920f, 1080f);
    }
}
