/*
 * Fills in the popup's title and message and spawns one button per PopupAction; pressing any
 * button runs that button's action, if it has one, and then destroys the whole popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MultiOptionPopup : MonoBehaviour {

	public Text titleLabel;
	public Text messageLabel;
	public Transform buttonParent;
	public GameObject buttonPrefab;

	public void Show(string title, string message, params PopupAction[] buttonAction) {
		this.titleLabel.text = title;
		this.messageLabel.text = message;

		foreach(PopupAction action in buttonAction) {
			GameObject spawnedButtonObj = Instantiate(buttonPrefab, this.buttonParent);
			PopupButton spawnedButton = spawnedButtonObj.GetComponent<PopupButton>();

			spawnedButton.Setup(action.isInteractable, () => {
				if(action.buttonAction != null) {
					action.buttonAction();
				}

				// Hiding runs after the action, so a button with a null action still closes the
				// popup.
				this.Hide();
			}, action.text);
		}

	}

	void Hide() {
		Destroy(this.gameObject);
	}
}
