/*
 * Shows one character's details and lets the player unlock or level them up. Show takes a
 * CharacterSnapshot of the character, fills the static labels, sets up each equipment slot button
 * with that snapshot and subscribes Refresh to equipment changes. Update redraws the stat labels
 * every frame from the snapshot. Refresh recomputes the stats and rewires the upgrade button as
 * either an unlock or a level-up purchase. Hide unsubscribes, destroys the view and refreshes the
 * character selection list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterBioUI : MonoBehaviour
{
    public GameObject parent;
    public GameObject levelPane;
    public GameObject maxLevelPane;
    public GameObject potionSlots;
    public Image characterSprite;
    public Text nameLabel;
    public Text descLabel;
    public Text levelLabel;
    public Text passiveLabel;
    public Text attackLabel;
    public Text healthLabel;
    public Text skillLabel;
    public Text luckLabel;
    public List<EquipmentSlotButton> buttons;
    public Button upgradeButton;
    public Text upgradeText;

    /// <summary>
    /// The displayed stats are read from this snapshot. Refresh calls DeriveStats on it so the
    /// labels follow upgrades and equipment.
    /// </summary>
    public CharacterSnapshot snapshot { get; private set; }

    public void Show(Character character)
    {
        snapshot = new CharacterSnapshot(character);
        nameLabel.text = snapshot.character.displayName;
        passiveLabel.text = snapshot.character.passiveDesc;
        attackLabel.gameObject.SetActive(true);
        healthLabel.gameObject.SetActive(true);
        skillLabel.gameObject.SetActive(true);
        luckLabel.gameObject.SetActive(true);

        attackLabel.text = "Attack: " + snapshot.damage;
        healthLabel.text = "Health: " + snapshot.maxHealth;
        skillLabel.text = "Luck: " + snapshot.luck;
        luckLabel.text = "Skill: " + snapshot.skill;

        descLabel.text = snapshot.character.description;
        characterSprite.sprite = character.spriteInfo.sprite;

        parent.SetActive(true);

        foreach(EquipmentSlotButton button in buttons)
        {
            button.Setup(snapshot);
        }

        // Listeners are cleared before adding so that repeated Show calls do not stack actions.
        // The Refresh call at the end of Show then replaces this listener.
        upgradeButton.onClick.RemoveAllListeners();
        upgradeButton.onClick.AddListener(() => {
            UpgradeManager.instance.Upgrade(character.shortCode);
            Refresh();
        });

        // Removing before adding keeps a single subscription from this method even when Show is
        // called more than once.
        UpgradeManager.instance.OnEquipmentChange -= Refresh;
        UpgradeManager.instance.OnEquipmentChange += Refresh;

        Refresh();
    }

    /// <summary>
    /// Polling every frame keeps the stat labels current between Refresh calls.
    /// </summary>
    void Update()
    {
        if(snapshot != null)
        {
            attackLabel.text = "Attack: " + snapshot.damage;
            healthLabel.text = "Health: " + snapshot.maxHealth;
            skillLabel.text = "Luck: " + snapshot.luck;
            luckLabel.text = "Skill: " + snapshot.skill;
            levelLabel.text = "Level: " + snapshot.upgradeLevel;
        }
    }

    public void Hide()
    {
        // Unsubscribing first stops equipment events from calling Refresh on a destroyed view.
        UpgradeManager.instance.OnEquipmentChange -= Refresh;
        Destroy(gameObject);
        UIManager.instance.characterSelection.Refresh();
    }

    void Refresh()
    {
        upgradeButton.onClick.RemoveAllListeners();
        snapshot.DeriveStats();

        // A locked character gets an unlock purchase priced from the character's cost, and an
        // unlocked one gets a level-up priced by UpgradeManager. In both cases the button is
        // enabled only when gold covers the price.
        if(CharacterManager.instance.GetCharacterState(snapshot.character.shortCode) == CharacterState.LOCKED)
        {
            upgradeButton.onClick.AddListener(() => {
                // The unlock result is passed to OnUnlock, which handles the follow-up display.
                CharacterManager.instance.UnlockCharacter(snapshot.character.shortCode, OnUnlock);
            });

            upgradeText.text = string.Format("Unlock ({0}g)", snapshot.character.cost);
            upgradeButton.interactable = CurrencyManager.instance.GetCurrency(Currency.GOLD) >= snapshot.character.cost;
        }
        else
        {
            upgradeButton.onClick.AddListener(() => {
                UpgradeManager.instance.Upgrade(snapshot.character.shortCode);
                Refresh();
            });

            int cost = UpgradeManager.instance.GetUpgradeCost(snapshot.character.shortCode);
            upgradeText.text = string.Format("Level Up ({0}g)", cost);
            upgradeButton.interactable = CurrencyManager.instance.GetCurrency(Currency.GOLD) >= cost;
        }

        // Exactly one pane is shown: the level pane below MaxLevel, or the max-level pane at or
        // above it.
        levelPane.SetActive((snapshot.upgradeLevel < CharacterManager.instance.MaxLevel));
        maxLevelPane.SetActive((snapshot.upgradeLevel >= CharacterManager.instance.MaxLevel));

        // The upgrade button replaces the potion slots when all three slots are filled or when the
        // upgrade level is 1; otherwise the slots are shown instead.
        bool showUpgrade = UpgradeManager.instance.SlotsFilled(snapshot.character.shortCode) == 3 || UpgradeManager.instance.GetUpgradeLevel(snapshot.character.shortCode) == 1;
        upgradeButton.gameObject.SetActive(showUpgrade);
        potionSlots.SetActive(!showUpgrade);
    }

    /// <summary>
    /// A successful unlock opens the hero unlock screen for this character. In either case the view
    /// and the selection list are refreshed.
    /// </summary>
    void OnUnlock(bool success)
    {
        if(success)
        {
            UIManager.instance.heroUnlockUI.SetContent(snapshot.character.shortCode);
            UIManager.instance.heroUnlockUI.SetState(true);
        }

        Refresh();
        UIManager.instance.characterSelection.Refresh();
    }
}
