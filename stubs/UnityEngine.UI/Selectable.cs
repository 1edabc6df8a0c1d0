// Stands in for the Unity engine's UI controls (UnityEngine.UI Selectable, Button, Slider): values and click listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A click on a button that is shown and interactable calls its listeners.
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        float max = 1, current;

        public float maxValue
        {
            get { return max; }
            set { max = value; this.value = current; }
        }

        // Kept between 0 and maxValue.
        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, 0, max); }
        }
    }
}
