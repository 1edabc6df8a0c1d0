/*
 * Shows the ultra meter. Each frame it is fully visible only while the ultra is available, and its
 * fill follows the charge from 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UltraBar : MonoBehaviour
{
    public Image ultraFill;

    UltraManager ultraManager;
    CanvasGroup canvasGroup;

    void Start()
    {
        ultraManager = FindObjectOfType<UltraManager>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Update()
    {
        canvasGroup.alpha = (ultraManager.ultraActive ? 1 : 0);
        ultraFill.fillAmount = ultraManager.ultraCharge;
    }
}
