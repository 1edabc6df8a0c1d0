/*
 * Receives pointer-down events on a UI area; its handler takes no action.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterInputArea : MonoBehaviour, IPointerDownHandler
{
    public LayerMask characterLayer;
    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
