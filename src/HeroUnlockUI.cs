/*
 * Fills an unlock panel for one character looked up by key, showing its name, icon, passive text,
 * bio and gold cost. The unlock button is enabled only when the player's gold covers that cost. A
 * click asks CharacterManager to unlock the character and reports back to OnUnlock, which plays a
 * jingle and refreshes the character selection on success. SetState shows or hides the panel's
 * parent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroUnlockUI : MonoBehaviour
{
    public Image characterIcon;
    public Text characterName;
    public Text characterBenefit;
    public Text characterBio;
    public Button button;
    public Text buttonText;
    public AudioSource jingle;
    public GameObject parent;

    public void SetContent(string characterKey)
    {
        Character character = CharacterManager.instance.GetCharacter(characterKey);

        if (character == null)
            return;

        characterName.text = character.displayName;
        characterIcon.sprite = character.spriteInfo.sprite;
        characterBenefit.text = character.passiveDesc;
        characterBio.text = character.description;
        // Clearing listeners first stops repeated SetContent calls from stacking several unlock
        // requests on one click.
        button.onClick.RemoveAllListeners();
        buttonText.text = string.Format("Unlock ({0}g)", character.cost);

        int gold = CurrencyManager.instance.GetCurrency(Currency.GOLD);

        // Gold is read once here, so the button state only changes when SetContent runs again; for
        // example, a cost of 100 with exactly 100 gold enables it.
        if (gold >= character.cost)
        {
            button.interactable = true;
            button.onClick.AddListener(() => CharacterManager.instance.UnlockCharacter(character.shortCode, OnUnlock));
        }
        else
        {
            button.interactable = false;
        }
    }

    void OnUnlock(bool success)
    {
        if (success)
        {
            jingle.Play();
            UIManager.instance.characterSelection.Refresh();
        }
    }

    public void CloseButtonPress()
    {
        SetState(false);
    }

    public void SetState(bool show)
    {
        parent.SetActive(show);
    }
}
