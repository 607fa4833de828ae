/*
 * Holds run-wide settings and challenge flags in a singleton that persists across scene loads. It
 * also turns the enabled challenges and the glory level into rich-text description lists. The
 * fields are set from outside this class; the methods only read them.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GlobalVariables : MonoBehaviour {
	
	public static GlobalVariables instance;

	/// <summary>
	/// The integer fields below are read by other game systems; nothing in this class reads them.
	/// </summary>
	public int ChosenGameDifficulty;
	public int GloryLevel;

	public bool EndlessModeActivated;
	public bool ChallengeNoDeaths;
	public bool ChallengeNoLosses;
	public bool ChallengeDeadIsDead;
	public bool ChallengeNeedyEmperor;
	public bool ChallengeLongTournament;
	public bool ChallengeSmallTeam;
	public bool ChallengeRandomSkills;
	public bool ChallengeBurlyEnemies;

	public int TeamLimit;
	public int StatgainFromTitle;

	public int SkillRarityNewRecruitLevel3;
	public int SkillRarityNewRecruitLevel2;
	public int SkillRarityRewardBonus;

	public int PerkRarityNewRecruitLevel3;
	public int PerkRarityNewRecruitLevel2;
	public int PerkRarityRewardBonus;

	public int EquipmentRarityLegendary;
	public int EquipmentRarityEpic;
	public int EquipmentRarityRare;
	public int EquipmentRarityUncommon;

	public int CharacterRarityLegendary;
	public int CharacterRarityEpic;
	public int CharacterRarityRare;
	public int CharacterRarityUncommon;

	public int rewardCharacterChance;
	public int rewardEquipmentChance;
	public int rewardItemChance;

	public float ShopItemVariance;

	public int RecruitSkillMainTypeChance;

	public bool MagesAlwaysHaveSpell;
	
	public int RosterMaxSize;
	public int InventoryMaxSize;

	public bool BattlePityDamage;
	public bool GroupBattleRewards;
	public bool SameRarityBattleRewards;
	public bool FirstBlood;
	public bool StatgainForDead;
	public bool NoDuplicateRaceInTeam;
	public bool RandomizeCDAtStart;

	public int EmperorDemandChance; // %
	public int EmperorDesireChance; // %
	
	public LocalizationParamsManager PluralHelper;

	/// <summary>
	/// A duplicate destroys itself and returns before DontDestroyOnLoad, so only the first instance
	/// survives scene loads.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		DontDestroyOnLoad(transform.gameObject);
	}

	/// <summary>
	/// Counts the eight Challenge flags that are set; EndlessModeActivated is not a challenge and
	/// is never counted.
	/// </summary>
	public int CountChallenges()
	{
		int count = 0;

		if (ChallengeDeadIsDead)
			count++;

		if (ChallengeNeedyEmperor)
			count++;

		if (ChallengeNoDeaths)
			count++;

		if (ChallengeNoLosses)
			count++;

		if (ChallengeLongTournament)
			count++;

		if (ChallengeBurlyEnemies)
			count++;

		if (ChallengeRandomSkills)
			count++;

		if (ChallengeSmallTeam)
			count++;

		return count;
	}

	/// <summary>
	/// Builds one colored line for each enabled challenge, in a fixed order that differs from the
	/// field order.
	/// </summary>
	public string GetChallengeDescriptions()
	{
		string challengedesc = "";

		int lineCount = 0;

		// Every block follows the same pattern: a newline before any line but the first, then a
		// color chosen by the line's position among the enabled challenges. Even positions get
		// FF6D60 and odd positions get FFA299.
		if (ChallengeDeadIsDead)
		{
			if (lineCount > 0)
            {
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge1desc") + "</color>";
			lineCount++;
		}
		if (ChallengeNeedyEmperor)
		{
			if (lineCount > 0)
			{
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge2desc") + "</color>";
			lineCount++;
		}
		if (ChallengeBurlyEnemies)
		{
			if (lineCount > 0)
			{
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge3desc") + "</color>";
			lineCount++;
		}
		if (ChallengeLongTournament)
		{
			if (lineCount > 0)
			{
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge4desc") + "</color>";
			lineCount++;
		}
		if (ChallengeRandomSkills)
		{
			if (lineCount > 0)
			{
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge5desc") + "</color>";
			lineCount++;
		}
		if (ChallengeSmallTeam)
		{
			if (lineCount > 0)
			{
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge6desc") + "</color>";
			lineCount++;
		}
		if (ChallengeNoDeaths)
		{
			if (lineCount > 0)
			{
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge7desc") + "</color>";
			lineCount++;
		}
		if (ChallengeNoLosses)
		{
			if (lineCount > 0)
			{
				challengedesc = challengedesc + "\n";
			}
			if (lineCount % 2 == 0)
			{
				challengedesc = challengedesc + "<color=#FF6D60>";
			}
			else
			{
				challengedesc = challengedesc + "<color=#FFA299>";
			}
			challengedesc = challengedesc + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge8desc") + "</color>";
			lineCount++;
		}

		return challengedesc;
	}

	/// <summary>
	/// Lists the descriptions of every glory level from 1 up to GloryLevel, one per line; 0 or less
	/// gives an empty string.
	/// </summary>
	public string GetGloryDescriptions()
    {
		string description = "";

		// Here each level's color is fixed (odd levels FFA299, even levels FF6D60), so GloryLevel
		// 3 gives three lines alternating FFA299, FF6D60, FFA299.
		if (GloryLevel >= 1)
		{
			description = description + "<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level1desc") + "</color>";
		}
		if (GloryLevel >= 2)
		{
			description = description + "\n<color=#FF6D60>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level2desc") + "</color>";
		}
		if (GloryLevel >= 3)
		{
			description = description + "\n<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level3desc") + "</color>";
		}
		if (GloryLevel >= 4)
		{
			description = description + "\n<color=#FF6D60>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level4desc") + "</color>";
		}
		if (GloryLevel >= 5)
		{
			description = description + "\n<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level5desc") + "</color>";
		}
		if (GloryLevel >= 6)
		{
			description = description + "\n<color=#FF6D60>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level6desc") + "</color>";
		}
		if (GloryLevel >= 7)
		{
			description = description + "\n<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level7desc") + "</color>";
		}
		if (GloryLevel >= 8)
		{
			description = description + "\n<color=#FF6D60>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level8desc") + "</color>";
		}
		if (GloryLevel >= 9)
		{
			description = description + "\n<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level9desc") + "</color>";
		}
		if (GloryLevel >= 10)
		{
			description = description + "\n<color=#FF6D60>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level10desc") + "</color>";
		}
		if (GloryLevel >= 11)
		{
			description = description + "\n<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level11desc") + "</color>";
		}
		if (GloryLevel >= 12)
		{
			description = description + "\n<color=#FF6D60>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level12desc") + "</color>";
		}
		if (GloryLevel >= 13)
		{
			description = description + "\n<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level13desc") + "</color>";
		}
		if (GloryLevel >= 14)
		{
			description = description + "\n<color=#FF6D60>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level14desc") + "</color>";
		}
		// Level 15 is the last one checked, so any higher GloryLevel still lists exactly 15 lines.
		if (GloryLevel >= 15)
		{
			description = description + "\n<color=#FFA299>" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_glory_level15desc") + "</color>";
		}

		return description;
		}

}
