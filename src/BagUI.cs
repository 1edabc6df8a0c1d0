/*
 * Rebuilds a list of item tracker widgets on Start and again after every OnItemChange event. For
 * each configured slot it gets a map from short code to count, using resources for the crafting
 * slot. It keeps one entry per code that has a blueprint, provided the sources list includes
 * CRAFTED. Each kept item gets a fresh prefab instance under the anchor, set up with only its
 * short code, so the counts are not passed on.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagUI : MonoBehaviour
{
    public Transform anchor;
    public GameObject prefab;
    public List<Item.EquipmentSlot> slots;
    public List<ItemSource> sources;

    System.Action<string> refreshAction;

    private void Start()
    {
        Refresh();
        // The handler is kept in a field so OnDestroy can unsubscribe the same delegate instance.
        refreshAction = (i) => { Refresh(); };
        ItemManager.instance.OnItemChange += refreshAction;
    }

    public void OnDestroy()
    {
        ItemManager.instance.OnItemChange -= refreshAction;
    }

    void Refresh()
    {
        // clear current children
        foreach (Transform child in anchor)
        {
            if(child != null && child.gameObject != null)
                Destroy(child.gameObject);
        }

        List<Item> itemsToDisplay = new List<Item>();

        foreach(Item.EquipmentSlot slot in slots)
        {
            Dictionary<string, int> itemCounts = new Dictionary<string, int>();
            if(slot == Item.EquipmentSlot.CRAFTING_RESOURCE)
            {
                itemCounts = ItemManager.instance.GetResources();
            }
            else
            {
                itemCounts = ItemManager.instance.GetItems(slot);
            }

            foreach(KeyValuePair<string, int> itemCountPair in itemCounts)
            {
                // Skips codes already collected from an earlier slot, so an item found in two
                // slots is shown once.
                if(itemsToDisplay.Find(x => x.shortCode == itemCountPair.Key) != null)
                {
                    continue;
                }

                if(CraftingManager.instance.GetBlueprint(itemCountPair.Key) != null && sources.Contains(ItemSource.CRAFTED))
                {
                    itemsToDisplay.Add(ItemManager.instance.FindItem(itemCountPair.Key));
                }
            }
        }

        foreach(Item item in itemsToDisplay)
        {
            ItemTrackerUI tracker = Instantiate(prefab, anchor).GetComponent<ItemTrackerUI>();
            tracker.Setup(item.shortCode);
        }
    }
}
