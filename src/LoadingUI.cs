/*
 * Boot splash. Start registers the singleton, keeps the parent alive across scene loads, and runs
 * a coroutine that shows the workshop layer for workshopDisplayDelay seconds, then the loading
 * layer. After that swap it sends a one-time analytics event guarded by a PlayerPrefs key and
 * schedules the starting scene to load after loadingScreenMinDisplay seconds. It then loops a
 * character animation and a dot counter. HideLoadingScreen destroys the parent to end it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingUI : MonoBehaviour
{
    public static LoadingUI instance;

    public float workshopDisplayDelay;
    public float loadingScreenMinDisplay;
    public GameObject workshopLayer;
    public GameObject loadingLayer;

    public Image character;
    public Sprite[] characterSprites;
    public float displaySpeed;

    public Text loadingLabel;
    int displayedImage = 0;
    int loadingLoop = 0;
    AsyncOperation async;

    void Start()
    {
        instance = this;

        // Keeping the parent, not just this object, lets the whole screen survive the LoadScene
        // call until HideLoadingScreen.
        DontDestroyOnLoad(gameObject.transform.parent);

        workshopLayer.SetActive(true);
        loadingLayer.SetActive(false);
        StartCoroutine("IntroductionRoutine");
    }

    IEnumerator IntroductionRoutine()
    {
        yield return new WaitForSeconds(workshopDisplayDelay);

        workshopLayer.SetActive(false);
        loadingLayer.SetActive(true);

        // The key is set right after sending, so the event fires only while the key is absent.
        if (!PlayerPrefs.HasKey("TELEMETRY_FIRST_SPLASH"))
        {
            UnityEngine.Debug.Log("Unity Telemetry");

            UnityEngine.Analytics.Analytics.CustomEvent("first_splash_display");

            PlayerPrefs.SetInt("TELEMETRY_FIRST_SPLASH", 1);
        }

        Invoke("LoadNextScene", loadingScreenMinDisplay);

        while (true)
        {
            yield return new WaitForSeconds(displaySpeed);

            // Each full pass through the sprites adds one dot, cycling 0 to 3; with 4 sprites,
            // Loading becomes Loading. on the fourth tick.
            displayedImage++;

            if (displayedImage >= characterSprites.Length)
            {
                displayedImage = 0;
                loadingLoop++;

                if (loadingLoop > 3)
                {
                    loadingLoop = 0;
                }
            }

			character.sprite = characterSprites[displayedImage];

            switch (loadingLoop)
            {
                case 0:
                    loadingLabel.text = "Loading";
                    break;
                case 1:
                    loadingLabel.text = "Loading.";
                    break;
                case 2:
                    loadingLabel.text = "Loading..";
                    break;
                case 3:
                    loadingLabel.text = "Loading...";
                    break;
            }

            // The animation loop ends once this object has been deactivated.
            if (!gameObject.activeSelf)
            {
                yield break;
            }
        }
    }

    void LoadNextScene()
    {
        SceneManager.LoadScene("startingScene");
    }

    public void HideLoadingScreen()
    {
        Destroy(transform.parent.gameObject);
    }
}
