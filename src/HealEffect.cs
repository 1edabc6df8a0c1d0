/*
 * Init schedules the effect's destruction after displayDuration seconds.
 */
using UnityEngine;

public class HealEffect : MonoBehaviour
{
    public float displayDuration;

    public void Init(int healAmount)
    {
        Destroy(gameObject, displayDuration);
    }
}
