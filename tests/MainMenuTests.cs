/*
 * Plays the main menu through GameHost commands and checks the MainMenuScript singleton and the
 * ES3 files afterwards. The commands click controls, set input text, call methods by name or read
 * the screen. Each test starts a host on a new save folder, seeding Profile.es3 keys first where
 * needed. Those keys decide what unlocks: wins, glory level, completed challenges and games
 * played. The screen text shows localization keys rather than translated strings, so the asserts
 * match keys.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using StandIn;
using UnityEngine;
using Xunit;
using static Play;

public class MainMenuTests
{
    /// <summary>
    /// Reads the singleton on every use, so after a second host starts it refers to that host's
    /// menu.
    /// </summary>
    static MainMenuScript Menu { get { return MainMenuScript.instance; } }

    [Fact]
    public void M1_NewGameMenuOnAFreshProfileHasTheUnlockablesLocked()
    {
        GameHost host = Started(out _);
        host.Do("click NewGameButton");
        Assert.True(Menu.NewGameScreen.activeSelf);
        Assert.False(Menu.LanguageSelectionButton.activeSelf);
        // A new screen starts on difficulty 2, shown later as the normal description; EasyButton
        // sets 1.
        Assert.Equal(2, Menu.DifficultySetting);
        Assert.False(Menu.ChallengesButton.enabled);
        Assert.False(Menu.AdditionalGloryToggle.interactable);
        Assert.False(Menu.EndlessModeToggle.interactable);
        // With no wins the Challenges element shows the unlock hint instead of the challenges.
        Assert.Equal("UNLOCKABLE1", Menu.ChallengesTooltippable.type);

        // Do returns the command's own output, so appending "screen" gets the redrawn text in the
        // same string.
        string screen = host.Do("click EasyButton") + host.Do("screen");
        Assert.Contains("DifficultyDescription: UI.NEWGAME/UI.NEWGAME_relaxeddescription", screen);
        // The chosen difficulty's button turns non-interactable, which marks it as selected.
        Assert.False(Menu.EasyButton.interactable);
        Assert.Equal(1, GlobalVariables.instance.ChosenGameDifficulty);

        host.Do("click RandomizeNameButton");
        Assert.Contains(Menu.TeamName.text, DataTablesPersisting.instance.TeamNames);
        // set changes only the field's text; SetName is what copies it into HeroTeamNameTemp.
        host.Do("set InputField.text \"Iron Wolves\"");
        host.Do("MainMenuScript.SetName");
        Assert.Equal("Iron Wolves", ChangingVariables.instance.HeroTeamNameTemp);

        host.Do("click CloseNewGameButton");
        Assert.False(Menu.NewGameScreen.activeSelf);
        // The language button is hidden while the New Game screen is open and comes back on
        // closing.
        Assert.True(Menu.LanguageSelectionButton.activeSelf);
    }

    [Fact]
    public void M1_ASavedGameAsksFirst()
    {
        GameHost host = NewHost(out _);
        // A Gold key in the default ES3 file counts as a saved game, so New Game asks before
        // overwriting it.
        ES3.Save("Gold", 100);
        host.Start();

        host.Do("click NewGameButton");
        Assert.True(Menu.NewGameWarning.activeSelf);
        Assert.False(Menu.NewGameScreen.activeSelf);
        host.Do("click CancelWarningButton");
        Assert.False(Menu.NewGameWarning.activeSelf);

        host.Do("click NewGameButton");
        // Accepting the warning opens the same screen a fresh profile opens directly.
        host.Do("click AcceptWarningButton");
        Assert.True(Menu.NewGameScreen.activeSelf);
        Assert.False(Menu.LanguageSelectionButton.activeSelf);
    }

    [Fact]
    public void M1_WinsUnlockChallengesGloryAndEndlessAndShowTrophies()
    {
        // Three wins unlock challenges, additional glory and endless mode. Glory level 3 sets the
        // highest level the arrows reach, and the two flags mark completed challenges.
        GameHost host = Started(out _, new Dictionary<string, object>
        {
            ["TotalGameWins"] = 3, ["GloryLevelUnlocked"] = 3, ["ChallengeCompletedDeadisDead"] = true, ["ChallengeCompletedNodeathsEasy"] = true
        });
        string screen = host.Do("click NewGameButton") + host.Do("screen");
        Assert.Contains("TotalWinsText: UI.NEWGAME/UI.NEWGAME_totalwins <color=white>3</color>", screen);
        Assert.True(Menu.ChallengesButton.enabled);
        Assert.True(Menu.AdditionalGloryToggle.interactable);
        Assert.True(Menu.EndlessModeToggle.interactable);
        Assert.Equal("GAMEMODEENDLESS", Menu.EndlessTooltippable.type);
        // Trophies follow the chosen difficulty: on the default Normal, challenge 1 shows its
        // trophy.
        Assert.True(Menu.Challenge1Trophy.activeSelf);
        Assert.False(Menu.Challenge7Trophy.activeSelf);

        host.Do("click ChallengesButton");
        Assert.True(Menu.ChallengesMenu.activeSelf);
        host.Do("click EasyButton");
        // Choosing a difficulty closes the challenges menu and redraws the trophies, here for
        // Easy.
        Assert.False(Menu.ChallengesMenu.activeSelf);
        Assert.False(Menu.Challenge1Trophy.activeSelf);
        Assert.True(Menu.Challenge7Trophy.activeSelf);
        Assert.Equal("GAMEMODEADDITIONALGLORYEASY", Menu.AdditionalGloryTooltippable.type);

        host.Do("click NormalButton");
        host.Do("click AdditionalGloryToggle");
        Assert.True(Menu.AdditionalGlory.activeSelf);
        // Four clicks from the start stop at 3, the unlocked level, so one click left gives 2.
        for (int i = 0; i < 4; i++) host.Do("click GloryRightButton");
        screen = host.Do("screen");
        Assert.Contains("GloryLevelNumber: 3", screen);
        Assert.Contains("UI.NEWGAME/UI.NEWGAME_glory_level3desc", screen);
        Assert.Contains("UI.NEWGAME/UI.NEWGAME_glory_additionaldesc2", screen);
        host.Do("click GloryLeftButton");
        Assert.Contains("GloryLevelNumber: 2", host.Do("screen"));
    }

    [Fact]
    public void M2_StartGameShowsTheFirstGameMessageThenSavesThePresetsAndLoadsTheTown()
    {
        // One win unlocks the challenges. No GamesPlayed key means this is the first game, so the
        // message appears.
        GameHost host = Started(out _, new Dictionary<string, object> { ["TotalGameWins"] = 1 });
        host.Do("click NewGameButton");
        host.Do("click EasyButton");
        host.Do("set InputField.text \"Iron Wolves\"");
        host.Do("click ChallengesButton");
        host.Do("click Challenge1Toggle");
        Assert.True(Menu.Challenge1Toggle.isOn);

        host.Do("click StartFightButton");
        Assert.True(Menu.FirstGameMessage.activeSelf);
        // Nothing is saved while the message is open; the presets are written only after OK.
        Assert.False(ES3.KeyExists("GamesPlayed", "Profile.es3"));

        host.Do("click FirstGameMessageOkButton");
        Assert.Equal(1, GlobalVariables.instance.ChosenGameDifficulty);
        // The glory toggle was never switched on, so the glory level stays 0.
        Assert.Equal(0, GlobalVariables.instance.GloryLevel);
        Assert.True(GlobalVariables.instance.ChallengeDeadIsDead);
        Assert.Equal("Iron Wolves", ProfileManager.instance.LatestTeamName);
        Assert.Equal(1, ES3.Load<int>("GamesPlayed", "Profile.es3"));
        Assert.Equal("Iron Wolves", ES3.Load<string>("LatestTeamName", "Preferences.es3"));
        Assert.Equal(1, ES3.Load<int>("LatestDifficulty", "Preferences.es3"));
        Assert.Equal("Town", Engine.ActiveScene);
    }

    [Fact]
    public void EmptyTeamNameGetsARandomOne()
    {
        // With GamesPlayed already 1 there is no first-game message, so StartFightButton goes
        // straight on.
        GameHost host = Started(out _, new Dictionary<string, object> { ["GamesPlayed"] = 1 });
        host.Do("click NewGameButton");
        host.Do("set InputField.text \"\"");
        host.Do("click StartFightButton");

        string name = ES3.Load<string>("LatestTeamName", "Preferences.es3");
        Assert.Contains(name, DataTablesPersisting.instance.TeamNames);
        // An empty name is replaced by a random team name. The same value goes to Preferences.es3
        // and to HeroTeamNameTemp.
        Assert.Equal(name, ChangingVariables.instance.HeroTeamNameTemp);
    }

    [Fact]
    public void M4_HallOfFameShowsTheSavedScoresInOrderOrTheEmptyText()
    {
        // Each entry is a score then a team name. The endless entry also carries hero name and
        // portrait, like the one HostTests checks.
        GameHost host = Started(out _, new Dictionary<string, object>
        {
            ["HighScore1"] = new List<string> { "10", "Alpha" }, ["HighScore2"] = new List<string> { "30", "Beta" },
            ["HighScore3"] = new List<string> { "20", "Gamma" }, ["HighScoreEndless"] = new List<string> { "7", "Delta", "Bob", "Troll" }
        });
        host.Do("click HallOfFameButton");
        Assert.True(Menu.HallOfFameWindow.activeSelf);
        // The rows as the screen draws them, in the order FillHallOfFame gave them.
        List<string> rows = host.Do("screen").Split('\n').Where(l => l.StartsWith("Rank: ") || l.StartsWith("TeamName: ") || l.StartsWith("ScoreTitle: ") || l.StartsWith("HallOfFameEmptyText")).ToList();
        // The scores are ranked descending: 30 Beta #1, 20 Gamma #2, 10 Alpha #3. The endless
        // entry follows with rank ∞ and a wins title instead of a score title.
        Assert.Equal(new[] { "Rank: #1", "ScoreTitle: UI.HALLOFFAME/UI.HALLOFFAME_score", "TeamName: Beta", "Rank: #2", "ScoreTitle: UI.HALLOFFAME/UI.HALLOFFAME_score", "TeamName: Gamma",
            "Rank: #3", "ScoreTitle: UI.HALLOFFAME/UI.HALLOFFAME_score", "TeamName: Alpha", "Rank: ∞", "ScoreTitle: UI.HALLOFFAME/UI.HALLOFFAME_wins", "TeamName: Delta" }, rows);

        // A second host with an empty profile shows the empty text instead of rows.
        host = Started(out _);
        host.Do("click HallOfFameButton");
        Assert.Contains("HallOfFameEmptyText", host.Do("screen"));
        host.Do("click CloseHallOfFameButton");
        Assert.False(Menu.HallOfFameWindow.activeSelf);
    }

    [Fact]
    public void M5_CreditsPageThroughAndClose()
    {
        GameHost host = Started(out _);
        // Credits open on the first page with the logo, and the back button is disabled there.
        string screen = host.Do("click CreditsButton") + host.Do("screen");
        Assert.Contains("UI.CREDITS/UI.CREDITS_from", screen);
        Assert.True(Menu.CreditsLogo.gameObject.activeSelf);
        Assert.False(Menu.CreditsBackwards.interactable);

        // Three steps reach the fourth and last page, the translation credits, where forward is
        // disabled. One step back lands on the sfx page with both buttons enabled.
        for (int i = 0; i < 3; i++) host.Do("click CreditsForwards");
        Assert.True(Menu.TranslationCredits.gameObject.activeSelf);
        Assert.False(Menu.CreditsForwards.interactable);
        host.Do("click CreditsBackwards");
        Assert.Contains("UI.CREDITS/UI.CREDITS_sfx", host.Do("screen"));
        Assert.True(Menu.CreditsBackwards.interactable && Menu.CreditsForwards.interactable);

        host.Do("click CloseCreditsButton");
        Assert.False(Menu.CreditsWindow.activeSelf);
    }

    [Fact]
    public void M6_ChoosingALanguageUpdatesTheSelectorAndTheMenu()
    {
        GameHost host = Started(out _);
        LanguageSelector selector = Engine.Live<LanguageSelector>().Single();
        host.Do("click LanguageSelectionButton");
        Assert.True(selector.SelectMenu.activeSelf);
        // Filled by hand so the test can see that changing the language clears the team name and
        // rewrites the description.
        Menu.TeamName.text = "Iron Wolves";
        Menu.DifficultyDescription.text = "";

        string screen = host.Do("click Language_ru") + host.Do("screen");

        // The selector shows the language's own name, not a localization key. Russian switches the
        // text to the selector's RU font and material.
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
        // The folder is kept so that a second host can start on the same saved preferences.
        GameHost host = Started(out string dir);
        Assert.Contains("OptionsTitle", host.Do("click MenuOptionsButton") + host.Do("screen"));
        host.Do("click MenuTutorialButton");
        Assert.True(OptionsMenu.instance.TutorialScreen.activeSelf);
        host.Do("AudioManager.OptionsSetSFXVolume 0.2");
        host.Do("AudioManager.OptionsSetMusicVolume 0.3");
        host.Do("click BloodToggle");
        Assert.Equal(0.2f, AudioManager.instance.SFXPlayer.volume);
        // Clicking the options button again closes the window, and the second start shows the
        // values survived.
        host.Do("click MenuOptionsButton");
        Assert.False(OptionsMenu.instance.OptionsWindow.activeSelf);

        // Seed 1 on the same folder: the saved volumes are applied to the audio players at
        // startup.
        new GameHost(1, dir).Start();
        Assert.Equal(0.2f, AudioManager.instance.SFXvolume);
        Assert.Equal(0.2f, AudioManager.instance.SFXPlayer.volume);
        Assert.Equal(0.3f, AudioManager.instance.Musicvolume);
        // The single click on BloodToggle is still in effect after the restart.
        Assert.False(OptionsMenu.instance.BloodToggle.isOn);
    }

    [Fact]
    public void M8_WebsiteAndQuitReachTheApplication()
    {
        GameHost host = Started(out _);
        // The host reports Application calls in its output. Engine.QuitRequested records the quit
        // instead of ending the process.
        Assert.Contains("Application.OpenURL https://www.studio.example", host.Do("click WebsiteButton"));
        Assert.Contains("Application.Quit", host.Do("click QuitButton"));
        Assert.True(Engine.QuitRequested);
    }
}
