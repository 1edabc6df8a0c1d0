/*
 * Floating feedback text ("+ 10 points", "+ 1 Herb"). SpawnText takes a riser from the pool, writes
 * the text in the given colour above the target, and the riser then climbs, fades out at the end and
 * is despawned.
 */
using TMPro;
using UnityEngine;

public class TextRiser : MonoBehaviour
{
    /// <summary>
    /// The pooled prefab: a TextMeshPro with this component.
    /// </summary>
    public static readonly string PREFAB_NAME = "TextRiser";

    TextMeshPro label;
    Color colour;
    Transform anchor;
    Vector3 offset;
    float duration, riseDistance, fadeTime, elapsed;

    /// <summary>
    /// Shows text heightOffset above the target; over duration seconds it rises riseDistance and
    /// fades out during the last fadeTime seconds. With followTarget it moves with the target,
    /// otherwise it keeps its place in the camera's view (or in the world when camera is null).
    /// </summary>
    public static void SpawnText(GameObject target, string text, float duration, float riseDistance, Color colour, float fadeTime, bool followTarget, float heightOffset, Camera camera)
    {
        Vector3 start = target.transform.position + Vector3.up * heightOffset;
        TextRiser riser = TrashMan.Spawn(PREFAB_NAME, start, Quaternion.identity).GetComponent<TextRiser>();

        riser.label = riser.GetComponent<TextMeshPro>();
        riser.label.text = text;
        riser.label.color = colour;
        riser.colour = colour;
        riser.duration = duration;
        riser.riseDistance = riseDistance;
        riser.fadeTime = fadeTime;
        riser.elapsed = 0;
        riser.anchor = followTarget ? target.transform : (camera != null ? camera.transform : null);
        riser.offset = riser.anchor != null ? start - riser.anchor.position : start;

        TrashMan.DespawnAfterDelay(riser.gameObject, duration);
    }

    void Update()
    {
        elapsed += Time.deltaTime;

        Vector3 basePosition = anchor != null ? anchor.position + offset : offset;
        transform.position = basePosition + Vector3.up * (riseDistance * Mathf.Min(1f, elapsed / duration));
        label.color = colour.WithAlpha(colour.a * Mathf.Clamp01((duration - elapsed) / fadeTime));
    }
}
