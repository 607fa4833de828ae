/// <summary>
/// An int 0 means no rarity (not yet rolled); items and characters take 1 to 5, so (Rarity)n and
/// (int)Rarity.X match the rarity numbers passed to Initialize.
/// </summary>
public enum Rarity
{
    Common = 1,
    Uncommon = 2,
    Rare = 3,
    Epic = 4,
    Legendary = 5
}
