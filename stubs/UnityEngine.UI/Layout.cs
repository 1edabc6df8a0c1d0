// Stands in for the Unity engine's UI layout and effect components (UnityEngine.UI ScrollRect, LayoutElement,
// HorizontalLayoutGroup, Outline): their settings as values; nothing is laid out or drawn.
namespace UnityEngine.UI
{
    public class ScrollRect : Behaviour
    {
        float horizontal, vertical = 1;

        // 0 is the left or bottom end, 1 the right or top; the content stays within its ends.
        public float horizontalNormalizedPosition
        {
            get { return horizontal; }
            set { horizontal = Mathf.Clamp01(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return vertical; }
            set { vertical = Mathf.Clamp01(value); }
        }
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth = -1;
        public float preferredHeight = -1;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;
    }

    public class Outline : Behaviour { }
}
