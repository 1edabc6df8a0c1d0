/*
 * A serialisable min/max pair that the data uses for quantities and timings, and a random pick
 * within it. In the global namespace like the data classes that hold them.
 */
using System;
using UnityEngine;

[Serializable]
public struct RangedInt
{
    public int min;
    public int max;

    /// <summary>
    /// A whole number from min to max, both included.
    /// </summary>
    public int RandomValue()
    {
        return UnityEngine.Random.Range(min, max + 1);
    }
}

[Serializable]
public struct RangedFloat
{
    public float min;
    public float max;

    public float RandomValue()
    {
        return UnityEngine.Random.Range(min, max);
    }
}
