/*
 * Shows the attached image every frame while GameSparks reports no authenticated session.
 */
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class DisconnectionIcon : MonoBehaviour
{
	private Image icon;

	void Start()
	{
		icon = GetComponent<Image>();
	}

	void Update()
	{
		icon.enabled = !GS.Authenticated;
	}
}
