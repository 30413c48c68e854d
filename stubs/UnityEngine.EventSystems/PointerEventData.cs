// Stand-in for UnityEngine.EventSystems.PointerEventData: what the host fills in for a pointer event (screen pixels).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        // Unity's constructor takes the EventSystem; there is none here.
        public PointerEventData() { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }
}
