/*
 * Builds the localized tooltip text for an event choice, with its success chance and, when failure
 * is possible, its failure chance. A missing-gold or missing-space message replaces that text. The
 * tooltip opens only when such a message applies or the chance lies strictly between 0 and 100.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

public class Eventchoice : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
    [ReadOnly] public int SuccessChance;
    [ReadOnly] public string ChanceColor;
    [ReadOnly] public bool FailPossible;
    [ReadOnly] public bool NotEnoughGold;
    [ReadOnly] public bool NotEnoughSpace;

    public string GetDescription()
    {
        string s_Text = "";
        string TranslationTemp = I2.Loc.LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_positivechance");
        // The translated template carries a <CHANCE> token that is replaced with the coloured
        // number.
        s_Text = TranslationTemp.Replace("<CHANCE>", "<color=#94FFFC>" + SuccessChance.ToString() + "</color>");
        if (FailPossible)
        {
            // For example, a SuccessChance of 70 gives a failure chance of 30, while a
            // SuccessChance of 120 is clamped to 0.
            int failchance = Mathf.Clamp(100 - SuccessChance, 0, 100);
            TranslationTemp = I2.Loc.LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_negativechance");
            s_Text = s_Text + "\n" + TranslationTemp.Replace("<CHANCE>", "<color=#94FFFC>" + failchance.ToString() + "</color>");
        }

        if (NotEnoughGold)
        {
            s_Text = I2.Loc.LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_nogold");
        }

        // This check comes last, so when both flags are set the no-space message wins over the
        // no-gold message.
        if (NotEnoughSpace)
        {
            s_Text = I2.Loc.LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_nospace");
        }

        return s_Text;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // && binds tighter than ||, so a chance of exactly 0 or 100 shows nothing unless gold or
        // space is lacking.
        if (NotEnoughGold || NotEnoughSpace || SuccessChance > 0 && SuccessChance < 100)
        {
            UIManager.instance.ShowTooltip(transform.position, this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UIManager.instance.HideTooltip();
    }
}
