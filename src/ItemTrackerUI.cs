/*
 * Shows one item's icon, set once in Setup, and its count, read again from ItemManager every frame
 * once a non-empty key is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTrackerUI : MonoBehaviour
{
	[SerializeField]
	Image itemSprite;
	[SerializeField]
	Text itemAmount;
	string itemKey;

	public void Setup(string itemKey)
	{
		this.itemKey = itemKey;
		Item item = ItemManager.instance.FindItem(itemKey);

		// An unknown key leaves the current icon in place.
		if (item != null)
		{
			itemSprite.sprite = item.icon;
		}
	}

	void Update()
	{
		if (!string.IsNullOrEmpty(itemKey))
		{
			itemAmount.text = ItemManager.instance.GetItemCount(itemKey).ToString();
		}
	}
}
