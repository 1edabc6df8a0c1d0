/*
 * Runs the crafting building screen from opening to teardown. Show builds one crafting slot per
 * anchor, moves the camera and town UI into building mode, and plays the enter animation. Hide
 * reverses those settings and plays the exit animation. When that animation finishes, the animator
 * calls IsHidden, which destroys the object. Until Hide is called, Update keeps the collect-all
 * button in step with CraftingManager.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CraftingBuildingUI : MonoBehaviour
{
	
	[SerializeField]
	Animator anim = null;

	[SerializeField]
	CraftingSlotUI tablePrefab = null;

	[SerializeField]
	Transform[] tablesAnchors = null;

    private List<CraftingSlotUI> allCraftingSlotUIs = null;

	private const string ANIM_TRIGGER_ENTER = "show";
	private const string ANIM_TRIGGER_EXIT = "hide";

	private bool hiding = false;

	public void Show()
	{
		allCraftingSlotUIs = new List<CraftingSlotUI>();

        // Only x is taken from the camera, so the building centres on the current view and keeps
        // its own height and depth.
        transform.position = new Vector3(Camera.main.transform.position.x, transform.position.y, transform.position.z);

        // Instantiate the tables at their respective anchors
        var tableIndex = 0;
        foreach (var anchor in tablesAnchors)
        {
	        var table = Instantiate(tablePrefab, anchor);
	        // The index follows the order of tablesAnchors, so the first anchor gets slot 0, the
	        // next slot 1, and so on.
	        table.GetComponent<CraftingSlotUI>().Setup(tableIndex, this);
	        allCraftingSlotUIs.Add(table);
	        tableIndex++;
        }

        Camera.main.gameObject.GetComponent<CameraController>().SetCameraState(CameraController.CameraState.BUILDING);

        SessionManager.instance.startButtonAnimator.SetBool("Visible", false);
		
		PartyController.instance.SetInBuilding(true);

		anim.SetTrigger(ANIM_TRIGGER_ENTER);

		UIManager.instance.craftingUi.Show();

		TownManager.instance.SetNotificationState(false);

		CraftingManager.instance.UpdateAvailSlotsDisplay();
	}

	public void Hide()
    {
		// Setting this first stops Update from toggling the collect-all button while the exit
		// animation plays.
		hiding = true;
        SessionManager.instance.townManager.UpdateDisplayedNotifications();

        anim.SetTrigger(ANIM_TRIGGER_EXIT);

		Camera.main.gameObject.GetComponent<CameraController>().SetCameraState(CameraController.CameraState.TOWN);

        SessionManager.instance.startButtonAnimator.SetBool("Visible", true);
		
		PartyController.instance.SetInBuilding(false);

		UIManager.instance.craftingUi.Hide();

		TownManager.instance.SetNotificationState(true);
	}

	// Called by animator.
	public void IsHidden()
    {
		// Building clicks are re-enabled only here, after the exit animation ends, not when Hide
		// is called.
		TownManager.instance.AllowClickingBuildings();
        Destroy(gameObject);
	}

	void Update(){
		if(hiding) return;

		UIManager.instance.craftingUi.collectAllButton.SetActive(CraftingManager.instance.GetAllItemsToCollect().Count > 0);
	}

    public void UpdateAllTableSlots()
    {
	    // The list is created in Show, so calling this before Show throws on the null list.
	    foreach (var slot in allCraftingSlotUIs)
	    {
		    slot.RefreshInfo();
	    }
	}
	
	public void ShowGatcha()
	{
		UIManager.instance.gatchaUI.Show();
	}
}
