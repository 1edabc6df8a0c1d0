/*
 * Shows ComboManager's combo as a multiplier label whose colour, size and shake grow every five
 * points, plus a chain of fill bars with one bar per ultra threshold. Start subscribes to
 * OnComboChanged and draws zero at once. When ultra is disabled in the save data, the bars and
 * background are made fully transparent; SetEnabled switches this later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboBar : MonoBehaviour
{
    public Image[]          fillLevels;
    public Text             comboNumber;
    public Color[]          colorLevels;
    public ComboManager     comboManager;
    public UIShaker         shaker;

    void Start()
    {
        comboManager.OnComboChanged += UpdateCombo;
        if(!SaveManager.instance.GetUltraEnabled())
        {
            foreach (var fillLevel in fillLevels)
                fillLevel.color = new Color(0, 0, 0, 0);
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }

        UpdateCombo(0, 0);
    }

    private void UpdateCombo(int newCombo, int totalCombo)
    {
        // The label shows totalCombo, while the bars below use newCombo.
        comboNumber.text = string.Format("x{0}", totalCombo);
        // The level steps every 5 and caps at 4: a total of 12 gives level 2 and scale 1.6, and a
        // total of 40 gives level 4.
        int level = Mathf.Min(4, totalCombo / 5);
        // The colour index is also clamped to the last colour.
        comboNumber.color = colorLevels[System.Math.Min(colorLevels.Length - 1, level)];
        comboNumber.transform.localScale = Vector3.one * (1 + level * 0.3f);
        shaker.SetShake(level);

        // Each bar spans from the previous threshold to its own. With thresholds 10 and 30 and
        // newCombo 20, bar 0 gets 2.0 and bar 1 gets 0.5, and fillAmount clamps 2.0 to a full bar.
        // fillLevels needs at least as many entries as ultraLevels.
        for (int i = 0; i < comboManager.ultraLevels.Length; i++)
        {
            if (i > 0)
                fillLevels[i].fillAmount = (float)(newCombo - comboManager.ultraLevels[i - 1]) / (comboManager.ultraLevels[i] - comboManager.ultraLevels[i - 1]);
            else
                fillLevels[i].fillAmount = (float)newCombo / comboManager.ultraLevels[i];
        }
               
    }

    public void SetEnabled(bool enabled)
    {
        if(enabled)
        {
            foreach (var fillLevel in fillLevels)
                fillLevel.color = Color.white;
            GetComponent<Image>().color = Color.white;
        }
        else
        {
            foreach (var fillLevel in fillLevels)
                fillLevel.color = new Color(0, 0, 0, 0);
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }
    }
}
