/*
 * Jitters a RectTransform around the offsets captured in Start, with an optional random z
 * rotation, while shakeAmount is positive. SetShake(0) puts the offsets and the rotation back.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UIShaker : MonoBehaviour
{
    public int shakeAmount;
    public bool rotate;
    private RectTransform rectTransform;
    private Vector2 startMinOffset;
    private Vector2 startMaxOffset;
    private Vector3 startRotation;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        startMinOffset = rectTransform.offsetMin;
        startMaxOffset = rectTransform.offsetMax;
    }

    public void SetShake(int amount)
    {
        shakeAmount = amount;
        // Before Start has cached the RectTransform, nothing is restored.
        if (shakeAmount == 0 && rectTransform != null)
        {
            rectTransform.offsetMax = startMaxOffset;
            rectTransform.offsetMin = startMinOffset;
            rectTransform.rotation = Quaternion.Euler(startRotation);
        }
    }

    void Update()
    {
        if (shakeAmount > 0)
        {
            // Random.Range with ints excludes its maximum, so the +1 makes the range inclusive: an
            // amount of 3 gives -3 to 3.
            int x = Random.Range(-shakeAmount, shakeAmount + 1);
            int y = Random.Range(-shakeAmount, shakeAmount + 1);

            rectTransform.offsetMax = startMaxOffset + new Vector2(x, y);
            rectTransform.offsetMin = startMinOffset + new Vector2(x, y);

            if (rotate)
            {
                rectTransform.rotation = Quaternion.Euler(startRotation.CopyWithZ(Random.Range(-shakeAmount, shakeAmount + 1)));
            }
        }
    }
}
