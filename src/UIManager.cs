/*
 * A single persistent MonoBehaviour runs every hover tooltip, the character stats panel and the
 * fading pop-up messages. Show methods position a panel beside the mouse, fill it and record which
 * hover level is active (first, second or third) in shared flags. HideTooltip clears one level and
 * starts ClosingTimer, which waits 0.2s and then calls CloseAllTooltips to close only the item
 * tooltip or everything, depending on which flags are still set. The character tooltip's settings
 * (forget skill, rename, retire) act on ActiveCharacter, which ShowCharacterTooltip sets.
 * Spellbooks go from ShowSpellbookTooltip, which stores the item, to ShowLearnCandidates, which
 * builds character buttons, to LearnSpell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Other code reaches this class through the static instance. Most Show methods update the shared
/// hover flags so that later Hide and Close calls know how many tooltip levels are open.
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the first UIManager created; any later copy destroys itself.
    /// </summary>
    public static UIManager instance;
    /// <summary>
    /// Read when choosing a tooltip's hover level. Within this class it is only ever cleared, in
    /// HideTooltip and CloseAllTooltips.
    /// </summary>
    public bool MouseOverTooltip;
    /// <summary>
    /// Hover levels: Tooltippable is a first-level element, SecondTooltippable is an element inside
    /// an open tooltip, and ThirdTooltippable is one level deeper. ShowSkillTooltip and
    /// ShowPerkTooltip choose the level from MouseOverSecondTooltip and MouseOverTooltip.
    /// </summary>
    public bool MouseOverTooltippable, MouseOverSecondTooltippable, MouseOverSecondTooltip, MouseOverThirdTooltippable;
    /// <summary>
    /// CloseAllTooltips reads its MouseOverthis flag. If that flag and MouseOverTooltippable are
    /// both false, any close request becomes a full close.
    /// </summary>
    public TooltipHelperScript MouseOverCharTooltip;
    /// <summary>
    /// ActiveCharacter is set by ShowCharacterTooltip and used by the skill panel and every
    /// settings action. ShowCharacterTooltip refuses to open for DraggedCharacter.
    /// </summary>
    public CharacterTemplate ActiveCharacter, DraggedCharacter;

    [Header("Tooltip")]
    public GameObject Tooltip;
    public GameObject TooltipSpellbook;
    public GameObject TooltipSkill;
    public GameObject TooltipPerk;
    public GameObject TooltipBuff;

    [Header("Error message")]
    public CanvasGroup ErrorMessage;
    public CanvasGroup CongratulationMessage;
    public CanvasGroup NotificationMessage;
    public TextMeshProUGUI ErrorMessageText;
    public TextMeshProUGUI CongratulationMessageText;
    public TextMeshProUGUI NotificationMessageText;

    [Header("Character info")]
    public GameObject CharTooltip;
    public TextMeshProUGUI TooltipText;
    public TextMeshProUGUI SpellbookTooltipText;
    public TextMeshProUGUI TooltipPerkText;
    public TextMeshProUGUI TooltipNormalSkillLine, TooltipNormalPerkLine;
    public TextMeshProUGUI TooltipSpellbookSkillLine;
    public TooltipSkillLine TooltipSkillLine;
    public TooltipSkillLine SpellbookSkillLine;
    public TooltipPerkLine TooltipPerkLine;
    /// <summary>
    /// True while ClosingTimer is waiting, so only one timer runs at a time. While it is set,
    /// ShowTooltip also does a full close before opening.
    /// </summary>
    private bool FadeStarted;
    public Vector3 BottomLeft, TopRight;
    /// <summary>
    /// While true, ShowTooltip still fills in the tooltip's contents but leaves it hidden.
    /// </summary>
    private bool PreventionWindowActive;
    /// <summary>
    /// Like the two flags below, this stops a second fade coroutine from starting. A repeated Show
    /// call sets alpha back to 1, and the loop that is already running keeps fading from there.
    /// </summary>
    private bool ErrorFadeStarted;

    private bool CongratulationFadeStarted, NotificationFadeStarted;

    public Sprite BorderCommon, BorderUncommon, BorderRare, BorderEpic, BorderLegendary;

    [Header("Learn spell")]
    
    public GameObject SpellbookInUse;
    public GameObject UnitSelectionButton;
    /// <summary>
    /// ItemInUse and SpellbookInUse hold the spellbook being learned from its tooltip until
    /// LearnSpell uses it or CloseAllTooltips clears it.
    /// </summary>
    public Item ItemInUse;
    public Transform SpellbookUnitSelectionPanel;
    /// <summary>
    /// While true, every Show method returns at once, so no tooltip opens during a drag.
    /// </summary>
    public bool DragActive;

    [Header("Ref")]
    [SerializeField] private Transform PerkPanel;
    [SerializeField] private Transform SkillPanel;
    [SerializeField] private Transform HpBar, MpBar;

    [Header("Stats")]
    [SerializeField] private Image PortraitPicture;
    [SerializeField] private Image PortraitBorder;
    [SerializeField] private Image PortraitBackground;
    [SerializeField] private Image Injury;
    [SerializeField] private GameObject RecruitRetireButton;
    [SerializeField] private TextMeshProUGUI HPText, MPText, CharacterName, CharacterTitle, CharacterRace, Beast;
    [SerializeField] private TextMeshProUGUI STR, atk, kb, AGI, crit, dodge, AP, WIS, mp, mdmg, mdef, VIT, hp, debuffresistance, ARMOR, SkillsText, InjuryCounter;

    [SerializeField] private GameObject SkillSlotPrefab, PerkSlotPrefab, SettingsPanel, RetireConfirmButton, RenameWindow;
    [SerializeField] private Button ForgetSkill1Button, ForgetSkill2Button, ForgetSkill3Button, ForgetSkill4Button,SettingsButton;
    [SerializeField] private ItemDetails WeaponSlot, ArmorSlot, AccessorySlot;
    [SerializeField] private CanvasGroup STRCanvas, AGICanvas, WISCanvas, VITCanvas, ARMCanvas;
    [SerializeField] private InputField NewNameField;

    [Header("Skilltooltip")]

    [SerializeField] private TextMeshProUGUI SkillName;
    [SerializeField] private TextMeshProUGUI SkillDescription;
    [SerializeField] private TextMeshProUGUI SkillCooldown, SkillManaTitle, SkillMana, SkillRange, SkillDamage;
    [SerializeField] private CanvasGroup SkillTooltipCanvas;
    [SerializeField] private Image SkillTooltipImage,SkillManaIcon,DamageIcon;
    [SerializeField] private RectTransform SkillTooltipWindow, SkillTooltipDescriptionWindow;
    [SerializeField] private TextMeshProUGUI BuffText;
    public RectTransform TooltipCanvasRectTransform;

    private void Awake()
    {
        // A duplicate manager destroys itself and returns before overwriting instance.
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        // The object survives scene loads, which is why later code checks the active scene's name
        // at runtime.
        DontDestroyOnLoad(gameObject.transform);
    }

    void Update()
    {
        // The cancel binding or a right click closes every tooltip level.
        if(KeyBindingManager.GetKeyDown(KeyAction.cancel) || Input.GetMouseButtonDown(1))
        {
            CloseAllTooltips(3);
        }
    }

    /// <summary>
    /// Opens the item tooltip. If the mouse is inside an open character tooltip, this becomes a
    /// second-level tooltip; otherwise it is first level, with a full close first when needed.
    /// Skill and perk lines are shown only when a skill or perk is passed.
    /// </summary>
    public void ShowTooltip (Vector3 position, ITooltippable description, Skill ShowSkill = null, Perk ShowPerk = null, bool book = false, bool forceclose = false)
    {
        if(DragActive)
        {
            return;
        }

        if(MouseOverSecondTooltip)
        {
            Debug.Log("This shouldn't happen, normal tooltip will never be 3rd tooltip");
        }

        // Hovering an item inside the character tooltip keeps the character tooltip open and marks
        // this as the second level.
        if (MouseOverTooltip && CharTooltip.activeSelf)
        {
            MouseOverSecondTooltippable = true;
        }
        else if(CharTooltip.activeSelf == false || forceclose == true || FadeStarted == true)
        {
            // A full close first, so an earlier tooltip or a pending close timer cannot leave
            // stale panels open.
            CloseAllTooltips(3);
            MouseOverTooltippable = true;
        }
        else
        {
            MouseOverTooltippable = true;
        }

        // The pivot flips to the far side of the point so the panel stays on screen. For example,
        // with the mouse on the right half, x is 1.1 and the panel sits to the left of the
        // position with a small gap.
        Vector2 Pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1.1f : -0.1f, Input.mousePosition.y > Screen.height / 2f ? 1.15f : -0.15f);
        (Tooltip.transform as RectTransform).pivot = Pivot;

        Tooltip.transform.position = position;
        TooltipText.SetText(description.GetDescription());

        if(ShowSkill != null)
        {
            // The book flag drops the "gives skill" prefix and shows only the skill name.
            if(book == false)
            {
                TooltipNormalSkillLine.SetText(I2.Loc.LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_givesskill", true, 0, true, false, null) + ": <color=#5AF1F0>" + I2.Loc.LocalizationManager.GetTranslation("SKILL/SKILL_" + ShowSkill.name, true, 0, true, false, null) + "</color>");
            }
            else
            {
                TooltipNormalSkillLine.SetText("<color=#5AF1F0>" + I2.Loc.LocalizationManager.GetTranslation("SKILL/SKILL_" + ShowSkill.name, true, 0, true, false, null) + "</color>");
            }
            
            // Passes the skill to the line component so it has the skill that belongs to this
            // tooltip.
            TooltipSkillLine.skill = ShowSkill;
            TooltipNormalSkillLine.gameObject.SetActive(true);
        }
        else
        {
            TooltipNormalSkillLine.gameObject.SetActive(false);
        }

        if (ShowPerk != null)
        {
            TooltipNormalPerkLine.SetText(I2.Loc.LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_givesperk", true, 0, true, false, null) + ": <color=#FFF456>" + ShowPerk.name + "</color>");
            TooltipPerkLine.perk = ShowPerk;
            TooltipNormalPerkLine.gameObject.SetActive(true);
        }
        else
        {
            TooltipNormalPerkLine.gameObject.SetActive(false);
        }

        // During the prevention window the contents are refreshed but the panel is not activated.
        if(PreventionWindowActive == true)
        {
            return;
        }

        Tooltip.SetActive(true);
    }

    /// <summary>
    /// Opens the skill tooltip at the next hover level. If the spellbook tooltip is open and no
    /// tooltip is hovered, no flag is set. A non-empty bufftext also opens the buff tooltip at the
    /// same position.
    /// </summary>
    public void ShowSkillTooltip(Vector3 position, string skillname, string description, string damage, int range, int cooldown, int manacost = 0, string bufftext = "",string damagetype = "physical")
    {
        if (DragActive)
        {
            return;
        }

        if (MouseOverSecondTooltip)
        {
            MouseOverThirdTooltippable = true;
        }
        else if (MouseOverTooltip)
        {
            MouseOverSecondTooltippable = true;
        }
        else if(TooltipSpellbook.activeSelf == false)
        {
            MouseOverTooltippable = true;
        }

        // When the character tooltip is open, the item tooltip is hidden unless this skill tooltip
        // sits at the third level.
        if(CharTooltip.activeSelf == true && MouseOverThirdTooltippable == false)
        {
            Tooltip.SetActive(false);
        }

        Vector2 Pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1.1f : -0.1f, Input.mousePosition.y > Screen.height / 2f ? 1.1f : -0.1f);
        (TooltipSkill.transform as RectTransform).pivot = Pivot;

        TooltipSkill.transform.position = position;
        // The skill's name and description are both localized from the skillname key, with "_desc"
        // added for the description.
        SkillName.SetText(I2.Loc.LocalizationManager.GetTranslation("SKILL/SKILL_" + skillname, true, 0, true, false, null));
        SkillDescription.SetText(I2.Loc.LocalizationManager.GetTranslation("SKILL/SKILL_" + skillname + "_desc", true, 0, true, false, null));
        SkillDamage.SetText(damage);
        SkillRange.SetText(range.ToString());
        SkillCooldown.SetText(cooldown.ToString());


        // A mana cost of zero or below shows neither a number nor the mana icon.
        if(manacost > 0)
        {
            SkillMana.SetText(manacost.ToString());
            SkillManaIcon.gameObject.SetActive(true);
        }
        else
        {
            SkillMana.SetText("");
            SkillManaIcon.gameObject.SetActive(false);
        }

        // Each of the three known damage types gets its own icon color. Any other string falls
        // through to the last color.
        if(damagetype == "physical")
        {
            DamageIcon.color = new Color32(255,60,60,255);
        }
        else if(damagetype == "magic")
        {
            DamageIcon.color = new Color32(60, 140, 255, 255);
        }
        else if(damagetype == "none")
        {
            DamageIcon.color = new Color32(160, 160, 160, 255);
        }
        else
        {
            DamageIcon.color = new Color32(255, 220, 60, 255);
        }

        TooltipSkill.SetActive(true);

        if(bufftext != "")
        {
            ShowBuffTooltip(position, bufftext);
        }
    }

    /// <summary>
    /// Opens the perk tooltip at the next hover level, using the same rules as ShowSkillTooltip but
    /// with no spellbook check.
    /// </summary>
    public void ShowPerkTooltip(Vector3 position, Perk perk)
    {
        if (DragActive)
        {
            return;
        }

        if (MouseOverSecondTooltip)
        {
            MouseOverThirdTooltippable = true;
        }
        else if (MouseOverTooltip)
        {
            MouseOverSecondTooltippable = true;
        }
        else
        {
            MouseOverTooltippable = true;
        }

        // The vertical offset is larger than on the skill tooltip (1.2 / -0.2), so this panel sits
        // further from the point.
        Vector2 Pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1.1f : -0.1f, Input.mousePosition.y > Screen.height / 2f ? 1.2f : -0.2f);
        (TooltipPerk.transform as RectTransform).pivot = Pivot;

        TooltipPerk.transform.position = position;
        TooltipPerkText.SetText(perk.GetTooltip());

        TooltipPerk.SetActive(true);
    }

    /// <summary>
    /// The buff tooltip sets no hover flag. HideTooltip and CloseAllTooltips always hide it.
    /// </summary>
    public void ShowBuffTooltip(Vector3 position, string bufftext)
    {
        if (DragActive)
        {
            return;
        }

        // The y test is reversed from the other tooltips: in the lower half of the screen the
        // pivot is 0.8, in the upper half 0.2. The x offset of ±0.45 pushes the panel well to the
        // side.
        Vector2 Pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1.45f : -0.45f,
        Input.mousePosition.y < Screen.height / 2f ? 0.8f : 0.2f);
        (TooltipBuff.transform as RectTransform).pivot = Pivot;
        TooltipBuff.transform.position = position;

        BuffText.SetText(bufftext);
        TooltipBuff.SetActive(true);
    }

    /// <summary>
    /// Always does a full close first, then makes the spellbook tooltip the first level. It stores
    /// the item and its object for ShowLearnCandidates and LearnSpell.
    /// </summary>
    public void ShowSpellbookTooltip(Vector3 position, ITooltippable description, GameObject SpellbookObject, Item item)
    {
        if (DragActive)
        {
            return;
        }

        CloseAllTooltips(3);
        MouseOverTooltippable = true;

        ItemInUse = item;
        SpellbookInUse = SpellbookObject;
        Vector2 Pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1.05f : -0.05f, Input.mousePosition.y > Screen.height / 2f ? 1.05f : -0.05f);
        (TooltipSpellbook.transform as RectTransform).pivot = Pivot;

        TooltipSpellbook.transform.position = position;
        SpellbookTooltipText.SetText(description.GetDescription());
        // The cast gives null for an item that is not a Spellbook, so item must be one before the
        // skill is read.
        Skill ShowSkill = (item as Spellbook).TeachesSkill;
        SpellbookSkillLine.skill = ShowSkill;
        TooltipSpellbookSkillLine.SetText("<color=#5AF1F0>" + ShowSkill.GetTranslatedTitle() + "</color>");

        TooltipSpellbook.SetActive(true);
    }

    /// <summary>
    /// Fills and opens the character panel: portrait, rarity, title, HP/MP bars, colored stats,
    /// skills, perks and equipment. It does a full close first and makes the character the
    /// ActiveCharacter.
    /// </summary>
    public void ShowCharacterTooltip(Vector3 position, CharacterTemplate Character, bool disablepivot = false)
    {
        //In town, show character stats

        if(DraggedCharacter == Character || DragActive) { return; }

        CloseAllTooltips(3);
        MouseOverTooltippable = true;
        ActiveCharacter = Character;

        Vector2 Pivot;
        if (disablepivot == false)
        {
            // Horizontally the panel flips with an 0.11 gap. Vertically it lines up exactly with
            // the point (pivot 1 or 0), with no gap.
            Pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1.11f : -0.11f, Input.mousePosition.y > Screen.height / 2f ? 1f : 0f);
            (CharTooltip.transform as RectTransform).pivot = Pivot;
        }
        else
        {
            (CharTooltip.transform as RectTransform).pivot = new Vector2(0, 0);
        }

        CharTooltip.transform.position = position;

        Scene scene = SceneManager.GetActiveScene();

        // The settings button appears only in the Town scene, only for characters in the team or
        // roster, and only while the event panel is hidden.
        if (scene.name == "Town" && (ProgressManager.instance.Team.Contains(Character) || RosterManager.instance.Roster.Contains(Character)) && EventController.instance.EventPanel.gameObject.activeSelf == false)
        {
            //Can use menu
            SettingsButton.gameObject.SetActive(true);
        }
        else
        {
            SettingsButton.gameObject.SetActive(false);
        }
        

        PortraitPicture.sprite = Character.Portrait;

        // If the rarity is none of the five cases, this default color string is kept and
        // PortraitBorder keeps whatever sprite it had before.
        string rarity = "#FFFFFF";

        switch (Character.characterRarity)
        {
            case Rarity.Common:
                rarity = "#B0B0B0";
                PortraitBorder.sprite = BorderCommon;
                break;

            case Rarity.Uncommon:
                rarity = "#35BA23";
                PortraitBorder.sprite = BorderUncommon;
                break;

            case Rarity.Rare:
                rarity = "#0077FF";
                PortraitBorder.sprite = BorderRare;
                break;

            case Rarity.Epic:
                rarity = "#9400FF";
                PortraitBorder.sprite = BorderEpic;
                break;

            case Rarity.Legendary:
                rarity = "#FF4000";
                PortraitBorder.sprite = BorderLegendary;
                break;
        }

        CharacterName.SetText("<color=" + rarity + ">" + Character.Charname + "</color>");
        CharacterRace.SetText(I2.Loc.LocalizationManager.GetTranslation("RACE/RACE_" + Character.Race.ToString(), true, 0, true, false, null));

        if (Character.Title != "")
        {
            CharacterTitle.gameObject.SetActive(true);
            string title = "TITLE/TITLE_" + Character.Title;
            CharacterTitle.SetText("<color=#F69696>" + I2.Loc.LocalizationManager.GetTranslation(title, true, 0, true, false, null) + "</color>");
        }
        else
        {
            CharacterTitle.gameObject.SetActive(false);
        }

        if (Character.Boss == true)
        {
            Beast.gameObject.SetActive(true);
        }
        else
        {
            Beast.gameObject.SetActive(false);
        }

        // The maximum is shown only when HP is below it. For example, 30 of 50 shows "30 / 50",
        // while 50 of 50 shows just "50".
        if (Character.CurrentHP < Character.HP.GetValue())
        {
            HPText.SetText(Character.CurrentHP.ToString() + " / " + Character.HP.GetValue());
        }
        else
        {
            HPText.SetText(Character.CurrentHP.ToString());
        }

        MPText.SetText(Character.CurrentMP.ToString());

        if (Character.InjuryCount > 0)
        {
            Injury.gameObject.SetActive(true);
            InjuryCounter.text = Character.InjuryCount.ToString();
        }
        else
        {
            Injury.gameObject.SetActive(false);
        }

        if (Character.AIChar == true)
        {
            PortraitBackground.color = new Color32(215, 84, 84, 255);
        }
        else
        {
            PortraitBackground.color = new Color32(108, 226, 108, 255);
        }

        // HP fraction for the bar's width and color. A negative value is clamped to 0.
        float HPratio = (float)Character.CurrentHP / (float)(Character.HP.GetValue());
        if(HPratio < 0)
        {
            HPratio = 0;
        }

        // Above half HP the color blends from the mid color to the full color. For example, 0.6
        // gives t = (0.6 - 0.5) * 2 = 0.2. At half or below, it blends from the low color to the
        // mid color with t = ratio * 2.
        if (HPratio > 0.5)
        {
            HpBar.GetComponent<Image>().color = Color32.Lerp(new Color32(230, 230, 50, 255), new Color32(70, 250, 50, 255), (HPratio - 0.5f) * 2f);
        }
        else
        {
            HpBar.GetComponent<Image>().color = Color32.Lerp(new Color32(255, 0, 0, 255), new Color32(230, 230, 50, 255), HPratio * 2f);
        }

        HpBar.localScale = new Vector3(HPratio, 1, 1);

        float MPratio;
        // A character with zero maximum MP gets an empty bar rather than a division by zero.
        if (Character.MP.GetValue() > 0)
        {
            MPratio = ((float)Character.CurrentMP / (float)(Character.MP.GetValue()));
        }
        else
        {
            MPratio = 0;
        }

        if(MPratio < 0)
        {
            MPratio = 0;
        }

        MpBar.localScale = new Vector3(MPratio, 1, 1);

        // The primary stats share the scaling and color rules below. Each text field must be a
        // distinct object, because Add throws on a duplicate key.
        Dictionary<TextMeshProUGUI, Stat> StatDictionary = new Dictionary<TextMeshProUGUI, Stat>();
        StatDictionary.Add(STR, Character.STR);
        StatDictionary.Add(AGI, Character.AGI);
        StatDictionary.Add(WIS, Character.WIS);
        StatDictionary.Add(VIT, Character.VIT);
        StatDictionary.Add(ARMOR, Character.ARMOR);

        // Every glow canvas starts hidden, and only stats above 20 turn theirs on.
        STRCanvas.alpha = 0;
        AGICanvas.alpha = 0;
        WISCanvas.alpha = 0;
        VITCanvas.alpha = 0;
        ARMCanvas.alpha = 0;

        foreach (KeyValuePair<TextMeshProUGUI, Stat> kvp in StatDictionary)
        {
            int statvalue = kvp.Value.GetValue();
            if (statvalue > 10)
            {
                // Above 10 the font grows by one point per stat point, up to +10. For example, 14
                // gives size 30 and 25 gives size 36.
                int enlargeness = Mathf.Clamp(statvalue - 10, 1, 10);
                kvp.Key.fontSize = 26 + enlargeness;

                if (statvalue > 20)
                {
                    if(kvp.Key == STR)
                    {
                        // The glow becomes visible above 20. For example, a value of 25 gives
                        // alpha 0.5, and 30 or more gives full alpha.
                        STRCanvas.alpha = (float)(statvalue - 20) / 10;
                    }
                    if(kvp.Key == AGI)
                    {
                        AGICanvas.alpha = (float)(statvalue - 20) / 10;
                    }
                    if(kvp.Key == WIS)
                    {
                        WISCanvas.alpha = (float)(statvalue - 20) / 10;
                    }
                    if(kvp.Key == VIT)
                    {
                        VITCanvas.alpha = (float)(statvalue - 20) / 10;
                    }
                    if(kvp.Key == ARMOR)
                    {
                        ARMCanvas.alpha = (float)(statvalue - 20) / 10;
                    }
                }
            }
            else
            {
                kvp.Key.fontSize = 26;
            }

            kvp.Key.SetText(kvp.Value.GetValue().ToString());

            // The stat divided by 10, clamped to 0..1, blends from red to yellow to green. For
            // example, 7 gives 0.7, which is t = 0.4 from yellow toward green.
            float relativestat = Mathf.Clamp(((float)kvp.Value.GetValue() / 10f), 0f, 1);

            if (relativestat > 0.5f)
            {
                kvp.Key.color = Color32.Lerp(new Color32(255, 255, 0, 255), new Color32(0, 255, 0, 255), (relativestat - 0.5f) * 2f);
            }
            else
            {
                kvp.Key.color = Color32.Lerp(new Color32(255, 0, 0, 255), new Color32(255, 255, 0, 255), relativestat * 2f);
            }
        }

        StatDictionary.Clear();
        // These secondary stats are shown as plain values, colored by whether modifiers raise or
        // lower them.
        StatDictionary.Add(atk, Character.PhysicalDamage);
        StatDictionary.Add(kb, Character.KnockbackChance);
        StatDictionary.Add(crit, Character.CritChance);
        StatDictionary.Add(dodge, Character.DodgeChance);
        StatDictionary.Add(AP, Character.MaxAP);
        StatDictionary.Add(mp, Character.MP);
        StatDictionary.Add(mdmg, Character.MagicDamage);
        StatDictionary.Add(mdef, Character.MagicDefense);
        StatDictionary.Add(hp, Character.HP);
        StatDictionary.Add(debuffresistance, Character.DebuffResistance);

        foreach (KeyValuePair<TextMeshProUGUI, Stat> kvp in StatDictionary)
        {
            string statVal = "";
            statVal += kvp.Value.GetValue().ToString();

            // Chance-type stats and debuff resistance get a percent sign.
            if(kvp.Key == kb || kvp.Key == crit || kvp.Key == dodge || kvp.Key == debuffresistance)
            {
                statVal += "%";
            }

            kvp.Key.SetText(statVal);

            // A result of 1 means green, -1 means red, and anything else means white.
            if(kvp.Value.DoesItHaveModifiers() == 1)
            {
                //Might be buff or equipment upgrade
                kvp.Key.color = new Color32(0, 255, 0, 255);
            }
            else if(kvp.Value.DoesItHaveModifiers() == -1)
            {
                kvp.Key.color = new Color32(255, 75, 75, 255);
            }
            else
            {
                kvp.Key.color = new Color32(255, 255, 255, 255);
            }
        }

        // This depends on ActiveCharacter being set above.
        UpdateSkillsOnTooltip();

        // The perk list is rebuilt before it is read, so the panel matches the character's current
        // state.
        Character.CreateListOfCharacterPerks();

        foreach (Transform child in PerkPanel)
        {
            // Destroy takes effect at the end of the frame, so the new slots are added after the
            // old ones, which go away right after.
            Destroy(child.gameObject);
        }

        foreach (Perk perk in Character.CharacterPerks)
        {
            if (perk != null)
            {
                GameObject temp = Instantiate(PerkSlotPrefab);
                temp.transform.SetParent(PerkPanel, false);
                temp.GetComponent<PerkSlot>().ContainsPerk = perk;
                temp.GetComponent<Image>().sprite = perk.icon;
            }
        }

        // All three slots are reset, so a slot with no matching equipment stays invisible and
        // keeps no earlier character's item. If two items share a slot, the later one wins.
        WeaponSlot.GetComponent<CanvasGroup>().alpha = 0;
        WeaponSlot.containeditem = null;
        ArmorSlot.GetComponent<CanvasGroup>().alpha = 0;
        ArmorSlot.containeditem = null;
        AccessorySlot.GetComponent<CanvasGroup>().alpha = 0;
        AccessorySlot.containeditem = null;
        if(Character.CharacterEquipList != null)
        {
            foreach (Equipment item in Character.CharacterEquipList)
            {
                if (item.equipSlot == EquipmentSlot.Weapon)
                {
                    WeaponSlot.containeditem = item;
                    WeaponSlot.UpdateSprite();
                    WeaponSlot.GetComponent<CanvasGroup>().alpha = 1;
                }
                else if (item.equipSlot == EquipmentSlot.Armor)
                {
                    ArmorSlot.containeditem = item;
                    ArmorSlot.UpdateSprite();
                    ArmorSlot.GetComponent<CanvasGroup>().alpha = 1;
                }
                else if (item.equipSlot == EquipmentSlot.Accessory)
                {
                    AccessorySlot.containeditem = item;
                    AccessorySlot.UpdateSprite();
                    AccessorySlot.GetComponent<CanvasGroup>().alpha = 1;
                }
            }
        }

        CharTooltip.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the skill slots for ActiveCharacter and the "skills n / 4" label. ForgetSkill also
    /// calls it to refresh after a change.
    /// </summary>
    public void UpdateSkillsOnTooltip()
    {
        foreach (Transform child in SkillPanel)
        {
            Destroy(child.gameObject);
        }

        ActiveCharacter.CreateListOfCharacterSkills();

        foreach (Skill skill in ActiveCharacter.CharacterSkills)
        {
            if (skill != null)
            {
                GameObject temp = Instantiate(SkillSlotPrefab);
                temp.transform.SetParent(SkillPanel, false);
                SkillButton skillSlot = temp.GetComponentInChildren<SkillButton>();
                skillSlot.skill = skill;
                int cooldown = 0;

                // Cooldowns are shown only in the battle scene while the battle is running.
                // TryGetValue leaves cooldown at 0 for a skill that has none, which hides the
                // timer.
                if (SceneManager.GetActiveScene().name == "GladGBattle" &&
                    BattleProcessor.instance.GameIsOver == false)
                {
                    ActiveCharacter.BattleUnit.Cooldowns.TryGetValue(skill, out cooldown);

                    if (cooldown <= 0)
                    {
                        skillSlot.CooldownTimer.gameObject.SetActive(false);
                    }
                    else
                    {
                        skillSlot.CooldownTimer.SetText(cooldown.ToString());
                        skillSlot.CooldownTimer.gameObject.SetActive(true);
                    }
                }
            }
        }
        SkillsText.SetText(I2.Loc.LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_character_skills", true, 0, true, false, null) + " " + ActiveCharacter.HowManySkills() + " / 4");
    }

    /// <summary>
    /// Called when the mouse leaves a tooltip or hover element. It drops only the deepest active
    /// hover level, then starts the timer that decides what to close.
    /// </summary>
    public void HideTooltip()
    {
        TooltipBuff.SetActive(false);

        if (MouseOverThirdTooltippable == true)
        {
            //close tooltip, level tooltip and sublevel tooltip
            MouseOverThirdTooltippable = false;
            TooltipSkill.SetActive(false);
            TooltipPerk.SetActive(false);
        }
        else if(MouseOverSecondTooltippable == true)
        {
            //close level tooltip and sublevel tooltip
            MouseOverSecondTooltippable = false;
            MouseOverSecondTooltip = false;
            // The skill and perk tooltips belong to the second level, so they close when the mouse
            // leaves it.
            if (TooltipSkill.activeSelf || TooltipPerk.activeSelf)
            {
                TooltipSkill.SetActive(false);
                TooltipPerk.SetActive(false);
            }
        }
        else if(MouseOverSecondTooltip == true)
        {
            //delete sublevel tooltip
            MouseOverSecondTooltip = false;
            Tooltip.SetActive(false);
        }
        else if(MouseOverTooltip && !CharTooltip.activeSelf)
        {
            //left the second level tooltip
            MouseOverTooltip = false;
        }
        else if(MouseOverTooltip && CharTooltip.activeSelf && !Tooltip.activeSelf)
        {
            MouseOverTooltip = false;
        }
        else
        {
            // Nothing deeper was active, so this clears only the first-level element flag.
            MouseOverTooltippable = false;
        }

        // Every hide starts the timer. If one is already waiting, the new one exits at once and
        // the running timer checks the flags as they stand when it ends.
        StartCoroutine(ClosingTimer());
    }
    /// <summary>
    /// The 0.2s delay lets the mouse move from an element onto its tooltip, which sets a flag
    /// again, before anything closes.
    /// </summary>
    public IEnumerator ClosingTimer()
    {
        if(FadeStarted == true) { yield break; }
        FadeStarted = true;
        yield return new WaitForSeconds(0.2f);
        FadeStarted = false;

        //After 0.2s wait check if we should close everything

        if (!MouseOverTooltip && !MouseOverTooltippable && !MouseOverSecondTooltip && !MouseOverSecondTooltippable && !MouseOverThirdTooltippable)
        {
            CloseAllTooltips(3);
        }
        else if(CharTooltip.activeSelf == true && MouseOverSecondTooltip == false && MouseOverSecondTooltippable == false)
        {
            CloseAllTooltips(1);
        }
        else if(CharTooltip.activeSelf == true && Tooltip.activeSelf == false && TooltipSkill.activeSelf == false && TooltipPerk.activeSelf == false)
        {
            CloseAllTooltips(3);
        }
    }

    /// <summary>
    /// Always hides the item and buff tooltips. A scale above 2 also closes the character,
    /// spellbook, skill and perk tooltips, clears every hover flag and the spellbook selection, and
    /// closes the settings panel.
    /// </summary>
    public void CloseAllTooltips(int scale = 3)
    {
        Tooltip.SetActive(false);
        TooltipBuff.SetActive(false);

        // If the mouse is neither over the character tooltip nor over a first-level element, a
        // partial close becomes a full one.
        if(MouseOverCharTooltip.MouseOverthis == false && MouseOverTooltippable == false)
        {
            scale = 3;
        }

        if(scale > 2)
        {
            if(CharTooltip.activeSelf == true)
            {
                // In battle, closing an open character tooltip starts the prevention window,
                // except while the reward screen is shown.
                if(SceneManager.GetActiveScene().name == "GladGBattle" && BattleProcessor.instance.RewardScreen.gameObject.activeSelf == true)
                {

                }
                else if(SceneManager.GetActiveScene().name == "GladGBattle")
                {
                    StartCoroutine(TooltipPreventionWindow());
                }
            }

            CharTooltip.SetActive(false);
            TooltipSpellbook.SetActive(false);
            TooltipSkill.SetActive(false);
            TooltipPerk.SetActive(false);
            MouseOverTooltip = false;
            MouseOverTooltippable = false;
            MouseOverSecondTooltip = false;
            MouseOverSecondTooltippable = false;
            MouseOverThirdTooltippable = false;
            SpellbookUnitSelectionPanel.gameObject.SetActive(false);
            ItemInUse = null;
            SpellbookInUse = null;

            // The settings panel is closed through ToggleCharSettings, so its child windows and
            // forget buttons are reset too.
            if (SettingsPanel.activeSelf)
            {
                ToggleCharSettings();
            }
            
        }
    }

    public void ShowLearnButton(Vector3 position, GameObject SpellbookObject, Item item)
    {
    }

    /// <summary>
    /// Builds one button for each non-null character in the team, then the roster. Each button
    /// calls LearnSpell for its character. An error message appears instead if there are none.
    /// </summary>
    public void ShowLearnCandidates()
    {
        AudioManager.instance.AudioEffect("ButtonClick");

        foreach (Transform child in SpellbookUnitSelectionPanel.transform)
        {
            Destroy(child.gameObject);
        }

        int NumberOfCandidates = 0;

        foreach(CharacterTemplate Character in ProgressManager.instance.Team)
        {
            if(Character != null)
            {
                GameObject UIButton = Instantiate(UnitSelectionButton);
                UIButton.GetComponentInChildren<TextMeshProUGUI>().text = Character.Charname;
                UIButton.transform.SetParent(SpellbookUnitSelectionPanel.transform, false);
                // In C# 5 and later, a foreach variable is new on each pass, so each delegate
                // captures its own character.
                UIButton.GetComponent<Button>().onClick.AddListener(delegate { LearnSpell(Character); });
                NumberOfCandidates++;
            }
        }

        foreach (CharacterTemplate Character in RosterManager.instance.Roster)
        {
            if (Character != null)
            {
                GameObject UIButton = Instantiate(UnitSelectionButton);
                UIButton.GetComponentInChildren<TextMeshProUGUI>().text = Character.Charname;
                UIButton.transform.SetParent(SpellbookUnitSelectionPanel.transform, false);
                UIButton.GetComponent<Button>().onClick.AddListener(delegate { LearnSpell(Character); });
                NumberOfCandidates++;
            }
        }

        if (NumberOfCandidates > 0)
        {
            SpellbookUnitSelectionPanel.gameObject.SetActive(true);
        }
        else
        {
            ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_nocharsinteam", true, 0, true, false, null));
        }

    }

    public void LearnSpell(CharacterTemplate Character)
    {
        // Use reports whether learning worked. On failure nothing is removed and the selection
        // panel stays open.
        bool success = ItemInUse.Use(Character);
        if(success == true)
        {
            // The spellbook object is destroyed and the item removed from the inventory before the
            // full close clears ItemInUse and SpellbookInUse.
            Destroy(SpellbookInUse);
            InventoryManager.instance.RemoveFromInventory(ItemInUse);
            AudioManager.instance.AudioEffect("Learn");
            CloseAllTooltips(3);
        }
    }

    /// <summary>
    /// The size and color tags wrap the text without closing tags. The panel is placed by local
    /// position, not at the mouse.
    /// </summary>
    public void ShowNotificationMessage(string text, int textSize, string color, Vector3 position, float fadeSpeed = 1f)
    {
        AudioManager.instance.AudioEffect("Notification");
        NotificationMessage.transform.localPosition = position;
        NotificationMessageText.SetText("<size=" + textSize + "><color=" + color + ">" + text);
        NotificationMessage.alpha = 1;
        StartCoroutine(FadeOutNotification(fadeSpeed));
    }

    public IEnumerator FadeOutNotification(float speed)
    {
        if(NotificationFadeStarted == true) { yield break; }

        NotificationFadeStarted = true;

        // Alpha drops by deltaTime * speed, so speed 1 fades out in about one second. The panel
        // also rises speed/2 units every frame.
        while (NotificationMessage.alpha > 0)
        {
            NotificationMessage.alpha -= Time.deltaTime * speed;
            NotificationMessage.gameObject.transform.localPosition += Vector3.up * speed / 2;
            yield return null;
        }

        NotificationFadeStarted = false;
    }

    /// <summary>
    /// The message appears at the mouse, with its pivot flipped toward the screen center as the
    /// tooltips do.
    /// </summary>
    public void ShowErrorMessage(string text, float fadeSpeed = 1f)
    {
        AudioManager.instance.AudioEffect("Error");
        Vector2 Pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1.1f : -0.1f, Input.mousePosition.y > Screen.height / 2f ? 0.9f : 0.1f);
        (ErrorMessage.transform as RectTransform).pivot = Pivot;

        ErrorMessage.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f);
        ErrorMessageText.SetText(text);
        ErrorMessage.alpha = 1;
        StartCoroutine(FadeOutError(fadeSpeed));
    }

    public IEnumerator FadeOutError(float speed)
    {
        if(ErrorFadeStarted == true) { yield break; }

        ErrorFadeStarted = true;

        while(ErrorMessage.alpha > 0)
        {
            ErrorMessage.alpha -= Time.deltaTime * speed;
            yield return null;
        }

        ErrorFadeStarted = false;
    }

    /// <summary>
    /// Sets PreventionWindowActive for a very short wait. A second start while it is set exits at
    /// once.
    /// </summary>
    public IEnumerator TooltipPreventionWindow()
    {
        if (PreventionWindowActive == true)
        {
            yield break;
        }

        PreventionWindowActive = true;
        yield return new WaitForSeconds(0.001f);
        PreventionWindowActive = false;
    }

    /// <summary>
    /// The text stays fully visible for one second before fading. The default speed of 0.5 then
    /// takes about two seconds.
    /// </summary>
    public void ShowCongratulationMessage(string text, float fadeSpeed = 0.5f)
    {
        AudioManager.instance.AudioEffect("Congratulations");
        CongratulationMessageText.SetText(text);
        CongratulationMessage.alpha = 1;
        StartCoroutine(FadeOutCongratulations(fadeSpeed));
    }

    public IEnumerator FadeOutCongratulations(float speed)
    {
        if(CongratulationFadeStarted == true) { yield break; }

        CongratulationFadeStarted = true;

        yield return new WaitForSeconds(1);

        while (CongratulationMessage.alpha > 0)
        {
            CongratulationMessage.alpha -= Time.deltaTime * speed;
            yield return null;
        }

        CongratulationFadeStarted = false;
    }

    /// <summary>
    /// Opening just shows the panel. Closing also hides the rename window, forget buttons and
    /// retire confirmation, and plays the back sound only while the character tooltip is open.
    /// </summary>
    public void ToggleCharSettings()
    {
        if (SettingsPanel.activeSelf == true)
        {
            if (CharTooltip.activeSelf)
            {
                AudioManager.instance.AudioEffect("Back");
            }
            
            SettingsPanel.SetActive(false);
            RenameWindow.SetActive(false);
            HideForgetbuttons();
            RetireConfirmButton.SetActive(false);
        }
        else
        {
            AudioManager.instance.AudioEffect("Options");
            SettingsPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Shows a forget button only for skill slots that hold a skill. Removing old listeners first
    /// stops repeated clicks from stacking several ForgetSkill calls on one button.
    /// </summary>
    public void CharSettingsForget()
    {
        AudioManager.instance.AudioEffect("ButtonClick");

        if (ActiveCharacter.Skill1 != null)
        {
            ForgetSkill1Button.onClick.RemoveAllListeners();
            ForgetSkill1Button.onClick.AddListener(delegate { ForgetSkill(1); });
            ForgetSkill1Button.gameObject.SetActive(true);
        }

        if (ActiveCharacter.Skill2 != null)
        {
            ForgetSkill2Button.onClick.RemoveAllListeners();
            ForgetSkill2Button.onClick.AddListener(delegate { ForgetSkill(2); });
            ForgetSkill2Button.gameObject.SetActive(true);
        }

        if (ActiveCharacter.Skill3 != null)
        {
            ForgetSkill3Button.onClick.RemoveAllListeners();
            ForgetSkill3Button.onClick.AddListener(delegate { ForgetSkill(3); });
            ForgetSkill3Button.gameObject.SetActive(true);
        }

        if (ActiveCharacter.Skill4 != null)
        {
            ForgetSkill4Button.onClick.RemoveAllListeners();
            ForgetSkill4Button.onClick.AddListener(delegate { ForgetSkill(4); });
            ForgetSkill4Button.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes the skill in slot 1 to 4, then rebuilds the skill panel and hides all forget
    /// buttons.
    /// </summary>
    public void ForgetSkill(int index)
    {
        AudioManager.instance.AudioEffect("ButtonClick");

        ActiveCharacter.ForgetSkill(index);
        UpdateSkillsOnTooltip();
        HideForgetbuttons();
    }

    public void HideForgetbuttons()
    {
        ForgetSkill1Button.gameObject.SetActive(false);
        ForgetSkill2Button.gameObject.SetActive(false);
        ForgetSkill3Button.gameObject.SetActive(false);
        ForgetSkill4Button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the field with the current name and toggles the rename window.
    /// </summary>
    public void CharSettingsActivateRename()
    {
        NewNameField.text = ActiveCharacter.Charname;
        RenameWindow.SetActive(!RenameWindow.activeSelf);
    }

    public void CharSettingsSetNewName()
    {
        // An empty name is ignored, but the window still closes below.
        if (NewNameField.text != "")
        {
            ActiveCharacter.Charname = NewNameField.text;
            string rarity = "#FFFFFF";

            // Uses the same rarity-to-color mapping as ShowCharacterTooltip, so the renamed header
            // matches.
            switch (ActiveCharacter.characterRarity)
            {
                case Rarity.Common:
                    rarity = "#B0B0B0";
                    break;

                case Rarity.Uncommon:
                    rarity = "#35BA23";
                    break;

                case Rarity.Rare:
                    rarity = "#0077FF";
                    break;

                case Rarity.Epic:
                    rarity = "#9400FF";
                    break;

                case Rarity.Legendary:
                    rarity = "#FF4000";
                    break;
            }
            CharacterName.SetText("<color=" + rarity + ">" + ActiveCharacter.Charname + "</color>");
            // Redraws the town team bars so the new name shows there as well.
            TownManager.instance.RedrawTeamBars();
        }
        RenameWindow.SetActive(false);
    }

    /// <summary>
    /// Retiring takes two steps: this click only reveals the confirm button.
    /// </summary>
    public void CharSettingsRetireClicked()
    {
        AudioManager.instance.AudioEffect("ButtonClick");

        RetireConfirmButton.SetActive(true);
    }

    public void CharSettingsConfirmRetire()
    {
        AudioManager.instance.AudioEffect("ButtonClickSpecial");
        ProgressManager.instance.PermanentlyKillUnit(ActiveCharacter, false, true);
        // A full close after the unit is removed, so no panel keeps showing the retired character.
        CloseAllTooltips();
    }
}
