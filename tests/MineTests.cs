using System;
using Xunit;

// The mine of a returning player: deposits fixed for gold, heroes mining gold into a capped bank in real time (also while
// the game is closed), collecting it, and the cake boost.
public class MineTests
{
    // A returning player in town whose castle has reached the mine's level, bought with 250 gold earned in the game; that much gold left.
    static string InTown(int gold)
    {
        var folder = Play.StartGame();
        Play.StartGame(folder);
        Play.Do("click FacebookSkipButton", "wait 0.5");
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, 250 + gold, "test");
        for (int i = 0; i < 3; i++) BuildingManager.instance.Upgrade(false);
        return folder;
    }

    static int Gold { get { return CurrencyManager.instance.GetCurrency(Currency.GOLD); } }

    // Moves the mine's stored clock (and a boost's end) that many minutes back, as if that long had passed since.
    static void Rewind(double minutes)
    {
        long ticks = TimeSpan.FromMinutes(minutes).Ticks;
        GamesparksManager.instance.GetRuntimeData<IdleManagerSaveData>("idle", data =>
        {
            data.lastCalculatedTime -= ticks;
            if (data.boostEndTime > 0) data.boostEndTime -= ticks;
            GamesparksManager.instance.SetRuntimeData("idle", data);
        });
    }

    // That many minutes pass while the game runs: the mine reads its stored state again, as at a fetch of the runtime data.
    static void Pass(double minutes)
    {
        Rewind(minutes);
        IdleManager.instance.InitialiseRuntimeData();
        Play.Do("wait 1.1");
    }

    [Fact]
    public void AHeroSentToAFixedDepositMinesGoldThatIsCollectedAndThatGrowsWhileTheGameIsClosed()
    {
        var folder = InTown(80);
        Play.Do("click Mine", "wait 0.5", "click Deposit1/FixPickaxeButton", "wait 0.2");
        Assert.True(Play.Shows("Cost: 80 gold"));
        Play.Do("click PopupButtons/Fix", "wait 0.2", "click Deposit1/AssignMinerButton", "wait 0.2");
        Assert.True(Play.Shows("6 gold per minute"));
        Play.Do("click HeroSelectDoneButton", "wait 0.2");
        Assert.Equal(CharacterState.MINING, CharacterManager.instance.GetCharacterState("cleric"));
        Assert.Equal(0, Gold);

        Pass(1);
        Assert.Equal("6 gold", UIManager.instance.idleUI.bankedGold.text);
        Play.Do("click CollectGoldButton", "wait 0.2");
        Assert.Equal(6, Gold);
        Assert.Equal("0 gold", UIManager.instance.idleUI.bankedGold.text);

        // Closed for five minutes: the cart brings up what was mined meanwhile
        Rewind(5);
        Play.StartGame(folder);
        Play.Do("click FacebookSkipButton", "click Mine", "wait 0.5");
        Assert.Equal("30 gold", UIManager.instance.idleUI.bankedGold.text);
        Assert.True(Play.Shows("30/312"));
        Play.Do("click MineCart", "call mineCartEvent.EmptyCart", "call mineCartEvent.StopMoving", "wait 0.2");
        Assert.Equal(36, Gold);

        // The miner is sent back to town
        Play.Do("click Deposit1", "wait 0.2", "click Yes", "wait 0.2");
        Assert.Equal(CharacterState.IDLE, CharacterManager.instance.GetCharacterState("cleric"));
        Assert.True(Play.Shows("Add Miner"));
    }

    [Fact]
    public void EachMinerDigsAtItsCurveAndLevelUntilSentBackAndABoostDoublesTheRateWhileItLasts()
    {
        InTown(0);
        var idle = IdleManager.instance;
        idle.UnlockSlot(1);
        Assert.DoesNotContain(1, idle.unlockedSlots);

        CurrencyManager.instance.EarnCurrency(Currency.GOLD, 250, "test");
        CharacterManager.instance.UnlockCharacter("phoenix", bought => Assert.True(bought));
        Assert.Equal(6, idle.GetGoldPerMinute("cleric"));
        Assert.Equal(4, idle.GetGoldPerMinute("phoenix"));
        UpgradeManager.instance.Upgrade("cleric");
        Assert.Equal(9, idle.GetGoldPerMinute("cleric"));
        idle.UnlockSlot(1);
        Assert.Equal(0, Gold);

        idle.SetSlot(0, "cleric");
        idle.SetSlot(1, "phoenix");
        Pass(5);
        Assert.Equal(65, idle.bankedGold);

        idle.SetSlot(1, string.Empty);
        Assert.Equal(CharacterState.IDLE, CharacterManager.instance.GetCharacterState("phoenix"));
        Pass(5);
        Assert.Equal(110, idle.bankedGold);

        // The boost costs cake for each miner and lasts a minute of the five that pass
        Play.Do("click Mine", "wait 0.5", "click BoostCharacterButton", "click BoostButton", "wait 0.2");
        Assert.Equal(8, CurrencyManager.instance.GetCurrency(Currency.CAKE));
        Assert.True(idle.boostActive);
        Pass(5);
        Assert.False(idle.boostActive);
        Assert.Equal(110 + 9 * 6, idle.bankedGold);
    }

    [Fact]
    public void TheBankFillsOnlyToTheCastlesCapWhileClosedAndAFullBankIsNotedOnTheMine()
    {
        var folder = InTown(0);
        IdleManager.instance.SetSlot(0, "cleric");
        Assert.Equal(312, IdleManager.instance.bankCap);

        Rewind(100);
        Play.StartGame(folder);
        Play.Do("click FacebookSkipButton", "wait 0.5");
        Assert.Equal(312, IdleManager.instance.bankedGold);
        Assert.True(TownManager.instance.minesNotification.activeSelf);

        IdleManager.instance.EarnBankedGold();
        Play.Do("wait 0.5");
        Assert.Equal(312, Gold);
        Assert.False(TownManager.instance.minesNotification.activeSelf);
    }
}
