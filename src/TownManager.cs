/*
 * Keeps the town's building visuals in step with game state. Lock overlays and sprite tints follow
 * BuildingManager's unlock flags. Notification badges are recomputed every Update from gold,
 * crafting, characters and idle mining, and all badges are hidden while notifications are
 * disabled. Clicks on buildings and the castle share one buildingClicked latch, which blocks
 * further clicks until AllowClickingBuildings or the locked popup's OK button clears it.
 */
using UnityEngine;

public class TownManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last TownManager to wake is the one this field refers to.
	/// </summary>
	public static TownManager instance;

	public GameObject barracksHotspots;
	public GameObject alchemyHotspots;
	public GameObject mineHotspots;

	public GameObject castleNotification;
	public GameObject alchemyNotification;
	public GameObject barracksNotification;
	public GameObject minesNotification;

	public GameObject alchemyLock;
	public GameObject barracksLock;
	public GameObject minesLock;

	private const string POPUP_LOCKED_TITLE = "{0} (locked)";
	private const string POPUP_LOCKED_MSG = "{0} \n \n Reach level {1} in the castle to unlock.";
	private const string POPUP_LOCKED_YES = "OK";

	private bool notificationsEnabled;
	private bool buildingClicked;
	/// <summary>
	/// Dark grey tint applied to the hotspots of locked buildings.
	/// </summary>
	private Color COLOUR_LOCKED = new Color( 0.2f, 0.2f, 0.2f);

	private void Awake()
	{
		instance = this;
		notificationsEnabled = true;
	}

	public void UpdateDisplayedBuildings()
	{
		// Invoke finds the method by name after 0.1 seconds, so renaming
		// DoUpdateDisplayedBuildings needs this string to change with it.
		Invoke( "DoUpdateDisplayedBuildings", 0.1f);
	}

	private void DoUpdateDisplayedBuildings()
	{
		bool alchemyUnlocked = BuildingManager.instance.GetBuildingUnlocked( UnlockableBuildingType.ALCHEMY);
		bool barracksUnlocked = BuildingManager.instance.GetBuildingUnlocked( UnlockableBuildingType.BARRACKS);
		bool mineUnlocked = BuildingManager.instance.GetBuildingUnlocked( UnlockableBuildingType.MINE);
		alchemyLock.SetActive( !alchemyUnlocked);
		barracksLock.SetActive( !barracksUnlocked);
		minesLock.SetActive( !mineUnlocked);

		alchemyHotspots.GetComponent<SpriteRenderer>().color = alchemyUnlocked ? Color.white : COLOUR_LOCKED;
		barracksHotspots.GetComponent<SpriteRenderer>().color = barracksUnlocked ? Color.white : COLOUR_LOCKED;
		mineHotspots.GetComponent<SpriteRenderer>().color = mineUnlocked ? Color.white : COLOUR_LOCKED;
	}

	public void UpdateDisplayedNotifications()
	{
		Invoke( "DoNotificationUpdate", 0.1f);
	}

	private void Update()
	{
		// Runs every frame, so badges track currency and characters without any explicit call.
		DoNotificationUpdate();
	}

	private void DoNotificationUpdate()
	{
		// Returning early leaves the badges exactly as they were last set.
		if( !SessionManager.instance.initialised || !CharacterManager.instance.IsMetaDataInitialised)
		{
			//Time not ready: can't compute then update the notifications
			return;
		}

		//If notification is disabled, hide the notification
		if( !notificationsEnabled)
		{
			alchemyNotification.SetActive( false);
			castleNotification.SetActive( false);
			barracksNotification.SetActive( false);
			minesNotification.SetActive( false);
			return;
		}		

		//Castle
		int nextUnlockCost = BuildingManager.instance.GetNextUnlockCost();
		// Shown only for a positive cost that the player's gold covers. For example, a cost of 500
		// with 600 gold shows the badge, while 400 gold hides it.
		castleNotification.SetActive( nextUnlockCost > 0 && nextUnlockCost <= CurrencyManager.instance.GetCurrency( Currency.GOLD));

		//Alchemy
		bool hasNotification = false;
		if( BuildingManager.instance.GetBuildingUnlocked( UnlockableBuildingType.ALCHEMY))
		{
			hasNotification = CraftingManager.instance.IsNoteworthy();
		}
		alchemyNotification.SetActive( hasNotification);

		//Barracks
		hasNotification = false;
		if( BuildingManager.instance.GetBuildingUnlocked( UnlockableBuildingType.BARRACKS))
		{
			//Check all characters for notification
			foreach( Character c in CharacterManager.instance.GetAllCharacters())
			{
				// The loop keeps checking after a match; the result is the same.
				if( CharacterManager.instance.IsNoteworthy( c.shortCode))
				{
					hasNotification = true;
				}
			}

			//Characters ready that aren't in party
			if( CharacterManager.instance.GetCharacters( CharacterState.IN_PARTY).Count < CharacterManager.instance.PartySlotsUnlocked
				&& CharacterManager.instance.GetCharacters(CharacterState.IDLE).Count > 0)
			{
				hasNotification = true;
			}
		}
		barracksNotification.SetActive( hasNotification);

		//Mine
		hasNotification = false;
		if( BuildingManager.instance.GetBuildingUnlocked( UnlockableBuildingType.MINE))
		{
			hasNotification = IdleManager.instance.IsNoteworthy();
		}
		minesNotification.SetActive( hasNotification);
	}

	public void BuildingClicked(UnlockableBuildingType building)
	{
		//Only one can be clicked at a time (to prevent spamming launching the town page)
		if( buildingClicked)
		{
			return;
		}
		// The latch is set before the unlock check. On the locked path, the popup's OK callback
		// clears it; on the unlocked path, a call to AllowClickingBuildings must clear it.
		buildingClicked = true;

		if( BuildingManager.instance.GetBuildingUnlocked( building))
		{
			//Building is unlocked: show the popup
			switch( building)
			{
				case UnlockableBuildingType.BARRACKS:
					UIManager.instance.characterSelection.Show();
					break;
				case UnlockableBuildingType.ALCHEMY:
					EnvironmentManager.instance.alchemists.Show();
					break;
				case UnlockableBuildingType.MINE:
					EnvironmentManager.instance.mine.Show();
					break;
			}
		}
		else
		{
			//Building is locked: show the info popup
			int requiredLevel = BuildingManager.instance.GetBuildingUnlockLevel( building);
			string buildingName = BuildingManager.instance.GetBuildingName( building);
			string unlockedDesc = BuildingManager.instance.GetBuildingDesc( building);

			// The building name fills the title; the unlock description and the required castle
			// level fill the message.
			UIManager.instance.popup.Show( string.Format( POPUP_LOCKED_TITLE, buildingName),
					string.Format( POPUP_LOCKED_MSG, unlockedDesc, requiredLevel),
					new PopupAction[]
					{
						new PopupAction( POPUP_LOCKED_YES, delegate
						{
							buildingClicked = false;
						}, true)
					});
		}
	}

	public void CastleClicked()
	{
		if(buildingClicked)
			return;
		
		buildingClicked = true;

		// Shares the latch with the buildings, so an open castle also blocks building clicks.
		EnvironmentManager.instance.castle.Show();
	}

	public void AllowClickingBuildings()
	{
		buildingClicked = false;
	}

	public void InititaliseAdvertProvider()
	{
		// The advert button's visibility follows the advert manager's eligibility check for the
		// town trigger.
		bool showAdvert = AdvertManager.instance.GetAdvertEligibility( AdvertManager.TriggerSource.TOWN_CURENCY_CAKE_LOW);
		UIManager.instance.gameHudui.ToggleAdverstButton( showAdvert);
	}

	public void SetNotificationState( bool notificationsEnabled)
	{
		this.notificationsEnabled = notificationsEnabled;
		// Applies the new setting straight away instead of waiting for the next Update.
		DoNotificationUpdate();
	}
}
