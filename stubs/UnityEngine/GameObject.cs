// Stands in for the Unity engine's GameObject: its components, active state, tag, layer and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool inScene = true;
        internal bool keepOnLoad;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        // A new object lives in the active scene; its scripts get Awake/OnEnable at the start of the next frame
        // (at once when made by a running script).
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            transform = (Transform)Attach(rectTransform ? new RectTransform() : new Transform(), false);
            PlayerLoop.objects.Add(this);
        }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy { get { return inScene && ActiveChain(); } }

        internal bool ActiveChain()
        {
            return activeSelfField && (transform.parentTransform == null || transform.parentTransform.gameObject.ActiveChain());
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) Propagate(this, !was);
        }

        // OnEnable (with Awake the first time) or OnDisable for the scripts of a subtree whose activity changed.
        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.activeInHierarchy != active) return;
                if (c is MonoBehaviour mb)
                {
                    if (active) mb.Activate();
                    else mb.Deactivate();
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfField) Propagate(child.gameObject, active);
        }

        internal Component Attach(Component c, bool pending)
        {
            c.gameObject = this;
            components.Add(c);
            if (pending && inScene && c is MonoBehaviour mb)
            {
                if (PlayerLoop.building)
                {
                    mb.pending = true;
                    PlayerLoop.pendingAwake.Add(mb);
                }
                else if (activeInHierarchy) mb.Activate();
            }
            return c;
        }

        // Every object of the subtree, depth first, this one first; inactive subtrees are left out unless includeInactive.
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive = true)
        {
            if (!includeInactive && !ActiveChain()) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var go in child.gameObject.Hierarchy(includeInactive)) yield return go;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return MakeRectTransform();
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.m_Type0) == null) AddComponent(require.m_Type0);
            return Attach((Component)Activator.CreateInstance(type, true), true);
        }

        // A UI object's Transform is a RectTransform: adding one replaces the plain Transform, keeping its place.
        RectTransform MakeRectTransform()
        {
            if (transform is RectTransform existing) return existing;
            var old = transform;
            var rect = new RectTransform { gameObject = this, parentTransform = old.parentTransform };
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect.children.AddRange(old.children);
            foreach (var child in rect.children) child.parentTransform = rect;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
            components[components.IndexOf(old)] = rect;
            old.destroyed = true;
            transform = rect;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Hierarchy(includeInactive).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        // This object's component, else the nearest parent's (active objects only).
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentTransform)
            {
                var c = t.gameObject.ActiveChain() ? t.gameObject.GetComponent<T>() : default(T);
                if (c != null) return c;
            }
            return default(T);
        }

        // Calls the method on every script of this object that has it (disabled ones too, as the engine does).
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) mb.CallMessage(methodName, value);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return PlayerLoop.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }
    }
}
