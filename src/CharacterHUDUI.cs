/*
 * Drives one character's HUD: a special-attack cooldown fill with a ready icon, the attack and
 * role labels, a health icon picked from a health state, and a speech bubble. The bubble shifts
 * away from the screen edges and hides itself after a delay. Callers push every value in through
 * the public methods. The only state the class keeps is the pending hide, which ShowSpeech
 * schedules by the method name HideSpeechBubble, so that name and the method must stay in step.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;



public class CharacterHUDUI : MonoBehaviour
{
    public Image             specialCooldownIndicator;
    public Image             activateIcon;
    public Sprite            activateIconEnabled;
    public Sprite            activateIconDisabled;
    public Text              specialAttackName;
    public Text              roleName;
    public Image             healthImage;

    public GameObject        speechBubbleParent;
    public Image             speechBubbleImage;
    public Text              speechBubbleContent;

    [Header("Health sprites")]
    public Sprite            armouredHealthIcon;
    public Sprite            semiArmouredHealthIcon;
    public Sprite            fullHealthIcon;
    public Sprite            halfHealthIcon;
    public Sprite            deadIcon;
    

    public void UpdateSpecialAttackCooldown(float fillAmount)
    {
        specialCooldownIndicator.fillAmount = fillAmount;
        // The ready icon shows only when the fill is above 0.99, so a fill that lands just under
        // 1, such as 0.995, still counts as ready while exactly 0.99 does not.
        activateIcon.gameObject.SetActive(fillAmount > 0.99f);
    }

    public void SetSpecialAttackStatus(bool characterInfront)
    {
        // This only chooses the sprite; whether the icon is visible at all is decided by the fill
        // in UpdateSpecialAttackCooldown.
        activateIcon.sprite = characterInfront ? activateIconEnabled : activateIconDisabled;
    }

    public void SetAttackName(string attackName)
    {
        specialAttackName.text = attackName;
    }

    public void SetRoleName(string role)
    {
        roleName.text = role;
    }

    public void UpdateHealthIcon(HealthState newHealthState)
    {
        switch (newHealthState)
        {
            case HealthState.ARMOURED:
                healthImage.sprite = armouredHealthIcon;
                break;
            case HealthState.SEMI_ARMOURED:
                healthImage.sprite = semiArmouredHealthIcon;
                break;
            case HealthState.FULL_HEALTH:
                healthImage.sprite = fullHealthIcon;
                break;
            case HealthState.HALF_HEALTH:
                healthImage.sprite = halfHealthIcon;
                break;
            case HealthState.DEAD:
                healthImage.sprite = deadIcon;
                break;
            // A state outside the five handled cases leaves the previous sprite in place and only
            // logs an error.
            default:
                Debug.LogError("Health icon undefined");
                break;
        }
    }

    public void ShowSpeech(string content, int displayDuration)
    {
        // First resets the bubble to its default left-hand offset and unmirrored scale, so a flip
        // set by an earlier edge check does not carry over to this message.
        speechBubbleParent.transform.localPosition = new Vector3(-12, speechBubbleParent.transform.localPosition.y, speechBubbleParent.transform.localPosition.z);
        speechBubbleImage.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        // Measured after the reset, so the edge test uses the default placement; this needs a
        // camera tagged as main.
        Vector2 screenSpacePos = Camera.main.WorldToScreenPoint(speechBubbleParent.transform.position);
        // Within 150 pixels of the left edge the bubble moves to the right-hand offset and is
        // mirrored on X; within 150 of the right edge it moves further left. On a 1920-wide
        // screen, x = 1800 is above 1770 and takes the -30 offset.
        if (screenSpacePos.x < 150)
        {
            speechBubbleParent.transform.localPosition = new Vector3(27, speechBubbleParent.transform.localPosition.y, speechBubbleParent.transform.localPosition.z);
            speechBubbleImage.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
        }
        else if (screenSpacePos.x > Screen.width - 150)
        {
            speechBubbleParent.transform.localPosition = new Vector3(-30, speechBubbleParent.transform.localPosition.y, speechBubbleParent.transform.localPosition.z);
            speechBubbleImage.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }

        speechBubbleParent.SetActive(true);
        speechBubbleContent.text = content;

        // Cancelling first lets a new message restart the timer, so a hide still pending from the
        // previous message cannot close this one early.
        CancelInvoke("HideSpeechBubble");
        // displayDuration is in seconds.
        Invoke("HideSpeechBubble", displayDuration);
    }

    public void HideSpeechBubble()    
    {
        speechBubbleParent.SetActive(false);
    }

    public void ToggleHealth(bool show)
    {
        healthImage.gameObject.SetActive(show);
    }
} // End of class
