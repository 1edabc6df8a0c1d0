// Stands in for the Unity engine's MonoBehaviour: messages found by reflection, coroutines, Invoke and CancelInvoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool pending, awoken, started;

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // The script's own method of that name (private ones and those of its base classes too), with no or one parameter.
        static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                methods[key] = method;
            }
            return method;
        }

        // Calls the message if the script has it (a message written as a coroutine is started); an exception is logged, as the
        // engine does, and the frame goes on. Returns whether the script has the method.
        internal bool CallMessage(string name, object arg)
        {
            var method = FindMethod(GetType(), name);
            if (method == null) return false;
            try
            {
                var result = method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal void Call(string name) { CallMessage(name, null); }

        internal void Activate()
        {
            if (pending || destroyed || !gameObject.inScene) return;
            if (!awoken)
            {
                awoken = true;
                PlayerLoop.behaviours.Add(this);
                Call("Awake");
            }
            if (enabledField && !destroyed && gameObject.activeInHierarchy) Call("OnEnable");
        }

        // Deactivating the object stops its coroutines.
        internal void Deactivate()
        {
            if (!awoken) return;
            if (enabledField) Call("OnDisable");
            StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

        /// <summary>
        /// Only a method with no parameters is accepted here; Unity also offers
        /// StartCoroutine(string, object), which passes one argument, and this stub has no such
        /// overload.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var method = FindMethod(GetType(), methodName);
            if (method == null || method.GetParameters().Length != 0 || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin((IEnumerator)method.Invoke(this, null), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine, methodName);
            PlayerLoop.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in PlayerLoop.coroutines) if (ReferenceEquals(c.owner, this) && c.methodName == methodName) c.done = true;
        }

        /// <summary>
        /// Unlike Unity, this stub has no StopCoroutine overload that takes the Coroutine returned
        /// by StartCoroutine; only the string and IEnumerator forms exist.
        /// </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in PlayerLoop.coroutines) if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true;
        }

        /// <summary>
        /// StopAllCoroutines is internal in this stub, so scripts cannot call it here; Unity's
        /// MonoBehaviour makes it public.
        /// </summary>
        internal void StopAllCoroutines()
        {
            foreach (var c in PlayerLoop.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        // Calls the method after that much game time.
        public void Invoke(string methodName, float time)
        {
            PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, methodName = methodName, due = Time.After(time) });
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.methodName == methodName);
        }
    }

    public class YieldInstruction { }

    /// <summary>
    /// AsyncOperation has no members here, while Unity's exposes isDone, progress, priority,
    /// allowSceneActivation and the completed event; Coroutine.Advance treats a yielded one like
    /// any other object and resumes a frame later, not when an operation finishes.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly IEnumerator routine;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        bool waiting;
        int yieldFrame;
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            this.routine = routine;
            stack.Push(routine);
        }

        // Runs the coroutine up to its next yield if what it waits for is over (never twice in one frame).
        internal void Advance()
        {
            while (!done)
            {
                if (waiting)
                {
                    if (Time.frameCount <= yieldFrame) return;
                    if (waitFor is WaitForSeconds && Time.frameTime < resumeAt) return;
                    if (waitFor is Coroutine other && !other.done) return;
                    waiting = false;
                }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = top.Current;
                waiting = true;
                yieldFrame = Time.frameCount;
                if (waitFor is WaitForSeconds wait) resumeAt = Time.After(wait.seconds);
            }
        }
    }
}
