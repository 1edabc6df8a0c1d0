/*
 * Switches the view between town and mine. Show centres this object on the camera's x, hides the
 * start button, moves the camera to the mine state, routes town music through the echo mixer
 * group, suppresses town notifications, fills the deposit slots and starts IdleManager's update
 * tick. Hide reverses these steps, and it also takes the party out of the building and re-enables
 * building clicks.
 */
using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Audio;

public class IdleBuildingUI : MonoBehaviour
{
    public AudioMixerGroup normalMusicGroup;
    public AudioMixerGroup echoMusicGroup;

    [SerializeField]
    IdleSlotUI[] deposits;
	bool hiding = false;

    public void Show()
    {
        transform.position = new Vector3(Camera.main.transform.position.x, transform.position.y, transform.position.z);
        SessionManager.instance.startButtonAnimator.SetBool("Visible", false);
        Camera.main.gameObject.GetComponent<CameraController>().SetCameraState(CameraController.CameraState.MINES);
        SessionManager.instance.townMusic.outputAudioMixerGroup = echoMusicGroup;
        TownManager.instance.SetNotificationState(false);

        RefreshSlotList();
        UIManager.instance.idleUI.Show();

        IdleManager.instance.StartUpdateTick();
    }

    /// <summary>
    /// Walks IdleManager's slots by index. A slot counts as locked when its index is absent from
    /// unlockedSlots, and locked or null slots get no character. deposits needs at least as many
    /// entries as there are slots, or indexing it throws.
    /// </summary>
    public void RefreshSlotList()
    {
        int counter = 0;

        foreach (IdleSlot slot in IdleManager.instance.slots)
        {
            bool isLocked = !IdleManager.instance.unlockedSlots.Contains(counter);

            if (slot == null || isLocked)
            {
                deposits[counter].Setup(isLocked, null, counter);
            }
            else
            {
                deposits[counter].Setup(isLocked, isLocked ? null : slot.characterId, counter);
            }

            counter++;
        }
    }

    public void Hide()
    {
        hiding = true;
        Camera.main.gameObject.GetComponent<CameraController>().SetCameraState(CameraController.CameraState.TOWN);
        SessionManager.instance.startButtonAnimator.SetBool("Visible", true);
        SessionManager.instance.townMusic.outputAudioMixerGroup = normalMusicGroup;
        TownManager.instance.SetNotificationState(true);
        SessionManager.instance.townManager.UpdateDisplayedNotifications();
        PartyController.instance.SetInBuilding(false);
        UIManager.instance.idleUI.Hide();
        IdleManager.instance.EndUpdateTick();
        TownManager.instance.AllowClickingBuildings();
    }

    /// <summary>
    /// Destroys the whole object and does not undo any of Hide's camera, music or notification
    /// changes.
    /// </summary>
    public void IsHidden()
    {
        Destroy(gameObject);
    }
}
