using System;

/// <summary>
/// A quest from the server's definitions: reach goalQty of something in runs for a gold reward.
/// </summary>
[Serializable]
public class QuestDetail
{
    public enum QuestType
    {
        KILL_ENEMIES,
        PICKUP_COINS,
        PICKUP_HEARTS
    }

    public string shortCode;
    public QuestType questType;
    // For KILL_ENEMIES: the kind of enemy that counts, NA for any
    public EnemyType enemyType;
    // Shown on the quest panel; {0} is the goal
    public string descriptionShort;
    public int goalQty;
    public int goldReward;
}
