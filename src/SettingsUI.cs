/*
 * The settings panel opened from the HUD: it holds the audio button and the way to the credits.
 */
using UnityEngine;

public class SettingsUI : MonoBehaviour
{
    public CreditsUI creditsUI;

    public void SetState(bool show)
    {
        gameObject.SetActive(show);
    }

    public void CloseButtonPress()
    {
        SetState(false);
    }

    public void CreditsButtonPress()
    {
        creditsUI.SetState(true);
        creditsUI.PopulateCredits();
    }
}
