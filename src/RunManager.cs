using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RunDefinitions
{
    public string introRun;
    public int specialEventReward;
    public List<RunData> runs = new List<RunData>();
}

/// <summary>
/// The quests the player can go on, loaded from the server's definitions.
/// </summary>
public class RunManager : MonoBehaviour
{
    public static RunManager instance;

    RunDefinitions definitions = new RunDefinitions();

    void Awake()
    {
        instance = this;

        // The session picks the intro run in its Start
        GamesparksManager.instance.GetRuntimeData<RunDefinitions>("defs_runs", (data) => definitions = data);
    }

    public RunData GetIntroRun()
    {
        return definitions.runs.Find(x => x.shortCode == definitions.introRun);
    }

    /// <summary>
    /// The runs shown on the world map: every story run, and the special event until it is completed.
    /// </summary>
    public List<RunData> GetRuns()
    {
        return definitions.runs.FindAll(x => !x.isSpecialEvent || IsSpecialEventOpen(x));
    }

    bool IsSpecialEventOpen(RunData run)
    {
        // The player's special event comes with their data from the server
        if (!SaveManager.instance.IsRuntimeDataInitialised)
        {
            return false;
        }

        LocalSpecialEventData specialEvent = SaveManager.instance.GetLocalSpecialEventData();

        // A special event the player has not been offered yet starts now
        if (specialEvent == null || specialEvent.runName != run.shortCode)
        {
            specialEvent = new LocalSpecialEventData();
            specialEvent.creationTime = DateTime.UtcNow.Ticks;
            specialEvent.runName = run.shortCode;
            SaveManager.instance.SetLocalSpecialEventData(specialEvent);
        }

        return !specialEvent.completed;
    }

    public int GetSpecialEventReward()
    {
        return definitions.specialEventReward;
    }
}
