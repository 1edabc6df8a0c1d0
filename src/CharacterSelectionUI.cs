/*
 * Builds the party-selection screen. Show creates one slot per unlocked party position and one per
 * roster character plus a trailing empty slot, then starts a coroutine that updates revive
 * countdowns once a second. Party slots write changes to CharacterManager and call OnPartyChange,
 * which sets the continue button and the revive warning. Hide stops the coroutine, respawns and
 * idles the party, restores the HUD buttons and destroys the screen one second later, leaving time
 * for the hide animation. allSlots is rebuilt on each Show and is read by Refresh and the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class CharacterSelectionUI : MonoBehaviour
{
    public GameObject   slotPrefab;
    public GameObject   reviveWarning;

    [SerializeField]
    private GameObject  selectionParent;
    [SerializeField]
    private Transform   partyAnchor;
    [SerializeField]
    private Transform   rosterAnchorRow1;
    [SerializeField]
    private Transform   rosterAnchorRow2;
    [SerializeField]
    private Button      continueButton;

    public Animator     animator;

    private List<Slot>  allSlots;

    public void Show()
    {
        var characterManager = CharacterManager.instance;

        allSlots = new List<Slot>();

        var partyChars = characterManager.GetCharacters(CharacterState.IN_PARTY);

        // Party slots are made from the highest position down to 0; i is copied into index so that
        // each callback keeps its own position.
        for (var i = characterManager.PartySlotsUnlocked - 1; i >= 0; --i)
        {
            var index = i;
            var slot = Instantiate(slotPrefab, partyAnchor).GetComponent<Slot>();
            allSlots.Add(slot);

            // Find runs at once inside this iteration, so it sees the current i; a position with
            // no member yields null and an empty slot.
            var character = partyChars.Find((x) => characterManager.GetPartyPosition(x.shortCode) == i);
            slot.Setup(true, character, (key) =>
            {
                CharacterManager.instance.SetPartyMember(index, key);
                OnPartyChange();
            });
        }

        var rosterChars = CharacterManager.instance.GetCharacters(
                                                                CharacterState.IDLE,
                                                                CharacterState.LOCKED,
                                                                CharacterState.MAKING_POTIONS,
                                                                CharacterState.MINING).ToList();
        // The roster is ordered by ascending cost.
        rosterChars.Sort((a, b) => a.cost.CompareTo(b.cost));

        // The loop runs one past the count, so the last slot gets null and stays empty. Odd
        // indices go to row 1 and even ones to row 2: with three characters, 0 and 2 land in row 2
        // and 1 and the empty slot 3 land in row 1.
        for (var i = 0; i < rosterChars.Count + 1; ++i)
        {
            var index = i;
            Slot slot;
            if (i % 2 != 0)
                slot = Instantiate(slotPrefab, rosterAnchorRow1).GetComponent<Slot>();
            else 
                slot = Instantiate(slotPrefab, rosterAnchorRow2).GetComponent<Slot>();

            allSlots.Add(slot);

            Character character = rosterChars.Count > i ? rosterChars[i] : null;
            slot.Setup(false, character, null);
        }

        selectionParent.SetActive(true);
        // Only the text is set here; the warning's visibility is toggled by OnPartyChange and
        // OnReviveCharacter.
        if (CharacterManager.instance.CheckAnyCharacterInPartyDead())
            reviveWarning.GetComponent<Text>().text = "Revive or remove dead characters to continue";
        else
            reviveWarning.GetComponent<Text>().text = "Drag characters into your party";

        UIManager.instance.gameHudui.ToggleGatchaButton(false);
        UIManager.instance.gameHudui.ToggleAdverstButton(false);

        // Started by name so that Hide can stop it with the same string.
        StartCoroutine("SlotReviveUpdater");

        animator.SetTrigger("show");
    }

    public void Hide()
    {
        TownManager.instance.AllowClickingBuildings();

        StopCoroutine("SlotReviveUpdater");
        SessionManager.instance.partyController.RespawnCharacters();
        
        SessionManager.instance.partyController.Idle();
        SessionManager.instance.partyController.ToggleHealthUI(false);
        SessionManager.instance.townManager.UpdateDisplayedNotifications();
        SessionManager.instance.UpdateContinueButtonLabel();

        animator.SetTrigger("hide");
        TownManager.instance.InititaliseAdvertProvider();

        UIManager.instance.gameHudui.ToggleGatchaButton(true);
        
        Destroy(gameObject, 1);
    }

    public void OnPartyChange()
    {
        // Continue needs at least one party member.
        continueButton.interactable = CharacterManager.instance.GetCharacters(CharacterState.IN_PARTY).Count > 0;
        // The warning shows while any party member is not alive.
        reviveWarning.SetActive(CharacterManager.instance.GetCharacters(CharacterState.IN_PARTY).Where(x => CharacterManager.instance.GetIsAlive(x.shortCode) == false).Count() > 0);
    }

    public void OnReviveCharacter()
    {
        reviveWarning.SetActive(CharacterManager.instance.CheckAnyCharacterInPartyDead());
    }

    public void Refresh()
    {
        // Slots with no item are skipped; allSlots must already have been built by Show.
        foreach (var slot in allSlots)
        {
            if (slot.item != null)
                slot.item.Refresh();
        }
    }

    private IEnumerator SlotReviveUpdater()
    {
        while (true)
        {
            foreach (var slot in allSlots)
            {
                // Only slots whose character is not alive get a countdown update.
                if (slot.item != null && !CharacterManager.instance.GetIsAlive(slot.item.character.shortCode))
                {
                    var time = CharacterManager.instance.GetReviveTimeRemaining(slot.item.character);
                    slot.item.UpdateReviveFeedback(time);
                }
            }

            // Repeats once a second until Hide stops it.
            yield return new WaitForSeconds(1);
        }
    }
} // End of class
