/*
 * Every test begins a new player's intro run through InRun. It then drives the run with commands
 * (touches and waits) or by calling game objects directly, such as hitting a hero or raising the
 * combo. Until repeats commands while checking a condition against game time, so a state never
 * reached fails with a message instead of hanging, and Highest samples a hero's height every 0.02
 * s. Lead, Combos and ResultsShown look their objects up on every read, so Lead follows whoever
 * leads after a death.
 */
using System;
using System.Linq;
using GameSparks.Api.Requests;
using UnityEngine;
using Xunit;

// A run: jumping, fighting, pickups, passives and the ultra; its end at the campfire, and its failure.
public class RunTests
{
    /// <summary>
    /// Looked up on each read; after the knight dies it gives the ranger.
    /// </summary>
    static AnimatedCharacter Lead { get { return PartyController.instance.ActiveCharacter; } }

    static ComboManager Combos { get { return UnityEngine.Object.FindObjectOfType<ComboManager>(); } }

    static bool ResultsShown { get { return UIManager.instance.endGameUI.gameObject.activeSelf; } }

    // A new player's intro run, past the countdown.
    static void InRun()
    {
        // A new player's Start goes straight into the intro run, and the 3 s wait passes its
        // countdown.
        Play.StartGame();
        Play.Do("wait 3");
        Assert.Equal(SessionManager.GameStatus.IN_PLAY, SessionManager.instance.currentGameStatus);
    }

    // Runs the commands again and again until done, for at most that much game time.
    static void Until(Func<bool> done, float seconds, params string[] commands)
    {
        // The condition is checked before each round of commands, so an already met condition runs
        // none; the limit is measured with Time.time, game time, not the wall clock.
        for (float start = Time.time; !done(); Play.Do(commands))
            Assert.True(Time.time - start < seconds, "not done after " + seconds + " s of game time");
    }

    // The run played as a player would: attacking all the way, until the results show.
    static void AttackToTheEnd() { Until(() => ResultsShown, 150, "touch right", "wait 0.3"); }

    // The highest the hero gets over that much game time.
    static float Highest(AnimatedCharacter hero, float seconds)
    {
        // Starts from the current height, then samples every 0.02 s, about 25 times for half a
        // second.
        float highest = hero.transform.position.y;
        for (int i = 0; i < seconds / 0.02f; i++)
        {
            Play.Do("wait 0.02");
            highest = Mathf.Max(highest, hero.transform.position.y);
        }
        return highest;
    }

    [Fact]
    public void TheLeadJumpsOnATouchLeftLandsAgainAndTheFollowerTakesTheSamePath()
    {
        InRun();
        var ground = Lead.transform.position.y;
        var follower = PartyController.instance.GetCharacterAtPosition(1);
        Play.Do("touch left");
        // The follower is given 1.2 s against the lead's 0.5 s to reach the same height on its own
        // jump.
        Assert.True(Highest(Lead, 0.5f) > ground + 1.5f);
        Assert.True(Highest(follower, 1.2f) > ground + 1.5f);
        // Once sampling ends, both stand at the starting height again, to two decimal places.
        Assert.Equal(ground, Lead.transform.position.y, 2);
        Assert.Equal(ground, follower.transform.position.y, 2);
    }

    [Fact]
    public void TheRangersPassiveLetsThePartyJumpAgainInTheAir()
    {
        InRun();
        var ground = Lead.transform.position.y;
        Assert.All(PartyController.instance.GetActiveParty(), x => Assert.True(x.canDoubleJump));
        // A second touch 0.3 s into the jump must lift the lead past 2.5 above the ground, above
        // the 1.5 a single jump is checked against.
        Play.Do("touch left", "wait 0.3", "touch left");
        Assert.True(Highest(Lead, 0.6f) > ground + 2.5f);
        Play.Do("wait 1.5");
        Assert.Equal(ground, Lead.transform.position.y, 2);
    }

    [Fact]
    public void RepeatedAttacksKillEnemiesForPoints()
    {
        InRun();
        // Attacks every 0.3 s until at least two kills are counted over all enemy types, within 40
        // s of game time.
        Until(() => SessionManager.instance.enemySpawner.enemiesKilledCurrentRun.Values.Sum() >= 2, 40, "touch right", "wait 0.3");
        // At least enemiesKilledModifier points a kill, so two kills give a score of at least
        // twice that.
        Assert.True(ScoreManager.instance.GetSessionScore() >= 2 * ScoreManager.instance.enemiesKilledModifier);
        Play.Do("wait 1");
        Assert.NotEqual("0", Commands.Find("ScoreCounter").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void CoinsAndItemsPickedUpOnTheRunCountForIt()
    {
        InRun();

        // A heart in the lead's way heals it
        Lead.ToggleInvulnerability(false);
        // The lead is hurt first so the heart has health to restore.
        Lead.Hit(100);
        var health = Lead.currentHealth;
        var heart = UnityEngine.Object.Instantiate(SessionManager.instance.pickupSpawner.heartPrefab);
        // Gravity off keeps the pickup where it is put, in the lead's way 1.5 ahead and 0.3 up.
        heart.GetComponent<Rigidbody2D>().gravityScale = 0;
        heart.transform.position = Lead.transform.position + new Vector3(1.5f, 0.3f);
        Play.Do("wait 1");
        Assert.True(!heart.activeSelf && Lead.currentHealth > health);

        // A coin the lead touches where its magnet also has it counts once
        SessionManager.instance.pickupSpawner.StopSpawning();
        // Spawning is stopped so no other coin changes coinsEarned while this one is counted.
        Lead.coinMagnet.SetState(true);
        var coins = SessionManager.instance.coinsEarned;
        var coin = UnityEngine.Object.Instantiate(SessionManager.instance.pickupSpawner.coinPrefab);
        coin.GetComponent<Rigidbody2D>().gravityScale = 0;
        // The coin first sits 50 units above, out of reach, then is moved onto the magnet where
        // the lead and its magnet both have it; the count must rise by exactly one.
        coin.transform.position = Lead.transform.position + new Vector3(0, 50);
        Play.Do("wait 1");
        coin.transform.position = Lead.coinMagnet.transform.position;
        Play.Do("wait 0.5");
        Assert.Equal(coins + 1, SessionManager.instance.coinsEarned);
        Lead.coinMagnet.SetState(false);
        SessionManager.instance.pickupSpawner.StartSpawning();

        // With spawning back on, attacking goes on for up to 90 s until coins and at least one
        // item have come from the run.
        Until(() => SessionManager.instance.coinsEarnedFromRun > 0 && ItemManager.instance.itemsFromRun.Count > 0, 90, "touch right", "wait 0.3");
        Assert.True(ScoreManager.instance.GetSessionScore() >= SessionManager.instance.coinsEarned * ScoreManager.instance.coinModifier);
    }

    [Fact]
    public void TheUltraHitsWithAsManyHeroesAsTheLevelTheComboReached()
    {
        InRun();
        // The ultra is enabled directly, then the combo is raised step by step until the charge
        // reaches the last of ultraLevels, the highest level.
        UnityEngine.Object.FindObjectOfType<UltraManager>().SetEnabled(true);
        while (Combos.CurrentUltraCharge < Combos.ultraLevels.Last()) Combos.IncreaseCombo();
        Assert.Equal(Combos.ultraLevels.Length, Combos.ultraLevel);
        // Sixty right touches 0.02 s apart let the ultra fire; the charge is then spent to 0 and
        // each hero holds a particle system whose name starts with UltraRay.
        for (int i = 0; i < 60; i++) Play.Do("touch right", "wait 0.02");
        Assert.Equal(0, Combos.CurrentUltraCharge);
        Assert.All(PartyController.instance.GetActiveParty(), x => Assert.Contains(x.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith("UltraRay")));
    }

    [Fact]
    public void TheComboGrowsWithEachHitAndBreaksOnAMissOrAHitTaken()
    {
        InRun();
        for (int i = 0; i < 5; i++) Combos.IncreaseCombo();
        Assert.Equal(5, Combos.TotalCombo);
        Assert.Equal(6, Combos.CurrentUltraCharge);
        Assert.Equal(0, Combos.ultraLevel);
        Assert.True(Play.Shows("x5"));

        // This touch counts as a miss: the combo drops to 0, but the charge and the run's best
        // combo stay.
        Play.Do("touch right", "wait 0.5");
        Assert.Equal(0, Combos.TotalCombo);
        Assert.Equal(6, Combos.CurrentUltraCharge);
        Assert.Equal(5, Combos.BestRunCombo);

        // Four more steps on top of the kept charge reach ultra level 1; a hit taken then breaks
        // the combo.
        for (int i = 0; i < 4; i++) Combos.IncreaseCombo();
        Assert.Equal(1, Combos.ultraLevel);
        Lead.Hit(10);
        Assert.Equal(0, Combos.TotalCombo);
    }

    [Fact]
    public void DamageDependsOnItsSourceAndHealthFallsThroughItsStates()
    {
        InRun();
        var knight = Lead;
        var ranger = PartyController.instance.GetCharacterAtPosition(1);
        Assert.Equal(HealthState.ARMOURED, knight.currentHealthState);
        knight.Hit(100);
        Assert.Equal(HealthState.SEMI_ARMOURED, knight.currentHealthState);
        knight.Hit(100);
        ranger.Hit(100);
        Assert.Equal(250, knight.currentHealth);
        Assert.Equal(250, ranger.currentHealth);

        // Spikes do nothing while the knight (spike proof) lives; they take a health state from anyone else
        knight.ToggleInvulnerability(false);
        knight.Hit(1, DamageSource.SPIKES);
        Assert.Equal(250, knight.currentHealth);
        // A ranged hit, unlike spikes, does count against the knight and lowers its state to
        // FULL_HEALTH.
        knight.Hit(100, DamageSource.RANGED);
        Assert.Equal(HealthState.FULL_HEALTH, knight.currentHealthState);
        knight.ToggleInvulnerability(false);
        // A 1000 hit kills the knight: it is deactivated, the ranger takes the lead, and the run
        // goes on while a hero lives.
        knight.Hit(1000);
        Assert.Equal(HealthState.DEAD, knight.currentHealthState);
        Assert.False(knight.gameObject.activeSelf);
        Assert.Same(ranger, Lead);
        Assert.Equal(SessionManager.GameStatus.IN_PLAY, SessionManager.instance.currentGameStatus);

        // The first spike hit leaves the ranger at 250; only after ToggleInvulnerability(false)
        // does a spike hit cost it 63 health and lower its state.
        ranger.Hit(1, DamageSource.SPIKES);
        Assert.Equal(250, ranger.currentHealth);
        ranger.ToggleInvulnerability(false);
        ranger.Hit(1, DamageSource.SPIKES);
        Assert.Equal(250 - 63, ranger.currentHealth);
        Assert.Equal(HealthState.SEMI_ARMOURED, ranger.currentHealthState);
    }

    [Fact]
    public void TheIntroRunPlayedWithAttacksEndsAtTheCampfireWithItsResultsThenTheTown()
    {
        InRun();
        var gold = CurrencyManager.instance.GetCurrency(Currency.GOLD);
        // The bar is found before the boss spawns so it can be checked full on arrival and empty
        // at the end.
        var bossHealth = UnityEngine.Object.FindObjectOfType<BossHUDUI>().healthBar;
        // A function rather than a value, since the boss exists only once spawned and is looked up
        // on each call.
        Func<EnemyController> boss = () => UnityEngine.Object.FindObjectsOfType<EnemyController>().FirstOrDefault(x => x.enemyDetail.isBoss);
        Until(() => boss() != null, 150, "touch right", "wait 0.3");
        // Full as the boss appears, before any hit
        Assert.True(bossHealth.maxValue > 1 && bossHealth.value == bossHealth.maxValue && bossHealth.maxValue == boss().GetMaxHealth());
        // Hit as it walks with the party, it moves back out of reach rather than jumping there
        Until(() => boss().transform.position.x - Lead.transform.position.x < 1.05f, 20, "wait 0.1");
        // Once the boss is within 1.05 of the lead along x, a single hit must leave it within 2,
        // near the party rather than far away.
        boss().Hit(1, true);
        Play.Do("wait 0.1");
        Assert.True(boss().transform.position.x - Lead.transform.position.x < 2);
        AttackToTheEnd();
        Assert.Equal(CampfireManager.State.AT_CAMPFIRE, CampfireManager.instance.currentState);
        // The intro's boss counts under the "ogre" key of the run's kills.
        Assert.Equal(1, SessionManager.instance.enemySpawner.enemiesKilledCurrentRun["ogre"]);
        Assert.True(bossHealth.maxValue > 1 && bossHealth.value == 0);

        // The score is formatted with "n0" (group separators, no decimals) and a "pts" suffix, as
        // the results text shows it.
        foreach (var text in new[] { "Quest Complete!", "The First Quest", "Easy", ScoreManager.instance.lastSessionScore.ToString("n0") + "pts" })
            Assert.True(Play.Shows(text), text);
        var end = UIManager.instance.endGameUI;
        var coins = SessionManager.instance.coinsEarnedFromRun;
        Assert.Equal(coins.ToString(), end.coinsEarned.text);
        Assert.Equal(ItemManager.instance.itemsFromRun.Count, end.itemsParent.transform.childCount);
        Assert.Equal(2, end.enemiesParent.transform.childCount);
        // The succeeded heroes are read from the sprite names of their images, in party order.
        Assert.Equal(new[] { "knight", "ranger" }, end.charactersSucceedParent.GetComponentsInChildren<UnityEngine.UI.Image>().Select(x => x.sprite.name));

        bool complete, combo, noDamage;
        SaveManager.instance.GetCompletionsStars("intro", out complete, out combo, out noDamage);
        Assert.True(complete);
        long best = 0;
        // The callback sets best, which the next line compares with the last score, so it relies
        // on the callback having run by then.
        new LeaderboardDataRequest().SetLeaderboardShortCode("RUN_HIGHSCORE.LEVEL_ID.intro").Send(r => best = Convert.ToInt64(r.Data.First().JSONData["SCORE"]));
        Assert.Equal(ScoreManager.instance.lastSessionScore, best);

        Play.Do("click ContinueButton", "wait 1");
        Assert.True(!ResultsShown && Play.Shows("Start Quest"));
        // Gold must have risen unless the run earned no coins.
        Assert.True(coins == 0 || CurrencyManager.instance.GetCurrency(Currency.GOLD) > gold);
        // Back in town every hero is at full health again.
        Assert.All(PartyController.instance.GetActiveParty(), x => Assert.Equal(x.snapshot.maxHealth, x.currentHealth));
    }

    [Fact]
    public void ARunWhoseHeroesAllDieFailsAndTheTownThenOffersToReviveThem()
    {
        InRun();
        AttackToTheEnd();
        // After the intro's results, a second run is started on the forest from the map; 4 s cover
        // its countdown.
        Play.Do("click ContinueButton", "wait 1", "click StartQuestButton", "click Run_forest", "click StartRunButton", "wait 4");
        Assert.Equal(SessionManager.GameStatus.IN_PLAY, SessionManager.instance.currentGameStatus);

        // Left to be hit, the knight loses health, dies, and the ranger takes the lead
        var knight = Lead;
        // Each one-second wait lets the enemies act: up to 60 s for the knight to fall, then up to
        // 60 more for the results.
        Until(() => !knight.gameObject.activeSelf, 60, "wait 1");
        Assert.Equal("ranger", Lead.snapshot.character.shortCode);
        Assert.False(ResultsShown);
        Until(() => ResultsShown, 60, "wait 1");
        // A failed run shows its name and how far it got as a percentage.
        Assert.True(Play.Shows("Quest Failed!") && Play.Shows("Goblin Woods") && Play.Shows("% Complete"));

        Play.Do("click ContinueButton", "wait 1");
        Assert.Equal(SessionManager.GameStatus.AT_CAMPFIRE, SessionManager.instance.currentGameStatus);
        Assert.True(Play.Shows("Revive Heroes"));
        // Dead heroes stay deactivated in town until revived.
        Assert.All(PartyController.instance.GetActiveParty(), x => Assert.False(x.gameObject.activeSelf));

        // The advert's revive brings the whole party back, shown
        AdvertManager.instance.ProvideReward(AdvertManager.RewardType.REVIVE_AT_RUN_END, 1, string.Empty);
        // Each hero must be both active again and marked alive in CharacterManager.
        Assert.All(PartyController.instance.GetActiveParty(), x => Assert.True(x.gameObject.activeSelf && CharacterManager.instance.GetIsAlive(x.snapshot.character.shortCode)));
    }
}
