using UnityEngine;
using I2.Loc;

/// <summary>
/// A buff or debuff a skill can cause. EnemyBattler stores a copy per unit, so Duration and
/// BuffValue changes stay on that unit. BuffType names the effect (BuffSTR, DoTFire, Amnesia, ...).
/// </summary>
public class Buff : ScriptableObject
{
    public enum ActivationType
    {
        OnApply,
        EveryTurn
    }

    public string title;
    public string BuffType;
    public int BuffValue;
    public int Duration;
    public bool IsItBuff;
    public ActivationType Activation;
    public Sprite Icon;
    public string OnApplyText;
    public string OnApplyAnimation;
    public string OnApplySFX;

    /// <summary>
    /// Title in green for a buff and red for a debuff, then the description term with &lt;VALUE&gt;
    /// swapped for BuffValue, then the turns left.
    /// </summary>
    public string GetTooltip()
    {
        string color = IsItBuff ? "#66FF4A" : "#FF4A4C";
        string text = "<color=" + color + ">" + LocalizationManager.GetTranslation("BUFF/BUFF_" + title) + "</color>";
        text += "\n" + LocalizationManager.GetTranslation("BUFF/BUFF_" + title + "_desc").Replace("<VALUE>", BuffValue.ToString());
        text += "\n" + LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_duration") + " " + Duration;
        return text;
    }
}
