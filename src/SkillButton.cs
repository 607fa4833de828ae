/*
 * Drives one skill button. A click toggles targeting through the SkillController singleton, and
 * the icon is darkened while this is the pressed button. Hovering builds a colored, localized
 * damage line from the skill's damage type, class and extra damage, then passes it with the
 * skill's stats to the UI tooltip. Leaving the button hides the tooltip.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillButton : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
  public Skill skill;
  public bool ButtonToggle;
  private SkillController SkillController;
  public Image SkillImage;
  public TextMeshProUGUI CooldownTimer;
  private bool MouseOverThis = false;
  private void Start() {
    SkillImage.sprite = skill.icon;
  }
  public void SkillButtonClicked()
  {
    // Clicking the button that is already active cancels targeting. Any other click presses this
    // button and hands its skill to the controller.
    if (this == global::SkillController.instance.ActiveButton){
      ButtonUnpressed();
      global::SkillController.instance.DeactivateTargeting();
    }
    else{
      ButtonPressed();
      global::SkillController.instance.ActivateTargeting(skill, this);
    }
  }

  public void ButtonPressed()
  {
    // The icon is found by the child path Mask/SkillPicture, so renaming those children breaks the
    // tint.
    transform.Find("Mask").Find("SkillPicture").GetComponent<Image>().color = new Color32(120, 120, 120, 255);
    ButtonToggle = true;
  }

  public void ButtonUnpressed()
  {
    transform.Find("Mask").Find("SkillPicture").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
    ButtonToggle = false;
  }

  public string GetDescription()
  {
    if (skill != null){
      return skill.GetTooltip();
    }
    return string.Empty;
  }

  public void OnPointerEnter(PointerEventData eventData)
  {
    if (skill != null){
      string SkillDMGString = "";
      string DamageType = "";
      // Magic types get a blue tag and no-damage gets plain text. Piercing depends on class, shown
      // as magic for a mage and as red physical otherwise, and every remaining type is physical.
      if (skill.DamageType == global::DamageType.magic || skill.DamageType == global::DamageType.MagicHalfPiercing){
        SkillDMGString = "<color=#628FFF>" + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_magic");
        DamageType = "magic";
      }
      else if (skill.DamageType == global::DamageType.NoDamage){
        SkillDMGString = LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_none");
        DamageType = "none";
      }
      else if (skill.DamageType == global::DamageType.piercing && skill.ClassType == global::classType.Mage){
        SkillDMGString = "<color=#628FFF>" + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_magic");
        DamageType = "magic";
      }
      else if (skill.DamageType == global::DamageType.piercing && skill.ClassType == global::classType.Adventurer){
        SkillDMGString = "<color=#FF6A62>" + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_physical");
        DamageType = "physical";
      }
      else {
        SkillDMGString = "<color=#FF6A62>" + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_physical");
        DamageType = "physical";
      }
      // This second chain can override the first: a ranged potion with nonzero extra damage shows
      // only that number, and the listed static kinds show a static label.
      if (skill.SkillType == global::SkillType.RangedPotion && skill.ExtraDamage != 0){
        SkillDMGString = skill.ExtraDamage.ToString();
        DamageType = "static";
      }
      else if(skill.SkillType == global::SkillType.Obliteration || skill.SkillType == global::SkillType.MagicPercentual || skill.Id == 14){
        SkillDMGString = LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_dmg_static");
        DamageType = "static";
      }
      else if (DamageType != "none" && skill.ExtraDamage >= 0){
        SkillDMGString += " + " + skill.ExtraDamage;
      }
      else if (DamageType != "none" && skill.ExtraDamage < 0){
        SkillDMGString += skill.ExtraDamage.ToString().Replace("-", " - ");
      }

      SkillDMGString += "</color>";
      string buffsText = skill.GetBuffText();
      UIManager.instance.ShowSkillTooltip(transform.position, skill.name, skill.Description, SkillDMGString, skill.Range, skill.MaxCooldown, skill.ManaCost, buffsText, DamageType);
      MouseOverThis = true;
    }
  }

   public void OnPointerExit(PointerEventData eventData)
    {
    UIManager.instance.HideTooltip();
    MouseOverThis = false;
    }
}
