/*
 * Forwards a pointer click on this object to the town manager, tagged with the building type set
 * in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BuildingHotspot : MonoBehaviour, IPointerClickHandler
{
    public UnlockableBuildingType buildingType;

    public void OnPointerClick(PointerEventData eventData)
    {
        TownManager.instance.BuildingClicked(buildingType);
    }
}
