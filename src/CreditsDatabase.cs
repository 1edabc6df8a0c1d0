/*
 * Holds the credits as an asset list of text lines, each flagged as a heading or not, in display
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CreditEntry
{
	public string info;

	public bool isTitle;
}

[CreateAssetMenu(fileName = "Credits Database", menuName = "Forever Quest/Databases/Credits Database", order = 6)]
public class CreditsDatabase : ScriptableObject
{
	public List<CreditEntry> credits = new List<CreditEntry>();
}
