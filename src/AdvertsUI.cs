/*
 * Runs a two-step advert reward panel. ShowAdvertOffer stores the reward details and callback,
 * fills the panel for the reward type and shows it in the offer state. Pressing the action button
 * in that state asks AdvertManager to show an advert. SwitchToRewardClaim moves the panel to the
 * claim state and hides the close button. A press in the claim state hands the stored reward to
 * AdvertManager, runs the callback and hides the panel, so the claim always uses whatever the last
 * offer stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvertsUI : MonoBehaviour
{
    /// <summary>
    /// Selects what the single action button does: start the advert or claim the reward.
    /// </summary>
    private enum OfferState
    {
        OFFER_ADVERT,
        CLAIM_REWARD
    }

    [Header("General")]
    public Text characterBlurb;
    public Button actionButton;
    public Button closeButton;
    public Sprite coinIcon;
    public Sprite cakeIcon;

    [Header("Item based reward")]
    public GameObject rewardPanelItem;
    public Image rewardIcon;
    public Text rewardQuantity;

    [Header("Special based reward")]
    public GameObject rewardPanelSpecial;
    public Text rewardSpecialDesc;


    /// <summary>
    /// Reward details captured by ShowAdvertOffer and read back by ActionButtonPress when the
    /// reward is claimed.
    /// </summary>
    AdvertsUI.OfferState currentOfferState;
    AdvertManager.RewardType currentRewardType;
    int currentRewardQty;
    Item currentRewardItem;
    System.Action rewardClaimCallback;

    public void ShowAdvertOffer(AdvertManager.RewardType rewardType, int rewardQty, Item item, System.Action callback)
    {
        currentOfferState = OfferState.OFFER_ADVERT;
        characterBlurb.text = "Roll up, roll up! For just a few moments of your time...";
        // The true argument lets the label be found even when its text object is inactive.
        actionButton.GetComponentInChildren<Text>(true).text = "Watch Advert";
        closeButton.gameObject.SetActive(true);
        currentRewardQty = rewardQty;
        currentRewardType = rewardType;
        currentRewardItem = item;
        rewardClaimCallback = callback;

        // Currency and item rewards show the icon-and-quantity panel, while revive and extra-wish
        // rewards show the text-only panel. A type not listed here leaves both panels as they
        // were.
        switch (rewardType)
        {
            case AdvertManager.RewardType.CURRENCY_COINS:
                rewardPanelSpecial.SetActive(false);
                rewardPanelItem.SetActive(true);
                rewardIcon.sprite = coinIcon;
                rewardQuantity.text = currentRewardQty.ToString();
                break;
            case AdvertManager.RewardType.CURRENCY_CAKE:
                rewardPanelSpecial.SetActive(false);
                rewardPanelItem.SetActive(true);
                rewardIcon.sprite = cakeIcon;
                rewardQuantity.text = currentRewardQty.ToString();
                break;
            case AdvertManager.RewardType.ITEM:
                rewardPanelSpecial.SetActive(false);
                rewardPanelItem.SetActive(true);
                // ITEM rewards need a non-null item, since its icon is read here.
                rewardIcon.sprite = item.icon;
                rewardQuantity.text = currentRewardQty.ToString();
                break;
            case AdvertManager.RewardType.REVIVE_AT_RUN_END:
                rewardPanelSpecial.SetActive(true);
                rewardPanelItem.SetActive(false);
                rewardSpecialDesc.text = "Instantly revive all characters.";
                break;
            case AdvertManager.RewardType.MORE_GATCHA:
                rewardPanelSpecial.SetActive(true);
                rewardPanelItem.SetActive(false);
                rewardSpecialDesc.text = "Instantly unlock another wish.";
                break;
        }

        SetState(true);
    }

    public void ActionButtonPress()
    {
        if(currentOfferState == OfferState.OFFER_ADVERT)
        {
            AdvertManager.instance.ShowAdReward();
        }
        else
        {
            // A stored item sends its short code; without one, an empty code goes along with the
            // type and quantity.
            if(currentRewardItem != null)
            {
                AdvertManager.instance.ProvideReward(currentRewardType, currentRewardQty, currentRewardItem.shortCode); // For items
            }
            else
            {
                AdvertManager.instance.ProvideReward(currentRewardType, currentRewardQty, string.Empty); // For currencies
            }

            if(rewardClaimCallback != null)
            {
                rewardClaimCallback();
            }

            SetState(false);
        }
    }

    public void SwitchToRewardClaim()
    {
        currentOfferState = OfferState.CLAIM_REWARD;
        characterBlurb.text = "Thank you for your time!";
        actionButton.GetComponentInChildren<Text>().text = "Claim Reward";
        // With the close button hidden, the panel can only be left by claiming the reward.
        closeButton.gameObject.SetActive(false);
    }

    public void CloseButtonPress()
    {
        SetState(false);
    }

    public void SetState(bool show)
    {
        gameObject.SetActive(show);
    }
}
