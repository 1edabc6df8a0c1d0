// Stands in for the Unity engine's sorting layers (the project's list) and UnityEngine.Rendering.SortingGroup: drawing order kept
// as values.
using System.Linq;

namespace UnityEngine
{
    public struct SortingLayer
    {
        static readonly string[] names = { "Default", "Background", "Character", "Foreground" };

        public string name { get; private set; }
        public int id { get; private set; }

        public static SortingLayer[] layers { get { return names.Select((n, i) => new SortingLayer { name = n, id = i }).ToArray(); } }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingLayerID;
        public int sortingOrder;
    }
}
