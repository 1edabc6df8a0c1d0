using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The details of the run chosen on the world map; its start button sets off on the run.
/// </summary>
public class RunSelectionPanel : MonoBehaviour
{
    public Text title;
    public Text difficulty;
    public Text stars;

    RunData run;

    public void Show(RunData run)
    {
        this.run = run;

        title.text = run.title;
        difficulty.text = RunData.GetRunDifficultyPresentationString(RunData.CalculateDifficulty(run));
        stars.text = WorldMap.GetStars(run) + "/" + WorldMap.STARS_PER_RUN;

        gameObject.SetActive(true);
    }

    public void StartButtonPress()
    {
        SessionManager.instance.OnRunSelected(run);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
