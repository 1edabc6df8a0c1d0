// Stands in for the TrashMan pooling library: Spawn copies the prefab that the scene registered under that name (no pooling:
// a despawned object is destroyed).
using System.Collections.Generic;
using UnityEngine;

public static class TrashMan
{
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    // Stub-only: what the scene's recycle bins hold, by name.
    public static void Register(string name, GameObject prefab)
    {
        prefabs[name] = prefab;
    }

    public static GameObject Spawn(string gameObjectName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab;
        if (!prefabs.TryGetValue(gameObjectName, out prefab))
        {
            Debug.LogError("attempted to spawn go (" + gameObjectName + ") but there is no recycle bin setup for it");
            return null;
        }
        return Object.Instantiate(prefab, position, rotation);
    }

    public static void DespawnAfterDelay(GameObject go, float delayInSeconds)
    {
        Object.Destroy(go, delayInSeconds);
    }
}
