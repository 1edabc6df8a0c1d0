/*
 * Central access point for UI panels, reached through the static instance set in Awake. Panels
 * that have a prefab are created lazily. The first read of a property instantiates the prefab
 * under uiAnchor and caches the component, and later reads return the cache. Unity's == null is
 * also true for destroyed objects, so a panel destroyed elsewhere is created again on the next
 * read. The HUD, end game, unlock and advert panels are assigned in the inspector instead.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake, so it stays null until a UIManager has woken.
    /// </summary>
    public static UIManager instance;
    /// <summary>
    /// Parent for every lazily created panel.
    /// </summary>
    public Transform uiAnchor;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject idlePrefab;
    [SerializeField]
    private GameObject craftingPrefab;
    [SerializeField]
    private GameObject buildingPrefab;
    [SerializeField]
    private GameObject characterPrefab;
    [SerializeField]
    private GameObject characterInfoPrefab;
    [SerializeField]
    private GameObject potionSelectionPrefab;
    [SerializeField]
    private GameObject popupPrefab;
    [SerializeField]
    private GameObject facebookPrefab;
    [SerializeField]
    private GameObject runSelectionPrefab;
    [SerializeField]
    private GatchaUI gatchaPrefab;
    [SerializeField]
    private IdleHeroSelection heroSelectionPrefab;

    [Header("References")]
    public GameHUDUI gameHudui;
    public EndGameUI endGameUI;
    public HeroUnlockUI heroUnlockUI;
    public AdvertsUI advertsUI;

    private CharacterSelectionUI _characterSelection;
    private BuildingPaneUI _buildingPane;
    private CraftingUI _craftingUI;
    private IdleUI _idleUI;
    private CharacterBioUI _characterInfo;
    private EquipmentSlotUI _potionSelection;
    private MultiOptionPopup _popup;
    private FacebookLoginUI _facebookLogin;
    private RunSelectionPanel _runSelectionUI;
    private GatchaUI _gatchaUI;
    private IdleHeroSelection _heroSelection;

    private void Awake()
    {
        instance = this;
    }

    public CharacterSelectionUI characterSelection
    {
        get
        {
            // The prefab must carry a CharacterSelectionUI; without one the cache stays null and
            // every read instantiates another copy.
            if (_characterSelection == null) { _characterSelection = Instantiate(characterPrefab, uiAnchor).GetComponent<CharacterSelectionUI>(); }
            return _characterSelection;
        }
    }

    public BuildingPaneUI buildingPane
    {
        get
        {
            if (_buildingPane == null) { _buildingPane = Instantiate(buildingPrefab, uiAnchor).GetComponent<BuildingPaneUI>(); }
            return _buildingPane;
        }
    }

    public CraftingUI craftingUi
    {
        get
        {
            if (_craftingUI == null) { _craftingUI = Instantiate(craftingPrefab, uiAnchor).GetComponent<CraftingUI>(); }
            return _craftingUI;
        }
    }

    /// <summary>
    /// Checks the cache without going through craftingUi, so asking never creates the panel; it
    /// also returns false once the panel is destroyed.
    /// </summary>
    public bool IsCraftingActive()
    {
        return _craftingUI != null;
    }

    public IdleUI idleUI
    {
        get
        {
            if (_idleUI == null) { _idleUI = Instantiate(idlePrefab, uiAnchor).GetComponent<IdleUI>(); }
            return _idleUI;
        }
    }

    public CharacterBioUI characterInfo
    {
        get
        {
            if (_characterInfo == null) { _characterInfo = Instantiate(characterInfoPrefab, uiAnchor).GetComponent<CharacterBioUI>(); }
            return _characterInfo;
        }
    }

    public EquipmentSlotUI potionSelection
    {
        get
        {
            if (_potionSelection == null) { _potionSelection = Instantiate(potionSelectionPrefab, uiAnchor).GetComponent<EquipmentSlotUI>(); }
            return _potionSelection;
        }
    }

    public MultiOptionPopup popup
    {
        get
        {
            if (_popup == null) { _popup = Instantiate(popupPrefab, uiAnchor).GetComponent<MultiOptionPopup>(); }
            return _popup;
        }
    }

    public FacebookLoginUI facebookLogin
    {
        get
        {
            if (_facebookLogin == null) { _facebookLogin = Instantiate(facebookPrefab, uiAnchor).GetComponent<FacebookLoginUI>(); }
            return _facebookLogin;
        }
    }

    public RunSelectionPanel runSelectionUI
    {
        get
        {
            if (_runSelectionUI == null) { _runSelectionUI = Instantiate(runSelectionPrefab, uiAnchor).GetComponent<RunSelectionPanel>(); }
            return _runSelectionUI;
        }
    }

    public GatchaUI gatchaUI
    {
        get
        {
            // The prefab field is typed as GatchaUI, so its game object is instantiated and the
            // component is fetched from the copy.
            if (_gatchaUI == null) { _gatchaUI = Instantiate(gatchaPrefab.gameObject, uiAnchor).GetComponent<GatchaUI>(); }
            return _gatchaUI;
        }
    }

    public IdleHeroSelection heroSelection
    {
        get
        {
            // Instantiating a component prefab returns the copy's IdleHeroSelection directly; the
            // bool test is Unity's check for null or destroyed.
            if (!_heroSelection) _heroSelection = Instantiate(heroSelectionPrefab, uiAnchor);
            return _heroSelection;
        }
    }
}
