using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartySlotUI : CharacterSlotUI 
{
	// Which slot to check on the party
	[SerializeField] private int partySlot;

	// Performs the initial refresh on the UI
	private void Start()
	{
		this.RefreshSlot();
	}

	/// <summary>
	/// Gets the characters that correspond to this slot.  For the Party Slot
	/// this is the character with the corresponding party slot.
	/// </summary>
	/// <returns>The characters.</returns>
	protected override List<Character> GetActiveCharacters()
	{
		List<Character> partyChars = CharacterManager.instance.GetCharacters(CharacterState.IN_PARTY);

		// Find the character with a party position that matches this slot
		Character matchingCharacter = partyChars.Find(x => CharacterManager.instance.GetPartyPosition(x.shortCode) == partySlot);

		if(matchingCharacter != null)
		{
			return new List<Character> { matchingCharacter };
		}

		return new List<Character>();
	}

	/// <summary>
	/// Gets the disallowed chars.  In the party slot UI we don't restrict characters
	/// either in the Barracks or already in your party
	/// </summary>
	/// <returns>The disallowed chars.</returns>
	protected override List<Character> GetDisallowedChars()
	{
		return new List<Character>();
	}

}
