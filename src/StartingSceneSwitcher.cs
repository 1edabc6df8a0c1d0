/*
 * Loads startingScene when no ForeverQuest.SceneManager instance exists yet, otherwise removes
 * itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartingSceneSwitcher : MonoBehaviour {

	void Awake () {

        if (ForeverQuest.SceneManager.instance == null)
        {
            SceneManager.LoadScene("startingScene");
        }
        else
        {
            Destroy(gameObject);
        }
	}

}
