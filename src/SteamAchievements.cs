using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the Steam achievements service, which is a platform service.
/// It only records each achievement id it is given and logs it the first time.
/// </summary>
public class SteamAchievements : MonoBehaviour
{
    public static SteamAchievements instance;

    public List<string> UnlockedAchievements = new List<string>();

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

    public void UnlockSteamAchievement(string id)
    {
        if (UnlockedAchievements.Contains(id))
        {
            return;
        }
        UnlockedAchievements.Add(id);
        Debug.Log("Achievement unlocked: " + id);
    }
}
