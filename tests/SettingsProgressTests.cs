/*
 * Drives the game through Play and Commands as a player would, then checks the settings panel,
 * pause, the score counters and saved progress. A test calls Play.StartGame and keeps the save
 * folder it returns. Calling Play.StartGame again with that folder relaunches on the same save,
 * and a call without a folder starts a new player. Progress flattens many managers' state into one
 * string, so a single equality can compare a player before and after a relaunch.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings panel (sound, credits), pause, the score trackers, and the player's progress kept across a relaunch.
public class SettingsProgressTests
{
    /// <summary>
    /// Returns the text of the Text component on the object that Commands.Find locates by name; the
    /// counter and wallet checks compare against these strings.
    /// </summary>
    static string Label(string name) { return Commands.Find(name).GetComponent<Text>().text; }

    // The intro run played as a player would, attacking until the party reaches the campfire.
    static void PlayIntroRun()
    {
        // Stops as soon as the end-game screen is active. The cap of 500 attack-and-wait rounds
        // means a stuck run ends at the assertion below instead of hanging.
        for (int i = 0; i < 500 && !UIManager.instance.endGameUI.gameObject.activeSelf; i++) Play.Do("touch right", "wait 0.3");
        Assert.True(Play.Shows("Quest Complete!"));
    }

    /// <summary>
    /// The mute is read through AudioListener.volume, where 0 is muted and 1 is on, and through the
    /// button's sprite. After the relaunch on the same folder the volume is still 0, so the choice
    /// is restored from the save.
    /// </summary>
    [Fact]
    public void TheAudioButtonMutesAndUnmutesAndTheChoiceOutlastsARelaunch()
    {
        var folder = Play.StartGame();
        Assert.False(UIManager.instance.gameHudui.settingsUI.gameObject.activeSelf);
        Play.Do("click SettingsButton", "click AudioButton");
        Assert.True(Play.Shows("Credits"));
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("audio_off", Commands.Find("AudioButton").GetComponent<Image>().sprite.name);

        Play.StartGame(folder);
        Assert.Equal(0, AudioListener.volume);
        // Closing the settings panel hides the credits label again, which is why the last
        // assertion expects it gone.
        Play.Do("click SettingsButton", "click AudioButton", "click SettingsCloseButton");
        Assert.Equal(1, AudioListener.volume);
        Assert.False(Play.Shows("Credits"));
    }

    /// <summary>
    /// Reading distanceTravelled before and after a two-second wait shows that the paused run has
    /// not moved. One second after the second click the distance must have grown. The four-second
    /// wait at the start gives the fresh run time to get moving.
    /// </summary>
    [Fact]
    public void PauseFreezesTheRunAndUnpauseResumesIt()
    {
        Play.StartGame();
        Play.Do("wait 4", "click PauseButton");
        var distance = ScoreManager.instance.distanceTravelled;
        Play.Do("wait 2");
        Assert.Equal(distance, ScoreManager.instance.distanceTravelled);
        Play.Do("click PauseButton", "wait 1");
        Assert.True(ScoreManager.instance.distanceTravelled > distance);
    }

    /// <summary>
    /// Only active and enabled entries count, so hidden entry objects are left out. The entries
    /// must give the database's info strings in order, and title entries must be exactly those with
    /// an outline. A scroll position strictly inside 0.001 to 0.99 shows the roll is under way.
    /// </summary>
    [Fact]
    public void TheCreditsRollTheDatabasesEntriesOnceEach()
    {
        Play.StartGame();
        Play.Do("click SettingsButton", "click CreditsButton", "wait 1");
        var credits = Object.FindObjectOfType<CreditsUI>();
        var entries = Object.FindObjectsOfType<CreditsEntryUI>().Where(e => e.isActiveAndEnabled).ToList();
        Assert.Equal(credits.creditsDatabase.credits.Select(c => c.info), entries.Select(e => e.label.text));
        Assert.Equal(credits.creditsDatabase.credits.Select(c => c.isTitle), entries.Select(e => e.outline.enabled));
        Assert.InRange(credits.scrollRect.verticalNormalizedPosition, 0.001f, 0.99f);

        // Closing and reopening must leave the same number of active entries, so a second opening
        // does not add a second copy of the list.
        Play.Do("click CreditsCloseButton", "click CreditsButton", "wait 0.1");
        Assert.Equal(entries.Count, Object.FindObjectsOfType<CreditsEntryUI>().Count(e => e.isActiveAndEnabled));
    }

    /// <summary>
    /// With these calls, five kills make a 500 session and one kill makes a 100 session. The total
    /// adds up to 600 while the best keeps 500, and after the relaunch the best counter label reads
    /// 500.
    /// </summary>
    [Fact]
    public void TheBestScoreKeepsTheHigherRunThroughARelaunch()
    {
        var folder = Play.StartGame();
        ScoreManager.instance.AddEnemyKill(5);
        ScoreManager.instance.EndSession();
        ScoreManager.instance.AddEnemyKill(1);
        ScoreManager.instance.EndSession();
        Assert.Equal(600, ScoreManager.instance.GetTotalScore());

        Play.StartGame(folder);
        Assert.Equal(500, ScoreManager.instance.GetBestScore());
        Assert.Equal("500", Label("BestScoreCounter"));
    }

    // What a returning player has: wallet, bag, heroes with their states, levels and potions, castle, lab, mine, wishes, stars and quest.
    static string Progress()
    {
        // Each hero becomes its short code, state, alive flag and party position run together,
        // followed by its upgrade level and the potion in slot 0. The null-conditional yields null
        // for an empty slot, and null concatenates as nothing.
        var heroes = CharacterManager.instance.GetAllCharacters().Select(c => c.shortCode).Select(h => h + " "
            + CharacterManager.instance.GetCharacterState(h) + CharacterManager.instance.GetIsAlive(h) + CharacterManager.instance.GetPartyPosition(h)
            + " level " + UpgradeManager.instance.GetUpgradeLevel(h) + " " + UpgradeManager.instance.GetSlot(h, 0)?.shortCode);
        // Lists crafting resources and the red and blue slots' items, each as key and count.
        var bag = new[] { Item.EquipmentSlot.CRAFTING_RESOURCE, Item.EquipmentSlot.RED, Item.EquipmentSlot.BLUE }
            .SelectMany(s => ItemManager.instance.GetItems(s)).Select(i => i.Key + " " + i.Value);
        var lab = CraftingManager.instance.slots.Select(s => s.state + " " + s.craftingInfo?.itemKey + s.craftingInfo?.amount);
        // The mine gives its slots' character ids, followed by the indices of the unlocked slots
        // as strings.
        var mine = IdleManager.instance.slots.Select(s => s.characterId).Concat(IdleManager.instance.unlockedSlots.Select(i => "" + i));
        bool complete, combo, alive;
        SaveManager.instance.GetCompletionsStars("intro", out complete, out combo, out alive);
        // Null entries, such as no wish waiting to be collected, become empty strings in
        // string.Join. An empty state therefore still compares equal across the relaunch.
        return string.Join("; ", new[] { CurrencyManager.instance.GetCurrency(Currency.GOLD), CurrencyManager.instance.GetCurrency(Currency.CAKE),
            BuildingManager.instance.CurrentLevel, SaveManager.instance.GetGatchaUses(), CharacterManager.instance.MaxLevel }.Select(x => "" + x)
            .Concat(heroes).Concat(bag).Concat(lab).Concat(mine)
            .Concat(new[] { Gatcha.instance.GetItemToCollect()?.shortCode, "stars " + complete + combo + alive, "ultra " + SaveManager.instance.GetUltraEnabled(),
                QuestManager.instance.GetQuestDescriptionShort() + QuestManager.instance.currentQuestProgress }));
    }

    [Fact]
    public void AfterARunTheTrackersCountItAndARelaunchShowsTheSameProgressButAFreshFolderANewPlayer()
    {
        var folder = Play.StartGame();
        PlayIntroRun();
        // The trackers count the run into the best and total score and the wallet
        Play.Do("wait 1");
        // On a first run the best and total scores both equal this session's score, so the
        // abbreviated value is expected in both labels, and the cake counter reads 10/10.
        var score = NumberAbreviation.Abbreviate(ScoreManager.instance.lastSessionScore);
        Assert.NotEqual("0", score);
        Assert.Equal(new[] { score, score, CurrencyManager.instance.GetCurrency(Currency.GOLD).ToString(), "10/10" },
            new[] { "BestScoreCounter", "SucceedLayer/TotalScore", "WalletGold", "CakeCounter" }.Select(Label));
        Play.Do("click ContinueButton", "wait 1", "click FacebookSkipButton", "wait 0.5");
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, 1000, "test");
        // The gold counter counts up to the new total
        var gold = NumberAbreviation.Abbreviate(CurrencyManager.instance.GetCurrency(Currency.GOLD));
        // After 0.02 seconds the label must still differ from the new total, and one second later
        // it must match, so the counter animates towards the value.
        Play.Do("wait 0.02");
        Assert.NotEqual(gold, Label("GoldCounter"));
        Play.Do("wait 1");
        Assert.Equal(gold, Label("GoldCounter"));
        // Castle levels, a dead knight, a potion in the knight's first slot, a crafting job, a
        // miner and a wish give Progress non-default values to carry through the relaunch.
        for (int i = 0; i < 4; i++) Play.Do("call BuildingManager.Upgrade false");
        ItemManager.instance.GiftItem("red_potion", 2);
        ItemManager.instance.GiftItem("herb", 2);
        CharacterManager.instance.SetIsAlive("knight", false);
        Play.Do("call UpgradeManager.Upgrade knight", "call UpgradeManager.SetSlot knight 0 red_potion", "call CraftingManager.UnlockCraftingSlot 1",
            "call CraftingManager.BeginCrafting cleric 0 red_potion 1", "call IdleManager.UnlockSlot 1", "call IdleManager.SetSlot 1 ranger",
            "click GatchaButton", "wait 0.2", "click WishButton", "wait 0.5");
        var before = Progress();
        // The gifted potion must appear in the snapshot, either in the bag list or in the knight's
        // slot.
        Assert.Contains("red_potion", before);

        Play.StartGame(folder);
        Assert.Equal(before, Progress());
        // A returning player relaunches straight to the campfire, and the best score label still
        // shows this run's score.
        Assert.Equal(SessionManager.GameStatus.AT_CAMPFIRE, SessionManager.instance.currentGameStatus);
        Assert.Equal(score, Label("BestScoreCounter"));

        // A start without a folder is a new player: it opens at the countdown with no gold and
        // castle level 0.
        Play.StartGame();
        Assert.Equal(SessionManager.GameStatus.COUNTDOWN, SessionManager.instance.currentGameStatus);
        Assert.Equal(0, CurrencyManager.instance.GetCurrency(Currency.GOLD));
        Assert.Equal(0, BuildingManager.instance.CurrentLevel);
    }
}
