/*
 * The shield drawn over a hero: its sprite pulses between startColor and endColor, one way in
 * pulseTime seconds.
 */
using UnityEngine;

public class ShieldEffect : MonoBehaviour
{
    public Color startColor;
    public Color endColor;
    public float pulseTime = 1f;

    SpriteRenderer sprite;
    float elapsed;

    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        sprite.color = Color.Lerp(startColor, endColor, Mathf.PingPong(elapsed / pulseTime, 1f));
    }
}
