/*
 * Builds the hover tooltip for one event reward or penalty slot from the values set on it.
 * GetDescription switches on the RewardType string. Item rewards return the item's own tooltip;
 * every other listed type fills a localized template with RewardValue, RewardValueHelper or
 * RewardCharacter.Charname. OnPointerEnter picks how the tooltip is shown: a character tooltip for
 * character rewards, an item tooltip with the item's skill or perk, or a plain one that passes
 * this slot as the source. OnPointerExit hides whichever tooltip was shown.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventRewardSlot : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{

	/// <summary>
	/// Case-sensitive key that selects both the text template in GetDescription and the tooltip
	/// kind in OnPointerEnter.
	/// </summary>
	public string RewardType;
	/// <summary>
	/// Numeric amount put into the &lt;GOLD&gt; or &lt;VALUE&gt; placeholders; for RANDOMIZEDSTATS
	/// it is the bonus, and for DECREASELUCK it may be negative.
	/// </summary>
	public int RewardValue;
	/// <summary>
	/// Text put into the &lt;TITLE&gt;, &lt;PERK&gt; or &lt;STAT&gt; placeholder, depending on
	/// RewardType.
	/// </summary>
	public string RewardValueHelper;
	public Item RewardItem;
	/// <summary>
	/// Must be set for every type whose template has &lt;CHAR&gt;, because those cases read
	/// Charname without a null check.
	/// </summary>
	public CharacterTemplate RewardCharacter;

	/// <summary>
	/// Returns the text for the current RewardType; any type with no case, such as the character
	/// rewards, yields an empty string.
	/// </summary>
	public string GetDescription()
	{
		string customisedText = "";
		switch (RewardType)
        {
			// All five item types delegate to the item, so RewardItem must be non-null for them.
			case "REWARDITEM":
				return RewardItem.GetTooltip();
			case "REWARDEQUIPMENT":
				return RewardItem.GetTooltip();
			case "REWARDSPECIALEQUIPMENT":
				return RewardItem.GetTooltip();
			case "REWARDCURSEDEQUIPMENT":
				return RewardItem.GetTooltip();
			case "REWARDSPECIALTRINKET":
				return RewardItem.GetTooltip();
			case "REWARDGOLD":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardgold");
				customisedText = customisedText.Replace("<GOLD>", RewardValue.ToString());
				return customisedText;
			case "REWARDTITLE":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardtitle");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				customisedText = customisedText.Replace("<TITLE>", RewardValueHelper);
				return customisedText;
			// This template is filled with the same <GOLD> amount as REWARDGOLD.
			case "REWARDSPACEFULL":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardfull");
				customisedText = customisedText.Replace("<GOLD>", RewardValue.ToString());
				return customisedText;
			// PAYGOLD and PUNISHLOSEGOLD read the same template, so both show identical text.
			case "PAYGOLD":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_losegold");
				customisedText = customisedText.Replace("<GOLD>", RewardValue.ToString());
				return customisedText;
			case "REWARDPERK":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardperk");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				customisedText = customisedText.Replace("<PERK>", RewardValueHelper);
				return customisedText;
			case "PUNISHLOSEGOLD":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_losegold");
				customisedText = customisedText.Replace("<GOLD>", RewardValue.ToString());
				return customisedText;
			case "PUNISHENEMYBOSS":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishbeast");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				return customisedText;
			case "RITUALGAINBOSS":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardbeast");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				return customisedText;
			case "INJURED":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishinjury");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				customisedText = customisedText.Replace("<VALUE>", RewardValue.ToString());
				return customisedText;
			case "HEALED":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardhealed");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				customisedText = customisedText.Replace("<VALUE>", RewardValue.ToString());
				return customisedText;
			case "DEAD":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishdead");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				return customisedText;
			case "ABANDON":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishabandon");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				return customisedText;
			case "RETIRED":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishretire");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				return customisedText;
			case "IMPROVED":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardimproved");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				customisedText = customisedText.Replace("<STAT>", RewardValueHelper);
				customisedText = customisedText.Replace("<VALUE>", RewardValue.ToString());
				return customisedText;
			case "REDUCED":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishreduced");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				customisedText = customisedText.Replace("<STAT>", RewardValueHelper);
				customisedText = customisedText.Replace("<VALUE>", RewardValue.ToString());
				return customisedText;
			case "RANDOMIZEDSTATS":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_randomizedstats");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				// The bonus line is appended only for a positive value; for example, RewardValue 2
				// adds a line ending in " +2", while 0 adds nothing.
				if (RewardValue > 0)
                {
					customisedText += "<br>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_bonusstats") + " +" + RewardValue;
                }
				return customisedText;
			case "RANDOMIZEDSKILLS":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_randomizedskills");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				return customisedText;
			case "BOOSTEDSKILLSENEMY":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_boostedskills");
				customisedText = customisedText.Replace("<CHAR>", RewardCharacter.Charname);
				return customisedText;
			case "INCREASELUCK":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_rewardluck");
				customisedText = customisedText.Replace("<VALUE>", RewardValue.ToString());
				customisedText = customisedText + "<br>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_luckdesc");
				return customisedText;
			case "DECREASELUCK":
				customisedText = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishluck");
				// The stored value is shown as its magnitude, so RewardValue -3 appears as 3 in
				// the text.
				customisedText = customisedText.Replace("<VALUE>", Mathf.Abs(RewardValue).ToString());
				customisedText = customisedText + "<br>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_luckdesc");
				return customisedText;
			default:
				return "";
        }
	}

	/// <summary>
	/// Chooses a tooltip form by RewardType, and the order of the checks matters because REWARDITEM
	/// is tested separately from the equipment types.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (RewardType == "REWARDCHARACTER" || RewardType == "REWARDSPECIALCHARACTER" || RewardType == "REWARDBACKFROMDEAD")
		{
			UIManager.instance.ShowCharacterTooltip(transform.position, RewardCharacter, false);
		}
		else if (RewardType == "REWARDEQUIPMENT" || RewardType == "REWARDSPECIALEQUIPMENT" || RewardType == "REWARDCURSEDEQUIPMENT" || RewardType == "REWARDSPECIALTRINKET")
        {
			// This explicit cast throws InvalidCastException unless RewardItem really is an
			// Equipment for these four types.
			Equipment eq = (Equipment) RewardItem;
			UIManager.instance.ShowTooltip(transform.position, this, eq.givesSkill, eq.givesPerk, false, false);
        }
		else if (RewardType == "REWARDITEM")
        {
			// Here, in the same way, RewardItem must be a Spellbook, because its TeachesSkill is
			// handed on to the tooltip.
			Spellbook sb = (Spellbook)RewardItem;
			UIManager.instance.ShowTooltip(transform.position, this, sb.TeachesSkill, null, true, false);
        }
		else
        {
			// Every other type passes no skill or perk, so the tooltip shows only the slot itself.
			UIManager.instance.ShowTooltip(transform.position, this, null, null, false, false);
		}
	}

	/// <summary>
	/// Hides the tooltip whichever branch of OnPointerEnter showed it.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
		UIManager.instance.HideTooltip();
	}

}
