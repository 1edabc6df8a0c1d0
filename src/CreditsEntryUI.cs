/*
 * Fills one credits row, outlining the text only for heading entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsEntryUI : MonoBehaviour
{

	public Text label;

	public Outline outline;

	public void SetContent(CreditEntry creditEntry)
	{
		label.text = creditEntry.info;
		outline.enabled = creditEntry.isTitle;
	}
}
