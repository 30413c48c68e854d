// Stand-in for UnityEngine.UI.Graphic: colour, its canvas and RectTransform, and the mesh hook; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color graphicColor = Color.white;

        public virtual Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetNativeSize() { }

        // Called by nothing here (no canvas rebuild); a quad over the rect in the graphic's colour, as in Unity.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            RectTransform rt = rectTransform;
            if (rt == null) return;
            Rect r = rt.rect;
            UIVertex v = UIVertex.simpleVert;
            v.color = color;
            v.position = new Vector3(r.xMin, r.yMin, 0f); vh.AddVert(v);
            v.position = new Vector3(r.xMin, r.yMax, 0f); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMax, 0f); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMin, 0f); vh.AddVert(v);
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }
}
