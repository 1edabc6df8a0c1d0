/*
 * Base for a slot that summarises a set of characters that a subclass provides. It shows "EMPTY"
 * with no portrait for none, the portrait and name for exactly one, and only the count for more.
 * The display is recomputed in Start and again every frame in Update, so subclasses just supply
 * the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public abstract class CharacterSlotUI : MonoBehaviour
{
    public Image                characterSprite;
    public TextMeshProUGUI      countLabel;
    
    protected Action<CharacterSpriteInfo> OnCharacterSelected;

    public void ShowHeroSelection()
    {
    }

    protected abstract List<Character> GetActiveCharacters();

    protected abstract List<Character> GetDisallowedChars();

    protected void RefreshSlot()
    {
        // Null entries are dropped first, so a list of [null, a] displays a alone.
        var chars = GetActiveCharacters().FindAll((x) => x != null);
        if (chars.Count == 0)
        {
            characterSprite.gameObject.SetActive(false);
            countLabel.text = "EMPTY";
        }
        else if (chars.Count == 1)
        {
            characterSprite.gameObject.SetActive(true);
            characterSprite.sprite = chars[0].spriteInfo.sprite;
            // The X scale is negated when xFlip is set, mirroring the portrait.
            characterSprite.transform.localScale = new Vector3(chars[0].spriteInfo.portraitScale * (chars[0].spriteInfo.xFlip ? -1 : 1),
                                                              chars[0].spriteInfo.portraitScale);
            countLabel.text = chars[0].displayName;
        }
        else
        {
            characterSprite.gameObject.SetActive(false);
            countLabel.text = chars.Count.ToString();
        }
    }

    private void Start()
    {
        RefreshSlot();
    }

    private void Update()
    {
        RefreshSlot();
    }
} // End of class
