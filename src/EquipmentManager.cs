/*
 * Keeps one persistent manager holding four hero and four enemy equipment lists, and applies their
 * stat modifiers, gear skills and gear perks to characters. CreateLists builds index lists whose
 * positions 0 to 3 match ProgressManager's Team and EnemyTeam slots and the hero equip bars. For
 * heroes, RecheckGear reads the items placed in the equip bars into the lists, while RedrawGear
 * spawns bar visuals from the lists. Both finish with RecalculateTeamModifiers, which first strips
 * all gear bonuses and then adds them again from the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class EquipmentManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the first manager created; every other method reaches the lists through it
    /// or through this object.
    /// </summary>
    public static EquipmentManager instance;


    public List<Equipment> Hero1Equipment = new List<Equipment>();
    public List<Equipment> Hero2Equipment = new List<Equipment>();
    public List<Equipment> Hero3Equipment = new List<Equipment>();
    public List<Equipment> Hero4Equipment = new List<Equipment>();

    public List<Equipment> Enemy1Equipment = new List<Equipment>();
    public List<Equipment> Enemy2Equipment = new List<Equipment>();
    public List<Equipment> Enemy3Equipment = new List<Equipment>();
    public List<Equipment> Enemy4Equipment = new List<Equipment>();

    public GameObject EquipmentTemplate;

    public Transform H1EquipBar;
    public Transform H2EquipBar;
    public Transform H3EquipBar;
    public Transform H4EquipBar;

    public List<Transform> CharacterEquipBars = new List<Transform>();

    /// <summary>
    /// These hold references to the HeroNEquipment and EnemyNEquipment list objects, so Clear and
    /// Add on a field show up here. If a field is given a new list, CreateLists must run again or
    /// this index keeps the old one.
    /// </summary>
    public List<List<Equipment>> ListOfHeroEquipLists = new List<List<Equipment>>();
    public List<List<Equipment>> ListOfEnemyEquipLists = new List<List<Equipment>>();

    void Awake()
    {
        if (instance != null)
        {
            // DontDestroyOnLoad keeps the first manager alive, so a copy created when its scene
            // loads again removes itself.
            Destroy(gameObject);
        }

        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject.transform.gameObject);
        }
    }

    void Start()
    {
        // The index lists are built before any load step, so nothing indexes them while they are
        // still empty.
        CreateLists();
        if (SaveManager.instance.LoadActive == true)
        {
            SaveManager.instance.LoadComponent("EquipmentManager");
        }
    }

    /// <summary>
    /// Clearing first means repeated calls still leave exactly four entries in each list rather
    /// than appending duplicates.
    /// </summary>
    public void CreateLists()
    {
        CharacterEquipBars.Clear();
        ListOfHeroEquipLists.Clear();
        ListOfEnemyEquipLists.Clear();

        CharacterEquipBars.Add(H1EquipBar);
        CharacterEquipBars.Add(H2EquipBar);
        CharacterEquipBars.Add(H3EquipBar);
        CharacterEquipBars.Add(H4EquipBar);

        ListOfHeroEquipLists.Add(Hero1Equipment);
        ListOfHeroEquipLists.Add(Hero2Equipment);
        ListOfHeroEquipLists.Add(Hero3Equipment);
        ListOfHeroEquipLists.Add(Hero4Equipment);

        ListOfEnemyEquipLists.Add(Enemy1Equipment);
        ListOfEnemyEquipLists.Add(Enemy2Equipment);
        ListOfEnemyEquipLists.Add(Enemy3Equipment);
        ListOfEnemyEquipLists.Add(Enemy4Equipment);
    }

    /// <summary>
    /// Each item adds its own modifier to the same fifteen stats that RemoveGearModifiers clears,
    /// so a new stat must be added to both methods. Secondary stats are recomputed once after the
    /// loop, not once per item.
    /// </summary>
    public void AddGearModifiers(CharacterTemplate Character, List<Equipment> EquippedItems)
    {
        foreach (Equipment n in EquippedItems)
        {
            Character.STR.AddGearModifier(n.STRmodifier);
            Character.AGI.AddGearModifier(n.AGImodifier);
            Character.WIS.AddGearModifier(n.WISmodifier);
            Character.VIT.AddGearModifier(n.VITmodifier);

            Character.ARMOR.AddGearModifier(n.ARMORmodifier);
            Character.PhysicalDamage.AddGearModifier(n.PhysicalDamagemodifier);
            Character.KnockbackChance.AddGearModifier(n.KnockbackChancemodifier);
            Character.CritChance.AddGearModifier(n.CritChancemodifier);
            Character.DodgeChance.AddGearModifier(n.DodgeChancemodifier);

            Character.MP.AddGearModifier(n.MPmodifier);
            Character.MagicDamage.AddGearModifier(n.MagicDamagemodifier);
            Character.MagicDefense.AddGearModifier(n.MagicDefensemodifier);

            Character.HP.AddGearModifier(n.HPmodifier);
            Character.MaxAP.AddGearModifier(n.MaxAPmodifier);
            Character.DebuffResistance.AddGearModifier(n.DebuffResistancemodifier);

            if (n.givesSkill != null)
            {
                Character.LearnGearSkill(n.givesSkill);
            }

            if (n.givesPerk != null)
            {
                Character.LearnGearPerk(n.givesPerk);
            }

        }

        Character.UpdateSecondaryStats();
    }

    /// <summary>
    /// Resets every gear contribution, including gear perks and skills, so that AddGearModifiers
    /// can rebuild them from a single equipment list.
    /// </summary>
    public void RemoveGearModifiers(CharacterTemplate Character)
    {
        //Base stats
        Character.STR.ClearGearModifiers();
        Character.AGI.ClearGearModifiers();
        Character.WIS.ClearGearModifiers();
        Character.VIT.ClearGearModifiers();

        //Physical Attack Stats
        Character.ARMOR.ClearGearModifiers();
        Character.PhysicalDamage.ClearGearModifiers();
        Character.KnockbackChance.ClearGearModifiers();
        Character.CritChance.ClearGearModifiers();
        Character.DodgeChance.ClearGearModifiers();

        //Magic Attack Stats
        Character.MP.ClearGearModifiers();
        Character.MagicDamage.ClearGearModifiers();
        Character.MagicDefense.ClearGearModifiers();

        //Secondary Stats
        Character.HP.ClearGearModifiers();
        Character.MaxAP.ClearGearModifiers();
        Character.DebuffResistance.ClearGearModifiers();

        Character.ClearGearPerks();
        Character.ClearGearSkills();

        Character.UpdateSecondaryStats();
    }

    public void RecheckEquipListOrder()
    {
        int m = 0;
        // m advances for null slots too, so an entry keeps the list for its slot position. For
        // example, Team [A, null, C] links A to list 0 and C to list 2.
        foreach (CharacterTemplate n in ProgressManager.instance.Team)
        {
            if (n != null)
            {
                n.CharacterEquipList = instance.ListOfHeroEquipLists[m];
            }
            m++;
        }

        m = 0;
        foreach (CharacterTemplate n in ProgressManager.instance.EnemyTeam)
        {
            if (n != null)
            {
                n.CharacterEquipList = instance.ListOfEnemyEquipLists[m];
            }
            m++;
        }
    }
    public void RecalculateTeamModifiers()
    {
        // Every member's gear bonuses are cleared in a first pass before any are added back, so
        // repeated recalculation starts from no gear each time.
        foreach (CharacterTemplate n in ProgressManager.instance.Team)
        {
            if (n != null)
            {
                RemoveGearModifiers(n);
            }
        }

        int m = 0;
        foreach (CharacterTemplate n in ProgressManager.instance.Team)
        {
            if (n != null)
            {
                AddGearModifiers(n, ListOfHeroEquipLists[m]);
                // HP and MP are refreshed after the new modifiers are in place, because the gear
                // may have changed their limits.
                n.UpdateHPMP();
            }
            m++;
        }
    }

    public void RecalculateEnemyModifiers()
    {
        // This mirrors RecalculateTeamModifiers but reads the enemy lists that AddEnemyGear fills.
        foreach (CharacterTemplate n in ProgressManager.instance.EnemyTeam)
        {
            if (n != null)
            {
                RemoveGearModifiers(n);
            }
        }

        int m = 0;
        foreach (CharacterTemplate n in ProgressManager.instance.EnemyTeam)
        {
            if (n != null)
            {
                AddGearModifiers(n, ListOfEnemyEquipLists[m]);
                n.UpdateHPMP();
            }
            m++;
        }
    }

    public void RecheckGear()
    {
        // Only hero lists are rebuilt from the UI, and enemy gear is left untouched.
        Hero1Equipment.Clear();
        Hero2Equipment.Clear();
        Hero3Equipment.Clear();
        Hero4Equipment.Clear();

        int m = 0; //equibar index

        // Bar order H1 to H4 matches list index m. In each slot, child 0 is a placeholder with a
        // CanvasGroup and child 1, when present, is the placed item.
        foreach (Transform m_EquipBar in CharacterEquipBars)
        {
            foreach (Transform n_Slot in m_EquipBar)
            {
                if (n_Slot.childCount > 1)
                {
                    Equipment ContainedItem = n_Slot.GetChild(1).GetComponent<ItemDetails>().containeditem as Equipment;
                    ListOfHeroEquipLists[m].Add(ContainedItem);
                    // The placeholder is hidden while an item sits in the slot and shown again
                    // once the slot is empty.
                    n_Slot.GetChild(0).GetComponent<CanvasGroup>().alpha = 0;
                }
                else
                {
                    n_Slot.GetChild(0).GetComponent<CanvasGroup>().alpha = 1;
                }
            }
            m++; //iterate to next index
        }
        RecalculateTeamModifiers();
    }

    public void DestroyUnitGear(int index)
    {
        // Only the list is emptied. Stats and bar visuals stay as they are until
        // RecalculateTeamModifiers or RedrawGear runs.
        ListOfHeroEquipLists[index].Clear();
    }

    public void RedrawGear()
    {
        //Remove gear visual from equip bars
        foreach (Transform n_Bar in CharacterEquipBars)
        {
            foreach (Transform n_Slot in n_Bar)
            {
                if (n_Slot.childCount > 1)
                {
                    Debug.Log("RedrawGear destroyed something - usually this is not needed");
                    // Unity's Destroy takes effect at the end of the frame, so the old item still
                    // counts as a child of the slot for the rest of this frame.
                    Destroy(n_Slot.GetChild(1).gameObject);
                }                
            }
        }

        //Spawn equipment into invicisible bars
        int i = 0;
        foreach (List<Equipment> n_List in ListOfHeroEquipLists)
        {
            foreach (Equipment n_Item in n_List)
            {
                GameObject m = Instantiate(EquipmentTemplate);
                m.GetComponent<ItemDetails>().containeditem = n_Item;

                // A bar's children are its slots in the order Weapon 0, Chest 1 and Accessory 2.
                // Any other slot value leaves the spawned item at the scene root.
                switch (n_Item.equipSlot)
                {
                    case EquipmentSlot.Weapon:
                        {
                            m.transform.SetParent(CharacterEquipBars[i].GetChild(0), false);
                            break;
                        }

                    case EquipmentSlot.Chest:
                        {
                            m.transform.SetParent(CharacterEquipBars[i].GetChild(1), false);
                            break;
                        }

                    case EquipmentSlot.Accessory:
                        {
                            m.transform.SetParent(CharacterEquipBars[i].GetChild(2), false);
                            break;
                        }
                }
            }
            i++;
        }

        //Apply stats.
        RecalculateTeamModifiers();
    }

    /// <summary>
    /// equipbarindex counts from 1, so 1 fills Enemy1Equipment, which is position 0 in
    /// ListOfEnemyEquipLists. Values outside 1 to 4, including 0, add nothing.
    /// </summary>
    public void AddEnemyGear(int equipbarindex, Equipment equipment)
    {
        switch (equipbarindex)
        {
            case 1:
                Enemy1Equipment.Add(equipment);
                break;

            case 2:
                Enemy2Equipment.Add(equipment);
                break;

            case 3:
                Enemy3Equipment.Add(equipment);
                break;

            case 4:
                Enemy4Equipment.Add(equipment);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Only the lists are emptied; enemy stats keep their gear bonuses until
    /// RecalculateEnemyModifiers runs.
    /// </summary>
    public void ClearEnemyGear()
    {
        Enemy1Equipment.Clear();
        Enemy2Equipment.Clear();
        Enemy3Equipment.Clear();
        Enemy4Equipment.Clear();
    }
}
