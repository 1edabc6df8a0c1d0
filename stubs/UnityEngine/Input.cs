// Stands in for the Unity engine's Input and Screen: the touches and buttons that the host feeds (stub-only QueueTouch and
// QueueButton) on a 1920x1080 screen.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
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
        static readonly List<string> queuedButtons = new List<string>();
        static Touch[] current = new Touch[0];
        static HashSet<string> buttonsDown = new HashSet<string>();
        static HashSet<string> buttonsUp = new HashSet<string>();
        static int nextFingerId;

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        public static int touchCount { get { return current.Length; } }

        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }

        public static bool GetButtonUp(string buttonName) { return buttonsUp.Contains(buttonName); }

        // Stub-only: a tap at that screen position: Began on the next frame, Ended on the frame after.
        public static void QueueTouch(Vector2 screenPosition) { queuedTouches.Add(screenPosition); }

        // Stub-only: a press of a virtual button: down on the next frame, up on the frame after.
        public static void QueueButton(string buttonName) { queuedButtons.Add(buttonName); }

        internal static void NextFrame()
        {
            var ended = current.Where(t => t.phase == TouchPhase.Began).Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended });
            var began = queuedTouches.Select(p => new Touch { fingerId = nextFingerId++, position = p, phase = TouchPhase.Began });
            current = ended.Concat(began).ToArray();
            queuedTouches.Clear();
            buttonsUp = buttonsDown;
            buttonsDown = new HashSet<string>(queuedButtons);
            queuedButtons.Clear();
        }
    }
}
