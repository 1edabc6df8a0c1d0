/*
 * The game's scenes, built in code as the engine would load them: the loading screen (with the services kept for the
 * whole session), the starting scene with its Start button, and the game scene (managers, the run's world, the town,
 * the HUD, input and the UI). The host and the tests build them through the same calls.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// These names serve both for registering the builders and for loading the scenes, so a loader
    /// must use the same constant.
    /// </summary>
    public const string LOADING = "loadingScene";
    public const string STARTING = "startingScene";
    public const string GAME = "gameScene";

    // Registers the prefabs and the scene builders.
    public static void RegisterAll()
    {
        // Prefabs are registered before any scene builder can run, because BuildGame reads
        // Prefabs.hero, coin, hitsplat and the other prefabs, and Panels' prefabs as well.
        Prefabs.Register();
        Panels.Register();
        SceneManager.RegisterScene(LOADING, BuildLoading);
        SceneManager.RegisterScene(STARTING, BuildStarting);
        SceneManager.RegisterScene(GAME, BuildGame);
    }

    // What the engine does on start: the first scene of the build is loaded (one frame is run to load it).
    public static void Start()
    {
        RegisterAll();
        // Only the loading scene is loaded here. The starting and game scenes are loaded later by
        // the game itself.
        SceneManager.LoadScene(LOADING);
        PlayerLoop.Step();
    }

    static GameObject Canvas(string name)
    {
        // Worked example for a 1920 by 1080 screen: the canvas is centred at (960, 540) and is
        // 1920 by 1080.
        var canvas = Kit.UI(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
        return canvas;
    }

    static void EventSystemObject()
    {
        // UI buttons receive clicks only through an EventSystem. The starting scene and the game
        // scene each build one; the loading scene, which has no button, does not.
        Kit.Obj("EventSystem").Add<EventSystem>();
    }

    // ---- loading screen ----

    public static void BuildLoading()
    {
        // This check keeps a single services object. The first build of the loading scene creates
        // it, and later builds find the existing instance and add only the screen.
        if (GamesparksManager.instance == null)
        {
            // The services live from here on (DontDestroyOnLoad): the server link signs in first.
            var services = Kit.Obj("Services");
            services.Add<GamesparksManager>();
            services.Add<FacebookManager>();
            services.Add<SaveManager>();
            var adverts = services.Add<AdvertManager>();
            adverts.minutesBetweenAdverts = 5;
            adverts.coinsRewardCurve = Kit.Curve(0, 50, 3, 150);
            adverts.itemsRewardCurve = Kit.Curve(0, 1, 3, 3);
            adverts.advertCakeReward = 3;
            // These are the advert limits per session: 5 views overall, of which the gatcha may
            // use 2. There are 5 minutes between adverts.
            adverts.maxAdViewsPerSessionGlobal = 5;
            adverts.maxAdViewsPerSessionGatcha = 2;
        }

        var canvas = Canvas("LoadingCanvas");
        var screen = Kit.UI("LoadingScreen", canvas.transform, 0, 0, Screen.width, Screen.height);
        var loading = screen.Add<LoadingUI>();
        loading.workshopDisplayDelay = 2f;
        loading.loadingScreenMinDisplay = 3f;
        loading.displaySpeed = 0.2f;
        loading.workshopLayer = Kit.UI("WorkshopLayer", screen.transform, 0, 0, Screen.width, Screen.height);
        Kit.Label(loading.workshopLayer.transform, "WorkshopLabel", "A workshop game");
        loading.loadingLayer = Kit.UI("LoadingLayer", screen.transform, 0, 0, Screen.width, Screen.height);
        loading.character = Kit.UI("LoadingHero", loading.loadingLayer.transform, 0, 100, 200, 200).Add<Image>();
        // Range(1, 4) yields 1 to 4, so there are four frames, sprites/loading/hero_run_1 to
        // hero_run_4.
        loading.characterSprites = Enumerable.Range(1, 4).Select(i => Kit.Sprite("sprites/loading/hero_run_" + i)).ToArray();
        loading.loadingLabel = Kit.Label(loading.loadingLayer.transform, "LoadingLabel", "Loading", 0, -100);
    }

    // ---- starting scene ----

    public static void BuildStarting()
    {
        // The name is fully qualified because SceneManager from UnityEngine.SceneManagement, also
        // imported here, has the same short name. The null check keeps one instance across
        // reloads.
        if (ForeverQuest.SceneManager.instance == null) Kit.Obj("SceneManager").Add<ForeverQuest.SceneManager>();

        var canvas = Canvas("StartCanvas");
        var button = Kit.Button(canvas.transform, "StartButton", "Start", null, 0, -200);
        // The handler is StartGame on a StartButton added to the button itself, so the button was
        // created with no handler and bound once that component existed.
        button.OnClick(button.gameObject.Add<StartButton>().StartGame);
        EventSystemObject();
    }

    // ---- game scene ----

    public static void BuildGame()
    {
        // Sends the game to the starting scene when it was not started from there.
        Kit.Obj("StartingSceneSwitcher").Add<StartingSceneSwitcher>();

        // Managers: the configuration wakes first, the session last.
        var managers = Kit.Obj("Managers").transform;
        // The call order is the creation order of the managers under one parent.
        Manager<GlobalConfig>(managers);
        Manager<CurrencyManager>(managers);
        Manager<BuildingManager>(managers);
        Manager<CharacterManager>(managers).characterDefaults = Kit.Asset<CharacterDefaultsDatabase>("data/CharacterDefaults");
        Manager<UpgradeManager>(managers);
        Manager<ItemManager>(managers).itemDatabase = Kit.Asset<ItemDatabase>("data/ItemDatabase");
        Manager<CraftingManager>(managers).craftingDatabase = Kit.Asset<CraftingDatabase>("data/CraftingDatabase");
        Manager<IdleManager>(managers);
        Manager<Gatcha>(managers);
        var quests = Manager<QuestManager>(managers);
        Manager<RunManager>(managers);
        Manager<EnemyManager>(managers).enemyDefaultsDatabase = Kit.Asset<EnemyDefaultsDatabase>("data/EnemyDefaults");
        Manager<ChatManager>(managers).chatScriptsDatabase = Kit.Asset<ChatScriptsDatabase>("data/ChatScripts");
        var combos = Manager<ComboManager>(managers);
        // There are three levels. BuildHUD later makes one fill image per entry, so this array
        // must be set before BuildHUD runs.
        combos.ultraLevels = new[] { 10, 25, 50 };
        var ultra = Manager<UltraManager>(managers);
        ultra.chargeAudio = ultra.gameObject.Add<AudioSource>();
        // The member is named by a string, so renaming it in UltraManager does not fail to compile
        // here; it fails only when this line runs.
        ultra.Set("chargeTime", 1f);
        var scores = Manager<ScoreManager>(managers);
        // The score weights are 10 for distance, 100 per enemy killed and 10 per coin.
        scores.distanceModifier = 10;
        scores.enemiesKilledModifier = 100;
        scores.coinModifier = 10;
        Manager<HitsplatSpawner>(managers).hitsplatPrefab = Prefabs.hitsplat;
        var input = Manager<PlayerInputManager>(managers);
        var session = Manager<SessionManager>(managers);
        session.battleMusic = Kit.Obj("BattleMusic", session.transform).Add<AudioSource>();
        session.townMusic = Kit.Obj("TownMusic", session.transform).Add<AudioSource>();
        session.environmentSwitchFrequency = 10f;
        // This is the same height as the party root in BuildParty (−0.49), just under the tile
        // tops at 0.
        session.playerStartHeight = -0.49f;

        // The camera
        var cameraObject = Kit.Obj("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 1.5f, -10);
        // An orthographic size of 3.5 shows 7 units of height. With the camera at y 1.5, that is y
        // −2 to 5.
        cameraObject.Add<Camera>().orthographicSize = 3.5f;
        cameraObject.Add<AudioListener>();
        var cameraController = cameraObject.Add<CameraController>();
        cameraController.smoothTime = 0.3f;

        var world = Kit.Obj("World").transform;
        // The party takes the camera controller. The terrain built next is passed to the
        // environment and to the HUD.
        var party = BuildParty(world, cameraController);
        var terrain = BuildTerrain(world);
        var enemies = BuildEnemySpawner(world);
        var pickups = BuildPickupSpawner(world);
        var campfires = BuildCampfireManager(world);
        var town = BuildTown(world);
        // The mountains are handed to the session only as their Animator.
        var mountains = Kit.Obj("Mountains", world, 0, 2).Add<Animator>();
        var underground = Kit.Obj("Underground", world, 0, -6);
        underground.Add<UndergroundController>();
        underground.Add<UndergroundTrigger>();
        var pit = underground.Add<BoxCollider2D>();
        pit.isTrigger = true;
        // A 60 by 2 trigger on the underground object, 6 units below the world origin.
        pit.size = new Vector2(60, 2);
        var environment = Kit.Obj("Environment", world).Add<EnvironmentManager>();
        // The Panels prefabs are ready at this point because RegisterAll ran Panels.Register
        // before any scene was built.
        environment.Set("alchemistPrefab", Panels.alchemyLab).Set("minePrefab", Panels.mine).Set("castlePrefab", Panels.castle);
        environment.terrain = terrain.gameObject;
        environment.underground = underground;
        var friends = Kit.Obj("FriendMarkers", world).Add<FriendMarkerManager>();
        friends.markerPrefab = Panels.miniHighscore;
        friends.markerHeight = 2f;

        // The UI
        var canvas = Canvas("Canvas");
        var ui = canvas.Add<UIManager>();
        // BuildHUD must come before BuildCredits, which writes into hud.settingsUI. The combos
        // passed in must already hold ultraLevels.
        var hud = BuildHUD(canvas.transform, session, terrain, combos);
        var inputPanel = BuildInput(canvas.transform, input);
        var worldMap = BuildWorldMap(canvas.transform);
        ui.gameHudui = hud;
        ui.endGameUI = BuildEndGame(canvas.transform);
        ui.heroUnlockUI = BuildHeroUnlock(canvas.transform);
        ui.advertsUI = BuildAdverts(canvas.transform);
        BuildCredits(canvas.transform, hud);
        ui.uiAnchor = Kit.UI("Panels", canvas.transform, 0, 0, Screen.width, Screen.height).transform;
        // These prefab members are named by strings, like the other Set chains, so a typo shows up
        // only at run time.
        ui.Set("idlePrefab", Panels.idle)
            .Set("craftingPrefab", Panels.crafting)
            .Set("buildingPrefab", Panels.buildingPane)
            .Set("characterPrefab", Panels.characterSelection)
            .Set("characterInfoPrefab", Panels.characterInfo)
            .Set("potionSelectionPrefab", Panels.potionSelection)
            .Set("popupPrefab", Panels.popup)
            .Set("facebookPrefab", Panels.facebookLogin)
            .Set("runSelectionPrefab", Panels.runSelection)
            .Set("gatchaPrefab", Panels.gatcha)
            .Set("heroSelectionPrefab", Panels.heroSelection);
        EventSystemObject();

        // The session's links
        session.cameraController = cameraController;
        session.partyController = party;
        session.townManager = town;
        session.enemySpawner = enemies;
        session.terrainController = terrain;
        session.pickupSpawner = pickups;
        session.playerInputManager = input;
        session.campfireManager = campfires;
        session.scoreManager = scores;
        session.friendMarkerManager = friends;
        session.questManager = quests;
        // The session gets the party's root object as well as its controller.
        session.playerPartyParent = party.gameObject;
        session.uiAnim = hud.GetComponent<Animator>();
        session.inputAnim = inputPanel;
        session.townAnim = town.GetComponent<Animator>();
        session.worldMap = worldMap;
        session.mountainsAnim = mountains;
        // The HUD's Start Quest button calls session.StartRun, and its Animator and label are
        // handed back to the session.
        var startQuest = Kit.Button(hud.transform, "StartQuestButton", "Start Quest", session.StartRun, 0, -400);
        session.startButtonAnimator = startQuest.gameObject.Add<Animator>();
        // Passing true makes GetComponentInChildren search inactive children too, so the label is
        // found even while it is hidden.
        session.startButtonLabel = startQuest.GetComponentInChildren<Text>(true);
    }

    static T Manager<T>(Transform managers) where T : Component
    {
        // Each manager sits on its own object named after its type, for example "ScoreManager",
        // under Managers.
        return Kit.Obj(typeof(T).Name, managers).Add<T>();
    }

    static PartyController BuildParty(Transform world, CameraController cameraController)
    {
        // The party root sits at x −3, y −0.49.
        var go = Kit.Obj("Party", world, -3, -0.49f);
        go.Add<SortingGroup>();
        var party = go.Add<PartyController>();
        party.characterPrefab = Prefabs.hero;
        party.controller = cameraController;
        return party;
    }

    static BackgroundController Background(Transform parent, string name, float y)
    {
        var go = Kit.Obj(name, parent, 0, y);
        var background = go.Add<BackgroundController>();
        // Slots 0, 1 and 2 sit at x −20, 0 and 20. Each is scaled 20.1 wide, a tenth more than the
        // 20-unit spacing, so neighbouring slots overlap slightly.
        background.backgroundCloseSlots = Enumerable.Range(0, 3).Select(i =>
        {
            var slot = Kit.SpriteChild(go.transform, "Slot" + i, null, -20 + 20 * i, 0);
            slot.transform.localScale = new Vector3(20.1f, 10, 1);
            return slot.gameObject;
        }).ToArray();
        return background;
    }

    static TerrainController BuildTerrain(Transform world)
    {
        var go = Kit.Obj("Terrain", world);
        var terrain = go.Add<TerrainController>();
        terrain.piecesParent = Kit.Obj("Pieces", go.transform);
        // The backgrounds and anchors are children of the world, not of the terrain object. Only
        // Pieces is under the terrain.
        terrain.Set("farBackground", Background(world, "FarBackground", 3))
            .Set("midBackground", Background(world, "MidBackground", 1))
            .Set("farAnchor", Kit.Obj("FarAnchor", world).transform)
            .Set("midAnchor", Kit.Obj("MidAnchor", world).transform);
        return terrain;
    }

    static EnemySpawner BuildEnemySpawner(Transform world)
    {
        var spawner = Kit.Obj("EnemySpawner", world).Add<EnemySpawner>();
        spawner.enemyParent = Kit.Obj("Enemies", world);
        spawner.bonusEnemySpawnPercent = 10;
        spawner.numberOfPotentialBonusEnemies = 2;
        // Enemies appear 9 ahead of the camera and are despawned 12 behind it. That matches the 12
        // units the ground boxes of the tiles reach back.
        spawner.spawnFromCameraOffset = new Vector2(9, -0.4f);
        spawner.minDistanceForSpawn = 4;
        spawner.enemyAutoDespawnLeftPosition = 12;
        return spawner;
    }

    static PickupSpawner BuildPickupSpawner(Transform world)
    {
        var spawner = Kit.Obj("PickupSpawner", world).Add<PickupSpawner>();
        // The item database is read from the same path as the ItemManager's.
        spawner.pickupDatabase = Kit.Asset<PickupDatabase>("data/Pickups");
        spawner.itemDatabase = Kit.Asset<ItemDatabase>("data/ItemDatabase");
        spawner.pickupsParent = Kit.Obj("Pickups", world);
        // The pickups parent carries a tag and an AudioSource, unlike the enemy parent.
        spawner.pickupsParent.tag = "PickupParent";
        spawner.pickupsParent.Add<AudioSource>();
        spawner.coinPrefab = Prefabs.coin;
        spawner.coin5Prefab = Prefabs.coin5;
        spawner.heartPrefab = Prefabs.heart;
        spawner.chestPrefab = Prefabs.chest;
        spawner.itemPrefab = Prefabs.item;
        spawner.passiveFeedbackTextPrefab = Prefabs.passiveFeedbackText;
        spawner.spawnFromCameraOffsetX = 9;
        spawner.maxSimultaneousAutoPickups = 5;
        spawner.minDistanceForSpawn = 3;
        spawner.pickupAutoDespawnLeftPosition = 12;
        spawner.chanceOfItemDrop = 0.3f;
        return spawner;
    }

    static CampfireManager BuildCampfireManager(Transform world)
    {
        var campfires = Kit.Obj("CampfireManager", world).Add<CampfireManager>();
        // Campfires are spaced 150 apart, each placed 10 ahead.
        campfires.distanceBetweenCampfires = 150;
        campfires.leadingDistanceForCampfire = 10;
        campfires.campfirePrefab = Prefabs.campfire;
        campfires.campfireParent = Kit.Obj("Campfires", world);
        return campfires;
    }

    // The town: its buildings are what the player clicks (Barracks, AlchemyLab, Mine, Castle).
    static TownManager BuildTown(Transform world)
    {
        var go = Kit.Obj("Town", world);
        go.Add<Animator>();
        var town = go.Add<TownManager>();
        // The buildings sit at x −6, −2 and 2 and the castle at 6, all at y 2.5, four units apart.
        town.barracksHotspots = Building(go.transform, "Barracks", -6, UnlockableBuildingType.BARRACKS);
        town.alchemyHotspots = Building(go.transform, "AlchemyLab", -2, UnlockableBuildingType.ALCHEMY);
        town.mineHotspots = Building(go.transform, "Mine", 2, UnlockableBuildingType.MINE);
        var castle = Kit.Obj("Castle", go.transform, 6, 2.5f);
        castle.Add<SpriteRenderer>().sprite = Kit.Sprite("sprites/town/castle");
        ClickArea(castle);
        castle.Add<CastleButton>();
        // The notifications sit 2 above their building. The locks use the default y of 0, at the
        // building's origin.
        town.castleNotification = Sign(castle.transform, "CastleNotification", "!", 2);
        town.barracksNotification = Sign(town.barracksHotspots.transform, "BarracksNotification", "!", 2);
        town.alchemyNotification = Sign(town.alchemyHotspots.transform, "AlchemyNotification", "!", 2);
        town.minesNotification = Sign(town.mineHotspots.transform, "MineNotification", "!", 2);
        town.barracksLock = Sign(town.barracksHotspots.transform, "BarracksLock", "Locked");
        town.alchemyLock = Sign(town.alchemyHotspots.transform, "AlchemyLock", "Locked");
        town.minesLock = Sign(town.mineHotspots.transform, "MineLock", "Locked");
        return town;
    }

    // A notification or a lock over a building: the icon, shown as a short text.
    static GameObject Sign(Transform building, string name, string text, float y = 0)
    {
        var go = Kit.Obj(name, building, 0, y);
        go.Add<Text>().text = text;
        return go;
    }

    static GameObject Building(Transform town, string name, float x, UnlockableBuildingType type)
    {
        var go = Kit.Obj(name, town, x, 2.5f);
        // The sprite path comes from the lowercased name: "AlchemyLab" gives
        // sprites/town/alchemylab.
        go.Add<SpriteRenderer>().sprite = Kit.Sprite("sprites/town/" + name.ToLowerInvariant());
        ClickArea(go);
        go.Add<BuildingHotspot>().buildingType = type;
        return go;
    }

    // What takes the clicks on a building: a trigger, which the heroes pass (and jump) in front of.
    static void ClickArea(GameObject building)
    {
        // A 3 by 3 trigger centred on the building, so it takes clicks without blocking anything.
        var area = building.Add<BoxCollider2D>();
        area.size = new Vector2(3, 3);
        area.isTrigger = true;
    }

    static GameHUDUI BuildHUD(Transform canvas, SessionManager session, TerrainController terrain, ComboManager combos)
    {
        var go = Kit.UI("HUD", canvas, 0, 0, Screen.width, Screen.height);
        go.Add<Animator>();
        var hud = go.Add<GameHUDUI>();
        var t = go.transform;
        hud.feedbackFlasher = Kit.UI("FeedbackFlasher", t, 0, 0, Screen.width, Screen.height).Add<Image>();
        // Red at zero alpha with no raycast target, so it stays invisible until its alpha is
        // raised and never catches touches meant for the controls beneath it.
        hud.feedbackFlasher.color = new Color(1, 0, 0, 0);
        hud.feedbackFlasher.raycastTarget = false;
        hud.countdown = Kit.Label(t, "Countdown", "", 0, 100);
        hud.progressSlider = Kit.UI("ProgressSlider", t, 0, 480, 800, 30).Add<Slider>();
        // The slider's background image is handed to the terrain, not to the HUD.
        terrain.Set("progressBarBackground", Kit.UI("Background", hud.progressSlider.transform, 0, 0, 800, 30).Add<Image>());
        hud.coinAnchor = (RectTransform)Kit.UI("CoinAnchor", t, -860, 480, 40, 40).transform;
        hud.messageFeedbackPanel = Kit.UI("FeedbackPanel", t, 0, 250, 600, 150);
        hud.feedbackLabel = Kit.Label(hud.messageFeedbackPanel.transform, "FeedbackLabel", "", 40, 0);
        hud.feedbackIcon = Kit.UI("FeedbackIcon", hud.messageFeedbackPanel.transform, -250, 0, 80, 80).Add<Image>();
        hud.feedbackIconDeath = Kit.Sprite("sprites/ui/skull");
        hud.worldMapStars = Kit.Label(t, "WorldMapStars", "", 760, 420);
        hud.worldMapStarsIcon = Kit.UI("WorldMapStarsIcon", t, 680, 420, 40, 40).Add<Image>();
        hud.advertsButton = Kit.Button(t, "AdvertsButton", "Free Cake", hud.AdvertsButtonPress, 800, 200).gameObject;
        hud.gatchaButton = Kit.Button(t, "GatchaButton", "Wish", hud.GatchaButtonPress, 800, 100).gameObject;
        hud.cakeTimer = Kit.Label(t, "CakeTimer", "", -600, 440);
        hud.settingsButton = Kit.Button(t, "SettingsButton", "Settings", hud.SettingsButtonPress, 860, 480).gameObject;

        var settings = Kit.UI("SettingsUI", t, 0, 0, 800, 600).Add<SettingsUI>();
        hud.settingsUI = settings;
        // The button is built with no handler because the handler belongs to the AudioButton added
        // next; OnClick binds it once that component exists. The pause button follows the same
        // order.
        var audio = Kit.Button(settings.transform, "AudioButton", "Sound", null, 0, 100);
        hud.audioButton = audio.gameObject.Add<AudioButton>();
        audio.OnClick(hud.audioButton.ButtonPress);
        hud.audioButton.buttonImage = audio.GetComponent<Image>();
        hud.audioButton.enabledSprite = Kit.Sprite("sprites/ui/audio_on");
        hud.audioButton.disabledSprite = Kit.Sprite("sprites/ui/audio_off");
        Kit.Button(settings.transform, "CreditsButton", "Credits", settings.CreditsButtonPress, 0, 0);
        Kit.Button(settings.transform, "FacebookButton", "Log in with Facebook", session.FacebookLogin, 0, -100).gameObject.AddComponent<FacebookButton>();
        Kit.Button(settings.transform, "SettingsCloseButton", "Close", settings.CloseButtonPress, 350, 250);
        // The settings panel starts hidden, with its buttons already wired.
        settings.gameObject.SetActive(false);

        Stat(t, "GoldCounter", StatTrackerUI.Stat.GOLD_ALL, -760, 480);
        Stat(t, "CakeCounter", StatTrackerUI.Stat.CAKE_WALLET, -600, 480);
        Stat(t, "ScoreCounter", StatTrackerUI.Stat.SCORE_SESSION, 500, 480);
        Stat(t, "BestScoreCounter", StatTrackerUI.Stat.SCORE_BEST, 500, 440);

        var quest = Kit.UI("Quest", t, -700, 380, 400, 80).Add<QuestUI>();
        quest.goalTitle = Kit.Label(quest.transform, "QuestGoal", "", 0, 15);
        quest.progressQty = Kit.Label(quest.transform, "QuestProgress", "", 0, -15);

        var comboObject = Kit.UI("ComboBar", t, 0, 400, 300, 40);
        comboObject.Add<Image>();
        var combo = comboObject.Add<ComboBar>();
        combo.comboManager = combos;
        // The three ultra levels give Fill0 to Fill2 at x −100, 0 and 100, each 100 wide, covering
        // the 300-wide bar. colorLevels holds five colours.
        combo.fillLevels = Enumerable.Range(0, combos.ultraLevels.Length)
            .Select(i => Kit.UI("Fill" + i, comboObject.transform, -100 + 100 * i, 0, 100, 40).Add<Image>()).ToArray();
        combo.colorLevels = new[] { Color.white, Color.yellow, new Color(1, 0.5f, 0), Color.red, new Color(1, 0, 1) };
        combo.comboNumber = Kit.Label(comboObject.transform, "ComboNumber", "", 180, 0);
        combo.shaker = combo.comboNumber.gameObject.Add<UIShaker>();

        var ultraBar = Kit.UI("UltraBar", t, 0, 350, 300, 20);
        ultraBar.Add<CanvasGroup>();
        ultraBar.Add<UltraBar>().ultraFill = ultraBar.Add<Image>();
        var ultraHelp = Kit.UI("UltraHelp", t, 0, 300, 400, 40);
        ultraHelp.Add<CanvasGroup>();
        var help = ultraHelp.Add<UltraHelp>();
        help.arrows = new[] { Kit.UI("ArrowLeft", ultraHelp.transform, -180, 0, 30, 30).Add<Image>(), Kit.UI("ArrowRight", ultraHelp.transform, 180, 0, 30, 30).Add<Image>() };
        help.text = Kit.UI("UltraHelpText", ultraHelp.transform, 0, 0, 300, 40).Add<TextMeshProUGUI>();
        help.text.text = "Hold to unleash!";

        var pause = Kit.Button(t, "PauseButton", "Pause", null, 760, 480);
        var pauseButton = pause.gameObject.Add<PauseButton>();
        pause.OnClick(pauseButton.ButtonPress);
        pauseButton.buttonImage = pause.GetComponent<Image>();
        pauseButton.enabledSprite = Kit.Sprite("sprites/ui/play");
        pauseButton.disabledSprite = Kit.Sprite("sprites/ui/pause");

        // The party in the corner: the hero in each party slot.
        var partyUI = Kit.UI("Party", t, -760, -300, 300, 300).Add<PartyUI>();
        partyUI.parent = Kit.UI("PartySlots", partyUI.transform, 0, 0, 300, 300);
        // There are three slots at y 100, 0 and −100. Set passes each slot its index.
        for (int i = 0; i < 3; i++)
        {
            var slot = Kit.UI("PartySlot" + i, partyUI.parent.transform, 0, 100 - 100 * i, 300, 90).Add<PartySlotUI>();
            slot.Set("partySlot", i);
            slot.characterSprite = Kit.UI("Portrait", slot.transform, -100, 0, 80, 80).Add<Image>();
            slot.countLabel = Kit.UI("HeroName", slot.transform, 50, 0, 200, 40).Add<TextMeshProUGUI>();
        }

        var boss = Kit.UI("BossHUD", t, 0, 440, 600, 30).Add<BossHUDUI>();
        boss.healthBar = Kit.UI("BossHealth", boss.transform, 0, 0, 600, 30).Add<Slider>();
        Kit.UI("DisconnectionIcon", t, 900, -500, 40, 40).Add<Image>().gameObject.Add<DisconnectionIcon>();
        return hud;
    }

    static void Stat(Transform parent, string name, StatTrackerUI.Stat stat, float x, float y)
    {
        // Each counter is 150 by 40, counts up gradually, and writes into a Text on its own
        // object.
        var tracker = Kit.UI(name, parent, x, y, 150, 40).Add<StatTrackerUI>();
        tracker.stat = stat;
        tracker.gradualUpdate = true;
        tracker.label = tracker.gameObject.Add<Text>();
    }

    // The touch areas: the left half jumps, the right half attacks.
    static Animator BuildInput(Transform canvas, PlayerInputManager input)
    {
        var go = Kit.UI("InputPanel", canvas, 0, 0, Screen.width, Screen.height);
        var animator = go.Add<Animator>();
        var zone = go.Add<InputZone>();
        zone.commands = Kit.UI("Commands", go.transform);
        zone.attackImage = Kit.UI("AttackImage", zone.commands.transform, 800, -400, 120, 120).Add<Image>();
        zone.jumpImage = Kit.UI("JumpImage", zone.commands.transform, -800, -400, 120, 120).Add<Image>();
        zone.attackNormal = Kit.Sprite("sprites/ui/attack");
        zone.attackDown = Kit.Sprite("sprites/ui/attack_down");
        zone.jumpNormal = Kit.Sprite("sprites/ui/jump");
        zone.jumpDown = Kit.Sprite("sprites/ui/jump_down");

        // Worked example for a 1920-wide screen: the jump area is 960 wide at x −480, covering
        // −960 to 0, and the attack area mirrors it from 0 to 960. The two halves meet at the
        // centre without overlapping.
        var jump = Kit.UI("JumpInput", go.transform, -Screen.width / 4f, 0, Screen.width / 2f, Screen.height);
        // A fully transparent image draws nothing but remains a raycast target, so the area still
        // catches touches.
        jump.Add<Image>().color = new Color(1, 1, 1, 0);
        jump.Add<JumpInputArea>();
        var attack = Kit.UI("AttackInput", go.transform, Screen.width / 4f, 0, Screen.width / 2f, Screen.height);
        attack.Add<Image>().color = new Color(1, 1, 1, 0);
        attack.Add<CharacterInputArea>().characterLayer = LayerMask.GetMask("Character", "ActiveCharacter");
        // The input manager reads the TouchInputArea on each half, not the jump or attack
        // components.
        input.jumpInput = jump.Add<TouchInputArea>();
        input.attackInput = attack.Add<TouchInputArea>();
        input.inputZone = zone;
        return animator;
    }

    // The quest map: a button per run (Run_<shortCode>).
    static WorldMap BuildWorldMap(Transform canvas)
    {
        var go = Kit.UI("WorldMap", canvas, 0, 0, Screen.width, Screen.height);
        var map = go.Add<WorldMap>();
        Kit.Label(go.transform, "WorldMapTitle", "Choose a quest", 0, 450);
        var runs = Kit.UI("RunButtons", go.transform, 0, 100, 1600, 200);
        runs.Add<HorizontalLayoutGroup>().spacing = 40;
        map.runButtonsParent = runs.transform;
        map.runButtonPrefab = Panels.runButton;
        // Back hides the map through Hide(true). The map starts inactive.
        Kit.Button(go.transform, "WorldMapCloseButton", "Back", () => map.Hide(true), 800, 450);
        go.SetActive(false);
        return map;
    }

    static EndGameUI BuildEndGame(Transform canvas)
    {
        var go = Kit.UI("EndGameUI", canvas, 0, 0, 1400, 900);
        var end = go.Add<EndGameUI>();
        var t = go.transform;
        end.titleBanner = Kit.UI("TitleBanner", t, 0, 380, 800, 120).Add<Image>();
        end.title = Kit.Label(end.titleBanner.transform, "Title");
        end.questTitle = Kit.Label(t, "QuestTitle", "", 0, 280);
        end.questDifficulty = Kit.Label(t, "QuestDifficulty", "", 0, 240);
        var close = Kit.Button(t, "ContinueButton", "", end.CloseButtonPress, 0, -380);
        // The continue label starts blank, and its Text is kept so it can be filled in later.
        end.closeButtonText = close.GetComponentInChildren<Text>(true);
        end.jingle = go.Add<AudioSource>();
        end.jingleWin = new AudioClip { name = "jingle_win" };
        end.jingleFail = new AudioClip { name = "jingle_fail" };
        end.bannerSucceed = Kit.Sprite("sprites/ui/banner_succeed");
        end.bannerFail = Kit.Sprite("sprites/ui/banner_fail");

        end.succeedLayer = Kit.UI("SucceedLayer", t, 0, 0, 1400, 500);
        var s = end.succeedLayer.transform;
        end.pointsEarned = Kit.Label(s, "PointsEarned", "", -200, 180);
        end.coinsEarned = Kit.Label(s, "CoinsEarned", "", 200, 180);
        Stat(s, "TotalScore", StatTrackerUI.Stat.SCORE_TOTAL, -200, 140);
        Stat(s, "WalletGold", StatTrackerUI.Stat.GOLD_WALLET, 200, 140);
        end.itemsParent = Row("Items", s, 0, 80).gameObject;
        end.enemiesParent = Row("Enemies", s, 0, -40).gameObject;
        end.charactersSucceedParent = Row("Heroes", s, 0, -160).gameObject;
        // This is Scenes.Tile, not the terrain Tile in Prefabs. Item and enemy tiles carry a count
        // label; hero tiles do not.
        end.itemPrefab = Tile("ItemTile", true);
        end.enemiesPrefab = Tile("EnemyTile", true);
        end.characterPrefab = Tile("HeroTile", false);

        end.failLayer = Kit.UI("FailLayer", t, 0, 0, 1400, 500);
        end.charactersFailParent = Row("Heroes", end.failLayer.transform, 0, 0).gameObject;
        end.characterDeadPrefab = Tile("DeadHeroTile", false);
        end.campfireCompletePercentage = Kit.Label(end.failLayer.transform, "CompletePercentage", "", 0, 150);
        go.SetActive(false);
        return end;
    }

    static Transform Row(string name, Transform parent, float x, float y)
    {
        var row = Kit.UI(name, parent, x, y, 1200, 100);
        row.Add<HorizontalLayoutGroup>().spacing = 20;
        return row.transform;
    }

    // An icon (with a count) in a list of the results screen.
    static GameObject Tile(string name, bool counted)
    {
        // The tile is parentless and becomes a prefab, so the results screen clones it into its
        // rows.
        var go = Kit.UI(name, null, 0, 0, 80, 80);
        go.Add<Image>();
        if (counted) Kit.Label(go.transform, "Count", "", 30, -30);
        return Kit.Prefab(go);
    }

    static HeroUnlockUI BuildHeroUnlock(Transform canvas)
    {
        var go = Kit.UI("HeroUnlockUI", canvas, 0, 0, 1000, 800);
        var unlock = go.Add<HeroUnlockUI>();
        unlock.jingle = go.Add<AudioSource>();
        // Only the inner panel is hidden. The HeroUnlockUI root stays active, unlike the other
        // screens, whose roots are deactivated.
        unlock.parent = Kit.UI("HeroUnlockPanel", go.transform, 0, 0, 1000, 800);
        var t = unlock.parent.transform;
        unlock.button = Kit.Button(t, "UnlockHeroButton", "", null, 0, -300);
        unlock.buttonText = unlock.button.GetComponentInChildren<Text>(true);
        Kit.Button(t, "HeroUnlockCloseButton", "Close", unlock.CloseButtonPress, 450, 350);
        // Fill runs after the unlock and close buttons exist and receives the panel's transform.
        unlock.Fill(t);
        unlock.parent.SetActive(false);
        return unlock;
    }

    static AdvertsUI BuildAdverts(Transform canvas)
    {
        var go = Kit.UI("AdvertsUI", canvas, 0, 0, 1000, 800);
        var adverts = go.Add<AdvertsUI>();
        var t = go.transform;
        adverts.characterBlurb = Kit.Label(t, "AdvertBlurb", "", 0, 300);
        adverts.actionButton = Kit.Button(t, "AdvertActionButton", "", adverts.ActionButtonPress, 0, -300);
        adverts.closeButton = Kit.Button(t, "AdvertCloseButton", "Close", adverts.CloseButtonPress, 450, 350);
        adverts.coinIcon = Kit.Sprite("sprites/ui/coin");
        adverts.cakeIcon = Kit.Sprite("sprites/ui/cake");
        // The item and special reward panels occupy the same 600 by 300 area at the centre.
        adverts.rewardPanelItem = Kit.UI("RewardItem", t, 0, 0, 600, 300);
        adverts.rewardIcon = Kit.UI("RewardIcon", adverts.rewardPanelItem.transform, -100, 0, 100, 100).Add<Image>();
        adverts.rewardQuantity = Kit.Label(adverts.rewardPanelItem.transform, "RewardQuantity", "", 100, 0);
        adverts.rewardPanelSpecial = Kit.UI("RewardSpecial", t, 0, 0, 600, 300);
        adverts.rewardSpecialDesc = Kit.Label(adverts.rewardPanelSpecial.transform, "RewardDescription");
        go.SetActive(false);
        return adverts;
    }

    static void BuildCredits(Transform canvas, GameHUDUI hud)
    {
        var go = Kit.UI("CreditsUI", canvas, 0, 0, 1000, 900);
        var credits = go.Add<CreditsUI>();
        var scroll = Kit.UI("CreditsScroll", go.transform, 0, 0, 900, 800);
        credits.scrollRect = scroll.Add<ScrollRect>();
        // The dragger is linked back to the CreditsUI on the parent object.
        scroll.Add<CreditsUIRectDragger>().creditsUI = credits;
        credits.creditEntryParent = Kit.UI("CreditEntries", scroll.transform, 0, 0, 900, 800);
        credits.creditEntryPrefab = Panels.creditEntry;
        credits.creditsDatabase = Kit.Asset<CreditsDatabase>("data/Credits");
        Kit.Button(go.transform, "CreditsCloseButton", "Close", credits.CloseButtonPress, 450, 400);
        // This link is why BuildHUD must run first: the settings panel's Credits button reaches
        // this screen through it.
        hud.settingsUI.creditsUI = credits;
        go.SetActive(false);
    }
}
