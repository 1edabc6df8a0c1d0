/*
 * Shows its canvas group only while the UltraManager's ultra is active, and during that time
 * cycles the arrows and the text through random bright colours.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UltraHelp : MonoBehaviour
{
    public Image[] arrows;
    public TextMeshProUGUI text;

    private Color previousColor;
    private Color targetColor;
    private float timer;
    private UltraManager ultraManager;
    private CanvasGroup canvasGroup;

    private void Start()
    {
        ultraManager = FindObjectOfType<UltraManager>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        if (!ultraManager.ultraActive) { canvasGroup.alpha = 0; return; }
        canvasGroup.alpha = 1;

        if(timer >= 1) 
        {
            previousColor = targetColor;
            targetColor = Random.ColorHSV(0,1,0.5f,1,0.5f,1, 1, 1);
            timer = 0;
        }

        // At 5 per second a fade takes about 0.2 s; when the timer reaches 1, the old target
        // becomes the start and a new colour is picked, with saturation and value of at least 0.5.
        timer += Time.deltaTime * 5;

        Color newColor = Color.Lerp(previousColor, targetColor, timer);

        foreach(var image in arrows)
        {
            image.color = newColor;
        }

        text.color = newColor;
    }
}
