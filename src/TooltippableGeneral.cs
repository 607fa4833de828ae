/*
 * Builds localized, colour-tagged tooltip text for a UI element and shows or hides the shared
 * tooltip when the pointer enters or leaves it. One string field, type, controls everything. The
 * pointer handlers use it to decide whether to touch UIManager's tooltip at all, and
 * GetDescription switches on it to choose the text. Stat types read the active character from
 * UIManager and list the base value followed by each non-zero modifier source. Other types either
 * look up fixed translation terms or hand off to GetDemandDescription,
 * GetCharacterTitleDescription, GetRaceText or GlobalVariables for text built from game state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;
using I2.Loc;
using UnityEngine.EventSystems;

/// <summary>
/// Unity's EventSystem calls OnPointerEnter and OnPointerExit when the pointer crosses this object,
/// which needs an EventSystem in the scene and a raycaster that can hit the object. The component
/// holds no reference to the tooltip itself. All showing and hiding goes through the UIManager
/// singleton, so UIManager.instance must exist before any pointer event or description request
/// arrives.
/// </summary>
public class TooltippableGeneral : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Selects both the tooltip text and whether a tooltip appears at all. An empty string turns
    /// the tooltip off: the pointer handlers and TooltipDelay skip UIManager, and GetDescription
    /// returns an empty string. Matching is exact and case-sensitive, so "str" hits no case and
    /// gives empty text. A null value is not equal to "" and passes those checks, but the switch
    /// then matches nothing and the text comes back empty. As a public field on a MonoBehaviour it
    /// is serialized and can be set per object in the Inspector.
    /// </summary>
    public string type;
    /// <summary>
    /// True while a TooltipDelay wait is running. A second call during that wait sees it and exits
    /// at once instead of starting another delayed show. It is cleared when the wait finishes.
    /// </summary>
    private bool DelayStarted;
    /// <summary>
    /// Read by TooltipDelay after its wait: the delayed tooltip appears only if this is true at
    /// that moment. It defaults to false.
    /// </summary>
    private bool FocusActive;

    /// <summary>
    /// Shows the tooltip immediately, with no delay, anchored at this object's world position.
    /// UIManager.ShowTooltip receives that anchor and this component. Every enter calls ShowTooltip
    /// again, with no check for whether a tooltip is already visible.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Uses transform.position, the world-space position, so the anchor follows the object
        // wherever it sits in the hierarchy.
        Vector3 pos = transform.position;
        // Only the WEBSITE element has its anchor moved. Vector3.left is (-1, 0, 0), so 38 *
        // Vector3.left subtracts 38 from x and leaves y and z alone. For example, an object at
        // (500, 120, 0) anchors the tooltip at (462, 120, 0). The shift is in world units, so how
        // far it moves on screen depends on the scale of the space the object lives in.
        if (type == "WEBSITE")
        {
            pos += 38 * Vector3.left;
        }
        // With an empty type the position is still computed and then discarded, and UIManager is
        // not touched.
        if (type != "") UIManager.instance.ShowTooltip(pos, this);
    }
    /// <summary>
    /// Hides the shared tooltip when the pointer leaves. It does not check which element opened the
    /// tooltip, so leaving any element with a non-empty type hides whatever tooltip is showing.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        // activeSelf reads only the Tooltip GameObject's own active flag, so HideTooltip is
        // skipped when that flag is already off. If a parent is inactive while the tooltip's own
        // flag is on, HideTooltip is still called. UIManager.instance.Tooltip must be assigned, or
        // reading activeSelf throws.
        if (type != "" && UIManager.instance.Tooltip.activeSelf) UIManager.instance.HideTooltip();
        
    }

    /// <summary>
    /// Coroutine for a delayed show. It must be run through StartCoroutine; calling it directly
    /// only creates the iterator and runs none of its body. The first call sets DelayStarted and
    /// waits 0.15 seconds, and calls made during that wait return at once. After the wait, the
    /// tooltip is shown only if FocusActive is still true and type is non-empty. The flag is then
    /// cleared so the next call can start a fresh wait.
    /// </summary>
    public IEnumerator TooltipDelay()
    {
        // Guards against overlapping waits: while one is in progress, this call ends immediately
        // and shows nothing.
        if (DelayStarted) yield break;
        DelayStarted = true;

        // WaitForSeconds counts scaled time. While Time.timeScale is 0 the wait does not end, so
        // DelayStarted stays set and later calls keep returning early until time runs again.
        yield return new WaitForSeconds(0.15f);

        // Unlike OnPointerEnter, this path uses the unshifted position. A WEBSITE element shown
        // through the delay therefore anchors at its own position, not 38 units to the left.
        if (FocusActive && type != "") UIManager.instance.ShowTooltip(transform.position, this);

        // Reached only if the coroutine runs to completion. If it is stopped during the wait, for
        // instance by deactivating the GameObject, the flag stays true and later TooltipDelay
        // calls on this component return at once.
        DelayStarted = false;
    }
    /// <summary>
    /// Returns the tooltip text for the current type. There are three kinds of result: stat types
    /// build a numeric breakdown from the active character, fixed types return one translation, and
    /// composite types (BATTLEINFO, CHARACTER, TITLE, RACE, GLORYLEVELS, ACTIVECHALLENGES) assemble
    /// text from game state. A type with no matching case, an empty type and a null type all return
    /// an empty string. Text is built with string concatenation on every call, so nothing is cached
    /// between tooltips.
    /// </summary>
    public string GetDescription()
    {
        // Read before the switch for every type, but dereferenced only by the stat cases and
        // CHARACTER. Those cases need a non-null ActiveCharacter or they throw
        // NullReferenceException. It is fetched fresh on each call, so the text reflects whichever
        // character is active when it is built.
        CharacterTemplate character = UIManager.instance.ActiveCharacter;
        // Starts empty because the stat, CHARACTER and BATTLEINFO cases append to it. BATTLEINFO
        // also tests whether it is empty to decide on separators. Most other cases assign with =,
        // so each case alone decides the whole result.
        string descr = "";
        if (type != "")
        {
            // Cases come in blocks, in this order: the fifteen stat breakdowns from STR to
            // DEBUFFRES, the race and fixed-text entries, the character and game-state summaries,
            // the challenge descriptions, the emperor entries, and finally the demand and desire
            // names, which are passed unchanged to GetDemandDescription.
            switch (type)
            {
                // Strength breakdown; every stat case follows this template. It writes an italic
                // gold (#FFD384) description line, then the base value in green (#66FF4A), then
                // one line per non-zero modifier source in the fixed order gear, race, perks,
                // buffs, title, other. Worked example: base 10, gear 3, race 0, buffs -2 gives a
                // base line ending in 10, a green gear line ending in 3, no race line, and a red
                // (#FF4A4C) buff line ending in -2.
                case "STR":
                    // The closing </color></i> come before the newline, so the italics and gold
                    // colour stop at the end of the description and do not carry into the lines
                    // below.
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_strength_desc1") + "</color></i>\n";
                    // This second description line is plain text and ends in a newline. Combined
                    // with the leading newline on the base line, it leaves one blank line between
                    // the prose and the numbers.
                    descr += LocalizationManager.GetTranslation("STAT/STAT_strength_desc2") + "\n";
                    // The base line is always written, even when the base value is zero or
                    // negative, and always in green, unlike the modifier lines whose colour
                    // follows their sign. The value is concatenated through its default string
                    // conversion, with no formatting or rounding applied here.
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.STR.GetBaseValue();
                    // A modifier source is shown only when it is non-zero: above zero it is green,
                    // below zero red, and exactly zero writes nothing. Positive values get no plus
                    // sign, so a gear bonus of 3 prints as 3, while negative values carry their
                    // own minus sign. Each getter is called up to three times per source, so it
                    // must return the same value on every call for the sign check and the printed
                    // number to agree.
                    if (character.STR.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.STR.GetGearModifiers();
                    else if (character.STR.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.STR.GetGearModifiers();
                    // Race modifiers follow the same sign rule, as do perks, buffs, title and
                    // other below. The order of these if-blocks is the order the lines appear in
                    // the tooltip, so reorder the blocks to reorder the display.
                    if (character.STR.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.STR.GetRaceModifiers();
                    else if (character.STR.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.STR.GetRaceModifiers();
                    // Perk modifiers are labelled with the STAT_fromperks term, in plural form,
                    // while gear and race use singular stems.
                    if (character.STR.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.STR.GetPerkModifiers();
                    else if (character.STR.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.STR.GetPerkModifiers();
                    // Buff modifiers use STAT_frombuffs. In the worked example above, a buff total
                    // of -2 lands in the red else-branch.
                    if (character.STR.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.STR.GetBuffModifiers();
                    else if (character.STR.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.STR.GetBuffModifiers();
                    // Title modifiers sit between buffs and other. A title's stat gain shows up on
                    // this line only through GetTitleModifiers, independently of the fixed +3 text
                    // GetCharacterTitleDescription prints.
                    if (character.STR.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.STR.GetTitleModifiers();
                    else if (character.STR.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.STR.GetTitleModifiers();
                    // The misc source is labelled with STAT_fromother, a term whose stem differs
                    // from its getter name, so renaming the label means editing the "fromother"
                    // term.
                    if (character.STR.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.STR.GetMiscModifiers();
                    else if (character.STR.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.STR.GetMiscModifiers();
                    // Each stat case repeats this block with a different stat object and
                    // description keys. A layout change has to be made in all fifteen stat cases
                    // to stay consistent.
                    break;
                // Agility uses the same layout as strength, including the second description line
                // and the blank line. It reads character.AGI with the STAT_agility_desc1 and desc2
                // terms.
                case "AGI":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_agility_desc1") + "</color></i>\n";
                    descr += LocalizationManager.GetTranslation("STAT/STAT_agility_desc2") + "\n";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.AGI.GetBaseValue();
                    if (character.AGI.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.AGI.GetGearModifiers();
                    else if (character.AGI.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.AGI.GetGearModifiers();
                    if (character.AGI.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.AGI.GetRaceModifiers();
                    else if (character.AGI.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.AGI.GetRaceModifiers();
                    if (character.AGI.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.AGI.GetPerkModifiers();
                    else if (character.AGI.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.AGI.GetPerkModifiers();
                    if (character.AGI.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.AGI.GetBuffModifiers();
                    else if (character.AGI.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.AGI.GetBuffModifiers();
                    if (character.AGI.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.AGI.GetTitleModifiers();
                    else if (character.AGI.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.AGI.GetTitleModifiers();
                    if (character.AGI.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.AGI.GetMiscModifiers();
                    else if (character.AGI.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.AGI.GetMiscModifiers();
                    break;
                // Wisdom reads character.WIS with STAT_wisdom_desc1 and desc2 and is laid out
                // exactly like strength.
                case "WIS":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_wisdom_desc1") + "</color></i>\n";
                    descr += LocalizationManager.GetTranslation("STAT/STAT_wisdom_desc2") + "\n";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.WIS.GetBaseValue();
                    if (character.WIS.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.WIS.GetGearModifiers();
                    else if (character.WIS.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.WIS.GetGearModifiers();
                    if (character.WIS.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.WIS.GetRaceModifiers();
                    else if (character.WIS.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.WIS.GetRaceModifiers();
                    if (character.WIS.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.WIS.GetPerkModifiers();
                    else if (character.WIS.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.WIS.GetPerkModifiers();
                    if (character.WIS.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.WIS.GetBuffModifiers();
                    else if (character.WIS.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.WIS.GetBuffModifiers();
                    if (character.WIS.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.WIS.GetTitleModifiers();
                    else if (character.WIS.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.WIS.GetTitleModifiers();
                    if (character.WIS.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.WIS.GetMiscModifiers();
                    else if (character.WIS.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.WIS.GetMiscModifiers();
                    break;
                // Vitality reads character.VIT with STAT_vitality_desc1 and desc2. It is the last
                // of the four stats that carry a second description line and a blank line before
                // the numbers.
                case "VIT":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_vitality_desc1") + "</color></i>\n";
                    descr += LocalizationManager.GetTranslation("STAT/STAT_vitality_desc2") + "\n";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.VIT.GetBaseValue();
                    if (character.VIT.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.VIT.GetGearModifiers();
                    else if (character.VIT.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.VIT.GetGearModifiers();
                    if (character.VIT.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.VIT.GetRaceModifiers();
                    else if (character.VIT.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.VIT.GetRaceModifiers();
                    if (character.VIT.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.VIT.GetPerkModifiers();
                    else if (character.VIT.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.VIT.GetPerkModifiers();
                    if (character.VIT.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.VIT.GetBuffModifiers();
                    else if (character.VIT.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.VIT.GetBuffModifiers();
                    if (character.VIT.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.VIT.GetTitleModifiers();
                    else if (character.VIT.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.VIT.GetTitleModifiers();
                    if (character.VIT.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.VIT.GetMiscModifiers();
                    else if (character.VIT.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.VIT.GetMiscModifiers();
                    break;
                // Armor starts the single-description stats. They have only desc1 and no trailing
                // newline after it, so the base line follows directly on the next line without a
                // blank line. Example: base 5 and gear 4, every other source 0, gives three lines:
                // the description, a base line ending in 5, and a green gear line ending in 4.
                case "ARMOR":
                    // No "\n" follows the closing tags here; the base line's own leading newline
                    // supplies the line break.
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_armor_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.ARMOR.GetBaseValue();
                    if (character.ARMOR.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.ARMOR.GetGearModifiers();
                    else if (character.ARMOR.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.ARMOR.GetGearModifiers();
                    if (character.ARMOR.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.ARMOR.GetRaceModifiers();
                    else if (character.ARMOR.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.ARMOR.GetRaceModifiers();
                    if (character.ARMOR.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.ARMOR.GetPerkModifiers();
                    else if (character.ARMOR.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.ARMOR.GetPerkModifiers();
                    if (character.ARMOR.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.ARMOR.GetBuffModifiers();
                    else if (character.ARMOR.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.ARMOR.GetBuffModifiers();
                    if (character.ARMOR.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.ARMOR.GetTitleModifiers();
                    else if (character.ARMOR.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.ARMOR.GetTitleModifiers();
                    if (character.ARMOR.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.ARMOR.GetMiscModifiers();
                    else if (character.ARMOR.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.ARMOR.GetMiscModifiers();
                    break;
                // Physical damage uses type code PDMG, the stat object character.PhysicalDamage
                // and the term STAT_pdmg_desc1. The type string, member name and key stem all
                // differ, so a rename has to touch all three.
                case "PDMG":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_pdmg_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.PhysicalDamage.GetBaseValue();
                    if (character.PhysicalDamage.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.PhysicalDamage.GetGearModifiers();
                    else if (character.PhysicalDamage.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.PhysicalDamage.GetGearModifiers();
                    if (character.PhysicalDamage.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.PhysicalDamage.GetRaceModifiers();
                    else if (character.PhysicalDamage.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.PhysicalDamage.GetRaceModifiers();
                    if (character.PhysicalDamage.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.PhysicalDamage.GetPerkModifiers();
                    else if (character.PhysicalDamage.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.PhysicalDamage.GetPerkModifiers();
                    if (character.PhysicalDamage.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.PhysicalDamage.GetBuffModifiers();
                    else if (character.PhysicalDamage.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.PhysicalDamage.GetBuffModifiers();
                    if (character.PhysicalDamage.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.PhysicalDamage.GetTitleModifiers();
                    else if (character.PhysicalDamage.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.PhysicalDamage.GetTitleModifiers();
                    if (character.PhysicalDamage.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.PhysicalDamage.GetMiscModifiers();
                    else if (character.PhysicalDamage.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.PhysicalDamage.GetMiscModifiers();
                    break;
                // Knockback uses type KB, character.KnockbackChance and STAT_kb_desc1. Values
                // print as raw numbers with no percent sign added, so any unit must come from the
                // translated text.
                case "KB":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_kb_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.KnockbackChance.GetBaseValue();
                    if (character.KnockbackChance.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.KnockbackChance.GetGearModifiers();
                    else if (character.KnockbackChance.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.KnockbackChance.GetGearModifiers();
                    if (character.KnockbackChance.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.KnockbackChance.GetRaceModifiers();
                    else if (character.KnockbackChance.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.KnockbackChance.GetRaceModifiers();
                    if (character.KnockbackChance.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.KnockbackChance.GetPerkModifiers();
                    else if (character.KnockbackChance.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.KnockbackChance.GetPerkModifiers();
                    if (character.KnockbackChance.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.KnockbackChance.GetBuffModifiers();
                    else if (character.KnockbackChance.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.KnockbackChance.GetBuffModifiers();
                    if (character.KnockbackChance.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.KnockbackChance.GetTitleModifiers();
                    else if (character.KnockbackChance.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.KnockbackChance.GetTitleModifiers();
                    if (character.KnockbackChance.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.KnockbackChance.GetMiscModifiers();
                    else if (character.KnockbackChance.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.KnockbackChance.GetMiscModifiers();
                    break;
                // Critical chance reads character.CritChance with STAT_crit_desc1. The shorter
                // STAT_crit term is also used by GetRaceText to name the Werewolf bonus.
                case "CRIT":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_crit_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.CritChance.GetBaseValue();
                    if (character.CritChance.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.CritChance.GetGearModifiers();
                    else if (character.CritChance.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.CritChance.GetGearModifiers();
                    if (character.CritChance.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.CritChance.GetRaceModifiers();
                    else if (character.CritChance.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.CritChance.GetRaceModifiers();
                    if (character.CritChance.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.CritChance.GetPerkModifiers();
                    else if (character.CritChance.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.CritChance.GetPerkModifiers();
                    if (character.CritChance.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.CritChance.GetBuffModifiers();
                    else if (character.CritChance.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.CritChance.GetBuffModifiers();
                    if (character.CritChance.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.CritChance.GetTitleModifiers();
                    else if (character.CritChance.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.CritChance.GetTitleModifiers();
                    if (character.CritChance.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.CritChance.GetMiscModifiers();
                    else if (character.CritChance.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.CritChance.GetMiscModifiers();
                    break;
                // Dodge reads character.DodgeChance with STAT_dodge_desc1. The Gnome racial line
                // in GetRaceText names the same stat through STAT_dodge.
                case "DODGE":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_dodge_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.DodgeChance.GetBaseValue();
                    if (character.DodgeChance.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.DodgeChance.GetGearModifiers();
                    else if (character.DodgeChance.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.DodgeChance.GetGearModifiers();
                    if (character.DodgeChance.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.DodgeChance.GetRaceModifiers();
                    else if (character.DodgeChance.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.DodgeChance.GetRaceModifiers();
                    if (character.DodgeChance.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.DodgeChance.GetPerkModifiers();
                    else if (character.DodgeChance.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.DodgeChance.GetPerkModifiers();
                    if (character.DodgeChance.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.DodgeChance.GetBuffModifiers();
                    else if (character.DodgeChance.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.DodgeChance.GetBuffModifiers();
                    if (character.DodgeChance.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.DodgeChance.GetTitleModifiers();
                    else if (character.DodgeChance.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.DodgeChance.GetTitleModifiers();
                    if (character.DodgeChance.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.DodgeChance.GetMiscModifiers();
                    else if (character.DodgeChance.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.DodgeChance.GetMiscModifiers();
                    break;
                // Type AP maps to character.MaxAP and the STAT_maxap_desc1 term, not to any "ap"
                // key. The Elf racial line uses STAT_maxap for the same stat.
                case "AP":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_maxap_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.MaxAP.GetBaseValue();
                    if (character.MaxAP.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MaxAP.GetGearModifiers();
                    else if (character.MaxAP.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MaxAP.GetGearModifiers();
                    if (character.MaxAP.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MaxAP.GetRaceModifiers();
                    else if (character.MaxAP.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MaxAP.GetRaceModifiers();
                    if (character.MaxAP.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MaxAP.GetPerkModifiers();
                    else if (character.MaxAP.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MaxAP.GetPerkModifiers();
                    if (character.MaxAP.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MaxAP.GetBuffModifiers();
                    else if (character.MaxAP.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MaxAP.GetBuffModifiers();
                    if (character.MaxAP.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MaxAP.GetTitleModifiers();
                    else if (character.MaxAP.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MaxAP.GetTitleModifiers();
                    if (character.MaxAP.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MaxAP.GetMiscModifiers();
                    else if (character.MaxAP.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MaxAP.GetMiscModifiers();
                    break;
                // MP reads character.MP with STAT_mp_desc1. The Wizard racial line in GetRaceText
                // names this stat through STAT_mp.
                case "MP":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_mp_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.MP.GetBaseValue();
                    if (character.MP.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MP.GetGearModifiers();
                    else if (character.MP.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MP.GetGearModifiers();
                    if (character.MP.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MP.GetRaceModifiers();
                    else if (character.MP.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MP.GetRaceModifiers();
                    if (character.MP.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MP.GetPerkModifiers();
                    else if (character.MP.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MP.GetPerkModifiers();
                    if (character.MP.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MP.GetBuffModifiers();
                    else if (character.MP.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MP.GetBuffModifiers();
                    if (character.MP.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MP.GetTitleModifiers();
                    else if (character.MP.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MP.GetTitleModifiers();
                    if (character.MP.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MP.GetMiscModifiers();
                    else if (character.MP.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MP.GetMiscModifiers();
                    break;
                // Magic damage uses type MDMG, character.MagicDamage and STAT_mdmg_desc1, with the
                // standard single-description layout.
                case "MDMG":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_mdmg_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.MagicDamage.GetBaseValue();
                    if (character.MagicDamage.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MagicDamage.GetGearModifiers();
                    else if (character.MagicDamage.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MagicDamage.GetGearModifiers();
                    if (character.MagicDamage.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MagicDamage.GetRaceModifiers();
                    else if (character.MagicDamage.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MagicDamage.GetRaceModifiers();
                    if (character.MagicDamage.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MagicDamage.GetPerkModifiers();
                    else if (character.MagicDamage.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MagicDamage.GetPerkModifiers();
                    if (character.MagicDamage.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MagicDamage.GetBuffModifiers();
                    else if (character.MagicDamage.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MagicDamage.GetBuffModifiers();
                    if (character.MagicDamage.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MagicDamage.GetTitleModifiers();
                    else if (character.MagicDamage.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MagicDamage.GetTitleModifiers();
                    if (character.MagicDamage.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MagicDamage.GetMiscModifiers();
                    else if (character.MagicDamage.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MagicDamage.GetMiscModifiers();
                    break;
                // Magic defense uses type MDEF, character.MagicDefense and STAT_mdef_desc1.
                // STAT_mdef also names the Dryad racial bonus.
                case "MDEF":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_mdef_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.MagicDefense.GetBaseValue();
                    if (character.MagicDefense.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MagicDefense.GetGearModifiers();
                    else if (character.MagicDefense.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.MagicDefense.GetGearModifiers();
                    if (character.MagicDefense.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MagicDefense.GetRaceModifiers();
                    else if (character.MagicDefense.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.MagicDefense.GetRaceModifiers();
                    if (character.MagicDefense.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MagicDefense.GetPerkModifiers();
                    else if (character.MagicDefense.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.MagicDefense.GetPerkModifiers();
                    if (character.MagicDefense.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MagicDefense.GetBuffModifiers();
                    else if (character.MagicDefense.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.MagicDefense.GetBuffModifiers();
                    if (character.MagicDefense.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MagicDefense.GetTitleModifiers();
                    else if (character.MagicDefense.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.MagicDefense.GetTitleModifiers();
                    if (character.MagicDefense.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MagicDefense.GetMiscModifiers();
                    else if (character.MagicDefense.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.MagicDefense.GetMiscModifiers();
                    break;
                // Health uses type HP, character.HP and STAT_hp_desc1. Example: base 100 and perks
                // -10, every other source 0, gives the description, a base line ending in 100 and
                // a red perk line ending in -10.
                case "HP":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_hp_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.HP.GetBaseValue();
                    if (character.HP.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.HP.GetGearModifiers();
                    else if (character.HP.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.HP.GetGearModifiers();
                    if (character.HP.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.HP.GetRaceModifiers();
                    else if (character.HP.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.HP.GetRaceModifiers();
                    if (character.HP.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.HP.GetPerkModifiers();
                    else if (character.HP.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.HP.GetPerkModifiers();
                    if (character.HP.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.HP.GetBuffModifiers();
                    else if (character.HP.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.HP.GetBuffModifiers();
                    if (character.HP.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.HP.GetTitleModifiers();
                    else if (character.HP.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.HP.GetTitleModifiers();
                    if (character.HP.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.HP.GetMiscModifiers();
                    else if (character.HP.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.HP.GetMiscModifiers();
                    break;
                // Debuff resistance uses type DEBUFFRES, character.DebuffResistance and
                // STAT_dres_desc1, whose stem "dres" matches neither the type nor the member. It
                // is the last stat case; nothing after it reads a stat object.
                case "DEBUFFRES":
                    descr += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("STAT/STAT_dres_desc1") + "</color></i>";
                    descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_base") + "</color> " + character.DebuffResistance.GetBaseValue();
                    if (character.DebuffResistance.GetGearModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.DebuffResistance.GetGearModifiers();
                    else if (character.DebuffResistance.GetGearModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromgear") + "</color> " + character.DebuffResistance.GetGearModifiers();
                    if (character.DebuffResistance.GetRaceModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.DebuffResistance.GetRaceModifiers();
                    else if (character.DebuffResistance.GetRaceModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromrace") + "</color> " + character.DebuffResistance.GetRaceModifiers();
                    if (character.DebuffResistance.GetPerkModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.DebuffResistance.GetPerkModifiers();
                    else if (character.DebuffResistance.GetPerkModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromperks") + "</color> " + character.DebuffResistance.GetPerkModifiers();
                    if (character.DebuffResistance.GetBuffModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.DebuffResistance.GetBuffModifiers();
                    else if (character.DebuffResistance.GetBuffModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_frombuffs") + "</color> " + character.DebuffResistance.GetBuffModifiers();
                    if (character.DebuffResistance.GetTitleModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.DebuffResistance.GetTitleModifiers();
                    else if (character.DebuffResistance.GetTitleModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromtitle") + "</color> " + character.DebuffResistance.GetTitleModifiers();
                    if (character.DebuffResistance.GetMiscModifiers() > 0) descr += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.DebuffResistance.GetMiscModifiers();
                    else if (character.DebuffResistance.GetMiscModifiers() < 0) descr += "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("STAT/STAT_fromother") + "</color> " + character.DebuffResistance.GetMiscModifiers();
                    break;
                // Assigns rather than appends. GetRaceText returns an empty string for a race it
                // does not list, which gives an empty tooltip.
                case "RACE":
                    descr = GetRaceText();
                    break;
                // Each of the four unlockable types returns one fixed translation that does not
                // depend on game state. Plain UNLOCKABLE uses the generic term, and UNLOCKABLE1 to
                // 3 use numbered terms.
                case "UNLOCKABLE":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_unlockablegeneric");    
                    break;
                case "UNLOCKABLE1":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_unlockable1");
                    break;
                case "UNLOCKABLE2":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_unlockable2");
                    break;
                case "UNLOCKABLE3":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_unlockable3");
                    break;
                // Game-mode entries are fixed texts as well. GAMEMODEADDITIONALGLORYEASY and
                // GAMEMODEADDITIONALGLORY differ only in the term they look up, and the longer
                // name has to be listed first only for readability, since switch labels match
                // exactly.
                case "GAMEMODEENDLESS":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_gamemode_endless");
                    break;
                case "GAMEMODEADDITIONALGLORYEASY":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_gamemode_gloryeasy");
                    break;
                case "GAMEMODEADDITIONALGLORY":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_gamemode_glorynormal");
                    break;
                // Career summary for the active character. A red injury line appears only when
                // InjuryCount is above zero, followed by knockouts (from KillCount) and wins in
                // green and losses in red, one per line. Example: InjuryCount 0, KillCount 4,
                // WinCount 3, LossCount 1 gives three lines. With InjuryCount 2, a fourth line
                // showing 2 comes first and ends in its own newline.
                case "CHARACTER":
                    if (character.InjuryCount > 0) descr += "<color=#FF4A4C>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_char_injury") + "</color> " + character.InjuryCount + "\n";
                    // Losses end the string with no trailing newline. The knockout label is paired
                    // with KillCount, so a change to what counts as a knockout happens in
                    // CharacterTemplate, not here.
                    descr += "<color=#66FF4A>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_char_knockouts") + "</color> " + character.KillCount + "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_char_wins") + "</color> " + character.WinCount + "\n<color=#FF4A4C>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_char_losses") + "</color> " + character.LossCount;
                    break;
                // Passes the work to GetCharacterTitleDescription, which returns empty text when
                // the character has no title.
                case "TITLE":
                    descr = GetCharacterTitleDescription();
                    break;
                // BEAST returns one fixed translation and does not read the active character.
                case "BEAST":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_char_beast");
                    break;
                // Glory and challenge summaries come whole from GlobalVariables.instance. This
                // class adds no colour or line layout to them, so their formatting is whatever
                // those methods return.
                case "GLORYLEVELS":
                    descr = GlobalVariables.instance.GetGloryDescriptions();
                    break;
                case "ACTIVECHALLENGES":
                    descr = GlobalVariables.instance.GetChallengeDescriptions();
                    break;
                // Only the exact value 2 selects the normal-mode text. Every other value,
                // including 0, 1 or anything out of range, falls through to the easy-mode text.
                case "DIFFICULTY":
                    if (GlobalVariables.instance.ChosenGameDifficulty == 2) descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_gamemode_normal");
                    else descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_gamemode_easy");
                    break;
                // Each challenge case joins its description with the shared challenge-score line,
                // in light green (#8CFF75) on a new line. The challengeN term numbers do not
                // follow the order of the cases: DEADISDEAD uses 1, NEEDYEMPEROR 2, BURLYENEMIES
                // 3, LONGTOURNAMENT 4, RANDOMSKILLS 5, SMALLTEAM 6, NODEATHS 7 and NOLOSSES 8.
                // Match entries by term, not by position.
                case "CHALLENGEDEADISDEAD":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge1desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>"; ;
                    break;
                case "CHALLENGENEEDYEMPEROR":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge2desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>";
                    break;
                case "CHALLENGENODEATHS":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge7desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>";
                    break;
                case "CHALLENGENOLOSSES":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge8desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>";
                    break;
                case "CHALLENGELONGTOURNAMENT":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge4desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>";
                    break;
                case "CHALLENGEBURLYENEMIES":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge3desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>";
                    break;
                case "CHALLENGERANDOMSKILLS":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge5desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>";
                    break;
                case "CHALLENGESMALLTEAM":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challenge6desc") + "<color=#8CFF75>\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_challengescore") + "</color>";
                    break;
                // The bonus-gold entry returns a fixed translation with no amount inserted, so any
                // number shown must be part of the translated text.
                case "EMPERORBONUSGOLD":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_emperorbonusgold");
                    break;
                // The website text is fixed. This is the one tooltip whose anchor OnPointerEnter
                // moves 38 units to the left.
                case "WEBSITE":
                    descr = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_website");
                    break;
                // Summarises the emperor's current demand and desire from ProgressManager. Each
                // part is included only when its value is neither empty nor its none marker. It
                // adds a gold header of label plus translated name and, unless the demand failed
                // or the desire was completed, the GetDemandDescription text on the next line.
                // Example: EmpDemand "Clean fight" and EmpDesire "Completed" give the demand
                // header, the Clean fight description, a newline, and then the desire header with
                // no description.
                case "BATTLEINFO":
                    // key is reused, first for the demand term and then for the desire term. It is
                    // assigned before each use, so its initial empty value is never looked up.
                    string key = "";

                    if (ProgressManager.instance.EmpDemand != "" && ProgressManager.instance.EmpDemand != "NODEMAND")
                    {
                        // The term is built from the raw EmpDemand value, spaces included, so
                        // "Clean fight" becomes DEMAND/DEMAND_Clean fight. The value "Failed"
                        // becomes DEMAND/DEMAND_Failed, so that term must exist for the failed
                        // state to show a readable header.
                        key = "DEMAND/DEMAND_" + ProgressManager.instance.EmpDemand;
                        descr += "<color=#FFD384>" + LocalizationManager.GetTermTranslation("UI.TOWN/UI.TOWN_lobby_demands") + " " + LocalizationManager.GetTermTranslation(key) + "</color>";
                        // A failed demand shows only its header. For any other value the
                        // description goes on a new line. A name that GetDemandDescription does
                        // not know yields an empty description, which leaves a trailing newline.
                        if (ProgressManager.instance.EmpDemand != "Failed") descr += "\n" + GetDemandDescription(ProgressManager.instance.EmpDemand);
                    }
                    // Each field is checked against its own marker: NODESIRE here, NODEMAND for
                    // the demand above.
                    if (ProgressManager.instance.EmpDesire != "" && ProgressManager.instance.EmpDesire != "NODESIRE")
                    {
                        // Adds a line break only when the demand part wrote something. A desire on
                        // its own therefore starts on the first line with no leading blank line.
                        if (descr != "") descr += "\n";
                        // Built the same way as the demand term but with the DESIRE prefix, so
                        // "Completed" becomes DESIRE/DESIRE_Completed.
                        key = "DESIRE/DESIRE_" + ProgressManager.instance.EmpDesire;
                        descr += "<color=#FFD384>" + LocalizationManager.GetTermTranslation("UI.TOWN/UI.TOWN_lobby_desires") + " " + LocalizationManager.GetTermTranslation(key) + "</color>";
                        // "Completed" is the desire's counterpart to "Failed": the header is shown
                        // and the description is left out.
                        if (ProgressManager.instance.EmpDesire != "Completed") descr += "\n" + GetDemandDescription(ProgressManager.instance.EmpDesire);
                    }
                    // Only when neither part produced any text does the combined both-empty term
                    // replace the empty string.
                    if (descr == "") descr = LocalizationManager.GetTermTranslation("DEMAND/DEMAND_bothempty");

                    break;
                // EMPERORDEMAND and EMPERORDESIRE return the general explanations of the two
                // mechanics. NODESIRE and NODEMAND, the same strings BATTLEINFO treats as none
                // markers, return the texts for when nothing is set.
                case "EMPERORDEMAND":
                    descr = LocalizationManager.GetTermTranslation("DEMAND/DEMAND_desc");
                    break;
                case "EMPERORDESIRE":
                    descr = LocalizationManager.GetTermTranslation("DESIRE/DESIRE_desc");
                    break;
                case "NODESIRE":
                    descr = LocalizationManager.GetTermTranslation("DESIRE/DESIRE_empty");
                    break;
                case "NODEMAND":
                    descr = LocalizationManager.GetTermTranslation("DEMAND/DEMAND_empty");
                    break;
                // Each demand or desire name is passed unchanged to GetDemandDescription. The
                // element's type must therefore be the exact name, spaces and capitals included,
                // such as "No rushing". A name listed here but missing from GetDemandDescription
                // comes back as empty text.
                case "No rushing":
                    descr = GetDemandDescription(type);
                    break;
                case "High spirits":
                    descr = GetDemandDescription(type);
                    break;
                case "Clean fight":
                    descr = GetDemandDescription(type);
                    break;
                case "Snail pace":
                    descr = GetDemandDescription(type);
                    break;
                case "Slow burn":
                    descr = GetDemandDescription(type);
                    break;
                case "Fast match":
                    descr = GetDemandDescription(type);
                    break;
                case "Ordinary hits":
                    descr = GetDemandDescription(type);
                    break;
                case "Flawless win":
                    descr = GetDemandDescription(type);
                    break;
                case "Unmatched champion":
                    descr = GetDemandDescription(type);
                    break;
                case "Melee knockouts":
                    descr = GetDemandDescription(type);
                    break;
                case "Ranged knockouts":
                    descr = GetDemandDescription(type);
                    break;
                case "Special knockouts":
                    descr = GetDemandDescription(type);
                    break;
                case "Honest fight":
                    descr = GetDemandDescription(type);
                    break;
                case "Fair fight":
                    descr = GetDemandDescription(type);
                    break;
                case "Close combat":
                    descr = GetDemandDescription(type);
                    break;
                case "Natural selection":
                    descr = GetDemandDescription(type);
                    break;
                // From Overkill onward the names are desires. They reach GetDemandDescription
                // through the same call, and it resolves them with the DESIRE prefix.
                case "Overkill":
                    descr = GetDemandDescription(type);
                    break;
                case "Precise knockout":
                    descr = GetDemandDescription(type);
                    break;
                case "Long match":
                    descr = GetDemandDescription(type);
                    break;
                case "Assisted flight":
                    descr = GetDemandDescription(type);
                    break;
                case "Collateral damage":
                    descr = GetDemandDescription(type);
                    break;
                case "Even match":
                    descr = GetDemandDescription(type);
                    break;
                case "Enhancements":
                    descr = GetDemandDescription(type);
                    break;
                case "Ailments":
                    descr = GetDemandDescription(type);
                    break;
                case "Carnage":
                    descr = GetDemandDescription(type);
                    break;
                case "Devastating blow":
                    descr = GetDemandDescription(type);
                    break;
                case "Quick knockout":
                    descr = GetDemandDescription(type);
                    break;
                case "Delayed knockout":
                    descr = GetDemandDescription(type);
                    break;
                case "Sprinting":
                    descr = GetDemandDescription(type);
                    break;
                case "Close call":
                    descr = GetDemandDescription(type);
                    break;
                case "Chain knockouts":
                    descr = GetDemandDescription(type);
                    break;
                case "Slick moves":
                    descr = GetDemandDescription(type);
                    break;
                case "Sturdiness":
                    descr = GetDemandDescription(type);
                    break;
                case "Mortal collision":
                    descr = GetDemandDescription(type);
                    break;
                case "Mass afflictions":
                    descr = GetDemandDescription(type);
                    break;

            }
        }
        else
        {
            // Reached only for an empty type. A null type takes the switch path instead and also
            // ends with the initial empty string.
            descr = "";
        }

        // Returns the text left by the matched case, or the initial empty string when no case set
        // anything.
        return descr;
    }


    /// <summary>
    /// Maps a demand or desire name to its description. Names in the first group resolve to
    /// DEMAND/DEMAND_&lt;name&gt;_desc and the rest to DESIRE/DESIRE_&lt;name&gt;_desc, with the
    /// name inserted verbatim: "No rushing" gives DEMAND/DEMAND_No rushing_desc and "Overkill"
    /// gives DESIRE/DESIRE_Overkill_desc. Any other string, including "Failed", "Completed", empty
    /// or null, matches no case and returns an empty string. A new demand or desire needs a case
    /// here, in the right group, and one in GetDescription.
    /// </summary>
    public string GetDemandDescription(string demand)
    {
        // Left unchanged, and returned as empty text, when the name matches none of the cases.
        string descr = "";
        switch (demand)
        {
            // Demand group: every case from here through Natural selection builds its key with the
            // DEMAND prefix.
            case "No rushing":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "High spirits":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Clean fight":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Snail pace":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Slow burn":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Fast match":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Ordinary hits":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Flawless win":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Unmatched champion":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Melee knockouts":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Ranged knockouts":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Special knockouts":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Honest fight":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Fair fight":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Close combat":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            case "Natural selection":
                descr = LocalizationManager.GetTranslation("DEMAND/DEMAND_" + demand + "_desc");
                break;
            // Desire group: every case from Overkill to Mass afflictions uses the DESIRE prefix.
            // Moving a name across this boundary changes which translation entry it reads.
            case "Overkill":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Precise knockout":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Long match":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Assisted flight":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Collateral damage":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Even match":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Enhancements":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Ailments":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Carnage":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Devastating blow":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Quick knockout":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Delayed knockout":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Sprinting":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Close call":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Chain knockouts":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Slick moves":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Sturdiness":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Mortal collision":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
            case "Mass afflictions":
                descr = LocalizationManager.GetTranslation("DESIRE/DESIRE_" + demand + "_desc");
                break;
        }

        return descr;
    }
    /// <summary>
    /// Describes the active character's title. It writes an italic gold header, a fixed green "+3"
    /// followed by the translated stat the title raises, and, when the title carries a perk, a line
    /// naming that perk. The +3 is literal text, not read from the character, so this string must
    /// change if the title bonus changes. An empty title returns an empty string.
    /// </summary>
    public string GetCharacterTitleDescription()
    {

        string desc = "";
        // Reads ActiveCharacter afresh, so it needs a non-null active character even when called
        // through the TITLE case.
        CharacterTemplate character = UIManager.instance.ActiveCharacter;
        if (character.Title != "")
        {
            // Header and bonus line are separated by one line break. GetTranslatedTitleStatGain
            // supplies the stat name shown after the +3, so the amount and the stat come from
            // different places.
            desc = "<i><color=#FFD384>" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_char_title") + "</i></color>" + "\n<color=#66FF4A>+3</color> " + character.GetTranslatedTitleStatGain();

            // The perk line is added only when PerkFromTitle is set. The displayed name comes from
            // GetTranslatedPerkName on the character rather than from PerkFromTitle directly.
            if (character.PerkFromTitle != null) desc += "\n<color=#66FF4A>" + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_perk") + ":</color> " + character.GetTranslatedPerkName();
        }

        return desc;
    }

    /// <summary>
    /// Builds the race tooltip for the active character: an italic gold description from
    /// RACE/RACE_&lt;race&gt;_desc1, then, after one blank line, the racial bonus. The bonus is
    /// either a named skill followed by the translated word for skill, or a fixed stat amount. The
    /// amounts are literal text, not read from stats, so they must be kept in step with whatever
    /// grants the bonus. A race that is not listed returns an empty string.
    /// </summary>
    public string GetRaceText()
    {
        string desc = "";
        // Switches on the string form of Race, so each case label must match that text exactly. A
        // new race needs a case here and a matching RACE_<race>_desc1 term.
        string race = UIManager.instance.ActiveCharacter.Race.ToString();
        switch (race)
        {
            case "Minotaur":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Minotaur_desc1") + "</color></i>";
                // Skill bonuses print as the racial-bonus label, the translated skill name and the
                // translated skill label. The Minotaur line, for example, reads label, Bull Rush,
                // skill, each separated by a space.
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> " + LocalizationManager.GetTranslation("SKILL/SKILL_Bull Rush") + " " + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_skill");
                break;
            case "Werewolf":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Werewolf_desc1") + "</color></i>";
                // Stat bonuses put a fixed amount before the stat term. The amounts are Werewolf
                // +5 crit, Elf +1 max AP, Dryad +5 magic defense, Wizard +30 MP, Gnome +5 dodge
                // and Troll +10 knockback, each named through the same STAT_ term the matching
                // stat tooltip uses.
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> +5 " + LocalizationManager.GetTranslation("STAT/STAT_crit");
                break;
            case "Elf":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Elf_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> +1 " + LocalizationManager.GetTranslation("STAT/STAT_maxap");
                break;
            case "Dryad":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Dryad_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> +5 " + LocalizationManager.GetTranslation("STAT/STAT_mdef");
                break;
            case "Vampire":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Vampire_desc1") + "</color></i>";
                // Vampire, Fiendling, Whisperer, Undine and Lizard follow the Minotaur pattern.
                // They name the skills Life Drain, Dirty Stab, Chaos Curse, Javelin Throw and
                // Berserker Swing through SKILL_ terms whose names include spaces.
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> " + LocalizationManager.GetTranslation("SKILL/SKILL_Life Drain") + " " + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_skill");
                break;
            case "Fiendling":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Fiendling_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> " + LocalizationManager.GetTranslation("SKILL/SKILL_Dirty Stab") + " " + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_skill");
                break;
            case "Wizard":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Wizard_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> +30 " + LocalizationManager.GetTranslation("STAT/STAT_mp");
                break;
            case "Whisperer":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Whisperer_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> " + LocalizationManager.GetTranslation("SKILL/SKILL_Chaos Curse") + " " + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_skill");
                break;
            case "Gnome":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Gnome_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> +5 " + LocalizationManager.GetTranslation("STAT/STAT_dodge");
                break;
            case "Troll":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Troll_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> +10 " + LocalizationManager.GetTranslation("STAT/STAT_kb");
                break;
            case "Undine":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Undine_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> " + LocalizationManager.GetTranslation("SKILL/SKILL_Javelin Throw") + " " + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_skill");
                break;
            case "Lizard":
                desc += "<i><color=#FFD384>" + LocalizationManager.GetTranslation("RACE/RACE_Lizard_desc1") + "</color></i>";
                desc += "\n\n<color=#66FF4A>" + LocalizationManager.GetTranslation("RACE/RACE_racialbonus") + "</color> " + LocalizationManager.GetTranslation("SKILL/SKILL_Berserker Swing") + " " + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_skill");
                break;
        }

        // Returns the assembled race text, or the initial empty string when the race matched no
        // case.
        return desc;
    }
}
