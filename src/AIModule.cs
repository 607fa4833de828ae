/*
 * Drives an enemy unit's turn in a grid battle. InitializeAI sets a difficulty and a class type,
 * and these tune the odds of using skills, how widely targets are spread and the delays.
 * ThinkAction runs as a coroutine, waits, then calls ChooseAction. ChooseAction scores heroes
 * through TargetScoring and picks one, then uses a ranked skill from CreateSkillPriority, attacks
 * if the target is adjacent, or steps toward it with MoveTowardsEnemy. The working lists
 * AvailableTargets and PreferredMoveLocations are shared by these methods and cleared only at the
 * start of ChooseAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIModule : MonoBehaviour

    {
    public float TurnStartDelay = 0.55f;
    public float ThinkingDelay = 0.45f;
    public float ThinkingDelayVariance = 1.7f;
    public EnemyBattler Unit;
    public CharacterTemplate UnitStats;
    private List<GameObject> AvailableTargets = new List<GameObject>();
    private List<Vector3> PreferredMoveLocations = new List<Vector3>();

    public classType AIType;
    public AIdifficulty AIDifficulty;
    public enum AIdifficulty
    {
        Easy,
        Normal,
        Hard,
        Nightmare
    }

    /// <summary>
    /// Each running ThinkAction or ChooseAction adds one entry and removes it on every exit path,
    /// so a non-empty list means the AI is in the middle of a decision.
    /// </summary>
    public List<int> AIOperating = new List<int>();
    private bool ThinkingStarted = false;
    public GameObject CurrentTarget;
    private float ReachableRange;

    /// <summary>
    /// Keys are negated scores, so the ascending sort puts the best-scoring hero at index 0.
    /// </summary>
    public SortedList<float, GameObject> TargetPriority = new SortedList<float, GameObject>();

    public List<GameObject> TargetChoices = new List<GameObject>();
    public SortedList<float, Skill> SkillPriorityList = new SortedList<float, Skill>();
    /// <summary>
    /// Percent chance that ChooseAction tries skills before its basic actions; it can exceed 100
    /// after TypeAdjustments.
    /// </summary>
    public int SkillUseChance;
    /// <summary>
    /// Divisor on the best target score. A hero qualifies if its score is at least best /
    /// TargetChoiceChance, so 1 keeps only the top hero and 2 keeps every hero within half of it.
    /// </summary>
    public float TargetChoiceChance;
    
    public void InitializeAI(int Difficulty = 2, bool Automatic = true, string type = "Warrior")
    {
        UnitStats = Unit.ThisCharacter;
        // Values outside 1 to 5 leave AIDifficulty unchanged, and 5 maps to Nightmare just like 4.
        switch (Difficulty)
        {
            case 1:
                AIDifficulty = AIdifficulty.Easy;
                break;

            case 2:
                AIDifficulty = AIdifficulty.Normal;
                break;

            case 3:
                AIDifficulty = AIdifficulty.Hard;
                break;

            case 4:
                AIDifficulty = AIdifficulty.Nightmare;
                break;

            case 5:
                AIDifficulty = AIdifficulty.Nightmare;
                break;
        }

        DifficultyAdjustments();

        if (Automatic)
        {
            // A tie between the two damage values gives Warrior.
            if (UnitStats.PhysicalDamage.GetValue() < UnitStats.MagicDamage.GetValue())
            {
                AIType = classType. Mage;
            }
            else
            {
                AIType = classType.Warrior;
            }
        }
        else
        {
            // An unrecognized string leaves AIType as it was, and Balanced is treated as Warrior.
            switch (type)
            {
                case "Warrior":
                    AIType = classType.Warrior;
                    break;

                case "Mage":
                    AIType = classType.Mage;
                    break;

                case "Balanced":
                    AIType = classType.Warrior;
                    break;
            }
        }
        TypeAdjustments();
    }

    /// <summary>
    /// TurnStartDelay is reduced from its current value rather than set. For example, Hard from the
    /// default gives 0.55 - 0.2 = 0.35 s, and running this again lowers it further.
    /// </summary>
    public void DifficultyAdjustments()
    {
        switch (AIDifficulty)
        {
            case AIdifficulty.Easy:
                SkillUseChance = 50;
                TargetChoiceChance = 2f;
                break;

            case AIdifficulty.Normal:
                SkillUseChance = 70;
                TargetChoiceChance = 1.5f;
                TurnStartDelay -= 0.1f;
                break;

            case AIdifficulty.Hard:
                SkillUseChance = 85;
                TargetChoiceChance = 1.25f;
                TurnStartDelay -= 0.2f;
                break;

            case AIdifficulty.Nightmare:
                SkillUseChance = 100;
                TargetChoiceChance = 1f;
                TurnStartDelay -= 0.3f;
                break;
        }
    }

    public void TypeAdjustments()
    {
        if (AIType == classType.Mage)
        {
            // This pushes Normal to 100, so the roll in ChooseAction always passes, since
            // Random.Range(0, 100) yields 0 to 99.
            SkillUseChance += 30;
        }
    }

    //---------------------execution----------------------------------------
    public IEnumerator ThinkAction()
    {
        // Stops a second coroutine for this unit from overlapping one that is still waiting.
        if (ThinkingStarted)
        {
            yield break;
        }

        AIOperating.Add(1);
        ThinkingStarted = true;
        // Full moves means the turn has just begun, so the longer start delay applies only on the
        // first action of a turn.
        if (Unit.RemainingMoves == Unit.maxMoves)
        {
            yield return new WaitForSeconds(TurnStartDelay);
        }

        // With the defaults the pause falls between 0.45/1.7 ≈ 0.26 s and 0.45*1.7 ≈ 0.77 s.
        yield return new WaitForSeconds(Random.Range(ThinkingDelay / ThinkingDelayVariance,
            ThinkingDelay * ThinkingDelayVariance));

        ChooseAction();
        ThinkingStarted = false;
        AIOperating.Remove(1);
    }

    public void ChooseAction()
    {
        AIOperating.Add(1);
        if (Unit.RemainingMoves <= 0)
        {
            Unit.CharacterState = EnemyBattler.CharacterStates.ENDTURN;
            AIOperating.Remove(1);
            return;
        }

        AvailableTargets.Clear();
        PreferredMoveLocations.Clear();
        // For example, 2 moves gives a range of 2.9 units; TargetScoring rates every hero inside
        // it equally.
        ReachableRange = Unit.RemainingMoves;
        ReachableRange *= 1.45f;

        //----------------target scoring----------------------------------
        TargetScoring();
        TargetChoices.Clear();
        foreach (KeyValuePair<float, GameObject> kvp in TargetPriority)
        {
            // Keys are negative, so dividing Keys[0] raises the cut-off. A best score of 10 with
            // Easy's 2 gives a cut-off of -5, keeping heroes that score 5 or more. At least one
            // hero must be scored, or indexing Keys throws.
            if (kvp.Key <= TargetPriority.Keys[0] / TargetChoiceChance)
            {
                TargetChoices.Add(kvp.Value);
            }
        }

        CurrentTarget = TargetChoices[Random.Range(0, TargetChoices.Count)];

        // CreateSkillPriority runs only when the roll passes, and it returns false when the unit
        // has no skills.
        if (Random.Range(0, 100) < SkillUseChance && CreateSkillPriority())
        {
            bool Amnesia = false;
            // Any Amnesia buff blocks every skill for this decision.
            foreach (Buff buff in Unit.Buffs)
            {
                if (buff != null && buff.BuffType == "Amnesia")
                {
                    Amnesia = true;
                }
            }

            // The keys are ascending and negative, so the highest-priority skill is tried first.
            foreach (Skill CandidateSkill in SkillPriorityList.Values)
            {
                if (Unit.ThisCharacter.CurrentMP >= CandidateSkill.ManaCost && !Unit.Cooldowns.ContainsKey(CandidateSkill) && Amnesia == false)
                {
                    List<GameObject> Targets = new List<GameObject>();
                    List<GameObject> PotentialTargets = SkillController.instance.CheckSurroundingTiles(
                        CandidateSkill.Range, CandidateSkill.SkillTargets,
                        CandidateSkill.SkillType, true);

                    // An enemy-targeted skill is used only on CurrentTarget, and only when that
                    // target is within the skill's range.
                    if (PotentialTargets.Contains(CurrentTarget))
                    {
                        AvailableTargets.Add(CurrentTarget);
                    }

                    if (AvailableTargets.Count > 0)
                    {
                        SkillController.instance.UseSkill(CandidateSkill, CurrentTarget, this.gameObject);
                        AIOperating.Remove(1);
                        return;
                    }

                    // Self-targeted skills then get a 30% chance. Group buffs also need
                    // HowManyAlive(false) of at least 3, and group debuffs need HowManyAlive(true)
                    // of at least 3.
                    if (CandidateSkill.SkillTargets == SkillTargets.Self)
                    {
                        if (Random.Range(0, 100) < 30)
                        {
                            if ((CandidateSkill.SkillType != SkillType.BuffAll &&
                                 CandidateSkill.SkillType != SkillType.RandomBuffAll) ||
                                BattleProcessor.instance.HowManyAlive(false) >= 3)
                            {
                                if ((CandidateSkill.SkillType != SkillType.DebuffAll &&
                                     CandidateSkill.SkillType != SkillType.RandomDebuffAll) ||
                                    BattleProcessor.instance.HowManyAlive(true) >= 3)
                                {
                                    SkillController.instance.UseSkill(CandidateSkill, this.gameObject, this.gameObject);
                                    AIOperating.Remove(1);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Reached when no skill fired. Range 1 scans the 3×3 block around the unit, so an adjacent
        // target gets a melee attack and any other target gets a step toward it.
        CheckSurroundingTilesForSpecificEnemy(1, CurrentTarget);

        if (AvailableTargets.Count > 0)
        {
            Unit.MeleeAttack(CurrentTarget);
        }
        else
        {
            MoveTowardsEnemy(CurrentTarget);
        }

        AIOperating.Remove(1);
    }

    public bool CreateSkillPriority()
    {
        SkillPriorityList.Clear();
        if (Unit.ThisCharacter.CharacterSkills.Count == 0)
        {
            return false;
        }

        foreach (Skill skill in Unit.ThisCharacter.CharacterSkills)
        {
            // For example, ExtraDamage 4 plus SkillNumberVariable 2 plus a jitter of about 1.002
            // gives about 7.002. A buff adds 3 to make about 10.002, and Epic scales that to about
            // 13.003.
            float priority = skill.ExtraDamage + skill.SkillNumberVariable + Random.Range(1f, 1.005f);

            if (skill.CausesBuff != null)
            {
                priority += 3;
            }

            if (skill.SkillRarity == Rarity.Epic)
            {
                priority *= 1.3f;
            }
            else if (skill.SkillRarity == Rarity.Rare)
            {
                priority *= 1.15f;
            }

            // The collision check uses the negated key, and the priority is nudged up by 0.1%. If
            // the nudged key is still taken, Add throws, and the skill is logged and left out.
            if (SkillPriorityList.ContainsKey(-priority))
            {
                priority *= 1.001f;
            }

            priority *= -1;
            try
            {
                SkillPriorityList.Add(priority, skill);
            }
            catch (System.ArgumentException)
            {
                Debug.Log("Key already exists in SkillPriorityList: " + priority + " " + skill);
            }
        }

        // Returns true even if every Add failed.
        return true;
    }

    /// <summary>
    /// Builds up to three candidate tiles in preference order and moves to the first one TryToMove
    /// accepts, passing the turn if none works. It appends to PreferredMoveLocations, which
    /// ChooseAction clears beforehand.
    /// </summary>
    public void MoveTowardsEnemy(GameObject Enemy)
    {
        Vector3 Self = this.transform.position;
        Vector3 Target = Enemy.transform.position;


        // At most one of these four strict tests can hold. It adds the diagonal step when the
        // target is off on both axes.
        if (Target.x < Self.x && Target.y < Self.y)
        {
            PreferredMoveLocations.Add(Self + Vector3.down + Vector3.left);
        }

        if (Target.x < Self.x && Target.y > Self.y)
        {
            PreferredMoveLocations.Add(Self + Vector3.up + Vector3.left);
        }

        if (Target.x > Self.x && Target.y > Self.y)
        {
            PreferredMoveLocations.Add(Self + Vector3.up + Vector3.right);
        }

        if (Target.x > Self.x && Target.y < Self.y)
        {
            PreferredMoveLocations.Add(Self + Vector3.down + Vector3.right);
        }

        if (PreferredMoveLocations.Count > 1)
        {
            Debug.Log("AI: For some reason I have more than one diagonal movement locations");
        }

        // The orthogonal step along the larger gap is listed first. For example, self at (0,0) and
        // target at (3,1) gives (1,1), (1,0), (0,1).
        if (Mathf.Abs(Target.x - Self.x) < Mathf.Abs(Target.y - Self.y))
        {

            if (Target.y > Self.y)
            {
                PreferredMoveLocations.Add(Self + Vector3.up);
            }

            if (Target.y < Self.y)
            {
                PreferredMoveLocations.Add(Self + Vector3.down);
            }

            if (Target.x > Self.x)
            {
                PreferredMoveLocations.Add(Self + Vector3.right);
            }

            if (Target.x < Self.x)
            {
                PreferredMoveLocations.Add(Self + Vector3.left);
            }
        }

        else
        {
            if (Target.x < Self.x)
            {
                PreferredMoveLocations.Add(Self + Vector3.left);
            }

            if (Target.x > Self.x)
            {
                PreferredMoveLocations.Add(Self + Vector3.right);
            }

            if (Target.y < Self.y)
            {
                PreferredMoveLocations.Add(Self + Vector3.down);
            }

            if (Target.y > Self.y)

            {
                PreferredMoveLocations.Add(Self + Vector3.up);
            }
        }

        // A single option means the target shares a row or column, so two sidesteps from that tile
        // are added. For a target directly to the right this gives right, right+up, right+down. A
        // target on the unit's own position yields no options and the turn passes.
        if (PreferredMoveLocations.Count == 1)
        {
            if (Target.y == Self.y)
            {
                PreferredMoveLocations.Add(PreferredMoveLocations[0] + Vector3.up);
                PreferredMoveLocations.Add(PreferredMoveLocations[0] + Vector3.down);
            }
            else
            {
                PreferredMoveLocations.Add(PreferredMoveLocations[0] + Vector3.left);
                PreferredMoveLocations.Add(PreferredMoveLocations[0] + Vector3.right);
            }
        }

        if (PreferredMoveLocations.Count != 3)
        {
            Debug.Log("AI: For some reason I don't have 3 movement options");
        }

        // Tiles are tried in list order, which is the order of preference.
        foreach (var MoveLocation in PreferredMoveLocations)
        {
            if (Unit.TryToMove(this.transform.position, MoveLocation))
            {
                return;
            }
        }

        Debug.Log("AI: No moves - passing turn");
        Unit.PassTurn();
    }

    /// <summary>
    /// Scores each hero tagged Hero in HerosInBattle and stores it in TargetPriority under a
    /// negated key.
    /// </summary>
    public void TargetScoring()
    {
        TargetPriority.Clear();
        Vector3 Self = this.transform.position;
        float targetscore;
        foreach (EnemyBattler unit in BattleProcessor.instance.HerosInBattle)
        {
            if (unit.tag == "Hero")
            {
                var distance = Vector3.Distance(Self, unit.transform.position);
                // Heroes within ReachableRange all get the same 1.2 bonus, while farther ones get
                // 1/distance, so 5 units gives 0.2.
                if (distance < ReachableRange)
                {
                    distance = 1.2f;
                }
                else
                {
                    distance = 1 / distance;
                }

                // Warriors weigh physical damage, and every other type weighs magic damage.
                if (AIType == classType.Warrior)
                {
                    targetscore = distance + unit.TestDamageScore(Unit.ThisCharacter.PhysicalDamage.GetValue(), true);
                }
                else
                {
                    targetscore = distance + unit.TestDamageScore(Unit.ThisCharacter.MagicDamage.GetValue(), false);
                }

                // A 10% bonus keeps the AI on its previous target.
                if (unit.gameObject == CurrentTarget)
                {
                    targetscore *= 1.1f;
                }

                // A tiny jitter breaks most ties. A remaining collision is nudged by 0.1%, and if
                // the key is still taken that hero is dropped with a log.
                targetscore *= Random.Range(1f, 1.00005f);

                targetscore *= -1;
                if (TargetPriority.ContainsKey(targetscore))
                {
                    targetscore *= 1.001f;
                    Debug.Log("targets had similar score. New score: " + targetscore);
                }

                try
                {
                    TargetPriority.Add(targetscore, unit.gameObject);
                }
                catch (System.ArgumentException)
                {
                    Debug.Log("Key already exists in TargetPriority list");
                }
            }
        }
    }

    /// <summary>
    /// Checks every tile within Range on both axes, the unit's own tile included. It adds
    /// TargetUnit to AvailableTargets once for each tile where IsTileOccupied returns it.
    /// </summary>
    public void CheckSurroundingTilesForSpecificEnemy(int Range, GameObject TargetUnit)
    {
        Vector3 Pos = base.transform.position;
        for (int x = 0 - Range; x <= Range; x++)
        {
            for (int y = 0 - Range; y <= Range; y++)
            {
                GameObject TargetCharacter =
                    BattleProcessor.instance.IsTileOccupied((Pos) + new Vector3(x, y, 0f));
                if (TargetCharacter == TargetUnit)
                {
                    AvailableTargets.Add(TargetCharacter);
                }
            }
        }
    }
}
