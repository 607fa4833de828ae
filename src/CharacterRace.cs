/// <summary>
/// In the column order of characternamedata. The int value goes to the battle animator's "Race"
/// parameter, and ToString() builds the RACE/RACE_ terms.
/// </summary>
public enum CharacterRace
{
    Minotaur,
    Werewolf,
    Elf,
    Dryad,
    Vampire,
    Fiendling,
    Wizard,
    Whisperer,
    Gnome,
    Troll,
    Undine,
    Lizard
}
