/*
 * Checks quests through QuestManager. Progress is fed in through Report as a run would send it,
 * and CompleteQuestsUntil reaches each current quest's goal to step along the quest sequence to
 * the one a test needs. The tests cover the run map and its countdown, a kill counted from a real
 * enemy death, paying rewards and keeping progress across launches, counting only the quest's
 * kind, and refusing a run while a party hero is dead.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
    static QuestDetail Current() { return QuestManager.instance.Get<QuestDetail>("currentQuest"); }

    static int Gold() { return CurrencyManager.instance.GetCurrency(Currency.GOLD); }

    // A returning player (one who has begun the intro run) in town.
    static string ReturningPlayer()
    {
        var folder = Play.StartGame();
        Play.StartGame(folder);
        // Fails early if the second launch did not reach the campfire, since every caller expects
        // to be in town.
        Assert.Equal(SessionManager.GameStatus.AT_CAMPFIRE, SessionManager.instance.currentGameStatus);
        return folder;
    }

    // Progress towards the quest, as a kill or a pickup in a run reports it.
    static void Report(QuestDetail quest, int amount)
    {
        // Kill quests are fed through the enemy-typed request with the quest's own enemy type, so
        // the amount passes the type filter that OnlyProgressOfTheQuestsKindCounts checks.
        if (quest.questType == QuestDetail.QuestType.KILL_ENEMIES) QuestManager.instance.RequestUpdateProgressEnemy(amount, quest.enemyType);
        else QuestManager.instance.RequestUpdateProgress(quest.questType, amount);
    }

    // Reaches each quest's goal until that one is the current quest.
    static void CompleteQuestsUntil(string shortCode)
    {
        // Each pass reports a full goal, finishing the current quest so the next one becomes
        // current; the 60-pass limit stops a code that never comes from looping forever, and the
        // assertion then reports it.
        for (int i = 0; i < 60 && Current().shortCode != shortCode; i++) Report(Current(), Current().goalQty);
        Assert.Equal(shortCode, Current().shortCode);
    }

    [Fact]
    public void ChoosingTheSecondRunOnTheMapStartsItAfterTheCountdown()
    {
        ReturningPlayer();
        // Two stars for Goblin Woods, as the campfire records a finished run
        SaveManager.instance.SetCompletionStars("forest", 1, 1, 0);

        Play.Do("call SessionManager.StartRun", "wait 0.1");
        Assert.True(Play.Shows("Choose a quest"));
        // The run's name and its star count share one text, split by a newline, so both must match
        // together.
        Assert.True(Play.Shows("Goblin Woods\n2/3"));
        Assert.True(Play.Shows("2/12"));

        Play.Do("click Run_forest", "wait 0.1");
        Assert.True(Play.Shows("Normal"));
        // One second after Start the map is gone and the countdown runs; 2.5 s more and play has
        // begun.
        Play.Do("click StartRunButton", "wait 1");
        Assert.False(Play.Shows("Choose a quest"));
        Assert.Equal(SessionManager.GameStatus.COUNTDOWN, SessionManager.instance.currentGameStatus);
        Play.Do("wait 2.5");
        Assert.Equal(SessionManager.GameStatus.IN_PLAY, SessionManager.instance.currentGameStatus);
        Assert.Equal("forest", SessionManager.instance.currentRun.shortCode);

        // The results name the run
        Play.Do("call SessionManager.GameOver", "wait 2.5");
        Assert.True(Play.Shows("Quest Failed!"));
        Assert.True(Play.Shows("Goblin Woods"));
    }

    [Fact]
    public void AQuestToKillEnemiesCountsEachEnemyThatDies()
    {
        Play.StartGame();
        CompleteQuestsUntil("slay_enemies");
        // A new player's StartGame is in the intro run; three seconds pass its countdown before
        // enemies are awaited.
        Play.Do("wait 3");

        // Waits in half-second steps, at most 30, until an enemy is active, then calls the Hit
        // command with 999 and true.
        for (int i = 0; i < 30 && !Object.FindObjectsOfType<EnemyController>().Any(e => e.isActiveAndEnabled); i++) Play.Do("wait 0.5");
        Play.Do("call EnemyController.Hit 999 true", "wait 0.1");
        Assert.True(Play.Shows("Defeat 10 enemies"));
        Assert.True(Play.Shows("1 / 10"));
    }

    [Fact]
    public void AReachedGoalPaysItsRewardAndAnotherQuestIsKeptUntilDone()
    {
        var folder = ReturningPlayer();
        var quest = Current();
        var gold = Gold();

        // One short of the goal: the progress is stored but no gold is paid yet.
        Report(quest, quest.goalQty - 1);
        Assert.Equal(quest.goalQty - 1, QuestManager.instance.currentQuestProgress);
        Assert.Equal(gold, Gold());

        // Past the goal: paid once, and another quest begins from nothing
        Report(quest, 5);
        Assert.Equal(gold + quest.goldReward, Gold());
        var next = Current();
        Assert.NotEqual(quest.shortCode, next.shortCode);
        Assert.Equal(0, QuestManager.instance.currentQuestProgress);

        // An unfinished quest and its progress stay across launches
        CompleteQuestsUntil("collect_hearts");
        // One heart is reported, then the relaunch on the same folder must bring back both the
        // quest and that progress.
        QuestManager.instance.RequestUpdateProgress(QuestDetail.QuestType.PICKUP_HEARTS, 1);
        Play.StartGame(folder);
        Assert.Equal("collect_hearts", Current().shortCode);
        Play.Do("wait 0.1");
        Assert.True(Play.Shows("1 / 3"));
    }

    [Fact]
    public void OnlyProgressOfTheQuestsKindCounts()
    {
        ReturningPlayer();
        CompleteQuestsUntil("slay_goblins");

        // Against a goblin quest, a skeleton kill and five coins both leave progress at 0; only
        // the goblin kill counts.
        QuestManager.instance.RequestUpdateProgressEnemy(1, EnemyType.SKELETON);
        QuestManager.instance.RequestUpdateProgress(QuestDetail.QuestType.PICKUP_COINS, 5);
        Assert.Equal(0, QuestManager.instance.currentQuestProgress);
        QuestManager.instance.RequestUpdateProgressEnemy(1, EnemyType.GOBLIN);
        Assert.Equal(1, QuestManager.instance.currentQuestProgress);
    }

    [Fact]
    public void StartRunWithADeadHeroInThePartyOpensTheBarracksInstead()
    {
        ReturningPlayer();
        // The ranger is in the starting party, so its death alone turns StartRun to the barracks.
        CharacterManager.instance.SetIsAlive("ranger", false);

        Play.Do("call SessionManager.StartRun", "wait 0.1");
        Assert.True(Play.Shows("Barracks"));
        Assert.False(Play.Shows("Choose a quest"));
    }
}
