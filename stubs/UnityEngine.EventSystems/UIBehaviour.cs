// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the uGUI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        // uGUI components live on a RectTransform; adding one to an object makes its Transform one, as in Unity.
        internal override void Attached()
        {
            if (!(transform is RectTransform))
                gameObject.AddComponent<RectTransform>();
        }
    }
}
