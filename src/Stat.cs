using System.Collections.Generic;

/// <summary>
/// One character stat: a base value plus six modifier sources (gear, race, perks, buffs, title,
/// other), in the order the stat tooltip lists them. Gear and buff modifiers are kept one entry per
/// source, so a single buff or all gear can be taken off again; the other sources are single
/// numbers set by CharacterTemplate (and by the race templates' data).
/// </summary>
[System.Serializable]
public class Stat
{
    public int BaseValue;
    public int RaceModifier;
    public int PerkModifier;
    public int TitleModifier;
    public int MiscModifier;
    public List<int> GearModifiers = new List<int>();
    public List<int> BuffModifiers = new List<int>();

    /// <summary>
    /// The base value plus every modifier source.
    /// </summary>
    public int GetValue()
    {
        return BaseValue + GetGearModifiers() + RaceModifier + PerkModifier + GetBuffModifiers() + TitleModifier + MiscModifier;
    }

    public int GetBaseValue()
    {
        return BaseValue;
    }

    public int GetGearModifiers()
    {
        int sum = 0;
        foreach (int modifier in GearModifiers)
        {
            sum += modifier;
        }
        return sum;
    }

    public int GetRaceModifiers()
    {
        return RaceModifier;
    }

    public int GetPerkModifiers()
    {
        return PerkModifier;
    }

    public int GetBuffModifiers()
    {
        int sum = 0;
        foreach (int modifier in BuffModifiers)
        {
            sum += modifier;
        }
        return sum;
    }

    public int GetTitleModifiers()
    {
        return TitleModifier;
    }

    public int GetMiscModifiers()
    {
        return MiscModifier;
    }

    public void AddGearModifier(int v)
    {
        GearModifiers.Add(v);
    }

    public void ClearGearModifiers()
    {
        GearModifiers.Clear();
    }

    public void AddBuffModifier(int v)
    {
        BuffModifiers.Add(v);
    }

    /// <summary>
    /// Takes off one entry of this value, the one a matching AddBuffModifier put on.
    /// </summary>
    public void RemoveBuffModifier(int v)
    {
        BuffModifiers.Remove(v);
    }

    public void RemoveNegativeBuffModifiers()
    {
        BuffModifiers.RemoveAll(modifier => modifier < 0);
    }

    /// <summary>
    /// Which way the modifiers together move the stat: 1 when they raise it above its base value
    /// (shown green), -1 when they lower it (shown red), 0 when they cancel out or there are none.
    /// </summary>
    public int DoesItHaveModifiers()
    {
        int modifiers = GetValue() - BaseValue;
        if (modifiers > 0)
        {
            return 1;
        }
        else if (modifiers < 0)
        {
            return -1;
        }
        return 0;
    }
}
