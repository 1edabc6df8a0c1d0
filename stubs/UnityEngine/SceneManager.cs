// Stands in for the Unity engine's scene management: the host registers a builder per scene name (stub-only RegisterScene);
// loading a scene destroys the loaded scene's objects, except those kept by DontDestroyOnLoad, and runs the builder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string activeScene = "";
        static string pendingScene;

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        // The scene is loaded at the start of the next frame.
        public static void LoadScene(string sceneName) { pendingScene = sceneName; }

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }

        internal static void LoadPending()
        {
            if (pendingScene == null) return;
            var name = pendingScene;
            pendingScene = null;
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in PlayerLoop.objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToArray())
                PlayerLoop.DestroyNow(go);
            activeScene = name;
            build();
        }
    }
}
