using UnityEngine;
using I2.Loc;

/// <summary>
/// Gear worn in one slot. EquipmentManager adds each modifier to the matching stat of the wearer,
/// and gives the wearer givesSkill and givesPerk while it is worn.
/// </summary>
public class Equipment : Item
{
    public EquipmentSlot equipSlot;
    public classType EquipmentMainType;
    public bool Bow;
    public Skill givesSkill;
    public Perk givesPerk;

    public int STRmodifier;
    public int AGImodifier;
    public int WISmodifier;
    public int VITmodifier;
    public int ARMORmodifier;
    public int PhysicalDamagemodifier;
    public int KnockbackChancemodifier;
    public int CritChancemodifier;
    public int DodgeChancemodifier;
    public int MPmodifier;
    public int MagicDamagemodifier;
    public int MagicDefensemodifier;
    public int HPmodifier;
    public int MaxAPmodifier;
    public int DebuffResistancemodifier;

    /// <summary>
    /// Rolls the rarity as any item does, gives the piece a random name for its slot
    /// (DataTables.GetRandomItemName), and adds one point to a random main stat (STR, AGI, WIS or
    /// VIT) for each rarity step above Common: Common +0 ... Legendary +4 on top of the template's
    /// modifiers.
    /// </summary>
    public override void Initialize(int rarity, int rarityBonus = 0, int maxRarity = 0)
    {
        base.Initialize(rarity, rarityBonus, maxRarity);
        ItemName = DataTables.instance.GetRandomItemName(equipSlot);

        for (int i = 1; i < (int)itemRarity; i++)
        {
            switch (Random.Range(0, 4))
            {
                case 0:
                    STRmodifier += 1;
                    break;
                case 1:
                    AGImodifier += 1;
                    break;
                case 2:
                    WISmodifier += 1;
                    break;
                default:
                    VITmodifier += 1;
                    break;
            }
        }
    }

    /// <summary>
    /// The coloured name, then one line per non-zero modifier: "+2 STAT/STAT_strength" in green,
    /// "-1 ..." in red, in the order of the stats on the character sheet.
    /// </summary>
    public override string GetTooltip()
    {
        string text = base.GetTooltip();
        text += ModifierLine(STRmodifier, "STAT/STAT_strength");
        text += ModifierLine(AGImodifier, "STAT/STAT_agility");
        text += ModifierLine(WISmodifier, "STAT/STAT_wisdom");
        text += ModifierLine(VITmodifier, "STAT/STAT_vitality");
        text += ModifierLine(ARMORmodifier, "STAT/STAT_armor");
        text += ModifierLine(PhysicalDamagemodifier, "STAT/STAT_pdmg");
        text += ModifierLine(KnockbackChancemodifier, "STAT/STAT_kb");
        text += ModifierLine(CritChancemodifier, "STAT/STAT_crit");
        text += ModifierLine(DodgeChancemodifier, "STAT/STAT_dodge");
        text += ModifierLine(MaxAPmodifier, "STAT/STAT_maxap");
        text += ModifierLine(MPmodifier, "STAT/STAT_mp");
        text += ModifierLine(MagicDamagemodifier, "STAT/STAT_mdmg");
        text += ModifierLine(MagicDefensemodifier, "STAT/STAT_mdef");
        text += ModifierLine(HPmodifier, "STAT/STAT_hp");
        text += ModifierLine(DebuffResistancemodifier, "STAT/STAT_dres");
        return text;
    }

    private string ModifierLine(int value, string term)
    {
        if (value > 0)
        {
            return "\n<color=#66FF4A>+" + value + "</color> " + LocalizationManager.GetTranslation(term);
        }
        if (value < 0)
        {
            return "\n<color=#FF4A4C>" + value + "</color> " + LocalizationManager.GetTranslation(term);
        }
        return "";
    }
}
