/// <summary>
/// Three values, one per kind of building that can be unlocked.
/// </summary>
public enum UnlockableBuildingType
{
    ALCHEMY,
    BARRACKS,
    MINE
}
