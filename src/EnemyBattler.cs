/*
 * Drives one combat unit on a tile grid through its turn as a per-frame state machine in Update.
 * STARTTURN sets up moves and buffs, BEFOREMOVE refreshes draw order and arrows, MOVE reads player
 * keys or starts the AI, and ENDTURN waits for pending tasks before handing the turn back to
 * BattleProcessor. A step into an empty tile starts the Moving coroutine, and a step into another
 * team's unit calls MeleeAttack. Lunges, charges and knockbacks are coroutines that move the
 * transform and hold entries in BattleProcessor.instance.TurnHasRemainingTasks. Buffs are copied
 * into Buffs, applied or ticked by ActivateBuff and CheckBuffs, and reverted by RemoveBuffEffect,
 * while TakeDamage turns raw damage into HP loss and picks log lines, hit effects and sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class EnemyBattler : MonoBehaviour
{
    public int speed = 5;
    /// <summary>
    /// Moves left this turn. STARTTURN sets it to maxMoves, each tile moved takes one and each
    /// melee attack takes MeleeConsumesMoves, and once it is zero or below WaitForMoveCommand
    /// switches to ENDTURN.
    /// </summary>
    public int RemainingMoves;
    public int maxMoves;
    /// <summary>
    /// Counts only tile moves this turn, not melee attacks; ENDTURN compares it with 1, 6 and 10
    /// for the emperor checks and the achievement.
    /// </summary>
    public int MovesTaken;
    /// <summary>
    /// Subtracted from RemainingMoves on each melee attack, so a hit normally ends the turn on the
    /// next frame, e.g. 3 - 50 = -47; UpdateAPCounter clamps to 0..99 and shows 0.
    /// </summary>
    public int MeleeConsumesMoves = 50;
    /// <summary>
    /// Speeds in world units per second, passed to MoveTowardsSomething; knockbackSpeed is
    /// overwritten on each knockback according to its distance.
    /// </summary>
    float moveSpeed = 10f;
    float attackSpeed = 9f;
    float knockbackSpeed = 15f;
    float chargeSpeed = 13f;
    /// <summary>
    /// Collision damage for each knockback step that could not be travelled; see
    /// KnockbackAnimation.
    /// </summary>
    int KnockbackDamageModifier = 4;
    Vector3 newpos;
    /// <summary>
    /// Scratch slot shared by TryToMove and KnockbackAnimation for the unit found on a tile; it is
    /// rewritten before each read.
    /// </summary>
    GameObject OccupiedOrNot;
    /// <summary>
    /// Re-entry guards: while one is true, a second start of the same coroutine exits at once
    /// instead of running alongside the first.
    /// </summary>
    bool AttackStarted = false;
    bool KnockbackStarted = false;
    bool MovingStarted = false;
    bool ActionStarted = false;
    bool EffectStarted = false;
    bool ChargeStarted = false;
    /// <summary>
    /// Reset to false at STARTTURN; if a player unit ends its turn with it still false, the battle
    /// kill streak drops to 0.
    /// </summary>
    public bool KilledSomethingThisTurn;
    /// <summary>
    /// Set whenever this unit writes to the combat log during its turn, so ENDTURN or DYING adds a
    /// separator line only after turns that logged something.
    /// </summary>
    public bool LogEntryThisTurn;
    /// <summary>
    /// While true, WaitForMoveCommand ignores input and TryToMove and MeleeAttack do nothing. It is
    /// true from Awake until STARTTURN, again from ENDTURN, and while Moving, AttackAnimation and
    /// Charge run.
    /// </summary>
    public bool ActionCooldown;
    /// <summary>
    /// Cleared at STARTTURN; while true, TryToMove refuses every move.
    /// </summary>
    public bool AttackCooldown;
    /// <summary>
    /// Holds this unit's own copies made by TryToAddBuff, so Duration counts down here without
    /// changing the source asset.
    /// </summary>
    public List<Buff> Buffs = new List<Buff>();
    /// <summary>
    /// Remaining cooldown turns per skill; DecreaseCooldowns lowers the entries at ENDTURN and
    /// removes them once they reach 0.
    /// </summary>
    public Dictionary<Skill, int> Cooldowns = new Dictionary<Skill, int>();
    public BattleCharacterBar CharacterBattleBar;
    public Sprite HitMarker;
    public Transform TurnSelector;
    public Transform Hitmarker;
    public Transform BuffEffects;
    public Transform TargetingRing;
    public Transform Selector, Selector2;
    public Transform TeamIndicator;
    Button UpButton;
    public Animator Animator, HitEffectAnimator, BuffAnimator, TurnSelectorAnimator;
    public CharacterTemplate ThisCharacter; //atkodas siai scripto instancijai pritaikytas character
    public UnitController Controller;
    /// <summary>
    /// Code tests it as if (AI), so the AI-only branches follow whether this reference is set,
    /// while the input branch in WaitForMoveCommand follows Controller.
    /// </summary>
    public AIModule AI; //jei AI tada nera null
    public DeathState DeathType;
    public CharacterStates CharacterState;
    /// <summary>
    /// Update moves a unit from STARTTURN to BEFOREMOVE to MOVE, drops to WAIT while a tile step
    /// animates, returns to BEFOREMOVE, and finally goes from ENDTURN to WAIT; DYING moves once to
    /// DEAD, and WAIT and DEAD do nothing.
    /// </summary>
    public enum CharacterStates { STARTTURN, WAIT, BEFOREMOVE, MOVE, ENDTURN, DYING, DEAD }
    public enum UnitController { Player, AI }
    public enum DeathState { KNOCKOUT, COMA, MORTAL } //knockout: negali naudotis naudingais itemais. Coma: negali naudotis jokiais itemails, mortal: miris
    /// <summary>
    /// Result of the knockback path scan: NULL when the whole distance is free, WALL when a tile
    /// from tileWorldLocations blocks it, UNIT when another unit does.
    /// </summary>
    enum KnockbackCollisionType { NULL, WALL, UNIT }

    /// <summary>
    /// Units start idle with input locked until STARTTURN clears ActionCooldown on their turn.
    /// </summary>
    private void Awake()
    {
        CharacterState = CharacterStates.WAIT;
        ActionCooldown = true;
    }
    private void Update()
    {
        // Each case runs on the frame the unit is in that state, so a state change set here takes
        // effect from the next frame.
        switch (CharacterState)
        {
            case (CharacterStates.WAIT):
                break;
            case (CharacterStates.STARTTURN):
                // The arena clamp runs before the grid check, because a clamped position can still
                // be off the tile centres.
                IsThisCharacterBuggedOutOfArena();
                // Tile centres sit on half-integers: CeilToInt(x) - 0.5 equals x only for values
                // such as -20.5, while -20.3 gives -20.5, fails the comparison and triggers
                // SnapToGrid.
                if (Mathf.CeilToInt(transform.position.x) - 0.5f != transform.position.x || Mathf.CeilToInt(transform.position.y) - 0.5f != transform.position.y) { Debug.LogError("EB (StartTurn): UNIT OFF GRID!! " + ThisCharacter.Charname + " " + transform.position.x + " : " + transform.position.y); SnapToGrid(); }
                LogEntryThisTurn = false;
                // The start-of-turn buff pass fires every-turn effects such as damage over time,
                // so the death check that follows also catches units those effects killed.
                CheckBuffs(true);
                KilledSomethingThisTurn = false;
                MovesTaken = 0;
                // When anything has died or this unit is dying, the rest of the turn setup is
                // skipped and the state is not advanced here.
                if (BattleProcessor.instance.CheckForDeaths() > 0 || CharacterState == CharacterStates.DEAD || CharacterState == CharacterStates.DYING)
                {
                    if (ProgressManager.instance.EmpDesire == "Delayed knockout" && AI)
                    {
                        BattleProcessor.instance.CompleteDesire();
                    }
                    break;
                }
                if (Controller == UnitController.Player) { CharacterBattleBar.HighlightBar(); }
                Animator.enabled = true;
                if (ProfileManager.instance.TurnIndicatorsEnabled)
                {
                    TurnSelectorAnimator.ResetTrigger("Deactivate");
                    if (!AI) { TurnSelectorAnimator.SetTrigger("Activate"); }
                    else { TurnSelectorAnimator.SetTrigger("ActivateEnemy"); }
                }
                // MaxAP is read each turn, so AP buffs applied since the last turn take effect
                // now.
                maxMoves = ThisCharacter.MaxAP.GetValue();
                RemainingMoves = maxMoves;
                SkillController.instance.CreateSkills(this);
                // Input unlocks only after this unit's skills have been built.
                ActionCooldown = false;
                AttackCooldown = false;
                CharacterState = CharacterStates.BEFOREMOVE;
                break;
            case (CharacterStates.ENDTURN):
                // Stays in ENDTURN and re-checks every frame while any attack, charge or knockback
                // coroutine still holds an entry in TurnHasRemainingTasks.
                if (BattleProcessor.instance.TurnHasRemainingTasks.Count > 0) { break; }
                if (Mathf.CeilToInt(transform.position.x) - 0.5f != transform.position.x || Mathf.CeilToInt(transform.position.y) - 0.5f != transform.position.y) { Debug.LogError("EB (BeforeMove): UNIT OFF GRID!! " + ThisCharacter.Charname + " " + transform.position.x + " : " + transform.position.y); SnapToGrid(); }
                ActionCooldown = true;
                if (!AI && KilledSomethingThisTurn == false)
                {
                    BattleProcessor.instance.KillStreak = 0;
                }
                // The emperor demand and desire checks use the MovesTaken from this turn and apply
                // only to units without an AI module.
                if (ProgressManager.instance.EmpDemand == "Snail pace" && !AI && MovesTaken > 1)
                {
                    BattleProcessor.instance.isEmperorAnnoyed = true;
                }
                if (ProgressManager.instance.EmpDesire == "Sprinting" && !AI && MovesTaken >= 6)
                {
                    BattleProcessor.instance.CompleteDesire();
                }
                if (!AI && MovesTaken >= 10)
                {
                    SteamAchievements.instance.UnlockSteamAchievement("ACH_Bunny");
                }
                // Cooldowns tick before the end-of-turn buff pass, which counts down on-apply
                // buffs and may expire them and revert their stat changes.
                UpdateAPCounter();
                DecreaseCooldowns();
                CheckBuffs(false);
                Animator.enabled = false;
                if (Controller == UnitController.Player) { CharacterBattleBar.RemoveHighlight(); }
                if (ProfileManager.instance.TurnIndicatorsEnabled)
                {
                    TurnSelectorAnimator.SetTrigger("Deactivate");
                }
                if (LogEntryThisTurn)
                {
                    CombatLog.instance.SeparateLines();
                }
                // Setting TURNEND hands control back to BattleProcessor; the state then drops to
                // WAIT so this case runs once per turn.
                BattleProcessor.instance.battleStates = BattleProcessor.PerformAction.TURNEND;
                // Only player units clear the skill bar; AI units leave it as it is.
                if (Controller != UnitController.AI)
                {
                    SkillController.instance.ClearSkills();
                }
                CharacterState = CharacterStates.WAIT;
                break;
            case (CharacterStates.DYING):
                // Runs once: hides the team marker, plays the death animation, marks the character
                // bar and sets sortingOrder to -1 so the body draws beneath living units.
                transform.Find("TeamIndicator").gameObject.SetActive(false);
                Animator.enabled = true;
                Animator.SetBool("Death", true);
                CharacterBattleBar.CharIsDead(DeathType); //modify playable chars slot to be dead, enemychars bar
                GetComponent<SpriteRenderer>().sortingOrder = -1;
                CharacterState = CharacterStates.DEAD;
                // If the unit dies during its own turn, ENDTURN never runs for it, so the turn
                // ends from here.
                if (BattleProcessor.instance.CurrentCharacter == this) //jei iškviesta BEFOREMOVE fazėj.
                {
                    if (LogEntryThisTurn)
                    {
                        CombatLog.instance.SeparateLines();
                    }
                    BattleProcessor.instance.battleStates = BattleProcessor.PerformAction.TURNEND;
                }
                break;
            case (CharacterStates.DEAD):
                break;
            case (CharacterStates.BEFOREMOVE):
                if (Mathf.CeilToInt(transform.position.x) - 0.5f != transform.position.x || Mathf.CeilToInt(transform.position.y) - 0.5f != transform.position.y) { Debug.LogError("EB (BeforeMove): UNIT OFF GRID!! " + ThisCharacter.Charname + " " + transform.position.x + " : " + transform.position.y); SnapToGrid(); }
                // Sorting order grows as y drops: y = -3.5 gives |round(-4)| = 4 and y = 0.5 gives
                // 0, so units lower on screen draw in front.
                gameObject.GetComponent<Renderer>().sortingOrder = Mathf.Abs(Mathf.RoundToInt(transform.position.y - 0.5f));
                // AI turns call BlockArrows and player turns call CheckArrows before input is
                // read.
                if (Controller == UnitController.AI) { BattleProcessor.instance.BlockArrows(); }
                else { BattleProcessor.instance.CheckArrows(); }
                UpdateAPCounter();
                CharacterState = CharacterStates.MOVE;
                break;
            case (CharacterStates.MOVE):
                // MOVE polls for a command every frame until the moves run out or a move switches
                // the state.
                WaitForMoveCommand();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Handles one frame of the MOVE state. With moves left and no cooldown it starts AI thinking
    /// or acts on one key; with RemainingMoves at 0 or below it switches to ENDTURN.
    /// </summary>
    private void WaitForMoveCommand()
    {
        if (RemainingMoves > 0)
        {
            if (ActionCooldown)
            {
                return;
            }
            if (Controller == UnitController.AI)
            {
                // A new ThinkAction coroutine starts only while AI.AIOperating has no entries;
                // otherwise this frame does nothing.
                if (AI.AIOperating.Count <= 0)
                {
                    StartCoroutine(AI.ThinkAction());
                }
            }
            else
            {
                // The else-if chain acts on at most one key per frame, in this order. While
                // targeting is active and has targets, direction keys cycle targets instead of
                // moving: up, right, upright and downright go forward, and the other four go
                // backward.
                if (KeyBindingManager.GetKeyDown(KeyAction.up))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(true);
                    }
                    else
                    {
                        TryToMove(transform.position, transform.position + Vector3.up);//pasikeicia pozicija jei tenkina salygas
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.down))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(false);
                    }
                    else
                    {
                        TryToMove(transform.position, transform.position + Vector3.down);//pasikeicia pozicija jei tenkina salygas
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.left))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(false);
                    }
                    else
                    {
                        TryToMove(transform.position, transform.position + Vector3.left);//pasikeicia pozicija jei tenkina salygas
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.right))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(true);
                    }
                    else
                    {
                        TryToMove(transform.position, transform.position + Vector3.right);//pasikeicia pozicija jei tenkina salygas
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.upleft))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(false);
                    }
                    else
                    {
                        // A diagonal step adds two unit vectors, e.g. (-20.5, -3.5) plus up and
                        // left gives (-21.5, -2.5), which is still a tile centre.
                        TryToMove(transform.position, transform.position + Vector3.up + Vector3.left);
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.upright))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(true);
                    }
                    else
                    {
                        TryToMove(transform.position, transform.position + Vector3.up + Vector3.right);
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.downright))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(true);
                    }
                    else
                    {
                        TryToMove(transform.position, transform.position + Vector3.down + Vector3.right);
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.downleft))
                {
                    if (SkillController.instance.TargetingIsActive && SkillController.instance.AreThereActiveTargets())
                    {
                        SkillController.instance.CycleTarget(false);
                    }
                    else
                    {
                        TryToMove(transform.position, transform.position + Vector3.down + Vector3.left);
                    }
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.pass))
                {
                    PassTurn();
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.skill1) && SkillController.instance.AvailableSkills >= 1)
                {
                    // Each skill key is ignored unless the bar holds at least that many skills.
                    SkillController.instance.TryToActivateSkill(1);
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.skill2) && SkillController.instance.AvailableSkills >= 2)
                {
                    SkillController.instance.TryToActivateSkill(2);
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.skill3) && SkillController.instance.AvailableSkills >= 3)
                {
                    SkillController.instance.TryToActivateSkill(3);
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.skill4) && SkillController.instance.AvailableSkills >= 4)
                {
                    SkillController.instance.TryToActivateSkill(4);
                }
                else if (KeyBindingManager.GetKeyDown(KeyAction.submit) && SkillController.instance.TargetingIsActive && SkillController.instance.CurrentHighlightedTarget != null)
                {
                    // Submit confirms only when targeting is active and a target is highlighted.
                    SkillController.instance.ChooseTarget(SkillController.instance.CurrentHighlightedTarget);
                }
            }
        }
        else
        {
            CharacterState = EnemyBattler.CharacterStates.ENDTURN;
        }
    }
    /// <summary>
    /// The Odin Button attribute shows this method as an inspector button, so a unit can be snapped
    /// by hand as well as from the grid checks in Update.
    /// </summary>
    [Button("Snap unit to grid")]
    public void SnapToGrid()
    {
        var controller = "PC";
        if (ThisCharacter.AIChar) { controller = "AI"; }
        Debug.Log("Snapping unit " + ThisCharacter.Charname + " (" + controller + ") (" + transform.position.x + "," + transform.position.y + "," + transform.position.z + ")");
        // Rounds each axis up to the next integer, steps back half a tile and sets z to 0: (-20.3,
        // -3.9, 1) becomes (-20.5, -3.5, 0).
        transform.position = new Vector3(Mathf.CeilToInt(transform.position.x) - .5f, Mathf.CeilToInt(transform.position.y) - .5f, 0);
        Debug.Log("Unit snapped " + ThisCharacter.Charname + " (" + controller + ") (" + transform.position.x + "," + transform.position.y + "," + transform.position.z + ")");
    }
    /// <summary>
    /// Applies a buff's effect according to its BuffType string: stat types add BuffValue as a buff
    /// modifier, and the damage-over-time types log a line and deal BuffValue piercing damage. An
    /// unknown type does nothing. It runs once for on-apply buffs and at each turn start for
    /// every-turn buffs.
    /// </summary>
    public void ActivateBuff(Buff buff)
    {
        var s = "";
        switch (buff.BuffType)
        {
            // After a change to one of the primary stats, UpdateSecondaryStats is called so the
            // values derived from it update; the other stats are changed directly.
            case "BuffSTR":
                ThisCharacter.STR.AddBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffAGI":
                ThisCharacter.AGI.AddBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffWIS":
                ThisCharacter.WIS.AddBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffVIT":
                ThisCharacter.VIT.AddBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffARM":
                ThisCharacter.ARMOR.AddBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffPDMG":
                ThisCharacter.PhysicalDamage.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffKB":
                ThisCharacter.KnockbackChance.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffCrit":
                ThisCharacter.CritChance.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffDodge":
                ThisCharacter.DodgeChance.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffAP":
                // Slowed also costs 10 dodge, which RemoveBuffEffect gives back.
                if (buff.title == "Slowed") { ThisCharacter.DodgeChance.AddBuffModifier(-10); }
                // A -1 AP buff on a unit with 1 MaxAP is rewritten to 0 on the buff itself, so
                // MaxAP stays at 1 and the later RemoveBuffModifier removes the same 0.
                if (ThisCharacter.MaxAP.GetValue() == 1 && buff.BuffValue == -1) { buff.BuffValue = 0; }
                ThisCharacter.MaxAP.AddBuffModifier(buff.BuffValue);
                // During this unit's own turn RemainingMoves changes at once, e.g. a +1 buff turns
                // 2 moves left into 3.
                if (BattleProcessor.instance.CurrentCharacter == this)
                {
                    RemainingMoves += buff.BuffValue;
                    UpdateAPCounter();
                }
                break;
            case "ExhaustAP":
                // Adds -(MaxAP - 1), leaving MaxAP at 1, so MaxAP 4 gets a -3 modifier. The amount
                // is not stored on the buff, so RemoveBuffEffect calls RemoveNegativeBuffModifiers
                // instead of passing a value.
                ThisCharacter.MaxAP.AddBuffModifier((ThisCharacter.MaxAP.GetValue() - 1) * -1);
                ThisCharacter.DodgeChance.AddBuffModifier(-20);
                break;
            case "BuffMP":
                ThisCharacter.MP.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffMDMG":
                ThisCharacter.MagicDamage.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffMRES":
                ThisCharacter.MagicDefense.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffHP":
                ThisCharacter.HP.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffDRES":
                ThisCharacter.DebuffResistance.AddBuffModifier(buff.BuffValue);
                break;
            case "BuffKBRES":
                ThisCharacter.KnockbackResistance.AddBuffModifier(buff.BuffValue);
                break;
            case "DoTFire":
                s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_burning");
                s = s.Replace("<CHAR>", ThisCharacter.Charname);
                CombatLog.instance.WriteLog("<color=red>" + s + "</color>");
                LogEntryThisTurn = true;
                // Piercing damage skips armour in TakeDamage. The "None" marker and sound turn off
                // TakeDamage's own hit effects so the buff's animation and sound below play
                // instead, and the debuff flag keeps the first-blood bonus off.
                TakeDamage(buff.BuffValue, DamageType.piercing, true, "None", "None", false, true);
                if (buff.OnApplyAnimation != "") { BuffAnimator.SetTrigger(buff.OnApplyAnimation); }
                if (buff.OnApplySFX != "") { AudioManager.instance.AudioEffect(buff.OnApplySFX); }
                break;
            case "DoTPoison":
                s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_poison");
                s = s.Replace("<CHAR>", ThisCharacter.Charname);
                CombatLog.instance.WriteLog("<color=red>" + s + "</color>");
                LogEntryThisTurn = true;
                TakeDamage(buff.BuffValue, DamageType.piercing, true, "None", "None", false, true);
                if (buff.OnApplyAnimation != "") { BuffAnimator.SetTrigger(buff.OnApplyAnimation); }
                if (buff.OnApplySFX != "") { AudioManager.instance.AudioEffect(buff.OnApplySFX); }
                break;
            case "DoTDecay":
                s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_decay");
                s = s.Replace("<CHAR>", ThisCharacter.Charname);
                CombatLog.instance.WriteLog("<color=red>" + s + "</color>");
                LogEntryThisTurn = true;
                TakeDamage(buff.BuffValue, DamageType.piercing, true, "None", "None", false, true);
                if (buff.OnApplyAnimation != "") { BuffAnimator.SetTrigger(buff.OnApplyAnimation); }
                if (buff.OnApplySFX != "") { AudioManager.instance.AudioEffect(buff.OnApplySFX); }
                break;
        }
    }
    /// <summary>
    /// Plays the on-apply log line, animation and sound; the log text is looked up by the buff's
    /// title, and its &lt;unit&gt; tag is replaced with the character name.
    /// </summary>
    public void BuffOnApplyActions(Buff buff, bool buffalreadyonchar = false)
    {
        if (buff.OnApplyText != "")
        {
            LogEntryThisTurn = true;
            var s = I2.Loc.LocalizationManager.GetTranslation("BUFF/BUFF_" + buff.title + "_onapply");
            CombatLog.instance.WriteLog(s.Replace("<unit>", ThisCharacter.Charname));
        }
        if (buff.OnApplyAnimation != "") { BuffAnimator.SetTrigger(buff.OnApplyAnimation); }
        if (buff.OnApplySFX != "") { AudioManager.instance.AudioEffect(buff.OnApplySFX); }
    }
    /// <summary>
    /// Reverts what ActivateBuff added for on-apply buffs by removing the same BuffValue from the
    /// same stat; damage-over-time types have nothing to revert and match no case.
    /// </summary>
    public void RemoveBuffEffect(Buff buff)
    {
        switch (buff.BuffType)
        {
            case "BuffSTR":
                ThisCharacter.STR.RemoveBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffAGI":
                ThisCharacter.AGI.RemoveBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffWIS":
                ThisCharacter.WIS.RemoveBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffVIT":
                ThisCharacter.VIT.RemoveBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffARM":
                ThisCharacter.ARMOR.RemoveBuffModifier(buff.BuffValue);
                ThisCharacter.UpdateSecondaryStats();
                break;
            case "BuffPDMG":
                ThisCharacter.PhysicalDamage.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffKB":
                ThisCharacter.KnockbackChance.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffCrit":
                ThisCharacter.CritChance.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffDodge":
                ThisCharacter.DodgeChance.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffAP":
                ThisCharacter.MaxAP.RemoveBuffModifier(buff.BuffValue);
                if (buff.title == "Slowed") { ThisCharacter.DodgeChance.RemoveBuffModifier(-10); }
                break;
            case "ExhaustAP":
                ThisCharacter.MaxAP.RemoveNegativeBuffModifiers();
                ThisCharacter.DodgeChance.RemoveBuffModifier(-20);
                break;
            case "BuffMP":
                ThisCharacter.MP.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffMDMG":
                ThisCharacter.MagicDamage.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffMRES":
                ThisCharacter.MagicDefense.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffHP":
                ThisCharacter.HP.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffDRES":
                ThisCharacter.DebuffResistance.RemoveBuffModifier(buff.BuffValue);
                break;
            case "BuffKBRES":
                ThisCharacter.KnockbackResistance.RemoveBuffModifier(buff.BuffValue);
                break;
        }
    }
    /// <summary>
    /// Adds a buff or debuff to this unit. Debuffs may be resisted, and a buff whose title is
    /// already present only extends the held copy's duration; otherwise a copy is stored, shown on
    /// the bar and, for on-apply buffs, activated at once.
    /// </summary>
    public void TryToAddBuff(Buff buff, int initialchance, bool NoDmg = false, bool ApplierIsAI = false)
    {
        var s = "";
        // Only debuffs roll: one is resisted when initialchance minus DebuffResistance is not
        // above a roll of 0..99. With chance 80 and resistance 30 the threshold is 50, so rolls
        // 50..99 resist and the debuff lands half the time; a threshold of 0 or less always
        // resists.
        if (!buff.IsItBuff && initialchance - ThisCharacter.DebuffResistance.GetValue() <= Random.Range(0, 100))
        {
            // With NoDmg set, a resisted debuff also plays the magic block effect and sound.
            if (NoDmg)
            {
                StartCoroutine(GotHit("BlockMagic"));
                AudioManager.instance.AudioEffect("BlockMagic");
            }
            s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_resisteffect");
            s = s.Replace("<CHAR>", ThisCharacter.Charname);
            CombatLog.instance.WriteLog("<color=#725407>" + s + "</color>");
            LogEntryThisTurn = true;
            return;
        }
        foreach (Buff b in Buffs)
        {
            // Matching is by title: the held copy's Duration grows by the new one's, capped at 99,
            // and its effect is not applied a second time.
            if (b.title == buff.title)
            {
                b.Duration = Mathf.Clamp(b.Duration + buff.Duration, 0, 99);
                BuffOnApplyActions(buff, true);
                return;
            }
        }
        // Instantiate clones the buff, so Duration counts down on this unit's copy; the bar icon
        // and the effect both use the copy.
        Buff buffCopy = Instantiate(buff);
        Buffs.Add(buffCopy);
        CharacterBattleBar.AddBuffIcon(buffCopy);
        BuffOnApplyActions(buffCopy);
        // Every-turn buffs are not activated here; they first fire at the next STARTTURN.
        if (buff.Activation == Buff.ActivationType.OnApply)
        {
            ActivateBuff(buffCopy);
        }
        // The emperor demands react to debuffs put on AI units and to buffs put on player units by
        // non-AI appliers, and the desires count the buffs or debuffs held once this one has been
        // added.
        if (ProgressManager.instance.EmpDemand == "Honest fight" && AI && !buff.IsItBuff && !ApplierIsAI)
        {
            BattleProcessor.instance.isEmperorAnnoyed = true;
        }
        if (ProgressManager.instance.EmpDemand == "Fair fight" && !AI && buff.IsItBuff && !ApplierIsAI)
        {
            BattleProcessor.instance.isEmperorAnnoyed = true;
        }
        if (ProgressManager.instance.EmpDesire == "Enhancements" && !AI)
        {
            var i = 0;
            foreach (Buff b in Buffs)
            {
                if (b.IsItBuff) { i++; }
            }
            if (i >= 3)
            {
                BattleProcessor.instance.CompleteDesire();
            }
        }
        if (ProgressManager.instance.EmpDesire == "Ailments" && AI)
        {
            var i = 0;
            foreach (Buff b in Buffs)
            {
                if (!b.IsItBuff) { i++; }
            }
            if (i >= 3)
            {
                BattleProcessor.instance.CompleteDesire();
            }
        }
    }
    /// <summary>
    /// Ticks buff durations. The start-of-turn pass fires and ticks every-turn buffs, and the
    /// end-of-turn pass ticks on-apply buffs; expired on-apply buffs are reverted and removed only
    /// in the end pass, and expired every-turn buffs in either pass. An on-apply buff with Duration
    /// 2 added mid-turn drops to 1 at that turn's end and is reverted at the next turn's end.
    /// </summary>
    public void CheckBuffs(bool StartOfTurn)
    {
        if (Buffs.Count <= 0)
        {
            return;
        }
        // Removals are collected and made after the loop, because removing from Buffs while
        // enumerating it would throw.
        List<Buff> RemoveBuffs = new List<Buff>();
        foreach (Buff buff in Buffs)
        {
            if (buff.Activation == Buff.ActivationType.EveryTurn && StartOfTurn)
            {
                ActivateBuff(buff);
                buff.Duration -= 1;
            }
            else if (buff.Activation == Buff.ActivationType.OnApply && !StartOfTurn)
            {
                buff.Duration -= 1;
            }
            if (buff.Duration <= 0)
            {
                if (buff.Activation == Buff.ActivationType.OnApply && !StartOfTurn)
                {
                    RemoveBuffEffect(buff);
                    RemoveBuffs.Add(buff);
                }
                else if (buff.Activation == Buff.ActivationType.EveryTurn)
                {
                    RemoveBuffs.Add(buff);
                }
            }
        }
        if (RemoveBuffs.Count > 0)
        {
            foreach (Buff buff in RemoveBuffs)
            {
                Buffs.Remove(buff);
            }
        }
        // The bar is refreshed after each pass so its icons match the buffs that remain.
        CharacterBattleBar.RecheckBuffs();
    }
    /// <summary>
    /// Strips every buff, reverting the stat changes of on-apply ones, and returns how many were
    /// removed: 3 for a unit holding three buffs, and 0 for an empty list.
    /// </summary>
    public int RemoveAllBuffs()
    {
        var i = 0;
        List<Buff> RemoveBuffs = new List<Buff>();
        foreach (Buff buff in Buffs)
        {
            RemoveBuffs.Add(buff);
            i += 1;
            if (buff.Activation == Buff.ActivationType.OnApply)
            {
                RemoveBuffEffect(buff);
            }
        }
        if (RemoveBuffs.Count > 0)
        {
            foreach (Buff buff in RemoveBuffs)
            {
                Buffs.Remove(buff);
            }
        }
        return i;
    }
    /// <summary>
    /// Returns true when the step was taken or turned into a melee attack, and false when a
    /// cooldown, a wall tile or a unit with the same tag blocks it. Only a step into an empty tile
    /// costs one move and adds to MovesTaken.
    /// </summary>
    public bool TryToMove(Vector3 OldPosition, Vector3 NewPosition)
    {
        if (ActionCooldown || AttackCooldown) //tas neleis tarp fiziniu manipuliaciu uzlokint zaidimo
        {
            return false;
        }
        // An off-centre target such as x = -20.3 is logged and snapped to -20.5 before the tile
        // lookups, which compare exact positions.
        if (Mathf.CeilToInt(NewPosition.x) - 0.5f != NewPosition.x || Mathf.CeilToInt(NewPosition.y) - 0.5f != NewPosition.y) //sharp fix for wrong grid attack calculation
        {
            Debug.LogError("EB (TryToMove): TRYING TO MOVE TO UNAUTHORIZED SPOT. OLD: " + OldPosition + " ||| NEW: " + NewPosition);
            NewPosition = new Vector3(Mathf.CeilToInt(NewPosition.x) - 0.5f, Mathf.CeilToInt(NewPosition.y) - 0.5f, 0); //snap to grid
            Debug.Log("Corrected move location: " + NewPosition);
        }
        // A position listed in tileWorldLocations is a blocked tile, so the move is refused at no
        // cost.
        if (BattleProcessor.instance.tileWorldLocations.Contains(NewPosition))//tikrina ar cia tilemapas su tiles
        {
            return false;
        }
        OccupiedOrNot = BattleProcessor.instance.IsTileOccupied(NewPosition);//tikrina ar cia yra enemy chars
        if (OccupiedOrNot != null)//jeigu lauka uzimtas
        {
            // A unit with this object's tag is a teammate and blocks the tile; a unit with any
            // other tag is attacked.
            if (OccupiedOrNot.tag == this.tag)
            {
                return false;
            }
            MeleeAttack(OccupiedOrNot);
            return true;
        }
        else
        {
            // Leaving the tile cancels any skill targeting in progress.
            SkillController.instance.DeactivateTargeting();
            RemainingMoves -= 1;
            MovesTaken += 1;
            if (MovesTaken == 15)
            {
                Debug.Log("EB Debug: MovesTaken == 15");
            }
            // WAIT stops input until the Moving coroutine sets BEFOREMOVE or ENDTURN. It is set
            // before the coroutine starts, which may arrive and set them within this call.
            CharacterState = EnemyBattler.CharacterStates.WAIT;
            StartCoroutine(Moving(NewPosition));
            return true;
        }
    }
    /// <summary>
    /// With moves at zero, the next MOVE frame switches to ENDTURN.
    /// </summary>
    public void PassTurn()
    {
        RemainingMoves = 0;
    }
    /// <summary>
    /// Clamps a stray unit back into the rectangle x -27.5..-18.5, y -10.5..0.5 and sets z to 0, so
    /// (-30, 2) becomes (-27.5, 0.5); clamping does not snap to a tile centre.
    /// </summary>
    public void IsThisCharacterBuggedOutOfArena()
    {
        if ((transform.position.x < -27.5f) || (transform.position.x > -18.5f) || (transform.position.y < -10.5f) || (transform.position.y > .5f))
        {
            Debug.LogError("Unit " + ThisCharacter.Charname + " is out of arena (" + transform.position.x + "," + transform.position.y + "," + transform.position.z + ")");
            transform.position = new Vector3(Mathf.Clamp(transform.position.x, -27.5f, -18.5f), Mathf.Clamp(transform.position.y, -10.5f, .5f), 0);
            Debug.LogError("Tried to return unit within arena: " + ThisCharacter.Charname + " (" + transform.position.x + "," + transform.position.y + "," + transform.position.z + ")");
        }
    }
    /// <summary>
    /// Sends a melee AttackDetails to BattleProcessor.HandleAttack and charges MeleeConsumesMoves.
    /// A task entry is held for the length of the call, so TurnHasRemainingTasks is non-empty while
    /// the attack is handled.
    /// </summary>
    public void MeleeAttack(GameObject EnemyInTile)
    {
        if (ActionCooldown)
        {
            return;
        }
        SkillController.instance.DeactivateTargeting();
        LogEntryThisTurn = true;
        BattleProcessor.instance.TurnHasRemainingTasks.Add(1);
        RemainingMoves -= MeleeConsumesMoves;
        AttackDetails Attack = new AttackDetails();
        Attack.AttackerObject = gameObject;
        Attack.TargetObject = EnemyInTile;
        Attack.Skill = SkillType.Melee;
        Attack.ShowInLog = 1;
        BattleProcessor.instance.HandleAttack(Attack, 1);
        BattleProcessor.instance.TurnHasRemainingTasks.Remove(1);
    }
    /// <summary>
    /// Lunges to the midpoint between attacker and target, pauses 0.2 s and returns at half speed,
    /// locking input and holding a task entry so ENDTURN waits. Attacking (-24.5, -3.5) from
    /// (-25.5, -3.5) stops the lunge at (-25, -3.5).
    /// </summary>
    public IEnumerator AttackAnimation(AttackDetails Attack)
    {
        if (AttackStarted)
        {
            yield break;
        }
        ActionCooldown = true;
        BattleProcessor.instance.TurnHasRemainingTasks.Add(1);
        AttackStarted = true;
        Vector3 startpos = transform.position;
        Vector3 attackpos = (startpos + Attack.TargetObject.transform.position) / 2;
        while (MoveTowardsSomething(attackpos, attackSpeed)) { yield return null; }
        yield return new WaitForSeconds(0.2f);
        while (MoveTowardsSomething(startpos, attackSpeed / 2)) { yield return null; }
        // The move arrows are refreshed only if the unit can still act.
        if (RemainingMoves > 0)
        {
            BattleProcessor.instance.CheckArrows();
        }
        AttackStarted = false;
        BattleProcessor.instance.TurnHasRemainingTasks.Remove(1);
        ActionCooldown = false;
        yield break;
    }
    /// <summary>
    /// Nothing after the guard yields, so the whole body runs inside the StartCoroutine call: the
    /// trigger is set and ActionStarted is cleared in the same frame.
    /// </summary>
    public IEnumerator GotHit(string Type)//damage taken, blood, blockshield stuff
    {
        if (ActionStarted)
        {
            yield break;
        }
        ActionStarted = true;
        HitEffectAnimator.SetTrigger(Type);
        ActionStarted = false;
    }
    /// <summary>
    /// Only "Crit" plays anything, and like GotHit it never yields, so it finishes inside the
    /// StartCoroutine call.
    /// </summary>
    public IEnumerator PlayEffect(string Type)
    {
        if (EffectStarted)
        {
            yield break;
        }
        EffectStarted = true;
        switch (Type)
        {
            case ("Crit"):
                HitEffectAnimator.SetTrigger("Crit");
                AudioManager.instance.AudioEffect("Critical");
                break;
            default:
                break;
        }

        EffectStarted = false;
    }
    /// <summary>
    /// Moves this unit up to the target, then, if damage is true, sends a follow-up attack whose
    /// SkillType depends on knockback and on whether damagescaling is above 0. Input stays locked
    /// and a task entry is held until it finishes.
    /// </summary>
    public IEnumerator Charge(AttackDetails Attack, bool knockback = false, bool damage = true, float damagescaling = 0)
    {
        if (ChargeStarted)
        {
            yield break;
        }
        ActionCooldown = true;
        BattleProcessor.instance.TurnHasRemainingTasks.Add(1);
        ChargeStarted = true;
        // dir points from target to attacker, so the end point is one unit short of the target on
        // the attacker's side: from (-25.5, -3.5) toward a target at (-21.5, -3.5), dir is (-1, 0)
        // and the charge stops at (-22.5, -3.5).
        Vector3 dir = (Attack.AttackerObject.transform.position) - Attack.TargetObject.transform.position;
        dir.Normalize();
        while (MoveTowardsSomething(Attack.TargetObject.transform.position + dir, chargeSpeed)) { yield return null; }
        if (damage)
        {
            AttackDetails NewDetails = new AttackDetails();
            NewDetails.AttackerObject = this.gameObject;
            NewDetails.TargetObject = Attack.TargetObject;
            if (knockback)
            {
                if (damagescaling > 0)
                {
                    NewDetails.Skill = SkillType.ChargeKnockbackContScaling;
                }
                else
                {
                    NewDetails.Skill = SkillType.ChargeKnockbackCont;
                }
            }
            else
            {
                if (damagescaling > 0)
                {
                    NewDetails.Skill = SkillType.ChargeContScaling;
                }
                else
                {
                    NewDetails.Skill = SkillType.ChargeCont;
                }
            }
            // damagescaling travels to HandleAttack in SpecialVariable; the other values are
            // copied from the incoming attack.
            NewDetails.SpecialVariable = damagescaling;
            NewDetails.SkillNumberVariable = Attack.SkillNumberVariable;
            NewDetails.ExtraDamage = Attack.ExtraDamage;
            NewDetails.DamageType = Attack.DamageType;
            NewDetails.ShowInLog = 0;
            BattleProcessor.instance.HandleAttack(NewDetails, 1);
        }
        if (RemainingMoves > 0)
        {
            BattleProcessor.instance.CheckArrows();
        }
        ChargeStarted = false;
        BattleProcessor.instance.TurnHasRemainingTasks.Remove(1);
        ActionCooldown = false;
    }
    /// <summary>
    /// Pushes this unit away from AttackerPosition by up to howFar tiles. It stops early at a wall
    /// tile or another unit and turns the missed steps into collision damage for this unit and,
    /// after a unit collision, for the unit struck.
    /// </summary>
    public IEnumerator KnockbackAnimation(Vector3 AttackerPosition, Vector3 TargetPosition, int howFar)
    {
        string s = "";
        if (Mathf.CeilToInt(AttackerPosition.x) - 0.5f != AttackerPosition.x || Mathf.CeilToInt(AttackerPosition.y) - 0.5f != AttackerPosition.y) //sharp fix for wrong grid attack calculation
        {
            Debug.LogError("EB (Knockback): ATTACKER IN UNAUTHORIZED POSITION. OLD: " + AttackerPosition.x + ":" + AttackerPosition.y);
            AttackerPosition = new Vector3(Mathf.CeilToInt(AttackerPosition.x) - 0.5f, Mathf.CeilToInt(AttackerPosition.y) - 0.5f, 0); //snap to grid
            Debug.Log("Corrected position: " + AttackerPosition.x + ":" + AttackerPosition.y);
        }
        if (Mathf.CeilToInt(TargetPosition.x) - 0.5f != TargetPosition.x || Mathf.CeilToInt(TargetPosition.y) - 0.5f != TargetPosition.y) //sharp fix for wrong grid attack calculation
        {
            Debug.LogError("EB (Knockback): TARGET IN UNAUTHORIZED POSITION. OLD: " + TargetPosition.x + ":" + TargetPosition.y);
            TargetPosition = new Vector3(Mathf.CeilToInt(TargetPosition.x) - 0.5f, Mathf.CeilToInt(TargetPosition.y) - 0.5f, 0); //snap to grid
            Debug.Log("Corrected position: " + TargetPosition.x + ":" + TargetPosition.y);
        }
        // Resistance of 100 or more always blocks; below that, a roll of 0..99 under the
        // resistance blocks, so 30 resists on rolls 0..29, 30 percent of the time. These exits
        // come before a task entry is added, so nothing needs removing.
        if (ThisCharacter.KnockbackResistance.GetValue() >= 100)
        {
            s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_kbimmunity");
            s = s.Replace("<CHAR>", ThisCharacter.Charname);
            CombatLog.instance.WriteLog("<color=#725407>" + s + "</color>");
            yield break;
        }
        if (Random.Range(0, 100) < ThisCharacter.KnockbackResistance.GetValue())
        {
            s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_kbresist");
            s = s.Replace("<CHAR>", ThisCharacter.Charname);
            CombatLog.instance.WriteLog("<color=#725407>" + s + "</color>");
            yield break;
        }
        if (KnockbackStarted)
        {
            yield break;
        }
        BattleProcessor.instance.TurnHasRemainingTasks.Add(1);
        KnockbackStarted = true;
        int KBExtraDamage = 0;
        // Speed rises with distance: 8 for one tile, 13 for two, 18 for three or four, 23 for five
        // and 28 for six or more units per second; the field keeps the last value.
        if (howFar > 5) { knockbackSpeed = 28; }
        else if (howFar > 4) { knockbackSpeed = 23; }
        else if (howFar > 2) { knockbackSpeed = 18; }
        else if (howFar > 1) { knockbackSpeed = 13; }
        else { knockbackSpeed = 8; }
        Vector3 startpos = TargetPosition;
        // dir runs from target to attacker and the unit moves along -dir. An adjacent attacker
        // gives steps such as (1, 0) or (1, 1) that stay on tile centres, and a farther one such
        // as (3, 0) is normalised to (1, 0).
        Vector3 dir = (AttackerPosition) - TargetPosition;
        if (Mathf.Abs(dir.x) > 1 || Mathf.Abs(dir.y) > 1)
        {
            dir.Normalize();
        }
        KnockbackCollisionType KnockbackCollision = KnockbackCollisionType.NULL;
        AttackDetails KnockbackCollateralDamage = null; //stop MSBUILD scream about unassigned variable
        AttackDetails KnockbackCollateralDamage2 = null;
        // Checks each tile of the path in turn. With howFar 4 and a wall at step 2, KBExtraDamage
        // becomes 4 - 2 + 1 = 3 and howFar becomes 1, so the unit moves one tile and takes 3 * 4 =
        // 12 extra collision damage.
        for (var i = 1; i <= howFar; i++)
        {
            if (BattleProcessor.instance.tileWorldLocations.Contains(startpos - (dir * i)))  //if next move will be outside the game tilemap
            {
                KnockbackCollision = KnockbackCollisionType.WALL;
                KBExtraDamage = howFar - i + 1;
                howFar = i - 1;
                AttackDetails NewKnockbackCollateralDamage = new AttackDetails();
                NewKnockbackCollateralDamage.AttackerObject = gameObject;
                NewKnockbackCollateralDamage.TargetObject = gameObject;
                NewKnockbackCollateralDamage.Skill = SkillType.Environmental;
                NewKnockbackCollateralDamage.DamageType = DamageType.collision;
                NewKnockbackCollateralDamage.ExtraDamage = (KBExtraDamage * KnockbackDamageModifier);
                NewKnockbackCollateralDamage.ShowInLog = 0;
                NewKnockbackCollateralDamage.HitAnimation = "none";
                KnockbackCollateralDamage = NewKnockbackCollateralDamage;
                break;
            }
            OccupiedOrNot = BattleProcessor.instance.IsTileOccupied(startpos - (dir * i));
            if (OccupiedOrNot != null)//jeigu lauka uzimtas
            {
                // A unit collision builds two collision attacks with the same extra damage: one
                // against this unit and one against the unit struck.
                KnockbackCollision = KnockbackCollisionType.UNIT;
                KBExtraDamage = howFar - i + 1;
                howFar = i - 1;
                AttackDetails NewKnockbackCollateralDamage = new AttackDetails();
                NewKnockbackCollateralDamage.AttackerObject = gameObject;
                NewKnockbackCollateralDamage.TargetObject = gameObject;
                NewKnockbackCollateralDamage.Skill = SkillType.Environmental;
                NewKnockbackCollateralDamage.DamageType = DamageType.collision;
                NewKnockbackCollateralDamage.ExtraDamage = (KBExtraDamage * KnockbackDamageModifier);
                NewKnockbackCollateralDamage.ShowInLog = 0;
                NewKnockbackCollateralDamage.HitAnimation = "none";
                KnockbackCollateralDamage = NewKnockbackCollateralDamage;

                AttackDetails NewKnockbackCollateralDamage2 = new AttackDetails();
                NewKnockbackCollateralDamage2.AttackerObject = this.gameObject;
                NewKnockbackCollateralDamage2.TargetObject = OccupiedOrNot;
                NewKnockbackCollateralDamage2.Skill = SkillType.Environmental;
                NewKnockbackCollateralDamage2.DamageType = DamageType.collision;
                NewKnockbackCollateralDamage2.ExtraDamage = (KBExtraDamage * KnockbackDamageModifier);
                NewKnockbackCollateralDamage2.ShowInLog = 0;
                NewKnockbackCollateralDamage2.HitAnimation = "none";
                KnockbackCollateralDamage2 = NewKnockbackCollateralDamage2;
                if (ProgressManager.instance.EmpDesire == "Collateral damage" && AI)
                {
                    BattleProcessor.instance.CompleteDesire();
                }
                break;
            }
        }
        if (howFar > 0)
        {
            AudioManager.instance.AudioEffect("Knockback");
        }
        // With howFar 0 the end point is TargetPosition itself.
        while (MoveTowardsSomething(startpos - (dir * howFar), knockbackSpeed)) { yield return null; }
        if (ProgressManager.instance.EmpDesire == "Assisted flight" && AI && howFar >= 3)
        {
            BattleProcessor.instance.CompleteDesire();
        }
        if (AI && howFar >= 10)
        {
            SteamAchievements.instance.UnlockSteamAchievement("ACH_BigKB");
        }
        // Sound and screen shake scale with KBExtraDamage: above 3 is big, 2 or 3 medium, 1 small,
        // and 0 plays neither.
        if (KBExtraDamage > 3)
        {
            AudioManager.instance.AudioEffect("ImpactBig");
        }
        else if (KBExtraDamage > 1)
        {
            AudioManager.instance.AudioEffect("ImpactMedium");
        }
        else if (KBExtraDamage > 0)
        {
            AudioManager.instance.AudioEffect("ImpactSmall");
        }
        if (KBExtraDamage > 3)
        {
            StartCoroutine(ScreenShake.instance.ShakeScreen(0.3f, 0.5f));
        }
        else if (KBExtraDamage > 1)
        {
            StartCoroutine(ScreenShake.instance.ShakeScreen(0.2f, 0.3f));
        }
        else if (KBExtraDamage == 1)
        {
            StartCoroutine(ScreenShake.instance.ShakeScreen(0.1f, 0.1f));
        }
        // Collision damage is dealt only after a short pause once the unit has stopped; after a
        // unit collision this unit is hit first and the other unit 0.05 s later.
        yield return new WaitForSeconds(0.05f);
        if (KnockbackCollision == KnockbackCollisionType.WALL)
        {
            BattleProcessor.instance.HandleAttack(KnockbackCollateralDamage, 1);
        }
        else if (KnockbackCollision == KnockbackCollisionType.UNIT)
        {
            BattleProcessor.instance.HandleAttack(KnockbackCollateralDamage, 1);
            yield return new WaitForSeconds(0.05f);
            BattleProcessor.instance.HandleAttack(KnockbackCollateralDamage2, 1);
        }
        KnockbackStarted = false;
        BattleProcessor.instance.TurnHasRemainingTasks.Remove(1);
        yield break;
    }
    /// <summary>
    /// Animates a one-tile step with input locked until arrival, then returns to BEFOREMOVE if
    /// moves remain or goes to ENDTURN.
    /// </summary>
    public IEnumerator Moving(Vector3 end)
    {
        if (MovingStarted)
        {
            yield break;
        }
        MovingStarted = true;
        ActionCooldown = true;
        while (MoveTowardsSomething(end, moveSpeed)) { yield return null; }
        MovingStarted = false;
        ActionCooldown = false;
        if (RemainingMoves > 0)
        {
            CharacterState = CharacterStates.BEFOREMOVE;
        }
        else
        {
            CharacterState = CharacterStates.ENDTURN;
        }
        yield break;
    }
    /// <summary>
    /// Moves one frame's step of Time.deltaTime times speed toward end and returns true while the
    /// unit is not there yet, so callers loop with yield return null. At 10 units per second and 60
    /// frames per second, one tile takes about six frames; Vector3.MoveTowards lands exactly on end
    /// once it is within a step.
    /// </summary>
    bool MoveTowardsSomething(Vector3 end, float speed)
    {
        return end != (transform.position = Vector3.MoveTowards(transform.position, end, Time.deltaTime * speed));
    }
    /// <summary>
    /// Applies incoming damage after defences and returns true only when HP was lost. A marker or
    /// sound name of "None" or "none" turns that effect off, and an empty name lets the damage size
    /// pick it.
    /// </summary>
    public bool TakeDamage(int damage, DamageType DamageType, bool ShowInLog = true, string HitMarkerType = "", string HitSFX = "", bool forceanimation = false, bool debuffdamage = false)
    {
        string s = "";
        // originaldamage is the raw amount clamped to 0 or more, and blocked is measured from it.
        int originaldamage = Mathf.Clamp(damage, 0, int.MaxValue);
        // Normal damage subtracts ARMOR and magic damage subtracts MagicDefense, so 12 against
        // ARMOR 5 leaves 7 with 5 blocked. Half-piercing types subtract half the defence by
        // integer division, so 12 against ARMOR 5 loses 2 and leaves 10, and are then treated as
        // plain normal or magic. Other types, piercing and collision included, are not reduced.
        switch (DamageType)
        {
            case DamageType.normal:
                damage -= ThisCharacter.ARMOR.GetValue();
                break;
            case DamageType.magic:
                damage -= ThisCharacter.MagicDefense.GetValue();
                break;
            case DamageType.NormalHalfPiercing:
                damage -= (ThisCharacter.ARMOR.GetValue() / 2);
                DamageType = DamageType.normal;
                break;
            case DamageType.MagicHalfPiercing:
                damage -= (ThisCharacter.MagicDefense.GetValue() / 2);
                DamageType = DamageType.magic;
                break;
            case DamageType.NoDamage:
                ShowInLog = false;
                damage = 0;
                originaldamage = 0;
                break;
        }
        if (originaldamage == 0) { damage = 0; } //No more negatives
        damage = Mathf.Clamp(damage, 0, int.MaxValue);
        int blocked = Mathf.Clamp(originaldamage - damage, 0, int.MaxValue);
        // A fully blocked non-zero hit that passes CheckRandom(50) deals 1 damage as scrape.
        // blocked has already been computed, so neither this nor the first-blood bonus changes it.
        if (GlobalVariables.instance.BattlePityDamage)
        {
            if (damage == 0 && originaldamage > 0 && BattleProcessor.instance.CheckRandom(50))
            {
                damage = damage + 1;
                DamageType = DamageType.scrape;
            }
        }
        // While the global FirstBlood option is on and BattleProcessor's FirstBlood is still
        // false, non-debuff hits are raised by 20 percent and rounded, so 7 becomes 8.
        if (GlobalVariables.instance.FirstBlood && !BattleProcessor.instance.FirstBlood && damage > 0 && !debuffdamage)
        {
            damage = Mathf.RoundToInt(damage * 1.2f);
        }
        if (damage > 0)
        {
            // CurrentHP is not clamped here and can go below 0.
            ThisCharacter.CurrentHP -= damage;
        }
        if (ShowInLog)
        {
            // Collision and piercing damage use the log line without a blocked amount; other types
            // such as normal, magic and scrape use the line that reports it.
            if (DamageType == DamageType.collision || DamageType == DamageType.piercing)
            {
                s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_takedamage1");
                s = s.Replace("<CHAR>", ThisCharacter.Charname);
                s = s.Replace("<DAMAGE>", "<color=#ff0000ff>" + damage.ToString() + "</color>");
                s = s.Replace("<DAMAGETYPE>", I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_dmgtype_" + DamageType.ToString()));
                CombatLog.instance.WriteLog(s);
            }
            else if (DamageType != DamageType.NoDamage)
            {
                s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_takedamage2");
                s = s.Replace("<CHAR>", ThisCharacter.Charname);
                s = s.Replace("<DAMAGE>", "<color=#ff0000ff>" + damage.ToString() + "</color>");
                s = s.Replace("<DAMAGETYPE>", I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_dmgtype_" + DamageType.ToString()));
                s = s.Replace("<BLOCKED>", blocked.ToString());
                CombatLog.instance.WriteLog(s);
            }
            else
            {
                s = I2.Loc.LocalizationManager.GetTranslation("LOG/LOG_takedamage3");
                s = s.Replace("<CHAR>", ThisCharacter.Charname);
                s = s.Replace("<DAMAGE>", "<color=#ff0000ff>" + damage.ToString() + "</color>");
                s = s.Replace("<BLOCKED>", blocked.ToString());
                CombatLog.instance.WriteLog(s);
            }
        }
        // A named marker plays only when damage lands, unless forceanimation is set. Otherwise
        // damage decides: a no-blood marker when blood is off and damage lands, then above 20
        // major, above 10 moderate, above 0 minor, and a block effect when nothing gets through.
        if (HitMarkerType != "None" && HitMarkerType != "none")
        {
            if (HitMarkerType != "" && HitMarkerType != null && damage > 0)
            {
                StartCoroutine(GotHit(HitMarkerType));
            }
            else if (forceanimation)
            {
                StartCoroutine(GotHit(HitMarkerType));
            }
            else if (!ProfileManager.instance.BloodEnabled && damage > 0)
            {
                StartCoroutine(GotHit("NoBlood"));
            }
            else if (damage > 20)
            {
                StartCoroutine(GotHit("MajorHit"));
            }
            else if (damage > 10)
            {
                StartCoroutine(GotHit("ModerateHit"));
            }
            else if (damage > 0)
            {
                StartCoroutine(GotHit("MinorHit"));
            }
            else if (damage <= 0 && (DamageType == DamageType.magic))
            {
                StartCoroutine(GotHit("BlockMagic"));
            }
            else if (damage <= 0)
            {
                StartCoroutine(GotHit("Block"));
            }
        }
        if (HitSFX != "None" && HitSFX != "none")
        {
            // The Charge sound and any forced sound play even on a zero-damage hit; other named
            // sounds need damage to land.
            if (HitSFX == "Charge" | forceanimation)
            {
                AudioManager.instance.AudioEffect(HitSFX);
            }
            else if (HitSFX != "" && HitSFX != null && damage > 0)
            {
                AudioManager.instance.AudioEffect(HitSFX);
            }
            else if (damage > 20)
            {
                AudioManager.instance.AudioEffect("MajorHit");
            }
            else if (damage > 10)
            {
                AudioManager.instance.AudioEffect("ModerateHit");
            }
            else if (damage > 0)
            {
                AudioManager.instance.AudioEffect("MinorHit");
            }
            else if (damage <= 0 && (DamageType == DamageType.magic))
            {
                AudioManager.instance.AudioEffect("BlockMagic");
            }
            else if (damage <= 0)
            {
                AudioManager.instance.AudioEffect("Block");
            }
        }
        // A hit that did no damage returns before the bar update and the HP-based checks.
        if (damage == 0) { return false; }
        UpdateBar();
        if (ProgressManager.instance.EmpDesire == "Close call" && !AI && ThisCharacter.CurrentHP >= 1 && ThisCharacter.CurrentHP < 4)
        {
            BattleProcessor.instance.CompleteDesire();
        }
        // A hit on a unit already in DEAD makes the bar re-check its death state.
        if (CharacterState == CharacterStates.DEAD)
        {
            CharacterBattleBar.RecheckDeathState();
        }
        return true; //if damage was done
    }
    /// <summary>
    /// Estimates how much of the target's HP stat a hit would take: damage after armour or magic
    /// defence divided by HP, clamped to 0..1, at least 0.01, and times 1.2 if it would bring
    /// CurrentHP to 0 or below. 30 physical damage against ARMOR 10 with HP 40 and 15 current gives
    /// 20 / 40 = 0.5, lethal, so 0.6.
    /// </summary>
    public float TestDamageScore(int damage, bool PhysicalOrNot)
    {
        if (PhysicalOrNot)
        {
            damage -= ThisCharacter.ARMOR.GetValue();
        }
        else
        {
            damage -= ThisCharacter.MagicDefense.GetValue();
        }
        damage = Mathf.Clamp(damage, 0, int.MaxValue);
        float score = (damage * 1.0f) / (ThisCharacter.HP.GetValue() * 1.0f);
        score = Mathf.Clamp(score, 0, 1);
        if (score < 0.01f) { score = 0.01f; }
        if (ThisCharacter.CurrentHP - damage <= 0) { score *= 1.2f; }
        score = Mathf.Clamp(score, 0, float.MaxValue);
        return score;
    }
    /// <summary>
    /// Counts down this character's skills once per turn end, then drops every entry at 0 or below,
    /// so a cooldown of 1 set this turn is gone after ENDTURN. Keys are collected first because a
    /// Dictionary cannot be changed while it is enumerated.
    /// </summary>
    public void DecreaseCooldowns()
    {
        List<Skill> skillstoremove = new List<Skill>();
        foreach (Skill skill in ThisCharacter.CharacterSkills)
        {
            if (Cooldowns.ContainsKey(skill))
            {
                Cooldowns[skill] -= 1;
            }
        }
        foreach (KeyValuePair<Skill, int> kvPair in Cooldowns)
        {
            if (kvPair.Value <= 0)
            {
                skillstoremove.Add(kvPair.Key);
            }
        }
        if (skillstoremove.Count > 0)
        {
            foreach (var s in skillstoremove)
            {
                Cooldowns.Remove(s);
            }
        }
    }
    /// <summary>
    /// Player units show RemainingMoves clamped to 0..99, so the -47 left after a melee attack
    /// shows as 0; AI units show a dash.
    /// </summary>
    public void UpdateAPCounter()
    {
        if (Controller == UnitController.Player)
        {
            BattleProcessor.instance.APCounter.SetText(Mathf.Clamp(RemainingMoves, 0, 99).ToString());
        }
        else
        {
            BattleProcessor.instance.APCounter.SetText("-");
        }
    }
    /// <summary>
    /// Forwards to the character bar; TakeDamage calls it after any hit that cost HP.
    /// </summary>
    public void UpdateBar()
    {
        CharacterBattleBar.UpdateBar();
    }
}
