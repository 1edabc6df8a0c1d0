/*
 * Drives the potion-blueprint chooser for one hero and crafting slot. Show and Hide fire the
 * animator's show and hide triggers and toggle HUD buttons; IsHidden destroys the whole object.
 * ShowPotions stores the hero and slot, rebuilds one button per blueprint unlocked at the
 * manager's level, and clears the selection. SetCurrentBlueprint passes the choice to the
 * selected-blueprint panel and highlights the chosen button. CollectAll collects from every slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CraftingUI : MonoBehaviour
{
	private const string ANIM_EVENT_ENTER = "show";
	private const string ANIM_EVENT_EXIT = "hide";

	public Animator anim;

	public GameObject blueprintUI;

	public GameObject blueprintPrefab;

	public Transform blueprintAnchor1;

	public Transform blueprintAnchor2;

	public GameObject collectAllButton;

	public Text characterAssignCount;

	public GameObject descriptionPanel;

	public GameObject requirementsPanel;

	public GameObject brewConfimPanel;

	public CraftingSelectedBlueprint selectedBlueprint;

	private int currentSlot;

	private Character character;

	private List<CraftingBlueprintButton> allButtons;

	public void Show()
	{
		UIManager.instance.gameHudui.ToggleAdverstButton(false);
		UIManager.instance.gameHudui.ToggleGatchaButton(false);
		this.anim.SetTrigger(ANIM_EVENT_ENTER);
	}

	public void ShowPotions(Character character, int slot)
	{
		this.character = character;
		currentSlot = slot;
		blueprintUI.SetActive(true);

		// Destroy takes effect at the end of the frame; allButtons is replaced below, so only the
		// new buttons are toggled later.
		foreach (Transform child in this.blueprintAnchor1)
		{
			Destroy(child.gameObject);
		}

		foreach (Transform child in this.blueprintAnchor2)
		{
			Destroy(child.gameObject);
		}

		allButtons = new List<CraftingBlueprintButton>();

		// Keeps blueprints whose level is at or below the manager's level, in ascending level
		// order; level 0 goes under the first anchor and all others under the second.
		foreach (CraftingBlueprint blueprint in CraftingManager.instance.GetAllBlueprints().FindAll(x => x.craftingLevel <= CraftingManager.instance.level).OrderBy((y) => y.craftingLevel))
		{
			CraftingBlueprintButton bpButton = GameObject.Instantiate(this.blueprintPrefab, blueprint.craftingLevel == 0 ? this.blueprintAnchor1 : this.blueprintAnchor2).GetComponent<CraftingBlueprintButton>();
			bpButton.Setup(character, blueprint);

			allButtons.Add(bpButton);
		}

		// Starts with nothing selected, which hides the requirement, description and brew panels.
		SetCurrentBlueprint(null, null);
	}

	public void HidePotions()
	{
		blueprintUI.SetActive(false);
	}

	public void Hide()
	{
		TownManager.instance.InititaliseAdvertProvider();
		UIManager.instance.gameHudui.ToggleGatchaButton(true);
		this.anim.SetTrigger(ANIM_EVENT_EXIT);
	}

	public void IsHidden()
	{
		Destroy(this.gameObject);
	}

	public void SetCurrentBlueprint(CraftingBlueprintButton craftingBlueprintButton, CraftingBlueprint blueprint)
	{
		// The panel receives a null blueprint when the selection is cleared.
		selectedBlueprint.Setup(character, currentSlot, blueprint);

		ToggleRequirementsInfo(blueprint != null);
		ToggleDescriptionInfo(blueprint != null);
		ToggleBrewConfirmInfo(blueprint != null);

		// Clears every highlight before setting the chosen one, so at most one button stays
		// highlighted.
		foreach (CraftingBlueprintButton blueprintButton in allButtons)
		{
			blueprintButton.ToggleButtonState(false);
		}

		if (craftingBlueprintButton != null)
		{
			craftingBlueprintButton.ToggleButtonState(true);
		}

	}

	public void GotMappedItems(Item item, int amount)
	{
		Debug.LogError(string.Format("Got {0} {1}", amount, item.displayName));
	}

	public void UpdateAssignCount(int assigned, int avail)
	{
		// For example 3 assigned of 5 available shows "3/5".
		characterAssignCount.text = assigned+ "/" + avail;
	}

	public void CollectAll()
	{
		// Visits every slot index, sending telemetry only for slots that yielded more than zero
		// potions.
		for (int i = 0; i < CraftingManager.instance.slots.Length; i++)
		{
			int amountCollected;
			string itemKey;
			CraftingManager.instance.Collect(i, out itemKey, out amountCollected);

			if (amountCollected > 0)
			{
				var telemetryDictionary = new System.Collections.Generic.Dictionary<string, object> {
					{ "potionName", itemKey },
					{ "quantity", amountCollected },
				};

				Telemetry.Telemetry.SendTelemetry("potion_claimed", "1", telemetryDictionary);
			}
		}
	}

	public void ToggleRequirementsInfo(bool show)
	{
		requirementsPanel.SetActive(show);
	}

	public void ToggleDescriptionInfo(bool show)
	{
		descriptionPanel.SetActive(show);
	}

	public void ToggleBrewConfirmInfo(bool show)
	{
		brewConfimPanel.SetActive(show);
	}
}
