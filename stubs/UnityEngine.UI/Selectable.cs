// Stand-in for UnityEngine.UI.Selectable, Button and Slider: interactable and the slider's value. The host presses
// buttons by calling their handlers, so Button has no onClick here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        private float sliderValue;

        // Not clamped: the range (minValue/maxValue) is set in scenes that are not written.
        public virtual float value
        {
            get { return sliderValue; }
            set { sliderValue = value; }
        }
    }
}
