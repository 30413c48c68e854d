// Stand-in for UnityEngine.UI.ScrollRect: keeps its settings and normalized position, and tells onValueChanged when the
// position moves; no dragging or inertia runs.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2,
        }

        private RectTransform contentRect;

        // Scenes set the content; with none set, a child "Content" is made on first use.
        public RectTransform content
        {
            get
            {
                if (contentRect == null)
                {
                    GameObject go = new GameObject("Content", typeof(RectTransform));
                    go.transform.SetParent(transform, false);
                    contentRect = (RectTransform)go.transform;
                }
                return contentRect;
            }
            set { contentRect = value; }
        }
        public bool horizontal { get; set; } = true;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 velocity { get; set; }
        private float position;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        // A position that moves raises onValueChanged; NaN (no room to scroll) moves nothing, as in Unity.
        public float horizontalNormalizedPosition
        {
            get { return position; }
            set
            {
                if (float.IsNaN(value) || value == position) return;
                position = value;
                onValueChanged.Invoke(new Vector2(value, 0f));
            }
        }

        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }
    }
}
