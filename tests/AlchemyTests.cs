using System.Linq;
using Xunit;

// The alchemy lab of a returning player: tables fixed for gold, heroes brewing potions from ingredients, collecting and cancelling.
public class AlchemyTests
{
    // A returning player in town with that much gold (earned), the castle raised (paid) to the level that opens the lab,
    // and those herbs found (given as drops are).
    static string InTown(int gold, int herbs)
    {
        var folder = Play.StartGame();
        Play.StartGame(folder);
        Play.Do("click FacebookSkipButton", "wait 0.5");
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, gold + 100, "test");
        Play.Do("call BuildingManager.Upgrade false", "call BuildingManager.Upgrade false", "wait 0.5");
        if (herbs > 0) ItemManager.instance.GiftItem("herb", herbs);
        return folder;
    }

    // A free hero (the only one: Sister Alma) is set to brew the red potion on the first table; the amount is left to the caller.
    static void ChooseRedPotion()
    {
        Play.Do("click AddButton", "wait 0.2", "click HeroSelectDoneButton", "click \"Red Potion\"", "wait 0.2");
    }

    static int Gold { get { return CurrencyManager.instance.GetCurrency(Currency.GOLD); } }

    static int Count(string item) { return ItemManager.instance.GetItemCount(item); }

    static CraftingSlot Table(int slot) { return CraftingManager.instance.slots[slot]; }

    // The brew on the table began that many seconds earlier (the timers run on the real clock).
    static void Age(int slot, double seconds)
    {
        var info = Table(slot).craftingInfo;
        info.startTime = info.startTime.AddSeconds(-seconds);
    }

    [Fact]
    public void AHeroBrewsTwoPotionsThatAreCollectedIntoTheBagAndAnotherBrewIsCancelled()
    {
        var folder = InTown(100, 6);
        Play.Do("click AlchemyLab", "wait 1", "click FixButton", "wait 0.2");
        Assert.True(Play.Shows("Cost: 60 gold"));
        Play.Do("click MultiOptionPopup/Fix", "wait 0.2");
        Assert.Equal(40, Gold);
        Assert.Equal(CraftingSlotState.EMPTY, Table(1).state);
        Assert.Equal("0/2", UIManager.instance.craftingUi.characterAssignCount.text);

        ChooseRedPotion();
        Play.Do("click PlusButton", "wait 0.2");
        Assert.Equal("2", UIManager.instance.craftingUi.selectedBlueprint.itemAmount.text);
        Play.Do("click BrewButton", "wait 0.5");
        Assert.Equal(2, Count("herb"));
        Assert.Equal(30, Gold);
        Assert.Equal(CharacterState.MAKING_POTIONS, CharacterManager.instance.GetCharacterState("cleric"));
        Assert.Equal("1/2", UIManager.instance.craftingUi.characterAssignCount.text);
        Assert.True(Play.Shows("x2"));

        // The brew goes on while the game is closed; once the potions are done, the town points at the lab
        Play.StartGame(folder);
        Play.Do("click FacebookSkipButton", "wait 0.5");
        Assert.Equal(CraftingSlotState.ACTIVE, Table(0).state);
        Assert.False(TownManager.instance.alchemyNotification.activeSelf);
        Age(0, 2 * 9 + 0.5);
        Play.Do("wait 0.2");
        Assert.True(TownManager.instance.alchemyNotification.activeSelf);

        Play.Do("click AlchemyLab", "wait 1", "click CollectButton", "wait 0.2");
        Assert.Equal(2, Count("red_potion"));
        Assert.Equal(2, Count("herb"));
        Assert.Equal(30, Gold);
        Assert.Equal(CharacterState.IDLE, CharacterManager.instance.GetCharacterState("cleric"));

        ChooseRedPotion();
        Play.Do("click BrewButton", "wait 0.2");
        Assert.Equal(0, Count("herb"));
        Play.Do("click CancelButton", "wait 0.2", "click MultiOptionPopup/Yes", "wait 0.2");
        Assert.Equal(2, Count("herb"));
        Assert.Equal(30, Gold);
        Assert.Equal(CraftingSlotState.EMPTY, Table(0).state);

        // Out of the lab, the other buildings take clicks again
        Play.Do("click AlchemyBackButton", "wait 0.5", "call CraftingBuildingUI.IsHidden", "call CraftingUI.IsHidden", "wait 0.5");
        Assert.False(TownManager.instance.alchemyNotification.activeSelf);
        Play.Do("click Barracks", "wait 0.5");
        Assert.True(Play.Shows("Barracks"));
    }

    [Fact]
    public void TheBrewCountIsHeldToTheIngredientsAndTheGold()
    {
        InTown(7, 5);
        Play.Do("click AlchemyLab", "wait 1");
        ChooseRedPotion();
        var selected = UIManager.instance.craftingUi.selectedBlueprint;
        Play.Do("click PlusButton", "click PlusButton", "wait 0.2");
        Assert.Equal("2", selected.itemAmount.text);
        Assert.False(selected.plusButton.interactable);
        Assert.False(selected.brewButton.interactable);
        Play.Do("click MinusButton", "wait 0.2");
        Assert.Equal("1", selected.itemAmount.text);
        Assert.True(selected.brewButton.interactable);

        // Refused: more than the herbs make, more than the gold pays, none, a broken table
        var lab = CraftingManager.instance;
        lab.BeginCrafting("cleric", 0, "red_potion", 3);
        lab.BeginCrafting("cleric", 0, "red_potion", 2);
        lab.BeginCrafting("cleric", 0, "red_potion", 0);
        lab.BeginCrafting("cleric", 1, "red_potion", 1);
        Assert.True(lab.slots.All(x => x.state != CraftingSlotState.ACTIVE));
        Assert.Equal(5, Count("herb"));
        Assert.Equal(7, Gold);
        Assert.Equal(CharacterState.IDLE, CharacterManager.instance.GetCharacterState("cleric"));
    }

    [Fact]
    public void CancellingKeepsTheBrewedPotionsAndRefundsTheRest()
    {
        InTown(15, 6);
        Play.Do("click AlchemyLab", "wait 1");
        ChooseRedPotion();
        Play.Do("click PlusButton", "click PlusButton", "click BrewButton", "wait 0.2");
        Assert.Equal(0, Gold);

        // One of three done: the table offers it, then cancelling gives back two potions' worth
        Age(0, 9 * 1.5);
        Play.Do("wait 0.2", "click CollectButton", "wait 0.2");
        Assert.Equal(1, Count("red_potion"));
        Assert.Equal(CharacterState.MAKING_POTIONS, CharacterManager.instance.GetCharacterState("cleric"));
        Play.Do("click CancelButton", "wait 0.2", "click MultiOptionPopup/Yes", "wait 0.2");
        Assert.Equal(4, Count("herb"));
        Assert.Equal(10, Gold);
        Assert.Equal(1, Count("red_potion"));
        Assert.Equal(CharacterState.IDLE, CharacterManager.instance.GetCharacterState("cleric"));

        // A brewing hero taken into the party stops, and the lab refunds the brew
        CraftingManager.instance.BeginCrafting("cleric", 0, "red_potion", 2);
        CharacterManager.instance.ChangeCharacterState("cleric", CharacterState.IN_PARTY);
        Play.Do("wait 0.2");
        Assert.Equal(CraftingSlotState.EMPTY, Table(0).state);
        Assert.Equal(4, Count("herb"));
        Assert.Equal(10, Gold);
    }

    [Fact]
    public void TheCraftTimeShrinksWithTheHerosSkillAndPotionsFinishOneByOne()
    {
        InTown(20, 4);
        var blueprint = CraftingManager.instance.GetBlueprint("red_potion");
        var maxSkill = CharacterManager.MaxPossibleLevel() * 4;
        var snapshot = new CharacterSnapshot(CharacterManager.instance.GetCharacter("knight"));
        snapshot.skill = 0;
        Assert.Equal(10, blueprint.GetCraftTime(snapshot));
        snapshot.skill = maxSkill / 2;
        Assert.Equal(7, blueprint.GetCraftTime(snapshot));
        snapshot.skill = maxSkill;
        Assert.Equal(4, blueprint.GetCraftTime(snapshot));

        // Sister Alma (skill 4 of 60) takes 9 s a potion
        Play.Do("click AlchemyLab", "wait 1");
        ChooseRedPotion();
        Assert.True(Play.Shows("9 secs"));
        Play.Do("click PlusButton", "wait 0.2");
        Assert.Equal("18s", UIManager.instance.craftingUi.selectedBlueprint.brewDurationLabel.text);
        Play.Do("click BrewButton", "wait 0.2");
        Age(0, 8.5);
        Assert.Empty(CraftingManager.instance.GetAllItemsToCollect());
        Assert.False(CraftingManager.instance.IsNoteworthy());
        Age(0, 1);
        Assert.Equal(1, CraftingManager.instance.GetAllItemsToCollect().Single().amount);
        Assert.True(CraftingManager.instance.IsNoteworthy());
        Age(0, 9);
        Play.Do("wait 0.2", "click CollectAllButton", "wait 0.2");
        Assert.Equal(2, Count("red_potion"));
        Assert.Equal(CraftingSlotState.EMPTY, Table(0).state);
    }
}
