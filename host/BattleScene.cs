// The "GladGBattle" scene: what the battle scripts look up. The persistent "GameManager" and
// "MainMenuCanvas" come from the town; only the battle's own objects are made here.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

static class BattleScene
{
    /// <summary>
    /// Objects are made and wired straight into BattleProcessor and SkillController fields, each
    /// parent before the fields that need it. GameHost.Wrap runs this method, then gives every
    /// component made here its data/ JSON through GameData.Apply, and only afterwards runs
    /// Blanks.Fill. A field set here or by data therefore keeps its value, and any other
    /// engine-typed serialized field left null gets a blank child object.
    /// </summary>
    public static void Build()
    {
        // Managers
        BattleProcessor bp = SceneKit.Add<BattleProcessor>("BattleProcessor");
        // Kept in a local because its SkillPanel and SkillSlot can only be set once the canvas
        // below exists.
        SkillController skills = SceneKit.Add<SkillController>("SkillController");
        // Not kept in a local, since nothing here wires it; its values come from
        // data/DataTablesBattle.json, if that file exists, when Wrap applies GameData.
        SceneKit.Add<DataTablesBattle>("DataTablesBattle");
        // Add returns the Camera, so ScreenShake is added through its gameObject to sit on the
        // same object.
        SceneKit.Add<Camera>("Main Camera").gameObject.AddComponent<ScreenShake>();
        SceneKit.Add<Listener>("Listener");
        AudienceManager audience = SceneKit.Add<AudienceManager>("AudienceManager");
        // Each of the five fields gets its own prefab, Spectator1 to Spectator5, rather than one
        // shared object.
        audience.SpectatorPrefab = Spectator("Spectator1");
        audience.SpectatorPrefab2 = Spectator("Spectator2");
        audience.SpectatorPrefab3 = Spectator("Spectator3");
        audience.SpectatorPrefab4 = Spectator("Spectator4");
        audience.SpectatorPrefab5 = Spectator("Spectator5");
        // Adds the MapManager and the Grid with both arenas before any UI exists; nothing built
        // for the UI below refers to them.
        BuildMaps();

        // Battle UI
        Transform canvas = SceneKit.Obj("BattleCanvas").transform;
        // The panels start empty; the processor receives only their Transforms.
        bp.EnemyPanel = SceneKit.Obj("EnemyPanel", canvas).transform;
        bp.HeroPanel = SceneKit.Obj("HeroPanel", canvas).transform;
        skills.SkillPanel = SceneKit.Obj("SkillPanel", canvas).transform;
        // Built by SceneKit.Prefab rather than under SkillPanel; SkillSlotPrefab gives its layout.
        skills.SkillSlot = SkillSlotPrefab();
        bp.TurnTimerText = SceneKit.Add<TextMeshProUGUI>("TurnTimerText", canvas);
        bp.TurnTracker = SceneKit.Add<TextMeshProUGUI>("TurnTracker", canvas);
        bp.APCounter = SceneKit.Add<TextMeshProUGUI>("APCounter", canvas);
        bp.EnemyTeamNamePanel = SceneKit.Add<TextMeshProUGUI>("EnemyTeamName", canvas);
        bp.HeroTeamNamePanel = SceneKit.Add<TextMeshProUGUI>("HeroTeamName", canvas);

        // Arrows: each button's first child is the arrow image CheckArrows colours.
        Transform arrows = SceneKit.Obj("Arrows", canvas).transform;
        // Each handler is the BattleProcessor method of the same direction, converted to a
        // UnityAction, so `click ButtonArrowN` in GameHost.Click runs bp.ArrowN. Pass is the fifth
        // of nine in creation order, between W and E.
        bp.ButtonArrowNW = Arrow(arrows, "NW", bp.ArrowNW);
        bp.ButtonArrowN = Arrow(arrows, "N", bp.ArrowN);
        bp.ButtonArrowNE = Arrow(arrows, "NE", bp.ArrowNE);
        bp.ButtonArrowW = Arrow(arrows, "W", bp.ArrowW);
        bp.ButtonArrowPass = Arrow(arrows, "Pass", bp.ArrowPass);
        bp.ButtonArrowE = Arrow(arrows, "E", bp.ArrowE);
        bp.ButtonArrowSW = Arrow(arrows, "SW", bp.ArrowSW);
        bp.ButtonArrowS = Arrow(arrows, "S", bp.ArrowS);
        bp.ButtonArrowSE = Arrow(arrows, "SE", bp.ArrowSE);

        // Chat window (taunts and the emperor), closed until a message comes.
        bp.ChatWindow = SceneKit.Obj("ChatWindow", canvas, false).transform;
        // The Button covers the whole window, so a click anywhere on it runs CloseChatWindow;
        // while the window is inactive, GameHost.Click answers that no active button exists.
        bp.ChatWindow.gameObject.AddComponent<Button>().onClick.AddListener(bp.CloseChatWindow);
        // The field holds the Transform, not the text component; ChatPortrait below is stored the
        // same way.
        bp.ChatText = SceneKit.Add<TextMeshProUGUI>("ChatText", bp.ChatWindow).transform;
        bp.ChatPortrait = SceneKit.Add<Image>("ChatPortrait", bp.ChatWindow).transform;

        // Shown while the emperor's demand or desire is open; hovering it summarises both.
        bp.DesireNotification = SceneKit.Obj("DesireNotification", canvas, false);
        bp.DesireNotification.AddComponent<TooltippableGeneral>().type = "BATTLEINFO";

        // Intro screens start transparent.
        bp.StartScreenCanvas = Group("StartScreen", canvas);
        // The five nested groups are all children of StartScreen: InitiativeOrb and FightText are
        // siblings of the team canvases, not inside Initiative.
        Transform start = bp.StartScreenCanvas.transform;
        bp.StartScreenTeamACanvas = Group("TeamA", start);
        bp.StartScreenTeamBCanvas = Group("TeamB", start);
        bp.StartScreenVSCanvas = Group("VS", start);
        bp.StartScreenInitiativeCanvas = Group("Initiative", start);
        bp.InitiativeOrb = Group("InitiativeOrb", start);
        bp.FightTextCanvas = Group("FightText", start);
        bp.TeamAText = SceneKit.Add<TextMeshProUGUI>("TeamAText", bp.StartScreenTeamACanvas.transform);
        bp.TeamBText = SceneKit.Add<TextMeshProUGUI>("TeamBText", bp.StartScreenTeamBCanvas.transform);
        bp.InitiativeText = SceneKit.Add<TextMeshProUGUI>("InitiativeText", bp.StartScreenInitiativeCanvas.transform);

        // End screen, hidden until the battle ends; its buttons call what the inspector wired.
        bp.EndStatScreenCanvas = Group("EndStatScreen", canvas);
        // Group leaves interactable at its default, so it is switched off here. With the object
        // also inactive, GameHost.Click refuses RewardChest and LossToTownButton until the screen
        // is activated.
        bp.EndStatScreenCanvas.interactable = false;
        Transform end = bp.EndStatScreenCanvas.transform;
        end.gameObject.SetActive(false);
        bp.WinOrLossText = SceneKit.Add<TextMeshProUGUI>("WinOrLossText", end).transform;
        bp.EndGoldGain = SceneKit.Add<TextMeshProUGUI>("EndGoldGain", end).transform;
        bp.SkillGainPanel = SceneKit.Obj("SkillGainPanel", end).transform;
        bp.BonusGoldCanvas = Group("BonusGold", end);
        // The bonus line is a group inside the end screen and is made inactive on its own, so
        // activating the end screen alone does not show it.
        bp.BonusGoldCanvas.gameObject.SetActive(false);
        bp.BonusGoldText = SceneKit.Add<TextMeshProUGUI>("BonusGoldText", bp.BonusGoldCanvas.transform);
        // RewardChest keeps its GameObject and LossToTownButton its Transform, matching the two
        // fields' types.
        bp.RewardChest = SceneKit.Button(end, "RewardChest", bp.CreateRewards, false).gameObject;
        bp.LossToTownButton = SceneKit.Button(end, "LossToTownButton", bp.EndBattle, false).transform;
        // A bare prefab holding one TextMeshProUGUI; nothing under it is wired.
        bp.StatGainTextPrefab = SceneKit.Prefab("StatGainText");
        bp.StatGainTextPrefab.AddComponent<TextMeshProUGUI>();

        // Starts inactive. The skip button is not stored in any field; only its listener,
        // SkipReward, acts.
        bp.RewardScreen = SceneKit.Obj("RewardScreen", canvas, false).transform;
        bp.RewardPanel = SceneKit.Obj("RewardPanel", bp.RewardScreen).transform;
        SceneKit.Button(bp.RewardScreen, "SkipRewardButton", bp.SkipReward);
        bp.RewardSlot = RewardSlotPrefab();

        // Combat log and floating texts
        CombatLog log = SceneKit.Add<CombatLog>("CombatLog", canvas);
        // The field is typed RectTransform, so the new object's Transform is cast. The cast throws
        // InvalidCastException, ending the build, unless SceneKit.Obj gives that object a
        // RectTransform.
        log.TextArea = (RectTransform)SceneKit.Obj("TextArea", log.transform).transform;
        // The line and floating-text prefabs are objects apart from CombatLog and
        // FloatingCombatText; each component keeps only its template.
        log.CombatLogLinePrefab = SceneKit.Prefab("CombatLogLine");
        log.CombatLogLinePrefab.AddComponent<TextMeshProUGUI>();
        FloatingCombatText floating = SceneKit.Add<FloatingCombatText>("FloatingCombatText", canvas);
        floating.TextPrefab = SceneKit.Prefab("FloatingText");
        floating.TextPrefab.AddComponent<TextMeshProUGUI>();
        floating.TextPrefab.AddComponent<CanvasGroup>();
        // One object carries the text, its CanvasGroup and the FloatingTextEntry, so all three are
        // found together on it.
        floating.TextPrefab.AddComponent<FloatingTextEntry>();

        // Units and their bars
        bp.Characterprefab = CharacterPrefab();
        bp.CharacterBattleBarprefab = BarPrefab();
        // Blood is only a SpriteRenderer on a prefab object.
        bp.Blood = SceneKit.Prefab("Blood");
        bp.Blood.AddComponent<SpriteRenderer>();
    }

    // Two arenas; floor cells x -28..-19, y -11..0 (centres -27.5..-18.5, -10.5..0.5, the bounds
    // EnemyBattler keeps units in), walled all round; the second has two pillars mid-field.
    static void BuildMaps()
    {
        // Maps and CollideTilemaps are added to in the same loop step, so index m of each list
        // names the same arena: 0 is Arena1, 1 is Arena2.
        MapManager maps = SceneKit.Add<MapManager>("MapManager");
        Transform grid = SceneKit.Obj("Grid").transform;
        // m is 0 for the open arena and 1 for the one with pillars.
        for (int m = 0; m < 2; m++)
        {
            GameObject map = SceneKit.Obj("Arena" + (m + 1), grid);
            // The floor tilemap sits on the arena object itself; the walls go on its child named
            // Collision.
            Tilemap floor = map.AddComponent<Tilemap>();
            Tilemap walls = SceneKit.Add<Tilemap>("Collision", map.transform);
            List<Vector3Int> pillars = new List<Vector3Int>();
            if (m == 1)
            {
                // Both pillars are in floor row -6. Their columns, -27 and -20, are each one in
                // from the outer floor columns -28 and -19, mirrored about x -23.5.
                pillars.Add(new Vector3Int(-27, -6, 0));
                pillars.Add(new Vector3Int(-20, -6, 0));
            }
            // The loops cover 12 columns by 14 rows, 168 cells. The outer ring of 48 is wall,
            // leaving 10 × 12 = 120 floor cells in Arena1 and 118 in Arena2, whose two pillars
            // become wall.
            for (int x = -29; x <= -18; x++)
            {
                for (int y = -12; y <= 1; y++)
                {
                    Vector3Int cell = new Vector3Int(x, y, 0);
                    bool edge = x == -29 || x == -18 || y == -12 || y == 1;
                    // Each cell goes to exactly one tilemap, so floor and walls never overlap.
                    // Contains is a list scan, cheap with at most two pillars.
                    if (edge || pillars.Contains(cell)) walls.tiles.Add(cell);
                    else floor.tiles.Add(cell);
                }
            }
            maps.Maps.Add(map);
            maps.CollideTilemaps.Add(walls);
        }
    }

    /// <summary>
    /// The Image is added straight after the button, before anything else is parented to it, which
    /// keeps it the first child. The button's Transform is returned because the processor's arrow
    /// fields hold Transforms.
    /// </summary>
    static Transform Arrow(Transform parent, string dir, UnityEngine.Events.UnityAction click)
    {
        Button button = SceneKit.Button(parent, "ButtonArrow" + dir, click);
        SceneKit.Add<Image>("Arrow", button.transform);
        return button.transform;
    }

    /// <summary>
    /// Only alpha is set. interactable and blocksRaycasts keep their defaults and the object stays
    /// active, so an intro group is transparent but otherwise live.
    /// </summary>
    static CanvasGroup Group(string name, Transform parent)
    {
        CanvasGroup group = SceneKit.Add<CanvasGroup>(name, parent);
        group.alpha = 0;
        return group;
    }

    /// <summary>
    /// A prefab object with a SpriteRenderer and an Animator and nothing else; AudienceManager's
    /// fields take its Transform.
    /// </summary>
    static Transform Spectator(string name)
    {
        GameObject go = SceneKit.Prefab(name);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        return go.transform;
    }

    // A unit: sprite and animator on the root, the named children the code finds, the selector
    // a click on which picks the unit as a skill target.
    static Transform CharacterPrefab()
    {
        // Each Animator field and its Transform field come from the same child, the Transform read
        // from the component just added, so the two fields of a pair cannot point at different
        // objects. TargetingRing, Selector and Selector2 are created hidden, and only Selector
        // gets a SelectionDetector.
        GameObject go = SceneKit.Prefab("Character");
        go.AddComponent<SpriteRenderer>();
        EnemyBattler unit = go.AddComponent<EnemyBattler>();
        unit.Animator = go.AddComponent<Animator>();
        unit.TeamIndicator = SceneKit.Add<SpriteRenderer>("TeamIndicator", go.transform).transform;
        unit.TurnSelectorAnimator = SceneKit.Add<Animator>("TurnSelector", go.transform);
        unit.TurnSelector = unit.TurnSelectorAnimator.transform;
        unit.HitEffectAnimator = SceneKit.Add<Animator>("Hitmarker", go.transform);
        unit.Hitmarker = unit.HitEffectAnimator.transform;
        unit.BuffAnimator = SceneKit.Add<Animator>("BuffEffects", go.transform);
        unit.BuffEffects = unit.BuffAnimator.transform;
        unit.TargetingRing = SceneKit.Add<SpriteRenderer>("TargetingRing", go.transform, false).transform;
        unit.Selector = SceneKit.Add<SpriteRenderer>("Selector", go.transform, false).transform;
        unit.Selector.gameObject.AddComponent<SelectionDetector>();
        unit.Selector2 = SceneKit.Add<SpriteRenderer>("Selector2", go.transform, false).transform;
        return go.transform;
    }

    static GameObject BarPrefab()
    {
        // The root holds the BattleCharacterBar and an Outline that starts disabled.
        GameObject go = SceneKit.Prefab("CharacterBattleBar");
        BattleCharacterBar bar = go.AddComponent<BattleCharacterBar>();
        bar.Outline = go.AddComponent<Outline>();
        bar.Outline.enabled = false;
        // Background is not stored in any field.
        SceneKit.Add<Image>("Background", go.transform);
        bar.Portrait = SceneKit.Add<Image>("PortraitPicture", go.transform);
        // The tooltip component sits on the portrait's own object rather than on the bar root.
        bar.CharTooltippable = bar.Portrait.gameObject.AddComponent<BattlePortraitTooltippable>();
        bar.PortraitBorder = SceneKit.Add<Image>("PortraitBorder", go.transform);
        bar.CharacterName = SceneKit.Add<TextMeshProUGUI>("CharacterName", go.transform);
        // The HP and MP bars are kept as Transforms, while their numbers are kept as text
        // components.
        bar.HpBar = SceneKit.Add<Image>("HpBar", go.transform).transform;
        bar.HpText = SceneKit.Add<TextMeshProUGUI>("HpText", go.transform);
        bar.MpBar = SceneKit.Add<Image>("MpBar", go.transform).transform;
        bar.MpText = SceneKit.Add<TextMeshProUGUI>("MpText", go.transform);
        bar.StatusIndicator = SceneKit.Obj("StatusIndicator", go.transform, false).transform;
        bar.BuffPanel = SceneKit.Obj("BuffPanel", go.transform).transform;
        // A nested prefab with an Image and a BuffSlot component, kept in the bar as its template.
        bar.BuffPrefab = SceneKit.Prefab("BuffSlot");
        bar.BuffPrefab.AddComponent<Image>();
        bar.BuffPrefab.AddComponent<BuffSlot>();
        return go;
    }

    // SkillSlot/Button (Button calling its SkillButton)/Mask/SkillPicture, and the hidden cooldown timer.
    static GameObject SkillSlotPrefab()
    {
        // The SkillButton is added before the listener because skill.SkillButtonClicked needs the
        // instance. Both it and the listener live on the Button child, not on the slot root.
        GameObject go = SceneKit.Prefab("SkillSlot");
        Button button = SceneKit.Add<Button>("Button", go.transform);
        Transform buttonTransform = button.transform;
        SkillButton skill = buttonTransform.gameObject.AddComponent<SkillButton>();
        button.onClick.AddListener(skill.SkillButtonClicked);
        // The Mask object is made inline as the picture's parent and is not stored.
        skill.SkillImage = SceneKit.Add<Image>("SkillPicture", SceneKit.Obj("Mask", buttonTransform).transform);
        skill.CooldownTimer = SceneKit.Add<TextMeshProUGUI>("CooldownTimer", buttonTransform, false);
        return go;
    }

    static GameObject RewardSlotPrefab()
    {
        // RewardButton, Button and CanvasGroup share the root, so a click on the slot runs
        // PickReward on that same object. The Glow image starts hidden and is handed to
        // GlowEffect, and RewardSlot stores the picture's GameObject.
        GameObject go = SceneKit.Prefab("RewardSlot");
        RewardButton reward = go.AddComponent<RewardButton>();
        go.AddComponent<Button>().onClick.AddListener(reward.PickReward);
        reward.FadeCanvas = go.AddComponent<CanvasGroup>();
        go.AddComponent<GlowEffect>().Glow = SceneKit.Add<Image>("Glow", go.transform, false);
        reward.RewardSlot = SceneKit.Add<Image>("RewardPicture", go.transform).gameObject;
        return go;
    }
}
