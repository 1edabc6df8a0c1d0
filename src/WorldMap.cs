using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map of quests shown from the town: a button per run (named "Run_" + its shortCode) with its completion stars.
/// Choosing a run opens the run selection panel.
/// </summary>
public class WorldMap : MonoBehaviour
{
    public const int STARS_PER_RUN = 3;

    public Transform runButtonsParent;
    public GameObject runButtonPrefab;      //!< Button with a Text child

    public void Setup()
    {
        foreach (Transform child in runButtonsParent)
        {
            Destroy(child.gameObject);
        }

        List<RunData> runs = RunManager.instance.GetRuns();
        int totalStars = 0;

        foreach (RunData run in runs)
        {
            int stars = GetStars(run);
            totalStars += stars;

            GameObject runButton = Instantiate(runButtonPrefab, runButtonsParent);
            runButton.name = "Run_" + run.shortCode;
            runButton.GetComponentInChildren<Text>(true).text = run.title + "\n" + stars + "/" + STARS_PER_RUN;
            runButton.GetComponent<Button>().onClick.AddListener(() => UIManager.instance.runSelectionUI.Show(run));
        }

        UIManager.instance.gameHudui.SetStarsQty(totalStars, runs.Count * STARS_PER_RUN);
    }

    public static int GetStars(RunData run)
    {
        bool completeStar, comboStar, noDamageStar;
        SaveManager.instance.GetCompletionsStars(run.shortCode, out completeStar, out comboStar, out noDamageStar);

        return (completeStar ? 1 : 0) + (comboStar ? 1 : 0) + (noDamageStar ? 1 : 0);
    }

    public void Show()
    {
        Setup();
        gameObject.SetActive(true);
    }

    // showStartButton: the map was closed without choosing a run, so the town's start button comes back
    public void Hide(bool showStartButton)
    {
        gameObject.SetActive(false);
        SessionManager.instance.startButtonAnimator.SetBool("Visible", showStartButton);
    }
}
