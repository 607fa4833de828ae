/*
 * Holds the game's content tables as one scene-wide component and hands out random picks from
 * them. Awake keeps the first instance, and CreateDataTables then fills the event, name, taunt,
 * title and item-name lists from tab-separated text assets, sorts skills and perks into three
 * rarity tiers, builds the emperor demand and desire lists, and, when ProfileManager.instance.DLC
 * is set, merges the DLC races and gear into the base lists. Most getters index a list with
 * Random.Range(0, Count), whose integer form excludes the upper bound, so each needs its list
 * non-empty and already built by CreateDataTables. Several getters redraw a bounded number of
 * times to meet a filter and return the last draw if none passes.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class DataTables : MonoBehaviour
{

    /// <summary>
    /// Set by the first DataTables to run Awake; any later copy sees it non-null and destroys
    /// itself.
    /// </summary>
    public static DataTables instance;

    /// <summary>
    /// Base skill pool from the inspector. CreateSkillTiers appends the DLC skills to it and then
    /// copies every entry into exactly one of the three tier lists below by rarity: Epic to level
    /// 3, Rare to level 2, anything else to level 1. GetRandomSkill draws from this full list only
    /// when asked for rarity 99.
    /// </summary>
    public List<Skill> ListOfSkills = new List<Skill>();
    public List<Skill> ListOfSkillsLevel1 = new List<Skill>();
    public List<Skill> ListOfSkillsLevel2 = new List<Skill>();
    public List<Skill> ListOfSkillsLevel3 = new List<Skill>();


    /// <summary>
    /// Same arrangement as the skills, with ListOfDLCPerks appended by CreatePerkTiers when DLC is
    /// on.
    /// </summary>
    public List<Perk> ListOfPerks = new List<Perk>();

    public List<Perk> ListOfPerksLevel1 = new List<Perk>();
    public List<Perk> ListOfPerksLevel2 = new List<Perk>();
    public List<Perk> ListOfPerksLevel3 = new List<Perk>();

    /// <summary>
    /// Pool of all gear, used when no slot is asked for. ExtraDLCAdjustments appends each DLC
    /// weapon, armor and accessory both here and to its slot list below, so DLC gear can come from
    /// either path of GetRandomEquipment.
    /// </summary>
    public List<Equipment> ListOfEquipment = new List<Equipment>();
    public List<Equipment> ListOfWeapons = new List<Equipment>();
    public List<Equipment> ListOfArmor = new List<Equipment>();
    public List<Equipment> ListOfAccessories = new List<Equipment>();
    public List<Equipment> ListOfSpecialEquipment = new List<Equipment>();

    public List<Equipment> ListOfCursedEquipment = new List<Equipment>();

    public List<Equipment> ListOfSpecialTrinkets = new List<Equipment>();


    public List<Equipment> ListOfAllSpecialStuff = new List<Equipment>();

    /// <summary>
    /// Playable race templates drawn by GetRandomCharacter; DLC races are appended when DLC is on.
    /// </summary>
    public List<CharacterTemplate> ListOfRaces = new List<CharacterTemplate>();

    public List<CharacterTemplate> ListOfBosses = new List<CharacterTemplate>();
    public List<CharacterTemplate> ListOfSpecialCharacters = new List<CharacterTemplate>();

    /// <summary>
    /// Drawn by GetRandomItem on its 20 percent branch and by GetRandomItemNonEquip.
    /// </summary>
    public List<Spellbook> ListOfSpellbooks = new List<Spellbook>();

    /// <summary>
    /// Filled by LoadEvents according to id: below 1000 into ListOfEvents, 1000 to 1999 into
    /// ListOfSpecialEvents, 2000 and up into ListOfContinuationEvents, each in file row order.
    /// </summary>
    public List<TownEvent> ListOfEvents = new List<TownEvent>();
    public List<TownEvent> ListOfSpecialEvents = new List<TownEvent>();
    public List<TownEvent> ListOfContinuationEvents = new List<TownEvent>();

    /// <summary>
    /// Indexed by event id rather than by load order: the id itself for regular events, id minus
    /// 1000 for special and id minus 2000 for continuation events, so a picture's position must
    /// equal its event's id offset and each list must reach the highest id loaded.
    /// </summary>
    public List<Sprite> ListOfEventPictures = new List<Sprite>();
    public List<Sprite> ListOfSpecialEventPictures = new List<Sprite>();
    public List<Sprite> ListOfContinuationEventPictures = new List<Sprite>();


    /// <summary>
    /// One list per column of characternamedata, filled by LoadCharacterNames and chosen by race in
    /// GetRandomCharacterName.
    /// </summary>
    public List<string> MinotaurNames = new List<string>();
    public List<string> WerewolfNames = new List<string>();
    public List<string> ElfNames = new List<string>();
    public List<string> DryadNames = new List<string>();
    public List<string> VampireNames = new List<string>();
    public List<string> DemonNames = new List<string>();
    public List<string> WizardNames = new List<string>();
    public List<string> WhispererNames = new List<string>();
    public List<string> GnomeNames = new List<string>();
    public List<string> TrollNames = new List<string>();
    public List<string> UndineNames = new List<string>();
    public List<string> LizardNames = new List<string>();
    public List<string> MiscNames = new List<string>();

    /// <summary>
    /// Filled from the two columns of tauntdata. GetRandomBeforeBattleTaunt reads only the count of
    /// BeforeBattleTaunts and returns a localized lookup instead of its text, while
    /// AfterDeathTaunts entries are returned as stored.
    /// </summary>
    public List<string> BeforeBattleTaunts = new List<string>();
    public List<string> AfterDeathTaunts = new List<string>();

    public List<string> ListOfTitles = new List<string>();

    /// <summary>
    /// Built in code by CreateEmperorDemandsAndDesires rather than from a text asset; the getters
    /// compare entries against exact strings.
    /// </summary>
    public List<string> EmperorDemands = new List<string>();
    public List<string> EmperorDesires = new List<string>();

    /// <summary>
    /// Filled from the four columns of itemnamedata; GetRandomItemName joins one adjective with one
    /// noun from the slot's list.
    /// </summary>
    public List<string> ListOfAdjectives = new List<string>();
    public List<string> ListOfWeaponNames = new List<string>();
    public List<string> ListOfArmorNames = new List<string>();
    public List<string> ListOfAccessoryNames = new List<string>();

    /// <summary>
    /// Each asset is read as rows split on newline and cells split on tab, with the first row
    /// treated as a header and skipped.
    /// </summary>
    [SerializeField]
    private TextAsset tauntdata;
    [SerializeField]
    private TextAsset eventdata;
    [SerializeField]
    private TextAsset characternamedata;
    [SerializeField]
    private TextAsset titledata;
    [SerializeField]
    private TextAsset itemnamedata;

    /// <summary>
    /// Drawn only by GetRandomBow.
    /// </summary>
    public List<Equipment> ListOfBows = new List<Equipment>();
    /// <summary>
    /// CreateSkillTiers adds these to ListOfSkills when DLC is on, while GetRandomBowSkill draws
    /// from this list directly.
    /// </summary>
    public List<Skill> ListOfBowSkills = new List<Skill>();
    /// <summary>
    /// Added to ListOfSkills only when both DLC and ProfileManager.instance.BloodEnabled are on.
    /// </summary>
    public List<Skill> ListOfBloodSkills = new List<Skill>();

    /// <summary>
    /// This and the DLC lists below are merged into the base lists only when
    /// ProfileManager.instance.DLC is true; otherwise nothing in this class reads them.
    /// </summary>
    public List<Skill> ListOfAdditionalDLCSkills = new List<Skill>();

    public List<Perk> ListOfDLCPerks = new List<Perk>();

    public List<CharacterTemplate> ListOfDLCRaces = new List<CharacterTemplate>();

    public List<Equipment> ListOfDLCWeapons = new List<Equipment>();
    public List<Equipment> ListOfDLCArmor = new List<Equipment>();
    public List<Equipment> ListOfDLCAccessories = new List<Equipment>();

    void Awake()
    {
        // A second DataTables destroys its whole GameObject and returns before CreateDataTables,
        // so a duplicate never reloads or appends to the tables of the kept instance.
        if(instance != null)
        {
            Debug.Log("Duplicate");
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        CreateDataTables();
    }

    /// <summary>
    /// Only LoadEvents and the tier lists clear before refilling; the name, taunt, title, item-name
    /// and emperor lists, ListOfSkills and ListOfPerks when DLC is on, and the DLC race and gear
    /// merges all append, so calling this again adds those entries a second time.
    /// </summary>
    public void CreateDataTables()
    {
        LoadEvents();

        LoadCharacterNames();
        LoadTaunts();
        LoadTitles();
        LoadItemNames();

        // The DLC skills and perks are appended inside these two calls before the tiers are
        // sorted; ExtraDLCAdjustments runs last and touches only races and equipment, so it does
        // not change the tiers.
        CreateSkillTiers();
        CreatePerkTiers();
        CreateEmperorDemandsAndDesires();


        // ProfileManager.instance must already be set when this Awake runs, since this check, the
        // tier builders and the emperor list builder all read it.
        if (ProfileManager.instance.DLC)
        {
            ExtraDLCAdjustments();
        }
    }

    /// <summary>
    /// Appends each DLC race to ListOfRaces and each DLC weapon, armor and accessory to both its
    /// slot list and ListOfEquipment; nothing is removed or de-duplicated, so a second call adds
    /// the same entries again.
    /// </summary>
    public void ExtraDLCAdjustments()
    {
        foreach(CharacterTemplate Race in ListOfDLCRaces)
        {
            ListOfRaces.Add(Race);
        }

        foreach (Equipment Weapon in ListOfDLCWeapons)
        {
            ListOfWeapons.Add(Weapon);
            ListOfEquipment.Add(Weapon);
        }

        foreach (Equipment Armor in ListOfDLCArmor)
        {
            ListOfArmor.Add(Armor);
            ListOfEquipment.Add(Armor);
        }

        foreach (Equipment Accessory in ListOfDLCAccessories)
        {
            ListOfAccessories.Add(Accessory);
            ListOfEquipment.Add(Accessory);
        }

    }

    /// <summary>
    /// Random.Range(0, 100) yields 0 to 99, and the 20 values 80 to 99 choose a spellbook, so about
    /// one item in five is a spellbook and the rest come from ListOfEquipment.
    /// </summary>
    public Item GetRandomItem()
    {
        if(Random.Range(0, 100) >= 80)
        {
            return ListOfSpellbooks[Random.Range(0, ListOfSpellbooks.Count)];
        }
        else
        {
            return ListOfEquipment[Random.Range(0, ListOfEquipment.Count)];
        }



    }

    /// <summary>
    /// Builds a name from an adjective, a space and a noun, each drawn independently. Weapon and
    /// Armor use their own noun lists; every other slot value, including Accessory and Random, uses
    /// ListOfAccessoryNames.
    /// </summary>
    public string GetRandomItemName(EquipmentSlot slot)
    {
        if(slot == EquipmentSlot.Weapon)
        {
            return ListOfAdjectives[Random.Range(0, ListOfAdjectives.Count)] + " " + ListOfWeaponNames[Random.Range(0, ListOfWeaponNames.Count)];
        }
        else if(slot == EquipmentSlot.Armor)
        {
            return ListOfAdjectives[Random.Range(0, ListOfAdjectives.Count)] + " " + ListOfArmorNames[Random.Range(0, ListOfArmorNames.Count)];
        }
        else 
        {
            return ListOfAdjectives[Random.Range(0, ListOfAdjectives.Count)] + " " + ListOfAccessoryNames[Random.Range(0, ListOfAccessoryNames.Count)];
        }
    }

    /// <summary>
    /// With slot Random the type filter is skipped and one draw from ListOfEquipment is returned.
    /// For any other slot it draws up to 50 times until an item passes the type check; if none
    /// passes, the 50th draw is returned anyway. A slot value other than Weapon, Armor, Accessory
    /// or Random draws from ListOfEquipment but is still filtered.
    /// </summary>
    public Equipment GetRandomEquipment(EquipmentSlot slot = EquipmentSlot.Random, classType type = classType.Balanced, bool ExactMatch = false)
    {
        Equipment TempEquipment;
        if(slot == EquipmentSlot.Random)
        {
            TempEquipment = ListOfEquipment[Random.Range(0, ListOfEquipment.Count)];
        }
        else
        {
            int counter = 0;

            // counter counts rejected draws only, since an accepted draw breaks out before the
            // increment.
            do
            {
                if (slot == EquipmentSlot.Weapon)
                {
                    TempEquipment = ListOfWeapons[Random.Range(0, ListOfWeapons.Count)];
                }
                else if (slot == EquipmentSlot.Armor)
                {
                    TempEquipment = ListOfArmor[Random.Range(0, ListOfArmor.Count)];
                }
                else if (slot == EquipmentSlot.Accessory)
                {
                    TempEquipment = ListOfAccessories[Random.Range(0, ListOfAccessories.Count)];
                }
                else
                {
                    TempEquipment = ListOfEquipment[Random.Range(0, ListOfEquipment.Count)];
                }
                // An exact match takes only the type asked for. Otherwise a Balanced request, the
                // exact type or Balanced gear is accepted.
                if (ExactMatch == true && TempEquipment.EquipmentMainType == type || (ExactMatch == false && (type == classType.Balanced || type == TempEquipment.EquipmentMainType || TempEquipment.EquipmentMainType == classType.Balanced)))
                {
                    break;
                }
                counter += 1;
            } while (counter != 50);
        }





        return TempEquipment;
    }

    /// <summary>
    /// The bow, bow-skill and spellbook pickers make one unfiltered draw and need their list
    /// non-empty.
    /// </summary>
    public Equipment GetRandomBow()
    {
        return ListOfBows[Random.Range(0, ListOfBows.Count)];
    }

    public Skill GetRandomBowSkill()
    {
        return ListOfBowSkills[Random.Range(0, ListOfBowSkills.Count)];
    }

    public Item GetRandomItemNonEquip()
    {
        return ListOfSpellbooks[Random.Range(0, ListOfSpellbooks.Count)];
    }
    /// <summary>
    /// Draws up to 30 skills and returns the first accepted one, or the 30th draw with a log line
    /// if none is accepted. A rarity of 1, 2 or 3 forces that tier and 99 uses the whole
    /// ListOfSkills, but only for the first three draws; any other rarity, and every draw from the
    /// fourth on, rolls the tier from the GlobalVariables thresholds plus chancebonus.
    /// </summary>
    public Skill GetRandomSkill(int chancebonus = 0, int rarity = 0, bool AI = false, classType type = classType.Balanced, bool EpicsPossible = true, bool forcetype = false, bool ExactMatch = false)
    {
        Skill TempSkill;
        int counter = 0;
        bool Found = false;
        do
        {
            // Resetting rarity at the start of the fourth pass lets later draws leave a forced
            // tier in which no skill passes the filter.
            if(counter == 3)
            {
                rarity = 0;
            }
            counter += 1;
            if(rarity == 3)
            {
                TempSkill = ListOfSkillsLevel3[Random.Range(0, ListOfSkillsLevel3.Count)];
            }
            else if(rarity == 2)
            {
                TempSkill = ListOfSkillsLevel2[Random.Range(0, ListOfSkillsLevel2.Count)];
            }
            else if(rarity == 1)
            {
                TempSkill = ListOfSkillsLevel1[Random.Range(0, ListOfSkillsLevel1.Count)];
            }
            else if(rarity == 99)
            {
                TempSkill = ListOfSkills[Random.Range(0, ListOfSkills.Count)];
            }
            else
            {
                // For example, with level-3 and level-2 thresholds of 5 and 25 and a chancebonus
                // of 10, a roll of 12 gives Epic, 30 gives Rare and 40 gives Common; if
                // EpicsPossible is false, the roll of 12 fails the first test and becomes Rare.
                int RarityResult = Random.Range(0, 100);
                if ((RarityResult < GlobalVariables.instance.SkillRarityNewRecruitLevel3 + chancebonus) && EpicsPossible)
                {
                    TempSkill = ListOfSkillsLevel3[Random.Range(0, ListOfSkillsLevel3.Count)];
                }
                else if (RarityResult < GlobalVariables.instance.SkillRarityNewRecruitLevel2 + chancebonus)
                {
                    TempSkill = ListOfSkillsLevel2[Random.Range(0, ListOfSkillsLevel2.Count)];
                }
                else
                {
                    TempSkill = ListOfSkillsLevel1[Random.Range(0, ListOfSkillsLevel1.Count)];
                }
            }
            
            // AI requests reject any skill without AIfriendly. Otherwise a skill is accepted when
            // the request is Balanced, when its ClassType equals the requested type, or when the
            // skill itself is Balanced.
            if (AI)
            {
                if (TempSkill.AIfriendly)
                {
                    if (ExactMatch == true && TempSkill.ClassType == type || (type == classType.Balanced || TempSkill.ClassType == type))
                    {
                        Found = true;
                        break;
                    }
                    else if (TempSkill.ClassType == classType.Balanced)
                    {
                        Found = true;
                        break;
                    }
                }
            }
            else
            {
                // Without AI, forcetype false accepts the first draw; with forcetype true the same
                // three cases as the AI branch apply: a Balanced request, a matching ClassType, or
                // a Balanced skill.
                if (!forcetype || ExactMatch == true && TempSkill.ClassType == type || (type == classType.Balanced || TempSkill.ClassType == type || TempSkill.ClassType == classType.Balanced))
                {
                    Found = true;
                    break;
                }
            }
        } while (counter != 30);
        // Found stays false only when all 30 draws were rejected; the last draw is still returned.
        if(!Found)
        {
            Debug.Log("!!!Choosing skill went over counter");
        }

        if(TempSkill == null)
        {
            Debug.Log("<color=red>THIS SHOULD NOT HAPPEN! DATATABLES RETURNED SKILL NULL</color>");
        }
        return TempSkill;
    }

    public CharacterTemplate GetRandomCharacter()
    {
        return ListOfRaces[Random.Range(0, ListOfRaces.Count)];
    }

    public CharacterTemplate GetRandomBoss()
    {
        return ListOfBosses[Random.Range(0, ListOfBosses.Count)];
    }

    public CharacterTemplate GetRandomSpecialCharacter()
    {
        return ListOfSpecialCharacters[Random.Range(0, ListOfSpecialCharacters.Count)];
    }

    public Equipment GetRandomSpecialEquipment()
    {
        return ListOfSpecialEquipment[Random.Range(0, ListOfSpecialEquipment.Count)];
    }

    public Equipment GetRandomCursedEquipment()
    {
        return ListOfCursedEquipment[Random.Range(0, ListOfCursedEquipment.Count)];
    }

    public Equipment GetRandomSpecialTrinket()
    {
        return ListOfSpecialTrinkets[Random.Range(0, ListOfSpecialTrinkets.Count)];
    }

    /// <summary>
    /// Chooses the tier the same way as GetRandomSkill, but with no EpicsPossible switch, no type
    /// filter and no fallback from a forced rarity. It redraws only when PreventAmnesiac is true
    /// and the perk's name is exactly Amnesiac: each such draw adds 1 to counter and the loop goes
    /// on while counter is at most 10, so it makes at most 11 draws.
    /// </summary>
    public Perk GetRandomPerk(int chancebonus = 0, int rarity = 0, bool PreventAmnesiac = false)
    { 
        int counter = 0;
        Perk TempPerk;
        do
        {

            if (rarity == 3)
            {
                TempPerk = ListOfPerksLevel3[Random.Range(0, ListOfPerksLevel3.Count)];
            }
            else if(rarity == 2)
            {
                TempPerk = ListOfPerksLevel2[Random.Range(0, ListOfPerksLevel2.Count)];
            }
            else if(rarity == 1)
            {
                TempPerk = ListOfPerksLevel1[Random.Range(0, ListOfPerksLevel1.Count)];
            }
            else if(rarity == 99)
            {
                TempPerk = ListOfPerks[Random.Range(0, ListOfPerks.Count)];
            }
            else
            {
                int RarityResult = Random.Range(0, 100);
                if (RarityResult < GlobalVariables.instance.PerkRarityNewRecruitLevel3 + chancebonus)
                {
                    TempPerk = ListOfPerksLevel3[Random.Range(0, ListOfPerksLevel3.Count)];
                }
                else if (RarityResult < GlobalVariables.instance.PerkRarityNewRecruitLevel2 + chancebonus)
                {
                    TempPerk = ListOfPerksLevel2[Random.Range(0, ListOfPerksLevel2.Count)];
                }
                else
                {
                    TempPerk = ListOfPerksLevel1[Random.Range(0, ListOfPerksLevel1.Count)];
                }
            }
            


            if(PreventAmnesiac && TempPerk.name == "Amnesiac")
            {
                counter += 1;
                continue;
            }
            else
            {
                break;
            }
        } while (counter <= 10);

        // counter reaches 11 only when all 11 draws were Amnesiac, and that last Amnesiac perk is
        // still returned.
        if(counter >= 11)
        {
            Debug.Log("!!!Perk counter hit 10");
        }


        return TempPerk;
    }

    /// <summary>
    /// Draws regular events until one whose id is not in ProgressManager.instance.CompletedEvents
    /// comes up; ids are compared, not references. The limit check runs before counter rises, so
    /// the 51st draw is returned even if completed, which ends the call when every event is
    /// completed.
    /// </summary>
    public TownEvent GetRandomEvent()
    {
        int counter = 0;
        TownEvent RandomEvent = null;
        do
        {
            RandomEvent = ListOfEvents[Random.Range(0, ListOfEvents.Count)];
            // Completed is reset for each draw and set when any completed event shares its id; the
            // scan does not stop at the first match.
            bool Completed = false;
            foreach(TownEvent Event in ProgressManager.instance.CompletedEvents)
            {
                if(Event.id == RandomEvent.id)
                {
                    Completed = true;
                }
            }
            if(Completed == false || counter >= 50)
            {
                break;
            }
            counter += 1;
        } while (true);

        return RandomEvent;
    }

    /// <summary>
    /// Maps an id in the 1000 range to a position, so 1003 gives index 3. The position matches the
    /// id only if the special events were loaded in id order from 1000 with no gaps, since
    /// LoadEvents appends them in row order; an id below 1000 gives a negative index.
    /// </summary>
    public TownEvent GetSpecificSpecialEvent(int EventID)
    {
        return ListOfSpecialEvents[EventID - 1000];
    }

    public string GetRandomTitle()
    {
        return ListOfTitles[Random.Range(0, ListOfTitles.Count)];
    }

    /// <summary>
    /// Fiendling draws from DemonNames, and any race not tested here falls back to MiscNames.
    /// </summary>
    public string GetRandomCharacterName(CharacterTemplate Character)
    {
        if(Character.Race == CharacterRace.Minotaur)
        {
            return MinotaurNames[Random.Range(0, MinotaurNames.Count)];
        }
        else if (Character.Race == CharacterRace.Werewolf)
        {
            return WerewolfNames[Random.Range(0, WerewolfNames.Count)];
        }
        else if (Character.Race == CharacterRace.Elf)
        {
            return ElfNames[Random.Range(0, ElfNames.Count)];
        }
        else if (Character.Race == CharacterRace.Dryad)
        {
            return DryadNames[Random.Range(0, DryadNames.Count)];
        }
        else if (Character.Race == CharacterRace.Vampire)
        {
            return VampireNames[Random.Range(0, VampireNames.Count)];
        }
        else if (Character.Race == CharacterRace.Fiendling)
        {
            return DemonNames[Random.Range(0, DemonNames.Count)];
        }
        else if (Character.Race == CharacterRace.Wizard)
        {
            return WizardNames[Random.Range(0, WizardNames.Count)];
        }
        else if (Character.Race == CharacterRace.Whisperer)
        {
            return WhispererNames[Random.Range(0, WhispererNames.Count)];
        }
        else if (Character.Race == CharacterRace.Gnome)
        {
            return GnomeNames[Random.Range(0, GnomeNames.Count)];
        }
        else if (Character.Race == CharacterRace.Troll)
        {
            return TrollNames[Random.Range(0, TrollNames.Count)];
        }
        else if (Character.Race == CharacterRace.Undine)
        {
            return UndineNames[Random.Range(0, UndineNames.Count)];
        }
        else if (Character.Race == CharacterRace.Lizard)
        {
            return LizardNames[Random.Range(0, LizardNames.Count)];
        }
        else 
        {
            return MiscNames[Random.Range(0, MiscNames.Count)];
        }
    }

    /// <summary>
    /// An index of 4 becomes the key TAUNT/TAUNT_4, which LocalizationManager.GetTranslation
    /// resolves, so the localization terms must run from TAUNT_0 up to one less than the number of
    /// taunt rows.
    /// </summary>
    public string GetRandomBeforeBattleTaunt()
    {
        int tauntIndex = Random.Range(0, BeforeBattleTaunts.Count);
        return LocalizationManager.GetTranslation("TAUNT/TAUNT_" + tauntIndex.ToString());
    }

    public string GetRandomAfterDeathTaunt()
    {
        return AfterDeathTaunts[Random.Range(0, AfterDeathTaunts.Count)];
    }

    /// <summary>
    /// With blood off, a draw of Carnage is redrawn. The counter check runs before each draw, so
    /// after ten draws that were all Carnage the eleventh pass returns the placeholder ---. With
    /// blood on, the first draw is always returned.
    /// </summary>
    public string GetRandomEmperorDesire()
    {
        int counter = 0;
        string Generated = "";
        do
        {
            if(counter == 10)
            {
                Generated = "---";
                break;
            }
            counter += 1;
            Generated = EmperorDesires[Random.Range(0, EmperorDesires.Count)];
        } while (ProfileManager.instance.BloodEnabled == false && Generated == "Carnage");

        return Generated;
    }

    /// <summary>
    /// Same pattern as GetRandomEmperorDesire, with Clean fight as the entry redrawn when blood is
    /// off.
    /// </summary>
    public string GetRandomEmperorDemand()
    {
        int counter = 0;
        string Generated = "";
        do
        {
            if(counter == 10)
            {
                Generated = "---";
                break;
            }
            counter += 1;
            Generated = EmperorDemands[Random.Range(0, EmperorDemands.Count)];
        } while (ProfileManager.instance.BloodEnabled == false && Generated == "Clean fight");

        return Generated;
    }

    /// <summary>
    /// Clears only the tier lists, then, when DLC is on, appends bow skills and extra DLC skills to
    /// ListOfSkills, plus blood skills if BloodEnabled is also on. Every ListOfSkills entry then
    /// goes into exactly one tier.
    /// </summary>
    public void CreateSkillTiers()
    {
        ListOfSkillsLevel1.Clear();
        ListOfSkillsLevel2.Clear();
        ListOfSkillsLevel3.Clear();
        if (ProfileManager.instance.DLC)
        {
            foreach (Skill bowskill in ListOfBowSkills)
            {
                ListOfSkills.Add(bowskill);
            }

            foreach(Skill dlcskill in ListOfAdditionalDLCSkills)
            {
                ListOfSkills.Add(dlcskill);
            }

            if (ProfileManager.instance.BloodEnabled)
            {
                foreach (Skill bloodskill in ListOfBloodSkills)
                {
                    ListOfSkills.Add(bloodskill);
                }
            }
        }


        

        foreach (Skill skill in ListOfSkills)
        {

            if (skill.SkillRarity == Rarity.Epic)
            {
                ListOfSkillsLevel3.Add(skill);
            }
            else if (skill.SkillRarity == Rarity.Rare)
            {
                ListOfSkillsLevel2.Add(skill);
            }
            else
            {
                ListOfSkillsLevel1.Add(skill);
            }
        }



    }

    /// <summary>
    /// Same steps as CreateSkillTiers for perks: ListOfDLCPerks is appended when DLC is on, and
    /// PerkRarity picks the tier.
    /// </summary>
    public void CreatePerkTiers()
    {

        ListOfPerksLevel1.Clear();
        ListOfPerksLevel2.Clear();
        ListOfPerksLevel3.Clear();

        if (ProfileManager.instance.DLC)
        {
            foreach (Perk perk in ListOfDLCPerks)
            {
                ListOfPerks.Add(perk);
            }
        }
        foreach (Perk perk in ListOfPerks)
        {

            if (perk.PerkRarity == Rarity.Epic)
            {
                ListOfPerksLevel3.Add(perk);
            }
            else if (perk.PerkRarity == Rarity.Rare)
            {
                ListOfPerksLevel2.Add(perk);
            }
            else
            {
                ListOfPerksLevel1.Add(perk);
            }
        }
    }

    /// <summary>
    /// Appends fixed entries without clearing. GetRandomEmperorDemand and GetRandomEmperorDesire
    /// compare against the exact texts Clean fight and Carnage, so renaming either here needs the
    /// matching string there changed too.
    /// </summary>
    public void CreateEmperorDemandsAndDesires()
    {
        EmperorDemands.Add("No rushing");
        EmperorDemands.Add("High spirits");
        EmperorDemands.Add("Clean fight");
        EmperorDemands.Add("Snail pace");
        EmperorDemands.Add("Slow burn");
        EmperorDemands.Add("Fast match");
        EmperorDemands.Add("Ordinary hits");
        EmperorDemands.Add("Flawless win");
        EmperorDemands.Add("Unmatched champion");
        EmperorDemands.Add("Melee knockouts");
        EmperorDemands.Add("Ranged knockouts");
        EmperorDemands.Add("Special knockouts");
        EmperorDemands.Add("Honest fight");
        EmperorDemands.Add("Fair fight");

        EmperorDesires.Add("Overkill");
        EmperorDesires.Add("Precise knockout");
        EmperorDesires.Add("Long match");
        EmperorDesires.Add("Assisted flight");
        EmperorDesires.Add("Collateral damage");
        EmperorDesires.Add("Even match");
        EmperorDesires.Add("Enhancements");
        EmperorDesires.Add("Ailments");
        EmperorDesires.Add("Carnage");
        EmperorDesires.Add("Devastating blow");
        EmperorDesires.Add("Quick knockout");
        EmperorDesires.Add("Delayed knockout");
        EmperorDesires.Add("Sprinting");
        EmperorDesires.Add("Close call");
        EmperorDesires.Add("Chain knockouts");

        // DLC adds two demands and four desires.
        if (ProfileManager.instance.DLC)
        {
            EmperorDemands.Add("Close combat");
            EmperorDemands.Add("Natural selection");
            EmperorDesires.Add("Slick moves");
            EmperorDesires.Add("Sturdiness");
            EmperorDesires.Add("Mortal collision");
            EmperorDesires.Add("Mass afflictions");
        }
    }

    /// <summary>
    /// Clears the three event lists and refills them from eventdata. Each row needs at least 46
    /// tab-separated cells, indexes 0 to 45; a row with an empty first cell is skipped, and every
    /// numeric cell is read with int.TryParse, so a blank or non-numeric cell becomes 0.
    /// </summary>
    public void LoadEvents()
    {
        
        ListOfEvents.Clear();
        ListOfSpecialEvents.Clear();
        ListOfContinuationEvents.Clear();
        string[] Rows = eventdata.text.Split(new char[] { '\n' } );

        // Starts at 1 to skip the header and stops one short of the end, leaving out the piece
        // after the final newline; a file without a trailing newline therefore loses its last row.
        for (int i = 1; i < Rows.Length-1; i++)
        {
            string[] Rowdata = Rows[i].Split(new char[] { '\t' } );

            if (Rowdata[0] != "")
            {
                TownEvent NewEvent = new TownEvent();
                int.TryParse(Rowdata[1], out NewEvent.id);
                // Ids up to 45 and from 1000 up always load; ids 46 to 999 load only with DLC on,
                // so id 50, for example, is dropped without DLC.
                if (NewEvent.id <= 45 || NewEvent.id >= 1000 || ProfileManager.instance.DLC)
                {
                    NewEvent.Title = Rowdata[2];
                    NewEvent.EventText = Rowdata[3];

                    // Each of the four choices takes ten cells in the same order, starting at 4,
                    // 14, 24 and 34: text, success chance, success action, success value, success
                    // text, fail action, fail value, fail text, static action, static action
                    // value.
                    NewEvent.Choice1Text = Rowdata[4];
                    int.TryParse(Rowdata[5], out NewEvent.Choice1SuccessChance);
                    NewEvent.Choice1SuccessAction = Rowdata[6];
                    int.TryParse(Rowdata[7], out NewEvent.Choice1SuccessValue);
                    NewEvent.Choice1SuccessText = Rowdata[8];
                    NewEvent.Choice1FailAction = Rowdata[9];
                    int.TryParse(Rowdata[10], out NewEvent.Choice1FailValue);
                    NewEvent.Choice1FailText = Rowdata[11];
                    NewEvent.Choice1StaticAction = Rowdata[12];
                    int.TryParse(Rowdata[13], out NewEvent.Choice1StaticActionValue);


                    NewEvent.Choice2Text = Rowdata[14];
                    int.TryParse(Rowdata[15], out NewEvent.Choice2SuccessChance);
                    NewEvent.Choice2SuccessAction = Rowdata[16];
                    int.TryParse(Rowdata[17], out NewEvent.Choice2SuccessValue);
                    NewEvent.Choice2SuccessText = Rowdata[18];
                    NewEvent.Choice2FailAction = Rowdata[19];
                    int.TryParse(Rowdata[20], out NewEvent.Choice2FailValue);
                    NewEvent.Choice2FailText = Rowdata[21];
                    NewEvent.Choice2StaticAction = Rowdata[22];
                    int.TryParse(Rowdata[23], out NewEvent.Choice2StaticActionValue);


                    NewEvent.Choice3Text = Rowdata[24];
                    int.TryParse(Rowdata[25], out NewEvent.Choice3SuccessChance);
                    NewEvent.Choice3SuccessAction = Rowdata[26];
                    int.TryParse(Rowdata[27], out NewEvent.Choice3SuccessValue);
                    NewEvent.Choice3SuccessText = Rowdata[28];
                    NewEvent.Choice3FailAction = Rowdata[29];
                    int.TryParse(Rowdata[30], out NewEvent.Choice3FailValue);
                    NewEvent.Choice3FailText = Rowdata[31];
                    NewEvent.Choice3StaticAction = Rowdata[32];
                    int.TryParse(Rowdata[33], out NewEvent.Choice3StaticActionValue);


                    NewEvent.Choice4Text = Rowdata[34];
                    int.TryParse(Rowdata[35], out NewEvent.Choice4SuccessChance);
                    NewEvent.Choice4SuccessAction = Rowdata[36];
                    int.TryParse(Rowdata[37], out NewEvent.Choice4SuccessValue);
                    NewEvent.Choice4SuccessText = Rowdata[38];
                    NewEvent.Choice4FailAction = Rowdata[39];
                    int.TryParse(Rowdata[40], out NewEvent.Choice4FailValue);
                    NewEvent.Choice4FailText = Rowdata[41];
                    NewEvent.Choice4StaticAction = Rowdata[42];
                    int.TryParse(Rowdata[43], out NewEvent.Choice4StaticActionValue);

                    // Cells 44 and 45 hold the quest static action and its value.
                    NewEvent.QuestStaticAction = Rowdata[44];
                    int.TryParse(Rowdata[45], out NewEvent.QuestStaticActionValue);

                    // The id picks both the target list and the picture: 2003 takes continuation
                    // picture 3, 1002 takes special picture 2, and 12 takes regular picture 12.
                    // The event lists themselves are filled in row order, not by id.
                    if(NewEvent.id >= 2000)
                    {
                        NewEvent.EventPicture = ListOfContinuationEventPictures[NewEvent.id - 2000];
                        ListOfContinuationEvents.Add(NewEvent);
                    }
                    else if (NewEvent.id >= 1000)
                    {
                        NewEvent.EventPicture = ListOfSpecialEventPictures[NewEvent.id - 1000];
                        ListOfSpecialEvents.Add(NewEvent);
                    }
                    else
                    {
                        NewEvent.EventPicture = ListOfEventPictures[NewEvent.id];
                        ListOfEvents.Add(NewEvent);
                    }
                }
            }

        }


        
    }

    /// <summary>
    /// Each row holds one name per race in cells 0 to 12, so every row needs at least 13 cells; a
    /// blank cell is skipped, letting the columns differ in length. The lists are appended to
    /// without being cleared first.
    /// </summary>
    public void LoadCharacterNames()
    {
        string[] Rows = characternamedata.text.Split(new char[] { '\n' });

        for (int i = 1; i < Rows.Length - 1; i++)
        {
            string[] Rowdata = Rows[i].Split(new char[] { '\t' });


            if (Rowdata[0] != "")
            {
                MinotaurNames.Add(Rowdata[0]);
            }
            if (Rowdata[1] != "")
            {
                WerewolfNames.Add(Rowdata[1]);
            }
            if (Rowdata[2] != "")
            {
                ElfNames.Add(Rowdata[2]);
            }
            if (Rowdata[3] != "")
            {
                DryadNames.Add(Rowdata[3]);
            }
            if (Rowdata[4] != "")
            {
                VampireNames.Add(Rowdata[4]);
            }
            if (Rowdata[5] != "")
            {
                DemonNames.Add(Rowdata[5]);
            }
            if (Rowdata[6] != "")
            {
                WizardNames.Add(Rowdata[6]);
            }
            if (Rowdata[7] != "")
            {
                WhispererNames.Add(Rowdata[7]);
            }
            if (Rowdata[8] != "")
            {
                GnomeNames.Add(Rowdata[8]);
            }
            if (Rowdata[9] != "")
            {
                TrollNames.Add(Rowdata[9]);
            }
            if (Rowdata[10] != "")
            {
                UndineNames.Add(Rowdata[10]);
            }
            if (Rowdata[11] != "")
            {
                LizardNames.Add(Rowdata[11]);
            }
            if (Rowdata[12] != "")
            {
                MiscNames.Add(Rowdata[12]);
            }


        }

    }

    /// <summary>
    /// Cell 0 feeds BeforeBattleTaunts and cell 1 AfterDeathTaunts, each skipped when blank; every
    /// row needs at least two cells.
    /// </summary>
    public void LoadTaunts()
    {
        string[] Rows = tauntdata.text.Split(new char[] { '\n' });

        for (int i = 1; i < Rows.Length - 1; i++)
        {
            string[] Rowdata = Rows[i].Split(new char[] { '\t' });

            if (Rowdata[0] != "")
            {
                BeforeBattleTaunts.Add(Rowdata[0]);
            }
            if (Rowdata[1] != "")
            {
                AfterDeathTaunts.Add(Rowdata[1]);
            }

        }


    }

    /// <summary>
    /// Only cell 0 is read, and blank cells are skipped.
    /// </summary>
    public void LoadTitles()
    {
        string[] Rows = titledata.text.Split(new char[] { '\n' });

        for (int i = 1; i < Rows.Length - 1; i++)
        {
            string[] Rowdata = Rows[i].Split(new char[] { '\t' });

            if (Rowdata[0] != "")
            {
                ListOfTitles.Add(Rowdata[0]);
            }


        }

    }

    /// <summary>
    /// Cells 0 to 3 hold adjective, weapon, armor and accessory name parts; a blank cell skips only
    /// that part, so the four lists can differ in length.
    /// </summary>
    public void LoadItemNames()
    {
        string[] Rows = itemnamedata.text.Split(new char[] { '\n' });

        for (int i = 1; i < Rows.Length - 1; i++)
        {
            string[] Rowdata = Rows[i].Split(new char[] { '\t' });


            if (Rowdata[0] != "")
            {
                ListOfAdjectives.Add(Rowdata[0]);
            }
            if (Rowdata[1] != "")
            {
                ListOfWeaponNames.Add(Rowdata[1]);
            }
            if (Rowdata[2] != "")
            {
                ListOfArmorNames.Add(Rowdata[2]);
            }
            if (Rowdata[3] != "")
            {
                ListOfAccessoryNames.Add(Rowdata[3]);
            }

        }

    }
   
}
