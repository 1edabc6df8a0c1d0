/*
 * Drives the game session as one object that persists across scene loads. Start initialises the
 * managers in a fixed order, then either puts a returning player in town or sends a new one
 * straight into an intro run. A normal run goes from StartRun through OnRunSelected and Continue
 * to the StartCountdown coroutine, which calls StartGame. The run ends in GameOver, after which
 * ContinueFromGameOver reloads the scene, or it returns to town through ContinueFromRunComplete
 * and ReachedTown. currentGameStatus tracks this path. Gold gathered during play builds up in
 * coinsEarned until ReachedTown pays it out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SessionManager : MonoBehaviour
{
	///==================================================================
	///                     VARIABLES
	///==================================================================

	///-----   VARIABLES   -----

	// Singleton
	public static SessionManager instance;

	// Enums
	//
	public enum Environment { DUNGEON, DESERT, FOREST }
	/// <summary>
	/// Init sets INACTIVE, and its new-player branch sets COUNTDOWN. Continue also sets COUNTDOWN,
	/// StartGame sets IN_PLAY, and ReachedTown sets AT_CAMPFIRE.
	/// </summary>
	public enum GameStatus { INACTIVE, COUNTDOWN, IN_PLAY, AT_CAMPFIRE }
	public enum ResultsState { CAMPFIRE_REACHED, PLAYED_DIED, NONE }

	// Props
	//
	public Environment previousEnvironment { get; private set; }
	public Environment currentEnvironment { get; private set; }
	public bool environmentTransitioning { get; private set; }
	public bool transitionStarted { get; private set; }
    public GameStatus currentGameStatus { get; private set; }
    /// <summary>
    /// Init sets this to NONE, GameOver sets PLAYED_DIED, and any other value comes only through
    /// SetResultsState.
    /// </summary>
    public ResultsState resultsState { get; private set; }
    /// <summary>
    /// IncreaseCoinsEarned raises both totals. coinsEarned is cleared when it is paid out in
    /// ReachedTown and in SetupNewGame. coinsEarnedFromRun is cleared only in OnRunSelected, so it
    /// still holds the run's total after the payout.
    /// </summary>
    public int coinsEarned { get; private set; }
    public int coinsEarnedFromRun { get; private set; }
    /// <summary>
    /// This becomes true at the end of Init, just before SetupNewGame.
    /// </summary>
    public bool initialised { get; private set; }

	// Fields
	//
	[Header("Customisable stats")]
	public float environmentSwitchFrequency = 10f;

	// Component links
	//
	[Header("Managers and controllers")]
	public CameraController cameraController;
	public PartyController partyController;
	public TownManager townManager;
	public EnemySpawner enemySpawner;
	public TerrainController terrainController;
	public PickupSpawner pickupSpawner;
	public PlayerInputManager playerInputManager;
	public CampfireManager campfireManager;
	public ScoreManager scoreManager;
	public FriendMarkerManager friendMarkerManager;
	public QuestManager questManager;

	// Scene object links
	//
	[Header("Scene objects")]
	public GameObject playerPartyParent;
	public Animator uiAnim;
	public Animator inputAnim;
	public Animator startButtonAnimator;
	public Animator townAnim;
	public WorldMap worldMap;
	public Animator mountainsAnim;
	public Text startButtonLabel;

	public AudioSource battleMusic;
	public AudioSource townMusic;

	public float playerStartHeight;
	
	// Runs
	//
	public RunData currentRun;



	///==================================================================
	///                   MONOBEHAVIOUR FUNCTIONS
	///==================================================================
	
	// Singleton enforcement
	void Awake()
	{
		// Enforce Singleton pattern
        if (instance != null)
        {
            // The newest instance wins: the older one's whole GameObject is destroyed, so a
            // reloaded scene's own SessionManager replaces the one carried over.
            Debug.LogWarning("2 GameSceneManagers Instantiated! Destroying the old one.");
            Destroy(instance.gameObject);
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
		// Init runs in Start, after every Awake in the loaded scene, so singletons that set their
		// instance in Awake are already assigned.
		Init();
	}



    ///==================================================================
    ///                           INIT FUNCTIONS
    ///==================================================================

    private void Init()
    {
	    ///-----   INITIALISE MANAGERS   -----
		scoreManager.Init();
		
		CurrencyManager.instance.Init();

		questManager.Init();
		// Init must run before a quest can be picked.
		questManager.PickNewQuest();
		
		
		// Init party
		partyController.Init();
		
		// Init CraftingManager
		CraftingManager.instance.Init();
		
		IdleManager.instance.Init();
		
		
		
		///-----   Finish manager setup   -----

		terrainController.Init(this);
		// The three world systems get a reference back to this manager. The two spawners must be
		// set up before campfireManager receives them on the next call.
		enemySpawner.Init(this);
		pickupSpawner.Init(this);
		
		campfireManager.Init(enemySpawner, pickupSpawner);

		UIManager.instance.gameHudui.HideFeedbackMessage();

		UIManager.instance.gameHudui.Init(campfireManager);
		UIManager.instance.endGameUI.Init(this);

		// Playerinput
		playerInputManager.SetInputState(PlayerInputManager.InputState.NONE);
        // Start button
        UpdateContinueButtonLabel();

        if (LoadingUI.instance != null)
        {
            LoadingUI.instance.HideLoadingScreen();
        }

        PreloadAssets();
        
        // currentRun has to be set here because SetupNewGame, at the end of Init, builds the
        // terrain from currentRun.terrain.
        currentRun = RunManager.instance.GetIntroRun();

        resultsState = ResultsState.NONE;

        currentGameStatus = GameStatus.INACTIVE;

        // Returning players start idle in town. New players skip the town and go straight into the
        // intro run with a countdown.
        var isFirstPlayer = GamesparksManager.instance.treatAsNewPlayer;
        if (!isFirstPlayer)
        {
            if (!FacebookManager.instance.isLoggedIn)
            {
                UIManager.instance.facebookLogin.SetState(true);
            }

            Debug.Log("Start in the town");

            isFirstPlayer = false;
            ChatManager.instance.OnArrivedTown();
            currentGameStatus = GameStatus.INACTIVE;
            campfireManager.SpawnStartingCampfire();

            UIManager.instance.gameHudui.ToggleGatchaButton(true);
            // Passing true also hides the input panel and shows the start button, as on a fresh
            // scene load.
            ReachedTown(true);
            SetMusic(true);
        }
        else
        {
            Debug.Log("Start initial run");
            UIManager.instance.gameHudui.ToggleGatchaButton(false);
            UIManager.instance.gameHudui.ToggleAdverstButton(false);
            
            /////////  show login (only for first player  when we release account usage we needed to show it every time we start game)
            PlayerPrefs.DeleteKey(FacebookManager.LOGIN_PLAYER_PREFS_KEY);

            // Set initial state
            cameraController.SetCameraState(CameraController.CameraState.GAME);
            currentGameStatus = GameStatus.COUNTDOWN;


            // Begin the session
            inputAnim.SetBool("Visible", true);
            UIManager.instance.gameHudui.ToggleCakeTimerVisibility(false);
            // The coroutine is started by name, matching the call in Continue.
            StartCoroutine("StartCountdown");

            // Start first run
            ItemManager.instance.RunStart();

            SetMusic(false);

            // Send telemetry
            var combos = FindObjectOfType<ComboManager>();
            combos.ResetBestRunCombo();
            
            // The PlayerPrefs flag limits the first_quest_started event to once per device's saved
            // preferences.
            if (!PlayerPrefs.HasKey("TELEMETRY_FIRST_QUEST"))
            {
                Telemetry.Telemetry.SendTelemetry("first_quest_started", "1");
            
                PlayerPrefs.SetInt("TELEMETRY_FIRST_QUEST", 1);
            }
        }
        initialised = true;
        // Both branches end here, so terrain, backgrounds and party are set up the same way
        // whichever way the player starts.
        SetupNewGame();
	}

	private void PreloadAssets()
	{
		// One MissText is spawned at start and parented to this persistent object, so it survives
		// scene loads along with it.
		var text = TrashMan.Spawn("MissText", new Vector3(0, 20, 0), new Quaternion());
		text.transform.SetParent(transform);

	}

	public void FacebookLogin()
	{
        FacebookManager.instance.Login();
	}

	public void Continue()
	{
		// The music fade and the countdown each take 3 seconds, so battle music starts about as
		// play begins.
		currentGameStatus = GameStatus.COUNTDOWN;
		StartCoroutine(TransitionMusic(townMusic, battleMusic, 3f));
        StartCoroutine("StartCountdown");
	}

	/// <summary>
	/// Shows 3, 2 and 1 one second apart in scaled time, then starts play. The whole countdown
	/// lasts about 3 seconds.
	/// </summary>
	System.Collections.IEnumerator StartCountdown()
	{
        ChatManager.instance.OnLeftTown();
        startButtonAnimator.SetBool("Visible", false);

		// Show countdown
		UIManager.instance.gameHudui.ToggleCountdown(true);

        UIManager.instance.gameHudui.UpdateCountdown("3");
        yield return new WaitForSeconds(1f);
        // The start button is hidden again after the first second.
        startButtonAnimator.SetBool("Visible", false);
        ChatManager.instance.TriggerChatSpecificCategory(ChatScript.TriggerType.RUN_START, 0);
        UIManager.instance.gameHudui.UpdateCountdown("2");
        yield return new WaitForSeconds(1f);
        UIManager.instance.gameHudui.UpdateCountdown("1");
        yield return new WaitForSeconds(1f);

        // Hide countdown
        UIManager.instance.gameHudui.ToggleCountdown(false);
        StartGame();
    }

    // Sets up a new run
    public void SetupNewGame()
	{
		// Init all Backgrounds
		BackgroundController[] allBackgrounds = FindObjectsOfType<BackgroundController>();
		// Every BackgroundController in the scene is initialised with this manager before the
		// terrain is rebuilt.
		foreach (BackgroundController background in allBackgrounds)
		{
			background.Init(this);
		}

		// Create the terrain
		terrainController.Setup(currentRun.terrain);

		// Spawn characters
		partyController.SpawnCharacters();
		playerInputManager.ToggleButtonVis(true, true);

		// Reset and Idle
		partyController.Reset();
		// Idle is triggered 0.05 scaled seconds after Reset, not straight away.
		partyController.Invoke("Idle", .05f);
		
		if (CharacterManager.instance.CheckAnyCharacterInPartyDead())
		{
			ChatManager.instance.TriggerChatSpecificCategory(ChatScript.TriggerType.RETURN_TOWN_FAILURE, 1);
		}

		UpdateContinueButtonLabel();
		coinsEarned = 0;

		// A total score below 1 revives the party here, whether or not anyone is dead.
		if (scoreManager.GetTotalScore() < 1)
		{
			partyController.ReviveCharacters();
		}
	}

	public void EnteringTown()
	{
		// Starts fading to town music as the party approaches. Input is cut to movement only, and
		// new enemies and pickups stop, while the walk-in finishes.
		StartCoroutine(TransitionMusic(battleMusic, townMusic, 3f));
        playerPartyParent.GetComponent<PartyController>().ToggleHealthUI(false);

		// Disable party input and stop spawning
		playerInputManager.SetInputState(PlayerInputManager.InputState.MOVEMENT_ONLY);
		enemySpawner.StopSpawning();
		pickupSpawner.StopSpawning();
	}

	public void ReachedTown(bool onSceneLoad)
	{
		// Runs both on first load, from Init, and after a completed run, from
		// ContinueFromRunComplete. onSceneLoad only controls the two animator flags below.
		currentGameStatus = GameStatus.AT_CAMPFIRE;
		if (FacebookManager.instance.isLoggedIn)
			GamesparksManager.instance.GetAllRuntimeData();

        townManager.UpdateDisplayedBuildings();
        townManager.UpdateDisplayedNotifications();
        townManager.InititaliseAdvertProvider();

        UIManager.instance.gameHudui.ToggleGatchaButton(true);

        campfireManager.ArrivedCampfire();

        // Enable UI
        uiAnim.SetBool("Visible", false);
		UIManager.instance.gameHudui.ToggleCakeTimerVisibility(true);

        townAnim.transform.position = new Vector3(Camera.main.transform.position.x, 0, 0);
        townAnim.SetBool("IsVisible", true);
		mountainsAnim.SetBool("Rise", true);
		
		if (onSceneLoad)
		{
			inputAnim.SetBool("Visible", false);
		}

		if (onSceneLoad)
		{
			startButtonAnimator.SetBool("Visible", true);
		}

		// Respawn, reset and idle heroes
		partyController.RespawnCharacters();
		partyController.Invoke("Idle", .05f);

		// Reset combo
		var combos = FindObjectOfType<ComboManager>();
		combos.ResetTotalCombo();
		combos.ResetCurrentCombo();

		// Enable party input
		playerInputManager.SetInputState(PlayerInputManager.InputState.NONE);

		// Show "Revive heroes" or "Go to Quest"
		UpdateContinueButtonLabel();

		// Stop scores
		ScoreManager.instance.EndSession();

		// Award coins
		if (coinsEarned > 0) CurrencyManager.instance.EarnCurrency(Currency.GOLD, coinsEarned, "Run");
		// The total is zeroed right after payment, so calling this again can't award the same
		// coins twice.
		coinsEarned = 0;

		// Stop the terrain
		terrainController.ToggleGenerating(false);
		
		worldMap.Setup();
	}

	private void StartGame()
	{
		// Set state
		currentGameStatus = GameStatus.IN_PLAY;

		// Enable spawning
		enemySpawner.Setup(currentRun);
		// The spawner is given the current run before it starts, so spawning follows the selected
		// run.
		enemySpawner.StartSpawning();
		pickupSpawner.StartSpawning();

		// Start counting scores
		ScoreManager.instance.StartSession();

		// Start the party moving
		playerPartyParent.GetComponent<PartyController>().Run();

		// Enable party input
		playerPartyParent.GetComponent<PartyController>().ToggleHealthUI(true); 
		// FULL input is granted only once play starts. The town uses NONE, and the approach to
		// town uses MOVEMENT_ONLY.
		playerInputManager.SetInputState(PlayerInputManager.InputState.FULL);

		// Begin environment switches
		StartCoroutine("EnvironmentSwitch");
		
		// Trigger passives
		PartyController.instance.GetPartyPassives(true).ForEach(x => x.OnBeginRun());
	}

	public void GameOver()
	{
		inputAnim.gameObject.SetActive(false);
		SetResultsState(ResultsState.PLAYED_DIED);
		
		enemySpawner.StopSpawning();
        pickupSpawner.StopSpawning();
        enemySpawner.RemoveAll();

        // This is the distance covered as a percentage of the same total that OnRunSelected sets
        // as the progress slider's maximum.
        var percentageProgress = scoreManager.distanceTravelled / (CampfireManager.instance.distanceBetweenCampfires+CampfireManager.instance.leadingDistanceForCampfire) * 100f;

		var dic = new Dictionary<string, object>();

		var activeParty = PartyController.instance.GetActiveParty();
		for (int i = 0; i < activeParty.Count; i++)
		{
			// Keys run heroInParty0, heroInParty1 and so on, one per active party member, in party
			// order.
			dic.Add("heroInParty" + i, activeParty[i].snapshot.character.shortCode);
		}

		dic.Add("runName", currentRun.shortCode);
		dic.Add("progress", percentageProgress);
		
		Telemetry.Telemetry.SendTelemetry("quest_failed", "1", dic);

		// The end screen appears 2 seconds later in scaled time, so a slowdown still running from
		// SlowDown stretches the wait.
		Invoke("DisplayGameOver", 2f);
	}

	private void DisplayGameOver()
	{
		UIManager.instance.endGameUI.SetState(true);
		UIManager.instance.endGameUI.SetContent(ResultsState.PLAYED_DIED);
	}

	public void ContinueFromGameOver()
	{
		var scene = SceneManager.GetActiveScene();
		// Reloading the active scene restarts the session. Any SessionManager in the reloaded
		// scene replaces this one through Awake.
		SceneManager.LoadScene(scene.name);
	}

	public void ContinueFromRunComplete()
	{
        // Check if the player is new
        if (GamesparksManager.instance.treatAsNewPlayer)
        {
            // If the player logged in, and is new, we want to show the facebook login
            GamesparksManager.instance.treatAsNewPlayer = false;
            // The flag is cleared first so the login prompt appears only once, on the first
            // completed run.
            UIManager.instance.facebookLogin.SetState(true);
        }

        // Reset input anim
        inputAnim.gameObject.SetActive(false);
        inputAnim.SetBool("Visible", true);
        startButtonAnimator.SetBool("Visible", true);

		UpdateContinueButtonLabel();

		ReachedTown(true);

		// Idle party
		PartyController.instance.Idle();
		
        worldMap.Setup();
		
		ChatManager.instance.TriggerChatSpecificCategory(ChatScript.TriggerType.RETURN_TOWN_SUCCESS, 1);
	}



	// Clicked when starting a new run
	public void StartRun()
	{
		// If one is dead, we want to pick a new set of characters
		if (CharacterManager.instance.CheckAnyCharacterInPartyDead())
		{
			// A party with any dead member must be re-picked before a run, which matches the
			// Revive Heroes label from UpdateContinueButtonLabel.
			UIManager.instance.characterSelection.Show();
		}
		else
		{
			startButtonAnimator.SetBool("Visible", false);
			worldMap.Show();
		}
	}

	public void OnRunSelected(RunData run)
	{
		worldMap.Hide(false);

		currentRun = run;
		// The terrain is rebuilt from the chosen run, replacing what SetupNewGame built from the
		// previous run.
		terrainController.Setup(currentRun.terrain);

		uiAnim.SetBool("Visible", true);
		UIManager.instance.gameHudui.ToggleAdverstButton(false);
		UIManager.instance.gameHudui.ToggleGatchaButton(false);
        startButtonAnimator.SetBool("Visible", false);

        // Lower town graphics
        townAnim.SetBool("IsVisible", false);
        mountainsAnim.SetBool("Rise", false);

        playerInputManager.ToggleButtonVis(true, true);
        partyController.ToggleDamageTaken(false);

        friendMarkerManager.InitForRun(run);

        ChatManager.instance.StopChat();
        ChatManager.instance.OnLeftTown();

        UIManager.instance.gameHudui.ToggleCakeTimerVisibility(false);

        UIManager.instance.runSelectionUI.Hide();
        UIManager.instance.gameHudui.UpdateProgressSlider(campfireManager.GetProgressTowardsCampfire());
        UIManager.instance.gameHudui.HideFeedbackMessage();
        
		// The random run length is cut to an int, so a value of 123.7 becomes 123.
		campfireManager.distanceBetweenCampfires = (int) currentRun.length.RandomValue();
		// The slider covers the whole stretch, including the lead-in distance, so it fills when
		// the same sum used in GameOver's progress is reached.
		UIManager.instance.gameHudui.progressSlider.maxValue = (campfireManager.distanceBetweenCampfires+campfireManager.leadingDistanceForCampfire);

		cameraController.SetCameraState(CameraController.CameraState.GAME);
		campfireManager.ContinueFromCampfire();
		
		var combos = FindObjectOfType<ComboManager>();
		combos.ResetBestRunCombo();

		// Begin the session
		inputAnim.gameObject.SetActive(true);
        inputAnim.SetBool("Visible", true);

        // Start first run
        ItemManager.instance.RunStart();

        // This starts a fresh per-run tally, which keeps growing until the next run is selected.
        coinsEarnedFromRun = 0;
        
        var dic = new Dictionary<string, object>();

        dic.Add("runName", currentRun.shortCode);

		var activeParty = PartyController.instance.GetActiveParty();
        for (int i = 0; i < activeParty.Count; i++)
        {
	        dic.Add("heroInParty" + i, activeParty[i].snapshot.character.shortCode);
        }

        Telemetry.Telemetry.SendTelemetry("quest_started", "1", dic);
        
        // Hands over to the countdown and music fade, which then lead to StartGame.
        Continue();
	}

	public void UpdateContinueButtonLabel()
	{
		var deadCharactersInParty = CharacterManager.instance.CheckAnyCharacterInPartyDead();
		startButtonLabel.text = !deadCharactersInParty ? "Start Quest" : "Revive Heroes";
    }



    ///==================================================================
    ///                         ENVIRONMENT SWITCHES
    ///==================================================================
    public void SwitchEnvironment(Environment nextEnvironment)
	{
		// The outgoing environment is kept as previousEnvironment before currentEnvironment
		// changes.
		previousEnvironment = currentEnvironment;
		currentEnvironment = nextEnvironment;
	}

	System.Collections.IEnumerator EnvironmentSwitch()
	{
		while (true)
        {
            yield return new WaitForSeconds(environmentSwitchFrequency);
		}
	}
    /// <summary>
    /// Increases the coins earned.
    /// </summary>
    /// <param name="additionalCoins">Additional coins.</param>
	public void IncreaseCoinsEarned(int additionalCoins)
    {
        coinsEarned += additionalCoins;
        coinsEarnedFromRun += additionalCoins;
    }



	///==================================================================
	///                          UTILS FUNCTIONS
	///==================================================================

	// Slows down time based on amount for duration real seconds (Invoke counts in scaled time). Helper function written to slow down time on crit
	public void SlowDown(float duration, float amount)
	{
		// Invoke waits in scaled time, so the delay is scaled by amount to last duration real
		// seconds. For example, duration 0.5 and amount 0.2 set timeScale to 0.2 and schedule the
		// reset 0.1 scaled seconds later, which is 0.5 real seconds.
		Time.timeScale = amount;
		Invoke("ResetSlowdown", duration * amount);
	}


	// Helper function to ResetSlowdown
	void ResetSlowdown()
	{
		// Restores normal speed regardless of the amount used.
		Time.timeScale = 1;
	}



	public void SetResultsState(ResultsState newState)
	{
		resultsState = newState;
	}

	public void SetMusic(bool inTown)
	{
		// Switches instantly with no fade, and is used at Init, where no music is playing yet.
		if (inTown)
		{
			battleMusic.Stop();
			townMusic.Play();
		}
		else
		{
			townMusic.Stop();
			battleMusic.Play();
		}
	}

	System.Collections.IEnumerator TransitionMusic(AudioSource from, AudioSource to, float time)
	{
		var timeElasped = 0f;
		// The outgoing volume drops in steps every 0.1 scaled seconds. For time 3 each step is
		// about 0.033, so after about 30 steps the volume has fallen from 1 to near 0. The
		// incoming source is silent until the end, then starts at full volume.
		var volumeIncrement = 0.1f / time;
		while (true)
		{
			from.volume -= volumeIncrement;
			timeElasped += 0.1f;
			if (timeElasped >= time)
			{
				from.Stop();
				to.volume = 1;
				to.Play();
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
}
