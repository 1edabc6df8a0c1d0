/*
 * What a hero is doing: free in town, in the party, not yet unlocked, brewing in the alchemy lab
 * or working in the mine.
 */
public enum CharacterState
{
    IDLE,
    IN_PARTY,
    LOCKED,
    MAKING_POTIONS,
    MINING
}
