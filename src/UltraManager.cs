/*
 * Handles charging and firing the ultra attack. Each frame, once the session and character data
 * are ready, holding attack while the ultra is available fills ultraCharge over chargeTime
 * seconds. At a full charge of 1, the party performs an ultra at the combo's current level and the
 * combo charge is reset. Releasing attack or losing availability drops the charge to zero and
 * stops the charge effects.
 */
using UnityEngine;

public class UltraManager : MonoBehaviour
{
    public float ultraCharge;
    public AudioSource chargeAudio;

    bool ultraEnabled;
    ComboManager comboManager;

    [SerializeField] float chargeTime;

    /// <summary>
    /// Available only when enabled and when the combo charge has reached the first threshold.
    /// </summary>
    public bool ultraActive
    {
        get
        {
            return (ultraEnabled && comboManager.CurrentUltraCharge >= comboManager.ultraLevels[0]);
        }
    }

    void Start()
    {
        comboManager = FindObjectOfType<ComboManager>();
        ultraEnabled = SaveManager.instance.GetUltraEnabled();
    }

    void Update()
    {
        if (!SessionManager.instance.initialised || !CharacterManager.instance.IsMetaDataInitialised)
        {
            return;
        }

        if (ultraActive)
        {
            if (SessionManager.instance.playerInputManager.AttackHeld)
            {
                if (chargeAudio != null && chargeTime >= 0 && !chargeAudio.isPlaying)
                    chargeAudio.Play();

                PartyController.instance.ActiveCharacter.ultraChargeParticles.Play();
                // The charge grows by frame time divided by chargeTime, so with a chargeTime of 2
                // it fills after 2 seconds of holding. With a chargeTime of 0 or less, nothing is
                // added.
                if (chargeTime > 0)
                    ultraCharge += Time.deltaTime / chargeTime;
                ultraCharge = Mathf.Min(ultraCharge, 1f);
                if (ultraCharge >= 1.0f)
                {
                    PerformUltra();
                }
            }
            else
            {
                if (chargeAudio != null)
                    chargeAudio.Stop();

                PartyController.instance.ActiveCharacter.ultraChargeParticles.Stop();
                ultraCharge = 0f;
            }
        }
        else
        {
            PartyController.instance.ActiveCharacter.ultraChargeParticles.Stop();
            ultraCharge = 0;
        }
    }

    void PerformUltra()
    {
        PartyController.instance.UltraAttack(comboManager.ultraLevel);
        // Resetting the combo charge removes availability until the first threshold is reached
        // again.
        comboManager.ResetCurrentCombo();
        PartyController.instance.ActiveCharacter.ultraChargeParticles.Stop();
        ultraCharge = 0;
    }

    public void SetEnabled(bool enabled)
    {
        ultraEnabled = enabled;
        // Also forwards the flag to the combo bar found in the scene.
        FindObjectOfType<ComboBar>().SetEnabled(enabled);
    }
}
