using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProgressManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and kept across scenes. Later copies destroy themselves and leave the
    /// field alone.
    /// </summary>
    public static ProgressManager instance;

    public int Gold;
    public int TotalWins;

    public int ProgressionLevel;
    public int ProgressionLevelMax;
    public int ProgressionLevelWins;
    public int ProgressionLevelLosses;
    public int ProgressionLevelFightsRequired;
    public int ProgressionLevelMaxLosses;

    public Transform InventoryPanel, MainMenuPanel, TeamPanel;

    public List<bool> ProgressionList = new List<bool>();

    [InlineEditor()]
    public List<CharacterTemplate> Team = new List<CharacterTemplate>();
    [InlineEditor()]
    public List<CharacterTemplate> EnemyTeam = new List<CharacterTemplate>();

    public string EnemyTeamName, HeroTeamName;

    public int difficultyLevel;

    public List<TownEvent> UnlockedSpecialEvents = new List<TownEvent>();
    public List<TownEvent> CompletedEvents = new List<TownEvent>();
    public TownEvent NextEvent;
    public TownEvent CurrentEvent;

    public int CurrentEventAffectedCharacter;

    public string EmpDesire, EmpDemand;

    public int EventLuckBonusTotal;
    public int EventLuckBonusDefault;
    public int EventLuckBonusFromPerks;

    public List<CharacterTemplate> DeadHeroes = new List<CharacterTemplate>();

    public Sprite LevelUp2, LevelUp3, LevelUp4, LevelUp5;

    private bool LoadStarted;
    public bool GameHasEnded;
    public bool FirstTimeDemands;
    public bool FirstTimeInjury;

    private void Awake()
    {
       
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
           
            // The object survives scene loads so campaign state carries between the town and
            // battle scenes.
            DontDestroyOnLoad(gameObject);


            // Pads Team with nulls up to TeamLimit before any load or new game, because slots are
            // addressed by index everywhere.
            FillTeamSlots();

            if (SaveManager.instance.LoadActive)
            {
                SaveManager.instance.LoadComponent("ProgressManager");
                // Loading restores difficultyLevel, but the derived ChangingVariables values are
                // not loaded, so they are rebuilt here.
                SetDifficulty(difficultyLevel);
            }
            else
            {
                StartNewGame();
            }
        }

    }
    
    void Start()
    {
      
    }

    public void StartNewGame()
    {
        AudioManager.instance.PlayMusic("Town");

        HeroTeamName = ChangingVariables.instance.HeroTeamNameTemp;

        // An empty name from the setup screen is replaced with a random team name.
        if (HeroTeamName == "")
        {
            HeroTeamName = DataTablesPersisting.instance.GetRandomTeamName();
        }

        ProgressionLevel = 1;
        ProgressionLevelMax = 5;
        ProgressionLevelWins = 0;
        ProgressionLevelLosses = 0;
        ProgressionLevelMaxLosses = 2;

        ProgressionLevelFightsRequired = 3;

        Gold = 300;

        //Always on for the new difficulty system
        ChangingVariables.instance.SevereInjuries = 0;
        
        // Endless mode ends the run on the first loss of a level, and 999 levels keeps the win
        // check from ever being reached.
        if (GlobalVariables.instance.EndlessModeActivated)
        {
            ProgressionLevelMaxLosses = 1;

            ProgressionLevelMax = 999;
        }

        if (GlobalVariables.instance.ChallengeNoLosses)
        {
            ProgressionLevelMaxLosses = 1;
        }

        //Gameplay with no challenges are now on normal difficulty
        if (GlobalVariables.instance.ChosenGameDifficulty == 1)
        {
            difficultyLevel = 2;
        }
        else if (GlobalVariables.instance.ChosenGameDifficulty == 2)
        {
            difficultyLevel = 3;
        }
        else
        {
            difficultyLevel = 3;
        }

        // Difficulty 2 on easy and 3 otherwise. Difficulty 1 is only reachable by calling
        // SetDifficulty directly.
        SetDifficulty(difficultyLevel);
    }

    public void ChangeGold(int amount)
    {
        Gold = Gold + amount;

        // Gold never goes negative. A spend larger than the balance just empties it.
        if (Gold < 0)
        {
            Gold = 0;
        }

        if (SceneManager.GetActiveScene().name == "Town")
        {
            TownManager.instance.UpdateGold();
        }
    }

    public int GetGold()
    {
        return Gold;
    }

    public bool CanAfford(int cost)
    {
        // Affordable when the cost equals the remaining gold, so a balance of 0 can still cover a
        // cost of 0.
        if (GetGold() - cost >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    //
    //Progression level
    //

    public void CheckProgressionStatus()
    {
        //Lose game if you reach the maximum amount of losses
        if (ProgressionLevelLosses >= ProgressionLevelMaxLosses)
        {
            LoseGame();
            return;
        }
        //Progress to the next level if you've done enough fights
        else if (ProgressionLevelWins + ProgressionLevelLosses >= ProgressionLevelFightsRequired)
        {
            // Counters reset on level-up, which the win checks below depend on: zero wins and
            // losses right after passing the last level.
            ProgressionLevel++;
            ProgressionLevelLosses = 0;
            ProgressionLevelWins = 0;

            // Difficulty rises by one each level, so level n plays at starting difficulty + n - 1.
            difficultyLevel++;
            SetDifficulty(difficultyLevel);

            //Add rewards
            if (ProgressionLevel == 2 && GlobalVariables.instance.EndlessModeActivated == false)
            {
                TownManager.instance.NewRewards.Add(I2.Loc.LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_levelup"), LevelUp2);
            }
            else if (ProgressionLevel == 3 && GlobalVariables.instance.EndlessModeActivated == false)
            {
                TownManager.instance.NewRewards.Add(I2.Loc.LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_levelup"), LevelUp3);
                ChangeGold(200);
                TownManager.instance.StoredInfoText = I2.Loc.LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_managermsg2");

                StartCoroutine(TownManager.instance.ShowInfo());
            }
            else if (ProgressionLevel == 4 && GlobalVariables.instance.EndlessModeActivated == false)
            {
                TownManager.instance.NewRewards.Add(I2.Loc.LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_levelup"), LevelUp4);

                //Special event "Emperor's Eye"
                NextEvent = DataTables.instance.GetSpecificSpecialEvent(1004);
            }
            else if (ProgressionLevel == 5 && GlobalVariables.instance.EndlessModeActivated == false)
            {
                TownManager.instance.NewRewards.Add(I2.Loc.LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_levelup"), LevelUp5);
                ChangeGold(400);
                TownManager.instance.StoredInfoText = I2.Loc.LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_managermsg3");

                StartCoroutine(TownManager.instance.ShowInfo());
            }
            else if (ProgressionLevel == 6 && GlobalVariables.instance.EndlessModeActivated == false)
            {
                //You may have been rewarded for winning, but the tournament isn't over yet
                //Join the "ring leader special event"
                NextEvent = DataTables.instance.GetSpecificSpecialEvent(1008);
            }
        }

        //Difficulty balance hack thing
        if (GlobalVariables.instance.EndlessModeActivated)
        {
            return;
        }

        //Check if you've WON
        if (ProgressionLevel > ProgressionLevelMax && ProgressionLevelWins == 0 && ProgressionLevelLosses == 0)
        {
            difficultyLevel++;
            SetDifficulty(difficultyLevel);
        }
        else if (ProgressionLevel > ProgressionLevelMax && ProgressionLevelWins > 0)
        {
            WinGame();
        }
        else if (ProgressionLevel > ProgressionLevelMax)
        {
            LoseGame();
        }
    }

    public void SetDifficulty(int level)
    {
        switch (level)
        {
            //Easiest difficulty, only for the first fight -- this difficulty isn't accessible in game
            case 1:
                ChangingVariables.instance.EnemyDifficulty = 1;
                ChangingVariables.instance.EnemyTeamSize = 1;
                ChangingVariables.instance.EnemyTeamRarity = 0;
                ChangingVariables.instance.EnemyTeamStatModifier = -0.1f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                // Integer division truncates these fractions. 12 / 10 gives 1, 24 / 10 gives 2, 36
                // / 10 gives 3, 70 / 10 gives 7, 118 / 10 gives 11, 134 / 10 gives 13 and 168 / 10
                // gives 16.
                ChangingVariables.instance.EnemyTeamRarityPoints = 12 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 1;
                break;
            case 2:
                ChangingVariables.instance.EnemyDifficulty = 1;
                ChangingVariables.instance.EnemyTeamSize = 2;
                ChangingVariables.instance.EnemyTeamRarity = 1;
                ChangingVariables.instance.EnemyTeamStatModifier = -0.05f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 24 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 3;
                break;
            case 3:
                ChangingVariables.instance.EnemyDifficulty = 2;
                ChangingVariables.instance.EnemyTeamSize = 2;
                ChangingVariables.instance.EnemyTeamRarity = 2;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.0f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 36 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 4;
                break;
            case 4:
                ChangingVariables.instance.EnemyDifficulty = 2;
                ChangingVariables.instance.EnemyTeamSize = 3;
                ChangingVariables.instance.EnemyTeamRarity = 3;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.05f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 70 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 11;
                break;
            case 5:
                ChangingVariables.instance.EnemyDifficulty = 3;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 4;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.1f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 118 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 18;
                break;
            case 6:
                ChangingVariables.instance.EnemyDifficulty = 3;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 5;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.15f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 134 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 26;
                break;
            case 7:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 7;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.2f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 168 / 10;
                // Integer division, so this is 32.
                ChangingVariables.instance.EnemyItemRarityPoints = 321 / 10;
                break;
            case 8:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 8;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.25f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 17;
                ChangingVariables.instance.EnemyItemRarityPoints = 43;
                break;
            case 9:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 9;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.3f;
                ChangingVariables.instance.EnemyTeamBossChance = 0;
                ChangingVariables.instance.EnemyTeamRarityPoints = 18;
                ChangingVariables.instance.EnemyItemRarityPoints = 45;
                break;
            case 10:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 10;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.35f;
                ChangingVariables.instance.EnemyTeamBossChance = 1;
                // 200 / 10 is 20, the same cap that CreateRarityList applies to character rarity.
                ChangingVariables.instance.EnemyTeamRarityPoints = 200 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 53;
                break;
            case 11:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 11;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.40f;
                ChangingVariables.instance.EnemyTeamBossChance = 2;
                ChangingVariables.instance.EnemyTeamRarityPoints = 200 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 56;
                break;
            case 12:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 12;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.50f;
                ChangingVariables.instance.EnemyTeamBossChance = 4;
                ChangingVariables.instance.EnemyTeamRarityPoints = 200 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 58;
                break;
            case 13:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 13;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.55f;
                ChangingVariables.instance.EnemyTeamBossChance = 6;
                ChangingVariables.instance.EnemyTeamRarityPoints = 200 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 60;
                break;
            case 14:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 14;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.60f;
                ChangingVariables.instance.EnemyTeamBossChance = 8;
                ChangingVariables.instance.EnemyTeamRarityPoints = 200 / 10;
                ChangingVariables.instance.EnemyItemRarityPoints = 60;
                break;
            case 15:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                ChangingVariables.instance.EnemyTeamRarity = 15;
                ChangingVariables.instance.EnemyTeamStatModifier = 0.70f;
                ChangingVariables.instance.EnemyTeamBossChance = 10;
                ChangingVariables.instance.EnemyTeamRarityPoints = 200/10; //MAX rarity points!
                ChangingVariables.instance.EnemyItemRarityPoints = 60; //MAX rarity points!
                break;
            default:
                ChangingVariables.instance.EnemyDifficulty = 4;
                ChangingVariables.instance.EnemyTeamSize = 4;
                // Beyond 15, levels scale linearly. Level 20 gives stat modifier 1.0 and boss
                // chance 5 + 10 = 15; odd levels truncate, so 17 gives 13.
                ChangingVariables.instance.EnemyTeamRarity = level;
                ChangingVariables.instance.EnemyTeamStatModifier = level * .05f;
                ChangingVariables.instance.EnemyTeamBossChance = 5 + (level / 2);
                ChangingVariables.instance.EnemyTeamRarityPoints = 200 / 10; //MAX rarity points!
                ChangingVariables.instance.EnemyItemRarityPoints = 60; //MAX rarity points!
                break;
        }

        // Glory adjustments add on top of the values just set, so they must run after the switch
        // each time or they would stack.
        GloryLevelAdjustment();

        // Runs after the glory adjustment, so the long tournament overrides the 4 fights set by
        // glory level 5.
        if (GlobalVariables.instance.ChallengeLongTournament)
        {
            ProgressionLevelFightsRequired = 5;
        }
    }

    //Glory level adjustments (must be called by the main function, since GloryLevelAdjustment is a function itself!)
    public void GloryLevelAdjustment()
    {
        if (GlobalVariables.instance.GloryLevel >= 1)
        {
            ChangingVariables.instance.SevereInjuries = 1;
        }

        if (GlobalVariables.instance.GloryLevel >= 2)
        {
            ChangingVariables.instance.EnemyDifficulty = 5;
        }

        //Addition 1
        if (GlobalVariables.instance.GloryLevel >= 3)
        {
            ChangingVariables.instance.EnemyTeamRarity += 1;
            ChangingVariables.instance.EnemyItemRarityPoints += 2;
        }

        //Addition 2
        if (GlobalVariables.instance.GloryLevel >= 4)
        {
            ChangingVariables.instance.EnemyTeamBossChance += 5;
        }

        //Losses
        if (GlobalVariables.instance.GloryLevel >= 5 && GlobalVariables.instance.EndlessModeActivated == false)
        {
            // Glory does not change fights required in endless mode. Nothing here resets the value
            // below glory 5, so the last value set stays until another rule changes it.
            ProgressionLevelFightsRequired = 4;
        }

        if (GlobalVariables.instance.GloryLevel >= 6)
        {
            ChangingVariables.instance.SevereInjuries = 2;
        }

        if (GlobalVariables.instance.GloryLevel >= 7)
        {
            ChangingVariables.instance.EnemyTeamStatModifier += 0.10f;
        }

        //Addition 2
        if (GlobalVariables.instance.GloryLevel >= 8)
        {
            ChangingVariables.instance.EnemyTeamRarity += 1;
            ChangingVariables.instance.EnemyItemRarityPoints += 2;
        }

        //Addition 3
        if (GlobalVariables.instance.GloryLevel >= 9)
        {
            ChangingVariables.instance.EnemyTeamBossChance += 5;
        }

        //Losses
        if (GlobalVariables.instance.GloryLevel >= 10 && GlobalVariables.instance.EndlessModeActivated == false)
        {
            ProgressionLevelFightsRequired = 5;
        }

        if (GlobalVariables.instance.GloryLevel >= 11)
        {
            ChangingVariables.instance.EnemyTeamSize += 1;
        }

        if (GlobalVariables.instance.GloryLevel >= 12)
        {
            ChangingVariables.instance.EnemyTeamStatModifier += 0.10f;
        }

        //Addition 1
        if (GlobalVariables.instance.GloryLevel >= 13)
        {
            ChangingVariables.instance.EnemyTeamRarity += 1;
            ChangingVariables.instance.EnemyItemRarityPoints += 2;
        }

        //Addition 2
        if (GlobalVariables.instance.GloryLevel >= 14)
        {
            ChangingVariables.instance.EnemyTeamBossChance += 5;
        }

        if (GlobalVariables.instance.GloryLevel >= 15)
        {
            ChangingVariables.instance.EnemyTeamSize += 1;
        }


        //Extra: ProgressionLevel scaling is moved here!
        if (GlobalVariables.instance.GloryLevel >= 16 && ProgressionLevel >= 2)
        {
            ChangingVariables.instance.EnemyTeamStatModifier += ((GlobalVariables.instance.GloryLevel - 15) * 0.10f);
            ChangingVariables.instance.EnemyTeamBossChance += ((GlobalVariables.instance.GloryLevel - 15) * 5) ;
        }
    }

    //
    //WinGame and LoseGame
    //

    public void LoseGame()
    {
        GameHasEnded = true;

        TownManager.instance.ShowGameEnd(false);
        // The save is removed before any endless record, so a lost run cannot be reloaded.
        SaveManager.instance.DeleteSave();

        // An endless score is submitted and saved only when it beats the stored best.
        if (GlobalVariables.instance.EndlessModeActivated && TotalWins > ProfileManager.instance.HighestEndlessScore)
        {
            ProfileManager.instance.HighestEndlessScore = TotalWins;
            SubmitFinalScore();
            SaveManager.instance.SaveProfile();
        }
    }

    public void WinGame()
    {
        // The win is counted first so the 5, 10 and 50 win achievements include this run.
        ProfileManager.instance.TotalGameWins++;
        GameHasEnded = true;

        //Achievement steam achievement
        SteamAchievements.instance.UnlockSteamAchievement("ACH_Win1");

        if (ProfileManager.instance.TotalGameWins >= 5)
        {
            SteamAchievements.instance.UnlockSteamAchievement("ACH_Win5");
        }

        if (ProfileManager.instance.TotalGameWins >= 10)
        {
            SteamAchievements.instance.UnlockSteamAchievement("ACH_Win10");
        }

        if (ProfileManager.instance.TotalGameWins >= 50)
        {
            SteamAchievements.instance.UnlockSteamAchievement("ACH_Win50");
        }

        //Check if we have a flawless victory
        if (!ProgressionList.Contains(false)) //True if its all true
        {
            SteamAchievements.instance.UnlockSteamAchievement("ACH_WinAllMatches");
        }

        //Check if we have combination achievements
        if (DeadHeroes.Count == 0)
        {
            SteamAchievements.instance.UnlockSteamAchievement("ACH_EmptyGraveyard");
        }
        else if (DeadHeroes.Count >= 10)
        {
            SteamAchievements.instance.UnlockSteamAchievement("ACH_FullGraveyard");
        }

        //Submit score
        SubmitFinalScore();

        // The next glory level unlocks only when the run was played at the highest unlocked level.
        if (GlobalVariables.instance.GloryLevel == ProfileManager.instance.GloryLevelUnlocked)
        {
            ProfileManager.instance.IncreaseGloryUnlockLevel();
        }

        //Save challenges after completion
        if (GlobalVariables.instance.ChosenGameDifficulty == 1)
        {
            if (GlobalVariables.instance.ChallengeDeadIsDead)
            {
                ProfileManager.instance.ChallengeCompletedDeadisDeadEasy = true;
            }
            if (GlobalVariables.instance.ChallengeLongTournament)
            {
                ProfileManager.instance.ChallengeCompletedLongtournamentEasy = true;
            }
            if (GlobalVariables.instance.ChallengeBurlyEnemies)
            {
                ProfileManager.instance.ChallengeCompletedBurlyenemiesEasy = true;
            }
            if (GlobalVariables.instance.ChallengeNeedyEmperor)
            {
                ProfileManager.instance.ChallengeCompletedNeedyEmperorEasy = true;
            }
            if (GlobalVariables.instance.ChallengeRandomSkills)
            {
                ProfileManager.instance.ChallengeCompletedRandomskillsEasy = true;
            }
            if (GlobalVariables.instance.ChallengeSmallTeam)
            {
                ProfileManager.instance.ChallengeCompletedSmallteamEasy = true;
            }
            if (GlobalVariables.instance.ChallengeNoDeaths)
            {
                ProfileManager.instance.ChallengeCompletedNodeathsEasy = true;
            }
            if (GlobalVariables.instance.ChallengeNoLosses)
            {
                ProfileManager.instance.ChallengeCompletedNolossesEasy = true;
            }

            //Custom quick function for checking the amount of challenges completed    
            if (ProfileManager.instance.GetCompletedChallengesAmount(false) == 8) //Returns how many challenges have been completed
            {
                SteamAchievements.instance.UnlockSteamAchievement("ACH_RelaxedChallengesCompleted");
            }

        }
        else
        {
            if (GlobalVariables.instance.ChallengeDeadIsDead)
            {
                ProfileManager.instance.ChallengeCompletedDeadisDead = true;
            }
            if (GlobalVariables.instance.ChallengeLongTournament)
            {
                ProfileManager.instance.ChallengeCompletedLongtournament = true;
            }
            if (GlobalVariables.instance.ChallengeBurlyEnemies)
            {
                ProfileManager.instance.ChallengeCompletedBurlyenemies = true;
            }
            if (GlobalVariables.instance.ChallengeNeedyEmperor)
            {
                ProfileManager.instance.ChallengeCompletedNeedyEmperor = true;
            }
            if (GlobalVariables.instance.ChallengeRandomSkills)
            {
                ProfileManager.instance.ChallengeCompletedRandomskills = true;
            }
            if (GlobalVariables.instance.ChallengeSmallTeam)
            {
                ProfileManager.instance.ChallengeCompletedSmallteam = true;
            }
            if (GlobalVariables.instance.ChallengeNoDeaths)
            {
                ProfileManager.instance.ChallengeCompletedNodeaths = true;
            }
            if (GlobalVariables.instance.ChallengeNoLosses)
            {
                ProfileManager.instance.ChallengeCompletedNolosses = true;
            }

            //Custom quick function for checking the amount of challenges completed    
            if (ProfileManager.instance.GetCompletedChallengesAmount(true) == 8) //Returns how many challenges have been completed
            {
                SteamAchievements.instance.UnlockSteamAchievement("ACH_NormalChallengesCompleted");
            }

        }

        //After we've done the achievement stuff, start the victory jingle animation
        StartCoroutine(TownManager.instance.VictoryAnimation());

        //Delete game data from save files, so the player can't "restart" their win
        SaveManager.instance.DeleteSave();
        SaveManager.instance.SaveProfile();
    }

    //
    //Teams
    //

    public void FillTeamSlots()
    {
       
        // If the team is already at or above TeamLimit, the count is zero or negative and nothing
        // is added.
        int emptyslots = GlobalVariables.instance.TeamLimit - Team.Count;
        for (int x = 0; x < emptyslots; x++)
        {
            Team.Add(null);
        }
    }

    public bool IsThereRoomInTeam()
    {
        if (GetTeamSize() < GlobalVariables.instance.TeamLimit)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public int GetTeamSize()
    {
        int amount = 0;
        foreach (CharacterTemplate C in Team)
        {
            if (C != null)
            {
                amount++;
            }
        }
        return amount;
    }

    /// <summary>
    /// Because 0 means "first empty slot", slot 0 cannot be chosen directly. Passing 0 when slot 0
    /// is empty fills that slot anyway.
    /// </summary>
    public void AddToTeam(CharacterTemplate Character, int spot = 0) //0 Means add it to the first empty spot, otherwise you get to choose
    {
        if (spot != 0)
        {
            if (Team[spot] != null)
            {
                Debug.Log("!!!This shouldn't happen: Team slot was already filled and now replaced. This is checked elsewhere (TeamDragHandler)");
            }
            Team[spot] = Character;
        }
        else
        {
            // If no slot is empty, spot ends at Team.Count and the equip list lookup below is
            // indexed past the filled slots.
            foreach (CharacterTemplate C in Team)
            {
                if (C == null)
                {
                    Team[spot] = Character; //This actually just fills the spot that you're currently looking at, which is always an empty spot

                    break;
                }
                else
                {
                    spot++;
                }
            }

        }

        // The gear list belongs to the slot index, not the character, so moving slots changes
        // which gear a hero wears.
        EquipmentManager.instance.AddGearModifiers(Character, EquipmentManager.instance.ListOfHeroEquipLists[spot]);

        Character.CharacterEquipList = EquipmentManager.instance.ListOfHeroEquipLists[spot];

        Character.UpdateHPMP();

        //Only update team bars if this is called from the town scene
        if (SceneManager.GetActiveScene().name == "Town")
        {
            TownManager.instance.RedrawTeamBars();
        }
    }

    public void RemoveFromTeam(CharacterTemplate Character)
    {
        int i = 0;
        // If Character is not in Team, i ends at Team.Count and the assignment below throws.
        foreach (CharacterTemplate C in Team)
        {
            if (C == Character)
            {
                break;
            }
            else
            {
                i++;
            }
        }
        // Later slots keep their indexes, which the slot-based equipment lists depend on.
        Team[i] = null; //Instead of removing from the team, we just mark it as null so that our team order is kept

        //Remove gear modifiers
        EquipmentManager.instance.RemoveGearModifiers(Character);

        Character.UpdateHPMP();

        //Only update team bars if this is called from the town scene
        if (SceneManager.GetActiveScene().name == "Town")
        {
            TownManager.instance.RedrawTeamBars();
        }

        // Cleared last, after RemoveGearModifiers and UpdateHPMP, which run while the list is
        // still set.
        Character.CharacterEquipList = null;
    }

    public void SwitchSlotsWithinTeam(CharacterTemplate DraggedCharacter, int movingtoslotindex)
    {
        int i = 0;
        foreach (CharacterTemplate C in Team)
        {
            if (C == DraggedCharacter)
            {
                break;
            }
            else
            {
                i++;
            }
        }

        //First, if fhere's something in the slot were we are going, move it to the slot where the thing was
        if (Team[movingtoslotindex] != null)
        {
            CharacterTemplate SwitchedCharacter = Team[movingtoslotindex];

            Team[i] = SwitchedCharacter;
        }
        else
        {
            Team[i] = null;
        }

        //Then, move our character itself
        Team[movingtoslotindex] = DraggedCharacter;

        //Update team bars visuals (should be last so that all lists are updated in time!)
        if (SceneManager.GetActiveScene().name == "Town")
        {
            TownManager.instance.RedrawTeamBars();
        }

        //Fix the equipment slots
        EquipmentManager.instance.RecheckEquipListOrder();

        //Also remember to recalculate the bonuses!
        EquipmentManager.instance.RecalculateTeamModifiers();
    }

    public CharacterTemplate GetRandomTeamMember()
    {
        //First check if the team is empty, so we avoid an endless loop
        if (GetTeamSize() == 0)
        {
            return null;
        }

        //We need to make a quickie version of the team list that contains no empty spots
        List<CharacterTemplate> quicklist = new List<CharacterTemplate>();
        foreach (CharacterTemplate C in Team)
        {
            if (C != null)
            {
                quicklist.Add(C);
            }
        }

        return(quicklist[UnityEngine.Random.Range(0, quicklist.Count)]);
    }

    //Debug
    public void DebugTest()
    {
       
    }

    //
    //Battle
    //

    public void GoToTown()
    {
        SceneManager.LoadScene("Town");
    }

    public float CalculateAudienceExcitedness()
    {
        float amount = 0;

        foreach (CharacterTemplate C in Team)
        {
            if (C != null)
            {
                amount += C.EstimateCharacterQuality();
            }
        }
        foreach (CharacterTemplate C in EnemyTeam)
        {
            if (C != null)
            {
                amount += C.EstimateCharacterQuality();
            }
        }

        amount = amount * 5;

        // Example: a combined quality of 10 gives 50, then 30 at level 1 and 60 from level 6 up.
        if (ProgressionLevel == 1)
        {
            amount = amount * 0.6f;
        }
        else if (ProgressionLevel == 2)
        {
            amount = amount * 0.7f;
        }
        else if (ProgressionLevel == 3)
        {
            amount = amount * 0.8f;
        }
        else if (ProgressionLevel == 4)
        {
            amount = amount * 0.9f;
        }
        else if (ProgressionLevel == 5)
        {
            amount = amount * 1.0f;
        }
        else if (ProgressionLevel >= 5)
        {
            amount = amount * 1.2f;
        }

        return amount;
    }

    public void StartFight()
    {
        // Every check before the save and scene load can abort the fight with a message, leaving
        // state untouched.
        if (GetTeamSize() <= 0)
        {
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_1unit"), 0.6f);
            return;
        }

        //Check for noduplicate rule
        if (GlobalVariables.instance.NoDuplicateRaceInTeam)
        {
            List<CharacterRace> templist = new List<CharacterRace>();

            foreach (CharacterTemplate C in Team)
            {
                if (C != null)
                {
                    if (!templist.Contains(C.Race))
                    {
                        templist.Add(C.Race);
                    }
                    else
                    {
                        UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_racelimit"), 0.6f);
                        return;
                    }
                }
            }
        }

        //Check for challneges that change the start of battle
        if (GlobalVariables.instance.ChallengeSmallTeam && GetTeamSize() > 3)
        {
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_3unit"), 0.6f);
            return;
        }

        //Fade out music
        AudioManager.instance.FadeOutMusic();

        // Saved before the random skill changes below, so a reload restores the skills from before
        // they were shuffled.
        SaveManager.instance.Save(true); //Always save when the player has seen their options before a fight

        //Activate any randomskill perks
        foreach (CharacterTemplate C in Team)
        {
            if (C != null)
            {
                // With the random skills challenge every hero is shuffled; otherwise only Amnesiac
                // holders are, once per such perk.
                if (GlobalVariables.instance.ChallengeRandomSkills)
                {
                    C.RandomizeSkills();
                }
                else
                {
                    //Activate random skill perk
                    foreach (Perk P in C.CharacterPerks)
                    {
                        if (P.name == "Amnesiac")
                        {
                            C.RandomizeSkills();
                        }
                    }
                }
            }
        }
        foreach (CharacterTemplate C in EnemyTeam)
        {
            if (C != null)
            {
                //Check if there are any special situations - unless its an amanesiac, we shouldn't have them
                foreach (Perk P in C.CharacterPerks)
                {
                    if (P.name == "Amnesiac")
                    {
                        Debug.Log("<color=red>!!!Enemy has Amnesiac!!!");
                    }
                }
            }
        }

        //Calculate team modifier and a pass it on via a static var in ProgressManager
        EquipmentManager.instance.RecalculateTeamModifiers();
        EquipmentManager.instance.RecalculateEnemyModifiers();

        AudioManager.instance.AudioEffect("ButtonClickSpecial");
        UIManager.instance.CloseAllTooltips(3);
        SceneManager.LoadScene("GladGBattle");
    }

    //
    //Character modifiers
    //

    public void PermanentlyKillUnit(CharacterTemplate Unit, bool DestroyGear = false, bool Retired = false)
    {
        
        if (Team.Contains(Unit))
        {
            Debug.Log("Killed: " + Unit);

            // Gear is looked up by team slot, so it must be destroyed before RemoveFromTeam clears
            // the slot.
            if (DestroyGear)
            {
                EquipmentManager.instance.DestroyUnitGear(Team.IndexOf(Unit));

                if (SceneManager.GetActiveScene().name == "Town")
                {
                    EquipmentManager.instance.RedrawGear();
                }
            }

            RemoveFromTeam(Unit);
        }
        if (RosterManager.instance.Roster.Contains(Unit))
        {
            Debug.Log("Killed: " + Unit);

            //We only have the option to destroy gear when a unit is in the team, lol
            RosterManager.instance.RemoveFromRoster(Unit);
        }

        // Retired units leave the team and roster but do not count toward the graveyard
        // achievements or the score penalty.
        if (!Retired)
        {
            DeadHeroes.Add(Unit);
        }
    }

    public List<int> CreateRarityList(int Amount, int TotalRarity, int variance, bool item = false)
    {
       

        if (TotalRarity < 0)
        {
            TotalRarity = 0;
        }
       
        

        // Keeps TotalRarity - variance from going below zero, so a low total can still be met.
        if (variance > TotalRarity)
        {
            variance = TotalRarity;
        }


        List<int> templist = new List<int>();
        // The average is taken before TotalRarity is capped at 20 or 60 below, so an uncapped
        // total still drives the per-entry range. Example: 36 over 3 entries gives 12, which the
        // clamps then limit to the top of the range. Amount of zero gives a float division result
        // that RoundToInt cannot turn into a meaningful value.
        int average = Mathf.RoundToInt((float)TotalRarity / (float)Amount);

        int tempRarityCount = -999;

        //Hackfix only
        int counter = 0;
        //Hackfix only
        int min = 1;
        int plus = 1;

        //Keep track of items and characters, adjust the rarity caps that way
        if (item)
        {
            min = 0;
            plus = 2;
            if (TotalRarity > 60)
            {
                TotalRarity = 60;
            }
        }
        else
        {
            if (TotalRarity > 20)
            {
                TotalRarity = 20;
            }
        }

        //Make a new number for each one, add 'em up - the prcess should then compare if they add up to the amount we've given it, and if they don't, restart and do it again
        while (tempRarityCount < TotalRarity - variance || tempRarityCount > TotalRarity)
        {
            tempRarityCount = 0;
            templist.Clear();
            for (int i = 0; i < Amount; i++)
            {
                // Upper bound of Random.Range(int, int) is exclusive, so for characters R falls in
                // [max(average-1,1)..5] capped at 5; for items min is 0 and the lower bound drops
                // by 2. With average 3 a character rolls 2..4.
                int R = UnityEngine.Random.Range(Mathf.Clamp(average - plus, min, 5), Mathf.Clamp(average + 2, min, 6));

                tempRarityCount = tempRarityCount + R;
                templist.Add(R);
            }

            //Hackfix only
            counter++;
            // After 31 failed rolls every entry is set to the rounded average, so the sum may then
            // fall outside the target window.
            if (counter > 30)
            {               
                templist.Clear();
                for (int i = 0; i < Amount; i++)
                {
                    templist.Add(average);
                    
                }

                break;
            }
            
        }

        return templist;
    }

    public void CreateEnemyTeam(int initRarity = 0, int unitRarityPoints = 12, int itemRarityPoints = 36)
    {
       

        //Clear old team and equipment
        EnemyTeam.Clear();
        EquipmentManager.instance.ClearEnemyGear();

        //Creating the name
        EnemyTeamName = DataTablesPersisting.instance.GetRandomTeamName();

        //Used to check for duplicate races
        List<CharacterRace> races = new List<CharacterRace>();

        // Clamped to 1..4 because ListOfEnemyEquipLists is indexed by Counter below, even when
        // glory levels raise EnemyTeamSize past 4.
        int teamAmount = Mathf.Clamp(ChangingVariables.instance.EnemyTeamSize, 1, 4);

        //Checking for  easier tournaments
        if (ProgressionList.Count == 0) //Check if its the first fight since you can't get any others before that
        {
            // Integer division truncates, so 12 / 4 gives 3 and 13 / 4 also gives 3.
            unitRarityPoints /= teamAmount;
            itemRarityPoints /= teamAmount;
            teamAmount = 1;
        }

        int Counter = 0;

        foreach (int Rarity in CreateRarityList(teamAmount, unitRarityPoints, 2, false))
        {
            CharacterTemplate C;
            // Rolled once per slot outside the loop, so rerolls for duplicate races keep the same
            // boss-or-not outcome.
            int chance = UnityEngine.Random.Range(0, 100);
            //Generate new character until it doesn't have a race that is already in the team
            do
            {
                // Once the final level is passed with no wins yet, the first enemy is always a
                // boss; the later ones use the normal boss chance.
                if (ProgressionLevel > ProgressionLevelMax && ProgressionLevelWins == 0 && Counter == 0)
                {
                    //Check if you've entirely beaten the game, if so we forcefully create a boss chanllenge right off the bat
                    C = Instantiate(DataTables.instance.GetRandomBoss());
                }
                else if (chance < ChangingVariables.instance.EnemyTeamBossChance)
                {                 
                    C = Instantiate(DataTables.instance.GetRandomBoss());
                }
                else
                {
                    C = Instantiate(DataTables.instance.GetRandomCharacter());
                }
            } while (GlobalVariables.instance.NoDuplicateRaceInTeam && races.Contains(C.Race));

            races.Add(C.Race);

            //Initialize it
            C.Initialize(Rarity, true, 0, 5, ChangingVariables.instance.EnemyTeamStatModifier);

            //Add it to your team
            EnemyTeam.Add(C);

            //Change its equipment list
            C.CharacterEquipList = EquipmentManager.instance.ListOfEnemyEquipLists[Counter];

            Counter++;
        }

        // Skills go on before gear and perks. The enemy modifiers are then recalculated, and the
        // skill and perk lists are rebuilt only after all three steps.
        SkillUpEnemyTeam(initRarity);

        DressUpEnemyTeam(itemRarityPoints);

        PerkUpEnemyTeam(initRarity);

        //Calculate team modifier and a pass it on via a static var in ProgressManager
        EquipmentManager.instance.RecalculateEnemyModifiers();

        foreach (CharacterTemplate C in EnemyTeam)
        {
            C.CreateListOfCharacterPerks();
            C.CreateListOfCharacterSkills();
        }
    }

    public void DressUpEnemyTeam(int rarityPoints)
    {
        // Enemy gear slots are addressed from 1 here, while the enemy equip lists in
        // CreateEnemyTeam are indexed from 0.
        int Index = 1;
        // Three gear slots per enemy, read in weapon, chest, accessory order below, so the rarity
        // list must have exactly 3 entries per enemy.
        int totalLength = 3 * EnemyTeam.Count;

        var rarityList = CreateRarityList(totalLength, rarityPoints, 4, true);

        int rarityListIndex = 0;
        foreach (CharacterTemplate C in EnemyTeam)
        {
            //You can give an enemy a bunch of zero-rarity items now, that makes it so that enemies won't always give out weapon/chest/accessory
            if (rarityList[rarityListIndex] > 0) { DressUpCharacter(C, Index, EquipmentSlot.Weapon, C.RaceMainType, rarityList[rarityListIndex]); }
            rarityListIndex++;
            if (rarityList[rarityListIndex] > 0) { DressUpCharacter(C, Index, EquipmentSlot.Chest, C.RaceMainType, rarityList[rarityListIndex]); }
            rarityListIndex++;
            if (rarityList[rarityListIndex] > 0) { DressUpCharacter(C, Index, EquipmentSlot.Accessory, C.RaceMainType, rarityList[rarityListIndex]); }
            rarityListIndex++;

            Index++;
        }  
    }

    public void DressUpCharacter(CharacterTemplate EnemyChar, int Enemyindex, EquipmentSlot slot, classType type = classType.Balanced, int rarity = 3)
    {
        bool EquipmentHasToBeAIFriendly = false;

        //Some equipment have the ability to replace the channeling skill - we need to check a few things
        if (UnityEngine.Random.Range(0, 100) < difficultyLevel * 5) //2 m 10%, 3 m 15%, 4 m 20%, 5 m 25%
        {
            //Mages get their own channel, warriors their own rage
            if (EnemyChar.STR.GetValue() >= EnemyChar.WIS.GetValue())
            {
                type = classType.Warrior;
            }
            else
            {
                type = classType.Mage;
            }
            EquipmentHasToBeAIFriendly = true;
        }       

        //Get it, initialize it, change its name
        //We must make it here and now so we don't alter the master list of items with changes!
        Equipment tempequipment = Instantiate(DataTables.instance.GetRandomEquipment(slot, type, EquipmentHasToBeAIFriendly));               
        tempequipment.Initialize(rarity);

        //As a final check, we make sure the equipment actually has AI friendly equipment - some equipment never rolled non-AI friendly effects, 
        //so we won't have to do this check later
        tempequipment = EnsureAIhasAIfriendlyequipment(tempequipment, type);
      
        EquipmentManager.instance.AddEnemyGear(Enemyindex, tempequipment);      
    }

    //This function makes sure that an item we get that is about to get put on an enemy actually gives them a non-AI skill
    public Equipment EnsureAIhasAIfriendlyequipment(Equipment equipment, classType type)
    {
        //The item we got DOESN'T give a skill or effect that the AI can use
        if (equipment.givesSkill != null)
        {
            if (equipment.givesSkill.AIfriendly == false)
            {
                //We just randomly grab an AI friendly item of the same type we've already got
                equipment.givesSkill = DataTables.instance.GetRandomSkill(0, 0, true, type, true, false, false);
            }
        }

        return equipment;
    }

    public void PerkUpEnemyTeam(int level = 0)
    {
        //Didn't include the behemoth type in EnemyTeamPerks since race-specific behemoths are OP, we use these extra points to add one instead
        int extrapoints = level * 6;
       

        foreach (CharacterTemplate C in EnemyTeam)
        {
            //Get random intenal number
            int I = UnityEngine.Random.Range(0, 100);

            //Check how many perks the character has
            int howmany = C.HowManyPerks();

            int perksToAdd;

            if (I < 5 + extrapoints) //be a behemoth
            {

                // Clamp keeps the total at four perks or fewer; a character already holding four
                // gets none.
                perksToAdd = Mathf.Clamp(2, 0, 4 - howmany); //We want to make sure that the character will have 4 slots, so we get the number of slots for perks, and subtract the amount of current skills on the character, then clamp it to not get a negative answer       
            }
            else if (I < 15 + extrapoints) //get a perk 
            {

                perksToAdd = Mathf.Clamp(1, 0, 4 - howmany); //We want to make sure that the character will have 4 slots, so we get the number of slots for perks, and subtract the amount of current skills on the character, then clamp it to not get a negative answer

            }
            else
            {
                perksToAdd = 0;
            }
            for (int i = 0; i < perksToAdd; i++)
            {
                PerkUpEnemyCharacter(C, level);
            }
        }
    }

    public void PerkUpEnemyCharacter(CharacterTemplate Character, int level = 0)
    {
        //Get random perk
        int limit = 0;
        do
        {
            Perk P = DataTables.instance.GetRandomPerk(level * 5, 0, true);

            if (!Character.DoesCharHavePerk(P))
            {

                //Initialize it
                Character.LearnPerk(P);

                break;
            }
            // Gives up after 50 draws that are all already known, so a character may get no new
            // perk.
            limit++;
        } while (limit != 50);
    }

    public void SkillUpEnemyTeam(int level = 0)
    {
        int extrapoints = level * 6;
       
        foreach (CharacterTemplate C in EnemyTeam)
        {
            C.CreateListOfCharacterSkills();

            //Get random intenal number
            int I = UnityEngine.Random.Range(0, 100);

            int skillsToAdd;
            // Level 0 never rolls three skills. At level 0 the odds are 10% for two, 20% for one
            // and 70% for none.
            if (I < extrapoints) //by having 3 skills
            {

                skillsToAdd = Mathf.Clamp(3, 0, 4 - C.HowManySkills()); //We want to make sure that the character will have 4 slots, so we get the number of slots for skills, and subtract the amount of current skills on the character, then clamp it to not get a negative answer
            }
            else if (I < 10 + extrapoints) //by having 2 skills
            {

                skillsToAdd = Mathf.Clamp(2, 0, 4 - C.HowManySkills());
            }
            else if (I < 30 + extrapoints) //by having 1 skill
            {

                skillsToAdd = Mathf.Clamp(1, 0, 4 - C.HowManySkills()); 
            }
            else //otherwise have none
            {
                skillsToAdd = 0;
            }

            for (int i = 0; i < skillsToAdd; i++)
            {
                SkillUpEnemyCharacter(C, level);
            }
        }
    }

    public void SkillUpEnemyCharacter(CharacterTemplate Character, int level = 0)
    {
        bool EquipmentHasToBeAIFriendly = false;
        classType type = Character.RaceMainType;

        //Some equipment have the ability to replace the channeling skill - we need to check a few things
        if (UnityEngine.Random.Range(0, 100) < difficultyLevel * 5) //2 m 10%, 3 m 15%, 4 m 20%, 5 m 25%
        {
            //Mages get their own channel, warriors their own rage
            if (Character.STR.GetValue() >= Character.WIS.GetValue())
            {
                type = classType.Warrior;
            }
            else
            {
                type = classType.Mage;
            }
            EquipmentHasToBeAIFriendly = true;
        }
       
        int limit = 0;

        do
        {
            //Hackfix only
            if (limit == 3) //After failing 3 times we have reach an unreasonable depth (4 failrs)
            {
                level = 0;
            }

            //Also important to check for if we're the first fight, in which case AoE is banned
            bool AoEsAllowed = true;
            // Progression levels 1 and 2 never give enemies area skills.
            if (ProgressionLevel == 1 || ProgressionLevel == 2)
            {
                AoEsAllowed = false;
            }


            //Get random skill
            Skill S = DataTables.instance.GetRandomSkill(level * 4, 0, true, type, AoEsAllowed, EquipmentHasToBeAIFriendly, EquipmentHasToBeAIFriendly);

            if (!Character.DoesCharHaveSkill(S))
            {
                //Initialize it
                Character.LearnSkill(S);

                break;
            }

            limit++;
        } while (limit != 50);


        //Hackfix only
        if (limit == 50)
        {
            Debug.Log("!!!ProgressManager SkillUp counter over limit!!!");
        }      
    }

    //
    //Misc
    //


    public void CreateEmperorDemands()
    {
       
        //No need to create anything if its the first tournmanet and the challenge isn't active
        if (ProgressionLevel == 1 && !GlobalVariables.instance.ChallengeNeedyEmperor)
        {
            return;
        }

        //Check if we show a demand - the emperor wants you to perform a certain way
        //We also have two specific challenges that change the chances of a demand/desire

        int I = UnityEngine.Random.Range(0, 100);

        //Check if we force demand
        if (GlobalVariables.instance.ChallengeNeedyEmperor) //This challenge forces all emperor demands and desires
        {
            // -1 is below any chance of 0 or more, so the demand is always made.
            I = -1;
        }

        if (I < GlobalVariables.instance.EmperorDemandChance) //-1 because ChallengeNeedyEmperor will result in -1, any other result is larger than zero and over the current chance in any case
        {
            //Show demand
            EmpDemand = DataTables.instance.GetRandomEmperorDemand();
            string locTerm = "DEMAND/DEMAND_" + EmpDemand;
            TownManager.instance.EmperorDemand.SetText(I2.Loc.LocalizationManager.GetTranslation(locTerm));
            TownManager.instance.EmperorDemandTooltip.type = EmpDemand;
        }
        else
        {
            // NODEMAND and NODESIRE mark "none" so that achievement checks never read an unset
            // value as a real demand.
            EmpDemand = "NODEMAND"; //We use this so we can check for achievements; leaving it at an empty string seems liable to cause a problem by accident, where EmpDemand is 0 since we didn't set it before, and is mistakengly interpreted as fulfilling a demand
            //Show demand
            TownManager.instance.EmperorDemand.SetText("---");
            TownManager.instance.EmperorDemandTooltip.type = EmpDemand;
        }

        //Check if we show a desire - the emperor wants you to win or lose, or you may get a slight gold bonus for doing exactly as he demands the entire fight
        I = UnityEngine.Random.Range(0, 100);
        if (GlobalVariables.instance.ChallengeNeedyEmperor) //See above
        {
            I = -1;
        }
        if (I < GlobalVariables.instance.EmperorDesireChance)
        {
            //Show desire
            EmpDesire = DataTables.instance.GetRandomEmperorDesire();


            //Compatibility checks
            if (EmpDemand == "Flawless win" && EmpDesire == "Even match")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Snail pace" && EmpDesire == "Sprinting")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Clean fight" && EmpDesire == "Carnage")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Slow burn" && EmpDesire == "Quick knockout")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Fast match" && EmpDesire == "Long match")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Ordinary hits" && EmpDesire == "Overkill")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Melee knockouts" && EmpDesire == "Assisted flight")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Honest fight" && EmpDesire == "Ailments")
            {
                EmpDesire = "NODESIRE";
            }
            else if (EmpDemand == "Fair fight" && EmpDesire == "Enhancements")
            {
                EmpDesire = "NODESIRE";
            }

            if (EmpDesire == "NODESIRE") //We ran into a conflict, or got a random result of NODESIRE
            {
                TownManager.instance.EmperorDesire.SetText("---");
            }
            else
            {
                string locTerm = "DESIRE/DESIRE_" + EmpDesire;
                TownManager.instance.EmperorDesire.SetText(I2.Loc.LocalizationManager.GetTranslation(locTerm));
            }

            TownManager.instance.EmperorDesireTooltip.type = EmpDesire;
        }
        else
        {
            EmpDesire = "NODESIRE"; //See above
            //Don't show desire
            TownManager.instance.EmperorDesire.SetText("---");
            TownManager.instance.EmperorDesireTooltip.type = EmpDesire;
        }

        //Show a demand notification if its the first time you play the game
        if (FirstTimeDemands == false)
        {
            // The one-time notice shows only for profiles with no wins yet, and only when a demand
            // or desire was actually made.
            if (ProfileManager.instance.TotalGameWins == 0)
            {
                if (EmpDemand != "NODEMAND" || EmpDesire != "NODESIRE")
                {
                    TownManager.instance.ShowDemandNotification = true;
                    FirstTimeDemands = true;
                }
            }
        }
    }

    public void ReduceInjuryCountForAll()
    {
        //Team units:
        foreach (CharacterTemplate C in Team)
        {
            if (C != null)
            {
                // Injury counts stop at zero.
                if (C.InjuryCount > 0)
                {
                    C.InjuryCount--;
                }
            }
        }

        //Reserve units:
        foreach (CharacterTemplate C in RosterManager.instance.Roster)
        {
            if (C.InjuryCount > 0)
            {
                C.InjuryCount--;
            }
        }
    }

    public void ReCheckLuckBonus()
    {
        // Reset before summing so repeated calls do not stack. Both the primary and the secondary
        // Luck effects count.
        EventLuckBonusFromPerks = 0;

        //Team units:
        foreach (CharacterTemplate C in Team)
        {
            if (C != null)
            {
                foreach (Perk P in C.CharacterPerks)
                {
                    if (P.PrimaryEffect == "Luck")
                    {
                        EventLuckBonusFromPerks += P.PrimaryEffectValue;
                    }
                    if (P.SecondaryEffect == "Luck")
                    {
                        EventLuckBonusFromPerks += P.SecondaryEffectValue;
                    }
                }
            }
        }

        EventLuckBonusTotal = EventLuckBonusFromPerks + EventLuckBonusDefault;
    }

    //Save system - final score
    [Button("SubmitFinalScore")]
    public void SubmitFinalScore()
    {
        //Must be calculated
        int score = CalculateFinalScore(GlobalVariables.instance.EndlessModeActivated);
        List<string> finalscoreinfo = new List<string>();

        //Score
        finalscoreinfo.Add(score.ToString());

        //Team name
        finalscoreinfo.Add(HeroTeamName);

        //Team members
        foreach(CharacterTemplate C in Team)
        {
            if (C != null)
            {
                //Name
                finalscoreinfo.Add(C.Charname);

                //Race TYPE
                finalscoreinfo.Add(C.Race.ToString());
            }           
        }

        SaveManager.instance.SaveFinalScore(finalscoreinfo, GlobalVariables.instance.EndlessModeActivated);
    }

    public int CalculateFinalScore(bool Endless)
    {
        int score = 0;
        //Endless mode is different
        if (Endless)
        {
            score = TotalWins;

            // The endless score is the total win count; the achievement unlocks at 42.
            if (score >= 42)
            {
                SteamAchievements.instance.UnlockSteamAchievement("ACH_Endless42Wins");
            }
        }
        else
        {
            //GLOBAL SCORE:

            //Gold
            score += GetGold() / 100;

            //Progression
            //Easy mode +10/per ---------------------- Normal +10/per
            foreach (bool B in ProgressionList)
            {
                if (B == true)
                {
                    score += 10;
                }
            }

            //Kills
            foreach (CharacterTemplate C in Team)
            {
                if (C == null) { continue; }

                score += C.KillCount; //Normal -------------- Easy / 4
            }

            //Legendaries
            //Inventory
            foreach (Item I in InventoryManager.instance.InventoryList)
            {
                if (I != null)
                {
                    if (I.itemRarity == Rarity.Legendary)
                    {
                        score += 2; //Normal------------ Easy x2
                    }
                }
            }
            //Team
            foreach (Equipment E in EquipmentManager.instance.Hero1Equipment)
            {
                if (E != null)
                {
                    if (E.itemRarity == Rarity.Legendary)
                    {
                        score += 2; //Normal------------ Easy x2
                    }
                }
            }
            foreach (Equipment E in EquipmentManager.instance.Hero2Equipment)
            {
                if (E != null)
                {
                    if (E.itemRarity == Rarity.Legendary)
                    {
                        score += 2; //Normal------------ Easy x2
                    }
                }
            }
            foreach (Equipment E in EquipmentManager.instance.Hero3Equipment)
            {
                if (E != null)
                {
                    if (E.itemRarity == Rarity.Legendary)
                    {
                        score += 2; //Normal------------ Easy x2
                    }
                }
            }
            foreach (Equipment E in EquipmentManager.instance.Hero4Equipment)
            {
                if (E != null)
                {
                    if (E.itemRarity == Rarity.Legendary)
                    {
                        score += 2; //Normal------------ Easy x2
                    }
                }
            }
            //Reserve
            foreach (CharacterTemplate C in RosterManager.instance.Roster) //Victory bonus
            {
                if (C != null)
                {
                    score += 2; //Normal ------------ Easy x2                 
                }
            }

            //Deaths (are a negative, so this is the opposite of the other score counting)
            foreach (CharacterTemplate C in DeadHeroes)
            {
                if (C != null)
                {
                    score -= 2; //Normal ------------ Easy / 2 
                }
            }

            //Difficulty modifier and extra challenge modifiers
            if (GlobalVariables.instance.ChosenGameDifficulty == 1)
            {
                score *= 6;
            }
            else
            {
                score *= 8;
            }

            //challenges extra modifer - each challenge adds 10% to the score total, glorylevels also add 10%
            float challengesExtra = 1 + (GlobalVariables.instance.CountChallenges() * 0.10f) + (GlobalVariables.instance.GloryLevel * 0.10f);
            score = Mathf.RoundToInt(score * challengesExtra);
        }

        Debug.Log("Final score: " + score);

        return score;
    }
}
