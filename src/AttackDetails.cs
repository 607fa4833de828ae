/*
 * Serializable bundle of one attack's parameters: attacker and target objects, skill name and
 * type, damage figures, the buff and its chance, and hit animation and sound names.
 */
using UnityEngine;

[System.Serializable]
public class AttackDetails
{
    public GameObject AttackerObject;
    public GameObject TargetObject;
    public string AttackSkill;
    public int ExtraDamage;
    public int SkillNumberVariable;
    public SkillType Skill;
    public int ShowInLog;
    public Buff CausesBuff;
    public int BuffChance;
    public string HitAnimation;
    public string HitSFX;
    public DamageType DamageType;
    public float SpecialVariable;
}
