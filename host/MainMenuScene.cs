// Builds the "MainMenu" scene: first the persistent managers (each on its own object, since a
// duplicate destroys its whole object on a later MainMenu load), then the menu canvas with what
// MainMenuScript and LanguageSelector reach, and the hall-of-fame prefabs. Buttons and toggles get
// the listeners the scene would hold, so `click <name>` works. Labels that no code writes
// show their I2 term, as every text does here (no language source ships).
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneKit;

static class MainMenuScene
{
    /// <summary>
    /// MainMenuScript's fields get their objects here, and any left unset are blanked later by
    /// Blanks.Fill when Wrap runs. Most windows are made inactive, so GameHost.Click refuses their
    /// buttons until something activates them.
    /// </summary>
    public static void Build()
    {
        BuildManagers();

        // Not "MainMenuCanvas": MainMenuScript.Start destroys that name (the town's canvas).
        Transform canvas = Obj("Canvas").transform;
        // The menu script sits on the canvas object itself.
        MainMenuScript menu = canvas.gameObject.AddComponent<MainMenuScript>();

        // NewGameButton is not stored; its listener is all that acts. Each label is a child named
        // after the button plus Label, holding the raw I2 term.
        LabeledButton(canvas, "NewGameButton", "UI.MAINMENU/UI.MAINMENU_newgame", menu.OpenNewGameMenu);
        menu.ContinueGameButton = LabeledButton(canvas, "ContinueGameButton", "UI.MAINMENU/UI.MAINMENU_continue", menu.ContinueGame).gameObject;
        // ContinueGameButton gets a CanvasGroup here, as EndlessModeToggle, AdditionalGloryToggle
        // and ChallengesButton do below.
        menu.ContinueGameButton.AddComponent<CanvasGroup>();
        LabeledButton(canvas, "HallOfFameButton", "UI.MAINMENU/UI.MAINMENU_halloffame", menu.ToggleHallOfFame);
        LabeledButton(canvas, "CreditsButton", "UI.MAINMENU/UI.MAINMENU_credits", menu.ShowCredits);
        LabeledButton(canvas, "MenuOptionsButton", "UI.MAINMENU/UI.MAINMENU_options", menu.OpenOptions);
        // The only menu button made without a label.
        Button(canvas, "MenuTutorialButton", menu.StartTutorial);
        LabeledButton(canvas, "WebsiteButton", "UI.MAINMENU/UI.MAINMENU_website", menu.OpenWebsite);
        LabeledButton(canvas, "QuitButton", "UI.MAINMENU/UI.MAINMENU_quit", menu.QuitGame);

        // The language button opens the list; a language's button sets it (as I2's SetLanguage does), then SelectLanguage.
        LanguageSelector language = Add<LanguageSelector>("LanguageSelectionButton", canvas);
        // The selector and its Button share one object, so `click LanguageSelectionButton` runs
        // ToggleSelectMenu.
        language.gameObject.AddComponent<Button>().onClick.AddListener(language.ToggleSelectMenu);
        menu.LanguageSelectionButton = language.gameObject;
        language.CurrentLanguageText = Text(language.transform, "CurrentLanguageText", "");
        // SelectMenu is made inactive, so GameHost.Click refuses the language buttons under it
        // until it is activated.
        language.SelectMenu = Obj("SelectMenu", language.transform, false);
        // Thirteen codes. Each lambda captures its own foreach variable, so `click Language_fi`
        // sets "fi" before SelectLanguage runs.
        foreach (string code in new[] { "en", "fi", "ru", "ja", "fr", "de", "ko", "es-ES", "es-US", "it", "pt-BR", "zh-CN", "pl" })
        {
            Button(language.SelectMenu.transform, "Language_" + code, () => { LocalizationManager.CurrentLanguageCode = code; language.SelectLanguage(); });
        }

        BuildNewGameScreen(menu, canvas);

        // The warning and the first-game message start inactive, each holding the buttons that
        // answer it.
        menu.NewGameWarning = Obj("NewGameWarning", canvas, false);
        Text(menu.NewGameWarning.transform, "NewGameWarningText", "UI.NEWGAME/UI.NEWGAME_warning");
        Button(menu.NewGameWarning.transform, "AcceptWarningButton", menu.AcceptWarning);
        Button(menu.NewGameWarning.transform, "CancelWarningButton", menu.CancelWarning);
        menu.FirstGameMessage = Obj("FirstGameMessage", canvas, false);
        Text(menu.FirstGameMessage.transform, "FirstGameMessageText", "UI.NEWGAME/UI.NEWGAME_firstgame");
        Button(menu.FirstGameMessage.transform, "FirstGameMessageOkButton", menu.CloseFirstGameMessage);

        menu.CreditsWindow = Obj("CreditsWindow", canvas, false);
        Transform credits = menu.CreditsWindow.transform;
        // The credit texts start empty; nothing in this builder writes them.
        menu.CreditsTextTitle = Text(credits, "CreditsTextTitle", "");
        menu.CreditsTextColumn1 = Text(credits, "CreditsTextColumn1", "");
        menu.CreditsTextColumn2 = Text(credits, "CreditsTextColumn2", "");
        menu.CreditsLogo = Add<Image>("CreditsLogo", credits);
        // TranslationCredits starts hidden, unlike CreditsLogo.
        menu.TranslationCredits = Add<Image>("TranslationCredits", credits, false);
        menu.CreditsBackwards = Button(credits, "CreditsBackwards", menu.ScrollDownCredits);
        menu.CreditsForwards = Button(credits, "CreditsForwards", menu.ScrollUpCredits);
        // ShowCredits backs both CreditsButton and this close button, as ToggleHallOfFame backs
        // both hall-of-fame buttons.
        Button(credits, "CloseCreditsButton", menu.ShowCredits);

        menu.HallOfFameWindow = Obj("HallOfFameWindow", canvas, false);
        Transform hall = menu.HallOfFameWindow.transform;
        Text(hall, "HallOfFameTitle", "UI.HALLOFFAME/UI.HALLOFFAME_title");
        menu.HallOfFameEntryParent = Obj("HallOfFameEntryParent", hall);
        // The empty and reserved notes are stored as GameObjects: the empty one starts active, and
        // the reserved one is hidden just after it is made.
        menu.HallOfFameEmptyText = Text(hall, "HallOfFameEmptyText", "UI.HALLOFFAME/UI.HALLOFFAME_empty").gameObject;
        menu.HallOfFameReservedText = Text(hall, "HallOfFameReservedText", "UI.HALLOFFAME/UI.HALLOFFAME_reserved").gameObject;
        menu.HallOfFameReservedText.SetActive(false);
        // The entry prefab carries its own unit prefab; see HallOfFameEntryPrefab.
        menu.HallOfFameEntryPrefab = HallOfFameEntryPrefab();
        Button(hall, "CloseHallOfFameButton", menu.ToggleHallOfFame);
    }

    static void BuildManagers()
    {
        // The load screen is a CanvasGroup child of SaveManager that starts transparent and lets
        // raycasts through.
        SaveManager save = Add<SaveManager>("SaveManager");
        save.LoadScreen = Add<CanvasGroup>("LoadScreen", save.transform);
        save.LoadScreen.alpha = 0;
        save.LoadScreen.blocksRaycasts = false;
        Add<ProfileManager>("ProfileManager");
        AudioManager audio = Add<AudioManager>("AudioManager");
        // The three AudioSources are children of AudioManager's object, each under its own name.
        audio.SFXPlayer = Add<AudioSource>("SFXPlayer", audio.transform);
        audio.AudienceSounds = Add<AudioSource>("AudienceSounds", audio.transform);
        audio.MusicPlayer = Add<AudioSource>("MusicPlayer", audio.transform);
        Add<GlobalVariables>("GlobalVariables");
        Add<ChangingVariables>("ChangingVariables");
        Add<DataTablesPersisting>("DataTablesPersisting");
        Add<InputManager>("InputManager");

        // OptionsMenu's button, window and tutorial screen are built under its own object, not
        // under the menu canvas.
        OptionsMenu options = Add<OptionsMenu>("OptionsMenu");
        options.OptionsButton = LabeledButton(options.transform, "OptionsButton", "UI.OPTIONS/UI.OPTIONS_button", options.ToggleOptionsWindow).gameObject;
        options.OptionsWindow = Obj("OptionsWindow", options.transform, false);
        Transform window = options.OptionsWindow.transform;
        Text(window, "OptionsTitle", "UI.OPTIONS/UI.OPTIONS_title");
        // Each handler receives the new value when isOn changes, as it does when GameHost.Click
        // flips the toggle.
        options.BloodToggle = Toggle(window, "BloodToggle", options.ToggleBlood);
        options.ScreenShakeToggle = Toggle(window, "ScreenShakeToggle", options.ToggleScreenShake);
        options.TurnIndicatorsToggle = Toggle(window, "TurnIndicatorsToggle", options.ToggleTurnIndicators);
        options.SkipBattleIntroToggle = Toggle(window, "SkipBattleIntroToggle", options.ToggleSkipBattleIntro);
        // TutorialButton and CloseTutorialButton both run ToggleTutorialScreen. The tutorial
        // screen is a sibling of the window, not inside it.
        Button(window, "TutorialButton", options.ToggleTutorialScreen);
        Button(window, "CloseOptionsButton", options.ToggleOptionsWindow);
        options.TutorialScreen = Obj("TutorialScreen", options.transform, false);
        // TutorialText starts with the page-one term.
        Text(options.TutorialScreen.transform, "TutorialText", "UI.TUTORIAL/UI.TUTORIAL_page1");
        Button(options.TutorialScreen.transform, "CloseTutorialButton", options.ToggleTutorialScreen);

        Add<SteamAchievements>("SteamAchievements");
    }

    static void BuildNewGameScreen(MainMenuScript menu, Transform canvas)
    {
        // The whole screen starts inactive. The wins and endless-score texts are made and then
        // hidden with SetActive.
        menu.NewGameScreen = Obj("NewGameScreen", canvas, false);
        Transform screen = menu.NewGameScreen.transform;
        Text(screen, "NewGameTitle", "UI.NEWGAME/UI.NEWGAME_title");
        menu.TotalWinsText = Text(screen, "TotalWinsText", "");
        menu.TotalWinsText.gameObject.SetActive(false);
        menu.HighestEndlessScoreText = Text(screen, "HighestEndlessScoreText", "");
        menu.HighestEndlessScoreText.gameObject.SetActive(false);
        // An engine InputField, so GameHost.Set may write it, as in `set TeamName.text "Reds"`.
        menu.TeamName = Add<InputField>("TeamName", screen);
        Button(screen, "RandomizeNameButton", menu.RandomizeName);
        // The easy difficulty button shows the "relaxed" term.
        menu.EasyButton = LabeledButton(screen, "EasyButton", "UI.NEWGAME/UI.NEWGAME_relaxed", menu.ChooseEasy);
        menu.NormalButton = LabeledButton(screen, "NormalButton", "UI.NEWGAME/UI.NEWGAME_normal", menu.ChooseNormal);
        menu.DifficultyDescription = Text(screen, "DifficultyDescription", "");

        // Its only listener plays a sound, as for the eight challenge toggles.
        menu.EndlessModeToggle = Toggle(screen, "EndlessModeToggle", menu.PlayToggleSound);
        menu.EndlessModeToggle.gameObject.AddComponent<CanvasGroup>();
        menu.EndlessTooltippable = menu.EndlessModeToggle.gameObject.AddComponent<TooltippableGeneral>();
        menu.EndlessTooltippable.type = "UNLOCKABLE3";

        menu.AdditionalGloryToggle = Toggle(screen, "AdditionalGloryToggle", menu.ToggleAdditionalGlory);
        menu.AdditionalGloryToggle.gameObject.AddComponent<CanvasGroup>();
        menu.AdditionalGloryTooltippable = menu.AdditionalGloryToggle.gameObject.AddComponent<TooltippableGeneral>();
        menu.AdditionalGloryTooltippable.type = "GAMEMODEADDITIONALGLORY";
        // AdditionalGlory starts inactive, holding the level arrows, number and description.
        menu.AdditionalGlory = Obj("AdditionalGlory", screen, false);
        Transform glory = menu.AdditionalGlory.transform;
        menu.GloryLeftButton = Button(glory, "GloryLeftButton", menu.ScrollDownGloryLevel);
        menu.GloryLevelNumber = Text(glory, "GloryLevelNumber", "");
        menu.GloryRightButton = Button(glory, "GloryRightButton", menu.ScrollUpGloryLevel);
        menu.GloryLevelDescription = Text(glory, "GloryLevelDescription", "");

        menu.ChallengesButton = LabeledButton(screen, "ChallengesButton", "UI.NEWGAME/UI.NEWGAME_challenges", menu.ToggleChallenges);
        menu.ChallengesButton.gameObject.AddComponent<CanvasGroup>();
        menu.ChallengesTooltippable = menu.ChallengesButton.gameObject.AddComponent<TooltippableGeneral>();
        menu.ChallengesTooltippable.type = "";
        menu.ChallengesMenu = Obj("ChallengesMenu", screen, false);
        // Eight toggles, each with an inactive trophy child. Names count from 1 while the arrays
        // count from 0, so toggles[0] is Challenge1Toggle and trophies[7] is Challenge8Trophy.
        Toggle[] toggles = new Toggle[8];
        GameObject[] trophies = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            toggles[i] = Toggle(menu.ChallengesMenu.transform, "Challenge" + (i + 1) + "Toggle", menu.PlayToggleSound);
            trophies[i] = Obj("Challenge" + (i + 1) + "Trophy", toggles[i].transform, false);
        }
        // The arrays only hand the sixteen objects over to the separate numbered fields.
        menu.Challenge1Toggle = toggles[0]; menu.Challenge2Toggle = toggles[1]; menu.Challenge3Toggle = toggles[2]; menu.Challenge4Toggle = toggles[3];
        menu.Challenge5Toggle = toggles[4]; menu.Challenge6Toggle = toggles[5]; menu.Challenge7Toggle = toggles[6]; menu.Challenge8Toggle = toggles[7];
        menu.Challenge1Trophy = trophies[0]; menu.Challenge2Trophy = trophies[1]; menu.Challenge3Trophy = trophies[2]; menu.Challenge4Trophy = trophies[3];
        menu.Challenge5Trophy = trophies[4]; menu.Challenge6Trophy = trophies[5]; menu.Challenge7Trophy = trophies[6]; menu.Challenge8Trophy = trophies[7];

        // StartFightButton is stored as a GameObject; CloseNewGameButton is not stored at all.
        menu.StartFightButton = LabeledButton(screen, "StartFightButton", "UI.NEWGAME/UI.NEWGAME_start", menu.StartGame).gameObject;
        Button(screen, "CloseNewGameButton", menu.CloseNewGameMenu);
    }

    // One hall-of-fame row (HallOfFameEntry) and the unit it instantiates per team member (HallOfFameUnit).
    static GameObject HallOfFameEntryPrefab()
    {
        // The unit prefab is built first because the entry's HallOfFameUnityPrefab field takes it;
        // UnitPanel is the entry's empty child.
        GameObject unitPrefab = Prefab("HallOfFameUnit");
        HallOfFameUnit unit = unitPrefab.AddComponent<HallOfFameUnit>();
        unit.CharName = Text(unitPrefab.transform, "CharName", "");
        unit.CharPortrait = Add<Image>("CharPortrait", unitPrefab.transform);

        GameObject entryPrefab = Prefab("HallOfFameEntry");
        HallOfFameEntry entry = entryPrefab.AddComponent<HallOfFameEntry>();
        entry.Rank = Text(entryPrefab.transform, "Rank", "");
        entry.ScoreTitle = Text(entryPrefab.transform, "ScoreTitle", "UI.HALLOFFAME/UI.HALLOFFAME_score");
        entry.Score = Text(entryPrefab.transform, "Score", "");
        entry.TeamName = Text(entryPrefab.transform, "TeamName", "");
        entry.UnitPanel = Obj("UnitPanel", entryPrefab.transform);
        entry.HallOfFameUnityPrefab = unitPrefab;
        return entryPrefab;
    }

    /// <summary>
    /// Sets the text exactly as given, so a term string or "" is what the label shows.
    /// </summary>
    static TextMeshProUGUI Text(Transform parent, string name, string text)
    {
        TextMeshProUGUI t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    // A button with its label as a child text.
    static Button LabeledButton(Transform parent, string name, string label, UnityAction click)
    {
        // The label is a child named name + "Label", e.g. QuitButtonLabel.
        Button b = Button(parent, name, click);
        Text(b.transform, name + "Label", label);
        return b;
    }

    // A toggle with the handler of its value change.
    static Toggle Toggle(Transform parent, string name, UnityAction<bool> changed)
    {
        // The handler is a UnityAction<bool>, called with the toggle's new isOn value.
        Toggle t = Add<Toggle>(name, parent);
        t.onValueChanged.AddListener(changed);
        return t;
    }
}
