/*
 * Checks the Facebook login prompt, the linking of a Facebook id to the player's GameSparks
 * profile, friends' score markers and telemetry delivery, by driving the game with Play and
 * reading its managers. The Facebook user is given through the FB_USER_ID and FB_USER_NAME
 * environment variables before launch. The finally blocks remove those variables and call
 * FB.LogOut, so no login carries into later tests. A second device is made by relaunching on the
 * same folder and authenticating with a different device id before the start button is pressed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Facebook.Unity;
using GameSparks.Api.Requests;
using Telemetry;
using UnityEngine;
using Xunit;

public class SocialTests
{
    // Runs the intro with the attack button until the campfire's results show.
    static void PlayToCampfire()
    {
        // Stops once the results text shows, with at most 600 attack-and-wait rounds. If the cap
        // is hit first, the assertion after the loop fails the test.
        for (int i = 0; i < 600 && !Play.Shows("Quest Complete!"); i++) Play.Do("touch right", "wait 0.5");
        Assert.True(Play.Shows("Quest Complete!"));
    }

    static string FacebookIdOnServer()
    {
        string id = null;
        // The id is assigned inside the callback, so this returns null unless GetPlayerDetails
        // calls back before it returns.
        GamesparksManager.instance.GetPlayerDetails(details => id = details.ExternalIds.GetString("FB"));
        return id;
    }

    static void AsFacebookUser(string id, string name)
    {
        // Passing null removes each variable, which is how the finally blocks clear the user.
        Environment.SetEnvironmentVariable("FB_USER_ID", id);
        Environment.SetEnvironmentVariable("FB_USER_NAME", name);
    }

    /// <summary>
    /// The login prompt appears only when a folder is relaunched, not on its first start. Logging
    /// in stores the id as the server's FB external id, and a profile picture arrives after a short
    /// wait. On the next relaunch, skipping leaves the player logged out.
    /// </summary>
    [Fact]
    public void AReturningPlayerLogsInWithFacebookOrSkips()
    {
        AsFacebookUser("2001", "Ada");
        try
        {
            var folder = Play.StartGame();
            Assert.False(Play.Shows("Log in to keep your progress"));

            Play.StartGame(folder);
            Assert.True(Play.Shows("Log in to keep your progress"));
            Play.Do("click FacebookLoginButton", "wait 0.1");
            Assert.False(Play.Shows("Log in to keep your progress"));
            Assert.True(FacebookManager.instance.isLoggedIn);
            Assert.Equal("2001", FacebookIdOnServer());
            Sprite picture = null;
            FacebookManager.instance.GetProfilePicture("2001", p => picture = p);
            Play.Do("wait 0.1");
            Assert.NotNull(picture);

            Play.StartGame(folder);
            Assert.True(Play.Shows("Log in to keep your progress"));
            Play.Do("click FacebookSkipButton", "wait 0.1");
            Assert.False(Play.Shows("Log in to keep your progress"));
            Assert.False(FacebookManager.instance.isLoggedIn);
        }
        finally
        {
            AsFacebookUser(null, null);
            FB.LogOut();
        }
    }

    [Fact]
    public void LoggingInOnAnotherPhoneSwitchesToTheLinkedPlayersProgress()
    {
        AsFacebookUser("2002", "Abe");
        try
        {
            // The first phone: gold, then the login from the HUD's settings links the player
            var folder = Play.StartGame();
            CurrencyManager.instance.EarnCurrency(Currency.GOLD, 50, "test");
            // The Facebook button in the HUD's settings links the id to this profile on the
            // server.
            Play.Do("click SettingsButton", "click FacebookButton", "wait 0.1");
            Assert.Equal("2002", FacebookIdOnServer());

            // Another phone starts as a new player; the same login brings the linked player's gold
            Play.Launch(folder);
            // Authenticating with another device id loads that device's profile and passes whether
            // the server reports a new player. The start button then begins as that player, with
            // no gold.
            new DeviceAuthenticationRequest().SetDeviceId("second-phone").Send(r => GamesparksManager.instance.LoadProfile(r.NewPlayer == true));
            Play.Do("click StartButton", "wait 1");
            Assert.Equal(0, CurrencyManager.instance.GetCurrency(Currency.GOLD));
            Play.Do("click SettingsButton", "click FacebookButton", "wait 0.1");
            // The same Facebook login switches to the linked profile, so the 50 gold earned on the
            // first device appears and the player is no longer treated as new.
            Assert.Equal(50, CurrencyManager.instance.GetCurrency(Currency.GOLD));
            Assert.False(GamesparksManager.instance.treatAsNewPlayer);
        }
        finally
        {
            AsFacebookUser(null, null);
            FB.LogOut();
        }
    }

    [Fact]
    public void StartingARunShowsAFriendsScoreAndTheOwnBest()
    {
        // The player's intro run
        var folder = Play.StartGame();
        PlayToCampfire();
        long ownScore = ScoreManager.instance.lastSessionScore;

        // A friend on another phone plays the intro on the same server
        Play.Launch(folder);
        // The friend is a second device profile on the same folder. Both scores are taken from
        // lastSessionScore right after each run.
        new DeviceAuthenticationRequest().SetDeviceId("friends-phone").Send(r => GamesparksManager.instance.LoadProfile(r.NewPlayer == true));
        Play.Do("click StartButton", "wait 1");
        PlayToCampfire();
        long friendScore = ScoreManager.instance.lastSessionScore;

        // The player again, neither of them logged in to Facebook, sets off on the intro from the world map
        Play.StartGame(folder);
        // Neither player is logged in, so the Facebook prompt is skipped before the intro is
        // started from the world map.
        Play.Do("click FacebookSkipButton", "click StartQuestButton", "wait 0.5", "click Run_intro", "wait 0.5", "click StartRunButton", "wait 0.5");

        // Exactly two markers must appear. The one labelled You shows the player's own score. The
        // friend's shows the friend's score, has its surround tinted theirColor and sits at a
        // different horizontal position.
        var markers = UnityEngine.Object.FindObjectsOfType<MiniHighscore>();
        Assert.Equal(2, markers.Length);
        var friend = markers.Single(m => m.nameLabel.text != "You");
        Assert.Equal(friendScore.ToString(), friend.scoreLabel.text);
        Assert.Equal(friend.theirColor, friend.surround.color);
        var own = markers.Single(m => m.nameLabel.text == "You");
        Assert.Equal(ownScore.ToString(), own.scoreLabel.text);
        Assert.NotEqual(friend.transform.position.x, own.transform.position.x);
    }

    /// <summary>
    /// Writes a private instance field by reflection, so the loaded settings asset can be pointed
    /// at a local server and restored afterwards. A wrong name makes GetField return null and
    /// SetValue throw.
    /// </summary>
    static void SetField(TelemetrySettings settings, string name, object value)
    {
        typeof(TelemetrySettings).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, value);
    }

    [Fact]
    public void AnEventReachesTheRestDestinationAndTheAnalytics()
    {
        int port;
        // Binding to port 0 lets the system choose a free port, which is released and then given
        // to the HttpListener.
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();

        var settings = Resources.Load<TelemetrySettings>("TelemetryInfo");
        var url = TelemetrySettings.URL;
        var console = Console.Out;
        var printed = new StringWriter();
        try
        {
            // Telemetry starts disabled, so the test switches it on and points it at the local
            // listener. The finally block switches it off and puts the saved URL back.
            Assert.False(TelemetrySettings.DratanoTelemetryEnabled);
            SetField(settings, "dratanoTelemetry", true);
            SetField(settings, "telemetryURL", "http://127.0.0.1:" + port + "/telemetry");
            // The wait for a request begins before launch, so the first POST cannot arrive
            // unobserved.
            Task<HttpListenerContext> request = listener.GetContextAsync();

            Play.Launch();
            Console.SetOut(printed);
            Play.Do("click StartButton", "wait 1");

            // Waits up to five seconds for the request. The response is closed after the body is
            // read, so the game's sender gets its answer.
            Assert.True(request.Wait(5000));
            var context = request.Result;
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            context.Response.Close();
            Assert.Equal("POST", context.Request.HttpMethod);
            Assert.Equal("/telemetry", context.Request.Url.AbsolutePath);
            // The body must be a JSON array with exactly one record. Its headers name the event,
            // and its body holds the event name, the value 1 and this device's UID as quoted
            // fields.
            var record = Newtonsoft.Json.Linq.JArray.Parse(body).Single();
            Assert.Equal("first_quest_started", (string)record["headers"]["eventname"]);
            Assert.Contains("\"first_quest_started\",\"1\",\"" + UIDGenerator.GetUID() + "\"", (string)record["body"]);
            // Console output is captured from launch onward, so the analytics log line for the
            // same event can be found.
            Assert.Contains("[Analytics] first_quest_started", printed.ToString());
        }
        finally
        {
            Console.SetOut(console);
            SetField(settings, "dratanoTelemetry", false);
            SetField(settings, "telemetryURL", url);
            listener.Close();
        }
    }
}
