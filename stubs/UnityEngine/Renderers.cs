// Stands in for the Unity engine's rendering and animation components (Renderer, SpriteRenderer, MeshRenderer, Animator,
// ParticleSystem, CanvasGroup): they keep their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;

        // The sprite's bounds placed at the object and scaled with it.
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position + new Vector3(local.center.x * scale.x, local.center.y * scale.y, 0),
                    new Vector3(local.size.x * Mathf.Abs(scale.x), local.size.y * Mathf.Abs(scale.y), 0));
            }
        }
    }

    public class RuntimeAnimatorController : Object { }

    // Parameters as values; a trigger stays set, as it does when no transition uses it.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }

        public void SetTrigger(string name) { bools[name] = true; }

        // Back to the controller's defaults.
        public void Rebind() { bools.Clear(); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        Color startColor = Color.white;

        public MainModule main { get { return new MainModule(this); } }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public Color startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
