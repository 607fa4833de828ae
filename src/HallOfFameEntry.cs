/*
 * Shows one team in the hall of fame: it sets a unit's name text and picks its portrait sprite
 * from the race name. SetCharDetails writes into the label and image that the given HallOfFameUnit
 * exposes.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HallOfFameEntry : MonoBehaviour {

    public Sprite Minotaur;
    public Sprite Werewolf;
    public Sprite Elf;
    public Sprite Dryad;
    public Sprite Vampire;
    public Sprite Fiendling;
    public Sprite Wizard;
    public Sprite Whisperer;
    public Sprite Gnome;
    public Sprite Troll;
    public Sprite Undine;
    public Sprite Lizard;

    public GameObject HallOfFameUnityPrefab;
    public TextMeshProUGUI TeamName;
    public TextMeshProUGUI Score;
    public TextMeshProUGUI ScoreTitle;
    public TextMeshProUGUI Rank;

    public GameObject UnitPanel;

    /// <summary>
    /// The race match is exact and case-sensitive; for a name with no case, the portrait keeps
    /// whatever sprite it already had.
    /// </summary>
    public void SetCharDetails(string charname, string race, HallOfFameUnit unit)
    {

        // The name is set before the race switch, so it is shown even when the race is not
        // recognized.
        unit.CharName.SetText(charname);
        Image ImageComponent = unit.CharPortrait;

        switch (race)
        {
            case "Minotaur":
                ImageComponent.sprite = Minotaur;
                break;
            case "Werewolf":
                ImageComponent.sprite = Werewolf;
                break;
            case "Elf":
                ImageComponent.sprite = Elf;
                break;
            case "Dryad":
                ImageComponent.sprite = Dryad;
                break;
            case "Vampire":
                ImageComponent.sprite = Vampire;
                break;
            case "Fiendling":
                ImageComponent.sprite = Fiendling;
                break;
            case "Wizard":
                ImageComponent.sprite = Wizard;
                break;
            case "Whisperer":
                ImageComponent.sprite = Whisperer;
                break;
            case "Gnome":
                ImageComponent.sprite = Gnome;
                break;
            case "Troll":
                ImageComponent.sprite = Troll;
                break;
            case "Undine":
                ImageComponent.sprite = Undine;
                break;
            case "Lizard":
                ImageComponent.sprite = Lizard;
                break;
            default:
                break;
		}
    }
}
