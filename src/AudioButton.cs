/*
 * Toggles game sound with one button and keeps the choice in PlayerPrefs under a single key, so it
 * survives restarts. Init reads the stored flag, or writes the inspector default when none exists.
 * It then applies the flag to the global listener volume and the button sprite. ButtonPress flips
 * the flag and does the same.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioButton : MonoBehaviour
{
    public Image buttonImage;
    public Sprite enabledSprite;
    public Sprite disabledSprite;

    public bool audioEnabled = true;
    public void Init()
    {
        if (PlayerPrefs.HasKey("AUDIO_AUDIO_ENABLED"))
        {
            int i = PlayerPrefs.GetInt("AUDIO_AUDIO_ENABLED");
            // Any stored value other than 1 counts as disabled.
            if (i == 1) { audioEnabled = true; }
            else { audioEnabled = false; }
        }
        else
        {
            PlayerPrefs.SetInt("AUDIO_AUDIO_ENABLED", ((audioEnabled) ? 1 : 0));
            PlayerPrefs.Save();
        }


        AudioListener.volume = (audioEnabled) ? 1.0f : 0.0f;
        RefreshUI();
    }

    public void ButtonPress()
    {
        audioEnabled = !audioEnabled;

        AudioListener.volume = (audioEnabled) ? 1.0f : 0.0f;
        PlayerPrefs.SetInt("AUDIO_AUDIO_ENABLED", ((audioEnabled) ? 1 : 0));
        PlayerPrefs.Save();

        RefreshUI();
    }

    private void RefreshUI()
    {
        buttonImage.sprite = (audioEnabled) ? enabledSprite : disabledSprite;
    }
}
