// Stands in for the Unity engine's base Object: identity, destroyed-equals-null, Instantiate (a deep copy of a hierarchy), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's HideFlags are declared here, with Unity's values; the engine's enum also
    /// has HideInHierarchy, HideInInspector, DontSave and others.
    /// </summary>
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string objectName = "";
        internal bool destroyed;

        public HideFlags hideFlags;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }

        public override int GetHashCode() { return id; }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        // At the end of the frame, or after t seconds of game time.
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj)) PlayerLoop.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.After(t)));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else go.keepOnLoad = true;
        }

        // Stub-only: takes a hierarchy out of the scene; it gets no messages and is only a template for Instantiate.
        public static void MakePrefab(GameObject prefab)
        {
            foreach (var go in prefab.Hierarchy())
            {
                go.inScene = false;
                PlayerLoop.objects.Remove(go);
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in PlayerLoop.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.components.Where(c => type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, false, Vector3.zero, Quaternion.identity); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, null, true, position, rotation); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Clone(original, parent, true, position, rotation); }

        static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An asset such as a ScriptableObject: a new instance with its fields copied.
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = asset;
                CopyFields(original, asset, original.GetType(), map);
                asset.name = original.name + "(Clone)";
                return (T)asset;
            }

            var copy = CloneStructure(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyComponent(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            var t = copy.transform;
            if (parent != null) t.SetParent(parent, false);
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            // As in Unity, the copy is awake (and enabled) when Instantiate returns; Start comes before its first Update.
            if (copy.activeInHierarchy) GameObject.Propagate(copy, true);
            return (T)map[original];
        }

        static GameObject CloneStructure(GameObject source, Dictionary<object, object> map)
        {
            var st = source.transform;
            var go = new GameObject(source.name, st is RectTransform);
            go.activeSelfField = source.activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[st] = go.transform;
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            foreach (var c in source.components)
                if (!(c is Transform))
                    map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true), false);
            foreach (var child in st.children)
            {
                var childCopy = CloneStructure(child.gameObject, map);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyComponent(Component source, Component copy, Dictionary<object, object> map)
        {
            CopyFields(source, copy, source.GetType(), map);
            if (source is Behaviour b) ((Behaviour)copy).enabledField = b.enabled;
        }

        // Copies the instance fields declared below the engine's own base classes (their bookkeeping is not copied).
        static void CopyFields(object source, object copy, Type type, Dictionary<object, object> map)
        {
            // Unlike Unity, whose Instantiate copies only serialised fields (public or marked
            // SerializeField, of serialisable types) and leaves the rest at the new instance's own
            // values, this copies every instance field, including private, readonly and
            // non-serialised ones.
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = CopyValue(f.GetValue(source), map, out bool keep);
                    if (!keep) f.SetValue(copy, value);
                }
            }
        }

        // References into the copied hierarchy point into the copy; arrays, lists, delegates and plain serialisable classes are
        // copied; other .NET collections keep the new instance's own value; everything else (assets, outside objects) is shared.
        static object CopyValue(object value, Dictionary<object, object> map, out bool keep)
        {
            keep = false;
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            // Every value type is copied as it is here, while Unity copies only its built-in
            // structs and structs marked Serializable.
            if (type.IsValueType || value is string || value is Type) return value;
            if (map.TryGetValue(value, out var done)) return done;
            // Unity does not serialise plain C# delegates, so its copy keeps the new instance's
            // own value; here each handler whose target lies in the copied hierarchy is rebound to
            // that target's copy.
            if (value is Delegate d) return Rebind(d, map);
            if (value is Array array && array.Rank == 1)
            {
                var arrayCopy = (Array)array.Clone();
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyItem(array.GetValue(i), map), i);
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (var item in (IList)value) list.Add(CopyItem(item, map));
                return list;
            }
            if (type.Assembly == typeof(object).Assembly)
            {
                keep = true;
                return null;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly)
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, type, map);
                return copy;
            }
            return value;
        }

        static object CopyItem(object item, Dictionary<object, object> map)
        {
            var copy = CopyValue(item, map, out bool keep);
            return keep ? item : copy;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var bound = part;
                if (part.Target != null && map.TryGetValue(part.Target, out var target))
                    bound = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, bound);
            }
            return result;
        }
    }
}
