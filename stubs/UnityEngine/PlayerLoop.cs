// Stands in for the Unity engine's player loop and Time: the host steps frames of a fixed length and each frame runs the
// engine's phases in order. PlayerLoop is stub-only.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // The unscaled length of a frame: one Update per FixedUpdate at a time scale of 1.
        public const float FrameLength = 0.02f;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();

        // True while scenes are built (outside a frame, and while a scene loads): new scripts wait for the frame's Awake phase.
        internal static bool building = true;

        // Steps frames for that much unscaled time.
        public static void Run(float seconds)
        {
            int frames = (int)System.Math.Round(seconds / FrameLength);
            for (int i = 0; i < frames; i++) Step();
        }

        // One frame: scene loads, Awake/OnEnable of new objects, Start, FixedUpdate and the physics step (as often as game time
        // asks), Update, coroutines and Invokes, LateUpdate, then the objects destroyed this frame or due now.
        public static void Step()
        {
            Time.BeginFrame(FrameLength);
            Input.NextFrame();
            building = true;
            SceneManager.LoadPending();
            while (pendingAwake.Count > 0)
            {
                var mb = pendingAwake[0];
                pendingAwake.RemoveAt(0);
                mb.pending = false;
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) mb.Activate();
            }
            building = false;

            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                mb.Call("Start");
            }

            while (Time.NextFixedStep())
            {
                Send("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Time.EndFixedSteps();

            Send("Update");

            foreach (var c in coroutines.ToArray()) if (!c.done) c.Advance();
            coroutines.RemoveAll(c => c.done);
            foreach (var invocation in invokes.Where(i => i.due <= Time.frameTime).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Remove(invocation)) continue;
                var owner = invocation.owner;
                if (owner.destroyed) continue;
                if (!owner.CallMessage(invocation.methodName, null))
                    Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + invocation.methodName + " couldn't be called.");
            }

            Send("LateUpdate");

            foreach (var entry in destroyQueue.Where(e => e.Value <= Time.frameTime).ToArray())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
            building = true;
        }

        // Stub-only, for tests: every object goes, kept ones too, with what was queued, so that a scene starts afresh.
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(go);
            pendingAwake.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Time.timeScale = 1f;
        }

        static void Send(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) mb.Call(message);
        }

        // OnDisable and OnDestroy for the scripts that were awake, then the object (with its children) is gone and equals null.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.inScene)
                    foreach (var g in go.Hierarchy(false).ToList())
                        foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) mb.Deactivate();
                var all = go.Hierarchy().ToList();
                foreach (var g in all)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.awoken && !mb.destroyed) mb.Call("OnDestroy");
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                foreach (var g in all)
                {
                    objects.Remove(g);
                    foreach (var c in g.components) Forget(c);
                    g.destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) mb.Call("OnDisable");
                    mb.Call("OnDestroy");
                }
                component.gameObject.components.Remove(component);
                Forget(component);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                behaviours.Remove(mb);
                pendingAwake.Remove(mb);
            }
            c.destroyed = true;
        }
    }

    public static class Time
    {
        internal static double frameTime;
        static double fixedTimeValue;
        static float frameDelta;
        static bool inFixedStep;
        static float scale = 1f;

        // In FixedUpdate, time and deltaTime are those of the fixed step, as in the engine.
        public static float time { get { return (float)(inFixedStep ? fixedTimeValue : frameTime); } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = System.Math.Max(0f, value); }
        }

        // The game time that far ahead, less a little float rounding (a wait of 0.1 s ends on the fifth frame).
        internal static double After(float seconds) { return frameTime + seconds - 1e-5; }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            frameDelta = unscaled * scale;
            frameTime += frameDelta;
        }

        static int fixedSteps;

        // Whether game time has reached the next fixed step (at most five a frame); then time is that step's.
        internal static bool NextFixedStep()
        {
            if (!inFixedStep) fixedSteps = 0;
            if (fixedDeltaTime <= 0 || fixedSteps >= 5 || fixedTimeValue + fixedDeltaTime > frameTime + 1e-9) return false;
            fixedSteps++;
            fixedTimeValue += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }

        internal static void EndFixedSteps()
        {
            inFixedStep = false;
            // Game time that fell behind by more than the steps allowed is dropped.
            if (fixedTimeValue + fixedDeltaTime <= frameTime) fixedTimeValue = frameTime;
        }
    }
}
