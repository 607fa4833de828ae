/*
 * Runs the main menu scene: on Start it enables or dims the continue button depending on whether
 * the ES3 save file exists, removes objects named GameManager and MainMenuCanvas, and builds the
 * Hall of Fame from high-score lists in the profile file. ActivatePresets fills the new-game panel
 * from the last choices kept in ProfileManager and unlocks options by TotalGameWins: challenges at
 * 1 win, additional glory at 2, endless at 3. Difficulty, glory and toggle handlers change fields
 * here. StartGame then calls PregameChecks to copy them into GlobalVariables, writes them back to
 * the profile, deletes the save and loads the Town scene. Credits paging, the Hall of Fame window
 * and language refreshes are handled here too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;
using Sirenix.OdinInspector;

/// <summary>
/// Menu controller reached through the static instance. Its fields hold the current new-game
/// choices, which only reach the game through PregameChecks.
/// </summary>
public class MainMenuScript : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static MainMenuScript instance;
    /// <summary>
    /// 1 means easy and 2 means normal, as set by ChooseEasy and ChooseNormal. Any other value,
    /// including the starting 0, is handled as normal by UpdateDescriptions,
    /// AdjustChallengeTrophies and PregameChecks.
    /// </summary>
    public int DifficultySetting = 0;
    /// <summary>
    /// Selected glory level. The scroll methods keep it between 1 and GetGloryUnlockLevel.
    /// PregameChecks only passes it on while the AdditionalGlory panel is active and sends 0
    /// otherwise.
    /// </summary>
    public int GloryLevel = 0;
    public TextMeshProUGUI DifficultyDescription;
    public TextMeshProUGUI GloryLevelDescription;
    public TextMeshProUGUI GloryLevelNumber;
    public TextMeshProUGUI TotalWinsText;
    public TextMeshProUGUI HighestEndlessScoreText;
    public GameObject StartFightButton;
    public GameObject NewGameScreen;
    public GameObject NewGameWarning;
    public GameObject ContinueGameButton;
    public GameObject ChallengesMenu;
    public GameObject CreditsWindow;
    public GameObject HallOfFameWindow;
    public InputField TeamName;
    public Toggle EndlessModeToggle;
    public Toggle Challenge1Toggle;
    public Toggle Challenge2Toggle;
    public Toggle Challenge3Toggle;
    public Toggle Challenge4Toggle;
    public Toggle Challenge5Toggle;
    public Toggle Challenge6Toggle;
    public Toggle Challenge7Toggle;
    public Toggle Challenge8Toggle;
    public Toggle AdditionalGloryToggle;
    public Button GloryLeftButton;
    public Button GloryRightButton;
    public Button EasyButton;
    public Button NormalButton;
    public Button ChallengesButton;
    public GameObject AdditionalGlory;
    public GameObject FirstGameMessage;
    /// <summary>
    /// Lets StartGame run twice on a first game: the first call shows the message, and the second
    /// call, made from CloseFirstGameMessage, finds this flag set and starts the game.
    /// </summary>
    public bool FirstGameMessageShown = false;
    public GameObject Challenge1Trophy;
    public GameObject Challenge2Trophy;
    public GameObject Challenge3Trophy;
    public GameObject Challenge4Trophy;
    public GameObject Challenge5Trophy;
    public GameObject Challenge6Trophy;
    public GameObject Challenge7Trophy;
    public GameObject Challenge8Trophy;
    public TooltippableGeneral EndlessTooltippable;
    public TooltippableGeneral AdditionalGloryTooltippable;
    public TooltippableGeneral ChallengesTooltippable;
    public GameObject HallOfFameEntryPrefab;
    public GameObject HallOfFameEntryParent;
    public GameObject HallOfFameEmptyText;
    public GameObject HallOfFameReservedText;

    /// <summary>
    /// Index of the last credits page. The forward button is disabled once CreditsPageNow reaches
    /// it. ShowCreditsContent draws content only for pages 0 to 3.
    /// </summary>
    public int CreditsPagesTotal;
    /// <summary>
    /// Zero-based page index. The scroll methods change it, and ShowCredits resets it when the
    /// window opens.
    /// </summary>
    public int CreditsPageNow = 0;
    public TextMeshProUGUI CreditsTextTitle;
    public TextMeshProUGUI CreditsTextColumn1;
    public TextMeshProUGUI CreditsTextColumn2;
    public Image CreditsLogo;
    public Image TranslationCredits;
    public Button CreditsForwards;
    public Button CreditsBackwards;
    public GameObject LanguageSelectionButton;
    
    /// <summary>
    /// Keeps one menu instance. A duplicate removes its whole GameObject, not just this component.
    /// </summary>
    void Awake() {
        if(instance != null) {
            Destroy(this.gameObject);
        } else {
            instance = this;
        }
    }
    
    /// <summary>
    /// Order on load: music, continue-button state, removal of named objects, options button, Hall
    /// of Fame, then SaveManager.StartActions.
    /// </summary>
    void Start()
    {        
        AudioManager.instance.PlayMusic("Menu");
        // Continue is only usable when the save file exists. Without it, the button is dimmed to
        // 0.3 alpha and made non-interactive, not hidden.
        if (ES3.FileExists("Data.es3"))
        {
            ContinueGameButton.GetComponent<Button>().interactable = true;
            ContinueGameButton.GetComponent<CanvasGroup>().alpha = 1.0f;
        }
        else
        {
            ContinueGameButton.GetComponent<Button>().interactable = false;
            ContinueGameButton.GetComponent<CanvasGroup>().alpha = 0.3f;
        }
        // GameObject.Find only returns active objects with these exact names, so inactive or
        // renamed ones are not removed.
        Destroy(GameObject.Find("GameManager"));
        Destroy(GameObject.Find("MainMenuCanvas"));
        
        OptionsMenu.instance.ToggleOptionsButtonVisibility();
        
        FillHallOfFame();
        
        SaveManager.instance.StartActions();
       
        Debug.Log("Main Menu Loaded");

    }
    
    /// <summary>
    /// Rebuilds the whole new-game panel from the profile. It ends by calling
    /// AdjustChallengeTrophies and UpdateDescriptions so the labels and trophies match the restored
    /// choices.
    /// </summary>
    public void ActivatePresets() //Loads saved data
    {
        TeamName.text = ProfileManager.instance.LatestTeamName;
        
        // A stored difficulty other than 1 or 2, such as 0 in a new profile, is written back as 2,
        // so the panel falls back to normal.
        if(ProfileManager.instance.LatestDifficulty != 2 && ProfileManager.instance.LatestDifficulty != 1)
        {
            ProfileManager.instance.LatestDifficulty = 2;
        }
        
        //Challenges
        EndlessModeToggle.isOn = false;
        // All eight challenge toggles are cleared every time. Unlike difficulty and glory,
        // challenges are not restored from the profile. Endless is turned back on further down
        // only if it is unlocked and was used last time.
        Challenge1Toggle.isOn = false;
        Challenge2Toggle.isOn = false;
        Challenge3Toggle.isOn = false;
        Challenge4Toggle.isOn = false;
        Challenge5Toggle.isOn = false;
        Challenge6Toggle.isOn = false;
        Challenge7Toggle.isOn = false;
        Challenge8Toggle.isOn = false;

        // The saved glory level is used only with at least 2 wins. Below that, the level is forced
        // to 0 and the toggle is locked with the UNLOCKABLE2 tooltip.
        GloryLevel = ProfileManager.instance.LatestGloryLevel;
        if(ProfileManager.instance.TotalGameWins >= 2)
        {
            AdditionalGloryToggle.GetComponent<CanvasGroup>().alpha = 1.0f;
            AdditionalGloryToggle.interactable = true;
        }
        else
        {
            AdditionalGloryToggle.GetComponent<CanvasGroup>().alpha = 0.5f;
            AdditionalGloryToggle.interactable = false;
            GloryLevel = 0;
            AdditionalGloryTooltippable.type = "UNLOCKABLE2";
        }
        
        if(GloryLevel > 0)
        {
            AdditionalGloryToggle.isOn = true; //To avoid incorrect translation string, set toggle to on first
            AdditionalGlory.SetActive(true);
        }
        else
        {
            AdditionalGloryToggle.isOn = false;
            AdditionalGlory.SetActive(false);
        }

        // Difficulty is applied after glory on purpose, because ChooseEasy switches glory off. For
        // example, with LatestDifficulty 1, LatestGloryLevel 3 and 5 wins, glory is first turned
        // on at level 3, then ChooseEasy finds the panel active, turns it off and locks the
        // toggle.
        if(ProfileManager.instance.LatestDifficulty == 1)
        {
            ChooseEasy();
        }
        else
        {
            ChooseNormal();
        }
        
        // Below one win, the Button component itself is disabled rather than made
        // non-interactable, and the tooltip switches to UNLOCKABLE1.
        if(ProfileManager.instance.TotalGameWins >= 1)
        {
            ChallengesButton.GetComponent<CanvasGroup>().alpha = 1.0f;
            ChallengesButton.enabled = true;
        }
        else
        {
            ChallengesButton.GetComponent<CanvasGroup>().alpha = 0.5f;
            ChallengesButton.enabled = false;
            ChallengesTooltippable.type = "UNLOCKABLE1";
        }
        
        // Endless needs 3 wins. The toggle is only turned on here when it is unlocked and the
        // profile says endless was active last time.
        if(ProfileManager.instance.TotalGameWins >= 3)
        {
            EndlessModeToggle.GetComponent<CanvasGroup>().alpha = 1.0f;
            EndlessModeToggle.interactable = true;
            EndlessTooltippable.type = "GAMEMODEENDLESS";
            
            if(ProfileManager.instance.LatestEndlessActive)
            {
                EndlessModeToggle.isOn = true;
            }
        }
        else
        {
            EndlessModeToggle.GetComponent<CanvasGroup>().alpha = 0.5f;
            EndlessModeToggle.interactable = false;
        }

        // This method only shows the wins line and never hides it, so it keeps its scene state
        // when there are no wins. RefreshMenuTranslations rebuilds the same text after a language
        // change.
        if(ProfileManager.instance.TotalGameWins > 0)
        {
            TotalWinsText.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_totalwins") + " <color=white>" + ProfileManager.instance.TotalGameWins + "</color>");
            TotalWinsText.gameObject.SetActive(true);
        }

        // Uses the same 3-win threshold as the endless unlock, written as greater than 2.
        if(ProfileManager.instance.TotalGameWins > 2)
        {
            HighestEndlessScoreText.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_endlessscore") + " <color=white>" + ProfileManager.instance.HighestEndlessScore + "</color>");
            HighestEndlessScoreText.gameObject.SetActive(true);
        }
        
        AdjustChallengeTrophies();
        
        UpdateDescriptions();
    }
    
    /// <summary>
    /// Hides all eight trophies, then shows those whose completion flag is set for the current
    /// difficulty. DifficultySetting 1 reads the Easy flags, and any other value reads the normal
    /// flags.
    /// </summary>
    public void AdjustChallengeTrophies()
    {
        Challenge1Trophy.SetActive(false);
        Challenge2Trophy.SetActive(false);
        Challenge3Trophy.SetActive(false);
        Challenge4Trophy.SetActive(false);
        Challenge5Trophy.SetActive(false);
        Challenge6Trophy.SetActive(false);
        Challenge7Trophy.SetActive(false);
        Challenge8Trophy.SetActive(false);

        if(DifficultySetting == 1)
        {
            if(ProfileManager.instance.ChallengeCompletedDeadisDeadEasy == true)
            {
                Challenge1Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedNeedyEmperorEasy == true)
            {
                Challenge2Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedBurlyenemiesEasy == true)
            {
                Challenge3Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedLongtournamentEasy == true)
            {
                Challenge4Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedRandomskillsEasy == true)
            {
                Challenge5Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedSmallteamEasy == true)
            {
                Challenge6Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedNodeathsEasy == true)
            {
                Challenge7Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedNolossesEasy == true)
            {
                Challenge8Trophy.SetActive(true);
            }
        }
        else
        {
            if(ProfileManager.instance.ChallengeCompletedDeadisDead == true)
            {
                Challenge1Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedNeedyEmperor == true)
            {
                Challenge2Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedBurlyenemies == true)
            {
                Challenge3Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedLongtournament == true)
            {
                Challenge4Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedRandomskills == true)
            {
                Challenge5Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedSmallteam == true)
            {
                Challenge6Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedNodeaths == true)
            {
                Challenge7Trophy.SetActive(true);
            }
            if(ProfileManager.instance.ChallengeCompletedNolosses == true)
            {
                Challenge8Trophy.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Reached from OpenNewGameMenu when a save exists. Confirming only opens the new-game screen;
    /// the existing save is deleted later, in StartGame.
    /// </summary>
    public void AcceptWarning()
    {
        AudioManager.instance.AudioEffect("ButtonClick");
        NewGameWarning.SetActive(false);
        LanguageSelectionButton.SetActive(false);
        NewGameScreen.SetActive(true);
    }
    
    /// <summary>
    /// Only closes the warning. The new-game screen stays closed and the language button stays
    /// visible.
    /// </summary>
    public void CancelWarning()
    {
        AudioManager.instance.AudioEffect("Back");
        NewGameWarning.SetActive(false);
    }

    public void OpenOptions() //Open Option Window 
    {
        OptionsMenu.instance.ToggleOptionsWindow();
    }
    
    /// <summary>
    /// With a save present, the warning is shown first and AcceptWarning opens the screen. Without
    /// one, the screen opens directly and the language button is hidden.
    /// </summary>
    public void OpenNewGameMenu()
    {
        AudioManager.instance.AudioEffect("ButtonClick");

        if(ES3.FileExists("Data.es3"))
        {
            NewGameWarning.SetActive(true);
        }
        else
        {
            NewGameScreen.SetActive(true);
            LanguageSelectionButton.SetActive(false);
        }
    }
    
    /// <summary>
    /// Restores the language button that was hidden when the new-game screen opened.
    /// </summary>
    public void CloseNewGameMenu()
    {
        AudioManager.instance.AudioEffect("Back");

        NewGameScreen.SetActive(false);
        LanguageSelectionButton.SetActive(true);
    }

    /// <summary>
    /// The click sound plays only once SaveManager.StartupComplete is true, so calls made before
    /// then, such as from ActivatePresets, stay silent.
    /// </summary>
    public void ChooseEasy() //Easy Difficulty chosen within New Game menus
    {
        if(SaveManager.instance.StartupComplete) AudioManager.instance.AudioEffect("ButtonClick");
        
        DifficultySetting = 1;
        // GlobalVariables is updated at once as well as in PregameChecks, so both hold the same
        // difficulty while the menu is open.
        GlobalVariables.instance.ChosenGameDifficulty = 1;
        UpdateDescriptions();
        
        EasyButton.interactable = false;
        NormalButton.interactable = true;
        
        if(ChallengesMenu.activeSelf) ChallengesMenu.SetActive(false); //Close Challenges Menu if currently open
        // Trophies are re-evaluated so they show the Easy completion flags.
        AdjustChallengeTrophies();
        
        if(AdditionalGlory.activeSelf) //If glory is on, cancel and slight translation will persist
        {
            AdditionalGloryToggle.isOn = false;
            ToggleAdditionalGlory(false);
        }
        
        // On easy, glory is unavailable even when unlocked: the toggle is faded to 0.5, locked,
        // and given the easy tooltip. With fewer than 2 wins, it keeps the UNLOCKABLE2 state set
        // by ActivatePresets.
        if(ProfileManager.instance.TotalGameWins >= 2)
        {
            AdditionalGloryTooltippable.type = "GAMEMODEADDITIONALGLORYEASY"; //Change mouseover tooltip for glory
            AdditionalGloryToggle.GetComponent<CanvasGroup>().alpha = 0.5f;
            AdditionalGloryToggle.interactable = false;
        }
    }
    
    /// <summary>
    /// Mirrors ChooseEasy. It re-enables the glory toggle when unlocked but does not turn glory
    /// back on, so the player has to toggle it again after switching from easy.
    /// </summary>
    public void ChooseNormal() //Normal Difficulty chosen within New Game menus
    {
        if(SaveManager.instance.StartupComplete) AudioManager.instance.AudioEffect("ButtonClick");

        DifficultySetting = 2;
        GlobalVariables.instance.ChosenGameDifficulty = 2;
        UpdateDescriptions();
        
        EasyButton.interactable = true;
        NormalButton.interactable = false;
        
        if(ChallengesMenu.activeSelf) ChallengesMenu.SetActive(false); //Close Challenges Menu if currently open
        // Trophies switch back to the normal-difficulty completion flags.
        AdjustChallengeTrophies();
        if(ProfileManager.instance.TotalGameWins >= 2)
        {
            AdditionalGloryTooltippable.type = "GAMEMODEADDITIONALGLORY";
            AdditionalGloryToggle.GetComponent<CanvasGroup>().alpha = 1.0f;
            AdditionalGloryToggle.interactable = true;
        }
    }
    
    /// <summary>
    /// SetName runs first so an empty name is replaced before anything else. On a profile with no
    /// games played, the first call only shows the message and returns.
    /// </summary>
    public void StartGame() 
    {
        AudioManager.instance.AudioEffect("ButtonClick");

        SetName();

        if(ProfileManager.instance.GamesPlayed == 0 && !FirstGameMessageShown) //Show starting message first time
        {
            ShowFirstGameMessage();
        }
        else
        {
            //Save Preferences from the New Game Window to Profile
            PregameChecks();
            // PregameChecks has to run before these four assignments, because they read the
            // GlobalVariables values it writes. The team name comes from HeroTeamNameTemp, which
            // SetName filled in.
            ProfileManager.instance.LatestTeamName = ChangingVariables.instance.HeroTeamNameTemp;
            ProfileManager.instance.LatestDifficulty = GlobalVariables.instance.ChosenGameDifficulty;
            ProfileManager.instance.LatestGloryLevel = GlobalVariables.instance.GloryLevel;
            ProfileManager.instance.LatestEndlessActive = GlobalVariables.instance.EndlessModeActivated;
            OptionsMenu.instance.ToggleOptionsButtonVisibility();
            

            //Save latest team name and save game
            SaveManager.instance.DeleteSave();
            // GamesPlayed is increased before SaveProfile so the new count is stored, and that
            // stops the first-game message from appearing again.
            ProfileManager.instance.GamesPlayed++;
            SaveManager.instance.SaveProfile();
            SaveManager.instance.SavePreferences();
            // Single mode unloads the menu scene when Town loads.
            SceneManager.LoadScene("Town", LoadSceneMode.Single);

        }
    }
    
    public void StartTutorial() 
    {
        OptionsMenu.instance.ToggleTutorialScreen();
    }
    
    /// <summary>
    /// Flips the window's visibility. When opening, it resets to page 0 and draws the content
    /// before the window becomes active.
    /// </summary>
    public void ShowCredits()
    {
        if(CreditsWindow.activeSelf)
        {
            AudioManager.instance.AudioEffect("Back");
        }
        else
        {
            CreditsPageNow = 0;
            ShowCreditsContent();
            AudioManager.instance.AudioEffect("ButtonClick");
        }
        
        
        CreditsWindow.SetActive(!CreditsWindow.activeSelf);
    }
    
    /// <summary>
    /// No clamp is applied here. Going below page 0 is prevented only because ShowCreditsContent
    /// disables the backwards button on page 0.
    /// </summary>
    public void ScrollDownCredits()
    {
        CreditsPageNow--;
        AudioManager.instance.AudioEffect("ButtonClick");

        ShowCreditsContent();
    }
    
    /// <summary>
    /// No clamp is applied here. The forward button is disabled once CreditsPageNow reaches
    /// CreditsPagesTotal.
    /// </summary>
    public void ScrollUpCredits()
    {
        CreditsPageNow++;
        AudioManager.instance.AudioEffect("ButtonClick");

        ShowCreditsContent();
    }
    
    /// <summary>
    /// Sets both navigation buttons from the page index, then draws the matching page. A page index
    /// with no branch leaves the previous text and images unchanged.
    /// </summary>
    public void ShowCreditsContent()
    {
        if(CreditsPageNow <= 0)
        {
            CreditsBackwards.interactable = false;
        }
        else
        {
            CreditsBackwards.interactable = true;
        }
        
        if(CreditsPageNow >= CreditsPagesTotal)
        {
            CreditsForwards.interactable = false;
        }
        else
        {
            CreditsForwards.interactable = true;
        }
        
        //0 STARTING
        if(CreditsPageNow == 0)
        {
            // Page 0 shows the logo with only a translated heading followed by blank lines. Both
            // columns are emptied so nothing from another page stays on screen.
            CreditsTextTitle.SetText("\n" + LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_from") + "\n\n\n\n\n<size=32>");
            CreditsTextColumn1.SetText("");
            CreditsTextColumn2.SetText("");
            TranslationCredits.gameObject.SetActive(false);
            CreditsLogo.gameObject.SetActive(true);
           
        }
        
        //1 COMPANY CREDITS
        if(CreditsPageNow == 1)
        {
            // Each page sets the title, both columns and both images, so pages can be visited in
            // any order without leftover content.
            CreditsTextTitle.SetText(LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_thanks"));
            
            // The names are fixed rich-text strings. Only the section headings go through
            // LocalizationManager, so a language change alters the headings and nothing else.
            CreditsTextColumn1.SetText("<size=24>" + LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_utilities") + "</size>\n<color=orange>GGEZ</color>\n<color=orange>Moodkie</color>\n<color=orange>One wheel studio</color>\n\n<size=24>" + LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_font") + "</size>\n<color=orange>The Josefin Sans Project Authors</color>\nJosefinSans\n(https://fonts.example/JosefinSansFont-master)\n<color=orange>Noto</color>\nTrademark of Google Inc");
            
            CreditsTextColumn2.SetText("<size=24>" + LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_visuals") + "</size><size=16>\n<color=orange>Pixel Artist A</color>\n<color=orange>Pixel Artist B</color>\n<color=orange>Black Hammer</color>\n<color=orange>Pixel Artist C</color>\n<color=orange>Pixel Artist D</color>\n<color=orange>Pixel Artist E</color>\n<color=orange>Henry Software</color>\n<color=orange>Pixel Artist F</color>\n<color=orange>Pixel Artist G</color>\n<color=orange>Raventale</color>\n<color=orange>Pixel Artist H</color>\n<color=orange>Sprite sheet</color>\n<color=orange>Pixel Artist I</color>\n<color=orange>Pixel Artist J</color>\n<color=orange>Pixel Artist K</color></size>");
            TranslationCredits.gameObject.SetActive(false);
            CreditsLogo.gameObject.SetActive(false);
        }
        
        //2 AUDIO CREDITS

        if(CreditsPageNow == 2)
        {
            CreditsTextTitle.SetText(LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_thanks"));
            CreditsTextColumn1.SetText("<size=24>" + LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_music") + "</size>\n<size=16><color=orange>Audiocabin</color>\n<color=orange>Composer A</color>\n<color=orange>Composer B</color>\n<color=orange>Craze music productions</color>\n<color=orange>Composer C</color>\n<color=orange>Composer D</color>\n<color=orange>Composer E</color>\n<color=orange>Owl theory music</color>\n<color=orange>Composer F</color></size>");
            CreditsTextColumn2.SetText("<size=24>" + LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_sfx") + "</size>\n<size=16><color=orange>Sound Designer A</color>\n<color=orange>Sound Designer B</color>\n<color=orange>Little Robot Sound Factory</color>\n<color=orange>Sound Designer C</color> - Medium Clap\n(https://sounds.example/c/209990/)\n<color=orange>Sound Designer D</color> - Crowd Cheering\n(https://sounds.example/d/481780/)\n<color=orange>Sound Designer E</color> - Crowd cheer\n(https://sounds.example/e/430046/)</size>");
            TranslationCredits.gameObject.SetActive(false);
            CreditsLogo.gameObject.SetActive(false);
        }
        
        //3 TRANSLATION CREDITS
        if(CreditsPageNow == 3)
        {
            CreditsTextTitle.SetText(LocalizationManager.GetTranslation("UI.CREDITS/UI.CREDITS_thanks"));
            // Page 3 shows translation credits through the TranslationCredits image instead of
            // text, and the second column is left empty.
            CreditsTextColumn1.SetText("<size=24>" + LocalizationManager.GetTranslation("Z.ADDITIONAL/Z.ADDITIONAL_translations") + "</size>");
            CreditsTextColumn2.SetText("");
            TranslationCredits.gameObject.SetActive(true);
            CreditsLogo.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// The visibility flips first, so the sound is chosen from the new state: click when opening,
    /// back when closing.
    /// </summary>
    public void ToggleHallOfFame()
    {
        HallOfFameWindow.SetActive(!HallOfFameWindow.activeSelf);
        if(HallOfFameWindow.activeSelf)
        {
            AudioManager.instance.AudioEffect("ButtonClick");
        }
        else
        {
            AudioManager.instance.AudioEffect("Back");
        }
        
    }

    /// <summary>
    /// Does nothing when the profile file is missing, and the empty-text object keeps its scene
    /// state. Any exception while building is logged and leaves whatever entries were already
    /// created.
    /// </summary>
    public void FillHallOfFame()
    {
        if(ES3.FileExists("Profile.es3"))
        {
            try
            {
            // Holds up to three lists, in the order HighScore1, HighScore2, HighScore3. A missing
            // key shifts later lists to lower indices, so an index does not always stand for the
            // same key.
            List<List<string>> HighScoreSaveList = new List<List<string>>();
            
            if(ES3.KeyExists("HighScore1", "Profile.es3"))
            {
                List<string> EasyHighScore = ES3.Load<List<string>>("HighScore1", "Profile.es3");
                HighScoreSaveList.Add(EasyHighScore);
            }         
            
            if(ES3.KeyExists("HighScore2", "Profile.es3"))
            {
                List<string> NormalHighScore = ES3.Load<List<string>>("HighScore2", "Profile.es3");
                HighScoreSaveList.Add(NormalHighScore);
            }
            
            if(ES3.KeyExists("HighScore3", "Profile.es3"))
            {
                List<string> ChallengeHighScore = ES3.Load<List<string>>("HighScore3", "Profile.es3");
                HighScoreSaveList.Add(ChallengeHighScore);
            }
            
            // The empty message is only ever hidden here, never shown.
            if(HighScoreSaveList.Count > 0)
            {
                HallOfFameEmptyText.SetActive(false);
            }
            
            List<int> Scores = new List<int>();
            List<HallOfFameEntry> HOFEntries = new List<HallOfFameEntry>();
            
            // Entries are created in list order, each added as the last child of the parent. A
            // first item that is not a number is scored as 0 by TryParse.
            foreach(var entry in HighScoreSaveList)
            {
                HOFEntries.Add(CreateHallOfFameEntry(entry, false));
                int score = 0;
                int.TryParse(entry[0], out score);
                Scores.Add(score);
            }
            
            //Reorder with Medium -- Easy -- Challenge
            int MediumDownstairs = 0;
            // These counters sort the up-to-three entries by score, highest first.
            // MediumDownstairs is 1 when entry 0 scores below entry 1. ChallengeDownstairs counts
            // how many of entries 0 and 1 score below entry 2.
            int ChallengeDownstairs = 0;

            if(Scores.Count >= 2 && Scores[0] < Scores[1])
            {
                MediumDownstairs++;
            }            
            
            if(Scores.Count == 3)
            {
                if(Scores[0] < Scores[2])
                    ChallengeDownstairs++;
                
                if(Scores[1] < Scores[2])
                    ChallengeDownstairs++;
            }

                // Each branch moves the entries into descending score order, with ties keeping
                // load order. For example, scores 100, 300, 200 give MediumDownstairs 1 and
                // ChallengeDownstairs 1, so entry 0 moves last and the order becomes 300, 200,
                // 100.
                if(MediumDownstairs == 1 && ChallengeDownstairs == 2)
                {
                    HOFEntries[0].transform.SetAsLastSibling();
                    HOFEntries[2].transform.SetAsFirstSibling();
                }
                else if(MediumDownstairs == 1 && ChallengeDownstairs == 1)
                {
                    HOFEntries[0].transform.SetAsLastSibling();
                }
                else if(MediumDownstairs == 1)
                {
                    HOFEntries[1].transform.SetAsFirstSibling();
                }
                else if(ChallengeDownstairs == 1)
                {
                    HOFEntries[1].transform.SetAsLastSibling();
                }
                else if(ChallengeDownstairs == 2)
                {
                    HOFEntries[2].transform.SetAsFirstSibling();
                }
                
                // Ranks follow the final sibling order. Every child of the parent at this point
                // must carry a HallOfFameEntry. The endless entry is added only after this loop,
                // so it keeps the ∞ rank from CreateHallOfFameEntry.
                int rank = 1;
                foreach(Transform entry in HallOfFameEntryParent.transform)
                {
                    entry.GetComponent<HallOfFameEntry>().Rank.SetText("#" + rank);
                    rank++;
                }
            
            // The endless record is always placed after the ranked entries. Without it, the
            // reserved-slot text appears only when all three ranked lists exist.
            if(ES3.KeyExists("HighScoreEndless", "Profile.es3"))
            {
                List<string> EndlessHighScore = ES3.Load<List<string>>("HighScoreEndless", "Profile.es3");
                CreateHallOfFameEntry(EndlessHighScore, true);
            }
            else if(HighScoreSaveList.Count == 3)
            {
                HallOfFameReservedText.SetActive(true);
            }   
            
            } catch(Exception e)
            {
                // Logs the stack trace and message instead of rethrowing, so an unreadable profile
                // entry does not stop the menu from loading.
                Debug.Log("EXCEPTION MainMenuScript:FillHallOfFame: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
            }
        }
    }
    
    /// <summary>
    /// Expects the list laid out as score at index 0, team name at index 1, then one pair of
    /// strings per unit. A list with fewer than two items throws on the name lookup.
    /// </summary>
    public HallOfFameEntry CreateHallOfFameEntry(List<string> list, bool Endless)
    {
        GameObject hofEntry = Instantiate(HallOfFameEntryPrefab);
        // Passing false keeps the prefab's local layout under the new parent instead of keeping
        // its world position.
        hofEntry.transform.SetParent(HallOfFameEntryParent.transform, false);
        HallOfFameEntry hofSave = hofEntry.GetComponent<HallOfFameEntry>();
        hofSave.Score.SetText(list[0]);
        hofSave.TeamName.SetText(list[1]);
        
        // Endless entries get a different score heading and the ∞ rank. Ranked entries are
        // numbered later by FillHallOfFame.
        if(Endless)
        {
            hofSave.ScoreTitle.SetText(LocalizationManager.GetTranslation("UI.HALLOFFAME/UI.HALLOFFAME_wins"));
            hofSave.Rank.SetText("∞");
        }
        
        //Character details for each unit of the team
        int halfCount = (list.Count - 2) / 2;
        for (int i = 0; i < halfCount; i++)
        {
            GameObject hofUnit = Instantiate(hofSave.HallOfFameUnityPrefab);
            hofUnit.transform.SetParent(hofSave.UnitPanel.transform, false);
            hofSave.SetCharDetails(list[i * 2 + 2], list[i * 2 + 3], hofUnit.GetComponent<HallOfFameUnit>());
            
        }
        
        return hofSave;
        
    }
    
    public void RandomizeName()
    {
        AudioManager.instance.AudioEffect("ButtonClick");
        // Overwrites whatever the player typed, including a non-empty name.
        TeamName.text = DataTablesPersisting.instance.GetRandomTeamName();
    }

    /// <summary>
    /// Only an exactly empty field gets a random name; whitespace-only text is kept. The result is
    /// stored in HeroTeamNameTemp, which StartGame then saves to the profile.
    /// </summary>
    public void SetName()
    {
        if(TeamName.text == "")
        {
            TeamName.text = DataTablesPersisting.instance.GetRandomTeamName();
        }

        ChangingVariables.instance.HeroTeamNameTemp = TeamName.text;
    }

    /// <summary>
    /// Toggles the options button, then hands off to SaveManager.Load, which continues from the
    /// existing save.
    /// </summary>
    public void ContinueGame()
    {
        AudioManager.instance.AudioEffect("ButtonClick");
        OptionsMenu.instance.ToggleOptionsButtonVisibility();
        SaveManager.instance.Load();
    }
    

    
    public void QuitGame()
    {
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit(); 
    }
    
    /// <summary>
    /// The sound is chosen before the flip, so the current open state decides it: back when
    /// closing, click when opening.
    /// </summary>
    public void ToggleChallenges()
    {
        if(ChallengesMenu.activeSelf)
        {
            AudioManager.instance.AudioEffect("Back");
        }
        else
        {
            AudioManager.instance.AudioEffect("ButtonClick");
        }
        ChallengesMenu.SetActive(!ChallengesMenu.activeSelf);
        
        
    }
    
    /// <summary>
    /// Plays the on or off sound depending on the bool it is given.
    /// </summary>
    public void PlayToggleSound(bool Toggle)
    {
        if(Toggle)
        {
            AudioManager.instance.AudioEffect("Toggle");
        }
        else
        {
            AudioManager.instance.AudioEffect("ToggleOff");
        }
    }
    
    /// <summary>
    /// Rebuilds the difficulty text, the glory number and the glory description from the current
    /// fields, so it must run after any change to DifficultySetting or GloryLevel.
    /// </summary>
    public void UpdateDescriptions() 
    {
        if(DifficultySetting == 1)
        {
            DifficultyDescription.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_relaxeddescription"));
        }
        else
        {
            DifficultyDescription.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_normaldescription"));
        }
        
        GloryLevelNumber.SetText(GloryLevel.ToString());

        // A glory level of 0 or below gets no level text, so the description stays empty unless
        // the unlocked note is added.
        string GloryDescriptionText = "";
        if(GloryLevel == 1)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level1desc");
        }
        else if(GloryLevel == 2)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level2desc");
        }
        else if(GloryLevel == 3)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level3desc");
        }
        else if(GloryLevel == 4)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level4desc");
        }
        else if(GloryLevel == 5)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level5desc");
        }
        else if(GloryLevel == 6)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level6desc");
        }
        else if(GloryLevel == 7)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level7desc");
        }
        else if(GloryLevel == 8)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level8desc");
        }
        else if(GloryLevel == 9)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level9desc");
        }
        else if(GloryLevel == 10)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level10desc");
        }
        else if(GloryLevel == 11)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level11desc");
        }
        else if(GloryLevel == 12)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level12desc");
        }
        else if(GloryLevel == 13)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level13desc");
        }
        else if(GloryLevel == 14)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level14desc");
        }
        else if(GloryLevel == 15)
        {
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level15desc");
        }
        else if(GloryLevel > 15)
        {
            // Above level 15 there is no text of its own; the level 12 and level 14 texts are
            // joined. For example, level 17 shows the level 12 text, a line break, the level 14
            // text, and then the additional line added below.
            GloryDescriptionText = LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level12desc") + '\n' + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level14desc");
        }
        
        // From level 2 upward, a further description line is appended after the level's own text.
        if(GloryLevel > 1)
        {
            GloryDescriptionText = GloryDescriptionText + '\n' + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_additionaldesc");
        }
        
        // The green note is added only when the selected level equals the profile's
        // GloryLevelUnlocked field. That field is not the GetGloryUnlockLevel call used by
        // ScrollUpGloryLevel.
        if(GloryLevel == ProfileManager.instance.GloryLevelUnlocked)
        {
            GloryDescriptionText = GloryDescriptionText + "\n\n<color=#8CFF75><size=14>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_additionaldesc2");
        }

        GloryLevelDescription.SetText(GloryDescriptionText);
    }
    
    /// <summary>
    /// Turning on restores the profile's latest glory level, raised to at least 1, and does not
    /// clamp it to the unlock limit. Turning off only hides the panel; GloryLevel keeps its value,
    /// but PregameChecks sends 0.
    /// </summary>
    public void ToggleAdditionalGlory(bool toggle)
    {
        if(toggle) //setting toggle value
        {
            // The on sound is skipped before startup completes, while the off sound below always
            // plays, including when ChooseEasy switches glory off.
            if(SaveManager.instance.StartupComplete) AudioManager.instance.AudioEffect("Toggle");

            AdditionalGlory.SetActive(true);
            GloryLevel = ProfileManager.instance.LatestGloryLevel;
            if(GloryLevel == 0) GloryLevel = 1;
            UpdateDescriptions();
        }
        else
        {
            AudioManager.instance.AudioEffect("ToggleOff");
            AdditionalGlory.SetActive(false);
        }
    }
    
    /// <summary>
    /// The lower bound is 1, so level 0 can only come from the toggle being off or from
    /// ActivatePresets.
    /// </summary>
    public void ScrollDownGloryLevel()
    {
        AudioManager.instance.AudioEffect("Back");

        GloryLevel--;
        if(GloryLevel < 1)
        {
            GloryLevel = 1;
        }
        


        UpdateDescriptions();
    }
    
    /// <summary>
    /// The upper bound is the profile's unlock level. For example, with an unlock level of 4,
    /// pressing up at level 4 gives 5, which is set back to 4.
    /// </summary>
    public void ScrollUpGloryLevel()
    {
        AudioManager.instance.AudioEffect("ButtonClick");

        GloryLevel++;
        if(GloryLevel > ProfileManager.instance.GetGloryUnlockLevel())
        {
            GloryLevel = ProfileManager.instance.GetGloryUnlockLevel();
        }

        
        
        UpdateDescriptions();
    }
    
    /// <summary>
    /// Copies the panel state into GlobalVariables right before a new game starts. Difficulty is
    /// normalized so any value other than 1 becomes 2.
    /// </summary>
    public void PregameChecks()
    {
        if(DifficultySetting == 1)
        {
            GlobalVariables.instance.ChosenGameDifficulty = 1;
        }
        else
        {
            GlobalVariables.instance.ChosenGameDifficulty = 2;
        }
            
        // Glory reaches the game only while its panel is visible. Otherwise the game starts at
        // glory 0, whatever GloryLevel holds.
        if(AdditionalGlory.activeSelf == true)
        {
            GlobalVariables.instance.GloryLevel = GloryLevel;
        }
        else
        {
            GlobalVariables.instance.GloryLevel = 0;
        }

        if(EndlessModeToggle.isOn == true)
        {
            GlobalVariables.instance.EndlessModeActivated = true;
        }
        else
        {
            GlobalVariables.instance.EndlessModeActivated = false;
        }

        // Challenge toggles 1 to 8 map in order to the eight GlobalVariables challenge flags. Each
        // flag is written on every call, so flags from an earlier game are cleared.
        if(Challenge1Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeDeadIsDead = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeDeadIsDead = false;
        }
        
        if(Challenge2Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeNeedyEmperor = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeNeedyEmperor = false;
        }

        if(Challenge3Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeBurlyEnemies = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeBurlyEnemies = false;
        }

        if(Challenge4Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeLongTournament = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeLongTournament = false;
        }

        if(Challenge5Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeRandomSkills = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeRandomSkills = false;
        }
        
        if(Challenge6Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeSmallTeam = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeSmallTeam = false;
        }

        if(Challenge7Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeNoDeaths = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeNoDeaths = false;
        }

        if(Challenge8Toggle.isOn == true)
        {
            GlobalVariables.instance.ChallengeNoLosses = true;
        }
        else
        {
            GlobalVariables.instance.ChallengeNoLosses = false;
        }
    }
    
    /// <summary>
    /// Sets the flag before showing the message, so the StartGame call that follows its closing
    /// takes the normal start path.
    /// </summary>
    public void ShowFirstGameMessage()
    {
        FirstGameMessageShown = true;
        FirstGameMessage.SetActive(true);
    }
    
    /// <summary>
    /// Resumes the interrupted StartGame. SetName runs again but leaves the already filled name
    /// alone.
    /// </summary>
    public void CloseFirstGameMessage()
    {
        FirstGameMessage.SetActive(false);
        StartGame();
    }
    
    /// <summary>
    /// Opens a fixed web address in the system browser.
    /// </summary>
    public void OpenWebsite()
    {
        Application.OpenURL("https://www.studio.example");
    }
    
    public void RefreshMenuTranslations() //used after a language change to refresh translated content while still on the Main Menu
    {
        // Also rebuilds the two stat lines. Credits and Hall of Fame text is not refreshed here.
        UpdateDescriptions();
        
        if(ProfileManager.instance.TotalGameWins > 0)
        {
            TotalWinsText.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_totalwins") + " <color=white>" + ProfileManager.instance.TotalGameWins + "</color>");
            TotalWinsText.gameObject.SetActive(true);
        }

        if(ProfileManager.instance.TotalGameWins > 2)
        {
            HighestEndlessScoreText.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_endlessscore") + " <color=white>" + ProfileManager.instance.HighestEndlessScore + "</color>");
            HighestEndlessScoreText.gameObject.SetActive(true);
        }
    }
    
    [Sirenix.OdinInspector.Button("Debug")]
    void DebugTest()
    {
    }
}
