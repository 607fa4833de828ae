/*
 * Represents one selectable battle reward. InitializeReward picks a character, equipment, item or
 * gold reward, either from a preset code or from a weighted roll, and shows its icon. PickReward
 * grants the reward to the team, roster, inventory or gold total and then reports itself to
 * BattleProcessor.RewardPicked; it does nothing once BattleProcessor says a reward has already
 * been picked. Hover shows a tooltip matched to the reward type, and FadeThis is a coroutine that
 * fades the button out. Only the field matching rewardType is filled.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RewardButton : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
    public Sprite GoldSprite;
    private CharacterTemplate RewardCharacter;
    private Equipment RewardEquipment;
    private Item RewardItem;
    private int RewardGoldAmount;
    private RewardType rewardType;
    public GameObject RewardSlot;
    public CanvasGroup FadeCanvas;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// A preset of 1 is a character, 2 is equipment, 3 is an item, and any other positive value is
    /// gold; 0 or less uses the random roll. The preset path always returns early and sets a glow
    /// for every reward type. rarityBonus is halved with integer division before it reaches
    /// Initialize, so 7 becomes 3.
    /// </summary>
    public void InitializeReward(int rarityBonus = 0, int presetrarity = 0, int preset = 0)
    {
        if(preset > 0)
        {
            if(preset == 1)
            {
                rewardType = RewardType.Character;
                RewardCharacter = Instantiate(DataTables.instance.GetRandomCharacter());
                RewardCharacter.Initialize(presetrarity, false, rarityBonus / 2, 5);
                RewardSlot.GetComponent<Image>().sprite = RewardCharacter.Sprite;

                GetComponent<GlowEffect>().InitializeGlow(RewardCharacter.characterRarity);
            }
            else if(preset == 2)
            {
                rewardType = RewardType.Equipment;
                RewardEquipment = Instantiate(DataTables.instance.GetRandomEquipment());
                RewardEquipment.Initialize(presetrarity, rarityBonus / 2, 5);
                RewardSlot.GetComponent<Image>().sprite = RewardEquipment.icon;

                GetComponent<GlowEffect>().InitializeGlow(RewardEquipment.itemRarity);
            }
            else if (preset == 3)
            {
                // Lowers item rarity by one or two steps: Legendary to Rare, Epic and Rare to
                // Uncommon, Uncommon to Common. Common, and values of 0 or less, pass through
                // unchanged.
                if (presetrarity > 0)
                {
                    //Items have lower rarities on average
                    if (presetrarity == (int)Rarity.Legendary)
                    {
                        presetrarity = (int)Rarity.Rare;
                    }
                    else if (presetrarity == (int)Rarity.Epic)
                    {
                        presetrarity = (int)Rarity.Uncommon;
                    }
                    else if (presetrarity == (int)Rarity.Rare)
                    {
                        presetrarity = (int)Rarity.Uncommon;
                    }
                    else if (presetrarity == (int)Rarity.Uncommon)
                    {
                        presetrarity = (int)Rarity.Common;
                    }
                }

                rewardType = RewardType.Item;
                RewardItem = Instantiate(DataTables.instance.GetRandomItemNonEquip());
                RewardItem.Initialize(presetrarity, rarityBonus / 2, 5);
                RewardSlot.GetComponent<Image>().sprite = RewardItem.icon;
                GetComponent<GlowEffect>().InitializeGlow(RewardItem.itemRarity);
            }
            else
            {
                rewardType = RewardType.Gold;
                // Below a bonus of 24 the gold equals the audience count. From 24 up it is drawn
                // from the count up to count × bonus / 24, with the upper bound excluded. For
                // example, 100 people and a bonus of 48 give 100 to 199, and a bonus of exactly 24
                // gives the count.
                if (rarityBonus >= 24)
                {
                    RewardGoldAmount = Random.Range(AudienceManager.instance.AudienceCount, AudienceManager.instance.AudienceCount * rarityBonus / 24);
                }
                else
                {
                    RewardGoldAmount = AudienceManager.instance.AudienceCount;
                }

                RewardSlot.GetComponent<Image>().sprite = GoldSprite;
                GetComponent<GlowEffect>().InitializeGlow(Rarity.Common);
            }
            return;
        }

        // The roll runs from 0 to 99, and each branch takes the top slice of what is left. With
        // chances of 10, 30 and 40, a character needs 90 to 99, equipment 60 to 89, an item 20 to
        // 59, and 0 to 19 gives gold. A branch whose room check fails passes the roll down: with a
        // full roster a roll of 95 becomes equipment, and with a full inventory anything below 90
        // becomes gold.
        int rewardRoll = Random.Range(0, 100);
        if(rewardRoll >= (100 - GlobalVariables.instance.rewardCharacterChance) && RosterManager.instance.IsThereRoom())
        {
            rewardType = RewardType.Character;
            RewardCharacter = Instantiate(DataTables.instance.GetRandomCharacter());
            RewardCharacter.Initialize(presetrarity, false, rarityBonus / 2, 5);
            RewardSlot.GetComponent<Image>().sprite = RewardCharacter.Sprite;
        }
        else if (rewardRoll >= (100 - GlobalVariables.instance.rewardCharacterChance - GlobalVariables.instance.rewardEquipmentChance) && InventoryManager.instance.IsThereRoom(1))
        {
            rewardType = RewardType.Equipment;
            RewardEquipment = Instantiate(DataTables.instance.GetRandomEquipment());
            RewardEquipment.Initialize(presetrarity, rarityBonus / 2, 5);
            RewardSlot.GetComponent<Image>().sprite = RewardEquipment.icon;
            GetComponent<GlowEffect>().InitializeGlow(RewardEquipment.itemRarity);
        }
        else if (rewardRoll >= (100 - GlobalVariables.instance.rewardCharacterChance - GlobalVariables.instance.rewardEquipmentChance - GlobalVariables.instance.rewardItemChance) && InventoryManager.instance.IsThereRoom(1))
        {
            if (presetrarity > 0)
            {
                //Items have lower rarities on average
                if (presetrarity == (int)Rarity.Legendary)
                {
                    presetrarity = (int)Rarity.Rare;
                }
                else if(presetrarity == (int)Rarity.Epic)
                {
                    presetrarity = (int)Rarity.Uncommon;
                }
                else if (presetrarity == (int)Rarity.Rare)
                {
                    presetrarity = (int)Rarity.Uncommon;
                }
                else if (presetrarity == (int)Rarity.Uncommon)
                {
                    presetrarity = (int)Rarity.Common;
                }
            }

            rewardType = RewardType.Item;
            RewardItem = Instantiate(DataTables.instance.GetRandomItemNonEquip());
            RewardItem.Initialize(presetrarity, rarityBonus / 2, 5);
            RewardSlot.GetComponent<Image>().sprite = RewardItem.icon;
        }
        else
        {
            rewardType = RewardType.Gold;
            if(rarityBonus >= 24)
            {
                RewardGoldAmount = Random.Range(AudienceManager.instance.AudienceCount, AudienceManager.instance.AudienceCount * rarityBonus / 24);
            }
            else
            {
                RewardGoldAmount = AudienceManager.instance.AudienceCount;
            }

            RewardSlot.GetComponent<Image>().sprite = GoldSprite;
        }
    }

    public void PickReward()
    {
        if (BattleProcessor.instance.EndRewardPicked)
        {
            return;
        }

        // The team is tried before the roster. If neither has room, or the inventory is full for
        // equipment or items, the method returns without granting anything or reporting, so the
        // reward can still be picked later.
        if (rewardType == RewardType.Character)
        {
            if (ProgressManager.instance.IsThereRoomInTeam())
            {
                ProgressManager.instance.AddToTeam(RewardCharacter);
            }
            else if (RosterManager.instance.IsThereRoom())
            {
                RosterManager.instance.AddToRoster(RewardCharacter);
            }
            else
            {
                Debug.Log("!!!This should not happen: Roster & Team full");
                return;
            }
        }
        else if (rewardType == RewardType.Equipment)
        {
            if (!InventoryManager.instance.IsThereRoom(1))
            {
                return;
            }
            InventoryManager.instance.AddToInventory(RewardEquipment);
        }
        else if (rewardType == RewardType.Item)
        {
            if (!InventoryManager.instance.IsThereRoom(1))
            {
                return;
            }
            InventoryManager.instance.AddToInventory(RewardItem);
        }
        else if (rewardType == RewardType.Gold)
        {
            ProgressManager.instance.ChangeGold(RewardGoldAmount);
        }

        // This is reached only after a grant, and BattleProcessor receives this button.
        BattleProcessor.instance.RewardPicked(this);
    }
    /// <summary>
    /// Lowers alpha by deltaTime × speed each frame until it reaches zero or below. At the default
    /// speed of 5, a fully opaque button fades in about a fifth of a second. It must be run with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator FadeThis(float speed = 5)
    {
        while (FadeCanvas.alpha > 0)
        {
            FadeCanvas.alpha -= Time.deltaTime * speed;
            yield return null;
        }
    }

    public string GetDescription()
    {
        if(rewardType == RewardType.Character)
        {
            return RewardCharacter.GetTooltip();
        }
        else if (rewardType == RewardType.Equipment)
        {
            return RewardEquipment.GetTooltip();
        }
        else if (rewardType == RewardType.Item)
        {
            return RewardItem.GetTooltip();
        }
        else if (rewardType == RewardType.Gold)
        {
            // Gold has no tooltip source of its own, so the amount is formatted here.
            return RewardGoldAmount + " gold.";
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Characters get the dedicated character tooltip. Equipment passes the skill and perk it
    /// grants, items are treated as a Spellbook and pass the skill it teaches, and gold uses the
    /// plain tooltip.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if(rewardType == RewardType.Character)
        {
            UIManager.instance.ShowCharacterTooltip(transform.position, RewardCharacter);
        }
        else if (rewardType == RewardType.Equipment)
        {
            UIManager.instance.ShowTooltip(transform.position, this, RewardEquipment.givesSkill, RewardEquipment.givesPerk);
        }
        else if(rewardType == RewardType.Item)
        {
            Spellbook spellbook = (Spellbook)RewardItem;
            UIManager.instance.ShowTooltip(transform.position, this, spellbook.TeachesSkill, null, true);
        }
        else
        {
            UIManager.instance.ShowTooltip(transform.position, this);
        }
    }

    /// <summary>
    /// Hides the tooltip whatever the reward type.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        UIManager.instance.HideTooltip();
    }
}
