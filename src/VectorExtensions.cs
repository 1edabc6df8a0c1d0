/*
 * Copies of vectors with one component replaced, and small helpers on transforms, game objects and
 * lists. In the global namespace so that every script reaches them without a using.
 */
using System.Collections.Generic;
using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 CopyWithX(this Vector2 v, float x)
    {
        return new Vector2(x, v.y);
    }

    public static Vector2 CopyWithY(this Vector2 v, float y)
    {
        return new Vector2(v.x, y);
    }

    public static Vector3 CopyWithX(this Vector3 v, float x)
    {
        return new Vector3(x, v.y, v.z);
    }

    public static Vector3 CopyWithY(this Vector3 v, float y)
    {
        return new Vector3(v.x, y, v.z);
    }

    public static Vector3 CopyWithZ(this Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        transform.localPosition = transform.localPosition.CopyWithY(y);
    }

    /// <summary>
    /// Puts the object and all of its children on the named layer.
    /// </summary>
    public static void SetLayerRecursively(this GameObject gameObject, string layerName)
    {
        gameObject.layer = LayerMask.NameToLayer(layerName);
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayerRecursively(layerName);
        }
    }

    /// <summary>
    /// A random element of the list; the list must not be empty.
    /// </summary>
    public static T RandomItem<T>(this IList<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }
}
