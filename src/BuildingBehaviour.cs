using System;

/// <summary>
/// What a castle level brings when it is reached: a building, party slots, a higher hero level cap, or the ultra attack.
/// </summary>
[Serializable]
public class BuildingBehaviour
{
    public enum BehaviourType
    {
        UNLOCK_BUILDING,
        UNLOCK_PARTY_SLOT,
        RAISE_HERO_LEVEL_CAP,
        ENABLE_ULTRA
    }

    public BehaviourType type;
    public UnlockableBuildingType building;
    public int value;
}
