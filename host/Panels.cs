/*
 * The prefabs of the UI panels that UIManager creates under its anchor, and of the town's building interiors that
 * EnvironmentManager creates: each with its parts, its buttons wired to the methods the scene's buttons call, and the
 * prefabs of what it lists.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Panels
{
    public static GameObject characterSelection, buildingPane, crafting, idle, characterInfo, potionSelection, popup, facebookLogin,
        runSelection, creditEntry, runButton, miniHighscore;
    public static GatchaUI gatcha;
    public static IdleHeroSelection heroSelection;
    public static CraftingBuildingUI alchemyLab;
    public static IdleBuildingUI mine;
    public static CastleBuildingUI castle;

    // Builds the panel and building prefabs (once).
    public static void Register()
    {
        if (castle != null) return;

        characterSelection = CharacterSelection();
        buildingPane = BuildingPane();
        crafting = Crafting();
        idle = Idle();
        characterInfo = CharacterInfo();
        potionSelection = PotionSelection();
        popup = Popup();
        facebookLogin = FacebookLogin();
        runSelection = RunSelection();
        gatcha = Gatcha();
        heroSelection = HeroSelection();
        creditEntry = CreditEntry();
        runButton = RunButton();
        miniHighscore = MiniHighscore();
        alchemyLab = AlchemyLab();
        mine = Mine();
        castle = Castle();
    }

    static GameObject Panel(string name) { return Kit.UI(name, null, 0, 0, 1920, 1080); }

    // A row of children laid out left to right (see Layout).
    static Transform Row(string name, Transform parent, float x, float y, float spacing = 20)
    {
        var row = Kit.UI(name, parent, x, y, 1600, 200);
        row.Add<HorizontalLayoutGroup>().spacing = spacing;
        return row.transform;
    }

    static GameObject CharacterSelection()
    {
        var go = Panel("CharacterSelectionUI");
        var ui = go.Add<CharacterSelectionUI>();
        ui.animator = go.Add<Animator>();
        var parent = Kit.UI("SelectionParent", go.transform, 0, 0, 1920, 1080);
        parent.SetActive(false);
        Kit.Label(parent.transform, "Title", "Barracks", 0, 480);
        Kit.Label(parent.transform, "PartyLabel", "Party", -700, 250);
        ui.Set("selectionParent", parent)
            .Set("partyAnchor", Row("PartyAnchor", parent.transform, 0, 250))
            .Set("rosterAnchorRow1", Row("RosterRow1", parent.transform, 0, -50))
            .Set("rosterAnchorRow2", Row("RosterRow2", parent.transform, 0, -250))
            .Set("continueButton", Kit.Button(parent.transform, "BarracksDoneButton", "Done", ui.Hide, 800, -450));
        ui.reviveWarning = Kit.Label(parent.transform, "ReviveWarning", "", 0, 400).gameObject;
        ui.slotPrefab = SlotPrefab();
        return Kit.Prefab(go);
    }

    static GameObject SlotPrefab()
    {
        var go = Kit.UI("Slot", null, 0, 0, 150, 150);
        go.Add<Image>();
        go.Add<Slot>().itemPrefab = HeroCard();
        return Kit.Prefab(go);
    }

    // A hero's card; its portrait shows the hero's sprite (the object a drag starts on).
    static GameObject HeroCard()
    {
        var go = Kit.UI("HeroCard", null, 0, 0, 140, 140);
        var card = go.Add<SlotItem>();
        card.characterSprite = Kit.UI("Portrait", go.transform, 0, 0, 120, 120).Add<Image>();
        card.lockedIcon = Kit.Label(go.transform, "LockedIcon", "Locked", 0, 40).gameObject;
        card.notification = Kit.Label(go.transform, "Notification", "!", 50, 50).gameObject;
        var revive = Kit.UI("ReviveLayer", go.transform, 0, -60, 140, 60);
        card.reviveLayer = revive;
        card.reviveCountdown = Kit.Label(revive.transform, "ReviveCountdown", "", 0, 20);
        card.timerIcon = Kit.UI("TimerIcon", revive.transform, -50, 20, 20, 20).Add<Image>();
        card.reviveButton = Kit.Button(revive.transform, "ReviveButton", "Revive", card.ReviveButtonPress, 0, -10);
        card.reviveCost = Kit.Label(card.reviveButton.transform, "ReviveCost");
        card.proceedButtonPurchaseLayer = Kit.UI("PurchaseLayer", card.reviveButton.transform);
        card.proceedButtonAdvertLayer = Kit.UI("AdvertLayer", card.reviveButton.transform);
        return Kit.Prefab(go);
    }

    static GameObject BuildingPane()
    {
        var go = Panel("BuildingPaneUI");
        var ui = go.Add<BuildingPaneUI>();
        ui.parent = Kit.UI("Parent", go.transform, 0, 0, 1200, 800);
        ui.parent.SetActive(false);
        var t = ui.parent.transform;
        ui.buyButton = Kit.Button(t, "LevelUpButton", "", ui.Upgrade, 0, -300).gameObject;
        ui.buyText = Kit.UI("BuyText", ui.buyButton.transform).Add<TextMeshProUGUI>();
        ui.unlockAnchor = Kit.UI("UnlockAnchor", t, -300, 0).transform;
        ui.unlockedFeaturePrefab = Kit.Prefab(Kit.UI("UnlockedFeature", null, 0, 0, 400, 40).Add<Text>().gameObject);
        Kit.Button(t, "BuildingPaneCloseButton", "Close", ui.Hide, 550, 350);
        ui.Fill(t);
        return Kit.Prefab(go);
    }

    static GameObject Crafting()
    {
        var go = Panel("CraftingUI");
        var ui = go.Add<CraftingUI>();
        ui.anim = go.Add<Animator>();
        ui.collectAllButton = Kit.Button(go.transform, "CollectAllButton", "Collect All", ui.CollectAll, 700, -450).gameObject;
        var blueprints = Kit.UI("BlueprintUI", go.transform, 0, 0, 1600, 900);
        blueprints.SetActive(false);
        ui.blueprintUI = blueprints;
        var t = blueprints.transform;
        ui.blueprintAnchor1 = Row("BlueprintAnchor1", t, 0, 300);
        ui.blueprintAnchor2 = Row("BlueprintAnchor2", t, 0, 100);
        ui.descriptionPanel = Kit.UI("DescriptionPanel", t, -400, -200);
        ui.requirementsPanel = Kit.UI("RequirementsPanel", t, 0, -200);
        ui.brewConfimPanel = Kit.UI("BrewConfirmPanel", t, 400, -200);
        Kit.Button(t, "BlueprintCloseButton", "Close", ui.HidePotions, 750, 400);

        var selected = Kit.UI("SelectedBlueprint", t, 0, -250, 1400, 300).Add<CraftingSelectedBlueprint>();
        var s = selected.transform;
        selected.brewButton = Kit.Button(s, "BrewButton", "Brew", selected.Brew, 500, 0);
        selected.brewButtonPotionIcon = Kit.UI("PotionIcon", selected.brewButton.transform, -60, 0, 40, 40).Add<Image>();
        selected.brewDurationLabel = Kit.Label(selected.brewButton.transform, "BrewDuration", "", 0, -40);
        selected.plusButton = Kit.Button(s, "PlusButton", "+", selected.IncreaseAmount, 300, 0);
        selected.minusButton = Kit.Button(s, "MinusButton", "-", selected.DecreaseAmount, 100, 0);
        selected.itemAmount = Kit.Label(s, "ItemAmount", "", 200, 0);
        selected.ingredientAnchor = Row("IngredientAnchor", s, -300, -100);
        selected.ingredientPrefab = Ingredient();
        selected.Fill();
        ui.selectedBlueprint = selected;
        ui.blueprintPrefab = BlueprintButton();

        // The potions in the bag: those the lab makes, with the count of each.
        var bag = Kit.UI("Bag", go.transform, 0, -450, 1200, 100).Add<BagUI>();
        bag.anchor = Row("BagItems", bag.transform, 0, 0);
        bag.slots = new List<Item.EquipmentSlot> { Item.EquipmentSlot.RED, Item.EquipmentSlot.YELLOW, Item.EquipmentSlot.BLUE };
        bag.sources = new List<ItemSource> { ItemSource.CRAFTED };
        var tracker = Kit.UI("BagItem", null, 0, 0, 100, 100).Add<ItemTrackerUI>();
        tracker.Set("itemSprite", Kit.UI("ItemSprite", tracker.transform, 0, 10, 60, 60).Add<Image>())
            .Set("itemAmount", Kit.Label(tracker.transform, "ItemAmount", "", 0, -35));
        bag.prefab = Kit.Prefab(tracker.gameObject);
        ui.Fill();
        return Kit.Prefab(go);
    }

    static GameObject BlueprintButton()
    {
        var go = Kit.UI("BlueprintButton", null, 0, 0, 160, 160);
        var button = go.Add<CraftingBlueprintButton>();
        button.buttonBg = go.Add<Image>();
        button.selectButton = go.Add<Button>();
        button.itemSprite = Kit.UI("ItemSprite", go.transform, 0, 20, 80, 80).Add<Image>();
        button.itemName = Kit.Label(go.transform, "ItemName", "", 0, -40);
        button.itemCraftDuration = Kit.Label(go.transform, "CraftDuration", "", 0, -70);
        button.activeSprite = Kit.Sprite("sprites/ui/button_active");
        button.normalSprite = Kit.Sprite("sprites/ui/button");
        return Kit.Prefab(go);
    }

    static GameObject Ingredient()
    {
        var go = Kit.UI("Ingredient", null, 0, 0, 100, 100);
        var ingredient = go.Add<CraftingIngredient>();
        ingredient.ingredientSprite = Kit.UI("IngredientSprite", go.transform, 0, 10, 60, 60).Add<Image>();
        ingredient.ingredientAmount = Kit.Label(go.transform, "IngredientAmount", "", 0, -35);
        ingredient.ingredientAmount.gameObject.Add<Outline>();
        return Kit.Prefab(go);
    }

    static GameObject Idle()
    {
        var go = Panel("IdleUI");
        var ui = go.Add<IdleUI>();
        ui.parent = Kit.UI("Parent", go.transform, 0, 0, 1600, 900);
        ui.parent.SetActive(false);
        var t = ui.parent.transform;
        ui.bankedGold = Kit.Label(t, "BankedGold", "", 0, 300);
        ui.bankedMax = Kit.Label(t, "BankedMax", "", 0, 260);
        ui.collectButton = Kit.Button(t, "CollectGoldButton", "Collect", null, 0, 180);
        ui.boostPanelParent = Kit.UI("BoostPanelParent", t, 500, 300, 400, 200);
        ui.boostPanelPrefab = BoostPanel();
        ui.prefab = Kit.Prefab(Kit.UI("IdleSlot", null));
        // The panel goes with the mine (its Back closes both); the heroes work at the mine's deposits, so the panel's own row is not shown.
        var slots = Row("IdleSlots", t, 0, -100);
        ui.Set("idleSlots", new[] { IdleSlot(slots, 0, 400), IdleSlot(slots, 1, 400), IdleSlot(slots, 2, 400) });
        slots.gameObject.SetActive(false);
        return Kit.Prefab(go);
    }

    static GameObject BoostPanel()
    {
        var go = Kit.UI("BoostPanel", null, 0, 0, 400, 200);
        var panel = go.Add<BoostPanel>();
        Kit.Button(go.transform, "BoostCharacterButton", "", panel.CharacterButtonPress, -120, 0);
        panel.speechBubble = Kit.UI("SpeechBubble", go.transform, 0, 60, 300, 100);
        panel.titleLabel = Kit.Label(panel.speechBubble.transform, "BoostTitle", "", 0, 20);
        panel.boostButton = Kit.Button(panel.speechBubble.transform, "BoostButton", "Boost", panel.BoostButtonPress, 0, -20);
        panel.costLabel = Kit.Label(panel.boostButton.transform, "BoostCost", "", 60, 0);
        return Kit.Prefab(go);
    }

    // A mine deposit: a pickaxe to fix, a place for a miner, or the miner at work; a click on it is IdleSlotUI.Click.
    static IdleSlotUI IdleSlot(Transform parent, int index, float spacing)
    {
        var go = Kit.UI("Deposit" + index, parent, spacing * (index - 1), 0, spacing / 2, spacing / 2);
        go.Add<Image>();
        var slot = go.Add<IdleSlotUI>();
        go.Add<Button>().OnClick(slot.Click);
        slot.fixButton = Kit.Button(go.transform, "FixPickaxeButton", "Fix", slot.Click, 0, -spacing / 5).gameObject;
        slot.emptyButton = Kit.Button(go.transform, "AssignMinerButton", "Add Miner", slot.Click, 0, -spacing / 5).gameObject;
        var miner = Kit.SpriteChild(go.transform, "Miner", null, 0, spacing / 20);
        slot.Set("characterSprite", miner).Set("characterAnim", miner.gameObject.Add<Animator>());
        return slot;
    }

    static GameObject CharacterInfo()
    {
        var go = Panel("CharacterBioUI");
        var ui = go.Add<CharacterBioUI>();
        ui.parent = Kit.UI("Parent", go.transform, 0, 0, 1600, 900);
        ui.parent.SetActive(false);
        var t = ui.parent.transform;
        ui.characterSprite = Kit.UI("Portrait", t, -500, 100, 300, 300).Add<Image>();
        ui.nameLabel = Kit.Label(t, "Name", "", 0, 350);
        ui.descLabel = Kit.Label(t, "Description", "", 0, 300);
        ui.passiveLabel = Kit.Label(t, "Passive", "", 0, 250);
        ui.levelLabel = Kit.Label(t, "Level", "", 0, 200);
        ui.attackLabel = Kit.Label(t, "Attack", "", 0, 150);
        ui.healthLabel = Kit.Label(t, "Health", "", 0, 100);
        ui.skillLabel = Kit.Label(t, "Skill", "", 0, 50);
        ui.luckLabel = Kit.Label(t, "Luck", "", 0, 0);
        ui.levelPane = Kit.UI("LevelPane", t, 0, -200, 800, 300);
        ui.maxLevelPane = Kit.UI("MaxLevelPane", t, 0, -200, 800, 300);
        Kit.Label(ui.maxLevelPane.transform, "MaxLevelLabel", "Max level", 0, 0);
        ui.upgradeButton = Kit.Button(ui.levelPane.transform, "UpgradeHeroButton", "", null, 0, 0);
        ui.upgradeText = ui.upgradeButton.GetComponentInChildren<Text>(true);
        ui.potionSlots = Kit.UI("PotionSlots", ui.levelPane.transform, 0, 0, 800, 200);
        ui.buttons = new List<EquipmentSlotButton>
        {
            PotionSlot(ui.potionSlots.transform, 0), PotionSlot(ui.potionSlots.transform, 1), PotionSlot(ui.potionSlots.transform, 2)
        };
        Kit.Button(t, "HeroInfoCloseButton", "Close", ui.Hide, 750, 400);
        return Kit.Prefab(go);
    }

    // A potion slot: the frame shows the slot's colour and the potion in it; its button (AddPotionN) opens the potion
    // selection.
    static EquipmentSlotButton PotionSlot(Transform parent, int index)
    {
        var frame = Kit.UI("PotionSlot" + index, parent, -250 + 250 * index, 0, 200, 200).transform;
        var go = Kit.UI("AddPotion" + index, frame, 0, 0, 200, 200);
        go.Add<Image>();
        var slot = go.Add<EquipmentSlotButton>();
        slot.slotNum = index;
        slot.selectionButton = go.Add<Button>();
        slot.slotImage = Kit.UI("SlotImage", frame, 0, 0, 150, 150).Add<Image>();
        slot.equipmentImage = Kit.UI("EquipmentImage", frame, 0, 0, 100, 100).Add<Image>();
        slot.equipmentName = Kit.UI("EquipmentName", frame, 0, -60, 200, 40).Add<TextMeshProUGUI>();
        slot.prompt = Kit.UI("Prompt", go.transform, 0, -60, 200, 40);
        slot.promptText = slot.prompt.Add<TextMeshProUGUI>();
        slot.redSlot = Kit.Sprite("sprites/ui/slot_red");
        slot.yellowSlot = Kit.Sprite("sprites/ui/slot_yellow");
        slot.blueSlot = Kit.Sprite("sprites/ui/slot_blue");
        slot.blankSlot = Kit.Sprite("sprites/ui/slot_blank");
        slot.Fill();
        return slot;
    }

    static GameObject PotionSelection()
    {
        var go = Panel("EquipmentSlotUI");
        var ui = go.Add<EquipmentSlotUI>();
        var parent = Kit.UI("SelectionParent", go.transform, 0, 0, 1000, 900);
        parent.SetActive(false);
        ui.Set("selectionParent", parent).Set("buttonAnchor", Kit.UI("ButtonAnchor", parent.transform, 0, 0, 800, 800).transform);
        Kit.Button(parent.transform, "PotionSelectionCloseButton", "Close", ui.Hide, 450, 400);

        var button = Kit.UI("PotionButton", null, 0, 0, 700, 100);
        button.Add<Image>();
        var selection = button.Add<EquipmentSelectionButton>();
        selection.selectionButton = button.Add<Button>();
        selection.equipmentImage = Kit.UI("EquipmentImage", button.transform, -300, 0, 80, 80).Add<Image>();
        selection.equipmentName = Kit.UI("EquipmentName", button.transform, -100, 20, 300, 40).Add<TextMeshProUGUI>();
        selection.equipmentDesc = Kit.UI("EquipmentDesc", button.transform, -100, -20, 300, 40).Add<TextMeshProUGUI>();
        selection.equipmentCount = Kit.UI("EquipmentCount", button.transform, 150, 0, 100, 40).Add<TextMeshProUGUI>();
        selection.amountLabel = Kit.Label(button.transform, "Amount", "", 250, 0);
        selection.emptyText = Kit.Label(button.transform, "EmptyText", "", 0, 0);
        ui.buttonPrefab = Kit.Prefab(button);
        return Kit.Prefab(go);
    }

    static GameObject Popup()
    {
        var go = Panel("MultiOptionPopup");
        var popup = go.Add<MultiOptionPopup>();
        popup.titleLabel = Kit.Label(go.transform, "PopupTitle", "", 0, 200);
        popup.messageLabel = Kit.Label(go.transform, "PopupMessage", "", 0, 50);
        popup.buttonParent = Row("PopupButtons", go.transform, 0, -200);

        var button = Kit.UI("PopupButton", null, 0, 0, 200, 80);
        button.Add<Image>();
        var popupButton = button.Add<PopupButton>();
        popupButton.button = button.Add<Button>();
        popupButton.textLabel = Kit.Label(button.transform, "Text");
        popup.buttonPrefab = Kit.Prefab(button);
        return Kit.Prefab(go);
    }

    static GameObject FacebookLogin()
    {
        var go = Panel("FacebookLoginUI");
        var ui = go.Add<FacebookLoginUI>();
        ui.contentPane = Kit.UI("ContentPane", go.transform, 0, 0, 1000, 600);
        ui.contentPane.SetActive(false);
        Kit.Label(ui.contentPane.transform, "FacebookMessage", "Log in to keep your progress and see your friends", 0, 150);
        ui.loginButton = Kit.Button(ui.contentPane.transform, "FacebookLoginButton", "Log In", ui.Login, -150, -150);
        Kit.Button(ui.contentPane.transform, "FacebookSkipButton", "Skip", ui.Skip, 150, -150);
        return Kit.Prefab(go);
    }

    static GameObject RunSelection()
    {
        var go = Panel("RunSelectionPanel");
        var panel = go.Add<RunSelectionPanel>();
        panel.title = Kit.Label(go.transform, "RunTitle", "", 0, 200);
        panel.difficulty = Kit.Label(go.transform, "RunDifficulty", "", 0, 120);
        panel.stars = Kit.Label(go.transform, "RunStars", "", 0, 40);
        Kit.Button(go.transform, "StartRunButton", "Go!", panel.StartButtonPress, 0, -150);
        Kit.Button(go.transform, "RunSelectionCloseButton", "Close", panel.Hide, 600, 350);
        return Kit.Prefab(go);
    }

    static GatchaUI Gatcha()
    {
        var go = Panel("GatchaUI");
        var ui = go.Add<GatchaUI>();
        var content = Kit.UI("Content", go.transform, 0, 0, 1200, 900);
        content.SetActive(false);
        var t = content.transform;
        var button = Kit.Button(t, "WishButton", "", ui.ButtonClick, 0, -250);
        ui.Set("anim", go.Add<Animator>())
            .Set("content", content)
            .Set("button", button)
            .Set("buttonText", button.GetComponentInChildren<Text>(true))
            .Set("advertButton", Kit.Button(t, "WishAdvertButton", "Watch an advert for another wish", ui.AdvertButtonClick, 0, -350))
            .Set("countdownText", Kit.Label(t, "WishCountdown", "", 0, -150))
            .Set("itemImage", Kit.UI("WishItem", t, 0, 100, 200, 200).Add<Image>())
            .Set("itemCount", Kit.Label(t, "WishItemName", "", 0, -50))
            .Set("ingredientAnchor", Row("IngredientAnchor", t, 0, 300))
            .Set("ingredientPrefab", Ingredient());
        Kit.Label(t, "WishTitle", "Wish Machine", 0, 400);
        Kit.Button(t, "GatchaCloseButton", "Close", ui.Hide, 550, 400);
        return Kit.Prefab(ui);
    }

    static IdleHeroSelection HeroSelection()
    {
        var go = Panel("IdleHeroSelection");
        var ui = go.Add<IdleHeroSelection>();
        ui.selectionParent = Kit.UI("SelectionParent", go.transform, 0, 0, 1600, 900);
        ui.selectionParent.SetActive(false);
        var t = ui.selectionParent.transform;
        var scroll = Kit.UI("ScrollArea", t, 0, 100, 1200, 300);
        ui.characterScrollRect = scroll.Add<ScrollRect>();
        scroll.Add<IdleHeroSelectScroller>().IdleHeroSelection = ui;
        ui.buttonAnchor = Row("HeroButtons", scroll.transform, 0, 0, 10);
        ui.selectedCharacterName = Kit.Label(t, "SelectedHeroName", "", 0, -150);
        ui.selectedCharacterDesc = Kit.Label(t, "SelectedHeroDetail", "", 0, -200);
        Kit.Button(t, "HeroSelectLeftButton", "<", ui.LeftButtonPress, -700, 100);
        Kit.Button(t, "HeroSelectRightButton", ">", ui.RightButtonPress, 700, 100);
        Kit.Button(t, "HeroSelectDoneButton", "Done", ui.DoneButtonPress, 0, -350);

        var button = Kit.UI("HeroButton", null, 0, 0, 200, 250);
        var heroButton = button.Add<IdleHeroSelectionButton>();
        heroButton.buttonBg = button.Add<Image>();
        button.Add<Button>().OnClick(heroButton.Click);
        button.Add<LayoutElement>().preferredWidth = 200;
        heroButton.hero = Kit.UI("HeroImage", button.transform, 0, 30, 150, 150).Add<Image>();
        heroButton.heroName = Kit.Label(button.transform, "HeroName", "", 0, -90);
        heroButton.normalSprite = Kit.Sprite("sprites/ui/button");
        heroButton.activeSprite = Kit.Sprite("sprites/ui/button_active");
        ui.buttonPrefab = Kit.Prefab(button);
        return Kit.Prefab(ui);
    }

    static GameObject CreditEntry()
    {
        var go = Kit.UI("CreditEntry", null, 0, 0, 800, 40);
        var entry = go.Add<CreditsEntryUI>();
        entry.label = go.Add<Text>();
        entry.outline = go.Add<Outline>();
        go.Add<LayoutElement>().preferredHeight = 40;
        return Kit.Prefab(go);
    }

    static GameObject RunButton()
    {
        var go = Kit.UI("RunButton", null, 0, 0, 300, 120);
        go.Add<Image>();
        go.Add<Button>();
        Kit.Label(go.transform, "RunLabel");
        return Kit.Prefab(go);
    }

    static GameObject MiniHighscore()
    {
        var go = Kit.UI("FriendMarker", null, 0, 0, 1, 1);
        var marker = go.Add<MiniHighscore>();
        marker.yourColor = Color.yellow;
        marker.theirColor = Color.white;
        marker.Fill();
        return Kit.Prefab(go);
    }

    // The alchemy lab: a table at each anchor (CraftingSlotUI), the wish machine, and the way back to town.
    static CraftingBuildingUI AlchemyLab()
    {
        var go = Kit.Obj("AlchemyLab", null, 0, 2.4f);
        var lab = go.Add<CraftingBuildingUI>();
        var anchors = new Transform[3];
        for (int i = 0; i < anchors.Length; i++) anchors[i] = Kit.Obj("TableAnchor" + i, go.transform, -4 + 4 * i, -2).transform;
        lab.Set("anim", go.Add<Animator>()).Set("tablePrefab", CraftingTable()).Set("tablesAnchors", anchors);
        Kit.Button(go.transform, "WishMachine", "Wish Machine", lab.ShowGatcha, 7, 0);
        Kit.Button(go.transform, "AlchemyBackButton", "Back", lab.Hide, -7, 2);
        return Kit.Prefab(lab);
    }

    static CraftingSlotUI CraftingTable()
    {
        var go = Kit.Obj("CraftingTable");
        var table = go.Add<CraftingSlotUI>();
        var t = go.transform;
        var hero = Kit.SpriteChild(t, "Alchemist", null, -1, 0);
        table.Set("emptyPotionSprite", Kit.Sprite("sprites/alchemy/potion_empty"))
            .Set("potion", Kit.SpriteChild(t, "Potion", "sprites/alchemy/potion_empty", 0, 1))
            .Set("potionCrafting", Kit.UI("PotionCrafting", t, 0, 2, 1, 1).Add<Image>())
            .Set("fixedTableSprite", Kit.Sprite("sprites/alchemy/table"))
            .Set("brokenTableSprite", Kit.Sprite("sprites/alchemy/table_broken"))
            .Set("table", Kit.SpriteChild(t, "Table", "sprites/alchemy/table"))
            .Set("character", hero)
            .Set("characterAnim", hero.gameObject.Add<Animator>())
            .Set("buttonAdd", Kit.Button(t, "AddButton", "Add Hero", table.SelectPotion, 0, -1).gameObject)
            .Set("buttonFix", Kit.Button(t, "FixButton", "Fix", table.SelectPotion, 0, -1).gameObject)
            .Set("buttonCancel", Kit.Button(t, "CancelButton", "Cancel", table.SelectPotion, 0, -1).gameObject)
            .Set("buttonCollect", Kit.Button(t, "CollectButton", "Collect", table.Collect, 0, -1).gameObject)
            .Set("progressLabel", Kit.Label(t, "ProgressLabel", "", 0, 2.5f))
            .Set("remainingAmountLabel", Kit.Label(t, "RemainingAmount", "", 0.8f, 1))
            .Set("craftedAmountLabel", Kit.Label(t, "CraftedAmount", "", -0.8f, 1));
        table.Fill();
        return Kit.Prefab(table);
    }

    // The mine: three deposits, the cart that brings the banked gold up, and the way back to town.
    static IdleBuildingUI Mine()
    {
        var go = Kit.Obj("Mine", null, 0, -10);
        var mine = go.Add<IdleBuildingUI>();
        mine.normalMusicGroup = new UnityEngine.Audio.AudioMixerGroup { name = "Music" };
        mine.echoMusicGroup = new UnityEngine.Audio.AudioMixerGroup { name = "MusicEcho" };
        var deposits = Kit.Obj("Deposits", go.transform).transform;
        mine.Set("deposits", new[] { IdleSlot(deposits, 0, 4), IdleSlot(deposits, 1, 4), IdleSlot(deposits, 2, 4) });

        var cart = Kit.UI("MineCart", go.transform, 6, 0, 2, 1);
        cart.Add<Image>();
        cart.Add<Animator>();
        cart.Add<BoxCollider2D>();
        var cartEvent = cart.Add<mineCartEvent>();
        cart.Add<Button>().OnClick(cartEvent.MoveCart);
        var tracker = Kit.UI("MinedGold", cart.transform, 0, 1, 2, 0.5f).Add<StatTrackerUI>();
        tracker.stat = StatTrackerUI.Stat.MINED_GOLD;
        tracker.label = tracker.gameObject.Add<Text>();
        cartEvent.Set("goldTracker", tracker)
            .Set("goldObjects", new List<GameObject> { Kit.UI("GoldPile", cart.transform, 0, 0.3f, 1, 0.3f) });
        Kit.Button(go.transform, "MineBackButton", "Back", mine.Hide, -7, 3);
        return Kit.Prefab(mine);
    }

    static CastleBuildingUI Castle()
    {
        var go = Kit.Obj("Castle", null, 0, 3.5f);
        var castle = go.Add<CastleBuildingUI>();
        castle.Set("anim", go.Add<Animator>()).Set("kingNotification", Kit.Obj("KingNotification", go.transform, 0, 1));
        Kit.Button(go.transform, "KingButton", "King", castle.ShowQuest, 0, 0);
        Kit.Button(go.transform, "CastleLevelButton", "Castle", () => UIManager.instance.buildingPane.Show(), 3, 0);
        Kit.Button(go.transform, "CastleBackButton", "Back", castle.Hide, -7, 2);
        return Kit.Prefab(castle);
    }
}
