/// <summary>
/// Kinds of reward: a character, a piece of equipment, an item or gold.
/// </summary>
public enum RewardType
{
    Character,
    Equipment,
    Item,
    Gold
}
