using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tables that stay loaded across scenes. Holds the team names drawn for the player's and the
/// enemies' teams.
/// </summary>
public class DataTablesPersisting : MonoBehaviour
{
    public static DataTablesPersisting instance;

    public List<string> TeamNames = new List<string>();

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
        }
    }

    public string GetRandomTeamName()
    {
        return TeamNames[Random.Range(0, TeamNames.Count)];
    }
}
