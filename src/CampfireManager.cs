/*
 * Controls the campfire that ends a run. Init starts a coroutine that checks once per second
 * whether the boss is dead and enough distance has passed since the last campfire. If so, it
 * starts the terrain transition and spawns a campfire five seconds later. The public methods each
 * move State through its stages, and SpawnCampfire passes this manager to the Campfire through
 * Init. At AT_CAMPFIRE any pending results are saved, stars are awarded and the end screen opens.
 * ContinueFromCampfire records the distance so the next campfire is measured from there.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telemetry;
using UnityEngine;

public class CampfireManager : MonoBehaviour
{
    public enum State
    {
        NONE,
        READY_TO_SPAWN,
        SPAWNED,
        APPROACHING,
        SETTING_TO_CAMPFIRE,
        AT_CAMPFIRE,
        LEAVING
    }

    public static CampfireManager instance;

    private readonly float spawnHeight = -1f;
    [Header("Cusomisable properties")]
    public int distanceBetweenCampfires;
    /// <summary>
    /// How far ahead of the camera an offset campfire is placed.
    /// </summary>
    public int leadingDistanceForCampfire;

    [Header("Key scene objects")]
    public GameObject campfirePrefab;
    public GameObject campfireParent;

    private EnemySpawner enemySpawner;
    private PickupSpawner pickupSpawner;
    private GameObject currentCampfire;
    public State currentState { get; private set; }

    /// <summary>
    /// Distance travelled at the last ContinueFromCampfire. It is the point from which
    /// distanceBetweenCampfires is measured.
    /// </summary>
    private float lastCampfirePos;
    public float nextCampfirePos;
    private bool nextCampfireHasOffset;
    /// <summary>
    /// Makes sure the far-background transition starts only once per campfire cycle.
    /// ReachedCampfire clears it.
    /// </summary>
    private bool startedBgTransition;

    void Awake()
    {
        instance = this;
    }

    public void Init(EnemySpawner enemySpawner, PickupSpawner pickupSpawner)
    {
        this.enemySpawner = enemySpawner;
        enemySpawner.campfireManager = this;
        this.pickupSpawner = pickupSpawner;

        currentState = State.NONE;
        startedBgTransition = false;

        StartCoroutine("CampfireSpawner");
    }

    public void SpawnStartingCampfire()
    {
        nextCampfirePos = Camera.main.transform.position.x;
        nextCampfireHasOffset = false;
        SpawnCampfire();
    }

    IEnumerator CampfireSpawner()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            // Requiring State NONE stops a retrigger, because the state changes to READY_TO_SPAWN
            // at once. With distanceBetweenCampfires 200 and the last campfire at 0, this fires
            // once distance passes 200.
            if (currentState == State.NONE && enemySpawner.killedBoss && (ScoreManager.instance.distanceTravelled - lastCampfirePos) > distanceBetweenCampfires)
            {
                //start transition
                ChatManager.instance.TriggerChatSpecificCategory(ChatScript.TriggerType.RUN_END,0);
                currentState = State.READY_TO_SPAWN;
                nextCampfireHasOffset = true;
                Invoke("SpawnCampfire", 5f);
                TerrainController.instance.TransitionBackToTown();
            }

            // The far background starts changing 40 units before the campfire trigger, at 160 in
            // the example above.
            if((!startedBgTransition) && currentState == State.NONE && enemySpawner.killedBoss && (ScoreManager.instance.distanceTravelled - lastCampfirePos) > (distanceBetweenCampfires - 40))
            {
                TerrainController.instance.TransitionBackToTownFarBackground();
                startedBgTransition = true;
            }
        }
    }

    private void SpawnCampfire()
    {
        currentState = State.SPAWNED;
        
        if (nextCampfireHasOffset)
        {
            // A campfire reached by travelling is placed ahead of the camera, while the starting
            // campfire sits at the camera's x.
            nextCampfirePos = Camera.main.transform.position.x + leadingDistanceForCampfire;
        }
        else
        {
            nextCampfirePos = Camera.main.transform.position.x;
        }

        Vector3 campfirePos = new Vector3(nextCampfirePos, -0.4f, 0);
        // Enemies and pickups within 2 units of the campfire's x are removed so nothing overlaps
        // it.
        enemySpawner.RemoveAllNearPoint(campfirePos.x, 2f);
        pickupSpawner.RemoveAllNearPoint(campfirePos.x, 2f);
        currentCampfire = Instantiate(campfirePrefab);
        currentCampfire.transform.SetParent(campfireParent.transform);
        currentCampfire.transform.position = campfirePos;
        currentCampfire.GetComponent<Campfire>().Init(this);
    }

    public void ReachedCampfire()
    {
        // Repeated calls while approaching are ignored, so results, town entry and telemetry
        // happen once.
        if (currentState == State.APPROACHING)
            return;

        currentState = State.APPROACHING;
        SessionManager.instance.SetResultsState(SessionManager.ResultsState.CAMPFIRE_REACHED);
        SessionManager.instance.EnteringTown();
        enemySpawner.RemoveAll();

        startedBgTransition = false;

        //TELEMETRY
        if(!PlayerPrefs.HasKey("TELEMETRY_FIRST_COMPLETE")){

            Dictionary<string,object> data = new Dictionary<string, object>();
            data.Add("goldEarned",SessionManager.instance.coinsEarnedFromRun);
            Telemetry.Telemetry.SendTelemetry("first_quest_complete","1",data);

            PlayerPrefs.SetInt("TELEMETRY_FIRST_COMPLETE", 1);
        }else{

            Dictionary<string,object> data = new Dictionary<string, object>();
            data.Add("goldEarned",SessionManager.instance.coinsEarnedFromRun);
            data.Add("runName",SessionManager.instance.currentRun.shortCode);

            List<AnimatedCharacter> partyMembers = PartyController.instance.GetActiveParty();
            for (int i = 0; i<partyMembers.Count;i++){
                data.Add("heroInParty" + i,partyMembers[i].snapshot.character.shortCode);
            }

            Telemetry.Telemetry.SendTelemetry("quest_complete","1",data);

        }
            
    }

    public void ContinueFromCampfire()
    {
        currentState = State.LEAVING;
        // Storing the current distance restarts the spacing count for the next campfire.
        lastCampfirePos = ScoreManager.instance.distanceTravelled;
        currentCampfire.GetComponent<BoxCollider2D>().enabled = false;
        currentCampfire.GetComponent<Campfire>().SetState(false);
        // The collider is turned off at once so the party does not trigger it again, and the
        // object is removed after 5 seconds.
        Destroy(currentCampfire, 5f);
    }

    public void ArrivedCampfire()
    {
        currentState = State.SETTING_TO_CAMPFIRE;
    }

    public void AtCampfire()
    {
        currentState = State.AT_CAMPFIRE;
        currentCampfire.GetComponents<BoxCollider2D>().ToList().ForEach(x => x.enabled = false);

        // Results are processed only when a results state is pending. It is set back to NONE
        // afterwards, so a later arrival does not award them again.
        if (SessionManager.instance.resultsState != SessionManager.ResultsState.NONE) {
            if (SessionManager.instance.currentRun.isSpecialEvent) //is this a special event run?
            {
                //When a special event level has been completed, only allow gold to be earned once
                LocalSpecialEventData localSpecialEventData = SaveManager.instance.GetLocalSpecialEventData();
                localSpecialEventData.completed = true;
                SaveManager.instance.SetLocalSpecialEventData(localSpecialEventData);
                CurrencyManager.instance.EarnCurrency(Currency.GOLD, RunManager.instance.GetSpecialEventReward(), "Special Event Reward");
            }
            else
            {
                //Save the Highscore to the player's leaderboard
                SaveHighscore();
            }

            //SET STARS FOR COMPLETED STORY MODE LEVEL
            //Update Completion
            UpdateCompletionStars();

            enemySpawner.RemoveAll();

            UIManager.instance.endGameUI.SetState(true);
            UIManager.instance.endGameUI.SetContent(SessionManager.ResultsState.CAMPFIRE_REACHED);

            SessionManager.instance.SetResultsState(SessionManager.ResultsState.NONE);
        }

        PartyController.instance.GetPartyPassives(false).ForEach(x =>
        {
            x.OnArrivedCampfire();
        });

        ChatManager.instance.OnArrivedTown();
    }

    void UpdateCompletionStars()
    {
        int distStars = 0;
        int comboStars = 0;
        int damageStars = 0;

        // Reaching the campfire always earns the distance star. The combo star needs the run's
        // best combo to reach starcombo; for example, with a target of 20, a best of 25 earns it.
        // The damage star needs a run with no damage taken.
        distStars = 1;

        int targetCombo = SessionManager.instance.currentRun.starcombo;
        ComboManager combo = FindObjectOfType<ComboManager>();
        if (combo.BestRunCombo >= targetCombo) comboStars = 1;

        if(PartyController.instance.damageTakenOnRun == false) damageStars = 1;

        string shortCode = SessionManager.instance.currentRun.shortCode;
        SaveManager.instance.SetCompletionStars(shortCode, distStars, comboStars, damageStars);
    }

    static void SaveHighscore()
    {
        //Turns off the TextInput object in the game world, the next time the player loads the game world, it will load that the player has already posted their highscore
        SessionManager.instance.inputAnim.gameObject.SetActive(false);

        string gameWorld = SessionManager.instance.currentRun.shortCode;

        // Sends the score and run code as a GameSparks event. The reply arrives through the
        // callback and is only logged.
        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("SUBMIT_RUN_HIGHSCORE")
            .SetEventAttribute("SCORE", ScoreManager.instance.lastSessionScore)
            .SetEventAttribute("LEVEL_ID", gameWorld)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("posted highscore successfully...");
                }
                else
                {
                    Debug.LogWarning("Error posting score");
                }
            });
    }

    public void LeftCampfire()
    {
        currentState = State.NONE;
    }

    public float GetProgressTowardsCampfire()
    {
        return ScoreManager.instance.distanceTravelled;
    }

    public float GetPercentageProgressTowardsCampfire()
    {
        // Uses the total distance travelled, not the distance since lastCampfirePos. For example,
        // 300 / (250 + 50) gives 1.0.
        return GetProgressTowardsCampfire() / (distanceBetweenCampfires + leadingDistanceForCampfire);
    }

    public void Reset()
    {
        foreach(Transform t in campfireParent.transform)
        {
            Destroy(t.gameObject);
        }

        // Zeroing the position makes the next campfire be measured from the start.
        lastCampfirePos = 0;
    }
}
