using UnityEngine;
using I2.Loc;

/// <summary>
/// A battle skill. Its name (the asset name) keys the SKILL/SKILL_ terms.
/// </summary>
public class Skill : ScriptableObject
{
    public int Id;
    public Sprite icon;
    public string Description;
    public Rarity SkillRarity;
    public classType ClassType;
    public SkillType SkillType;
    public DamageType DamageType;
    public SkillTargets SkillTargets;
    public int ExtraDamage;
    public int SkillNumberVariable;
    public int Range;
    public int ManaCost;
    public int MaxCooldown;
    public int ConsumesTurns;
    public Buff CausesBuff;
    public int BuffChance;
    public int ShowInLog;
    public string HitAnimation;
    public string HitSFX;
    public bool AIfriendly;
    public bool BowSkill;

    public string GetTranslatedTitle()
    {
        return LocalizationManager.GetTranslation("SKILL/SKILL_" + name);
    }

    /// <summary>
    /// Title in the skill-line cyan, then the description term, the same terms the skill tooltip
    /// reads.
    /// </summary>
    public string GetTooltip()
    {
        return "<color=#5AF1F0>" + GetTranslatedTitle() + "</color>\n" + LocalizationManager.GetTranslation("SKILL/SKILL_" + name + "_desc");
    }

    /// <summary>
    /// Empty when the skill causes no buff, so no buff tooltip opens. Otherwise the buff's tooltip;
    /// a debuff also gets its chance line (&lt;VALUE&gt; = BuffChance), as debuffs can be resisted.
    /// </summary>
    public string GetBuffText()
    {
        if (CausesBuff == null)
        {
            return "";
        }

        string text = CausesBuff.GetTooltip();
        if (!CausesBuff.IsItBuff)
        {
            text += "\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_buffchance").Replace("<VALUE>", BuffChance.ToString());
        }
        return text;
    }
}
