/*
 * Mine overlay that shows banked gold and its cap, a collect button, per-slot views and a boost
 * offer. Show caches IdleManager, wires the collect button, subscribes RefreshUI to banked-gold
 * changes and starts the update tick. Hide unsubscribes and ends the tick before destroying the
 * object, so it must run for the handler and the tick to be released. Slot refresh follows the
 * same rule as the mine building: locked or null slots get no character.
 */
using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.UI;
using System;

public class IdleUI : MonoBehaviour
{
    public GameObject parent;
    public GameObject prefab;
    public Text bankedGold;
    public Text bankedMax;
    public Button collectButton;

    public GameObject boostPanelPrefab;
    public GameObject boostPanelParent;

    [SerializeField]
    IdleSlotUI[] idleSlots;

	IdleManager idleManager;

    public void Show()
    {
        if (idleManager == null)
        {
            idleManager = IdleManager.instance;
        }

        parent.SetActive(true);
		// Listeners are cleared first so a second Show does not collect twice per click.
		collectButton.onClick.RemoveAllListeners();
		collectButton.onClick.AddListener (() => {
			idleManager.EarnBankedGold ();
			RefreshUI();
		});
        idleManager.OnBankedGoldChange += RefreshUI;
        idleManager.StartUpdateTick();

        // The cap curve is sampled at the bank cap level and truncated; for example, 249.7 shows
        // as (249 max).
        bankedMax.text = "(" + (int)GlobalConfig.instance.data.maxBankedGoldCap.Evaluate(idleManager.bankCapLevel) + " max)";

        RefreshSlotList();
        RefreshUI();
        ShowBoostPanel();
    }

    void RefreshUI()
    {
        bankedGold.text = idleManager.bankedGold + " gold";
		// Collect can be pressed only while some gold is banked.
		collectButton.interactable = idleManager.bankedGold > 0;
    }

    public void RefreshSlotList()
    {
        int counter = 0;

        foreach (IdleSlot slot in IdleManager.instance.slots)
        {
            bool isLocked = !idleManager.unlockedSlots.Contains(counter);

            if (slot == null || isLocked)
            {
                idleSlots[counter].Setup(isLocked, null, counter);
            }
            else
            {
                idleSlots[counter].Setup(isLocked, isLocked ? null : slot.characterId, counter);
            }

            counter++;
        }
    }

    public void Hide()
    {
		// Unsubscribing before destruction stops IdleManager from calling RefreshUI on a destroyed
		// object.
		idleManager.OnBankedGoldChange -= RefreshUI;
		idleManager.EndUpdateTick();
        Destroy(gameObject);
    }

    public void ShowBoostPanel()
    {
        // No offer is shown while a boost is running; otherwise old panels are cleared so only one
        // remains.
        if (idleManager.boostActive)
        {
            return;
        }

        foreach (Transform child in boostPanelParent.transform)
        {
            Destroy(child.gameObject);
        }

        GameObject go = Instantiate(boostPanelPrefab);

        go.transform.SetParent(boostPanelParent.transform);

        RectTransform rect = go.transform.GetComponent<RectTransform>();

        // Stretch anchors with zero offsets make the panel fill its parent.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = rect.offsetMax = new Vector2(0, 0);

        go.GetComponent<BoostPanel>().SetContent("Sugar rush?", idleManager.GetBoostCost(), BoostPanel.BoostType.MINE);
    }

    public void HideBoostPanel()
    {
        foreach (Transform child in boostPanelParent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void RefreshSlotEarnRates()
    {
        foreach (IdleSlotUI isu in idleSlots)
        {
            isu.UpdateProductionAmount();
        }
    }
}
