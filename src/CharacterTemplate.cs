using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// A gladiator. The race templates in DataTables are assets of this type; every character in play
/// is an Instantiate copy of one, set up with Initialize (special characters come ready made and
/// only build their skill and perk lists).
/// Main stats by index: 0 STR, 1 AGI, 2 WIS, 3 VIT, 4 ARMOR; 9 means the four main stats STR, AGI,
/// WIS and VIT together. The other stats follow from them in UpdateSecondaryStats.
/// </summary>
public class CharacterTemplate : ScriptableObject
{
    public string Charname;
    // "" means no title; otherwise the key of a TITLE/TITLE_ term.
    public string Title = "";
    public CharacterRace Race;
    public classType RaceMainType;
    public Rarity characterRarity;
    public Sprite Portrait;
    public Sprite Sprite;
    public bool AIChar;
    public bool Boss;

    public Stat STR = new Stat();
    public Stat AGI = new Stat();
    public Stat WIS = new Stat();
    public Stat VIT = new Stat();
    public Stat ARMOR = new Stat();

    public Stat PhysicalDamage = new Stat();
    public Stat KnockbackChance = new Stat();
    public Stat CritChance = new Stat();
    public Stat DodgeChance = new Stat();
    public Stat MaxAP = new Stat();
    public Stat MP = new Stat();
    public Stat MagicDamage = new Stat();
    public Stat MagicDefense = new Stat();
    public Stat HP = new Stat();
    public Stat DebuffResistance = new Stat();
    public Stat KnockbackResistance = new Stat();

    public int CurrentHP;
    public int CurrentMP;
    // Ten or more injuries in town is death.
    public int InjuryCount;
    public int KillCount;
    public int WinCount;
    public int LossCount;

    // The four skill slots of the character itself.
    public Skill Skill1;
    public Skill Skill2;
    public Skill Skill3;
    public Skill Skill4;
    public List<Skill> GearSkills = new List<Skill>();
    // Skill1 to Skill4 and the gear skills, each once, rebuilt by CreateListOfCharacterSkills.
    public List<Skill> CharacterSkills = new List<Skill>();

    // The four perk slots of the character itself.
    public Perk Perk1;
    public Perk Perk2;
    public Perk Perk3;
    public Perk Perk4;
    public Perk PerkFromTitle;
    public List<Perk> GearPerks = new List<Perk>();
    // Perk1 to Perk4, the gear perks and the title perk, rebuilt by CreateListOfCharacterPerks.
    public List<Perk> CharacterPerks = new List<Perk>();

    public List<Equipment> CharacterEquipList;
    public EnemyBattler BattleUnit;

    /// <summary>
    /// Turns a fresh copy of a race template into a character. A rarity of 1 to 5 is taken as
    /// given; 0 rolls one: a 0-99 roll under CharacterRarityLegendary + rarityBonus gives Legendary,
    /// else under Epic + bonus Epic, and so on down to Common. The result is capped at maxRarity
    /// (0 = no cap below Legendary). Each rarity step brings two stat points on random main stats,
    /// the skills (1, 1, 2, 2, 3) and perks (0, 1, 1, 2, 2). statModifier (the enemy team's) adds
    /// that fraction of each main stat as an "other" modifier, e.g. 0.2 on STR 10 gives +2.
    /// </summary>
    public void Initialize(int rarity, bool AI = false, int rarityBonus = 0, int maxRarity = 0, float statModifier = 0)
    {
        GlobalVariables g = GlobalVariables.instance;
        characterRarity = Item.RollRarity(rarity, rarityBonus, maxRarity, g.CharacterRarityLegendary, g.CharacterRarityEpic, g.CharacterRarityRare, g.CharacterRarityUncommon);

        AIChar = AI;
        Charname = DataTables.instance.GetRandomCharacterName(this);

        int level = (int)characterRarity;

        for (int i = 0; i < level * 2; i++)
        {
            GetMainStat(Random.Range(0, 4)).BaseValue += 1;
        }

        for (int i = 0; i <= 4; i++)
        {
            GetMainStat(i).MiscModifier = Mathf.RoundToInt(GetMainStat(i).BaseValue * statModifier);
        }

        int skillAmount = 1 + (level - 1) / 2;
        for (int i = 0; i < skillAmount; i++)
        {
            // A recruit's skill is of its race's main type with RecruitSkillMainTypeChance; with
            // MagesAlwaysHaveSpell the first skill of a mage race is a mage skill.
            classType type = RaceMainType;
            bool forcetype = Random.Range(0, 100) < GlobalVariables.instance.RecruitSkillMainTypeChance;
            bool exactMatch = false;
            if (i == 0 && GlobalVariables.instance.MagesAlwaysHaveSpell && RaceMainType == classType.Mage)
            {
                forcetype = true;
                exactMatch = true;
            }
            LearnSkill(GetNewSkill(rarityBonus, 0, type, forcetype, exactMatch));
        }

        int perkAmount = level / 2;
        for (int i = 0; i < perkAmount; i++)
        {
            LearnPerk(GetNewPerk(rarityBonus, 0, AIChar));
        }

        CreateListOfCharacterSkills();
        CreateListOfCharacterPerks();
        ApplyCurrentPerkEffects();
        UpdateHPMP();
    }

    /// <summary>
    /// Raises the base value of one main stat (0 STR, 1 AGI, 2 WIS, 3 VIT, 4 ARMOR), or of STR,
    /// AGI, WIS and VIT each for index 9, and returns the translated name of what was raised
    /// (STAT/STAT_allstats for 9) for the caller to show.
    /// </summary>
    public string GainRandomStat(int amount, int statIndex)
    {
        if (statIndex == 9)
        {
            for (int i = 0; i < 4; i++)
            {
                GetMainStat(i).BaseValue += amount;
            }
        }
        else
        {
            GetMainStat(statIndex).BaseValue += amount;
        }
        UpdateSecondaryStats();
        return GetTranslatedStatName(statIndex);
    }

    /// <summary>
    /// GainRandomStat the other way: lowers the base value by amount, with the same indexes, and
    /// returns the translated stat name.
    /// </summary>
    public string LoseRandomStat(int amount, int statIndex)
    {
        return GainRandomStat(-amount, statIndex);
    }

    /// <summary>
    /// Pools the base values of STR, AGI, WIS and VIT plus amount bonus points and deals them out
    /// again one point at a time to random main stats. The total is kept (plus the bonus).
    /// </summary>
    public void ShuffleMainStats(int amount)
    {
        int total = amount;
        for (int i = 0; i < 4; i++)
        {
            total += GetMainStat(i).BaseValue;
            GetMainStat(i).BaseValue = 0;
        }
        for (int i = 0; i < total; i++)
        {
            GetMainStat(Random.Range(0, 4)).BaseValue += 1;
        }
        UpdateSecondaryStats();
    }

    /// <summary>
    /// Sets the base value of the secondary stats from the current main stat values:
    /// PhysicalDamage = STR, KnockbackChance = 2 x STR, CritChance = AGI, DodgeChance = AGI,
    /// MaxAP = 2 + AGI / 5, MP = 5 x WIS, MagicDamage = WIS, MagicDefense = WIS / 2,
    /// HP = 10 + 5 x VIT, DebuffResistance = 2 x VIT (integer division). Their modifiers stay.
    /// </summary>
    public void UpdateSecondaryStats()
    {
        PhysicalDamage.BaseValue = STR.GetValue();
        KnockbackChance.BaseValue = STR.GetValue() * 2;
        CritChance.BaseValue = AGI.GetValue();
        DodgeChance.BaseValue = AGI.GetValue();
        MaxAP.BaseValue = 2 + AGI.GetValue() / 5;
        MP.BaseValue = WIS.GetValue() * 5;
        MagicDamage.BaseValue = WIS.GetValue();
        MagicDefense.BaseValue = WIS.GetValue() / 2;
        HP.BaseValue = 10 + VIT.GetValue() * 5;
        DebuffResistance.BaseValue = VIT.GetValue() * 2;
    }

    /// <summary>
    /// Current HP follows the maximum less a tenth per injury, as in town: 3 injuries and 50 HP
    /// give 35. Current MP is the full MP.
    /// </summary>
    public void UpdateHPMP()
    {
        CurrentHP = Mathf.RoundToInt(((10 - InjuryCount) / 10f) * HP.GetValue());
        CurrentMP = Mathf.Clamp(MP.GetValue(), 0, int.MaxValue);
    }

    /// <summary>
    /// Takes amount HP and returns the HP actually lost. With CanDie false the character is left
    /// with at least 1 HP; otherwise HP stops at 0.
    /// </summary>
    public int ReduceHP(int amount, bool CanDie)
    {
        int lost = amount;
        if (!CanDie && CurrentHP - lost < 1)
        {
            lost = CurrentHP - 1;
        }
        else if (CurrentHP - lost < 0)
        {
            lost = CurrentHP;
        }
        CurrentHP -= lost;
        return lost;
    }

    /// <summary>
    /// Takes amount MP, stopping at 0, and returns the MP actually lost.
    /// </summary>
    public int ReduceMP(int amount)
    {
        int lost = amount;
        if (lost > CurrentMP)
        {
            lost = CurrentMP;
        }
        CurrentMP -= lost;
        return lost;
    }

    /// <summary>
    /// Gives amount HP up to the maximum and returns the HP actually gained.
    /// </summary>
    public int RegainHP(int amount)
    {
        return Regain(ref CurrentHP, HP.GetValue(), amount);
    }

    /// <summary>
    /// Gives amount MP up to the maximum and returns the MP actually gained.
    /// </summary>
    public int RegainMP(int amount)
    {
        return Regain(ref CurrentMP, MP.GetValue(), amount);
    }

    // Raises current by amount up to max; returns the gain, never below 0.
    static int Regain(ref int current, int max, int amount)
    {
        int gained = amount;
        if (current + gained > max)
        {
            gained = max - current;
        }
        if (gained < 0)
        {
            gained = 0;
        }
        current += gained;
        return gained;
    }

    /// <summary>
    /// Heals every injury and fills HP and MP. Returns how many injuries were healed, so 0 for a
    /// character who had none.
    /// </summary>
    public int FullRecovery()
    {
        int healed = InjuryCount;
        InjuryCount = 0;
        UpdateHPMP();
        return healed;
    }

    /// <summary>
    /// Adds injuries and lowers current HP to match. At 10 or more injuries HP is 0 or less and a
    /// member of the team or roster dies (ProgressManager.PermanentlyKillUnit), so callers must not
    /// be enumerating the team while this runs for a dying member.
    /// </summary>
    public void CauseInjuryInTown(int amount)
    {
        InjuryCount += amount;
        UpdateHPMP();
        if (InjuryCount >= 10 && (ProgressManager.instance.Team.Contains(this) || RosterManager.instance.Roster.Contains(this)))
        {
            ProgressManager.instance.PermanentlyKillUnit(this);
        }
    }

    /// <summary>
    /// Removes amount injuries, not below 0, and raises current HP to match.
    /// </summary>
    public void HealInjury(int amount)
    {
        InjuryCount -= amount;
        if (InjuryCount < 0)
        {
            InjuryCount = 0;
        }
        UpdateHPMP();
    }

    /// <summary>
    /// Trainer prices, stat 1 STR, 2 AGI, 3 WIS, 4 VIT: basecost plus 10 per point of that stat's
    /// base value (STR 5 at basecost 60 costs 110). Stat 5, healing one injury, costs basecost.
    /// </summary>
    public int CalculateTrainingCost(int stat, int basecost)
    {
        if (stat >= 1 && stat <= 4)
        {
            return basecost + 10 * GetMainStat(stat - 1).GetBaseValue();
        }
        return basecost;
    }

    /// <summary>
    /// A quarter point for each rarity step, skill slot in use and perk slot in use: a Common
    /// character with one skill and no perk is 0.5.
    /// </summary>
    public float EstimateCharacterQuality()
    {
        return ((int)characterRarity + HowManySkills() + HowManyPerks()) * 0.25f;
    }

    /// <summary>
    /// Recruit price: 100 gold per point of EstimateCharacterQuality, rounded.
    /// </summary>
    public int GetShopValue()
    {
        return Mathf.RoundToInt(EstimateCharacterQuality() * 100);
    }

    /// <summary>
    /// Name (in its rarity colour), title, race, then current and maximum HP and MP.
    /// </summary>
    public string GetTooltip()
    {
        string tooltip = "<color=" + Item.RarityColor(characterRarity) + ">" + Charname + "</color>";
        if (Title != "")
        {
            tooltip += "\n<color=#F69696>" + LocalizationManager.GetTranslation("TITLE/TITLE_" + Title) + "</color>";
        }
        tooltip += "\n" + LocalizationManager.GetTranslation("RACE/RACE_" + Race.ToString());
        tooltip += "\n" + LocalizationManager.GetTranslation("STAT/STAT_hp") + " " + CurrentHP + " / " + HP.GetValue();
        tooltip += "\n" + LocalizationManager.GetTranslation("STAT/STAT_mp") + " " + CurrentMP + " / " + MP.GetValue();
        return tooltip;
    }

    //
    //Skills
    //

    public int HowManySkills()
    {
        int amount = 0;
        if (Skill1 != null) amount++;
        if (Skill2 != null) amount++;
        if (Skill3 != null) amount++;
        if (Skill4 != null) amount++;
        return amount;
    }

    /// <summary>
    /// True when the skill is in one of the four slots or comes from gear.
    /// </summary>
    public bool DoesCharHaveSkill(Skill s)
    {
        return Skill1 == s || Skill2 == s || Skill3 == s || Skill4 == s || GearSkills.Contains(s);
    }

    /// <summary>
    /// Puts the skill in the first empty slot, Skill1 first. With all four slots full nothing
    /// changes.
    /// </summary>
    public void LearnSkill(Skill s)
    {
        if (Skill1 == null) Skill1 = s;
        else if (Skill2 == null) Skill2 = s;
        else if (Skill3 == null) Skill3 = s;
        else if (Skill4 == null) Skill4 = s;
        CreateListOfCharacterSkills();
    }

    /// <summary>
    /// Empties slot index (1 to 4); the other slots keep their skills.
    /// </summary>
    public void ForgetSkill(int index)
    {
        if (index == 1) Skill1 = null;
        else if (index == 2) Skill2 = null;
        else if (index == 3) Skill3 = null;
        else if (index == 4) Skill4 = null;
        CreateListOfCharacterSkills();
    }

    public void LearnGearSkill(Skill s)
    {
        GearSkills.Add(s);
        CreateListOfCharacterSkills();
    }

    public void ClearGearSkills()
    {
        GearSkills.Clear();
        CreateListOfCharacterSkills();
    }

    /// <summary>
    /// Skill1 to Skill4 that are set, then the gear skills, each skill only once (battle keys its
    /// cooldowns by skill).
    /// </summary>
    public void CreateListOfCharacterSkills()
    {
        CharacterSkills.Clear();
        foreach (Skill s in new List<Skill> { Skill1, Skill2, Skill3, Skill4 })
        {
            if (s != null && !CharacterSkills.Contains(s))
            {
                CharacterSkills.Add(s);
            }
        }
        foreach (Skill s in GearSkills)
        {
            if (s != null && !CharacterSkills.Contains(s))
            {
                CharacterSkills.Add(s);
            }
        }
    }

    /// <summary>
    /// Every filled slot gets a new random skill the character does not have, its tier rolled as
    /// for a new recruit. Empty slots stay empty.
    /// </summary>
    public void RandomizeSkills()
    {
        ReplaceSkills(0, false);
    }

    /// <summary>
    /// All four slots get new random skills, rolled with the SkillRarityRewardBonus chance bonus.
    /// </summary>
    public void SuperSkills()
    {
        ReplaceSkills(GlobalVariables.instance.SkillRarityRewardBonus, true);
    }

    private void ReplaceSkills(int chancebonus, bool allSlots)
    {
        bool[] filled = { Skill1 != null, Skill2 != null, Skill3 != null, Skill4 != null };
        Skill1 = null;
        Skill2 = null;
        Skill3 = null;
        Skill4 = null;
        if (allSlots || filled[0]) Skill1 = GetNewSkill(chancebonus, 0, RaceMainType, false, false);
        if (allSlots || filled[1]) Skill2 = GetNewSkill(chancebonus, 0, RaceMainType, false, false);
        if (allSlots || filled[2]) Skill3 = GetNewSkill(chancebonus, 0, RaceMainType, false, false);
        if (allSlots || filled[3]) Skill4 = GetNewSkill(chancebonus, 0, RaceMainType, false, false);
        CreateListOfCharacterSkills();
    }

    // A random skill the character does not already have (gives up after 50 draws).
    private Skill GetNewSkill(int chancebonus, int rarity, classType type, bool forcetype, bool exactMatch)
    {
        Skill s;
        int limit = 0;
        do
        {
            s = DataTables.instance.GetRandomSkill(chancebonus, rarity, AIChar, type, true, forcetype, exactMatch);
            limit++;
        } while (DoesCharHaveSkill(s) && limit < 50);
        return s;
    }

    //
    //Perks
    //

    public int HowManyPerks()
    {
        int amount = 0;
        if (Perk1 != null) amount++;
        if (Perk2 != null) amount++;
        if (Perk3 != null) amount++;
        if (Perk4 != null) amount++;
        return amount;
    }

    public bool IsThereRoomForPerk()
    {
        return HowManyPerks() < 4;
    }

    /// <summary>
    /// True when the perk is in one of the four slots, comes from gear or from the title.
    /// </summary>
    public bool DoesCharHavePerk(Perk p)
    {
        return Perk1 == p || Perk2 == p || Perk3 == p || Perk4 == p || PerkFromTitle == p || GearPerks.Contains(p);
    }

    /// <summary>
    /// Puts the perk in the first empty perk slot (nothing changes with all four full) and applies
    /// the perk effects again.
    /// </summary>
    public void LearnPerk(Perk p)
    {
        if (Perk1 == null) Perk1 = p;
        else if (Perk2 == null) Perk2 = p;
        else if (Perk3 == null) Perk3 = p;
        else if (Perk4 == null) Perk4 = p;
        CreateListOfCharacterPerks();
        ApplyCurrentPerkEffects();
    }

    /// <summary>
    /// Event reward: learns a random perk the character does not have, of tier rarity (1 to 3, or
    /// rolled for any other value with the PerkRarityRewardBonus chance bonus), and returns it.
    /// </summary>
    public Perk GainPerk(int rarity, bool PreventAmnesiac)
    {
        Perk p = GetNewPerk(GlobalVariables.instance.PerkRarityRewardBonus, rarity, PreventAmnesiac);
        LearnPerk(p);
        return p;
    }

    public void LearnGearPerk(Perk p)
    {
        GearPerks.Add(p);
        CreateListOfCharacterPerks();
        ApplyCurrentPerkEffects();
    }

    public void ClearGearPerks()
    {
        GearPerks.Clear();
        CreateListOfCharacterPerks();
        ApplyCurrentPerkEffects();
    }

    /// <summary>
    /// Perk1 to Perk4 that are set, then the gear perks, then the title perk.
    /// </summary>
    public void CreateListOfCharacterPerks()
    {
        CharacterPerks.Clear();
        foreach (Perk p in new List<Perk> { Perk1, Perk2, Perk3, Perk4 })
        {
            if (p != null)
            {
                CharacterPerks.Add(p);
            }
        }
        foreach (Perk p in GearPerks)
        {
            if (p != null)
            {
                CharacterPerks.Add(p);
            }
        }
        if (PerkFromTitle != null)
        {
            CharacterPerks.Add(PerkFromTitle);
        }
    }

    /// <summary>
    /// Sets every stat's perk modifier to the sum of the effects of the perks in CharacterPerks: a
    /// PrimaryEffect or SecondaryEffect that is a stat field name ("STR", "PhysicalDamage",
    /// "DodgeChance", ...) adds its value to that stat; other effects (such as "Luck") are read
    /// elsewhere. Then updates the secondary stats.
    /// </summary>
    public void ApplyCurrentPerkEffects()
    {
        foreach (Stat stat in AllStats())
        {
            stat.PerkModifier = 0;
        }
        foreach (Perk p in CharacterPerks)
        {
            Stat primary = GetStatByName(p.PrimaryEffect);
            if (primary != null)
            {
                primary.PerkModifier += p.PrimaryEffectValue;
            }
            Stat secondary = GetStatByName(p.SecondaryEffect);
            if (secondary != null)
            {
                secondary.PerkModifier += p.SecondaryEffectValue;
            }
        }
        UpdateSecondaryStats();
    }

    public string GetTranslatedPerkName()
    {
        return LocalizationManager.GetTranslation("PERK/PERK_" + PerkFromTitle.name);
    }

    // A random perk the character does not already have (gives up after 50 draws).
    private Perk GetNewPerk(int chancebonus, int rarity, bool PreventAmnesiac)
    {
        Perk p;
        int limit = 0;
        do
        {
            p = DataTables.instance.GetRandomPerk(chancebonus, rarity, PreventAmnesiac);
            limit++;
        } while (DoesCharHavePerk(p) && limit < 50);
        return p;
    }

    //
    //Titles
    //

    /// <summary>
    /// A character without a title earns one on reaching 10 knockouts: returns true after
    /// GainTitle(true), false otherwise.
    /// </summary>
    public bool CheckTitleValidity()
    {
        if (Title == "" && KillCount >= 10)
        {
            GainTitle(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A random title from DataTables, replacing any old one: one random main stat (STR, AGI, WIS
    /// or VIT) gets GlobalVariables.StatgainFromTitle as its title modifier, and with GivePerk a
    /// random perk the character does not have (never Amnesiac) becomes PerkFromTitle.
    /// </summary>
    public void GainTitle(bool GivePerk)
    {
        Title = DataTables.instance.GetRandomTitle();
        for (int i = 0; i <= 4; i++)
        {
            GetMainStat(i).TitleModifier = 0;
        }
        GetMainStat(Random.Range(0, 4)).TitleModifier = GlobalVariables.instance.StatgainFromTitle;
        if (GivePerk)
        {
            // The old title perk is let go first, so it may be drawn again.
            PerkFromTitle = null;
            PerkFromTitle = GetNewPerk(0, 0, true);
        }
        CreateListOfCharacterPerks();
        ApplyCurrentPerkEffects();
    }

    /// <summary>
    /// The translated name of the main stat the title raises, "" when no stat has a title modifier.
    /// </summary>
    public string GetTranslatedTitleStatGain()
    {
        for (int i = 0; i <= 4; i++)
        {
            if (GetMainStat(i).GetTitleModifiers() != 0)
            {
                return GetTranslatedStatName(i);
            }
        }
        return "";
    }

    //
    //Stat helpers
    //

    // 0 STR, 1 AGI, 2 WIS, 3 VIT, 4 ARMOR.
    private Stat GetMainStat(int index)
    {
        switch (index)
        {
            case 0:
                return STR;
            case 1:
                return AGI;
            case 2:
                return WIS;
            case 3:
                return VIT;
            default:
                return ARMOR;
        }
    }

    private string GetTranslatedStatName(int index)
    {
        switch (index)
        {
            case 0:
                return LocalizationManager.GetTranslation("STAT/STAT_strength");
            case 1:
                return LocalizationManager.GetTranslation("STAT/STAT_agility");
            case 2:
                return LocalizationManager.GetTranslation("STAT/STAT_wisdom");
            case 3:
                return LocalizationManager.GetTranslation("STAT/STAT_vitality");
            case 4:
                return LocalizationManager.GetTranslation("STAT/STAT_armor");
            default:
                return LocalizationManager.GetTranslation("STAT/STAT_allstats");
        }
    }

    private List<Stat> AllStats()
    {
        return new List<Stat> { STR, AGI, WIS, VIT, ARMOR, PhysicalDamage, KnockbackChance, CritChance, DodgeChance, MaxAP, MP, MagicDamage, MagicDefense, HP, DebuffResistance, KnockbackResistance };
    }

    // The stat whose field is named so, or null for any other effect name.
    private Stat GetStatByName(string statName)
    {
        switch (statName)
        {
            case "STR":
                return STR;
            case "AGI":
                return AGI;
            case "WIS":
                return WIS;
            case "VIT":
                return VIT;
            case "ARMOR":
                return ARMOR;
            case "PhysicalDamage":
                return PhysicalDamage;
            case "KnockbackChance":
                return KnockbackChance;
            case "CritChance":
                return CritChance;
            case "DodgeChance":
                return DodgeChance;
            case "MaxAP":
                return MaxAP;
            case "MP":
                return MP;
            case "MagicDamage":
                return MagicDamage;
            case "MagicDefense":
                return MagicDefense;
            case "HP":
                return HP;
            case "DebuffResistance":
                return DebuffResistance;
            case "KnockbackResistance":
                return KnockbackResistance;
            default:
                return null;
        }
    }
}
