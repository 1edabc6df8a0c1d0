/*
 * Offers a one-time boost bought with cake. SetContent fills in the title and price. The button's
 * usability and the price colour follow whether the player holds enough cake. Buying rechecks the
 * balance, spends the cost, applies the boost for its type and destroys the panel, so each panel
 * sells one boost.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostPanel : MonoBehaviour
{
    public enum BoostType
    {
        MINE
    }

    public GameObject speechBubble;
    public Text titleLabel;
    public Text costLabel;
    public Button boostButton;

    BoostType boostType;
    int cost;

    public void SetContent(string title, int cost, BoostType boostType)
    {
        this.cost = cost;
        this.boostType = boostType;
        titleLabel.text = title;
        costLabel.text = cost.ToString();
        speechBubble.SetActive(false);
        UpdateAffordFeedback();
    }

    public void UpdateAffordFeedback()
    {
        boostButton.interactable = CurrencyManager.instance.GetCurrency(Currency.CAKE) >= cost;
        costLabel.color = CurrencyManager.instance.GetCurrency(Currency.CAKE) >= cost ? Color.white : Color.red;
    }

    public void CharacterButtonPress()
    {
        // Toggling the bubble also refreshes affordability, because the balance may have changed
        // since SetContent.
        speechBubble.SetActive(!speechBubble.activeSelf);
        UpdateAffordFeedback();
    }

    public void BoostButtonPress()
    {
        // The balance is rechecked at press time because the button state can be stale. On a
        // shortfall only the visuals are refreshed.
        if(CurrencyManager.instance.GetCurrency(Currency.CAKE) < cost)
        {
            UpdateAffordFeedback();
            return;
        }

        CurrencyManager.instance.SpendCurrency(Currency.CAKE, cost);

        switch(boostType)
        {
            case BoostType.MINE:
                IdleManager.instance.ApplyBoost();
                break;
        }

        Destroy(gameObject);
    }
}
