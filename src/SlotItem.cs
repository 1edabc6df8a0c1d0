/*
 * Shows one hero card in a roster or party slot and lets the player drag it to another slot, tap
 * it for details, or revive the hero. Setup must run first. It stores the hero, subscribes to item
 * changes so the badge stays current, and calls Refresh, which asks the character manager whether
 * the card can be dragged and which sprite it shows. A drop on another slot is handed to that
 * Slot's RequestMove, after a confirmation popup when a party slot is involved and either hero is
 * busy. UpdateReviveFeedback drives the revive countdown, fee and button layers, and
 * ReviveButtonPress reuses its last value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlotItem : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler
{
    /// <summary>
    /// Set from outside; OnEndDrag and ResetPosition treat it as the card's home slot and read its
    /// partySlot and item.
    /// </summary>
    [HideInInspector]
    public Slot slot;

    public Image characterSprite;
    public GameObject lockedIcon;
    public GameObject notification;
    public GameObject reviveLayer;
    public Text reviveCountdown;
    public Image timerIcon;
    public Button reviveButton;
    public Text reviveCost;

    public GameObject proceedButtonPurchaseLayer;
    public GameObject proceedButtonAdvertLayer;

    public Character character;
    /// <summary>
    /// Whole seconds from the last UpdateReviveFeedback call; ReviveButtonPress prices the revive
    /// from this cached value.
    /// </summary>
    private int secondsRemaining;
    /// <summary>
    /// True only for a living, unlocked hero; set in Refresh and again after a revive.
    /// </summary>
    private bool canBeDragged;
    /// <summary>
    /// Set by any drag movement, even a blocked one, so OnPointerUp can tell a tap from the end of
    /// a drag.
    /// </summary>
    private bool dragging;
    /// <summary>
    /// Kept in a field so OnDestroy removes the same delegate that Setup added.
    /// </summary>
    private Action<string> OnItemChange;

    private const string POPUP_TITLE = "Move Hero";
    private const string POPUP_MINE_MSG = "{0} is currently working in the mines. Are you sure you want to move them?";
    private const string POPUP_POTION_MSG = "{0} is currently making potions in the alchemy lab. Are you sure you want to move them? This will cancel the potions they are making and return the materials and gold to you.";
    private const string POPUP_YES = "Yes";
    private const string POPUP_NO = "No";

    public void Setup(Character character)
    {
        this.character = character;
        characterSprite.sprite = character.spriteInfo.sprite;

        OnItemChange = item =>
        {
            UpdateNotification();
        };
        ItemManager.instance.OnItemChange += OnItemChange;

        Refresh();
    }

    public void Refresh()
    {
        CharacterState state = CharacterManager.instance.GetCharacterState(character.shortCode);
        bool alive = CharacterManager.instance.GetIsAlive(character.shortCode);
        canBeDragged = alive && state != CharacterState.LOCKED;

        reviveLayer.SetActive(!alive);
        // Locked heroes are drawn as a black silhouette next to the lock icon.
        characterSprite.color = (state == CharacterState.LOCKED) ? Color.black : Color.white;
        lockedIcon.SetActive(state == CharacterState.LOCKED);
        SetCharacterSprite(alive, state);
        UpdateNotification();
    }

    private void SetCharacterSprite(bool alive, CharacterState currentState)
    {
        // Each branch assigns the anchored position again, with -20 for the dead sprite and 0
        // otherwise, so switching sprites never keeps the previous branch's value.
        if (alive == false)
        {
            characterSprite.sprite = character.spriteInfo.deadSprite;
            characterSprite.rectTransform.anchoredPosition = characterSprite.rectTransform.anchoredPosition.CopyWithY(-20);
        }
        else
        {
            // Falls back to the normal sprite when no mining sprite is assigned.
            if (currentState == CharacterState.MINING && character.spriteInfo.miningSprite != null)
            {
                characterSprite.sprite = character.spriteInfo.miningSprite;
                characterSprite.rectTransform.anchoredPosition = characterSprite.rectTransform.anchoredPosition.CopyWithY(0);
            }
            else
            {
                characterSprite.sprite = character.spriteInfo.sprite;
                characterSprite.rectTransform.anchoredPosition = characterSprite.rectTransform.anchoredPosition.CopyWithY(0);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        dragging = true;
        if (canBeDragged == false) { return; }
        // Reparenting to the UI manager lifts the card out of its slot so it can follow the
        // pointer across the screen.
        transform.parent = UIManager.instance.transform;
        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (canBeDragged == false) { return; }
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        // Takes the first raycast hit that carries a Slot; hits without one become null and are
        // skipped.
        var raycastResults = results.Select(x => x.gameObject.GetComponent<Slot>());
        var droppedSlot = raycastResults.Where(x => x != null).FirstOrDefault();
        var characterManager = CharacterManager.instance;

        // A drop back on the card's own slot or on no slot sends it home.
        if (droppedSlot != null && droppedSlot != slot)
        {
            // An empty slot yields an empty code, which matches no hero in the lookups below.
            var targetCharacter = (droppedSlot.item == null || droppedSlot.item.character == null) ? string.Empty : droppedSlot.item.character.shortCode;
            var movingCharacter = (slot.item == null || slot.item.character == null) ? string.Empty : slot.item.character.shortCode;

            // A move that involves a locked hero in either slot is refused.
            if (characterManager.GetCharacters(CharacterState.LOCKED)
                .Find(x => x.shortCode == targetCharacter || x.shortCode == movingCharacter) != null)
            {
                ResetPosition();
                return;
            }

            // Only moves into or out of the party check for busy heroes; roster-to-roster moves go
            // straight through.
            if (slot.partySlot || droppedSlot.partySlot)
            {
                bool showPopup = false;
                string message = string.Empty;
                // The card is placed on the target before the popup, so it stays there while the
                // player decides; No sends it back through ResetPosition.
                transform.parent = droppedSlot.transform;

                // Mining is checked before potion making, so a pair with one of each shows only
                // the mining warning.
                if (characterManager.GetCharacters(CharacterState.MINING)
                    .Find(x => x.shortCode == targetCharacter || x.shortCode == movingCharacter) != null)
                {
                    // Names the moving hero if it is the one mining, otherwise the hero in the
                    // target slot.
                    string dudeMining = (characterManager.GetCharacterState(movingCharacter) == CharacterState.MINING) ? movingCharacter : targetCharacter;
                    message = string.Format(POPUP_MINE_MSG, characterManager.GetCharacter(dudeMining).displayName);
                    showPopup = true;
                }
                else if (characterManager.GetCharacters(CharacterState.MAKING_POTIONS)
                    .Find(x => x.shortCode == targetCharacter || x.shortCode == movingCharacter) != null)
                {
                    string dudeMixing = (characterManager.GetCharacterState(movingCharacter) == CharacterState.MAKING_POTIONS) ? movingCharacter : targetCharacter;
                    message = string.Format(POPUP_POTION_MSG, characterManager.GetCharacter(dudeMixing).displayName);
                    showPopup = true;
                }
                
                if (showPopup)
                {
                    UIManager.instance.popup.Show(POPUP_TITLE, message,
                        new PopupAction(POPUP_YES, () =>
                        {
                            droppedSlot.RequestMove(this);
                            UIManager.instance.characterSelection.Refresh();
                        }, true),
                        new PopupAction(POPUP_NO, () =>
                        {
                            ResetPosition();
                        }, true));
                }
                else
                {
                    droppedSlot.RequestMove(this);
                }
            }
            else
            {
                droppedSlot.RequestMove(this); //Request that the Slot we dropped onto becomes our new parent.
            }
        }
        else
        {
            ResetPosition();
        }
    }

    public void ResetPosition()
    {
        // A zero local position centres the card in its home slot; refused drops and the popup's
        // No action end here.
        transform.parent = slot.transform;
        transform.localPosition = Vector2.zero;
    }

    private void OnDestroy()
    {
        ItemManager.instance.OnItemChange -= OnItemChange;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Only a release without dragging counts as a tap: locked heroes open the unlock panel,
        // others the bio panel.
        if (dragging == false)
        {
            if (CharacterManager.instance.GetCharacterState(character.shortCode) == CharacterState.LOCKED)
            {
                UIManager.instance.heroUnlockUI.SetContent(character.shortCode);
                UIManager.instance.heroUnlockUI.SetState(true);
            }
            else
            {
                UIManager.instance.characterInfo.Show(character);
            }
        }
        // Cleared on every release so the next press starts out as a tap.
        dragging = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void UpdateReviveFeedback(double secondsRemaining)
    {
        // The double parameter shadows the field; the field keeps the truncated whole seconds that
        // the fee is based on.
        this.secondsRemaining = (int)secondsRemaining;
        if (secondsRemaining > 0)
        {
            string timeString;
            // Thresholds are strict, so 3600 seconds shows as 60m 0s and 60 seconds as 60s; 90061
            // seconds gives 1d, and 90061 % 86400 = 3661 gives 1h, so 1d 1h.
            if (secondsRemaining > (60 * 60 * 24))
            {
                timeString = ((int)(secondsRemaining / (60 * 60 * 24))) + "d";
                timeString += " " + ((int)((secondsRemaining % (60 * 60 * 24)) / (60 * 60))) + "h";
            }
            else if (secondsRemaining > (60 * 60))
            {
                timeString = ((int)(secondsRemaining / (60 * 60))) + "h";
                timeString += " " + ((int)((secondsRemaining % (60 * 60)) / 60)) + "m";
            }
            else if (secondsRemaining > 60)
            {
                timeString = ((int)(secondsRemaining / 60)) + "m";
                timeString += " " + ((int)(secondsRemaining % 60)) + "s";
            }
            else
            {
                timeString = ((int)secondsRemaining) + "s";
            }
            reviveCountdown.text = timeString;
            timerIcon.gameObject.SetActive(true);
            reviveCountdown.gameObject.SetActive(true);

            int reviveFee = GetReviveFee(this.secondsRemaining);
            // When cake is short, the advert layer is offered unless the advert manager reports
            // too many ad offers; either way the cost turns red.
            if (reviveFee > CurrencyManager.instance.GetCurrency(Currency.CAKE))
            {
                if (AdvertManager.instance.CheckTooManyAdOffers())
                {
                    proceedButtonPurchaseLayer.SetActive(true);
                    proceedButtonAdvertLayer.SetActive(false);
                    reviveCost.color = Color.red;
                }
                else
                {
                    proceedButtonPurchaseLayer.SetActive(false);
                    proceedButtonAdvertLayer.SetActive(true);
                    reviveCost.color = Color.red;
                }
            }
            else
            {
                proceedButtonPurchaseLayer.SetActive(true);
                proceedButtonAdvertLayer.SetActive(false);
                reviveCost.color = Color.white;
            }

            reviveCost.text = reviveFee.ToString();
        }
        else
        {
            // With the timer done the revive is free, so the countdown and timer icon are hidden
            // and the purchase layer is shown.
            reviveCost.text = "Free";
            timerIcon.gameObject.SetActive(false);
            reviveCountdown.gameObject.SetActive(false);

            proceedButtonPurchaseLayer.SetActive(true);
            proceedButtonAdvertLayer.SetActive(false);
        }
    }

    private int GetReviveFee(int secondsRemaining)
    {
        // Any unfinished timer costs at least 1 cake, even when the hero's reviveCost is zero or
        // negative.
        if (secondsRemaining <= 0) return 0;
        return Mathf.Max(1, character.reviveCost);
    }

    public void ReviveButtonPress()
    {
        // Priced from the cached secondsRemaining, so the cost depends on the last
        // UpdateReviveFeedback call.
        int cost = GetReviveFee(secondsRemaining);
        if (cost <= CurrencyManager.instance.GetCurrency(Currency.CAKE))
        {
            // The state is read before reviving so the sprite matches it, e.g. the mining sprite
            // for a hero still marked as mining.
            var oldState = CharacterManager.instance.GetCharacterState(character.shortCode);
            CharacterManager.instance.SetIsAlive(character.shortCode, true);
            PartyController.instance.ReviveCharacter(character);
            SessionManager.instance.UpdateContinueButtonLabel();
            reviveLayer.SetActive(false);
            SetCharacterSprite(true, oldState);
            UIManager.instance.characterSelection.OnReviveCharacter();
            canBeDragged = true;

            // Cake is spent only after the hero, party, session label and selection UI have been
            // updated.
            CurrencyManager.instance.SpendCurrency(Currency.CAKE, cost);
            var options = new Dictionary<string, object>();
            options.Add("heroName", character.shortCode);
            Telemetry.Telemetry.SendTelemetry("hero_revived", "1", options);
        }
        else if (!AdvertManager.instance.CheckTooManyAdOffers())
        {
            // Not enough cake: while ad offers are still allowed, an advert for the low-cake
            // trigger is offered instead.
            int amount;
            AdvertManager.RewardType rewardType;
            Item item;
            AdvertManager.instance.GetReward(AdvertManager.TriggerSource.TOWN_CURENCY_CAKE_LOW, out rewardType, out amount, out item);

            // The completion callback only restores the purchase layer and the white cost; the
            // player must press revive again.
            UIManager.instance.advertsUI.ShowAdvertOffer(rewardType, amount, item, () =>
            {
                reviveCost.color = Color.white;
                proceedButtonPurchaseLayer.SetActive(true);
                proceedButtonAdvertLayer.SetActive(false);
            });
        }
    }

    private void UpdateNotification()
    {
        // The badge follows IsNoteworthy and is checked again on Refresh and on every item change.
        notification.SetActive(CharacterManager.instance.IsNoteworthy(character.shortCode));
    }
}
