/*
 * Horizontal hero picker. Show rebuilds one button per idle character, sizes the scroll content to
 * fit them, and preselects the middle one. A button click or an arrow press picks a hero directly
 * and turns centre tracking off. While tracking is on, Update selects whichever button sits near
 * the screen's horizontal midpoint. Done, or a button's proceed callback, passes the chosen
 * character to the caller's callback and destroys the picker.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IdleHeroSelection : MonoBehaviour
{
	public GameObject buttonPrefab;
	public Transform buttonAnchor;
	public GameObject selectionParent;
	public Text selectedCharacterName;
	public Text selectedCharacterDesc;
	public ScrollRect characterScrollRect;

	private IdleHeroSelectionButton currentIdleHeroSelectionButton;
	private Character currentCharacter;
	private List<IdleHeroSelectionButton> allButtons;
	private float screenMidPoint;
	bool updateActiveFromDrag;
	/// <summary>
	/// When true, Update reselects from button positions; arrow presses and clicks clear it, and a
	/// begun drag sets it.
	/// </summary>
	bool dragUpdateActive;

	public void Show(System.Action<Character> callback, params HeroDetail[] details)
	{
		foreach (Transform child in buttonAnchor)
		{
			Destroy(child.gameObject);
		}

		allButtons = new List<IdleHeroSelectionButton>();

		// Total width adds one padding slot here, one slot per character, then two more prefab
		// widths; for example, 3 characters of width 100 and spacing 10 give 110 + 330 + 200 =
		// 640.
		float width = buttonPrefab.GetComponent<LayoutElement>().preferredWidth + buttonAnchor.gameObject.GetComponent<HorizontalLayoutGroup>().spacing;

		foreach (Character character in CharacterManager.instance.GetCharacters(new CharacterState[] { CharacterState.IDLE }))
		{
			GameObject go = Instantiate(buttonPrefab, buttonAnchor);
			go.GetComponent<IdleHeroSelectionButton>().Setup(character, (Character c) =>
			{
				callback(c);
				Hide();
			}, details);

			allButtons.Add(go.GetComponent<IdleHeroSelectionButton>());

			width += go.GetComponent<LayoutElement>().preferredWidth + buttonAnchor.gameObject.GetComponent<HorizontalLayoutGroup>().spacing;
		}

		width += buttonPrefab.GetComponent<LayoutElement>().preferredWidth * 2;

		float parentWidth = buttonAnchor.parent.GetComponent<RectTransform>().rect.width;

		// The content is never made narrower than its parent viewport.
		width = Mathf.Max(parentWidth, width);

		buttonAnchor.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

		selectionParent.SetActive(true);
		selectedCharacterName.text = string.Empty;
		selectedCharacterDesc.text = string.Empty;

		dragUpdateActive = true;

		// Screen.width / 2 is integer division, so an odd width such as 1081 gives 540.
		screenMidPoint = Screen.width / 2;

		if (allButtons.Count > 0)
		{
			// Centring the scroll matches the middle button picked next; 4 buttons give index 2
			// and 5 buttons give index 2.
			characterScrollRect.horizontalNormalizedPosition = .5f;
			int midPoint = allButtons.Count / 2;
			SelectCharacter(allButtons[midPoint], allButtons[midPoint].character);
		}
		else
		{
			ToggleDragUpdateEnabled(false);
		}
	}

	public void Hide()
	{
		Destroy(gameObject);
	}

	public void SelectCharacter(IdleHeroSelectionButton idleHeroSelectionButton, Character character)
	{
		currentCharacter = character;
		currentIdleHeroSelectionButton = idleHeroSelectionButton;
		selectedCharacterName.text = character.displayName;
		selectedCharacterDesc.text = currentIdleHeroSelectionButton.detailInfo;

		foreach (IdleHeroSelectionButton ib in allButtons)
		{
			if (ib == currentIdleHeroSelectionButton)
			{
				ib.ToggleHighlight(true);
			}
			else
			{
				ib.ToggleHighlight(false);
			}
		}
	}

	public void LeftButtonPress()
	{
		if (allButtons.Count == 0)
		{
			return;
		}

		if (currentIdleHeroSelectionButton != null)
		{
			int index = allButtons.IndexOf(currentIdleHeroSelectionButton);

			// Already at the first button, so neither the selection nor the scroll changes.
			if (index == 0)
			{
				return;
			}

			IdleHeroSelectionButton button = allButtons[index - 1];

			ToggleDragUpdateEnabled(false);
			SelectCharacter(button, button.character);

			// Each step moves the scroll by 1/count of its normalized range, for example 0.2 with
			// five buttons.
			float delta = 1.0f / allButtons.Count;

			characterScrollRect.horizontalNormalizedPosition = characterScrollRect.horizontalNormalizedPosition - delta;
		}
	}

	public void RightButtonPress()
	{
		if (allButtons.Count == 0)
		{
			return;
		}

		if (currentIdleHeroSelectionButton != null)
		{
			int index = allButtons.IndexOf(currentIdleHeroSelectionButton);

			if (index == allButtons.Count - 1)
			{
				return;
			}

			IdleHeroSelectionButton button = allButtons[index + 1];

			ToggleDragUpdateEnabled(false);
			SelectCharacter(button, button.character);

			float delta = 1.0f / allButtons.Count;

			characterScrollRect.horizontalNormalizedPosition = characterScrollRect.horizontalNormalizedPosition + delta;
		}
	}

	public void DoneButtonPress()
	{
		// Without buttons nothing was selected in Show, so the picker just closes.
		if (allButtons.Count == 0)
		{
			Hide();
		}

		if (currentIdleHeroSelectionButton != null)
		{
			currentIdleHeroSelectionButton.CallProceedCallback();
		}
	}

	public void ToggleDragUpdateEnabled(bool enabled)
	{
		dragUpdateActive = enabled;
	}

	void Update()
	{
		if (dragUpdateActive)
		{
			UpdateSelectedHeroOnDrag();
		}
	}

	public void UpdateSelectedHeroOnDrag()
	{
		if (allButtons.Count == 0)
		{
			return;
		}

		IdleHeroSelectionButton closeTo = null;

		foreach (IdleHeroSelectionButton ib in allButtons)
		{
			// A button counts as centred when its x is within 30 units either side of the
			// midpoint; if several qualify, the last in list order wins.
			if (ib.transform.position.x > screenMidPoint - 30)
			{
				if (ib.transform.position.x < screenMidPoint + 30)
				{
					closeTo = ib;
				}
			}
		}

		// Reselecting only on change avoids rewriting the texts and highlights every frame.
		if (closeTo != null && closeTo != currentIdleHeroSelectionButton)
		{
			SelectCharacter(closeTo, closeTo.character);
		}
	}
}
