/*
 * Holds tunable settings for enemy teams, shops, recruits and chances on one object that lasts
 * across scene loads and is reached through the static instance.
 */
using UnityEngine;


public class ChangingVariables : MonoBehaviour
{
    public static ChangingVariables instance;



    public string HeroTeamNameTemp;

    public int EnemyDifficulty;
    public int EnemyTeamSize;

    public int EnemyTeamRarity;

    public float EnemyTeamStatModifier;

    public int EnemyTeamBossChance;

    public int EnemyTeamRarityPoints;

    public int EnemyItemRarityPoints;
    public float SellVariable;

    public int TauntChance;

    public int ShopItems;
    public int DiscountedItemAmount;
    public int RecruitAmount;

    public int SpecialQuestActivationChance;

    public int SevereInjuries;

    public bool DebugMode;

    private void Awake()
    {
        // The first copy becomes the instance and persists; any later copy, such as one in a
        // reloaded scene, destroys its own GameObject so only one set of values exists.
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
}
