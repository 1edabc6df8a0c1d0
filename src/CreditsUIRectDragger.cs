/*
 * Stops the credits auto-scroll as soon as the user starts dragging the view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CreditsUIRectDragger : MonoBehaviour, IBeginDragHandler
{
	public CreditsUI creditsUI;

	public void OnBeginDrag(PointerEventData data)
	{
		creditsUI.DraggingView();
	}
}
