/*
 * Tracks the castle's level and what each level brings. Awake fetches the level definitions and,
 * only once they arrive, the saved level, so every lookup runs against an empty list until both
 * callbacks have fired. Upgrade spends gold, stores and pushes the new level, applies the level's
 * behaviours to the other managers, and then refreshes the town. Buildings are not opened by
 * Upgrade itself; they count as open whenever the current level reaches the level that unlocks
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingDefinitions
{
    public List<BuildingLevel> levels = new List<BuildingLevel>();
}

[Serializable]
public class BuildingSaveData
{
    public int level;
}

/// <summary>
/// The castle's level. Each level is bought with gold and brings what its behaviours say; a town building opens at the
/// level that unlocks it.
/// </summary>
public class BuildingManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static BuildingManager instance;

    /// <summary>
    /// Starts empty, so before the fetch returns, GetLevel yields null, costs read 0 and every
    /// building counts as unlocked at level 0.
    /// </summary>
    BuildingDefinitions definitions = new BuildingDefinitions();
    BuildingSaveData save = new BuildingSaveData();

    public int CurrentLevel { get { return save.level; } }

    /// <summary>
    /// The level the next upgrade reaches, 0 once the castle is at its highest.
    /// </summary>
    public int NextUpgradeLevel { get { return GetLevel(CurrentLevel + 1) == null ? 0 : CurrentLevel + 1; } }

    void Awake()
    {
        instance = this;
        GamesparksManager.instance.GetRuntimeData<BuildingDefinitions>("defs_building", (defs) =>
        {
            definitions = defs;
            // The save is requested inside this callback, so it is never read before the
            // definitions that give its level meaning.
            InitialiseRuntimeData();
        });
    }

    public void InitialiseRuntimeData()
    {
        GamesparksManager.instance.GetRuntimeData<BuildingSaveData>("building", (data) =>
        {
            save = data;
        });
    }

    BuildingLevel GetLevel(int level)
    {
        // Returns the first entry with that number in list order, or null when none exists.
        return definitions.levels.Find(x => x.level == level);
    }

    public int GetNextUnlockCost()
    {
        BuildingLevel next = GetLevel(NextUpgradeLevel);
        return next == null ? 0 : next.unlockCost;
    }

    public string GetNextUpgradeDesc()
    {
        BuildingLevel next = GetLevel(NextUpgradeLevel);
        return next == null ? string.Empty : next.description;
    }

    public string GetShortLevelDescription(int level)
    {
        BuildingLevel buildingLevel = GetLevel(level);
        return buildingLevel == null ? string.Empty : buildingLevel.shortDescription;
    }

    /// <summary>
    /// Buys the next level (free: without paying) and applies what it brings. Refused when the gold is short.
    /// </summary>
    public void Upgrade(bool free)
    {
        BuildingLevel next = GetLevel(NextUpgradeLevel);
        // Short-circuiting means a free upgrade never calls SpendCurrency, and nothing is spent
        // when there is no next level.
        if (next == null || (!free && !CurrencyManager.instance.SpendCurrency(Currency.GOLD, next.unlockCost)))
        {
            return;
        }

        // The new level is stored and pushed before the behaviours run.
        save.level = next.level;
        GamesparksManager.instance.SetRuntimeData("building", save);

        // UNLOCK_BUILDING has no case here; it takes effect through GetBuildingUnlocked reading
        // CurrentLevel and the town refresh below.
        foreach (BuildingBehaviour behaviour in next.behaviours)
        {
            switch (behaviour.type)
            {
                case BuildingBehaviour.BehaviourType.UNLOCK_PARTY_SLOT:
                    // Adds to the current count rather than setting it, so each level's value must
                    // be applied only once.
                    CharacterManager.instance.PartySlotsUnlocked += behaviour.value;
                    break;
                case BuildingBehaviour.BehaviourType.RAISE_HERO_LEVEL_CAP:
                    CharacterManager.instance.MaxLevel += behaviour.value;
                    break;
                case BuildingBehaviour.BehaviourType.ENABLE_ULTRA:
                    SaveManager.instance.SetUltraEnabled(true);
                    FindObjectOfType<UltraManager>().SetEnabled(true);
                    break;
            }
        }

        TownManager.instance.UpdateDisplayedBuildings();
    }

    /// <summary>
    /// The sum of the values of every castle level's behaviours of that type.
    /// </summary>
    public int GetTotalValue(BuildingBehaviour.BehaviourType type)
    {
        int total = 0;
        // Counts levels whether or not they have been reached, so two levels giving party slots of
        // 1 and 2 total 3.
        foreach (BuildingLevel level in definitions.levels)
        {
            foreach (BuildingBehaviour behaviour in level.behaviours)
            {
                if (behaviour.type == type) total += behaviour.value;
            }
        }
        return total;
    }

    /// <summary>
    /// The castle level that opens the building, 0 if it is open from the start.
    /// </summary>
    public int GetBuildingUnlockLevel(UnlockableBuildingType building)
    {
        // Takes the first level in list order that has an UNLOCK_BUILDING behaviour for this
        // building.
        BuildingLevel unlocking = definitions.levels.Find(x => Array.Exists(x.behaviours,
            b => b.type == BuildingBehaviour.BehaviourType.UNLOCK_BUILDING && b.building == building));
        return unlocking == null ? 0 : unlocking.level;
    }

    public bool GetBuildingUnlocked(UnlockableBuildingType building)
    {
        // Example: with an unlock level of 3 and a current level of 2 this is false; a building
        // that no level unlocks gets 0 and is always open.
        return CurrentLevel >= GetBuildingUnlockLevel(building);
    }

    public string GetBuildingName(UnlockableBuildingType building)
    {
        switch (building)
        {
            case UnlockableBuildingType.ALCHEMY: return "Alchemy Lab";
            case UnlockableBuildingType.BARRACKS: return "Barracks";
            // Any value other than the two above is treated as the mine.
            default: return "Mine";
        }
    }

    public string GetBuildingDesc(UnlockableBuildingType building)
    {
        switch (building)
        {
            case UnlockableBuildingType.ALCHEMY: return "Heroes brew potions here from the ingredients you bring back from quests.";
            case UnlockableBuildingType.BARRACKS: return "Choose your party, unlock new heroes and level them up.";
            default: return "Heroes left in town dig gold here, even while you are away.";
        }
    }
}
