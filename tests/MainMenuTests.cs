using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using StandIn;
using UnityEngine;
using Xunit;
using static Play;

public class MainMenuTests
{
    static MainMenuScript Menu { get { return MainMenuScript.instance; } }

    [Fact]
    public void M1_NewGameMenuOnAFreshProfileHasTheUnlockablesLocked()
    {
        GameHost host = Started(out _);
        host.Do("MainMenuScript.OpenNewGameMenu");
        Assert.True(Menu.NewGameScreen.activeSelf);
        Assert.False(Menu.LanguageSelectionButton.activeSelf);
        Assert.Equal(2, Menu.DifficultySetting);
        Assert.False(Menu.ChallengesButton.enabled);
        Assert.False(Menu.AdditionalGloryToggle.interactable);
        Assert.False(Menu.EndlessModeToggle.interactable);
        Assert.Equal("UNLOCKABLE1", Menu.ChallengesTooltippable.type);

        string screen = host.Do("MainMenuScript.ChooseEasy") + host.Do("screen");
        Assert.Contains("DifficultyDescription: UI.NEWGAME/UI.NEWGAME_relaxeddescription", screen);
        Assert.False(Menu.EasyButton.interactable);
        Assert.Equal(1, GlobalVariables.instance.ChosenGameDifficulty);

        host.Do("MainMenuScript.RandomizeName");
        Assert.Contains(Menu.TeamName.text, DataTablesPersisting.instance.TeamNames);
        host.Do("set InputField.text \"Iron Wolves\"");
        host.Do("MainMenuScript.SetName");
        Assert.Equal("Iron Wolves", ChangingVariables.instance.HeroTeamNameTemp);

        host.Do("MainMenuScript.CloseNewGameMenu");
        Assert.False(Menu.NewGameScreen.activeSelf);
        Assert.True(Menu.LanguageSelectionButton.activeSelf);
    }

    [Fact]
    public void M1_ASavedGameAsksFirst()
    {
        GameHost host = NewHost(out _);
        ES3.Save("Gold", 100);
        host.Start();

        host.Do("MainMenuScript.OpenNewGameMenu");
        Assert.True(Menu.NewGameWarning.activeSelf);
        Assert.False(Menu.NewGameScreen.activeSelf);
        host.Do("MainMenuScript.CancelWarning");
        Assert.False(Menu.NewGameWarning.activeSelf);

        host.Do("MainMenuScript.OpenNewGameMenu");
        host.Do("MainMenuScript.AcceptWarning");
        Assert.True(Menu.NewGameScreen.activeSelf);
        Assert.False(Menu.LanguageSelectionButton.activeSelf);
    }

    [Fact]
    public void M1_WinsUnlockChallengesGloryAndEndlessAndShowTrophies()
    {
        GameHost host = Started(out _, new Dictionary<string, object>
        {
            ["TotalGameWins"] = 3, ["GloryLevelUnlocked"] = 3, ["ChallengeCompletedDeadisDead"] = true, ["ChallengeCompletedNodeathsEasy"] = true
        });
        string screen = host.Do("MainMenuScript.OpenNewGameMenu") + host.Do("screen");
        Assert.Contains("TotalWinsText: UI.NEWGAME/UI.NEWGAME_totalwins <color=white>3</color>", screen);
        Assert.True(Menu.ChallengesButton.enabled);
        Assert.True(Menu.AdditionalGloryToggle.interactable);
        Assert.True(Menu.EndlessModeToggle.interactable);
        Assert.Equal("GAMEMODEENDLESS", Menu.EndlessTooltippable.type);
        Assert.True(Menu.Challenge1Trophy.activeSelf);
        Assert.False(Menu.Challenge7Trophy.activeSelf);

        host.Do("MainMenuScript.ToggleChallenges");
        Assert.True(Menu.ChallengesMenu.activeSelf);
        host.Do("MainMenuScript.ChooseEasy");
        Assert.False(Menu.ChallengesMenu.activeSelf);
        Assert.False(Menu.Challenge1Trophy.activeSelf);
        Assert.True(Menu.Challenge7Trophy.activeSelf);
        Assert.Equal("GAMEMODEADDITIONALGLORYEASY", Menu.AdditionalGloryTooltippable.type);

        host.Do("MainMenuScript.ChooseNormal");
        host.Do("set AdditionalGloryToggle.isOn true");
        host.Do("MainMenuScript.ToggleAdditionalGlory true");
        Assert.True(Menu.AdditionalGlory.activeSelf);
        for (int i = 0; i < 4; i++) host.Do("MainMenuScript.ScrollUpGloryLevel");
        screen = host.Do("screen");
        Assert.Contains("GloryLevelNumber: 3", screen);
        Assert.Contains("UI.NEWGAME/UI.NEWGAME_glory_level3desc", screen);
        Assert.Contains("UI.NEWGAME/UI.NEWGAME_glory_additionaldesc2", screen);
        host.Do("MainMenuScript.ScrollDownGloryLevel");
        Assert.Contains("GloryLevelNumber: 2", host.Do("screen"));
    }

    [Fact]
    public void M2_StartGameShowsTheFirstGameMessageThenSavesThePresetsAndLoadsTheTown()
    {
        GameHost host = Started(out _);
        host.Do("MainMenuScript.OpenNewGameMenu");
        host.Do("MainMenuScript.ChooseEasy");
        host.Do("set InputField.text \"Iron Wolves\"");

        host.Do("MainMenuScript.StartGame");
        Assert.True(Menu.FirstGameMessage.activeSelf);
        Assert.False(ES3.FileExists("Profile.es3"));

        host.Do("MainMenuScript.CloseFirstGameMessage");
        Assert.Equal(1, GlobalVariables.instance.ChosenGameDifficulty);
        Assert.Equal(0, GlobalVariables.instance.GloryLevel);
        Assert.Equal("Iron Wolves", ProfileManager.instance.LatestTeamName);
        Assert.Equal(1, ES3.Load<int>("GamesPlayed", "Profile.es3"));
        Assert.Equal("Iron Wolves", ES3.Load<string>("LatestTeamName", "Preferences.es3"));
        Assert.Equal(1, ES3.Load<int>("LatestDifficulty", "Preferences.es3"));
        Assert.Equal("Town", Engine.ActiveScene);
    }

    [Fact]
    public void EmptyTeamNameGetsARandomOne()
    {
        GameHost host = Started(out _, new Dictionary<string, object> { ["GamesPlayed"] = 1 });
        host.Do("MainMenuScript.OpenNewGameMenu");
        host.Do("set InputField.text \"\"");
        host.Do("MainMenuScript.StartGame");

        string name = ES3.Load<string>("LatestTeamName", "Preferences.es3");
        Assert.Contains(name, DataTablesPersisting.instance.TeamNames);
        Assert.Equal(name, ChangingVariables.instance.HeroTeamNameTemp);
    }

    [Fact]
    public void M4_HallOfFameShowsTheSavedScoresInOrderOrTheEmptyText()
    {
        GameHost host = Started(out _, new Dictionary<string, object>
        {
            ["HighScore1"] = new List<string> { "10", "Alpha" }, ["HighScore2"] = new List<string> { "30", "Beta" },
            ["HighScore3"] = new List<string> { "20", "Gamma" }, ["HighScoreEndless"] = new List<string> { "7", "Delta", "Bob", "Troll" }
        });
        host.Do("MainMenuScript.ToggleHallOfFame");
        Assert.True(Menu.HallOfFameWindow.activeSelf);
        List<HallOfFameEntry> rows = Menu.HallOfFameEntryParent.transform.Cast<Transform>().Select(t => t.GetComponent<HallOfFameEntry>()).ToList();
        Assert.Equal(new[] { "Beta", "Gamma", "Alpha", "Delta" }, rows.Select(r => r.TeamName.text));
        Assert.Equal(new[] { "#1", "#2", "#3", "∞" }, rows.Select(r => r.Rank.text));
        Assert.Equal("UI.HALLOFFAME/UI.HALLOFFAME_wins", rows[3].ScoreTitle.text);
        Assert.DoesNotContain("HallOfFameEmptyText", host.Do("screen"));

        host = Started(out _);
        host.Do("MainMenuScript.ToggleHallOfFame");
        Assert.Contains("HallOfFameEmptyText", host.Do("screen"));
        host.Do("MainMenuScript.ToggleHallOfFame");
        Assert.False(Menu.HallOfFameWindow.activeSelf);
    }

    [Fact]
    public void M5_CreditsPageThroughAndClose()
    {
        GameHost host = Started(out _);
        string screen = host.Do("MainMenuScript.ShowCredits") + host.Do("screen");
        Assert.Contains("UI.CREDITS/UI.CREDITS_from", screen);
        Assert.True(Menu.CreditsLogo.gameObject.activeSelf);
        Assert.False(Menu.CreditsBackwards.interactable);

        for (int i = 0; i < 3; i++) host.Do("MainMenuScript.ScrollUpCredits");
        Assert.True(Menu.TranslationCredits.gameObject.activeSelf);
        Assert.False(Menu.CreditsForwards.interactable);
        host.Do("MainMenuScript.ScrollDownCredits");
        Assert.Contains("UI.CREDITS/UI.CREDITS_sfx", host.Do("screen"));
        Assert.True(Menu.CreditsBackwards.interactable && Menu.CreditsForwards.interactable);

        host.Do("MainMenuScript.ShowCredits");
        Assert.False(Menu.CreditsWindow.activeSelf);
    }

    [Fact]
    public void M6_ChoosingALanguageUpdatesTheSelectorAndTheMenu()
    {
        GameHost host = Started(out _);
        LanguageSelector selector = Engine.Live<LanguageSelector>().Single();
        host.Do("LanguageSelector.ToggleSelectMenu");
        Assert.True(selector.SelectMenu.activeSelf);
        Menu.TeamName.text = "Iron Wolves";
        Menu.DifficultyDescription.text = "";

        host.Do("set LocalizationManager.CurrentLanguageCode ru");
        string screen = host.Do("LanguageSelector.SelectLanguage") + host.Do("screen");

        Assert.Contains("CurrentLanguageText: Русский", screen);
        Assert.Same(selector.RU_Font, selector.CurrentLanguageText.font);
        Assert.Same(selector.RU_Material, selector.CurrentLanguageText.fontSharedMaterial);
        Assert.False(selector.SelectMenu.activeSelf);
        Assert.Equal("", Menu.TeamName.text);
        Assert.Equal("UI.NEWGAME/UI.NEWGAME_normaldescription", Menu.DifficultyDescription.text);
    }

    [Fact]
    public void M7_OptionsAndVolumesAreSavedAndAppliedAtTheNextStart()
    {
        GameHost host = Started(out string dir);
        Assert.Contains("OptionsTitle", host.Do("MainMenuScript.OpenOptions") + host.Do("screen"));
        host.Do("MainMenuScript.StartTutorial");
        Assert.True(OptionsMenu.instance.TutorialScreen.activeSelf);
        host.Do("AudioManager.OptionsSetSFXVolume 0.2");
        host.Do("AudioManager.OptionsSetMusicVolume 0.3");
        host.Do("OptionsMenu.ToggleBlood false");
        Assert.Equal(0.2f, AudioManager.instance.SFXPlayer.volume);
        host.Do("MainMenuScript.OpenOptions");
        Assert.False(OptionsMenu.instance.OptionsWindow.activeSelf);

        new GameHost(1, dir).Start();
        Assert.Equal(0.2f, AudioManager.instance.SFXvolume);
        Assert.Equal(0.2f, AudioManager.instance.SFXPlayer.volume);
        Assert.Equal(0.3f, AudioManager.instance.Musicvolume);
        Assert.False(OptionsMenu.instance.BloodToggle.isOn);
    }

    [Fact]
    public void M8_WebsiteAndQuitReachTheApplication()
    {
        GameHost host = Started(out _);
        Assert.Contains("Application.OpenURL https://www.studio.example", host.Do("MainMenuScript.OpenWebsite"));
        Assert.Contains("Application.Quit", host.Do("MainMenuScript.QuitGame"));
        Assert.True(Engine.QuitRequested);
    }
}
