/*
 * Tracks score and distance for one session and keeps running totals in PlayerPrefs. Init loads
 * the saved totals and also sets instance, so it must run before anything uses
 * ScoreManager.instance. StartSession starts a coroutine that samples the active character's x
 * every 0.1 seconds, adds the change to distanceTravelled and checks quest-progress telemetry.
 * EndSession stops that coroutine, folds the session into the total, best and distance figures,
 * resets the session values and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calculates current session and total system score
/// </summary>
public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// This is assigned in Init rather than Awake, so it stays null until Init runs.
    /// </summary>
    public static ScoreManager instance;

    /// <summary>
    /// Distance travelled this session.
    /// </summary>
    public float distanceTravelled { get; private set; }

    /// <summary>
    /// The last session's score.
    /// </summary>
    public int lastSessionScore { get; private set; }
    private int currentSessionScore;

    /// <summary>
    /// Total store of score
    /// </summary>
    private int totalScore;
    private int bestScore;

    [Header("Stat modifiers")]
    public int distanceModifier;
    public int enemiesKilledModifier;
    public int coinModifier;

    private static string KEY_TOTAL_SCORE = "FQ_TOTAL_SCORE";
    private static string KEY_DISTANCE = "FQ_DISTANCE";
    private static string KEY_BEST_SCORE = "FQ_BEST_SCORE";

    private float playerStartPosX;

    //Telemetry checks
    bool first25PercCompleteChecked = false;
    bool first50PercCompleteChecked = false;
    bool first75PercCompleteChecked = false;

    /// <summary>
    /// The total distance is saved in whole units, and each session adds its truncated distance.
    /// </summary>
    int totalDistance = 0;

    public void Init()
    {
        // totalDistance is reset before loading, but a missing score key leaves totalScore and
        // bestScore at their previous in-memory values.
        totalDistance = 0;
        currentSessionScore = 0;
        if(PlayerPrefs.HasKey(KEY_TOTAL_SCORE))
        {
            totalScore = PlayerPrefs.GetInt(KEY_TOTAL_SCORE);
        }

        if(PlayerPrefs.HasKey(KEY_BEST_SCORE))
        {
            bestScore = PlayerPrefs.GetInt(KEY_BEST_SCORE);
        }

        if(PlayerPrefs.HasKey(KEY_DISTANCE))
        {
            totalDistance = PlayerPrefs.GetInt(KEY_DISTANCE);
        }
        
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void StartSession()
    {
        playerStartPosX = SessionManager.instance.playerPartyParent.transform.position.x;        
        // The coroutine is started by name so that StopCoroutine with the same string can stop it.
        StartCoroutine("ProgressTracker");
    }

    public void EndSession()
    {
        StopCoroutine("ProgressTracker");

        lastSessionScore = currentSessionScore;
        totalScore += currentSessionScore;
        bestScore = Mathf.Max(bestScore, currentSessionScore);
        // The distance is truncated toward zero before being added; for example, 12.8 adds 12.
        totalDistance += (int)distanceTravelled;

        distanceTravelled = 0;
        currentSessionScore = 0;

        PlayerPrefs.SetInt(KEY_DISTANCE, totalDistance);
        PlayerPrefs.SetInt(KEY_TOTAL_SCORE, totalScore);
        PlayerPrefs.SetInt(KEY_BEST_SCORE, bestScore);
        PlayerPrefs.Save();
    }

    public int GetSessionScore()
    {
        return currentSessionScore;
    }

    public int GetBestScore()
    {
        return bestScore;
    }

    public int GetTotalScore()
    {
        return totalScore;
    }

    /// <summary>
    /// Example: a modifier of 10 and a combo of 3 add 30.
    /// </summary>
    public void AddEnemyKill(int combo)
    {
        currentSessionScore += enemiesKilledModifier * combo;
    }

    internal void AddCoinCollected(int amount)
    {
        currentSessionScore += coinModifier * amount;
    }

    /// <summary>
    /// This resets only the session values and leaves the totals and PlayerPrefs unchanged.
    /// </summary>
    public void ClearStats()
    {
        distanceTravelled = 0;
        currentSessionScore = 0;
    }

    IEnumerator ProgressTracker()
    {
        var previousPos = PartyController.instance.ActiveCharacter.transform.position.x;
        while(true)
        {
            yield return new WaitForSeconds(0.1f);
            var newPos = PartyController.instance.ActiveCharacter.transform.position.x;
            // The difference is signed, so moving left reduces distanceTravelled.
            distanceTravelled += newPos - previousPos;
            previousPos = newPos;

            TelemetryUpdate();            
        }
    }

    void TelemetryUpdate()
    {
        // This is the fraction of the campfire leg covered. For example, 30 units with a spacing
        // of 100 and a lead of 20 gives exactly 0.25, which does not pass the strict greater-than
        // check.
        var val = distanceTravelled / (CampfireManager.instance.distanceBetweenCampfires + CampfireManager.instance.leadingDistanceForCampfire);
        // Nothing shown resets these instance flags, so each milestone is checked at most once per
        // instance even across sessions.
        if(val > 0.25f && !first25PercCompleteChecked)
        {
            if (!PlayerPrefs.HasKey("TELEMETRY_FIRST_25_PERC"))
            {
                Telemetry.Telemetry.SendTelemetry("first_quest_25_perc", "1");
                PlayerPrefs.SetInt("TELEMETRY_FIRST_25_PERC", 1);
            }
            first25PercCompleteChecked = true;
        }

        if(val > 0.5f && !first50PercCompleteChecked)
        {
            if (!PlayerPrefs.HasKey("TELEMETRY_FIRST_50_PERC"))
            {
                Telemetry.Telemetry.SendTelemetry("first_quest_50_perc", "1");
                PlayerPrefs.SetInt("TELEMETRY_FIRST_50_PERC", 1);
            }
            first50PercCompleteChecked = true;
        }

        if(val > 0.75f && !first75PercCompleteChecked)
        {
            if (!PlayerPrefs.HasKey("TELEMETRY_FIRST_75_PERC"))
            {
                Telemetry.Telemetry.SendTelemetry("first_quest_75_perc", "1");
                PlayerPrefs.SetInt("TELEMETRY_FIRST_75_PERC", 1);
            }
            first75PercCompleteChecked = true;
        }
    }
}
