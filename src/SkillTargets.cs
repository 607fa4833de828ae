/// <summary>
/// Which units a skill may target, as held in Skill.SkillTargets.
/// </summary>
public enum SkillTargets
{
    Enemy,
    Ally,
    Friendly,
    Self,
    Anyone
}
