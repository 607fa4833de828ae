using UnityEngine;

/// <summary>
/// The player's profile (Profile.es3) and preferences (Preferences.es3) as SaveManager saves and
/// loads them. Kept across scenes. The starting values match SaveManager's load fallbacks, since
/// LoadProfile without a file leaves them as they are.
/// </summary>
public class ProfileManager : MonoBehaviour
{
    public static ProfileManager instance;

    // Purchase check for the expansion content. Nothing in the game sets it.
    public bool DLC;

    [Header("Profile")]
    public int TotalGameWins = 0;
    public int GamesPlayed = 0;
    public int GloryLevelUnlocked = 1;
    public int HighestEndlessScore = 0;

    public bool ChallengeCompletedDeadisDead;
    public bool ChallengeCompletedBurlyenemies;
    public bool ChallengeCompletedLongtournament;
    public bool ChallengeCompletedNeedyEmperor;
    public bool ChallengeCompletedRandomskills;
    public bool ChallengeCompletedSmallteam;
    public bool ChallengeCompletedNodeaths;
    public bool ChallengeCompletedNolosses;

    public bool ChallengeCompletedDeadisDeadEasy;
    public bool ChallengeCompletedBurlyenemiesEasy;
    public bool ChallengeCompletedLongtournamentEasy;
    public bool ChallengeCompletedNeedyEmperorEasy;
    public bool ChallengeCompletedRandomskillsEasy;
    public bool ChallengeCompletedSmallteamEasy;
    public bool ChallengeCompletedNodeathsEasy;
    public bool ChallengeCompletedNolossesEasy;

    [Header("Last chosen")]
    public int LatestGloryLevel = 0;
    public int LatestDifficulty = 2;
    public bool LatestEndlessActive = false;
    public string LatestTeamName = "";

    [Header("Options")]
    public int LatestResolution = 0;
    public int LatestFramerate = 2;
    public bool LatestVSync = true;
    public float LatestSoundVolume = 0.5f;
    public float LatestMusicVolume = 0.5f;
    public bool BloodEnabled = true;
    public bool ScreenShakeEnabled = true;
    public bool TurnIndicatorsEnabled = true;
    public bool SkipBattleIntro = false;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
        }
    }

    /// <summary>
    /// Counts the eight completed challenge flags of one difficulty: true counts the normal flags,
    /// false the easy (relaxed) ones, as ProgressManager.WinGame asks after an easy run with false
    /// and after a normal run with true.
    /// </summary>
    public int GetCompletedChallengesAmount(bool normal)
    {
        bool[] flags;
        if (normal)
        {
            flags = new bool[] { ChallengeCompletedDeadisDead, ChallengeCompletedBurlyenemies, ChallengeCompletedLongtournament, ChallengeCompletedNeedyEmperor,
                ChallengeCompletedRandomskills, ChallengeCompletedSmallteam, ChallengeCompletedNodeaths, ChallengeCompletedNolosses };
        }
        else
        {
            flags = new bool[] { ChallengeCompletedDeadisDeadEasy, ChallengeCompletedBurlyenemiesEasy, ChallengeCompletedLongtournamentEasy, ChallengeCompletedNeedyEmperorEasy,
                ChallengeCompletedRandomskillsEasy, ChallengeCompletedSmallteamEasy, ChallengeCompletedNodeathsEasy, ChallengeCompletedNolossesEasy };
        }

        int amount = 0;
        foreach (bool flag in flags)
        {
            if (flag)
            {
                amount++;
            }
        }
        return amount;
    }

    /// <summary>
    /// The highest glory level the player may choose.
    /// </summary>
    public int GetGloryUnlockLevel()
    {
        return GloryLevelUnlocked;
    }

    /// <summary>
    /// Unlocks the next glory level. ProgressManager calls it after a win at the highest unlocked
    /// level and saves the profile afterwards.
    /// </summary>
    public void IncreaseGloryUnlockLevel()
    {
        GloryLevelUnlocked++;
    }
}
