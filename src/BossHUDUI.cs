/*
 * Shows boss health on a slider. The maximum is set first so that the new value is clamped against
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHUDUI : MonoBehaviour
{
    public Slider healthBar;

    public void UpdateHealthBar(int current, int max)
    {
        healthBar.maxValue = max;
        healthBar.value = current;
    }
}
