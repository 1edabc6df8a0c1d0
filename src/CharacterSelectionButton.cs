/*
 * Fills one roster button with a character's portrait, name and passive-ability name, and wires
 * its buttons. When enabled, selecting passes the character to the supplied action and the upgrade
 * button opens the character info screen. When disabled, only the selection button is made
 * non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterSelectionButton : MonoBehaviour
{
    public Image                    characterImage;
    public TextMeshProUGUI          characterName;
    public TextMeshProUGUI          passiveAbility;
    public Button                   selectionButton;
    public Button                   upgradeButton;

    public void Setup(bool enabled, Character character, System.Action<Character> selectAction)
    {
        characterImage.sprite = character.spriteInfo.sprite;

        // A negative X mirrors the portrait when xFlip is set; the two-argument constructor leaves
        // Z at zero.
        characterImage.transform.localScale = new Vector3(character.spriteInfo.portraitScale * (character.spriteInfo.xFlip ? -1 : 1),
                                                          character.spriteInfo.portraitScale);
        characterName.text = character.displayName;
        passiveAbility.text = character.passiveAbilityModule.playerFacingName;
        if (enabled)
        {
            // AddListener appends, so each Setup call adds another handler to the same buttons.
            selectionButton.onClick.AddListener(() => { selectAction(character); });
            upgradeButton.onClick.AddListener(() => { UIManager.instance.characterInfo.Show(character); });
        }
        else
        {
            selectionButton.interactable = false;
        }
    }
}
