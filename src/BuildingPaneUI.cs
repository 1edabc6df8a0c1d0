/*
 * Displays the castle's level panel from BuildingManager state: the current level, one line per
 * feature unlocked at each reached level, and either the next upgrade with its gold price or a
 * max-level notice. Refresh rebuilds all of this from scratch and runs on Show and after each
 * Upgrade, so nothing is cached between calls. Hide refreshes the town's notifications and
 * destroys the pane.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class BuildingPaneUI : MonoBehaviour
{
    public GameObject parent;

    public Image buildingImage;
    public TextMeshProUGUI buildingName;
    public TextMeshProUGUI buildingLevel;
    public TextMeshProUGUI buildingDesc;

    public TextMeshProUGUI nextLevelLabel;
    public TextMeshProUGUI nextLevelDesc;
    public TextMeshProUGUI reqDesc;
    public TextMeshProUGUI reqProgress;
    public TextMeshProUGUI buyText;
    public GameObject buyButton;
    public GameObject requirementObj;

    public Transform unlockAnchor;
    public GameObject unlockedFeaturePrefab;
    public GameObject unlockedObj;

    public Slider requirementBar;

    public void Refresh()
    {
        BuildingManager man = BuildingManager.instance;
        int currentLevel = man.CurrentLevel;

        buildingName.text = "Castle";
        buildingLevel.text = string.Format("Level: {0}", currentLevel);
        buildingDesc.text = "Unlocks new features and upgrades your town.";

        // Old feature lines are removed before new ones are added. Destroy takes effect only at
        // the end of the frame.
        foreach (Transform child in unlockAnchor)
        {
            Destroy(child.gameObject);
        }

        unlockedObj.SetActive(currentLevel != 0);
        // Levels are counted from 1, and a level with an empty short description adds no line. At
        // level 0 the whole unlocked section is hidden.
        for (int i = 1; i <= currentLevel; i++)
        {
            string desc = man.GetShortLevelDescription(i);
            if (!string.IsNullOrEmpty(desc))
            {
                GameObject obj = Instantiate(unlockedFeaturePrefab, unlockAnchor);
                obj.GetComponent<Text>().text = "- " + desc;
            }
        }

        // A NextUpgradeLevel of zero or below means no further upgrade exists.
        if (man.NextUpgradeLevel > 0)
        {
            nextLevelLabel.text = "Next upgrade at level " + man.NextUpgradeLevel;
            nextLevelDesc.text = "- " + man.GetNextUpgradeDesc();

            if (requirementObj != null)
            {
                requirementObj.SetActive(false);
            }

            buyButton.SetActive(true);
            int cost = man.GetNextUnlockCost();
            buyText.text = string.Format("Level Up ($" + cost + ")");
            // The buy button is enabled only when gold covers the cost; for example, a cost of 500
            // with 499 gold leaves it disabled.
            buyButton.GetComponent<Button>().interactable = cost <= CurrencyManager.instance.GetCurrency(Currency.GOLD);
        }
        else
        {
            nextLevelLabel.text = "Max Level Reached";
            nextLevelDesc.gameObject.SetActive(false);

            if (requirementObj != null)
            {
                requirementObj.SetActive(false);
            }

            buyButton.SetActive(false);
        }
    }

    public void Show()
    {
        Refresh();
        parent.SetActive(true);
    }

    public void Hide()
    {
        SessionManager.instance.townManager.UpdateDisplayedNotifications();
        Destroy(gameObject);
    }

    public void Upgrade()
    {
        BuildingManager.instance.Upgrade(false);
        Refresh();
    }
}
