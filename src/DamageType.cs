/// <summary>
/// normal is reduced by armour and magic by magic defense, the HalfPiercing kinds by half of it;
/// piercing, collision and scrape ignore both.
/// </summary>
public enum DamageType
{
    normal,
    magic,
    piercing,
    NormalHalfPiercing,
    MagicHalfPiercing,
    collision,
    scrape,
    NoDamage
}
