/*
 * Sets a spawned button's label and whether it can be clicked, and adds a click listener that
 * calls the supplied action.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class PopupButton : MonoBehaviour {

	public Text textLabel;
	public Button button;

	public void Setup(bool isInteractable, Action action, string text) {
		this.textLabel.text = text;
		button.onClick.AddListener(() => {
			action();
		});

		button.interactable = isInteractable;
	}
}
