/*
 * Builds a skill tooltip on hover: it first picks a damage label and colour from the skill's
 * damage type and class, then may override it by skill type or add the extra damage, and passes
 * the result with the skill's other stats to UIManager. Pointer exit hides the tooltip, and
 * neither handler does anything without a skill.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class TooltipSkillLine : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Skill skill;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (skill != null)
        {
            string dmgInfo = "";
            string dmgType = "";
            // Magic and MagicHalfPiercing both get the magic label and colour tag; NoDamage gets a
            // plain label with no opening colour tag.
            if (skill.DamageType == DamageType.magic || skill.DamageType == DamageType.MagicHalfPiercing)
            {
                dmgInfo = "<color=#628FFF>" + I2.Loc.LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_magic");
                dmgType = "magic";
            }
            else if (skill.DamageType == DamageType.NoDamage)
            {
                dmgInfo = I2.Loc.LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_none");
                dmgType = "none";
            }
            else if (skill.DamageType == DamageType.piercing && skill.ClassType == classType.Mage)
            {
                dmgInfo = "<color=#628FFF>" + I2.Loc.LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_magic");
                dmgType = "magic";
            }
            else if (skill.DamageType == DamageType.piercing && skill.ClassType == classType.Warrior)
            {
                dmgInfo = "<color=#FF6A62>" + I2.Loc.LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_physical");
                dmgType = "physical";
            }
            else
            {
                dmgInfo = "<color=#FF6A62>" + I2.Loc.LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_physical");
                dmgType = "physical";
            }

            // These cases replace the label from the first block rather than adding to it; a
            // RangedPotion with nonzero ExtraDamage shows only the bare number, with no colour
            // tag.
            if (skill.SkillType == SkillType.RangedPotion && skill.ExtraDamage != 0)
            {
                dmgInfo = skill.ExtraDamage.ToString();
                dmgType = "static";
            }
            else if (skill.SkillType == SkillType.Obliteration || skill.SkillType == SkillType.MagicPercentual || skill.Id == 14)
            {
                dmgInfo = I2.Loc.LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_static");
                dmgType = "static";
            }
            else if (dmgType != "none" && skill.ExtraDamage >= 0)
            {
                dmgInfo += " + " + skill.ExtraDamage;
            }
            else if (dmgType != "none" && skill.ExtraDamage < 0)
            {
                // Spaces the minus sign to match the plus format: -5 becomes " - 5".
                string temp = skill.ExtraDamage.ToString();
                temp = temp.Replace("-", " - ");
                dmgInfo += temp;
            }

            // The closing tag is added in every branch, including those that never opened one.
            dmgInfo += "</color>";

            var buffsText = skill.GetBuffText();
            UIManager.instance.ShowSkillTooltip(transform.position, skill.name, skill.Description,
                                                dmgInfo, skill.Range, skill.MaxCooldown, skill.ManaCost, buffsText, dmgType);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (skill != null)
        {
            UIManager.instance.HideTooltip();
        }
    }
}
