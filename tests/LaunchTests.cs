/*
 * Follows one data folder from a new player's first launch, through the intro run's countdown into
 * play, then relaunches it to check that a returning player starts at the campfire.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void NewPlayerStartsTheIntroRunAndAReturningPlayerStartsInTown()
    {
        var folder = Play.Launch();
        Assert.Equal("startingScene", SceneManager.GetActiveScene().name);

        Play.Do("click StartButton", "wait 1.5");
        Assert.Equal("gameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(SessionManager.GameStatus.COUNTDOWN, SessionManager.instance.currentGameStatus);
        // Mid-countdown; three seconds later play has begun and the distance travelled keeps
        // growing.
        Assert.True(Play.Shows("2"));
        Play.Do("wait 3");
        Assert.Equal(SessionManager.GameStatus.IN_PLAY, SessionManager.instance.currentGameStatus);
        var distance = ScoreManager.instance.distanceTravelled;
        Play.Do("wait 2");
        Assert.True(ScoreManager.instance.distanceTravelled > distance);

        Play.StartGame(folder);
        Assert.Equal(SessionManager.GameStatus.AT_CAMPFIRE, SessionManager.instance.currentGameStatus);
        Assert.True(Play.Shows("Start Quest"));
    }
}
