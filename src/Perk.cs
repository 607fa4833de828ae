using UnityEngine;
using I2.Loc;

/// <summary>
/// A passive trait. PrimaryEffect and SecondaryEffect name what it changes (for example "Luck")
/// and the Value fields by how much.
/// </summary>
public class Perk : ScriptableObject
{
    public Sprite icon;
    public Rarity PerkRarity;
    public string PrimaryEffect;
    public int PrimaryEffectValue;
    public string SecondaryEffect;
    public int SecondaryEffectValue;

    /// <summary>
    /// The perk's name in the perk-line yellow, then its description term with &lt;VALUE&gt; and
    /// &lt;VALUE2&gt; swapped for the primary and secondary effect values.
    /// </summary>
    public string GetTooltip()
    {
        string text = "<color=#FFF456>" + LocalizationManager.GetTranslation("PERK/PERK_" + name) + "</color>";
        string desc = LocalizationManager.GetTranslation("PERK/PERK_" + name + "_desc");
        desc = desc.Replace("<VALUE2>", SecondaryEffectValue.ToString());
        desc = desc.Replace("<VALUE>", PrimaryEffectValue.ToString());
        return text + "\n" + desc;
    }
}
