/*
 * Shows or hides the panel by switching the parent object's active state.
 */
using UnityEngine;

public class PartyUI : MonoBehaviour
{
	public GameObject parent;

	public void Show()
	{
		this.parent.SetActive(true);
	}

	public void Hide()
	{
		this.parent.SetActive(false);
	}
}
