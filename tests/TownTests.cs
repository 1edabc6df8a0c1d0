/*
 * Tests the town of a returning player: castle levels and what they open, the barracks party,
 * locked, mining and dead heroes, and hero upgrades paid with gold and potions. InTown gives each
 * test the same start: a second launch of one save folder with the Facebook prompt skipped, then
 * the chosen castle level and gold balance. Tests act through Play clicks and drags or call the
 * managers directly. They then read states, gold and levels back from CharacterManager,
 * UpgradeManager, BuildingManager and CurrencyManager.
 */
using System.Linq;
using Xunit;

// The castle and the barracks of a returning player: castle levels, the party, reviving, hero upgrades and potions.
public class TownTests
{
    // A returning player (the intro run begun once) in town, the castle at that level, with that much gold.
    static void InTown(int gold, int castleLevel = 0)
    {
        // Starting twice on the same folder makes a returning player. Castle levels are raised
        // before the gold is granted, so each test begins with exactly the gold it names.
        var folder = Play.StartGame();
        Play.StartGame(folder);
        Play.Do("click FacebookSkipButton", "wait 0.5");
        for (int i = 0; i < castleLevel; i++) BuildingManager.instance.Upgrade(true);
        if (gold > 0) CurrencyManager.instance.EarnCurrency(Currency.GOLD, gold, "test");
    }

    static int Gold { get { return CurrencyManager.instance.GetCurrency(Currency.GOLD); } }

    static CharacterState State(string hero) { return CharacterManager.instance.GetCharacterState(hero); }

    /// <summary>
    /// Short codes of the active party in order, for checks such as knight then cleric.
    /// </summary>
    static string[] Party() { return PartyController.instance.GetActiveParty().Select(x => x.snapshot.character.shortCode).ToArray(); }

    /// <summary>
    /// With 100 gold, two castle levels spend it all: the first costs 25, as the dialog shows, so
    /// the second costs 75. Level 2 opens a third party slot and the alchemy lab, and the castle
    /// notification that was showing goes away.
    /// </summary>
    [Fact]
    public void TheCastleLevelsUpForGoldAndOpensTheAlchemyLab()
    {
        InTown(100);
        Play.Do("click AlchemyLab", "wait 0.5");
        Assert.True(Play.Shows("Alchemy Lab (locked)"));
        Assert.True(TownManager.instance.castleNotification.activeSelf);

        Play.Do("click OK", "click Castle", "wait 1", "click KingButton", "wait 0.5");
        Assert.True(Play.Shows("Cost: 25 gold"));
        Play.Do("click Upgrade", "wait 0.5", "click KingButton", "wait 0.5", "click Upgrade", "wait 0.5");
        Assert.Equal(2, BuildingManager.instance.CurrentLevel);
        Assert.Equal(0, Gold);
        Assert.Equal(3, CharacterManager.instance.PartySlotsUnlocked);

        Play.Do("click CastleBackButton", "call CastleBuildingUI.IsHidden", "wait 1");
        Assert.False(TownManager.instance.alchemyLock.activeSelf);
        Assert.False(TownManager.instance.castleNotification.activeSelf);
        Play.Do("click AlchemyLab", "wait 1");
        Assert.False(Play.Shows("(locked)"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CraftingBuildingUI>());
    }

    /// <summary>
    /// 20 gold is short of the 25 the first level costs, so the level and the balance stay
    /// unchanged. Adding 530 makes 550, and four level-ups spend exactly that, leaving level 4, a
    /// hero cap of 15 and the ultra attack on. Since the first two levels cost 100, levels three
    /// and four cost 450 together.
    /// </summary>
    [Fact]
    public void TheCastleRefusesAnUpgradeWithoutGoldAndStopsAtItsLastLevel()
    {
        InTown(20);
        Play.Do("click Castle", "wait 1", "click KingButton", "wait 0.5", "click Upgrade", "wait 0.5");
        Assert.Equal(0, BuildingManager.instance.CurrentLevel);
        Assert.Equal(20, Gold);

        // The castle's pane: each level bought shows what it opened; the last one brings the ultra attack
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, 530, "test");
        Play.Do("click Cancel", "click CastleLevelButton", "wait 0.5");
        Assert.Equal("Level Up ($25)", UIManager.instance.buildingPane.buyText.text);
        for (int i = 0; i < 4; i++) Play.Do("click LevelUpButton", "wait 0.2");
        Assert.Equal(4, BuildingManager.instance.CurrentLevel);
        Assert.Equal(0, Gold);
        Assert.True(Play.Shows("- Mine, hero level cap +5"));
        // At the last level the pane shows no next level, and the king's upgrade offers nothing
        // more.
        Assert.Equal("Max Level Reached", UIManager.instance.buildingPane.nextLevelLabel.text);
        Assert.Equal(15, CharacterManager.instance.MaxLevel);
        Assert.True(SaveManager.instance.GetUltraEnabled());

        Play.Do("click BuildingPaneCloseButton", "click KingButton", "wait 0.5");
        Assert.True(Play.Shows("No More Upgrades"));
    }

    /// <summary>
    /// At castle level 1, dragging the cleric onto the party slot puts it at position 1 and sends
    /// the ranger back to idle. Knight then cleric stays the party through a run started from the
    /// world map.
    /// </summary>
    [Fact]
    public void AHeroDraggedIntoThePartyRunsTheNextQuest()
    {
        InTown(0, 1);
        Play.Do("click Barracks", "wait 0.5", "drag Panels/cleric PartyAnchor/Slot", "wait 0.5");
        Assert.Equal(CharacterState.IN_PARTY, State("cleric"));
        Assert.Equal(1, CharacterManager.instance.GetPartyPosition("cleric"));
        Assert.Equal(CharacterState.IDLE, State("ranger"));

        Play.Do("click BarracksDoneButton", "wait 1.5");
        Assert.Equal(new[] { "knight", "cleric" }, Party());
        Play.Do("click StartQuestButton", "wait 0.5", "click Run_intro", "wait 0.5", "click StartRunButton", "wait 4");
        Assert.Equal(SessionManager.GameStatus.IN_PLAY, SessionManager.instance.currentGameStatus);
        Assert.Equal(new[] { "knight", "cleric" }, Party());
    }

    /// <summary>
    /// With the castle at level 3 and the cleric put in mine slot 0, the locked rogue dropped on
    /// the party is refused and the ranger keeps its place.
    /// </summary>
    [Fact]
    public void LockedAndBusyHeroesAreNotMovedUnasked()
    {
        InTown(40, 3);
        IdleManager.instance.SetSlot(0, "cleric");
        Play.Do("click Barracks", "wait 0.5", "drag Panels/rogue PartyAnchor/Slot", "wait 0.5");
        Assert.Equal(CharacterState.LOCKED, State("rogue"));
        Assert.Equal(CharacterState.IN_PARTY, State("ranger"));

        // A miner asks first: No leaves it in the mine, Yes brings it to the party and out of the mine
        Play.Do("drag Panels/cleric_mining PartyAnchor/Slot", "wait 0.5");
        Assert.True(Play.Shows("Sister Alma is currently working in the mines"));
        Play.Do("click No", "wait 0.5");
        Assert.Equal(CharacterState.MINING, State("cleric"));
        // Answering Yes moves the cleric into the party and empties mine slot 0, whose characterId
        // becomes the empty string.
        Play.Do("drag Panels/cleric_mining PartyAnchor/Slot", "wait 0.5", "click Yes", "wait 0.5");
        Assert.Equal(CharacterState.IN_PARTY, State("cleric"));
        Assert.Equal(string.Empty, IdleManager.instance.slots[0].characterId);

        // A locked hero is bought for its cost, not before the gold is there
        Play.Do("click Panels/rogue", "wait 0.5", "click UnlockHeroButton", "wait 0.5");
        // The unlock costs 50 gold. With 40 the rogue stays locked; after 10 more it becomes idle
        // and the balance drops to 0.
        Assert.True(Play.Shows("Unlock (50g)"));
        Assert.Equal(CharacterState.LOCKED, State("rogue"));
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, 10, "test");
        Play.Do("click HeroUnlockCloseButton", "click Panels/rogue", "wait 0.5", "click UnlockHeroButton", "wait 0.5");
        Assert.Equal(CharacterState.IDLE, State("rogue"));
        Assert.Equal(0, Gold);
    }

    /// <summary>
    /// The knight is killed directly, and the barracks then block leaving with the revive message.
    /// The remaining time is read right after, so it lies between 25 and 30 seconds. The label may
    /// show that value truncated or one more second, since a second can tick in between.
    /// </summary>
    [Fact]
    public void ADeadHeroCountsDownAndIsRevivedForCake()
    {
        InTown(0, 1);
        CharacterManager.instance.SetIsAlive("knight", false);
        Play.Do("click Barracks", "wait 1.5");
        Assert.True(Play.Shows("Revive or remove dead characters to continue"));
        var remaining = CharacterManager.instance.GetReviveTimeRemaining(CharacterManager.instance.GetCharacter("knight"));
        Assert.InRange(remaining, 25, 30);
        Assert.True(Play.Shows((int)remaining + "s") || Play.Shows((int)remaining + 1 + "s"));
        // A countdown that ran out shows the revive free; a new one shows its time again
        var knightSlot = UnityEngine.Object.FindObjectsOfType<SlotItem>().Single(x => x.character != null && x.character.shortCode == "knight");
        // Feeding zero seconds hides the countdown. The wait lets the slot refresh from the real
        // remaining time, which shows the countdown again.
        knightSlot.UpdateReviveFeedback(0);
        Assert.False(knightSlot.reviveCountdown.gameObject.activeInHierarchy);
        Play.Do("wait 1.5");
        Assert.True(knightSlot.reviveCountdown.gameObject.activeInHierarchy);

        // Short of cake (the knight's revive costs 2) it stays dead
        CurrencyManager.instance.SpendCurrency(Currency.CAKE, CurrencyManager.instance.GetCurrency(Currency.CAKE) - 1);
        Play.Do("click ReviveButton", "wait 0.5");
        Assert.False(CharacterManager.instance.GetIsAlive("knight"));
        Assert.Equal(1, CurrencyManager.instance.GetCurrency(Currency.CAKE));

        CurrencyManager.instance.EarnCurrency(Currency.CAKE, 1, "test");
        // The failed revive leaves an advert offer open, which is closed before the second try.
        // With 2 cake the revive spends both, and the knight rejoins the ranger in the party.
        Play.Do("click AdvertCloseButton", "click ReviveButton", "wait 0.5");
        Assert.True(CharacterManager.instance.GetIsAlive("knight"));
        Assert.Equal(0, CurrencyManager.instance.GetCurrency(Currency.CAKE));
        Play.Do("click BarracksDoneButton", "wait 1.5");
        Assert.True(Play.Shows("Start Quest"));
        Assert.Equal(new[] { "knight", "ranger" }, Party());
    }

    /// <summary>
    /// At castle level 1 with 100 gold, the first level-up costs 20 and raises the knight's attack
    /// from 30 to 40, leaving 80. Filling all three potion slots makes the next level cost 61 gold.
    /// That level raises attack to 50 and the upgrade level to 3, and empties the slots, so the
    /// potions are used up.
    /// </summary>
    [Fact]
    public void AnUpgradedHeroHitsHarderAndLevelsAgainOnPotions()
    {
        InTown(100, 1);
        Play.Do("click Barracks", "wait 0.5", "click Panels/knight", "wait 0.5");
        Assert.True(Play.Shows("Attack: 30") && Play.Shows("Level Up (20g)"));
        Play.Do("click UpgradeHeroButton", "wait 0.5");
        Assert.True(Play.Shows("Attack: 40"));
        Assert.Equal(80, Gold);

        foreach (var potion in new[] { "red_potion", "yellow_potion", "blue_potion" }) ItemManager.instance.GiftItem(potion, 1);
        // Each potion is picked by its display name, quoted because it holds a space. The gifted
        // potion leaves the bag once it fills the slot.
        Play.Do("click AddPotion0", "wait 0.5", "click \"Red Potion\"", "wait 0.5");
        Assert.Equal("red_potion", UpgradeManager.instance.GetSlot("knight", 0).shortCode);
        Assert.Equal(0, ItemManager.instance.GetItemCount("red_potion"));
        // The filled slot stays, to be opened again
        Assert.NotNull(Commands.Find("AddPotion0"));
        Play.Do("click AddPotion1", "wait 0.5", "click \"Yellow Potion\"", "wait 0.5",
            "click AddPotion2", "wait 0.5", "click \"Blue Potion\"", "wait 0.5");
        Assert.True(Play.Shows("Level Up (61g)"));
        Play.Do("click UpgradeHeroButton", "wait 0.5");
        Assert.True(Play.Shows("Attack: 50"));
        Assert.Equal(3, UpgradeManager.instance.GetUpgradeLevel("knight"));
        Assert.Null(UpgradeManager.instance.GetSlot("knight", 0));

        Play.Do("click HeroInfoCloseButton", "click BarracksDoneButton", "wait 1.5");
        // The first party member's snapshot carries the new attack as its damage for the run.
        Assert.Equal(50, PartyController.instance.GetActiveParty()[0].snapshot.damage);
    }

    /// <summary>
    /// With 19 gold the knight stays at level 1, because the first level-up costs 20. After 1000
    /// more, the locked rogue still cannot be upgraded and the knight reaches level 2 for 20. A
    /// second try without potions changes nothing, so 999 gold remains.
    /// </summary>
    [Fact]
    public void UpgradesNeedGoldThenPotionsAndStopAtTheLevelCap()
    {
        InTown(19);
        var upgrades = UpgradeManager.instance;
        upgrades.Upgrade("knight");
        Assert.Equal(1, upgrades.GetUpgradeLevel("knight"));
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, 1000, "test");
        upgrades.Upgrade("rogue");
        Assert.Equal(1, upgrades.GetUpgradeLevel("rogue"));
        for (int i = 0; i < 2; i++) upgrades.Upgrade("knight");
        Assert.Equal(2, upgrades.GetUpgradeLevel("knight"));
        Assert.Equal(999, Gold);

        // A potion goes in only from the bag, and comes back out to it; the phoenix takes two a slot
        upgrades.SetSlot("knight", 0, "red_potion");
        // The bag holds no red potion yet, so the slot stays empty. Setting null puts a slotted
        // potion back into the bag. The phoenix needs two red potions for one slot, so a single
        // potion is refused.
        Assert.Null(upgrades.GetSlot("knight", 0));
        ItemManager.instance.GiftItem("red_potion", 1);
        upgrades.SetSlot("knight", 0, "red_potion");
        upgrades.SetSlot("knight", 0, null);
        Assert.Null(upgrades.GetSlot("knight", 0));
        Assert.Equal(1, ItemManager.instance.GetItemCount("red_potion"));
        Assert.Equal(2, upgrades.GetPotionRequirement("phoenix", "red_potion"));
        upgrades.SetSlot("phoenix", 0, "red_potion");
        Assert.Null(upgrades.GetSlot("phoenix", 0));

        // Five rounds each gift and slot all three potions before upgrading. At castle level 0 the
        // cap is 5, so only the first three rounds raise the knight from 2, and the last two leave
        // it at 5.
        for (int level = 2; level < 7; level++)
        {
            foreach (var potion in new[] { "red_potion", "yellow_potion", "blue_potion" }) ItemManager.instance.GiftItem(potion, 1);
            for (int slot = 0; slot < 3; slot++) upgrades.SetSlot("knight", slot, new[] { "red_potion", "yellow_potion", "blue_potion" }[slot]);
            upgrades.Upgrade("knight");
        }
        Assert.Equal(5, upgrades.GetUpgradeLevel("knight"));
        Assert.Equal(5, CharacterManager.instance.MaxLevel);
    }
}
