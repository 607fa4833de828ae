using I2.Loc;

/// <summary>
/// An item that teaches one skill to the character it is used on.
/// </summary>
public class Spellbook : Item
{
    public Skill TeachesSkill;

    /// <summary>
    /// Spellbooks stop at Rare: the rarity (given, or rolled as for any item) is capped at 3, and
    /// the book teaches a random skill of the matching tier (1 Common, 2 Rare, 3 Epic skills).
    /// </summary>
    public override void Initialize(int rarity, int rarityBonus = 0, int maxRarity = 0)
    {
        base.Initialize(rarity, rarityBonus, (int)Rarity.Rare);
        TeachesSkill = DataTables.instance.GetRandomSkill(rarityBonus, (int)itemRarity);
    }

    /// <summary>
    /// Fails with an error message when the character already knows the skill or has all four
    /// skill slots filled; otherwise the character learns it and the book is used up.
    /// </summary>
    public override bool Use(CharacterTemplate c)
    {
        if (c.DoesCharHaveSkill(TeachesSkill))
        {
            UIManager.instance.ShowErrorMessage(LocalizationManager.GetTranslation("MESSAGE/MESSAGE_skillknown"), 1f);
            return false;
        }
        if (c.HowManySkills() >= 4)
        {
            UIManager.instance.ShowErrorMessage(LocalizationManager.GetTranslation("MESSAGE/MESSAGE_skillsfull"), 1f);
            return false;
        }
        c.LearnSkill(TeachesSkill);
        return true;
    }
}
