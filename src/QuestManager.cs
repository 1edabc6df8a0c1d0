/*
 * Loads the quest definitions from the server first and the saved quest after them, so the saved
 * shortCode can be matched against the loaded list. One current quest is kept with its progress.
 * Run events add progress only when they match its type, and for kill quests its enemy type too.
 * Reaching the goal pays the gold reward and draws the next quest, and each change is saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestDefinitions
{
    public List<QuestDetail> quests = new List<QuestDetail>();
}

[Serializable]
public class QuestSaveData
{
    public string shortCode;
    public int progress;
}

/// <summary>
/// The current quest and the progress towards its goal; a reached goal pays its gold and the next quest is drawn.
/// </summary>
public class QuestManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static QuestManager instance;

    public int currentQuestProgress { get; private set; }

    public int currentQuestGoalQty { get { return currentQuest == null ? 0 : currentQuest.goalQty; } }

    List<QuestDetail> quests = new List<QuestDetail>();
    QuestDetail currentQuest;

    const string DEFS_KEY = "defs_quests";
    const string SAVE_KEY = "quest";

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        InitialiseRuntimeData();
    }

    public void InitialiseRuntimeData()
    {
        GamesparksManager.instance.GetRuntimeData<QuestDefinitions>(DEFS_KEY, (defs) =>
        {
            quests = defs.quests ?? new List<QuestDetail>();
            GamesparksManager.instance.GetRuntimeData<QuestSaveData>(SAVE_KEY, (saved) =>
            {
                // An unknown or empty saved code leaves no current quest, but the saved progress
                // is still taken.
                currentQuest = quests.Find(x => x.shortCode == saved.shortCode);
                currentQuestProgress = saved.progress;
            });
        });
    }

    /// <summary>
    /// Draws the next quest (another than the last when there is a choice); an unfinished quest is kept.
    /// </summary>
    public void PickNewQuest()
    {
        // Only a finished quest, or no quest at all, lets a new one be drawn.
        if (currentQuest != null && currentQuestProgress < currentQuest.goalQty)
        {
            return;
        }

        // With a single definition nothing else is left, so the fallback below draws that same
        // quest again.
        List<QuestDetail> choices = quests.FindAll(x => x != currentQuest);
        if (choices.Count == 0)
        {
            choices = quests;
        }
        if (choices.Count == 0)
        {
            return;
        }

        // The int overload excludes its upper bound, so each index in choices can be drawn.
        currentQuest = choices[UnityEngine.Random.Range(0, choices.Count)];
        currentQuestProgress = 0;
        Save();
    }

    public string GetQuestDescriptionShort()
    {
        return currentQuest == null ? string.Empty : string.Format(currentQuest.descriptionShort, currentQuest.goalQty);
    }

    public void RequestUpdateProgress(QuestDetail.QuestType questType, int amount)
    {
        if (currentQuest != null && currentQuest.questType == questType)
        {
            AddProgress(amount);
        }
    }

    public void RequestUpdateProgressEnemy(int amount, EnemyType enemyType)
    {
        if (currentQuest != null && currentQuest.questType == QuestDetail.QuestType.KILL_ENEMIES
            && (currentQuest.enemyType == EnemyType.NA || currentQuest.enemyType == enemyType))
        {
            AddProgress(amount);
        }
    }

    void AddProgress(int amount)
    {
        // Zero or negative amounts are ignored, so progress never goes down.
        if (amount <= 0)
        {
            return;
        }

        // Clamped to the goal, e.g. progress 8, goal 10, amount 5 gives 10, which completes the
        // quest.
        currentQuestProgress = Math.Min(currentQuestProgress + amount, currentQuest.goalQty);
        if (currentQuestProgress < currentQuest.goalQty)
        {
            Save();
            return;
        }

        Debug.Log("Quest complete: " + GetQuestDescriptionShort() + " (+" + currentQuest.goldReward + " gold)");
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, currentQuest.goldReward, "Quest");
        // Progress now equals the goal, so PickNewQuest replaces the quest and saves the new one
        // with progress 0.
        PickNewQuest();
    }

    void Save()
    {
        GamesparksManager.instance.SetRuntimeData(SAVE_KEY, new QuestSaveData { shortCode = currentQuest.shortCode, progress = currentQuestProgress });
    }
}
