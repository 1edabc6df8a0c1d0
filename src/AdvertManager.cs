/*
 * Runs the rewarded video ad flow as a single persistent instance. Callers first ask
 * GetAdvertEligibility and CheckTooManyAdOffers whether an ad may be offered. ShowAdReward then
 * plays it, and HandleShowResult tells the adverts UI whether to move on to claiming a reward.
 * GetReward picks a reward type and amount for the trigger, and ProvideReward pays it out through
 * the currency, item, party or gacha managers. Finished views are kept as timestamps in one list,
 * pruned to the last hour, and both view limits are checked against that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Telemetry;

public class AdvertManager : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Results of CheckAdAvailable, listed in the order its checks run.
    /// </summary>
    public enum AdAvailability
    {
        AVAILABLE,
        NOT_INITIALISED,
        NOT_READY,
        NOT_SUPPORTED
    }

    public enum RewardType
    {
        CURRENCY_COINS,
        CURRENCY_CAKE,
        ITEM,
        //Adventure-related
        REVIVE_AT_RUN_END,
        MORE_GATCHA
    }

    public enum TriggerSource
    {
        TOWN_CURENCY_CAKE_LOW, //Suggest ads when we run low on CAKE currency
        CHARACTER_KO, //Suggest ads when someone is KO'd
        GATCHA
    }
    #endregion
    //Instance
    public static AdvertManager instance;

    [Header("Customisable params")]
    public int minutesBetweenAdverts;
    public AnimationCurve coinsRewardCurve;
    public AnimationCurve itemsRewardCurve;
    public int advertCakeReward;
    //Controls number of offers of participating in adverts total for the whole game (not including gatcha)
    public int maxAdViewsPerSessionGlobal;
    //Controls number of offers of particpating in ads per run
    public int maxAdViewsPerSessionGatcha;

    //Adserver params
    private string placementIdReward;
    /// <summary>
    /// Timestamps of finished ad views, appended in time order. Entries older than an hour are
    /// dropped whenever the list grows or is checked, so the count is a rolling hourly tally.
    /// </summary>
    private List<DateTime> lastSessionAddViews;

    #region Base functions
    void Awake()
    {
        // Only the first instance is kept; a later duplicate destroys just this component, not its
        // game object.
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        // The same placement ID is used by CheckAdAvailable and ShowAdReward.
        placementIdReward = "rewardedVideo";
        lastSessionAddViews = new List<DateTime>();
    }

    public void Init()
    {

    }
    #endregion

    #region Advert Checks
    //Check whether anything is preventing us from playing an advert
    public AdAvailability CheckAdAvailable()
    {
        // The checks run in this order, so an SDK that is not initialised reports NOT_INITIALISED
        // even if it would also be unsupported or not ready.
        if (!Advertisement.isInitialized)
        {
            return AdAvailability.NOT_INITIALISED;
        }
        else if (!Advertisement.isSupported)
        {
            return AdAvailability.NOT_SUPPORTED;
        }
        else if (!Advertisement.IsReady(placementIdReward))
        {
            return AdAvailability.NOT_READY;
        }
        return AdAvailability.AVAILABLE;
    }
    #endregion

    #region Ad display
    //Start Reward ad process
    public void ShowAdReward()
    {
        ShowOptions options = new ShowOptions();
        // The outcome arrives later through this callback rather than as a return value.
        options.resultCallback = HandleShowResult;

        Advertisement.Show(placementIdReward, options);
    }

    //Ad outcome
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Only finished views are recorded and count toward the limits; skipped or failed
                // views just close the adverts UI through SetState(false).
                UpdateLastAddView();
                UIManager.instance.advertsUI.SwitchToRewardClaim();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                UIManager.instance.advertsUI.SetState(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                UIManager.instance.advertsUI.SetState(false);
                break;
        }
    }
    #endregion

    #region Eligibility to play adverts
    //Check whether we are allowed to show any more adverts
    public bool GetAdvertEligibility(TriggerSource triggerSource)
    {
        bool advertAvailability = false;
        switch (CheckAdAvailable())
        {
            case AdAvailability.AVAILABLE:
                advertAvailability = true;
                break;
            case AdAvailability.NOT_INITIALISED:
                advertAvailability = false;
                Debug.Log("DEBUG: advertisements not initialised");
                break;
            case AdAvailability.NOT_READY:
                advertAvailability = false;
                Debug.Log("DEBUG: advertisement not ready");
                break;
            case AdAvailability.NOT_SUPPORTED:
                advertAvailability = false;
                Debug.Log("DEBUG: advertisements not supported");
                break;
        }

        // Any state other than AVAILABLE ends the check here, before the trigger-specific rule is
        // applied.
        if (!advertAvailability)
        {
            return false;
        }

        switch (triggerSource)
        {
            case TriggerSource.TOWN_CURENCY_CAKE_LOW:
                // An ad is offered only when cake is below 7; for example, 6 cake qualifies and 7
                // does not.
                return (CurrencyManager.instance.GetCurrency(Currency.CAKE) < 7);
            case TriggerSource.CHARACTER_KO:
                return (CharacterManager.instance.CheckAnyCharacterDead());
            // GATCHA and any other source fall through to here, so this method never approves a
            // gacha ad.
            default:
                return false;
        }
    }

    private void UpdateLastAddView()
    {
        lastSessionAddViews.Add(DateTime.Now);
        CheckRemoveOldAdViews();
    }

    private void CheckRemoveOldAdViews()
    {
        //Go through list of ad views and remove any that are older than an hour.
        var adViewsToRemove = new List<DateTime>();

        foreach (DateTime view in lastSessionAddViews)
        {
            // A view is dropped once it is more than one hour old; for example, a view 61 minutes
            // old is removed and one 59 minutes old stays.
            if ((DateTime.Now - TimeSpan.FromHours(1)) > view)
            {
                adViewsToRemove.Add(view);
            }
        }

        // Removal happens in a second pass because the list cannot be changed while foreach is
        // enumerating it.
        foreach (DateTime killView in adViewsToRemove)
        {
            lastSessionAddViews.Remove(killView);
        }

        adViewsToRemove.Clear();

        //If there are more than N views, remove the oldest of the remaining ones
        if (lastSessionAddViews.Count > maxAdViewsPerSessionGlobal)
            lastSessionAddViews.Remove(lastSessionAddViews[0]);

    }
    //Check whether we've shown too many adverts for either the whole session or just the gatcha
    public bool CheckTooManyAdOffers(bool isGatcha = false)
    {
        // Pruning first makes the count reflect only the last hour.
        CheckRemoveOldAdViews();

        // Both limits are compared against the same list, so gacha and other views share one
        // tally. For example, with a limit of 3 and 3 views in the last hour, this returns true.
        if (isGatcha)
            return lastSessionAddViews.Count >= maxAdViewsPerSessionGatcha;
        else
            return lastSessionAddViews.Count >= maxAdViewsPerSessionGlobal;
    }
    #endregion
    
    #region Advert Rewards

    //Provide a reward for viewing an ad
    public void GetReward(TriggerSource triggerSource, out RewardType rewardType, out int quantity, out Item item)
    {
        switch (triggerSource)
        {
            case TriggerSource.TOWN_CURENCY_CAKE_LOW:
            case TriggerSource.CHARACTER_KO:
                //Give cake if not near max, otherwise coins.
                if (CurrencyManager.instance.GetCurrency(Currency.CAKE) < GlobalConfig.instance.data.maxCake)
                {
                    rewardType = RewardType.CURRENCY_CAKE;
                }
                else
                {
                    rewardType = RewardType.CURRENCY_COINS;
                }
                quantity = GetRewardQty(rewardType);
                item = null;
                break;
            case TriggerSource.GATCHA:
                //Gift should be more gatcha
                rewardType = RewardType.MORE_GATCHA;
                // The quantity is set to -1 because the MORE_GATCHA branch of ProvideReward does
                // not read it.
                quantity = -1;
                item = null;
                break;
            default:
                rewardType = RewardType.CURRENCY_CAKE;
                quantity = GetRewardQty(rewardType);
                item = null;
                break;
        }
    }

    private int GetRewardQty(RewardType type)
    {
        switch (type)
        {
            case RewardType.CURRENCY_COINS:
                // The current building level is read off the curve and truncated; for example, a
                // curve value of 52.8 gives 52 coins.
                return (int)coinsRewardCurve.Evaluate(BuildingManager.instance.CurrentLevel);
            case RewardType.CURRENCY_CAKE:
                return advertCakeReward;
            case RewardType.ITEM:
                return (int)itemsRewardCurve.Evaluate(BuildingManager.instance.CurrentLevel);
            // REVIVE_AT_RUN_END, and every type without its own case, yields a quantity of 1.
            case RewardType.REVIVE_AT_RUN_END:
                return 1;
            default:
                return 1;
        }
    }

    //Deliver the reward.
    public void ProvideReward(RewardType rewardType, int rewardQuantity, string rewardItem)
    {

        // rewardItem is read only by the ITEM branch, and rewardQuantity only by the currency and
        // item branches.
        switch (rewardType)
        {
            case RewardType.CURRENCY_COINS:
                CurrencyManager.instance.EarnCurrency(Currency.GOLD, rewardQuantity, "Ad Reward");
                break;
            case RewardType.CURRENCY_CAKE:
                CurrencyManager.instance.EarnCurrency(Currency.CAKE, rewardQuantity, "Ad Reward");
                break;
            case RewardType.ITEM:
                ItemManager.instance.GiftItem(rewardItem, rewardQuantity);
                break;
            case RewardType.REVIVE_AT_RUN_END:
                //Set all characters that are KO to REST
                foreach (AnimatedCharacter ac in PartyController.instance.GetActiveParty())
                {
                    // Each party member is set to IDLE in CharacterManager and revived through
                    // PartyController.
                    CharacterManager.instance.ChangeCharacterState(ac.snapshot.character.shortCode, CharacterState.IDLE);

                    PartyController.instance.ReviveCharacter(ac.snapshot.character);
                }
                // After everyone has been revived, a second pass makes sure every active party
                // member's game object is shown.
                foreach (AnimatedCharacter ac in PartyController.instance.GetActiveParty())
                {
                    ac.gameObject.SetActive(true);
                }
                break;
            case RewardType.MORE_GATCHA:
                Gatcha.instance.ResetGatcha();
                break;
        }
        // Telemetry is sent for every reward type, including values that no branch handles.
        Telemetry.Telemetry.SendTelemetry("advert_watched", "1");
    }

    #endregion
}
