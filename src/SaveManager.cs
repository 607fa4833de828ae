/*
 * Persists game state with the ES3 library in three stores: options and key bindings in
 * Preferences.es3, lifetime stats, challenge flags and high scores in Profile.es3, and the current
 * run in ES3's default file, with Load only going ahead when Data.es3 exists. Values are copied
 * between disk and other managers through their static instance fields (ProfileManager,
 * ProgressManager, GlobalVariables, and the town, roster, inventory and equipment managers).
 * Loading a run is split across calls: Load covers the screen, switches to the Town scene and sets
 * a countdown, and each LoadComponent call restores one manager and lowers that countdown.
 * FadeOutLoadScreen waits for the countdown to reach zero before fading the cover away and giving
 * input back. High scores keep three tournament slots and one endless slot, and IsFinalScoreWorthy
 * picks which one a finished run may take.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first SaveManager to wake; later copies destroy themselves and leave it
    /// unchanged.
    /// </summary>
    public static SaveManager instance;
    /// <summary>
    /// True from Load until the countdown in ComponentsStillLoading reaches zero or below inside
    /// LoadComponent.
    /// </summary>
    public bool LoadActive;
    /// <summary>
    /// Number of LoadComponent calls still expected for the current load: set to 6 by Load, lowered
    /// by each recognised call or each call that throws, and polled every frame by
    /// FadeOutLoadScreen.
    /// </summary>
    int ComponentsStillLoading;
    /// <summary>
    /// Overlay shown at full alpha with raycasts blocked during a load, then faded to zero by
    /// FadeOutLoadScreen.
    /// </summary>
    public CanvasGroup LoadScreen;
    /// <summary>
    /// Guard so only one FadeOutLoadScreen runs at a time; cleared when the fade finishes.
    /// </summary>
    public bool FadeStarted;
    public bool SaveManagerInitialized;
    /// <summary>
    /// Set at the end of StartActions, after profile, preferences and both menus' presets are in
    /// place.
    /// </summary>
    public bool StartupComplete;

    void Awake()
    {
        //Implementing SINGLETON instance
        if (instance != null)
        {
            // The whole GameObject of a second copy is destroyed, so any other components on that
            // object go with it.
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            // Keeping this object across scene loads also keeps coroutines started on it, such as
            // FadeOutLoadScreen, running while Load switches to the Town scene.
            DontDestroyOnLoad(transform.gameObject);
        }
    }
    /// <summary>
    /// Profile and preferences are loaded before the two ActivatePresets calls so ProfileManager
    /// already holds the stored values when those run; load failures are caught inside those
    /// methods, so StartupComplete is still reached.
    /// </summary>
    public void StartActions()  // On start
    {
        LoadProfile();
        LoadPreferences();

        MainMenuScript.instance.ActivatePresets();
        OptionsMenu.instance.ActivatePresets();

        StartupComplete = true;
    }

    #region PREFERENCES
    // CHECKED 10. dec
    public void InitializePreferences()  // Used when a new user is created
    {
        // Set all options to default for new user
        KeyBindingManager.InitializeKeybindings();
        // These defaults match the fallbacks LoadPreferences uses for missing keys: resolution 0,
        // framerate 2, VSync on, volumes 0.5, blood, screen shake and turn indicators on, battle
        // intro not skipped. The last-chosen glory level, difficulty, endless flag and team name
        // are not reset and are written as they stand.
        ProfileManager.instance.LatestResolution = 0;
        ProfileManager.instance.LatestFramerate = 2;
        ProfileManager.instance.LatestVSync = true;
        ProfileManager.instance.LatestSoundVolume = 0.5f;
        ProfileManager.instance.LatestMusicVolume = 0.5f;
        ProfileManager.instance.BloodEnabled = true;
        ProfileManager.instance.ScreenShakeEnabled = true;
        ProfileManager.instance.TurnIndicatorsEnabled = true;
        ProfileManager.instance.SkipBattleIntro = false;

        // SavePreferences first copies AudioManager's current SFX and music volumes over
        // LatestSoundVolume and LatestMusicVolume, so the 0.5 defaults set above are replaced by
        // whatever AudioManager holds before anything is written.
        SavePreferences();  // Save the default options as new user
    }
    // CHECKED 10. dec
    public void InitializeProfile()  // Used when a new user is created
    {
        
    }
    // CHECKED 10. dec
    public void SavePreferences()  // Save settings as preferences, to load for any user
    {
        // Every key goes to Preferences.es3 one at a time; a failure partway leaves keys written
        // before it on disk, logs the stack trace and shows the localized save error for 3
        // seconds.
        try
        {
            // Volumes are taken from AudioManager rather than ProfileManager, so whatever the
            // audio system currently uses becomes the stored preference.
            ProfileManager.instance.LatestSoundVolume = AudioManager.instance.SFXvolume;
            ProfileManager.instance.LatestMusicVolume = AudioManager.instance.Musicvolume;
            // The whole KeyAction-to-KeyCode dictionary is stored under one key; LoadPreferences
            // reads it back without a fallback.
            ES3.Save("keyDict", KeyBindingManager.keyDict, "Preferences.es3");
            // Last chosen
            ES3.Save("LatestGloryLevel", ProfileManager.instance.LatestGloryLevel, "Preferences.es3");
            ES3.Save("LatestDifficulty", ProfileManager.instance.LatestDifficulty, "Preferences.es3");
            ES3.Save("LatestEndlessActive", ProfileManager.instance.LatestEndlessActive, "Preferences.es3");
            ES3.Save("LatestTeamName", ProfileManager.instance.LatestTeamName, "Preferences.es3");
            // Options
            ES3.Save("LatestResolution", ProfileManager.instance.LatestResolution, "Preferences.es3");
            ES3.Save("LatestFramerate", ProfileManager.instance.LatestFramerate, "Preferences.es3");
            ES3.Save("LatestVSync", ProfileManager.instance.LatestVSync, "Preferences.es3");
            ES3.Save("LatestSoundVolume", ProfileManager.instance.LatestSoundVolume, "Preferences.es3");
            ES3.Save("LatestMusicVolume", ProfileManager.instance.LatestMusicVolume, "Preferences.es3");
            ES3.Save("BloodEnabled", ProfileManager.instance.BloodEnabled, "Preferences.es3");
            ES3.Save("ScreenShakeEnabled", ProfileManager.instance.ScreenShakeEnabled, "Preferences.es3");
            ES3.Save("TurnIndicatorsEnabled", ProfileManager.instance.TurnIndicatorsEnabled, "Preferences.es3");
            ES3.Save("SkipBattleIntro", ProfileManager.instance.SkipBattleIntro, "Preferences.es3");

            Debug.Log("---Saved preference data---");
        }
        catch (System.Exception e)
        {
            Debug.Log("EXCEPTION SaveManager:SavePreferences: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_saveproblem"), 3f);
            //Use logs to tell me what's wrong!!!
        }
    }
    // CHECKED 10. dec
    public void LoadPreferences()  // Load preferences
    {
        try
        {
            // With no preferences file, defaults are set and written, so the next start finds a
            // full file.
            if (ES3.FileExists("Preferences.es3"))
            {
                // keyDict has no default value, so a file lacking this key throws here before any
                // other value is read, and the catch resets every option to its defaults.
                KeyBindingManager.keyDict = ES3.Load<Dictionary<KeyAction, KeyCode>>("keyDict", "Preferences.es3");
                // Every remaining key has a fallback, so a key missing from an older file still
                // loads; the option fallbacks match InitializePreferences.
                ProfileManager.instance.LatestGloryLevel = ES3.Load<int>("LatestGloryLevel", "Preferences.es3", 0);
                ProfileManager.instance.LatestDifficulty = ES3.Load<int>("LatestDifficulty", "Preferences.es3", 2);
                ProfileManager.instance.LatestEndlessActive = ES3.Load<bool>("LatestEndlessActive", "Preferences.es3", false);
                ProfileManager.instance.LatestTeamName = ES3.Load<string>("LatestTeamName", "Preferences.es3","");
                ProfileManager.instance.LatestResolution = ES3.Load<int>("LatestResolution", "Preferences.es3", 0);
                ProfileManager.instance.LatestFramerate = ES3.Load<int>("LatestFramerate", "Preferences.es3", 2);
                ProfileManager.instance.LatestVSync = ES3.Load<bool>("LatestVSync", "Preferences.es3", true);
                ProfileManager.instance.LatestSoundVolume = ES3.Load<float>("LatestSoundVolume", "Preferences.es3", 0.5f);
                ProfileManager.instance.LatestMusicVolume = ES3.Load<float>("LatestMusicVolume", "Preferences.es3", 0.5f);
                ProfileManager.instance.BloodEnabled = ES3.Load<bool>("BloodEnabled", "Preferences.es3", true);
                ProfileManager.instance.ScreenShakeEnabled = ES3.Load<bool>("ScreenShakeEnabled", "Preferences.es3", true); 
                ProfileManager.instance.TurnIndicatorsEnabled = ES3.Load<bool>("TurnIndicatorsEnabled", "Preferences.es3", true);  
                ProfileManager.instance.SkipBattleIntro = ES3.Load<bool>("SkipBattleIntro", "Preferences.es3", false);  
            }
            else
            {
                InitializePreferences();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("EXCEPTION SaveManager:LoadPreferences: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
            // Any read failure, such as a stored value of another type, ends with defaults applied
            // and written back, so the stored option keys are rewritten instead of the player
            // seeing an error.
            InitializePreferences();
        }
    }
    #endregion

    #region PROFILE
    // CHECKED 10. dec
    public void SaveProfile()  // Save profile data
    {
        // Lifetime counters and the challenge flags for both difficulty sets go to Profile.es3;
        // the high-score keys share this file but in this class are written only by
        // SaveFinalScore, so they are left as they are.
        try
        {
            ES3.Save("TotalGameWins", ProfileManager.instance.TotalGameWins, "Profile.es3");
            ES3.Save("GamesPlayed", ProfileManager.instance.GamesPlayed, "Profile.es3");
            ES3.Save("GloryLevelUnlocked", ProfileManager.instance.GloryLevelUnlocked, "Profile.es3");
            ES3.Save("HighestEndlessScore", ProfileManager.instance.HighestEndlessScore, "Profile.es3");
            ES3.Save("ChallengeCompletedDeadisDead", ProfileManager.instance.ChallengeCompletedDeadisDead, "Profile.es3");
            ES3.Save("ChallengeCompletedBurlyenemies", ProfileManager.instance.ChallengeCompletedBurlyenemies, "Profile.es3");
            ES3.Save("ChallengeCompletedLongtournament", ProfileManager.instance.ChallengeCompletedLongtournament, "Profile.es3");
            ES3.Save("ChallengeCompletedNeedyEmperor", ProfileManager.instance.ChallengeCompletedNeedyEmperor, "Profile.es3");
            ES3.Save("ChallengeCompletedRandomskills", ProfileManager.instance.ChallengeCompletedRandomskills, "Profile.es3");
            ES3.Save("ChallengeCompletedSmallteam", ProfileManager.instance.ChallengeCompletedSmallteam, "Profile.es3");
            ES3.Save("ChallengeCompletedNodeaths", ProfileManager.instance.ChallengeCompletedNodeaths, "Profile.es3");
            ES3.Save("ChallengeCompletedNolosses", ProfileManager.instance.ChallengeCompletedNolosses, "Profile.es3");
            ES3.Save("ChallengeCompletedDeadisDeadEasy", ProfileManager.instance.ChallengeCompletedDeadisDeadEasy, "Profile.es3");
            ES3.Save("ChallengeCompletedBurlyenemiesEasy", ProfileManager.instance.ChallengeCompletedBurlyenemiesEasy, "Profile.es3");
            ES3.Save("ChallengeCompletedLongtournamentEasy", ProfileManager.instance.ChallengeCompletedLongtournamentEasy, "Profile.es3");
            ES3.Save("ChallengeCompletedNeedyEmperorEasy", ProfileManager.instance.ChallengeCompletedNeedyEmperorEasy, "Profile.es3");
            ES3.Save("ChallengeCompletedRandomskillsEasy", ProfileManager.instance.ChallengeCompletedRandomskillsEasy, "Profile.es3");
            ES3.Save("ChallengeCompletedSmallteamEasy", ProfileManager.instance.ChallengeCompletedSmallteamEasy, "Profile.es3");
            ES3.Save("ChallengeCompletedNodeathsEasy", ProfileManager.instance.ChallengeCompletedNodeathsEasy, "Profile.es3");
            ES3.Save("ChallengeCompletedNolossesEasy", ProfileManager.instance.ChallengeCompletedNolossesEasy, "Profile.es3");

            Debug.Log("---Saved profile data---");
        }
        catch (System.Exception e)
        {
            Debug.Log("EXCEPTION SaveManager:SaveProfile: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_saveproblem"), 3f);
            //Use logs to tell me what's wrong!!!
        }
    }
    // CHECKED 10. dec
    public void LoadProfile()  // Load preferences
    {
        try
        {
            // Without Profile.es3 InitializeProfile is called, whose body is empty, so
            // ProfileManager keeps whatever values it already holds.
            if (ES3.FileExists("Profile.es3"))
            {
                ProfileManager.instance.TotalGameWins = ES3.Load<int>("TotalGameWins", "Profile.es3", 0);
                ProfileManager.instance.GamesPlayed = ES3.Load<int>("GamesPlayed", "Profile.es3", 0);
                // GloryLevelUnlocked falls back to 1, while every other counter falls back to 0
                // and every challenge flag to false.
                ProfileManager.instance.GloryLevelUnlocked = ES3.Load<int>("GloryLevelUnlocked", "Profile.es3", 1);
                ProfileManager.instance.HighestEndlessScore = ES3.Load<int>("HighestEndlessScore", "Profile.es3", 0);
                ProfileManager.instance.ChallengeCompletedDeadisDead = ES3.Load<bool>("ChallengeCompletedDeadisDead", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedBurlyenemies = ES3.Load<bool>("ChallengeCompletedBurlyenemies", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedLongtournament = ES3.Load<bool>("ChallengeCompletedLongtournament", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedNeedyEmperor = ES3.Load<bool>("ChallengeCompletedNeedyEmperor", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedRandomskills = ES3.Load<bool>("ChallengeCompletedRandomskills", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedSmallteam = ES3.Load<bool>("ChallengeCompletedSmallteam", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedNodeaths = ES3.Load<bool>("ChallengeCompletedNodeaths", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedNolosses = ES3.Load<bool>("ChallengeCompletedNolosses", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedDeadisDeadEasy = ES3.Load<bool>("ChallengeCompletedDeadisDeadEasy", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedBurlyenemiesEasy = ES3.Load<bool>("ChallengeCompletedBurlyenemiesEasy", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedLongtournamentEasy = ES3.Load<bool>("ChallengeCompletedLongtournamentEasy", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedNeedyEmperorEasy = ES3.Load<bool>("ChallengeCompletedNeedyEmperorEasy", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedRandomskillsEasy = ES3.Load<bool>("ChallengeCompletedRandomskillsEasy", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedSmallteamEasy = ES3.Load<bool>("ChallengeCompletedSmallteamEasy", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedNodeathsEasy = ES3.Load<bool>("ChallengeCompletedNodeathsEasy", "Profile.es3", false);
                ProfileManager.instance.ChallengeCompletedNolossesEasy = ES3.Load<bool>("ChallengeCompletedNolossesEasy", "Profile.es3", false);

            }
            else
            {
                InitializeProfile();
            }
        }
        catch (System.Exception e)
        {
            // Unlike LoadPreferences, nothing is reset here: values read before the failing key
            // stay assigned, the rest keep their previous contents, and the localized save error
            // is shown.
            Debug.Log("EXCEPTION SaveManager:LoadProfile: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_saveproblem"), 3f);
        }
    }
    #endregion

    [Button]
    public void Testing()
    {
        foreach (var item in KeyBindingManager.keyDict)
        {
        }
    }

    #region DATA
    // CHECKED 10. dec
    [Button]
    public void Save(bool FullSave = true)  // Save game data as a new save file
    {
        // Run data uses ES3's default file and each ES3.Save updates one key, so a failure partway
        // leaves a mix of new and old values, which the catch only logs and reports.
        try
        {
            // Save progress data
            ES3.Save("Gold", ProgressManager.instance.Gold);
            ES3.Save("Team", ProgressManager.instance.Team);
            ES3.Save("EnemyTeam", ProgressManager.instance.EnemyTeam);
            ES3.Save("UnlockedSpecialEvents", ProgressManager.instance.UnlockedSpecialEvents);
            ES3.Save("NextEvent", ProgressManager.instance.NextEvent);
            ES3.Save("CompletedEvents", ProgressManager.instance.CompletedEvents);
            ES3.Save("DeadHeroes", ProgressManager.instance.DeadHeroes);
            ES3.Save("CurrentEvent", ProgressManager.instance.CurrentEvent);
            ES3.Save("CurrentEventAffectedCharacter", ProgressManager.instance.CurrentEventAffectedCharacter);

            // LoadComponent("ProgressManager") reads these keys with no fallback, so at least one
            // full save must have reached the file before that component can load.
            if (FullSave) // Save extra data only if wanted (might be removed in future, since and endless run doesn't need these anyway?)
            {
                ES3.Save("TotalWins", ProgressManager.instance.TotalWins);
                ES3.Save("ProgressionLevel", ProgressManager.instance.ProgressionLevel);
                ES3.Save("ProgressionLevelMax", ProgressManager.instance.ProgressionLevelMax);
                ES3.Save("ProgressionLevelWins", ProgressManager.instance.ProgressionLevelWins);
                ES3.Save("ProgressionLevelLosses", ProgressManager.instance.ProgressionLevelLosses);
                ES3.Save("ProgressionLevelMaxLosses", ProgressManager.instance.ProgressionLevelMaxLosses);
                ES3.Save("ProgressionLevelFightsRequired", ProgressManager.instance.ProgressionLevelFightsRequired);
                ES3.Save("ProgressionList", ProgressManager.instance.ProgressionList);
                ES3.Save("EnemyTeamName", ProgressManager.instance.EnemyTeamName);
                ES3.Save("HeroTeamName", ProgressManager.instance.HeroTeamName);
                ES3.Save("difficultyLevel", ProgressManager.instance.difficultyLevel);
                ES3.Save("EmpDesire", ProgressManager.instance.EmpDesire);
                ES3.Save("EmpDemand", ProgressManager.instance.EmpDemand);
                ES3.Save("EventLuckBonusDefault", ProgressManager.instance.EventLuckBonusDefault);
            }

            // Save town data
            ES3.Save("Roster", RosterManager.instance.Roster);
            ES3.Save("InventoryList", InventoryManager.instance.InventoryList);

            ES3.Save("Hero1Equipment", EquipmentManager.instance.Hero1Equipment);
            ES3.Save("Hero2Equipment", EquipmentManager.instance.Hero2Equipment);
            ES3.Save("Hero3Equipment", EquipmentManager.instance.Hero3Equipment);
            ES3.Save("Hero4Equipment", EquipmentManager.instance.Hero4Equipment);
            ES3.Save("Enemy1Equipment", EquipmentManager.instance.Enemy1Equipment);
            ES3.Save("Enemy2Equipment", EquipmentManager.instance.Enemy2Equipment);
            ES3.Save("Enemy3Equipment", EquipmentManager.instance.Enemy3Equipment);
            ES3.Save("Enemy4Equipment", EquipmentManager.instance.Enemy4Equipment);

            ES3.Save("RecruitableList", TownManager.instance.RecruitableList);
            ES3.Save("ShopList", TownManager.instance.ShopList);
            ES3.Save("EventStarted", TownManager.instance.EventStarted);

            // Save global variables
            ES3.Save("ChosenGameDifficulty", GlobalVariables.instance.ChosenGameDifficulty);

            // GloryLevel, endless mode and the eight challenge flags are the first values restored
            // on a load, by the GlobalVariables call Load makes itself.
            ES3.Save("GloryLevel", GlobalVariables.instance.GloryLevel);
            ES3.Save("EndlessModeActivated", GlobalVariables.instance.EndlessModeActivated);
            ES3.Save("ChallengeBurlyEnemies", GlobalVariables.instance.ChallengeBurlyEnemies);
            ES3.Save("ChallengeDeadIsDead", GlobalVariables.instance.ChallengeDeadIsDead);
            ES3.Save("ChallengeLongTournament", GlobalVariables.instance.ChallengeLongTournament);
            ES3.Save("ChallengeNeedyEmperor", GlobalVariables.instance.ChallengeNeedyEmperor);
            ES3.Save("ChallengeNoDeaths", GlobalVariables.instance.ChallengeNoDeaths);
            ES3.Save("ChallengeNoLosses", GlobalVariables.instance.ChallengeNoLosses);
            ES3.Save("ChallengeRandomSkills", GlobalVariables.instance.ChallengeRandomSkills);
            ES3.Save("ChallengeSmallTeam", GlobalVariables.instance.ChallengeSmallTeam);

            Debug.Log("---Saved run data---");
        }
        catch (System.Exception e)
        {
            Debug.Log("EXCEPTION SaveManager:Save: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message );
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_saveproblem"), 3f);
        }
    }

    // CHECKED 10. dec
    public void Load()  // Load the save state
    {

        try
        {
            // Only Data.es3 is checked; if it is absent nothing changes, no load screen appears
            // and LoadActive stays as it was.
            if (!ES3.FileExists("Data.es3"))
            {
                Debug.LogWarning("Trying to load data while it doesn't exist!");
                return;
            }

            // The cover is made opaque and input-blocking before the scene switch so the Town
            // scene is hidden and unclickable while its managers are being filled.
            LoadScreen.alpha = 1;
            LoadScreen.blocksRaycasts = true; // Block raycasts so the loader window is not affected by any buttons or anything.

            // The coroutine runs on this persistent object, so it survives the scene change; after
            // its one-second wait it polls ComponentsStillLoading, then removes 1.5 alpha per
            // second, about two thirds of a second from opaque to clear.
            StartCoroutine(FadeOutLoadScreen(1.5f)); // Fade out load screen after a couple of seconds, set to a value divided by three, since Town and Combat both require loading from the two scripts, and GlobalVariables most.

            // Destroy takes effect at the end of this frame, not at once, removing the object
            // named GameManager.
            Destroy(GameObject.Find("GameManager"));

            LoadActive = true;
            // After the GlobalVariables call below the count is 5; every further recognised
            // LoadComponent call, or one that throws, lowers it by one until FadeOutLoadScreen
            // sees zero.
            ComponentsStillLoading = 6; // 6 is how many components are in the town load
            // LoadScene completes on the next frame rather than at once, so the GlobalVariables
            // load just below runs in this frame against the GlobalVariables instance that already
            // exists.
            SceneManager.LoadScene("Town");
            LoadComponent("GlobalVariables");
        }
        catch (System.Exception e)
        {
            Debug.Log("EXCEPTION SaveManager:Load: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
            // Steps already done before a failure, such as the started fade or scene switch, are
            // not undone.
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_loadproblem"), 3f);
        }
    }

    // CHECKED 10. dec
    public void LoadComponent(string component)  // Load a specific component, can be ran as many times as wanted safely without causing issues, since components are decoupled from each other (unless I've made horrible code)
    {
        try
        {
            // A call after the count has reached zero still loads its component and pushes the
            // count below zero; it only logs a warning.
            if (ComponentsStillLoading <= 0) // this should NOT happen, under normal circumstances
                Debug.LogWarning("<color=red>TRYING TO LOAD EVEN THOUGH COMPONENTSSTILLOADING <= 0</color>");
            // Names are matched exactly, case included; each branch copies one manager's keys from
            // ES3's default file and then redraws or recalculates what depends on them.
            if (component == "ProgressManager") // Load progress manager variables
            {
                // None of these keys has a fallback, so a missing key throws and stops this
                // branch; fields assigned before it keep their new values, the rest keep old ones,
                // and the catch still counts the component.
                ProgressManager.instance.Gold = ES3.Load<int>("Gold");
                ProgressManager.instance.TotalWins = ES3.Load<int>("TotalWins");
                ProgressManager.instance.ProgressionLevel = ES3.Load<int>("ProgressionLevel");
                ProgressManager.instance.ProgressionLevelMax = ES3.Load<int>("ProgressionLevelMax");
                ProgressManager.instance.ProgressionLevelWins = ES3.Load<int>("ProgressionLevelWins");
                ProgressManager.instance.ProgressionLevelLosses = ES3.Load<int>("ProgressionLevelLosses");
                ProgressManager.instance.ProgressionLevelFightsRequired = ES3.Load<int>("ProgressionLevelFightsRequired");
                ProgressManager.instance.ProgressionLevelMaxLosses = ES3.Load<int>("ProgressionLevelMaxLosses");
                ProgressManager.instance.ProgressionList = ES3.Load<List<bool>>("ProgressionList");
                ProgressManager.instance.Team = ES3.Load<List<CharacterTemplate>>("Team");
                ProgressManager.instance.EnemyTeam = ES3.Load<List<CharacterTemplate>>("EnemyTeam");
                ProgressManager.instance.EnemyTeamName = ES3.Load<string>("EnemyTeamName");
                ProgressManager.instance.HeroTeamName = ES3.Load<string>("HeroTeamName");
                ProgressManager.instance.UnlockedSpecialEvents = ES3.Load<List<TownEvent>>("UnlockedSpecialEvents");
                ProgressManager.instance.difficultyLevel = ES3.Load<int>("difficultyLevel");
                ProgressManager.instance.NextEvent = ES3.Load<TownEvent>("NextEvent");
                ProgressManager.instance.CompletedEvents = ES3.Load<List<TownEvent>>("CompletedEvents");
                ProgressManager.instance.EmpDemand = ES3.Load<string>("EmpDemand");
                ProgressManager.instance.EmpDesire = ES3.Load<string>("EmpDesire");
                ProgressManager.instance.EventLuckBonusDefault = ES3.Load<int>("EventLuckBonusDefault");
                ProgressManager.instance.DeadHeroes = ES3.Load<List<CharacterTemplate>>("DeadHeroes");
                ProgressManager.instance.CurrentEvent = ES3.Load<TownEvent>("CurrentEvent");
                ProgressManager.instance.CurrentEventAffectedCharacter = ES3.Load<int>("CurrentEventAffectedCharacter");
            }
            else if (component == "RosterManager") // Load roster manager variables
            {
                RosterManager.instance.Roster = ES3.Load<List<CharacterTemplate>>("Roster");
                // The redraw runs after the list is replaced so the roster view shows the loaded
                // characters.
                RosterManager.instance.RedrawRoster();
            }
            else if (component == "InventoryManager") // Load inventory manager variables
            {
                InventoryManager.instance.InventoryList = ES3.Load<List<Item>>("InventoryList");
                InventoryManager.instance.RedrawInventory();
            }
            else if (component == "EquipmentManager") // Load equipment manager variables
            {
                // CreateLists runs before the lists are overwritten and RecalculateTeamModifiers
                // after, so modifiers are worked out from the loaded equipment.
                EquipmentManager.instance.CreateLists();
                EquipmentManager.instance.Hero1Equipment = ES3.Load<List<Equipment>>("Hero1Equipment");
                EquipmentManager.instance.Hero2Equipment = ES3.Load<List<Equipment>>("Hero2Equipment");
                EquipmentManager.instance.Hero3Equipment = ES3.Load<List<Equipment>>("Hero3Equipment");
                EquipmentManager.instance.Hero4Equipment = ES3.Load<List<Equipment>>("Hero4Equipment");
                EquipmentManager.instance.Enemy1Equipment = ES3.Load<List<Equipment>>("Enemy1Equipment");
                EquipmentManager.instance.Enemy2Equipment = ES3.Load<List<Equipment>>("Enemy2Equipment");
                EquipmentManager.instance.Enemy3Equipment = ES3.Load<List<Equipment>>("Enemy3Equipment");
                EquipmentManager.instance.Enemy4Equipment = ES3.Load<List<Equipment>>("Enemy4Equipment");
                EquipmentManager.instance.RecalculateTeamModifiers();
            }
            else if (component == "BattleProcessor" || component == "MapManager") // Nothing to load, only counted as loaded
            {
            }
            else if (component == "TownManager") // Load town manager variables
            {
                TownManager.instance.RecruitableList = ES3.Load<List<CharacterTemplate>>("RecruitableList");
                TownManager.instance.ShopList = ES3.Load<List<Item>>("ShopList");
                // EventStarted is the only run key here with a fallback: true when absent.
                TownManager.instance.EventStarted = ES3.Load<bool>("EventStarted", true);
                TownManager.instance.RedrawRecruits();
                TownManager.instance.RedrawShopItems();
                TownManager.instance.RedrawEmperorDemands();
            }
            else if (component == "GlobalVariables") // Load global variables
            {
                // Load calls this branch itself right after starting the Town scene, so these
                // values are restored before any other component.
                GlobalVariables.instance.ChosenGameDifficulty = ES3.Load<int>("ChosenGameDifficulty");

                GlobalVariables.instance.GloryLevel = ES3.Load<int>("GloryLevel");
                GlobalVariables.instance.EndlessModeActivated = ES3.Load<bool>("EndlessModeActivated");
                GlobalVariables.instance.ChallengeNeedyEmperor = ES3.Load<bool>("ChallengeNeedyEmperor");
                GlobalVariables.instance.ChallengeBurlyEnemies = ES3.Load<bool>("ChallengeBurlyEnemies");
                GlobalVariables.instance.ChallengeDeadIsDead = ES3.Load<bool>("ChallengeDeadIsDead");
                GlobalVariables.instance.ChallengeLongTournament = ES3.Load<bool>("ChallengeLongTournament");
                GlobalVariables.instance.ChallengeNoDeaths = ES3.Load<bool>("ChallengeNoDeaths");
                GlobalVariables.instance.ChallengeNoLosses = ES3.Load<bool>("ChallengeNoLosses");
                GlobalVariables.instance.ChallengeRandomSkills = ES3.Load<bool>("ChallengeRandomSkills");
                GlobalVariables.instance.ChallengeSmallTeam = ES3.Load<bool>("ChallengeSmallTeam");
            }
            else
            {
                // An unrecognised name is not counted, so it cannot stand in for one of the six
                // expected calls.
                Debug.LogWarning("<color=red>LOADCOMPONENT CALLED WITH INVALID PARAMETER</color>");
                return;
            }
            // Only recognised components reach this point. An invalid name returns above without
            // counting. A component whose load throws is counted in the catch below instead.
            ComponentsStillLoading--;
            // Example: Load sets 6, GlobalVariables takes it to 5, and five more counted calls
            // bring it to 0, turning LoadActive false and letting the fade begin.
            if (ComponentsStillLoading <= 0)
            {
                LoadActive = false;
            }
            Debug.Log("Component loaded: " + component + " (still loading: " + ComponentsStillLoading + ")");
        }
        catch (System.Exception e)
        {
            Debug.Log("EXCEPTION SaveManager:LoadComponent: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
            // Counted as done, so the load screen does not wait forever for a load that failed.
            ComponentsStillLoading--;
            if (ComponentsStillLoading <= 0)
            {
                LoadActive = false;
            }
        }
    }

    // CHECKED 10. dec
    public IEnumerator FadeOutLoadScreen(float speed)  // Smoothly fadeout the loading window, after checking that all components are loaded
    {
        if (FadeStarted == true) yield break; // If started twice for some reason (might cause hanging?)
        // Set before the first yield, so another start while this one is still waiting or fading
        // exits at once.
        FadeStarted = true;
        yield return new WaitForSeconds(1f);  // Make sure we're not fading too fast, before the load actually finishes


        // Polled once per frame; a count that never reaches zero keeps the cover opaque and
        // blocking input indefinitely.
        while (ComponentsStillLoading > 0)
        {
            yield return null;
        }



        while (LoadScreen.alpha > 0)
        {
            // Alpha drops by speed per second; with speed 1.5 at 60 frames per second each frame
            // removes 0.025, so about 40 frames take it from 1 to 0.
            LoadScreen.alpha -= Time.deltaTime * speed;
            yield return null;
        }


        // Equipment order is rechecked only after every expected component, EquipmentManager
        // included, has been counted.
        EquipmentManager.instance.RecheckEquipListOrder();

        LoadScreen.blocksRaycasts = false;// Unblock raycasts so the player can proceed with the game...
        // Cleared so the next Load can start a new fade.
        FadeStarted = false;

    }
    #endregion

    // CHECKED 10. dec
    public void DeleteSave()  // Delete save file (something not yet in use!)
    {
        // Only the run file is removed; Preferences.es3 and Profile.es3, high scores included,
        // stay, and a later Load finds no Data.es3 and returns after a warning.
        ES3.DeleteFile("Data.es3"); // Remove save data
    }

    #region Highscores
    // CHECKED 10. dec
    public void SaveFinalScore(List<string> Details, bool Endless)  // Saves the final score of a run (optionally to endless file, or tournament file)
    {
        // Details needs at least one element, the first holding the score as text; text that does
        // not parse leaves score at 0.
        int score = 0;
        int.TryParse(Details[0], out score);

        // The slot picks the key: 4 writes HighScoreEndless, 1 to 3 write HighScore1 to
        // HighScore3, and 0 writes nothing. The whole Details list is stored, and readers take the
        // score back from its first element.
        int slot = IsFinalScoreWorthy(score, Endless);

        if (slot == 4) // Endless
        {
            try
            {
                ES3.Save("HighScoreEndless", Details, "Profile.es3");
                Debug.Log("Final score saved (slot: " + slot + ",score: " + score + ")");
            }
            catch (System.Exception e)
            {
                Debug.Log("EXCEPTION SaveManager:SaveFinalScore: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
                UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_saveproblem"), 2f);
            }
        }
        else if (slot > 0) // Tournament
        {
            try
            {
                ES3.Save("HighScore" + slot, Details, "Profile.es3");
                Debug.Log("Final score saved (slot: " + slot + ",score: " + score + ")");
            }
            catch (System.Exception e)
            {
                Debug.Log("EXCEPTION SaveManager:SaveFinalScore: " + e.StackTrace + " ||| MESSAGE: ||| " + e.Message);
                UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_saveproblem"), 2f);
            }
        }
        // 0 = none
    }

    // CHECKED 10. dec
    public int IsFinalScoreWorthy(int score, bool Endless)  // Check if the score is worthy to be saved, if in endless values, only 4th slot is returned (the fourth slot is "Endless", not a tournament save)
    {
        // Endless runs are compared only with the stored endless score; tournament runs take a
        // free slot when fewer than three scores are stored, and otherwise replace the lowest
        // stored score if they beat it.
        List<int> CurrentScores = CheckCurrentScores(); // Get the list of current highscores
        int slotnum = 0; // Return value

        if (Endless == false)
        {
            // With a free slot the new score is kept whatever its value, even 0. The slot comes
            // from which keys exist: HighScore2 present gives 3, else HighScore1 present gives 2,
            // else 1.
            if (CurrentScores.Count < 3) // If not 3 items, there is at least one empty score slot, check what slots are free (two and zero items are handled in the same way, but three isn't)
            {
                if ((ES3.KeyExists("HighScore2", "Profile.es3")))
                {
                    slotnum = 3; // The empty slot is slot three!
                }
                else if ((ES3.KeyExists("HighScore1", "Profile.es3")))
                {
                    slotnum = 2; // The empty slot is slot two!
                }
                else
                {
                    slotnum = 1; // The empty slot is slot one!
                }
            }
            else
            {
                // Starting the minimum at the new score means only stored scores strictly below it
                // can be picked, and among equal lowest scores the first one wins because the
                // comparison is strict.
                int lowestscore = score; // lowest score is score to beat
                int normalcounter = 0;
                int resultslot = 0;
                // All three keys exist on this path, so a position 1 to 3 in CurrentScores is also
                // the HighScore key number. Example: stored 500, 300, 400 and new 350 gives slot
                // 2; new 300 finds nothing lower and returns 0.
                foreach (int item in CurrentScores) // check the lowestscore for each saved highscore
                {
                    normalcounter++;
                    if (item < lowestscore)
                    {
                        lowestscore = item; // check for lowest score
                        resultslot = normalcounter;
                    }
                }
                // True only if a stored score below the new one was found; otherwise lowestscore
                // still equals score and slotnum stays 0.
                if (lowestscore < score) // If the current score is bigger for the lowest save
                {
                    slotnum = resultslot; // then save to that save-slot!
                }
            }
        }
        else  // Endless checking
        {
            // A missing endless score reads as 0, so any positive endless score is saved, while a
            // tie with the stored one is not.
            if (CheckCurrentEndlessScore() < score)
            {
                slotnum = 4;
            }
        }
        Debug.Log("Save score to slot: " + slotnum);
        return slotnum;
    }
    // CHECKED 30.5.
    public List<int> CheckCurrentScores()  // Check the current high scores (0 if none)
    {
        // Scores come back in key order 1, 2, 3, skipping missing keys, so the list holds 0 to 3
        // values and a position matches its key number only when none is missing. Each entry is
        // the first string of the stored list parsed to int, or 0 if it does not parse.
        List<int> scores = new List<int>();
        int thisscore = 0;
        // Without Profile.es3 the list is empty, which IsFinalScoreWorthy treats as all tournament
        // slots free.
        if ((ES3.FileExists("Profile.es3")))
        {
            if ((ES3.KeyExists("HighScore1", "Profile.es3")))
            {
                int.TryParse(ES3.Load<List<string>>("HighScore1", "Profile.es3")[0], out thisscore);
                scores.Add(thisscore); thisscore = 0;
            }

            if ((ES3.KeyExists("HighScore2", "Profile.es3")))
            {
                int.TryParse(ES3.Load<List<string>>("HighScore2", "Profile.es3")[0], out thisscore);
                scores.Add(thisscore); thisscore = 0;
            }

            if ((ES3.KeyExists("HighScore3", "Profile.es3")))
            {
                int.TryParse(ES3.Load<List<string>>("HighScore3", "Profile.es3")[0], out thisscore);
                scores.Add(thisscore); thisscore = 0;
            }
        }
        return scores;
    }

    // CHECKED 10. dec
    public int CheckCurrentEndlessScore()  // Check the current high score (0 if none) for endless
    {
        // Stays 0 when the file or key is absent and when the stored first element does not parse
        // as a number.
        int score = 0;
        if ((ES3.FileExists("Profile.es3")))
        {
            if ((ES3.KeyExists("HighScoreEndless", "Profile.es3")))
            {
                int.TryParse(ES3.Load<List<string>>("HighScoreEndless", "Profile.es3")[0], out score);
            }
        }
        return score;
    }
    #endregion
}
