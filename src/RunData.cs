using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One quest on the world map, as the server defines it.
/// </summary>
[Serializable]
public class RunData
{
    public string shortCode;
    public string title;
    public bool isSpecialEvent;

    public TerrainData terrain;
    public RangedFloat length;              //!< Distance to the campfire
    public AnimationCurve difficulty;       //!< Enemy level over the run's progress (0-1)
    public List<string> enemyNames;         //!< Enemies and bosses met on the run
    public RangedInt bosses;
    public AnimationCurve spawnRate;        //!< Seconds between enemy spawns over the run's progress
    public RangedFloat pickupRate;          //!< Seconds between automatic pickups
    public RunPickupData pickupData;
    public int starcombo;                   //!< Best combo that earns the combo star

    // The enemy level reached at the end of the run
    public static int CalculateDifficulty(RunData run)
    {
        return Mathf.RoundToInt(run.difficulty.Evaluate(1f));
    }

    public static string GetRunDifficultyPresentationString(int difficulty)
    {
        if (difficulty <= 1)
        {
            return "Easy";
        }
        if (difficulty <= 3)
        {
            return "Normal";
        }
        return "Hard";
    }
}

/// <summary>
/// The pickups spawned automatically on a run, with their weights (matched by index).
/// </summary>
[Serializable]
public class RunPickupData
{
    public Pickup.PrefabType[] pickups;
    public float[] weighting;
}

/// <summary>
/// The look of a run's ground: its environment and the tiles it picks from, weighted by index.
/// </summary>
[Serializable]
public class TerrainData
{
    public string environmentKey;
    public TerrainPiece[] terrain;
    public int[] weighting;
}
