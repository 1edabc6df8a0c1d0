/*
 * Drives the castle interior view. Show centres the interior on the camera, switches the camera,
 * party and start button into building mode and plays the enter animation. Hide reverses those
 * steps and plays the exit animation. IsHidden re-enables building clicks and destroys the object,
 * so each instance serves one visit. ShowQuest opens a popup that offers the next castle upgrade
 * at its gold cost, or gives a max-level message, and Update keeps the king's notification lit
 * while an upgrade is affordable.
 */
using UnityEngine;

public class CastleBuildingUI : MonoBehaviour
{
    private const string POPUP_MAX_LEVEL_TITLE = "No More Upgrades";
    private const string POPUP_MAX_LEVEL_MSG = "You have unlocked every upgrade!";
    private const string POPUP_MAX_LEVEL_YES = "OK";

    /// <summary>
    /// Format strings: the title takes the next upgrade level, and the message takes the upgrade
    /// description followed by its gold cost.
    /// </summary>
    private const string POPUP_UPGRADE_TITLE = "Level {0}";
    private const string POPUP_UPGRADE_MSG = "{0} \n \n Cost: {1} gold";
    private const string POPUP_UPGRADE_YES = "Upgrade";
    private const string POPUP_UPGRADE_NO = "Cancel";

    private const float TERRAIN_SPEED = 1.0f;

    private const float TERRAIN_UP = 0f;
    private const float TERRAIN_DOWN = -1.07f;
    private const float UNDERGROUND_UP = -4.5f;
    private const float UNDERGROUND_DOWN = -5.28f;

    bool transitioning = false;
    bool showing = false;


    [SerializeField] private Animator anim;
    [SerializeField] private GameObject kingNotification;

    public void Show()
    {
        // Only the x position follows the camera, so the interior appears at the current view
        // while keeping its own height and depth.
        gameObject.transform.position = new Vector3(Camera.main.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);

        Camera.main.gameObject.GetComponent<CameraController>().SetCameraState(CameraController.CameraState.CASTLE);
        PartyController.instance.SetInBuilding(true);
        SessionManager.instance.startButtonAnimator.SetBool("Visible", false);

        TownManager.instance.SetNotificationState(false);

        anim.SetTrigger("enter");
    }

    public void Hide()
    {
        TownManager.instance.UpdateDisplayedBuildings();
        anim.SetTrigger("exit");
        SessionManager.instance.startButtonAnimator.SetBool("Visible", true);
        SessionManager.instance.townManager.UpdateDisplayedNotifications();
        Camera.main.gameObject.GetComponent<CameraController>().SetCameraState(CameraController.CameraState.TOWN);
        PartyController.instance.SetInBuilding(false);

        TownManager.instance.SetNotificationState(true);
    }

    public void IsHidden()
    {
        TownManager.instance.AllowClickingBuildings();
        Destroy(gameObject);
    }

    public void ShowQuest()
    {
        BuildingManager man = BuildingManager.instance;

        if(man.NextUpgradeLevel > 0)
        {
            // The upgrade button is enabled only if gold covers the cost at the moment the popup
            // opens. The cancel action has no callback.
            UIManager.instance.popup.Show(
                    string.Format(POPUP_UPGRADE_TITLE, man.NextUpgradeLevel),
                    string.Format(POPUP_UPGRADE_MSG, man.GetNextUpgradeDesc(), man.GetNextUnlockCost()),
                    new PopupAction[]
                    {
                        new PopupAction(POPUP_UPGRADE_YES, () => { BuildingManager.instance.Upgrade(false); }, CurrencyManager.instance.GetCurrency(Currency.GOLD) >= man.GetNextUnlockCost()), // confirm button
                        new PopupAction(POPUP_UPGRADE_NO, null, true) // deny button
                    }
                );
        }
        else
        {
            UIManager.instance.popup.Show(
                POPUP_MAX_LEVEL_TITLE,
                POPUP_MAX_LEVEL_MSG, 
                new PopupAction[]
                {
                    new PopupAction(POPUP_MAX_LEVEL_YES, null, true) // deny button
                });
        }
        

    }

    /// <summary>
    /// Checked every frame, so the notification reacts to gold changes and upgrades without needing
    /// any event.
    /// </summary>
    private void Update()
    {
        BuildingManager man = BuildingManager.instance;
        kingNotification.SetActive(man.NextUpgradeLevel > 0 && CurrencyManager.instance.GetCurrency(Currency.GOLD) >= man.GetNextUnlockCost());
    }
}
