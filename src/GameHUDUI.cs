/*
 * Runs the in-game heads-up display: campfire progress bar, countdown, feedback messages and
 * screen flashes, advert and gatcha buttons, and a cake refill timer. Init sizes the progress bar
 * and starts a coroutine that refreshes the cake timer each second. Once the session is
 * initialised, Update moves the slider, steps any active colour flash and tells the timer whether
 * cake is below its maximum. The timer text comes from CurrencyManager's next-cake time, which
 * UpdateCakeTimer advances in 12-minute steps once it has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameHUDUI : MonoBehaviour
{
	public Text countdown;
	public Slider progressSlider;
	public RectTransform coinAnchor;

	public Image feedbackFlasher;
	public GameObject messageFeedbackPanel;
	public Text feedbackLabel;
	public Image feedbackIcon;
	public Sprite feedbackIconDeath;
    public Text worldMapStars;
    public Image worldMapStarsIcon;
    public GameObject advertsButton;
    public GameObject gatchaButton;
    public Text cakeTimer;

	public GameObject settingsButton;
	public SettingsUI settingsUI;
	public AudioButton audioButton;

	Color feedbackFlashStartColour, feedbackFlashEndColour;
	/// <summary>
	/// Starts as INACTIVE, the enum's first value, so no flash runs until GiveFeedbackFlash is
	/// called.
	/// </summary>
	FeedbackFlashDirection feedbackFlashDirection;
	float feedbackFlashProgress, feedbackFlashSpeed;
	CampfireManager campfireManager;

    private bool cakeTimerCanBeShown;

	public void Init(CampfireManager campfireManager)
	{
		this.campfireManager = campfireManager;
		// The slider's range is the distance between campfires plus the leading distance before a
		// campfire.
		this.progressSlider.maxValue = campfireManager.distanceBetweenCampfires + campfireManager.leadingDistanceForCampfire;
		this.progressSlider.value = 0;
		ToggleCountdown (false);
		audioButton.Init ();

        cakeTimerCanBeShown = false;
        cakeTimer.text = string.Empty;
        StartCoroutine(CakeTimer());
    }

	public void ToggleCountdown(bool show)
	{
		countdown.gameObject.SetActive (show);
	}

	public void UpdateCountdown(string value) {
		countdown.text = value;
	}

    public void SetStarsQty(int current , int max){
        worldMapStars.text = current.ToString() + "/" + max.ToString();
    }

	public void ToggleSettingsButton(bool show){
		settingsButton.SetActive (show);
	}

	public void SettingsButtonPress(){
		settingsUI.SetState (true);
	}

    public void ToggleStarsDetailVis(bool enabled)
    {
        worldMapStars.gameObject.SetActive(enabled);
        worldMapStarsIcon.gameObject.SetActive(enabled);
    }

    void Update()
	{
		// Until the session is initialised nothing below runs, including the flash and the cake
		// check.
		if (!SessionManager.instance.initialised) {
			return;
		}
		UpdateProgressSlider (SessionManager.instance.campfireManager.GetProgressTowardsCampfire ());

		if (feedbackFlashDirection != FeedbackFlashDirection.INACTIVE)
		{
			// Each leg of the flash lasts about 1/speed seconds; at speed 2 it takes about 0.5 s
			// to reach the end colour and as long to return.
			feedbackFlashProgress += Time.deltaTime * feedbackFlashSpeed;
			if (feedbackFlashProgress > .99f)
			{
				feedbackFlasher.color = feedbackFlashEndColour;
				feedbackFlashProgress = 0;

				// After the first leg the colours are swapped and the flash runs back to the start
				// colour; after the second leg it stops.
				if (feedbackFlashDirection == FeedbackFlashDirection.START_TO_END)
				{
					Color tmp = feedbackFlashEndColour;
					feedbackFlashEndColour = feedbackFlashStartColour;
					feedbackFlashStartColour = tmp;
					feedbackFlashDirection = FeedbackFlashDirection.END_TO_START;
				}
				else
				{
					feedbackFlashDirection = FeedbackFlashDirection.INACTIVE;
				}
			}
			else
			{
				feedbackFlasher.color = Color.Lerp(feedbackFlashStartColour, feedbackFlashEndColour, feedbackFlashProgress);
			}
		}


        // Only a change in this flag triggers an immediate timer refresh; the coroutine keeps
        // ticking every second either way.
        SetCakeTimerCanBeShown(CurrencyManager.instance.GetCurrency(Currency.CAKE) < GlobalConfig.instance.data.maxCake);
    }

    public void DisplayFeedbackMessage(string message, FeedbackIconType feedbackIconType, bool delayedHide)
	{
		messageFeedbackPanel.SetActive (true);
		feedbackLabel.text = message;
		switch (feedbackIconType)
		{
			case FeedbackIconType.DEATH:
				feedbackIcon.sprite = feedbackIconDeath;
				break;
		}

		if (delayedHide) {
			// Invoke looks the method up by name, so renaming HideFeedbackMessage breaks the
			// delayed hide without a compile error.
			Invoke ("HideFeedbackMessage", 3);
		}
	}


	public void HideFeedbackMessage()
	{
		messageFeedbackPanel.SetActive (false);
	}

    public void ToggleAdverstButton(bool show)
    {
        // When AdvertManager reports too many offers the button stays hidden even if show is true.
        if (!AdvertManager.instance.CheckTooManyAdOffers(false))
        {
            advertsButton.SetActive(show);
        }
        else
        {
            advertsButton.SetActive(false);
        }
	}

    public void ToggleGatchaButton(bool show)
    {
        gatchaButton.SetActive(show);
    }

    public void AdvertsButtonPress()
    {
        int reward;
        AdvertManager.RewardType rewardType;
		Item item;

        AdvertManager.instance.GetReward(AdvertManager.TriggerSource.TOWN_CURENCY_CAKE_LOW, out rewardType, out reward, out item);
        UIManager.instance.advertsUI.ShowAdvertOffer(rewardType, reward, item, () =>
        {
           // The callback passed with the offer hides the HUD advert button.
           ToggleAdverstButton(false);
        });
    }

	public void UpdateProgressSlider(float newValue){
		progressSlider.value = newValue;
	}

	public void GiveFeedbackFlash(Color startColour, Color endColour, float speed)
	{
		feedbackFlashStartColour = startColour;
		feedbackFlashEndColour = endColour;
		feedbackFlashSpeed = speed;
		feedbackFlashDirection = FeedbackFlashDirection.START_TO_END;
	}

	public void SetState(bool show){
		gameObject.SetActive (show);
	}

	private enum FeedbackFlashDirection
	{
		INACTIVE,
		START_TO_END,
		END_TO_START
	}

	public enum FeedbackIconType
	{
		DEATH
	}


    IEnumerator CakeTimer()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            UpdateCakeTimer();
        }
    }

    public void UpdateCakeTimer()
    {
        //safe guard for if the timer shouldn't be visible - we dont waste compute power on it at these moments
        if (!cakeTimerCanBeShown)
        {
            cakeTimer.text = string.Empty;
            return;
        }
        //current time is after the expected timer - player has had the capacity to receive one or more cakes
        if (CurrencyManager.instance.cakeUpdateTime < System.DateTime.UtcNow)
        {

            //if for whatever reason the cake update timer is outside the bounds of JRPG start, dont apply cakes - there is an issue & we must show no timer
            if (CurrencyManager.instance.cakeUpdateTime > new System.DateTime(2017, 1, 1))
            {

                //however, need to recalculate cakes based on how long has passed since last update
                int maxCheckLimits = 100;
                // Worked case: a stored time 30 minutes past steps to 18 minutes past, then 6
                // past, then 6 ahead, using three of the 100 steps; that new time is stored and
                // about 360 seconds are shown.
                System.DateTime calculatedCakeUpdateTime = CurrencyManager.instance.cakeUpdateTime;
                while (calculatedCakeUpdateTime < System.DateTime.UtcNow)
                {
                    if (maxCheckLimits < 1)
                    {
                        break;
                    }

                    calculatedCakeUpdateTime = calculatedCakeUpdateTime.AddMinutes(12);
                    maxCheckLimits--;
                }

                //this condition stops runaway catch-up and is impossible with normal play - only possible if you select an old save
                if (maxCheckLimits > 0)
                {
                    // Reached only when fewer than 100 steps were needed; a longer catch-up leaves
                    // both the stored time and the timer text unchanged.
                    CurrencyManager.instance.cakeUpdateTime = calculatedCakeUpdateTime;
                    double value = (calculatedCakeUpdateTime - System.DateTime.UtcNow).TotalSeconds;
                    UpdateCakeTimerValue((int)value);
                }
            }
            else
            {
                // A stored time at or before the fixed lower-bound date is treated as invalid, so
                // no timer is shown.
                cakeTimer.text = string.Empty;
            }
        }

        //current time is not yet after UTC cake update timer - throw a timer out to the world
        else
        {
            double value = (CurrencyManager.instance.cakeUpdateTime - System.DateTime.UtcNow).TotalSeconds;
            UpdateCakeTimerValue((int)value);
        }
    }

    public void UpdateCakeTimerValue(int secondsRemaining)
    {
        // While the timer object is inactive the text is not updated at all.
        if(!cakeTimer.gameObject.activeSelf)
        {
            return;
        }
        string timeString = "";
        // Above one minute it shows minutes and seconds, so 125 gives "2m 5s"; 60 and below show
        // seconds only, so exactly 60 shows "60s".
        if (secondsRemaining > 60)
        {
            timeString = secondsRemaining / 60 + "m";
            timeString = timeString + " " + secondsRemaining % 60 + "s";
        }
        else
        {
            timeString = secondsRemaining + "s";
        }
        cakeTimer.text = timeString;
    }


    public void ToggleCakeTimerVisibility(bool show)
    {
        cakeTimer.gameObject.SetActive(show);
    }


    public void SetCakeTimerCanBeShown(bool show)
    {
        // Returning on an unchanged value keeps Update's per-frame call from redoing the timer
        // work every frame.
        if(cakeTimerCanBeShown == show)
        {
            return;
        }
        cakeTimerCanBeShown = show;
        UpdateCakeTimer();
    }

    public void GatchaButtonPress()
    {
        UIManager.instance.gatchaUI.Show();
    }
}
