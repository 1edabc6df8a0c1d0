/*
 * Passes a pointer click on this object to the town manager's castle handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CastleButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        TownManager.instance.CastleClicked();
    }
}
