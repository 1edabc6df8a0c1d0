/*
 * Describes one popup button: its label, the action run on press, and whether it can be pressed,
 * which defaults to true.
 */
using UnityEngine;
using UnityEngine.UI;

public struct PopupAction
{
	public string text;
	public System.Action buttonAction;
	public bool isInteractable;

	public PopupAction(string text, System.Action buttonAction, bool isInteractable = true)
	{
		this.text = text;
		this.buttonAction = buttonAction;
		this.isInteractable = isInteractable;
	}
}
