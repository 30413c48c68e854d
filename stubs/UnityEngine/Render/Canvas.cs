// Stand-in for UnityEngine.Canvas, CanvasGroup and RectTransformUtility (an overlay canvas: world units are screen pixels).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100f;

        // A canvas lives on a RectTransform, as in Unity.
        internal override void Attached()
        {
            if (!(transform is RectTransform))
                gameObject.AddComponent<RectTransform>();
        }

        // The outermost canvas among this one and its parents.
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                        root = c;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class RectTransformUtility
    {
        private RectTransformUtility() { }

        // The camera is ignored: the point is taken in world (= screen) space.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
