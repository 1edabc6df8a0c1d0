/*
 * Drag handler for the hero strip: starting a drag turns the hero selection's centre tracking back
 * on, so the hero under the screen midpoint gets selected again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class IdleHeroSelectScroller : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	public IdleHeroSelection IdleHeroSelection;

	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		UIManager.instance.heroSelection.ToggleDragUpdateEnabled(true);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
	}
}
