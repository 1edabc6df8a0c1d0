/*
 * Checks the heroes' speech bubbles for a returning player. Each test either waits for town banter
 * or fires a chat category through a command, then reads what is said through Speech as "hero:
 * text". A number after the category delays the script's first line, and StopChat, OnLeftTown and
 * OnArrivedTown switch scripts and banter off and on between checks.
 */
using System.Linq;
using Xunit;

public class ChatTests
{
    /// <summary>
    /// Town banter lines. The test accepts a bubble ending with any of them, so which line comes,
    /// and from whom, is left open.
    /// </summary>
    static readonly string[] Banter =
    {
        "Quiet day in town, isn't it?", "Too quiet. I miss the smell of goblins.", "You need a bath.",
        "Bless you, friend, but you need a bath.", "I could use a potion or two before the next quest."
    };

    // The speech bubbles shown, as hero: text.
    static string[] Speech()
    {
        // Only heroes whose bubble parent is active in the hierarchy count, so an empty array
        // means nobody is talking; the prefix is the character's shortCode.
        return PartyController.instance.GetActiveParty().Where(a => a.characterHudui.speechBubbleParent.activeInHierarchy)
            .Select(a => a.snapshot.character.shortCode + ": " + a.characterHudui.speechBubbleContent.text).ToArray();
    }

    /// <summary>
    /// The first launch starts a new player on a fresh folder, so the second launch on that folder
    /// starts as a returning player.
    /// </summary>
    static string ReturningPlayer()
    {
        var folder = Play.StartGame();
        Play.StartGame(folder);
        return folder;
    }

    [Fact]
    public void HeroesBanterInTownAndTalkAsTheRunStarts()
    {
        ReturningPlayer();
        Assert.Empty(Speech());
        // Polls in one-second steps, at most 17, and stops at the first bubble; the Single below
        // then fails if nobody spoke or two heroes spoke at once.
        for (int i = 0; i < 17 && Speech().Length == 0; i++) Play.Do("wait 1");
        var line = Assert.Single(Speech());
        Assert.Contains(Banter, b => line.EndsWith(b));
        // The hero prefix and ": " are cut off, so a bubble "knight: You need a bath." is looked
        // for on screen as "You need a bath.".
        Assert.True(Play.Shows(line.Substring(line.IndexOf(": ") + 2)));

        // Leaving town ends the banter; the run start's lines come during the countdown
        Play.Do("call SessionManager.StartRun", "click Run_forest", "click StartRunButton", "wait 0.1");
        Assert.Empty(Speech());
        Play.Do("wait 1");
        line = Assert.Single(Speech());
        // The line said is passed as the failure message, so a wrong line shows up in the report.
        Assert.True(line.EndsWith("Everyone ready?") || line.EndsWith("Onward, to adventure!"), line);
    }

    [Fact]
    public void AScriptAlternatesHeroesAndEachSaysItsOwnVersionOfALine()
    {
        ReturningPlayer();
        // Banter is switched off first so only the scripted line can raise a bubble; the trailing
        // 0 starts the script at once.
        Play.Do("call ChatManager.OnLeftTown", "call ChatManager.TriggerChatSpecificCategory RETURN_TOWN_SUCCESS 0", "wait 0.1");
        var first = Assert.Single(Speech());
        Assert.EndsWith(": Home again, and richer for it.", first);

        // After the line's display time the other hero answers, in their own words
        Play.Do("wait 3");
        var second = Assert.Single(Speech());
        // Compares the hero codes before the colon, so the answer must come from the other hero.
        Assert.NotEqual(first.Split(':')[0], second.Split(':')[0]);
        Assert.Contains(second, new[] { "ranger: I counted my arrows. You owe me three.", "knight: A fine quest. Drinks on me!" });
        Play.Do("wait 3");
        Assert.Empty(Speech());
    }

    [Fact]
    public void AHeroAloneOnlyGetsScriptsForOneSpeaker()
    {
        var folder = ReturningPlayer();
        CharacterManager.instance.SetPartyMember(1, "");
        Play.StartGame(folder);
        Assert.Single(PartyController.instance.GetActiveParty());

        Play.Do("call ChatManager.TriggerChatSpecificCategory RETURN_TOWN_SUCCESS 0", "wait 0.5");
        Assert.Empty(Speech());
        for (int i = 0; i < 3; i++)
        {
            Play.Do("call ChatManager.TriggerChatSpecificCategory RUN_START 0", "wait 0.1");
            Assert.Equal(new[] { "knight: Onward, to adventure!" }, Speech());
        }
    }

    [Fact]
    public void StopChatEndsTheScriptAndOnLeftTownTheBanter()
    {
        ReturningPlayer();
        // With a 0.5 delay nothing shows after 0.1 s, and the first line is up once the further
        // half second has passed.
        Play.Do("call ChatManager.TriggerChatSpecificCategory RETURN_TOWN_SUCCESS 0.5", "wait 0.1");
        Assert.Empty(Speech());
        Play.Do("wait 0.5");
        Assert.Single(Speech());

        Play.Do("call ChatManager.StopChat", "wait 0.1");
        Assert.Empty(Speech());
        // With banter off, 20 s in town bring no bubble.
        Play.Do("call ChatManager.OnLeftTown", "wait 20");
        Assert.Empty(Speech());

        Play.Do("call ChatManager.OnArrivedTown");
        for (int i = 0; i < 17 && Speech().Length == 0; i++) Play.Do("wait 1");
        Assert.Single(Speech());
    }
}
