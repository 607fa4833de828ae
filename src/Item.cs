using UnityEngine;

/// <summary>
/// Anything that sits in the inventory. Templates in DataTables are copied with Instantiate and
/// the copy is initialized, so rolls never change the template.
/// </summary>
public class Item : ScriptableObject
{
    public string ItemName;
    public Sprite icon;
    public Rarity itemRarity;
    // Gold value of the item at rarity Common; the shop price grows with the rarity.
    public int BaseValue;
    // Price factor rolled once in Initialize and halved by a sale, so the price stays the same
    // every time it is read.
    public float ValueModifier = 1f;
    public bool discounted;

    /// <summary>
    /// Rolls the rarity against the Equipment thresholds (RollRarity) and the price factor within
    /// +-ShopItemVariance.
    /// </summary>
    public virtual void Initialize(int rarity, int rarityBonus = 0, int maxRarity = 0)
    {
        GlobalVariables g = GlobalVariables.instance;
        itemRarity = RollRarity(rarity, rarityBonus, maxRarity, g.EquipmentRarityLegendary, g.EquipmentRarityEpic, g.EquipmentRarityRare, g.EquipmentRarityUncommon);

        float variance = g.ShopItemVariance;
        ValueModifier = Random.Range(1f - variance, 1f + variance);
    }

    /// <summary>
    /// A rarity of 1 to 5 is taken as given; 0 (or less) rolls 0-99 against the cumulative
    /// thresholds plus the bonus (under legendary + bonus gives Legendary, else under epic + bonus
    /// Epic, and so on down to Common). The result is capped at maxRarity (0 = Legendary).
    /// </summary>
    public static Rarity RollRarity(int rarity, int bonus, int maxRarity, int legendary, int epic, int rare, int uncommon)
    {
        if (rarity <= 0)
        {
            int roll = Random.Range(0, 100);
            if (roll < legendary + bonus)
            {
                rarity = 5;
            }
            else if (roll < epic + bonus)
            {
                rarity = 4;
            }
            else if (roll < rare + bonus)
            {
                rarity = 3;
            }
            else if (roll < uncommon + bonus)
            {
                rarity = 2;
            }
            else
            {
                rarity = 1;
            }
        }
        int cap = maxRarity > 0 ? maxRarity : (int)Rarity.Legendary;
        return (Rarity)Mathf.Clamp(rarity, 1, cap);
    }

    /// <summary>
    /// BaseValue times the rarity number times the price factor, rounded.
    /// </summary>
    public int GetShopValue()
    {
        return Mathf.RoundToInt(BaseValue * (int)itemRarity * ValueModifier);
    }

    /// <summary>
    /// Halves the price. The shop sets the discounted flag itself.
    /// </summary>
    public void DiscountThis()
    {
        ValueModifier = ValueModifier / 2f;
    }

    /// <summary>
    /// The item's name in its rarity colour.
    /// </summary>
    public virtual string GetTooltip()
    {
        return "<color=" + RarityColor(itemRarity) + ">" + ItemName + "</color>";
    }

    /// <summary>
    /// Returns whether the item was used up on the character. A plain item cannot be used.
    /// </summary>
    public virtual bool Use(CharacterTemplate c)
    {
        return false;
    }

    // The same colour table as the character names in UIManager; CharacterTemplate's tooltip uses it too.
    public static string RarityColor(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return "#B0B0B0";
            case Rarity.Uncommon:
                return "#35BA23";
            case Rarity.Rare:
                return "#0077FF";
            case Rarity.Epic:
                return "#9400FF";
            case Rarity.Legendary:
                return "#FF4000";
            default:
                return "#FFFFFF";
        }
    }
}
