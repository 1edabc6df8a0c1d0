/*
 * Each frame, refreshes two labels from QuestManager with the quest's short description and its
 * progress as current / goal, for example 3 / 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestUI : MonoBehaviour {
	public Text goalTitle;
	public Text progressQty;

	// Update is called once per frame
	void Update() {
		this.progressQty.text = QuestManager.instance.currentQuestProgress + " / " + QuestManager.instance.currentQuestGoalQty;
		this.goalTitle.text = QuestManager.instance.GetQuestDescriptionShort();
	}
}
