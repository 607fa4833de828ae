/// <summary>
/// Class of a skill, a race or a piece of equipment. Balanced matches every class.
/// </summary>
public enum classType
{
    Balanced,
    Warrior,
    Mage,
    Adventurer
}
