/*
 * Fills the single recruit showcase panel with one recruit's portrait, rarity colours, stats,
 * skills and perks, and tracks which RecruitSlot is selected. A RecruitSlot calls ShowInfo with
 * its character and itself. The window then undims the previously selected slot, dims the new one
 * and rebuilds every display element from the character. Recruitchosen asks the selected slot to
 * recruit and hides the panel on success, while ClearInfo hides the panel and undims the
 * selection. The shown character is also pushed to UIManager as the active character, and
 * RecruitShowCaseHelper reads CurrentlyShownCharacter back on hover.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class RecruitShowcaseWindow : MonoBehaviour
{
    /// <summary>
    /// Global access point, used by RecruitSlot.ShowDetails to reach the window.
    /// </summary>
    public static RecruitShowcaseWindow instance;
    public CharacterTemplate CurrentlyShownCharacter;
    /// <summary>
    /// The slot whose character is on display; it stays dimmed while selected and is the target of
    /// Recruitchosen.
    /// </summary>
    private RecruitSlot ChosenSlot;
    [SerializeField] Transform ShowcaseWindow;
    [SerializeField] Transform PerkPanel;
    [SerializeField] Transform SkillPanel;
    [SerializeField] Transform MpBar;
    [SerializeField] Image PortraitPicture;
    [SerializeField] Image PortraitBorder;
    [SerializeField] Image PortraitBackground;
    [SerializeField] TextMeshProUGUI HPText;
    [SerializeField] TextMeshProUGUI MPText;
    [SerializeField] TextMeshProUGUI CharacterName;
    [SerializeField] TextMeshProUGUI CharacterTitle;
    [SerializeField] TextMeshProUGUI CharacterRace;
    [SerializeField] TextMeshProUGUI GoldCost;
    [SerializeField] TextMeshProUGUI STR, atk, kb;
    [SerializeField] TextMeshProUGUI AGI, crit, dodge, maxap;
    [SerializeField] TextMeshProUGUI WIS, mp, mdmg, mdef;
    [SerializeField] TextMeshProUGUI VIT, hp, debuffresistance;
    [SerializeField] TextMeshProUGUI ARMOR;
    [SerializeField] TextMeshProUGUI SkillsText;
    [SerializeField] GameObject SkillSlotPrefab;
    [SerializeField] GameObject PerkPrefab;
    /// <summary>
    /// Overlay groups faded in only for main stats above 20, one each for STR, AGI, WIS, VIT and
    /// ARMOR.
    /// </summary>
    [SerializeField] CanvasGroup STRCanvas, AGICanvas, WISCanvas, VITCanvas, ARMCanvas;

    void Awake()
    {
        //This is just to make sure there's only one of this singleton
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
    }

    /// <summary>
    /// Character and RecruitSlot must both be non-null, since the slot is dimmed right after being
    /// stored.
    /// </summary>
    public void ShowInfo(CharacterTemplate Character, RecruitSlot RecruitSlot)
    {
        if(TownManager.instance.FirstTimeRecruitText.gameObject.activeSelf)
        {
            TownManager.instance.FirstTimeRecruitText.gameObject.SetActive(false);
        }

        // Undims the previous selection before replacing it, so only one slot looks selected at a
        // time; choosing the same slot again undims it and then dims it again.
        if (ChosenSlot != null)
        {
            ChosenSlot.UnDimThis();
        }

        UIManager.instance.ActiveCharacter = Character;
        CurrentlyShownCharacter = Character;
        ChosenSlot = RecruitSlot;
        ChosenSlot.DimThis();

        PortraitPicture.sprite = Character.Portrait;
        AudioManager.instance.AudioEffect("ButtonClickSoft");

        // Stays white if the rarity matches none of the cases below, and in that case the border
        // sprite is left as it was.
        string color = "#FFFFFF";
        switch (Character.characterRarity)
        {
            case Rarity.Common:
                color = "#B0B0B0";
                PortraitBorder.sprite = UIManager.instance.BorderCommon;
                break;
            case Rarity.Uncommon:
                color = "#35BA23";
                PortraitBorder.sprite = UIManager.instance.BorderUncommon;
                break;
            case Rarity.Rare:
                color = "#0077FF";
                PortraitBorder.sprite = UIManager.instance.BorderRare;
                break;
            case Rarity.Epic:
                color = "#9400FF";
                PortraitBorder.sprite = UIManager.instance.BorderEpic;
                break;
            case Rarity.Legendary:
                color = "#FF4000";
                PortraitBorder.sprite = UIManager.instance.BorderLegendary;
                break;
        }
        CharacterName.SetText("<color=" + color + ">" + Character.Charname + "</color>");
        // Reddish background for AI characters, green for all others.
        if (Character.AIChar)
        {
            PortraitBackground.color = new Color32(215, 84, 84, 255);
        }
        else
        {
            PortraitBackground.color = new Color32(108, 226, 108, 255);
        }
        CharacterRace.SetText(LocalizationManager.GetTranslation("RACE/RACE_" + Character.Race.ToString()));
        // An empty title hides the title line entirely instead of looking up a bare key.
        if (Character.Title != "")
        {
            CharacterTitle.gameObject.SetActive(true);
            string TitleText = "TITLE/TITLE_" + Character.Title;
            CharacterTitle.SetText("<color=#F69696>" + LocalizationManager.GetTranslation(TitleText) + "</color>");
        }
        else
        {
            CharacterTitle.gameObject.SetActive(false);
        }

        HPText.SetText(Character.HP.GetValue().ToString());
        MPText.SetText(Character.MP.GetValue().ToString());
        // MP of zero or less collapses the MP bar horizontally; otherwise it is shown at full
        // width.
        if(Character.MP.GetValue() <= 0)
        {
            MpBar.localScale = new Vector3(0, 1, 1);
        }
        else
        {
            MpBar.localScale = new Vector3(1, 1, 1);
        }
        GoldCost.SetText(Character.GetShopValue().ToString());
        // Maps each text field to the stat it shows. Every field must be a different object,
        // because Dictionary.Add throws on a repeated key.
        Dictionary<TextMeshProUGUI, Stat> textStatDictionary = new Dictionary<TextMeshProUGUI, Stat>();
        textStatDictionary.Add(STR, Character.STR);
        textStatDictionary.Add(AGI, Character.AGI);
        textStatDictionary.Add(WIS, Character.WIS);
        textStatDictionary.Add(VIT, Character.VIT);
        textStatDictionary.Add(ARMOR, Character.ARMOR);

        // Overlays are reset to hidden on every call so that a previous character's high stats do
        // not linger.
        STRCanvas.alpha = 0;
        AGICanvas.alpha = 0;
        WISCanvas.alpha = 0;
        VITCanvas.alpha = 0;
        ARMCanvas.alpha = 0;
        foreach (KeyValuePair<TextMeshProUGUI, Stat> kvp in textStatDictionary)
        {
            int value = kvp.Value.GetValue();
            // Font grows one point per point above 10, capped at +10, so 14 gives 30 and 25 or
            // more gives 36. Above 20 the matching overlay fades in: 25 gives alpha 0.5 and 30
            // gives 1.
            if (value > 10)
            {
                int extravalue = Mathf.Clamp(value - 10, 1, 10);
                kvp.Key.fontSize = 26 + extravalue;

                if(value > 20)
                {
                    if(kvp.Key == STR)
                    {
                        STRCanvas.alpha = (value - 20) / 10f;
                    }
                    if (kvp.Key == AGI)
                    {
                        AGICanvas.alpha = (value - 20) / 10f;
                    }
                    if (kvp.Key == WIS)
                    {
                        WISCanvas.alpha = (value - 20) / 10f;
                    }
                    if (kvp.Key == VIT)
                    {
                        VITCanvas.alpha = (value - 20) / 10f;
                    }
                    if (kvp.Key == ARMOR)
                    {
                        ARMCanvas.alpha = (value - 20) / 10f;
                    }
                }
            }
            else
            {
                kvp.Key.fontSize = 26;
            }

            kvp.Key.SetText(kvp.Value.GetValue().ToString());
            // Colour runs from red through yellow to green over values 0 to 10. A value of 3 gives
            // f 0.3, a red-to-yellow blend at 0.6; 7 gives f 0.7, a yellow-to-green blend at 0.4;
            // 10 or more is pure green.
            float f = Mathf.Clamp(kvp.Value.GetValue() / 10f, 0, 1);
            if (f > 0.5f)
            {
                kvp.Key.color = Color32.Lerp(new Color32(255, 255, 0, 255), new Color32(0, 255, 0, 255), (f - 0.5f) * 2);
            }
            else
            {
                kvp.Key.color = Color32.Lerp(new Color32(255, 0, 0, 255), new Color32(255, 255, 0, 255), f * 2);
            }

        }

        // The same dictionary is reused for the derived stats, which are coloured by their
        // modifiers instead of by their size.
        textStatDictionary.Clear();
        textStatDictionary.Add(atk, Character.PhysicalDamage);
        textStatDictionary.Add(kb, Character.KnockbackChance);
        textStatDictionary.Add(crit, Character.CritChance);
        textStatDictionary.Add(dodge, Character.DodgeChance);
        textStatDictionary.Add(maxap, Character.MaxAP);
        textStatDictionary.Add(mp, Character.MP);
        textStatDictionary.Add(mdmg, Character.MagicDamage);
        textStatDictionary.Add(mdef, Character.MagicDefense);
        textStatDictionary.Add(hp, Character.HP);
        textStatDictionary.Add(debuffresistance, Character.DebuffResistance);

        foreach (KeyValuePair<TextMeshProUGUI, Stat> kvp in textStatDictionary)
        {
            string AdditionalText = "";
            AdditionalText += kvp.Value.GetValue().ToString();
            // These four stats are shown as percentages.
            if(kvp.Key == kb || kvp.Key == crit || kvp.Key == dodge || kvp.Key == debuffresistance)
            {
                AdditionalText += "%";
            }
            kvp.Key.SetText(AdditionalText);

            // Green when DoesItHaveModifiers reports 1, light red when it reports -1, and white
            // for anything else.
            if (kvp.Value.DoesItHaveModifiers() == 1)
            {
                kvp.Key.color = new Color32(0, 255, 0, 255);
            }
            else if (kvp.Value.DoesItHaveModifiers() == -1)
            {
                kvp.Key.color = new Color32(255, 75, 75, 255);
            }
            else
            {
                kvp.Key.color = new Color32(255, 255, 255, 255);
            }
        }

        // Destroy takes effect at the end of the frame, so destroying children while enumerating
        // the panel skips none of them; the old slots are queued for removal before the new ones
        // are built.
        foreach (Transform skillslot in SkillPanel)
        {
            Destroy(skillslot.gameObject);
        }

        foreach (Skill skill in Character.CharacterSkills)
        {
            if (skill != null)
            {
                // Passing false to SetParent keeps the prefab's local layout relative to the
                // panel. Null entries in the skill list are skipped.
                GameObject skillslot = Instantiate(SkillSlotPrefab);
                skillslot.transform.SetParent(SkillPanel, false);
                skillslot.GetComponentInChildren<SkillButton>().skill = skill;
            }
        }

        // The label shows the skill count out of four, for example "... 2 / 4".
        SkillsText.SetText(LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_character_skills") + " " + Character.HowManySkills() + " / 4");

        foreach (Transform perkslot in PerkPanel)
        {
            Destroy(perkslot.gameObject);
        }

        foreach (Perk perk in Character.CharacterPerks)
        {
            if (perk != null)
            {
                GameObject perkslot = Instantiate(PerkPrefab);
                perkslot.transform.SetParent(PerkPanel, false);
                perkslot.GetComponent<PerkSlot>().ContainsPerk = perk;
                perkslot.GetComponent<Image>().sprite = perk.icon;
            }
        }

        // The panel is made visible only after every element has been filled in.
        ShowcaseWindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the panel and undims the selection but keeps ChosenSlot set, so a later ShowInfo
    /// undims that slot again.
    /// </summary>
    public void ClearInfo()
    {
        if (ChosenSlot != null)
        {
            ChosenSlot.UnDimThis();
        }
        ShowcaseWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recruits the selected character. On failure the panel and the selection stay, so the player
    /// can retry; RecruitCharacter shows the gold or room error itself.
    /// </summary>
    public void Recruitchosen()
    {
        if (ChosenSlot != null)
        {
            if (ChosenSlot.RecruitCharacter())
            {
                ShowcaseWindow.gameObject.SetActive(false);
                // Clearing the selection stops a later ShowInfo from undimming the emptied slot,
                // whose look RecruitCharacter has already reset.
                ChosenSlot = null;
            }
            else
            {
                Debug.Log("Recruit was not successful");
            }
        }
        else
        {
            Debug.Log("No slot chosen");
        }
    }
}
