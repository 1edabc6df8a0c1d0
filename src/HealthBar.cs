/*
 * Animates a health bar using three overlaid fills. On a health change, Update shows both old and
 * new levels and then moves one fill between them over CHANGE_TIME seconds. Healing marks the new
 * level with the positive fill while the normal fill rises; damage drops the normal fill at once
 * while the negative fill shrinks from the old level.
 */
using UnityEngine;
using UnityEngine.UI;


public class HealthBar : MonoBehaviour
{
    private static float CHANGE_TIME = 0.5f;
    private static float CHANGE_DELAY = 0f;

	[SerializeField] UnityEngine.UI.Image normalFill;
	[SerializeField] UnityEngine.UI.Image positiveFill;
	[SerializeField] UnityEngine.UI.Image negativeFill;
    [SerializeField] GameObject anchor;

    IHealthTarget target;
	float maxHealth;
	float currentValue, targetValue, changeDelay;
	float changePerSecond;
    bool showWhenFull;

    public void Setup(IHealthTarget target, bool showWhenFull)
    {
        this.showWhenFull = showWhenFull;
        this.target = target;
        // The maximum is read once here, so later changes to the target's maximum are not
        // reflected.
        maxHealth = target.GetMaxHealth();

        currentValue = target.GetCurrentHealth();
        targetValue = currentValue;
        positiveFill.gameObject.SetActive(true);
        negativeFill.gameObject.SetActive(true);
        normalFill.gameObject.SetActive(true);

        //set none
        positiveFill.fillAmount = 0;
        negativeFill.fillAmount = 0;
        normalFill.fillAmount = currentValue / maxHealth;
    }

    void Update()
    {
        if (targetValue != target.GetCurrentHealth())
        {
			// Any animation still running is completed at once by jumping to the previous target
			// before the new one is taken.
			currentValue = targetValue;
			targetValue = target.GetCurrentHealth();
            float positive = targetValue / maxHealth;
			float current = currentValue / maxHealth;
            if (targetValue > currentValue)
            {
                positiveFill.fillAmount = positive;
                normalFill.fillAmount = current;
                negativeFill.fillAmount = 0;
            }
            else
            {
                normalFill.fillAmount = positive;
                negativeFill.fillAmount = current;
                positiveFill.fillAmount = 0;
            }
			// The rate covers the whole gap in CHANGE_TIME; with max 100 going from 80 to 50 it is
			// -60 per second, so the negative fill shrinks from 0.8 to 0.5 in half a second.
			changePerSecond = (targetValue - currentValue) / CHANGE_TIME;
			changeDelay = CHANGE_DELAY;
        }
        //if theres updates to apply
        else if (targetValue != currentValue)
        {
			if (changeDelay <= 0)
            {
                currentValue += changePerSecond * Time.deltaTime;
                if (changePerSecond > 0)
                {
					// Clamping stops the last frame's step from overshooting the target.
					if (currentValue > targetValue) {
						currentValue = targetValue;
					}
					normalFill.fillAmount = currentValue / maxHealth;
                }
                else if (changePerSecond < 0)
                {
					if (currentValue < targetValue) {
						currentValue = targetValue;
					}
					negativeFill.fillAmount = currentValue / maxHealth;
                }
            }
            else
            {
                changeDelay -= Time.deltaTime;
            }
        }

        if (!showWhenFull)
        {
            // With showWhenFull off, the bar is visible only while health is below the maximum.
            anchor.SetActive(targetValue < maxHealth);
        }
    }
}
