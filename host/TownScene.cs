// Builds the "Town" scene. First the run's persistent objects; each of their components keeps itself
// with DontDestroyOnLoad and, when a copy wakes on a later Town load, the copy destroys its whole
// object (first instance wins):
//   "GameManager"    DataTables, ProgressManager, EquipmentManager, InventoryManager, RosterManager:
//                    the run's state, destroyed by name by MainMenuScript.Start and SaveManager.Load
//                    (DataTables goes with them: battle code reads it and it has no DontDestroyOnLoad
//                    of its own).
//   "MainMenuCanvas" UIManager (tooltips, messages, character sheet) and MainMenuBar, destroyed by
//                    name by MainMenuScript.Start. Battle uses these tooltips too.
// Then the scene-only parts, each on an object of its own so that no copy's Destroy(gameObject)
// takes them down: TownManager, EventController, Trainer, RecruitShowcaseWindow, SellWindowManager,
// and "TownCanvas" with every panel they draw into (TownManager.ReconnectBars hands the team,
// roster, inventory and equipment panels to the persistent managers on each Town load).
// Prefabs: ShopSlot, RecruitSlot, LobbyEnemyTeamSlot, ProgressionEmptySlot, EventChoice,
// EventRewardSlot, Slot (inventory), ItemTemplate / EquipmentTemplate, RosterBar, SkillSlot, PerkSlot,
// UnitSelectionButton. Buttons get the listener the scene would hold, so `click <name>` works.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

static class TownScene
{
    /// <summary>
    /// Number of team slots BuildTeamPanel creates. The four H1–H4 bars are assigned from bars[0]
    /// to bars[3] by index, so a value below 4 throws IndexOutOfRangeException. A value above 4
    /// builds extra slots whose bars reach no H*EquipBar field.
    /// </summary>
    const int TeamSlots = 4;
    /// <summary>
    /// Number of fixed "Sell" slots placed directly in the sell window panel. They are scene
    /// objects, not clones of a prefab.
    /// </summary>
    const int SellSlots = 10;

    /// <summary>
    /// The order of steps matters. GameManager's components and the shared skill and perk prefabs
    /// come first, then the persistent canvas and the scene-only managers, then the panels. The
    /// panel builders fill TownManager's fields, and the last block copies those fields into the
    /// persistent managers. Moving that block above the builders would hand the managers null
    /// panels.
    /// </summary>
    public static void Build()
    {
        // All five run-state components share this one root object, so destroying "GameManager" by
        // name removes them together.
        GameObject gameManager = Obj("GameManager");
        gameManager.AddComponent<DataTables>();
        ProgressManager progress = gameManager.AddComponent<ProgressManager>();
        EquipmentManager equipment = gameManager.AddComponent<EquipmentManager>();
        InventoryManager inventory = gameManager.AddComponent<InventoryManager>();
        RosterManager roster = gameManager.AddComponent<RosterManager>();

        // The skill and perk slot prefabs are made once and passed to both BuildMainMenuCanvas and
        // BuildRecruits. The character sheet and the recruit showcase therefore clone the same two
        // objects.
        GameObject skillSlot = SkillSlotPrefab();
        GameObject perkSlot = PerkSlotPrefab();
        BuildMainMenuCanvas(skillSlot, perkSlot);

        // Each manager is added with no parent, so each sits on its own root object rather than
        // under TownCanvas or GameManager.
        TownManager town = Add<TownManager>("TownManager");
        EventController events = Add<EventController>("EventController");
        Trainer trainer = Add<Trainer>("Trainer");
        RecruitShowcaseWindow showcase = Add<RecruitShowcaseWindow>("RecruitShowcaseWindow");
        SellWindowManager sell = Add<SellWindowManager>("SellWindowManager");

        // TownCanvas itself starts active. Most screens under it are created inactive with the
        // third argument false, so only the top bar, team panel, progression window and reward
        // pop-up begin switched on.
        Transform canvas = Obj("TownCanvas").transform;
        BuildTopBar(town, canvas);
        BuildTeamPanel(town, canvas);
        BuildProgression(town, canvas);

        // The Inventory container starts inactive. InventoryItemPanel and InventoryCount are
        // created active, but they stay hidden while their parent is off.
        town.Inventory = Obj("Inventory", canvas, false).transform;
        town.InventoryItemPanel = Obj("InventoryItemPanel", town.Inventory).transform;
        town.InventoryCount = Text(town.Inventory, "InventoryCount");

        town.Roster = Obj("Roster", canvas, false).transform;
        town.RosterPanel = Obj("RosterPanel", town.Roster).transform;
        town.RosterCount = Text(town.Roster, "RosterCount");

        BuildShop(town, sell, canvas);
        BuildRecruits(town, showcase, canvas, skillSlot, perkSlot);
        BuildGuildhouse(town, trainer, canvas);
        BuildLobby(town, canvas);
        BuildEvent(town, events, canvas);
        BuildPopUps(town, canvas);

        // InventoryPanel and TeamPanel here are the same Transform objects TownManager holds, not
        // copies of them. The persistent managers and TownManager therefore draw into one shared
        // hierarchy.
        progress.InventoryPanel = town.InventoryItemPanel;
        progress.TeamPanel = town.TeamPanel;
        // EquipmentTemplate and the ItemTemplate below come from two separate ItemPrefab calls.
        // The result is two distinct prefabs with the same component set and different names.
        equipment.EquipmentTemplate = ItemPrefab("EquipmentTemplate");
        equipment.H1EquipBar = town.H1EquipBar;
        equipment.H2EquipBar = town.H2EquipBar;
        equipment.H3EquipBar = town.H3EquipBar;
        equipment.H4EquipBar = town.H4EquipBar;
        inventory.InventoryPanel = town.InventoryItemPanel;
        inventory.InventoryCount = town.InventoryCount;
        // InventorySlotPrefab and RosterBarPrefab are called at assignment time. Each call adds
        // one more object to SceneKit.Prefabs.
        inventory.InventorySlot = InventorySlotPrefab();
        inventory.ItemTemplate = ItemPrefab("ItemTemplate");
        roster.RosterPanel = town.RosterPanel;
        roster.RosterSize = town.RosterCount;
        // The roster's count label goes into the field named RosterSize.
        roster.RosterBar = RosterBarPrefab();
    }

    // ---- the persistent canvas: UIManager and MainMenuBar ----

    static UIManager BuildMainMenuCanvas(GameObject skillSlot, GameObject perkSlot)
    {
        // This is created at the scene root and active. Its own transform serves as the tooltip
        // canvas rect, and MainMenuBar sits on a child object.
        GameObject canvas = Obj("MainMenuCanvas");
        UIManager ui = canvas.AddComponent<UIManager>();
        ui.TooltipCanvasRectTransform = (RectTransform)canvas.transform;
        Add<MainMenuBar>("MainMenuBar", canvas.transform);

        BuildCharacterSheet(ui, canvas.transform);

        // The general tooltip starts inactive. It carries a TooltipHelperScript and three text
        // children.
        ui.Tooltip = Obj("Tooltip", canvas.transform, false);
        ui.Tooltip.AddComponent<TooltipHelperScript>();
        ui.TooltipText = Text(ui.Tooltip.transform, "TooltipText");
        ui.TooltipNormalSkillLine = Text(ui.Tooltip.transform, "TooltipNormalSkillLine");
        // The TooltipSkillLine component is added to the same object as the TooltipNormalSkillLine
        // text. One child therefore serves as both the plain line and the skill line, and the perk
        // line below works the same way.
        ui.TooltipSkillLine = ui.TooltipNormalSkillLine.gameObject.AddComponent<TooltipSkillLine>();
        ui.TooltipNormalPerkLine = Text(ui.Tooltip.transform, "TooltipNormalPerkLine");
        ui.TooltipPerkLine = ui.TooltipNormalPerkLine.gameObject.AddComponent<TooltipPerkLine>();

        // The spellbook tooltip is a second inactive tooltip with its own helper script. It also
        // holds a learn button and an inactive unit-selection panel.
        ui.TooltipSpellbook = Obj("TooltipSpellbook", canvas.transform, false);
        Transform book = ui.TooltipSpellbook.transform;
        ui.TooltipSpellbook.AddComponent<TooltipHelperScript>();
        ui.SpellbookTooltipText = Text(book, "SpellbookTooltipText");
        ui.TooltipSpellbookSkillLine = Text(book, "TooltipSpellbookSkillLine");
        ui.SpellbookSkillLine = ui.TooltipSpellbookSkillLine.gameObject.AddComponent<TooltipSkillLine>();
        Button(book, "LearnButton", ui.ShowLearnCandidates);
        ui.SpellbookUnitSelectionPanel = Obj("SpellbookUnitSelectionPanel", book, false).transform;
        // UnitSelectionButton is a prefab outside the scene. It has a Button and a "UnitName" text
        // child, but no listener is added here.
        ui.UnitSelectionButton = Prefab("UnitSelectionButton");
        ui.UnitSelectionButton.AddComponent<Button>();
        Text(ui.UnitSelectionButton.transform, "UnitName");

        ui.TooltipSkill = Obj("TooltipSkill", canvas.transform, false);
        Transform skill = ui.TooltipSkill.transform;
        // From here on, the skill tooltip's fields are filled through Set by field name. The name
        // strings must match UIManager's declared field names exactly.
        Set(ui, "SkillTooltipCanvas", ui.TooltipSkill.AddComponent<CanvasGroup>());
        Set(ui, "SkillTooltipWindow", (RectTransform)skill);
        Set(ui, "SkillTooltipImage", Add<Image>("SkillTooltipImage", skill));
        // Each string serves as both the child object's name and the UIManager field it fills. The
        // loop makes seven text children under TooltipSkill.
        foreach (string name in new[] { "SkillName", "SkillDescription", "SkillDamage", "SkillRange", "SkillCooldown", "SkillManaTitle", "SkillMana" })
        {
            Set(ui, name, Text(skill, name));
        }
        Set(ui, "SkillTooltipDescriptionWindow", (RectTransform)Obj("SkillTooltipDescriptionWindow", skill).transform);
        Set(ui, "SkillManaIcon", Add<Image>("SkillManaIcon", skill));
        Set(ui, "DamageIcon", Add<Image>("DamageIcon", skill));

        ui.TooltipPerk = Obj("TooltipPerk", canvas.transform, false);
        ui.TooltipPerkText = Text(ui.TooltipPerk.transform, "TooltipPerkText");
        ui.TooltipBuff = Obj("TooltipBuff", canvas.transform, false);
        Set(ui, "BuffText", Text(ui.TooltipBuff.transform, "BuffText"));

        // The three messages stay active and are hidden only by a CanvasGroup alpha of 0, unlike
        // the tooltips, which are hidden with SetActive(false).
        ui.ErrorMessage = Message(canvas.transform, "ErrorMessage");
        ui.ErrorMessageText = Text(ui.ErrorMessage.transform, "ErrorMessageText");
        ui.CongratulationMessage = Message(canvas.transform, "CongratulationMessage");
        ui.CongratulationMessageText = Text(ui.CongratulationMessage.transform, "CongratulationMessageText");
        ui.NotificationMessage = Message(canvas.transform, "NotificationMessage");
        ui.NotificationMessageText = Text(ui.NotificationMessage.transform, "NotificationMessageText");

        // These are the same prefab objects BuildRecruits later gives the showcase, where the perk
        // prefab goes to the field named "PerkPrefab".
        Set(ui, "SkillSlotPrefab", skillSlot);
        Set(ui, "PerkSlotPrefab", perkSlot);
        return ui;
    }

    // The character sheet (UIManager.ShowCharacterTooltip) with the settings panel (rename, forget,
    // retire). Its stat labels carry the stat tooltips (TooltippableGeneral reads ActiveCharacter).
    static void BuildCharacterSheet(UIManager ui, Transform canvas)
    {
        // The sheet starts inactive. The TooltipHelperScript on it is kept as
        // MouseOverCharTooltip.
        ui.CharTooltip = Obj("CharTooltip", canvas, false);
        Transform sheet = ui.CharTooltip.transform;
        ui.MouseOverCharTooltip = ui.CharTooltip.AddComponent<TooltipHelperScript>();

        // With UIManager as owner, StatTexts stores max AP in the field "AP".
        StatTexts(ui, sheet);
        // Tooltippable returns the same text it was given. Set therefore stores the text, while
        // the attached TooltippableGeneral carries the type string "CHARACTER".
        Set(ui, "CharacterName", Tooltippable(Text(sheet, "CharacterName"), "CHARACTER"));
        Set(ui, "CharacterRace", Tooltippable(Text(sheet, "CharacterRace"), "RACE"));
        Set(ui, "CharacterTitle", Tooltippable(Text(sheet, "CharacterTitle"), "TITLE"));
        Set(ui, "Beast", Tooltippable(Text(sheet, "Beast"), "BEAST"));
        Set(ui, "HPText", Text(sheet, "HPText"));
        Set(ui, "MPText", Text(sheet, "MPText"));
        Set(ui, "SkillsText", Text(sheet, "SkillsText"));
        // The HP and MP bars are stored as the Image's Transform, not as the Image component.
        Set(ui, "HpBar", Add<Image>("HpBar", sheet).transform);
        Set(ui, "MpBar", Add<Image>("MpBar", sheet).transform);
        Set(ui, "PortraitBackground", Add<Image>("PortraitBackground", sheet));
        Set(ui, "PortraitPicture", Add<Image>("PortraitPicture", sheet));
        Set(ui, "PortraitBorder", Add<Image>("PortraitBorder", sheet));
        // The injury icon starts inactive. Its counter is a child of it, so the counter shows only
        // when the icon is switched on.
        Image injury = Add<Image>("Injury", sheet, false);
        Set(ui, "Injury", injury);
        Set(ui, "InjuryCounter", Text(injury.transform, "InjuryCounter"));
        Set(ui, "PerkPanel", Obj("PerkPanel", sheet).transform);
        Set(ui, "SkillPanel", Obj("SkillPanel", sheet).transform);
        // This is a plain inactive object with no Button component, and it is stored as a
        // GameObject.
        Set(ui, "RecruitRetireButton", Obj("RecruitRetireButton", sheet, false));

        // The three gear slots sit under an "Equipment" child. Each is an active ItemDetails made
        // invisible by a zeroed CanvasGroup.
        Transform gear = Obj("Equipment", sheet).transform;
        Set(ui, "WeaponSlot", GearSlot(gear, "WeaponSlot"));
        Set(ui, "ArmorSlot", GearSlot(gear, "ArmorSlot"));
        Set(ui, "AccessorySlot", GearSlot(gear, "AccessorySlot"));

        // The settings panel starts inactive, while the button that toggles it is active.
        Set(ui, "SettingsButton", Button(sheet, "SettingsButton", ui.ToggleCharSettings));
        GameObject settings = Obj("SettingsPanel", sheet, false);
        Set(ui, "SettingsPanel", settings);
        Button(settings.transform, "RenameButton", ui.CharSettingsActivateRename);
        Button(settings.transform, "ForgetButton", ui.CharSettingsForget);
        Button(settings.transform, "RetireButton", ui.CharSettingsRetireClicked);
        // The retire confirmation starts inactive. It is stored as the button's GameObject, and
        // its listener is already wired.
        Set(ui, "RetireConfirmButton", Button(settings.transform, "RetireConfirmButton", ui.CharSettingsConfirmRetire, false).gameObject);
        // RenameWindow is nested inside the inactive SettingsPanel. It shows only when both it and
        // the panel are active.
        GameObject rename = Obj("RenameWindow", settings.transform, false);
        Set(ui, "RenameWindow", rename);
        Set(ui, "NewNameField", Add<InputField>("NewNameField", rename.transform));
        Button(rename.transform, "RenameOkButton", ui.CharSettingsSetNewName);
        // CharSettingsForget adds each button's listener itself.
        for (int i = 1; i <= 4; i++)
        {
            // This creates ForgetSkill1Button to ForgetSkill4Button, all inactive, with no
            // listener. They are children of the sheet, not of the settings panel.
            Set(ui, "ForgetSkill" + i + "Button", Add<Button>("ForgetSkill" + i + "Button", sheet, false));
        }
    }

    // The stat labels of a character window (UIManager and RecruitShowcaseWindow use the same names,
    // but for max AP: UIManager's is "AP", the showcase's "maxap"), each with its glow canvas and tooltip.
    static void StatTexts(object owner, Transform parent)
    {
        // The owner's type picks the max-AP field name. A UIManager gets "AP", and any other
        // owner, such as the showcase, gets "maxap". The tooltip type stays "AP" for both.
        string ap = owner is UIManager ? "AP" : "maxap";
        // Each row is {child name and field name, tooltip type}. For example, {"atk", "PDMG"}
        // makes a child "atk" whose TooltippableGeneral.type is "PDMG" and stores it in the
        // owner's field atk.
        string[,] stats =
        {
            { "STR", "STR" }, { "AGI", "AGI" }, { "WIS", "WIS" }, { "VIT", "VIT" }, { "ARMOR", "ARMOR" },
            { "atk", "PDMG" }, { "kb", "KB" }, { "crit", "CRIT" }, { "dodge", "DODGE" }, { ap, "AP" },
            { "mp", "MP" }, { "mdmg", "MDMG" }, { "mdef", "MDEF" }, { "hp", "HP" }, { "debuffresistance", "DEBUFFRES" },
        };
        // GetLength(0) is the row count, 15 here.
        for (int i = 0; i < stats.GetLength(0); i++)
        {
            TextMeshProUGUI text = Tooltippable(Text(parent, stats[i, 0]), stats[i, 1]);
            Set(owner, stats[i, 0], text);
            // Only rows 0–4 (STR, AGI, WIS, VIT, ARMOR) get a glow CanvasGroup, so reordering the
            // array moves which stats glow.
            if (i < 5)
            {
                // For example, i = 4 is "ARMOR", which gives "ARMCanvas", while i = 0 gives
                // "STRCanvas". The group is both named and stored under that string, as a child of
                // the stat text.
                string glow = (stats[i, 0] == "ARMOR" ? "ARM" : stats[i, 0]) + "Canvas";
                Set(owner, glow, Add<CanvasGroup>(glow, text.transform));
            }
        }
    }

    /// <summary>
    /// An equipment slot on the character sheet: an ItemDetails plus an Image, left active but with
    /// alpha 0.
    /// </summary>
    static ItemDetails GearSlot(Transform parent, string name)
    {
        ItemDetails slot = Add<ItemDetails>(name, parent);
        slot.gameObject.AddComponent<Image>();
        slot.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        return slot;
    }

    /// <summary>
    /// A message panel: an active CanvasGroup with alpha 0, returned so the caller can store it and
    /// add the text child.
    /// </summary>
    static CanvasGroup Message(Transform parent, string name)
    {
        CanvasGroup group = Add<CanvasGroup>(name, parent);
        group.alpha = 0;
        return group;
    }

    // ---- town panels ----

    static void BuildTopBar(TownManager town, Transform canvas)
    {
        // The top bar is active, and its four buttons open screens that BuildShop, BuildRecruits,
        // BuildGuildhouse and BuildLobby create inactive.
        Transform bar = Obj("TopBar", canvas).transform;
        town.GoldAmount = Text(bar, "GoldAmount");
        // GloryLevel and Challenges are created with tooltips and then switched off, while
        // Difficulty stays visible.
        town.GloryLevel = Tooltippable(Text(bar, "GloryLevel"), "GLORYLEVELS");
        town.GloryLevel.gameObject.SetActive(false);
        town.Challenges = Tooltippable(Text(bar, "Challenges"), "ACTIVECHALLENGES");
        town.Challenges.gameObject.SetActive(false);
        town.Difficulty = Tooltippable(Text(bar, "Difficulty"), "DIFFICULTY");
        Button(bar, "ShopButton", town.OpenShop);
        Button(bar, "RecruitButton", town.OpenRecruitScreen);
        Button(bar, "GuildhouseButton", town.OpenGuildhouse);
        Button(bar, "LobbyButton", town.OpenLobby);
        // The first-time hints are children of the canvas, not of the top bar, and start inactive.
        town.FirstTimeRecruitText = Obj("FirstTimeRecruitText", canvas, false);
        town.FirstTimeInjuryText = Obj("FirstTimeInjuryText", canvas, false);
    }

    // Team slots (TeamPanel children, in team order): PortraitPanel/PortraitPicture (the dragged
    // portrait and drop target), Name, and the hero's equipment bar (Weapon, Chest, Accessory slots,
    // each with its placeholder icon as child 0).
    static void BuildTeamPanel(TownManager town, Transform canvas)
    {
        town.TeamPanel = Obj("TeamPanel", canvas).transform;
        Transform[] bars = new Transform[TeamSlots];
        for (int i = 0; i < TeamSlots; i++)
        {
            // Slots are named TeamSlot1 to TeamSlot4 and added in loop order, so their sibling
            // order matches the team order.
            Transform slot = Add<Image>("TeamSlot" + (i + 1), town.TeamPanel).transform;
            Transform panel = Add<Image>("PortraitPanel", slot).transform;
            // The portrait starts hidden, but the PortraitPanel around it stays active as a drop
            // target.
            DragHandlerCharacter portrait = Portrait(panel, "PortraitPicture");
            portrait.gameObject.SetActive(false);
            // The panel's SelectionDetectorTown is pointed at the portrait in its own slot.
            panel.gameObject.AddComponent<SelectionDetectorTown>().Char = portrait;
            Text(slot, "Name");
            bars[i] = Obj("EquipBar", slot).transform;
            // The slots are added in the order Weapon, Chest, Accessory, so they are EquipBar
            // children 0, 1 and 2.
            EquipSlot(bars[i], "Weapon", EquipmentSlot.Weapon);
            EquipSlot(bars[i], "Chest", EquipmentSlot.Chest);
            EquipSlot(bars[i], "Accessory", EquipmentSlot.Accessory);
        }
        town.H1EquipBar = bars[0];
        town.H2EquipBar = bars[1];
        town.H3EquipBar = bars[2];
        town.H4EquipBar = bars[3];
    }

    // A draggable character portrait: Character picture, Borders (DragHandlerCharacter.Borders) and
    // InjuryImage/InjuryCounter, as RedrawTeamBars, RedrawRoster and Trainer.UpdateVisuals reach them.
    static DragHandlerCharacter Portrait(Transform parent, string name)
    {
        // Besides the DragHandlerCharacter, the portrait gets a CanvasGroup and the children from
        // FillPortrait.
        DragHandlerCharacter portrait = Add<DragHandlerCharacter>(name, parent);
        portrait.gameObject.AddComponent<CanvasGroup>();
        FillPortrait(portrait);
        return portrait;
    }

    /// <summary>
    /// This is shared by Portrait and RosterBarPrefab, so team slots, the trainer bar and roster
    /// bars expose the same child names.
    /// </summary>
    static void FillPortrait(DragHandlerCharacter portrait)
    {
        Add<Image>("Character", portrait.transform);
        portrait.Borders = Add<Image>("Borders", portrait.transform);
        // The injury image starts inactive, with its counter text as its child.
        Image injury = Add<Image>("InjuryImage", portrait.transform, false);
        Text(injury.transform, "InjuryCounter");
    }

    static void EquipSlot(Transform bar, string name, EquipmentSlot kind)
    {
        // The kind of equipment the slot accepts is set by enum. Its Placeholder child carries its
        // own CanvasGroup.
        NewEquipmentSlot slot = Add<NewEquipmentSlot>(name, bar);
        slot.equipSlot = kind;
        slot.gameObject.AddComponent<Image>();
        Add<Image>("Placeholder", slot.transform).gameObject.AddComponent<CanvasGroup>();
    }

    static void BuildProgression(TownManager town, Transform canvas)
    {
        town.ProgressionWindow = Obj("ProgressionWindow", canvas).transform;
        // The five levels and three fights per level are fixed counts, independent of TeamSlots.
        Transform[] fights = new Transform[5];
        CanvasGroup[] levels = new CanvasGroup[5];
        for (int i = 0; i < 5; i++)
        {
            levels[i] = Add<CanvasGroup>("Level" + (i + 1), town.ProgressionWindow);
            // Every level starts dimmed to alpha 0.3.
            levels[i].alpha = 0.3f;
            // Each level holds a "Fights" container with Fight1 to Fight3 images.
            fights[i] = Obj("Fights", levels[i].transform).transform;
            for (int f = 0; f < 3; f++)
            {
                Add<Image>("Fight" + (f + 1), fights[i]);
            }
        }
        // Fight panels keep the object order. ProgressionLevel1FightPanel sits under the object
        // "Level1", whose CanvasGroup is assigned below as ProgressionL5Canvas.
        town.ProgressionLevel1FightPanel = fights[0];
        town.ProgressionLevel2FightPanel = fights[1];
        town.ProgressionLevel3FightPanel = fights[2];
        town.ProgressionLevel4FightPanel = fights[3];
        town.ProgressionLevel5FightPanel = fights[4];
        // TownManager lights ProgressionL5Canvas at level 1 and L1 at level 5: row n is L(6-n).
        town.ProgressionL5Canvas = levels[0];
        town.ProgressionL4Canvas = levels[1];
        town.ProgressionL3Canvas = levels[2];
        town.ProgressionL2Canvas = levels[3];
        town.ProgressionL1Canvas = levels[4];
        // The trophy starts visible and its glow starts inactive.
        town.ProgressionTrophy = Add<Image>("ProgressionTrophy", town.ProgressionWindow);
        town.ProgressionTroplyGlow = Add<Image>("ProgressionTroplyGlow", town.ProgressionWindow, false);
        // The empty-slot prefab is just an Image.
        town.ProgressionEmptySlot = Prefab("ProgressionEmptySlot");
        town.ProgressionEmptySlot.AddComponent<Image>();

        // The endless-mode window starts inactive and holds one counter text.
        town.EndlessWindow = Obj("EndlessWindow", canvas, false).transform;
        town.EndlessCounter = Text(town.EndlessWindow, "EndlessCounter");
    }

    static void BuildShop(TownManager town, SellWindowManager sell, Transform canvas)
    {
        // The shop starts inactive. Its close and sell buttons are wired to TownManager.
        town.ShopBackground = Obj("ShopBackground", canvas, false).transform;
        town.ShopPanel = Obj("ShopPanel", town.ShopBackground).transform;
        Button(town.ShopBackground, "CloseShopButton", town.CloseShop);
        Button sellButton = Button(town.ShopBackground, "SellButton", town.ShowSellWindow);
        // Unlike most labels, this one starts with a non-empty text string.
        town.SellButtonText = Text(sellButton.transform, "SellButtonText", "UI.TOWN/UI.TOWN_sell");
        town.ShopSlot = ShopSlotPrefab();

        // SellWindow is a sibling of ShopBackground under the canvas, not its child. Deactivating
        // ShopBackground leaves SellWindow's active state untouched.
        town.SellWindow = Obj("SellWindow", canvas, false).transform;
        sell.SellWindowPanel = Obj("SellWindowPanel", town.SellWindow).transform;
        for (int i = 0; i < SellSlots; i++)
        {
            // All ten slots get SlotType "Sell", which separates them from the "Inventory" slot
            // prefab.
            Add<Slot>("SellSlot" + (i + 1), sell.SellWindowPanel).SlotType = "Sell";
        }
        // The price text starts at "0 G".
        sell.SellPriceText = Text(town.SellWindow, "SellPriceText", "0 G");
        Button(town.SellWindow, "SellItemsButton", sell.SellItems);
    }

    static void BuildRecruits(TownManager town, RecruitShowcaseWindow showcase, Transform canvas, GameObject skillSlot, GameObject perkSlot)
    {
        // The recruit screen starts inactive. RecruitSlot clones go into RecruitPanel.
        town.RecruitBackground = Obj("RecruitBackground", canvas, false).transform;
        town.RecruitPanel = Obj("RecruitPanel", town.RecruitBackground).transform;
        Button(town.RecruitBackground, "CloseRecruitButton", town.CloseRecruitScreen);
        town.RecruitSlot = RecruitSlotPrefab();

        // The showcase window lives inside RecruitBackground and starts inactive too.
        Transform window = Obj("ShowcaseWindow", town.RecruitBackground, false).transform;
        Set(showcase, "ShowcaseWindow", window);
        // With the showcase as owner, StatTexts stores max AP in the field "maxap".
        StatTexts(showcase, window);
        Set(showcase, "CharacterName", Text(window, "CharacterName"));
        Set(showcase, "CharacterRace", Text(window, "CharacterRace"));
        Set(showcase, "CharacterTitle", Text(window, "CharacterTitle"));
        Set(showcase, "HPText", Text(window, "HPText"));
        Set(showcase, "MPText", Text(window, "MPText"));
        Set(showcase, "GoldCost", Text(window, "GoldCost"));
        Set(showcase, "SkillsText", Text(window, "SkillsText"));
        Set(showcase, "MpBar", Add<Image>("MpBar", window).transform);
        Set(showcase, "PortraitBackground", Add<Image>("PortraitBackground", window));
        Set(showcase, "PortraitPicture", Add<Image>("PortraitPicture", window));
        Set(showcase, "PortraitBorder", Add<Image>("PortraitBorder", window));
        Set(showcase, "PerkPanel", Obj("PerkPanel", window).transform);
        Set(showcase, "SkillPanel", Obj("SkillPanel", window).transform);
        // The skill and perk prefabs are the same objects the character sheet uses. The perk
        // prefab goes to the field "PerkPrefab" here, not "PerkSlotPrefab".
        Set(showcase, "SkillSlotPrefab", skillSlot);
        Set(showcase, "PerkPrefab", perkSlot);
        Button(window, "RecruitChosenButton", showcase.Recruitchosen);
    }

    static void BuildGuildhouse(TownManager town, Trainer trainer, Transform canvas)
    {
        // The guildhouse starts inactive. The trainer's fields point into it directly.
        town.GuildHouseBackground = Obj("GuildHouseBackground", canvas, false).transform;
        Transform house = town.GuildHouseBackground;
        trainer.TrainBar = Obj("TrainBar", house).transform;
        // The trainer bar holds one hidden portrait built like a team slot's.
        Portrait(trainer.TrainBar, "PortraitPicture").gameObject.SetActive(false);
        trainer.Name = Text(house, "Name");

        // The out parameters write straight into Trainer's fields, so each call fills three
        // fields: the button, the value text and the CanvasGroup.
        trainer.STRButton = StatButton(house, "STR", out trainer.STR, out trainer.STRCanvas);
        trainer.AGIButton = StatButton(house, "AGI", out trainer.AGI, out trainer.AGICanvas);
        trainer.WISButton = StatButton(house, "WIS", out trainer.WIS, out trainer.WISCanvas);
        trainer.VITButton = StatButton(house, "VIT", out trainer.VIT, out trainer.VITCanvas);
        trainer.HealButton = StatButton(house, "Heal", out trainer.Heal, out trainer.HealCanvas);

        trainer.GoldCostText = Text(house, "GoldCostText");
        // The train button's label is a child of the button.
        trainer.TrainButton = Button(house, "TrainButton", trainer.TrainCharacter);
        trainer.TrainButtonText = Text(trainer.TrainButton.transform, "TrainButtonText");
        Button(house, "CloseGuildhouseButton", town.CloseGuildhouse);
    }

    // Trainer's stat button (listener added by Trainer.Start), its CanvasGroup and its value text.
    static Button StatButton(Transform parent, string stat, out TextMeshProUGUI value, out CanvasGroup group)
    {
        // For example, stat "STR" gives a button "STRButton" with a CanvasGroup and a text child
        // "STR". No listener is added.
        Button button = Add<Button>(stat + "Button", parent);
        group = button.gameObject.AddComponent<CanvasGroup>();
        value = Text(button.transform, stat);
        return button;
    }

    static void BuildLobby(TownManager town, Transform canvas)
    {
        // The lobby starts inactive, and enemy slots are cloned into LobbyEnemyTeamPanel.
        town.LobbyBackground = Obj("LobbyBackground", canvas, false).transform;
        Transform lobby = town.LobbyBackground;
        town.EnemyTeamName = Text(lobby, "EnemyTeamName");
        town.LobbyEnemyTeamPanel = Obj("LobbyEnemyTeamPanel", lobby).transform;
        town.EmperorDemand = Text(lobby, "EmperorDemand");
        // These tooltips are added bare, with no type set. The Tooltippable helper is not used for
        // them.
        town.EmperorDemandTooltip = town.EmperorDemand.gameObject.AddComponent<TooltippableGeneral>();
        town.EmperorDesire = Text(lobby, "EmperorDesire");
        town.EmperorDesireTooltip = town.EmperorDesire.gameObject.AddComponent<TooltippableGeneral>();
        // The demand hint lives inside the lobby and starts inactive.
        town.FirstTimeDemandText = Obj("FirstTimeDemandText", lobby, false);
        Button(lobby, "CloseLobbyButton", town.CloseLobby);
        // FightButton is wired to TownManager.StartFight.
        Button(lobby, "FightButton", town.StartFight);
        town.LobbyEnemyTeamSlot = EnemyTeamSlotPrefab();
    }

    // The event book: text and title, picture, choices, rewards and the leave button. TownManager
    // and EventController share the panels.
    static void BuildEvent(TownManager town, EventController events, Transform canvas)
    {
        // The book is hidden two ways: the object starts inactive and its CanvasGroup alpha is 0.
        GameObject panel = Obj("EventPanel", canvas, false);
        events.EventPanel = panel.transform;
        events.BookCanvas = panel.AddComponent<CanvasGroup>();
        events.BookCanvas.alpha = 0;
        events.EventTextPanel = Obj("EventTextPanel", panel.transform).transform;
        events.Title = Text(events.EventTextPanel, "Title");
        events.EventText = Text(events.EventTextPanel, "EventText");
        // The event text has its own CanvasGroup, separate from the book's.
        events.TextCanvas = events.EventText.gameObject.AddComponent<CanvasGroup>();
        // The picture panel is stored as the Image's Transform.
        events.EventPicturePanel = Add<Image>("EventPicturePanel", panel.transform).transform;
        events.ChoicesPanel = Obj("ChoicesPanel", panel.transform).transform;
        // The rewards panel starts inactive while the choices panel starts active.
        events.RewardsPanel = Obj("RewardsPanel", panel.transform, false).transform;
        // The leave button starts both inactive and at alpha 0.
        Button leave = Button(panel.transform, "LeaveButton", events.CloseEvent, false);
        leave.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        events.LeaveButton = leave.transform;
        events.EventChoicePrefab = EventChoicePrefab();
        events.EventRewardSlotPrefab = EventRewardSlotPrefab();

        // These copy the events fields set above, so they must come after them. The two managers
        // then hold the same Transforms.
        town.EventPanel = events.EventPanel;
        town.EventTextPanel = events.EventTextPanel;
        town.EventPicturePanel = events.EventPicturePanel;
        town.EventChoicesPanel = events.ChoicesPanel;
        town.EventRewardsPanel = events.RewardsPanel;
        town.EventLeaveButton = events.LeaveButton;
    }

    static void BuildPopUps(TownManager town, Transform canvas)
    {
        // The reward pop-up is active but at alpha 0. The info screen below is both inactive and
        // at alpha 0.
        town.RewardPopUp = Obj("RewardPopUp", canvas);
        town.RewardPopUpCanvas = town.RewardPopUp.AddComponent<CanvasGroup>();
        town.RewardPopUpCanvas.alpha = 0;
        town.RewardPopUpImage = Add<Image>("RewardPopUpImage", town.RewardPopUp.transform);
        town.RewardPopUpText = Text(town.RewardPopUp.transform, "RewardPopUpText");

        town.InfoScreenBackground = Obj("InfoScreenBackground", canvas, false);
        town.InfoScreenCanvas = town.InfoScreenBackground.AddComponent<CanvasGroup>();
        town.InfoScreenCanvas.alpha = 0;
        town.InfoScreenText = Text(town.InfoScreenBackground.transform, "InfoScreenText");
        Button(town.InfoScreenBackground.transform, "InfoOkButton", town.CloseInfo);

        // Both victory animation objects start inactive, directly under the canvas.
        town.VictoryAnimationTrophy = Obj("VictoryAnimationTrophy", canvas, false);
        town.VictoryAnimationGlow = Obj("VictoryAnimationGlow", canvas, false);

        // The end screen starts inactive, and the laurel and thorns inside it start inactive too.
        town.EndScreenPanel = Obj("EndScreenPanel", canvas, false);
        Transform end = town.EndScreenPanel.transform;
        town.EndScreenLaurel = Obj("EndScreenLaurel", end, false);
        town.EndScreenThorns = Obj("EndScreenThorns", end, false);
        town.EndScreenTitle = Text(end, "EndScreenTitle");
        town.EndScreenDescription1 = Text(end, "EndScreenDescription1");
        town.EndScreenTeamName = Text(end, "EndScreenTeamName");
        town.EndScreenDescription2 = Text(end, "EndScreenDescription2");
        town.EndScreenDetails = Text(end, "EndScreenDetails");
        // ShowGameEnd adds this button's listener itself.
        town.EndScreenMainMenuButton = Add<Button>("EndScreenMainMenuButton", end);
        // The first-victory hint sits inside the end screen. Its OK button returns to the main
        // menu.
        town.FirstTimeVictoryText = Obj("FirstTimeVictoryText", end, false);
        Button(town.FirstTimeVictoryText.transform, "FirstTimeVictoryOkButton", town.BackToMainMenu);
    }

    // ---- prefabs ----

    // ShopSlot: ItemSlot/Item (the ItemDetails shown for sale), BuyButton, SaleIcon, GoldIcon, GoldCost.
    static GameObject ShopSlotPrefab()
    {
        // The root holds the ShopSlot and an Image. Children are ItemSlot with Item inside,
        // BuyButton, SaleIcon, GoldIcon and GoldCost.
        GameObject prefab = Prefab("ShopSlot");
        ShopSlot slot = prefab.AddComponent<ShopSlot>();
        prefab.AddComponent<Image>();
        slot.ItemSlot = Add<Image>("ItemSlot", prefab.transform).transform;
        slot.Item = Add<ItemDetails>("Item", slot.ItemSlot);
        slot.Item.gameObject.AddComponent<Image>();
        // The listener is bound to the ShopSlot on this prefab object.
        slot.BuyButton = Button(prefab.transform, "BuyButton", slot.BuyItem);
        // The sale icon starts inactive while the gold icon is active. Both are stored as
        // GameObjects.
        slot.SaleIcon = Add<Image>("SaleIcon", prefab.transform, false).gameObject;
        slot.GoldIcon = Add<Image>("GoldIcon", prefab.transform).gameObject;
        slot.GoldCost = Text(prefab.transform, "GoldCost");
        return prefab;
    }

    static GameObject RecruitSlotPrefab()
    {
        GameObject prefab = Prefab("RecruitSlot");
        RecruitSlot slot = prefab.AddComponent<RecruitSlot>();
        // The Button sits on the slot's root, so clicking anywhere on the slot calls ShowDetails.
        prefab.AddComponent<Button>().onClick.AddListener(slot.ShowDetails);
        slot.PortraitBackground = Add<Image>("PortraitBackground", prefab.transform);
        slot.PortraitPicture = Add<Image>("PortraitPicture", prefab.transform);
        slot.PortraitBorders = Add<Image>("PortraitBorders", prefab.transform);
        slot.GoldIcon = Add<Image>("GoldIcon", prefab.transform).gameObject;
        slot.GoldCost = Text(prefab.transform, "GoldCost");
        return prefab;
    }

    static GameObject EnemyTeamSlotPrefab()
    {
        GameObject prefab = Prefab("LobbyEnemyTeamSlot");
        // This slot has "Character" and "Borders" children named like a portrait's, but no
        // DragHandlerCharacter and no injury children.
        prefab.AddComponent<EnemyTeamSlot>();
        prefab.AddComponent<Image>();
        Add<Image>("Character", prefab.transform);
        Add<Image>("Borders", prefab.transform);
        return prefab;
    }

    static GameObject RosterBarPrefab()
    {
        GameObject prefab = Prefab("RosterBar");
        // Here the root itself is the DragHandlerCharacter, whereas in a team slot the handler is
        // the PortraitPicture child.
        DragHandlerCharacter bar = prefab.AddComponent<DragHandlerCharacter>();
        prefab.AddComponent<CanvasGroup>();
        prefab.AddComponent<Image>();
        FillPortrait(bar);
        return prefab;
    }

    static GameObject InventorySlotPrefab()
    {
        GameObject prefab = Prefab("Slot");
        // SlotType "Inventory" marks these clones, as opposed to the fixed "Sell" slots.
        prefab.AddComponent<Slot>().SlotType = "Inventory";
        prefab.AddComponent<Image>();
        return prefab;
    }

    // An item as it sits in a slot: shown (ItemDetails) and dragged (DragHandlerItem).
    static GameObject ItemPrefab(string name)
    {
        // Both item templates are built here with the same four components and only the name
        // differs.
        GameObject prefab = Prefab(name);
        prefab.AddComponent<ItemDetails>();
        prefab.AddComponent<DragHandlerItem>();
        prefab.AddComponent<Image>();
        prefab.AddComponent<CanvasGroup>();
        return prefab;
    }

    // Choice buttons start see-through and locked; EventController.FadeInChoices fades and unlocks them.
    static GameObject EventChoicePrefab()
    {
        GameObject prefab = Prefab("EventChoice");
        prefab.AddComponent<Eventchoice>();
        prefab.AddComponent<Image>();
        // Clones start non-interactable with alpha 0.
        prefab.AddComponent<Button>().interactable = false;
        prefab.AddComponent<CanvasGroup>().alpha = 0;
        Text(prefab.transform, "ChoiceText");
        return prefab;
    }

    static GameObject EventRewardSlotPrefab()
    {
        GameObject prefab = Prefab("EventRewardSlot");
        // A reward slot holds an EventRewardSlot, an Image and a "RewardIcon" child.
        prefab.AddComponent<EventRewardSlot>();
        prefab.AddComponent<Image>();
        Add<Image>("RewardIcon", prefab.transform);
        return prefab;
    }

    // A skill slot in a character window: SkillButton with its Mask/SkillPicture icon and cooldown text.
    static GameObject SkillSlotPrefab()
    {
        GameObject prefab = Prefab("SkillSlot");
        // The skill icon sits under a "Mask" child, and the cooldown text starts inactive.
        SkillButton button = prefab.AddComponent<SkillButton>();
        Transform mask = Obj("Mask", prefab.transform).transform;
        button.SkillImage = Add<Image>("SkillPicture", mask);
        button.CooldownTimer = Text(prefab.transform, "CooldownTimer");
        button.CooldownTimer.gameObject.SetActive(false);
        return prefab;
    }

    static GameObject PerkSlotPrefab()
    {
        GameObject prefab = Prefab("PerkSlot");
        // A perk slot is just a PerkSlot component plus an Image.
        prefab.AddComponent<PerkSlot>();
        prefab.AddComponent<Image>();
        return prefab;
    }

    // ---- small helpers ----

    static TextMeshProUGUI Text(Transform parent, string name, string text = "")
    {
        // Every label in the scene is made here. Each is a TextMeshProUGUI on its own child
        // object, with empty text unless given.
        TextMeshProUGUI t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    static TextMeshProUGUI Tooltippable(TextMeshProUGUI text, string type)
    {
        // The tooltip type is set on a TooltippableGeneral on the text's own object. The same text
        // is returned so calls can nest inside Set or field assignments.
        text.gameObject.AddComponent<TooltippableGeneral>().type = type;
        return text;
    }

    // Sets a serialized field (public or [SerializeField] private) by name.
    static void Set(object owner, string field, object value)
    {
        // GetField searches the owner's runtime type. A private field declared only on a base
        // class is not found. An unmatched name makes GetField return null, and SetValue then
        // throws NullReferenceException. A value of the wrong type makes SetValue throw
        // ArgumentException.
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
    }
}
