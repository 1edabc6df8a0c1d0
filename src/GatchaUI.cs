/*
 * Drives the wish panel over the scene's Gatcha object. Show looks that object up and reveals the
 * content, and each frame Update re-evaluates which button to offer and the countdown to the next
 * free wish. A wish goes through Transmogrify, whose callback fills the reveal image and text and
 * starts the reveal animation. While revealAnimPlaying is set, the Collect button is disabled and
 * the countdown hidden, until RevealItem clears the flag. Show must run before the first Update,
 * since Update and the button handlers dereference gatcha.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GatchaUI : MonoBehaviour
{

    /// <summary>
    /// These strings must match the trigger parameter names in the Animator controller.
    /// </summary>
    private const string ANIM_TRIGGER_REVEAL = "New Trigger";
    private const string ANIM_TRIGGER_RESET = "New Trigger 0";

    [SerializeField] Animator anim;
    [SerializeField] Transform ingredientAnchor;
    [SerializeField] GameObject ingredientPrefab;
    [SerializeField] GameObject content;
    [SerializeField] Button button;
    [SerializeField] Button advertButton;
    [SerializeField] Text countdownText;
    [SerializeField] Text buttonText;
    [SerializeField] Image itemImage;
    [SerializeField] Text itemCount;
    private bool revealAnimPlaying;
    private Gatcha gatcha;

    public void Show()
    {
        gatcha = FindObjectOfType<Gatcha>();
        content.SetActive(true);
    }

    public void ButtonClick()
    {
        // A waiting item takes priority over a new wish; if no item waits and the wish time has
        // not passed, the click does nothing.
        if (gatcha.GetItemToCollect() != null)
        {
            gatcha.Collect();
            anim.SetTrigger(ANIM_TRIGGER_RESET);
        }
        else if(gatcha.nextEarnTimestamp < DateTime.UtcNow)
        {           
            gatcha.Transmogrify(OnTransmogrify);
        }
    }

    public void AdvertButtonClick(){

        if (!AdvertManager.instance.CheckTooManyAdOffers(true)){

            int reward;
            AdvertManager.RewardType rewardType;
            Item item;

            AdvertManager.instance.GetReward(AdvertManager.TriggerSource.GATCHA, out rewardType, out reward, out item);
            UIManager.instance.advertsUI.ShowAdvertOffer(rewardType, reward, item, () =>
            {
                advertButton.gameObject.SetActive(false);
            });
        }
        

    }

    private void OnTransmogrify(ItemStack stack)
    {
        // A null result leaves the panel as it was and starts no reveal.
        if (stack == null)
        {
            return;
        }
        Item item = ItemManager.instance.FindItem(stack.shortCode);
        itemImage.sprite = item.icon;
        // A stack of more than one appends its count, so three shows as "Name x3"; a single item
        // shows the name only.
        itemCount.text = item.displayName + (stack.amount > 1 ? " x" + stack.amount.ToString() : string.Empty);
        anim.SetTrigger(ANIM_TRIGGER_REVEAL);
        revealAnimPlaying = true;
    }

    public void RevealItem()
    {
        revealAnimPlaying = false;
    }

    public void Hide()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        RefreshButton();
        if (gatcha.nextEarnTimestamp < DateTime.UtcNow || revealAnimPlaying)
        {
            countdownText.text = string.Empty;
        }
        else
        {
            double value = (gatcha.nextEarnTimestamp - DateTime.UtcNow).TotalSeconds;
            UpdateGatchaTimerValue((int)value);
        }
    }

    /// <summary>
    /// Four states in priority order: collect a waiting item, make a free wish, offer an advert, or
    /// show neither button.
    /// </summary>
    public void RefreshButton(){

        //at the beginning if theres a collectable item
        if (gatcha.GetItemToCollect() != null)
        {
            button.gameObject.SetActive(true);
            advertButton.gameObject.SetActive(false);
            buttonText.text = "Collect";
            if (revealAnimPlaying)
            {
                button.interactable = false;
            }
            else
            {
                button.interactable = true;
            }
        }
        //show transmog button
        else if (gatcha.nextEarnTimestamp < DateTime.UtcNow)
        {
            buttonText.text = "Make A Wish"; 
            button.gameObject.SetActive(true);
            button.interactable = true;
            advertButton.gameObject.SetActive(false);
        }
        //show watch advert text
        else if(!AdvertManager.instance.CheckTooManyAdOffers(true))
        {
            button.gameObject.SetActive(false);
            advertButton.gameObject.SetActive(true);
        }
        else
        {
            button.gameObject.SetActive(false);
            advertButton.gameObject.SetActive(false);
        }
    }

    public void UpdateGatchaTimerValue(int secondsRemaining)
    {
        string timeString = "";

        // Above one day it shows days and hours, above one hour hours and minutes, above one
        // minute minutes and seconds: 90061 gives "1d 1h", 3700 gives "1h 1m", 125 gives "2m 5s".
        if (secondsRemaining > 86400)
        {
            timeString = secondsRemaining / 86400 + "d";
            timeString = timeString + " " + secondsRemaining % 86400 / 3600 + "h";
        }
        else if (secondsRemaining > 3600)
        {
            timeString = secondsRemaining / 3600 + "h";
            timeString = timeString + " " + secondsRemaining % 3600 / 60 + "m";
        }
        else if (secondsRemaining > 60)
        {
            timeString = secondsRemaining / 60 + "m";
            timeString = timeString + " " + secondsRemaining % 60 + "s";
        }
        else
        {
            timeString = secondsRemaining + "s";
        }
        countdownText.text = "Next wish: " + timeString;
    }
}
