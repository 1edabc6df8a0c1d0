/*
 * Tests the wish machine, adverts and cake for a returning player made by Town. Wishes are driven
 * with WISH, REVEAL and COLLECT, and the tests check the collected item, the batch limit and the
 * countdown to the next wish, also across relaunches on the same folder. Cake tests move
 * CurrencyManager.cakeUpdateTime to now or into the past, so a refill period ends without waiting.
 * The advert tests check the wish machine's and the global view limits read from AdvertManager.
 */
using System;
using Xunit;

public class WishAdvertCakeTests
{
    // A returning player in town: the intro run is played once, then the game is launched again.
    static string Town()
    {
        // Returns the first start's folder so tests can relaunch the same save.
        var folder = Play.StartGame();
        Play.StartGame(folder);
        return folder;
    }

    static int Cake() { return CurrencyManager.instance.GetCurrency(Currency.CAKE); }

    // A wish made and collected (the reveal is the animation's event).
    const string WISH = "click WishButton", REVEAL = "call GatchaUI.RevealItem", COLLECT = "click WishButton";

    [Fact]
    public void AWishIsCollectedIntoTheBagThenTheNextWaitsWithACountdownThroughARelaunch()
    {
        var folder = Town();
        // A wish without REVEAL leaves the item waiting, and the button then reads Collect.
        Play.Do("click GatchaButton", "wait 0.2", WISH, "wait 0.2");
        var stack = Gatcha.instance.GetItemToCollect();
        Assert.NotNull(stack);
        Assert.True(Play.Shows("Collect"));

        // The wish waits uncollected through a relaunch, then goes into the bag (or the purse, for a pouch of gold)
        Play.StartGame(folder);
        Assert.Equal(stack.shortCode, Gatcha.instance.GetItemToCollect().shortCode);
        var item = ItemManager.instance.FindItem(stack.shortCode);
        // Items with a conversion amount go to the purse, so held reads that currency for them and
        // the bag count otherwise. The expected gain is amount times the conversion, or just
        // amount when the conversion is 0, through Math.Max.
        Func<int> held = () => item.currencyConversionAmount > 0
            ? CurrencyManager.instance.GetCurrency(item.currencyConversionType) : ItemManager.instance.GetItemCount(item.shortCode);
        int before = held();
        Play.Do("click GatchaButton", "wait 0.2", COLLECT, "wait 0.2");
        Assert.Equal(before + stack.amount * Math.Max(1, item.currencyConversionAmount), held());
        Assert.Null(Gatcha.instance.GetItemToCollect());

        // The rest of the batch, then the machine counts down to the next wish
        int wishes = 1;
        // WISH and COLLECT are the same click, so the machine's state decides which one happens.
        // Counting starts at 1 for the wish already made, and the loop stops once Make A Wish is
        // gone, or at 10, so the count must equal gatchaGenerateUses.
        for (; wishes < 10 && Play.Shows("Make A Wish"); wishes++) Play.Do(WISH, REVEAL, COLLECT, "wait 0.2");
        Assert.Equal(GlobalConfig.instance.data.gatchaGenerateUses, wishes);
        Assert.True(Play.Shows("Next wish: "));
        // The next wish is due about gatchaGenerateFrequency seconds away; the 10 seconds taken
        // off allow for the time the test itself ran.
        Assert.True(Gatcha.instance.nextEarnTimestamp > DateTime.UtcNow.AddSeconds(GlobalConfig.instance.data.gatchaGenerateFrequency - 10));

        // After a relaunch the countdown remains, and pressing the button makes no wish.
        Play.StartGame(folder);
        Play.Do("click GatchaButton", "wait 0.2", WISH, "wait 0.2");
        Assert.True(Play.Shows("Next wish: "));
        Assert.False(Play.Shows("Make A Wish"));
        Assert.Null(Gatcha.instance.GetItemToCollect());
    }

    /// <summary>
    /// The offer is decided at launch: after spending down to 6 cake it appears only once the game
    /// is relaunched. Watching the advert alone adds nothing. The second click claims
    /// advertCakeReward, and the offer then goes away.
    /// </summary>
    [Fact]
    public void WithCakeBelowSevenTheTownOffersAnAdvertThatPaysCakeOnceWatchedAndClaimed()
    {
        var folder = Town();
        Assert.False(Play.Shows("Free Cake"));
        Assert.True(CurrencyManager.instance.SpendCurrency(Currency.CAKE, Cake() - 6));

        Play.StartGame(folder);
        Assert.True(Play.Shows("Free Cake"));
        Play.Do("click AdvertsButton", "wait 0.2");
        Assert.True(Play.Shows("Watch Advert"));
        Play.Do("click AdvertActionButton", "wait 0.2");
        Assert.True(Play.Shows("Claim Reward"));
        Assert.Equal(6, Cake());
        Play.Do("click AdvertActionButton", "wait 0.2");
        Assert.Equal(6 + AdvertManager.instance.advertCakeReward, Cake());
        Assert.False(Play.Shows("Claim Reward"));
        Assert.False(Play.Shows("Free Cake"));
    }

    [Fact]
    public void SpentCakeComesBackEachPeriodWhileTheHudCountsDownAndHidesTheTimerWhenFull()
    {
        Town();
        var config = GlobalConfig.instance.data;
        var timer = UIManager.instance.gameHudui.cakeTimer;
        Assert.Equal(string.Empty, timer.text);

        // Starting full, spending two lots begins the countdown, shown as seconds with optional
        // minutes.
        CurrencyManager.instance.SpendCurrency(Currency.CAKE, 2 * config.cakeGenerateQuantity);
        Play.Do("wait 1.5");
        Assert.Matches(@"^(\d+m )?\d+s$", timer.text);

        // The period is over
        CurrencyManager.instance.cakeUpdateTime = DateTime.UtcNow;
        Play.Do("wait 1.5");
        Assert.Equal(config.maxCake - config.cakeGenerateQuantity, Cake());
        Assert.Matches(@"^(\d+m )?\d+s$", timer.text);
        Assert.True(CurrencyManager.instance.cakeUpdateTime > DateTime.UtcNow);

        // The second lot fills the tin, and the empty timer shows no refill is pending.
        CurrencyManager.instance.cakeUpdateTime = DateTime.UtcNow;
        Play.Do("wait 1.5");
        Assert.Equal(config.maxCake, Cake());
        Assert.Equal(string.Empty, timer.text);

        // An advert's cake can go past the maximum: no lot is coming, so no countdown
        CurrencyManager.instance.SpendCurrency(Currency.CAKE, 1);
        AdvertManager.instance.ProvideReward(AdvertManager.RewardType.CURRENCY_CAKE, AdvertManager.instance.advertCakeReward, string.Empty);
        Play.Do("wait 1.5");
        Assert.True(Cake() > config.maxCake);
        Assert.Equal(string.Empty, timer.text);
    }

    [Fact]
    public void CakeCatchesUpForEachPeriodTheGameWasClosedButNotPastTheMaximum()
    {
        var folder = Town();
        var config = GlobalConfig.instance.data;
        var period = TimeSpan.FromMinutes(config.cakeGenerateFrequencyMins);

        // Closed two and a half periods after the next lot was due: three lots
        CurrencyManager.instance.SpendCurrency(Currency.CAKE, config.maxCake - 4);
        CurrencyManager.instance.cakeUpdateTime = DateTime.UtcNow - period - period - TimeSpan.FromTicks(period.Ticks / 2);
        CurrencyManager.instance.SpendCurrency(Currency.CAKE, 1);
        Play.StartGame(folder);
        // Cake went to 4 and then to 3. With the due time two and a half periods back, lots are
        // owed for the due time and the two full periods after it, giving 3 plus 3 lots. The next
        // due time then falls within one period from now.
        Assert.Equal(3 + 3 * config.cakeGenerateQuantity, Cake());
        Assert.InRange(CurrencyManager.instance.cakeUpdateTime, DateTime.UtcNow, DateTime.UtcNow + period);

        // A long absence fills the tin and no more
        CurrencyManager.instance.cakeUpdateTime = DateTime.UtcNow - TimeSpan.FromTicks(period.Ticks * 100);
        CurrencyManager.instance.SpendCurrency(Currency.CAKE, 1);
        Play.StartGame(folder);
        Assert.Equal(config.maxCake, Cake());
    }

    /// <summary>
    /// The wish machine's offers stop after maxAdViewsPerSessionGatcha views. An offer closed
    /// unwatched is not counted, since the loop after it still gets the full number of views. The
    /// town's cake offer then runs only up to maxAdViewsPerSessionGlobal, so both draw on one
    /// count.
    /// </summary>
    [Fact]
    public void AdvertViewsShareOneTallyTheWishMachineStopsAtItsLimitAndTheTownAtTheGlobalOne()
    {
        Town();
        var adverts = AdvertManager.instance;
        Play.Do("click GatchaButton", "wait 0.2");
        for (int i = 0; i < 10 && Play.Shows("Make A Wish"); i++) Play.Do(WISH, REVEAL, COLLECT, "wait 0.2");

        // An offer closed unwatched is no view
        Play.Do("click WishAdvertButton", "click AdvertCloseButton", "wait 0.2");
        for (int view = 0; view < adverts.maxAdViewsPerSessionGatcha; view++)
        {
            Assert.True(Play.Shows("Watch an advert for another wish"));
            Play.Do("click WishAdvertButton", "click AdvertActionButton", "click AdvertActionButton", "wait 0.2");
            Assert.True(Play.Shows("Make A Wish"));
            Play.Do(WISH, REVEAL, COLLECT, "wait 0.2");
        }
        Assert.False(Play.Shows("Watch an advert for another wish"));
        Assert.True(Play.Shows("Next wish: "));
        Play.Do("click GatchaCloseButton", "wait 0.2");

        // The town's offers go on to the global limit (its button is refreshed as closing a building does)
        for (int view = adverts.maxAdViewsPerSessionGatcha; view < adverts.maxAdViewsPerSessionGlobal; view++)
        {
            // Cake is set to 5, low enough for the offer, as 6 was in the earlier test, and each
            // claim adds advertCakeReward.
            CurrencyManager.instance.SpendCurrency(Currency.CAKE, Cake() - 5);
            Play.Do("call TownManager.InititaliseAdvertProvider");
            Assert.True(Play.Shows("Free Cake"));
            Play.Do("click AdvertsButton", "click AdvertActionButton", "click AdvertActionButton", "wait 0.2");
            Assert.Equal(5 + adverts.advertCakeReward, Cake());
        }
        CurrencyManager.instance.SpendCurrency(Currency.CAKE, Cake() - 5);
        Play.Do("call TownManager.InititaliseAdvertProvider");
        // Past the global limit the offer stays hidden even with cake low.
        Assert.False(Play.Shows("Free Cake"));
    }
}
