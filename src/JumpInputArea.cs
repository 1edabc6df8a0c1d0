/*
 * Records pointer press and release as one-frame flags. LateUpdate clears both after Update calls,
 * so readers must check them within the same frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JumpInputArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool attackDown;
    public bool attackUp;

	
    public void OnPointerDown(PointerEventData eventData)
    {
        attackDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        attackUp = true;
    }

    public void LateUpdate()
    {
        attackDown = false;
        attackUp = false;
    }
}
