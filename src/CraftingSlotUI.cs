/*
 * Drives the display of one crafting table from the manager's entry at
 * CraftingManager.instance.slots[slotId]. Setup must run first: it stores the slot index and the
 * parent building UI, then calls RefreshInfo. RefreshInfo redraws the table for the ACTIVE, EMPTY
 * or LOCKED state and caches the state, blueprint and per-potion craft time. Update polls every
 * frame and calls RefreshInfo again when the manager's state differs from the cached one. While a
 * craft is active, Update works out the finished and remaining counts from elapsed time, which
 * drive the labels, buttons, progress bar and particles. SelectPotion routes a tap by state:
 * unlock popup, hero selection, collect, or cancel popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CraftingSlotUI : MonoBehaviour
{

	#region CONSTANTS
	private const string POPUP_REFUND_TITLE = "Cancel";
	private const string POPUP_REFUND_MSG = "Stop making potions on this table and retrieve all unused materials and gold?";
	private const string POPUP_REFUND_YES = "Yes";
	private const string POPUP_REFUND_NO = "No";

	private const string POPUP_UNLOCK_TITLE = "Broken Table";
	private const string POPUP_UNLOCK_MSG = "If fixed, this table could be used to make potions from every day ingredients. \n \n Cost: {0} gold";
	private const string POPUP_UNLOCK_YES = "Fix";
	private const string POPUP_UNLOCK_NO = "Cancel";

	private const string POPUP_HEROES_TITLE = "No Heroes";
	private const string POPUP_HEROES_MSG = "You currently have no free heroes to assign to this table. Visit the Barracks to free some up, or to unlock more!";
	private const string POPUP_HEROES_YES = "OK";
	#endregion





	#region INSPECTOR
	[Header("Potion")]
	[SerializeField]
	private Sprite emptyPotionSprite;
	[SerializeField]
	private SpriteRenderer potion;

	[SerializeField]
	private Image potionCrafting; // Crafting sprite above the table



	[Header("Table")]
	[SerializeField]
	private Sprite fixedTableSprite;
	[SerializeField]
	private Sprite brokenTableSprite;
	[SerializeField]
	private SpriteRenderer table;



	[Header("Bowl")]
	[SerializeField]
	private GameObject bowl;
	[SerializeField]
	private ParticleSystem bowlParticles;



	[Header("Character")]
	[SerializeField]
	private Animator characterAnim;
	[SerializeField]
	private SpriteRenderer character;



	[Header("Other")]
	[SerializeField]
	private Slider progressBar;
	[SerializeField]
	private Text progressLabel;
	[SerializeField]
	private Text remainingAmountLabel;
	[SerializeField]
	private Text craftedAmountLabel;

	[SerializeField]
	private GameObject lockedIcon;

	[SerializeField]
	private GameObject buttonAdd;
	[SerializeField]
	private GameObject buttonFix;
	[SerializeField]
	private GameObject buttonCancel;
	[SerializeField]
	private GameObject buttonCollect;
	#endregion



	#region PRIVATE FIELDS
	private CraftingBuildingUI craftingBuildingUi;
	private int slotId;
	private CraftingSlot craftingSlot;
	private CraftingSlotState state;
	private CraftingBlueprint blueprint;
	private int craftTime;

	private Sprite itemSprite;

	private int amountToCollect;
	private int amountToCraft;
	#endregion

	/// <summary>
	/// The stored building UI is used later by the unlock action in SelectPotion to redraw every
	/// table, not just this one.
	/// </summary>
	public void Setup(int slotId, CraftingBuildingUI craftingBuildingUi)
	{
		this.craftingBuildingUi = craftingBuildingUi;
		this.slotId = slotId;
		RefreshInfo();
	}

	public void RefreshInfo()
	{
		// Re-reads the slot on every refresh, so the cached craftingSlot that Update and
		// SelectPotion use is only as current as the last call here.
		craftingSlot = CraftingManager.instance.slots[slotId];
		switch (craftingSlot.state)
		{
			case CraftingSlotState.ACTIVE:
				// The blueprint is kept because the craft time below comes from it.
				blueprint = CraftingManager.instance.GetBlueprint(craftingSlot.craftingInfo.itemKey);

				Item item = ItemManager.instance.FindItem(craftingSlot.craftingInfo.itemKey);

				potion.gameObject.SetActive(true);
				itemSprite = item.icon;
				potion.sprite = itemSprite;

				var mainParticles = bowlParticles.main;
				mainParticles.startColor = item.craftingColour;
				bowl.SetActive(true);

				character.gameObject.SetActive(true);
				Character charater = CharacterManager.instance.GetCharacter(craftingSlot.craftingInfo.character);
				// When the assigned character can't be found, the craft is cancelled and
				// RefreshInfo runs again to draw whatever state the manager reports afterwards;
				// the return skips the rest of this pass.
				if (charater == null)
				{
					// Character deleted/bugged, fatal error but this needs to be caught somewhere.
					CraftingManager.instance.CancelCraft(slotId);
					RefreshInfo();
					return;
				}
				// Seconds per potion for this hero; Update and SelectPotion divide elapsed time by
				// it to count finished brews.
				craftTime = blueprint.GetCraftTime(new CharacterSnapshot(charater));
				character.sprite = charater.spriteInfo.sprite;
				character.transform.SetLocalPositionY(charater.spriteInfo.yOffset);
				character.flipX = charater.spriteInfo.xFlip;
				characterAnim.runtimeAnimatorController = charater.spriteInfo.animator;
				// Rebind after swapping the controller so the animator starts from the new
				// controller's defaults, then holds the non-running pose.
				characterAnim.Rebind();
				characterAnim.SetBool("running", false);

				table.sprite = fixedTableSprite;
				lockedIcon.SetActive(false);

				buttonAdd.SetActive(false);
				buttonFix.SetActive(false);

				potionCrafting.gameObject.SetActive(true);
				potionCrafting.sprite = itemSprite;

				buttonCollect.SetActive(false);
				// Only the starting button layout; Update overrides Collect and Cancel every frame
				// from the collectable count.
				buttonCancel.SetActive(true);

				break;
			case CraftingSlotState.EMPTY:
				ShowEmptySlot();
				break;
			case CraftingSlotState.LOCKED:
				// A cost of zero or less leaves the table broken with no Fix button.
				int fixCost = CraftingManager.instance.GetUnlockCost(slotId);

				// Particles are stopped here because Update only manages them while the slot is
				// active.
				bowlParticles.Stop();

				potion.gameObject.SetActive(false);
				bowl.SetActive(false);

				progressBar.gameObject.SetActive(false);
				progressLabel.text = string.Empty;

				character.gameObject.SetActive(false);
				potionCrafting.gameObject.SetActive(false);
				craftedAmountLabel.text = string.Empty;

				table.sprite = brokenTableSprite;
				lockedIcon.SetActive(false);

				remainingAmountLabel.text = string.Empty;

				buttonAdd.SetActive(false);
				buttonFix.SetActive(fixCost > 0);

				buttonCollect.SetActive(false);
				buttonCancel.SetActive(false);

				break;
		}
		// Cached so Update can tell when the manager's state changes under this slot.
		state = craftingSlot.state;
	}

	/// <summary>
	/// Shows a fixed table with an empty potion and the Add button, and hides every crafting
	/// element.
	/// </summary>
	private void ShowEmptySlot()
	{
		potion.gameObject.SetActive(true);
		potion.sprite = emptyPotionSprite;

		bowlParticles.Stop();
		bowl.SetActive(true);

		progressBar.gameObject.SetActive(false);
		progressLabel.text = string.Empty;

		character.gameObject.SetActive(false);
		craftedAmountLabel.text = string.Empty;

		table.sprite = fixedTableSprite;
		potionCrafting.gameObject.SetActive(false);
		lockedIcon.SetActive(false);

		remainingAmountLabel.text = string.Empty;

		buttonAdd.SetActive(true);
		buttonFix.SetActive(false);

		buttonCollect.SetActive(false);
		buttonCancel.SetActive(false);
	}

	/// <summary>
	/// Telemetry is sent only when the manager reports more than zero potions collected.
	/// </summary>
	public void Collect()
	{
		int amountCollected;
		string itemKey;
		CraftingManager.instance.Collect(slotId, out itemKey, out amountCollected);

		if (amountCollected > 0)
		{
			var telemetryDictionary = new System.Collections.Generic.Dictionary<string, object> {
				{ "potionName", itemKey },
				{ "quantity", amountCollected },
			};

			Telemetry.Telemetry.SendTelemetry("potion_claimed", "1", telemetryDictionary);
		}
	}

	public void SelectPotion()
	{
		// Switches on the cached slot, so the branch matches the last RefreshInfo.
		switch (craftingSlot.state)
		{
			case CraftingSlotState.LOCKED:
				int fixCost = CraftingManager.instance.GetUnlockCost(slotId);
				// No popup at all when the cost is zero or less; the Fix action's bool argument is
				// whether current gold is at least the cost.
				if (fixCost > 0)
				{
					UIManager.instance.popup.Show(POPUP_UNLOCK_TITLE,
					string.Format(POPUP_UNLOCK_MSG, fixCost),
						new PopupAction(POPUP_UNLOCK_YES, () =>
						{
							CraftingManager.instance.UnlockCraftingSlot(slotId);
							// Redraws every table in the building after the unlock.
							craftingBuildingUi.UpdateAllTableSlots();
						}, CurrencyManager.instance.GetCurrency(Currency.GOLD) >= fixCost),
						new PopupAction(POPUP_UNLOCK_NO, () =>
						{

						}, true)
					);
				}
				break;
			case CraftingSlotState.EMPTY:
				// With no idle heroes only an information popup appears; otherwise hero selection
				// opens, and only a non-null hero leads to the potion list for this slot.
				if (CharacterManager.instance.GetCharacters(CharacterState.IDLE).Count == 0)
				{
					UIManager.instance.popup.Show(POPUP_HEROES_TITLE, POPUP_HEROES_MSG,
						new PopupAction(POPUP_HEROES_YES, () =>
						{

						}, true)
					);
				}
				else
				{
					UIManager.instance.heroSelection.Show((c) =>
					{
						if (c != null)
						{
							UIManager.instance.craftingUi.ShowPotions(c, slotId);
						}
					}, HeroDetail.POTION_SPEED);
				}

				break;
			case CraftingSlotState.ACTIVE:
				var timeSinceStart = DateTime.UtcNow.Subtract(craftingSlot.craftingInfo.startTime);
				// Integer division of ticks counts completed brews, e.g. craftTime 30 and 95 s
				// elapsed give 3, then capped at the ordered amount.
				int timesBrewed = (int)(timeSinceStart.Ticks / TimeSpan.FromSeconds(craftTime).Ticks);
				timesBrewed = Math.Min(timesBrewed, craftingSlot.craftingInfo.amount);

				amountToCollect = timesBrewed - craftingSlot.craftingInfo.amountCollected;
				// A tap collects when any finished potion is waiting; otherwise it offers to
				// cancel and refund.
				if (amountToCollect > 0)
				{
					Collect();
				}
				else
				{
					UIManager.instance.popup.Show(POPUP_REFUND_TITLE, POPUP_REFUND_MSG,
						new PopupAction(POPUP_REFUND_YES, () =>
						{
							CraftingManager.instance.CancelCraft(slotId);
						}, true),
						new PopupAction(POPUP_REFUND_NO, () =>
						{

						}, true)
					);
				}
				break;
		}
	}

	private void Update()
	{
		// Polling catches state changes made elsewhere, such as the manager cancelling or
		// unlocking this slot.
		if (state != CraftingManager.instance.slots[slotId].state)
		{
			RefreshInfo();
		}
		if (craftingSlot.state == CraftingSlotState.ACTIVE && craftingSlot.craftingInfo != null)
		{
			var timeSinceStart = DateTime.UtcNow.Subtract(craftingSlot.craftingInfo.startTime);
			// Example: craftTime 60, amount 5, amountCollected 1, 150 s elapsed gives timesBrewed
			// 2, amountToCollect 1 and amountToCraft 3.
			int timesBrewed = (int)(timeSinceStart.Ticks / TimeSpan.FromSeconds(craftTime).Ticks);
			timesBrewed = Math.Min(timesBrewed, craftingSlot.craftingInfo.amount);

			amountToCollect = timesBrewed - craftingSlot.craftingInfo.amountCollected;
			amountToCraft = craftingSlot.craftingInfo.amount - timesBrewed;

			if (remainingAmountLabel != null)
			{
				remainingAmountLabel.text = amountToCraft > 0 ? "x" + amountToCraft : string.Empty;
			}

			craftedAmountLabel.text = amountToCollect > 0 ? "x" + amountToCollect.ToString() : "x0";

			buttonCollect.SetActive(amountToCollect > 0);
			// Collect and Cancel never show together: Cancel only when nothing is waiting.
			buttonCancel.SetActive(amountToCollect < 1);

			if (amountToCraft > 0)
			{
				if (!bowlParticles.isPlaying)
				{
					bowlParticles.Play();
				}
				// Time spent on the brew in progress; in the example above 150 − 120 = 30 s, so
				// the bar reads 0.5 and 30 s are left.
				TimeSpan usedTime = timeSinceStart.Subtract(TimeSpan.FromSeconds(craftTime * timesBrewed));

				progressBar.gameObject.SetActive(true);
				progressBar.value = (float)usedTime.Ticks / TimeSpan.FromSeconds(craftTime).Ticks;

				TimeSpan timeLeftOnSlot = TimeSpan.FromSeconds(craftTime).Subtract(usedTime);
				double timeLeft = timeLeftOnSlot.TotalSeconds;
				string leftover;
				// 3725 s shows "1h 2m" and 75 s shows "1m 15s"; exactly 60 s falls through to
				// "60s" because the middle test is strictly greater.
				if (timeLeft >= 3600)
				{
					leftover = (int)(timeLeft / 3600) + "h"; //Hours
					leftover += " " + (int)((timeLeft % 3600) / 60) + "m"; // Minutes
				}
				else if (timeLeft > 60)
				{
					leftover = (int)(timeLeft / 60) + "m"; //Minutes
					leftover += " " + (int)((timeLeft % 60)) + "s"; //Seconds
				}
				else
				{
					leftover = (int)timeLeft + "s"; //Seconds
				}
				progressLabel.text = leftover;

				potionCrafting.gameObject.SetActive(true);
			}
			else
			{
				// Every ordered potion is brewed, so particles, bar and crafting icon are hidden
				// while uncollected potions may remain.
				if (bowlParticles.isPlaying)
				{
					bowlParticles.Stop();
				}
				progressBar.gameObject.SetActive(false);
				progressLabel.text = string.Empty;

				potionCrafting.gameObject.SetActive(false);
			}
		}
	}
}
