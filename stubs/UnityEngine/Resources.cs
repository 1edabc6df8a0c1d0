// Stands in for the Unity engine's Resources and assets (ScriptableObject, Sprite, Texture2D): assets the host registered
// (stub-only Register) and JSON files under Resources/ (fields as JsonUtility writes them, "$type" for a subclass, asset
// references as paths); a Sprite or Texture2D that nothing defines is a blank placeholder (missing art).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path. A path the host registered comes first; otherwise a JSON file under
    /// the Resources folder next to the program becomes a ScriptableObject whose fields JsonUtility
    /// fills, and it is registered so that later loads return the same object. A GameObject asked
    /// for as a component type gives that component. A Sprite or Texture2D that cannot be found
    /// gives a 100×100 placeholder, cached per path and type, where Unity gives null. LoadAll
    /// merges registered paths with the files under the folder in ordinal order and drops those not
    /// of the type.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        Sprite() { }

        // pivot is relative to the rectangle (0..1).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }

        // In world units, around the pivot.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0), size);
            }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        static readonly Dictionary<Object, string> paths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

        static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static string Normalise(string path) { return path.Replace('\\', '/').Trim('/'); }

        // Stub-only: an asset made by the host (a prefab, a sprite), loaded under that path.
        public static void Register(string path, Object asset)
        {
            path = Normalise(path);
            assets[path] = asset;
            paths[asset] = path;
        }

        // The path an asset was registered or loaded under, or null.
        internal static string PathOf(Object asset) { return paths.TryGetValue(asset, out var path) ? path : null; }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            path = Normalise(path);
            if (!assets.TryGetValue(path, out var asset))
            {
                var file = Path.Combine(Folder, path + ".json");
                if (File.Exists(file)) asset = LoadJson(path, file, type);
            }
            var found = As(asset, type);
            if (found != null || (type != typeof(Sprite) && type != typeof(Texture2D))) return found;

            var key = path + "|" + type.Name;
            if (!placeholders.TryGetValue(key, out var placeholder))
            {
                var name = path.Split('/').Last();
                var texture = new Texture2D(100, 100) { name = name };
                placeholders[key] = placeholder = type == typeof(Texture2D) ? texture : Sprite.Create(texture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            }
            return placeholder;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalise(path);
            var prefix = path.Length == 0 ? "" : path + "/";
            var found = assets.Keys.Where(p => p.StartsWith(prefix) || p == path).ToList();
            var folder = Path.Combine(Folder, path);
            if (Directory.Exists(folder))
                found.AddRange(Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
                    .Select(f => Path.GetRelativePath(Folder, f).Replace('\\', '/'))
                    .Select(f => f.Substring(0, f.Length - ".json".Length)));
            return found.Distinct().OrderBy(p => p, StringComparer.Ordinal).Select(p => Load(p, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        static Object As(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        // A JSON asset: the class named by "$type", else the type asked for; cached before its fields are read, so that assets
        // may refer to each other.
        static Object LoadJson(string path, string file, Type type)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var typeName = (string)json["$type"];
            json.Remove("$type");
            if (typeName != null) type = FindType(typeName);
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Resources: " + path + " is not a ScriptableObject of a known type (" + (typeName ?? type?.Name) + ")");
                return null;
            }
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = path.Split('/').Last();
            Register(path, asset);
            JsonUtility.Populate(json, asset);
            return asset;
        }

        static Type FindType(string name)
        {
            if (!typesByName.TryGetValue(name, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => t.FullName == name || t.Name == name);
                typesByName[name] = type;
            }
            return type;
        }
    }
}
