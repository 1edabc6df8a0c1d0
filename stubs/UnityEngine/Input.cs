// Stands in for the Unity engine's Input and Screen: the touches that the host feeds (stub-only QueueTouch) on a 1920x1080
// touch screen, with no keyboard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Screen
    {
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }

    public static class Input
    {
        static readonly List<Vector2> queuedTouches = new List<Vector2>();
        static Touch[] current = new Touch[0];

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        public static int touchCount { get { return current.Length; } }

        // No keyboard or controller: no button is ever pressed (the game reads them only in its keyboard debug check).
        public static bool GetButtonDown(string buttonName) { return false; }

        public static bool GetButtonUp(string buttonName) { return false; }

        // Stub-only: a tap at that screen position: Began on the next frame, Ended on the frame after.
        public static void QueueTouch(Vector2 screenPosition) { queuedTouches.Add(screenPosition); }

        internal static void NextFrame()
        {
            var ended = current.Where(t => t.phase == TouchPhase.Began).Select(t => new Touch { position = t.position, phase = TouchPhase.Ended });
            var began = queuedTouches.Select(p => new Touch { position = p, phase = TouchPhase.Began });
            current = ended.Concat(began).ToArray();
            queuedTouches.Clear();
        }
    }
}
