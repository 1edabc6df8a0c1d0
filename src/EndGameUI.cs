/*
 * Fills the end-of-run results panel for a completed or failed quest, then sends the matching
 * continue action when the panel closes. SetContent sets the shared header: title, banner, quest
 * name and difficulty. It then toggles the success and fail layers and hands off to one of two
 * builders. Each builder plays a jingle, clears the previous run's icon rows and instantiates
 * fresh rows from the item, enemy-kill and party data held by the managers. Init must be called
 * beforehand, because the fail builder reads campfire progress through the stored session
 * reference.
 */
using UnityEngine;
using GameSparks.Api.Responses;

public class EndGameUI : MonoBehaviour
{
	[Header("General components")]
	public UnityEngine.UI.Image titleBanner;
	public UnityEngine.UI.Text title;
	public UnityEngine.UI.Text questTitle;
	public UnityEngine.UI.Text questDifficulty;
	public UnityEngine.UI.Text closeButtonText;
    public UnityEngine.AudioSource jingle;

	[Header ("Succeed components")]
	public GameObject succeedLayer;
	public UnityEngine.UI.Text pointsEarned;
	public UnityEngine.UI.Text coinsEarned;
	public GameObject itemsParent;
	public GameObject itemPrefab;
	public GameObject enemiesParent;
	public GameObject enemiesPrefab;
	public GameObject charactersSucceedParent;
	public GameObject characterPrefab;
    public UnityEngine.AudioClip jingleWin;

	[Header("Fail components")]
	public GameObject failLayer;
	public GameObject characterDeadPrefab;
	public GameObject charactersFailParent;
	public UnityEngine.UI.Text campfireCompletePercentage;
    public UnityEngine.AudioClip jingleFail;

    [Header("Resources")]
	public UnityEngine.Sprite bannerSucceed;
	public UnityEngine.Sprite bannerFail;

	/// <summary>
	/// Set only by Init; SetFailContent dereferences it, so showing a failed run on a panel that
	/// was never initialised fails there.
	/// </summary>
	private SessionManager gameSceneManager;

	public void Init(SessionManager gameSceneManager){
		this.gameSceneManager = gameSceneManager;
	}

	public void SetContent(SessionManager.ResultsState state){
		// Title and banner treat only PLAYED_DIED as failure, while the branch below sends every
		// state other than CAMPFIRE_REACHED to the fail builder.
		title.text = state == SessionManager.ResultsState.PLAYED_DIED ? "Quest Failed!" : "Quest Complete!";
		closeButtonText.text = "Continue";
		titleBanner.sprite = state == SessionManager.ResultsState.PLAYED_DIED ? bannerFail : bannerSucceed;
		questTitle.text = SessionManager.instance.currentRun.title;
		questDifficulty.text = RunData.GetRunDifficultyPresentationString (RunData.CalculateDifficulty(SessionManager.instance.currentRun));
		succeedLayer.SetActive (state == SessionManager.ResultsState.CAMPFIRE_REACHED);
		failLayer.SetActive (state == SessionManager.ResultsState.PLAYED_DIED);

		if (state == SessionManager.ResultsState.CAMPFIRE_REACHED) {
			SetSucceedContent ();
		} else {
			SetFailContent ();
		}

	}

	private void SetSucceedContent(){
		jingle.clip = jingleWin;
		jingle.Play ();
		// The "n0" format adds group separators and no decimals, so 12345 shows as "12,345pts"
		// under an English culture.
		pointsEarned.text = ScoreManager.instance.lastSessionScore.ToString ("n0") + "pts";
		coinsEarned.text = SessionManager.instance.coinsEarnedFromRun.ToString ();

		// Rows from a previous showing are cleared before rebuilding; Destroy is deferred to the
		// end of the frame, so removing children inside this loop does not disturb the
		// enumeration.
		foreach(Transform t in itemsParent.transform){
			Destroy (t.gameObject);
		}

		foreach(Transform t in enemiesParent.transform){
			Destroy (t.gameObject);
		}

		foreach(Transform t in charactersSucceedParent.transform){
			Destroy (t.gameObject);
		}

		foreach (System.Collections.Generic.KeyValuePair<string, int> entry in ItemManager.instance.itemsFromRun) {
			// Items recorded with a zero count get no row.
			if(entry.Value > 0){
				GameObject go = Instantiate (itemPrefab);
				go.transform.SetParent (itemsParent.transform);
				go.GetComponent<UnityEngine.UI.Image> ().sprite = ItemManager.instance.FindItem(entry.Key).icon;
				go.GetComponentInChildren<UnityEngine.UI.Text> ().text = "x" + entry.Value;
			}
		}

		foreach (System.Collections.Generic.KeyValuePair<string, int> entry in SessionManager.instance.enemySpawner.enemiesKilledCurrentRun) {
			if(entry.Value > 0){
				EnemyData data = EnemyManager.instance.GetEnemy (entry.Key);

				// Kills whose enemy key has no data entry are skipped rather than drawn without an
				// icon.
				if (data == null) {
					continue;
				}

				GameObject go = Instantiate (enemiesPrefab);
				go.transform.SetParent (enemiesParent.transform);
				// The icon comes from the SpriteRenderer on the enemy's prefab, so that prefab
				// must carry one.
				go.GetComponent<UnityEngine.UI.Image> ().sprite = data.enemyPrefabInfo.prefab.GetComponent<SpriteRenderer> ().sprite;
				go.GetComponentInChildren<UnityEngine.UI.Text> ().text = "x" + entry.Value;
			}
		}

		foreach (AnimatedCharacter character in PartyController.instance.GetActiveParty()) {
			GameObject go = Instantiate (characterPrefab);
			go.transform.SetParent (charactersSucceedParent.transform);
			go.GetComponent<UnityEngine.UI.Image> ().sprite = character.snapshot.character.spriteInfo.sprite;
		}
	}

	private void SetFailContent(){
        jingle.clip = jingleFail;
        jingle.Play();
        foreach (Transform t in charactersFailParent.transform){
			Destroy (t.gameObject);
		}
		foreach (AnimatedCharacter character in PartyController.instance.GetActiveParty()) {
			GameObject go = Instantiate (characterDeadPrefab);
			go.transform.SetParent (charactersFailParent.transform);
			go.GetComponent<UnityEngine.UI.Image> ().sprite = character.snapshot.character.spriteInfo.sprite;
		}
		// Progress is truncated and capped at 99, so a fraction of 0.456 shows "45% Complete" and
		// a full 1.0 still shows "99% Complete".
		campfireCompletePercentage.text = Mathf.Min(99,(int)(gameSceneManager.campfireManager.GetPercentageProgressTowardsCampfire () * 100)) + "% Complete";
	}

	public void CloseButtonPress(){
		SetState (false);
		// The path is chosen from the session's current results state, not from the state that was
		// passed to SetContent.
		if (SessionManager.instance.resultsState == SessionManager.ResultsState.PLAYED_DIED) {
			SessionManager.instance.ContinueFromGameOver ();
		} else {
			SessionManager.instance.ContinueFromRunComplete ();
		}
		// The stored PlayerPrefs key makes this telemetry event fire only on the first press; once
		// the key exists the block is skipped.
		if (!PlayerPrefs.HasKey ("TELEMETRY_FIRST_COMPLETE_BUTTON")) {
			Telemetry.Telemetry.SendTelemetry ("first_quest_complete_button", "1");
			PlayerPrefs.SetInt ("TELEMETRY_FIRST_COMPLETE_BUTTON", 1);
		}
	}

	public void SetState(bool show){
		gameObject.SetActive (show);
	}
}
