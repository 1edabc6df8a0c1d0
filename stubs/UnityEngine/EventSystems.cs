// Stands in for the Unity engine's UnityEngine.EventSystems: the pointer handler interfaces, the event data the host hands them,
// and the EventSystem's raycast over the UI (screen-space graphics under a point, topmost first).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public EventSystem eventSystem { get; private set; }
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            if (current == null) current = this;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }

        // UI positions are screen pixels: a graphic is hit when its rectangle holds the point. Later in the hierarchy draws on top.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Any enabled raycast-target Graphic under the point is hit here, even with no Canvas
            // or GraphicRaycaster above it, in hierarchy order only; Unity asks each active
            // raycaster and sorts the hits by canvas and depth.
            var drawn = PlayerLoop.objects.Where(go => go.transform.parent == null).SelectMany(go => go.Hierarchy(false));
            foreach (var go in drawn.Reverse())
            {
                var graphic = go.GetComponent<Graphic>();
                if (graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget && Contains(graphic.rectTransform, eventData.position))
                    raycastResults.Add(new RaycastResult { gameObject = go });
            }
        }

        static bool Contains(RectTransform rectTransform, Vector2 point)
        {
            if (rectTransform == null) return false;
            Rect rect = rectTransform.rect;
            Vector3 position = rectTransform.position, scale = rectTransform.lossyScale;
            // Rotation is ignored here, while Unity's graphic raycast tests the rotated rectangle.
            float x0 = position.x + rect.x * scale.x, x1 = position.x + (rect.x + rect.width) * scale.x;
            float y0 = position.y + rect.y * scale.y, y1 = position.y + (rect.y + rect.height) * scale.y;
            return point.x >= Mathf.Min(x0, x1) && point.x <= Mathf.Max(x0, x1) && point.y >= Mathf.Min(y0, y1) && point.y <= Mathf.Max(y0, y1);
        }
    }
}
