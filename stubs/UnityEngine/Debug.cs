// Stands in for the Unity engine's Debug (messages go to standard output) and UnityEngine.Assertions.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }

        // Lines are drawn in the editor's scene view only: there is nothing to draw them on here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}

namespace UnityEngine.Assertions
{
    // The namespace is imported by game code; no assertion is called.
    public static class Assert { }
}
