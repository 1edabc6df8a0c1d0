/*
 * Serializable save records: CharacterData holds one character's state, alive flag, party position
 * and last death time, and CharacterSaveData bundles a list of these with the unlocked party slot
 * count and a level cap.
 */
using GameSparks.Core;
using System;

[Serializable]
public class CharacterData
{
	public string shortCode;
	public CharacterState state;
	public bool isAlive;
	public int partyPosition;
	public DateTime lastDeath;
}

[Serializable]
public class CharacterSaveData
{
	public int partySlotsUnlocked;
	public System.Collections.Generic.List<CharacterData> states;
	public int maxLevel;

	public CharacterSaveData(int partySlotsUnlocked, int maxLevel, System.Collections.Generic.List<CharacterData> states)
	{
		this.partySlotsUnlocked = partySlotsUnlocked;
		// The caller's list reference is stored, not a copy.
		this.states = states;
		this.maxLevel = maxLevel;
	}
}
