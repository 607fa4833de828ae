/*
 * Keeps one persistent list of recruited characters who are not on the active team, capped by the
 * global roster size, and rebuilds a UI panel from that list. Adding or removing a character
 * redraws the panel only while the Town scene is active. Moving a character to the team first asks
 * ProgressManager for room, then removes the character here and redraws. On start, a pending load
 * restores this component's state through SaveManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using I2.Loc;
using Sirenix.OdinInspector;
using TMPro;

public class RosterManager : MonoBehaviour
{
    public List<CharacterTemplate> Roster = new List<CharacterTemplate>();
    public Transform RosterPanel;
    public GameObject RosterBar;
    public TextMeshProUGUI RosterSize;

    public static RosterManager instance;

    private void Awake()
    {
        // A second copy destroys itself, so the first instance and its roster survive scene loads.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject.transform.gameObject);
    }

    void Start()
    {
        if (SaveManager.instance.LoadActive)
        {
            SaveManager.instance.LoadComponent("RosterManager");
        }
    }

    public bool IsThereRoom()
    {
        // The check is strictly less than: with a maximum of 8, a roster of 7 has room and a
        // roster of 8 does not.
        if (Roster.Count < GlobalVariables.instance.RosterMaxSize) { return true; }
        else { return false; }
    }

    public void AddToRoster(CharacterTemplate Character)
    {
        if(IsThereRoom())
        {
            Roster.Add(Character);
            if (SceneManager.GetActiveScene().name == "Town")
            {
                RedrawRoster();
            }
        }
        else
        {
            // When the roster is full, the character is not added and only an error message is
            // shown.
            UIManager.instance.ShowErrorMessage(LocalizationManager.GetTranslation("MESSAGE/MESSAGE_rosterfull"));
        }              
    }

    public void RemoveFromRoster(CharacterTemplate Character)
    {
        Roster.Remove(Character);
        if (SceneManager.GetActiveScene().name == "Town")
        {
            RedrawRoster();
        }
    }

    public void MoveToTeam(CharacterTemplate Character)
    {
        if(!ProgressManager.instance.IsThereRoomInTeam())
        {
            return;
        }
        ProgressManager.instance.AddToTeam(Character);
        // If the character is not in the list, Remove returns false and the roster is left
        // unchanged.
        Roster.Remove(Character);
        RedrawRoster();
    }


    public void RedrawRoster()
    {
        // Old bars are cleared before new ones are built from the current list.
        foreach (Transform child in RosterPanel)
        {
            Destroy(child.gameObject);
        }

        foreach (CharacterTemplate character in Roster)
        {
            GameObject obj = Instantiate(RosterBar);
            obj.GetComponent<DragHandlerCharacter>().Character = character;
            obj.GetComponent<DragHandlerCharacter>().AdjustBorders();

            // Passing false keeps the prefab's local layout instead of its world position.
            obj.transform.SetParent(RosterPanel, false);

            obj.transform.Find("Character").GetComponent<Image>().sprite = character.Portrait;
            character.UpdateHPMP();

            if (character.InjuryCount > 0)
            {
                obj.transform.Find("InjuryImage").gameObject.SetActive(true);
                obj.transform.Find("InjuryImage/InjuryCounter").GetComponent<TextMeshProUGUI>().text = character.InjuryCount.ToString();
            }
            else obj.transform.Find("InjuryImage").gameObject.SetActive(false);
        }

        // The label shows the count and the cap, for example "5 / 8".
        RosterSize.SetText(Roster.Count + " / " + GlobalVariables.instance.RosterMaxSize);
    }
}
