/*
 * Turns presses on this UI element into OnInputDown and OnInputUp events and tracks whether a
 * press is held.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TouchInputArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public event InputHandler OnInputDown;
    public event InputHandler OnInputUp;

    /// <summary>
    /// Changes only after the handlers have run, so they still see the old value.
    /// </summary>
    public bool inputHeld = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnInputDown != null)
        {
            OnInputDown();
        }
        inputHeld = true;
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnInputUp != null)
        {
            OnInputUp();
        }
        inputHeld = false;
    }
}
