/*
 * Builds the skill bar for the unit whose turn it is and runs the targeting flow that follows a
 * skill choice. CreateSkills stores the acting unit. Availability checks, cooldown lookups, tile
 * scans and skill use all read it later, so CreateSkills must run before any of them.
 * ActivateTargeting scans the tiles around that unit through CheckSurroundingTiles, marks the
 * units that can be hit and turns on cancel listening. ChooseTarget or UseSkill then charges mana,
 * moves and cooldown and passes an AttackDetails to BattleProcessor. DeactivateTargeting removes
 * the markers and the ring, and ClearSkills removes the bar at the end of the turn.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Reached through the static instance. The acting unit, the targeted units and the current button
/// are shared state that the public methods read or reset.
/// </summary>
public class SkillController : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake to run. Any later copy only logs a warning and keeps running without
    /// replacing it.
    /// </summary>
    public static SkillController instance;
    /// <summary>
    /// Null after ClearSkills until the next CreateSkills. The methods that dereference it assume a
    /// turn is in progress.
    /// </summary>
    private EnemyBattler CharacterWithTurn;
    /// <summary>
    /// Units the current skill may hit. CheckSurroundingTiles fills it, DeactivateTargeting empties
    /// it, and CycleTarget walks it in order.
    /// </summary>
    private List<GameObject> TargetedUnits = new List<GameObject>();
    /// <summary>
    /// Button scripts in the order their skills appear in the character's skill list, with null
    /// entries skipped, so index n in TryToActivateSkill maps to element n-1.
    /// </summary>
    private List<SkillButton> ActiveSkillList = new List<SkillButton>();
    /// <summary>
    /// Slot objects in the same order as ActiveSkillList. RecheckSkillAvailability relies on that
    /// order to pair each skill with its slot.
    /// </summary>
    private List<GameObject> ListOfSkillButtons = new List<GameObject>();
    public GameObject SkillSlot;
    public Transform SkillPanel;
    public Sprite AoERing1;
    public Sprite AoERing2;
    public Sprite AoERing3;
    public Sprite AoERing4;
    public Sprite AoERing5;
    public Sprite AoERing2Charge;
    public Sprite AoERing3Charge;
    public Sprite AoERing4Charge;
    public Sprite AoERing5Charge;
    public GameObject CurrentHighlightedTarget;
    public Skill TargetingActiveSkill;
    public bool TargetingIsActive;
    public int AvailableSkills;
    /// <summary>
    /// Button of the skill being targeted. UseSkill shows the cooldown on it, so it must still be
    /// set when a player skill is used.
    /// </summary>
    public SkillButton ActiveButton;
    public ListenForCommands CommandListener;

    public enum ListenForCommands { OFF, ON }

    private void Awake() {
        if (instance != null) {
            Debug.LogWarning("More than one instance of SkillController found!");
            return;
        }
        instance = this;
    }

    public void Start() {
        CommandListener = ListenForCommands.OFF;
        TargetingIsActive = false;
    }

    /// <summary>
    /// While listening, either the cancel key binding or a right click ends targeting.
    /// </summary>
    private void Update() {
        switch (CommandListener) {
            case ListenForCommands.OFF:
                break;
            case ListenForCommands.ON:
                if (KeyBindingManager.GetKeyDown(KeyAction.cancel)) {
                    DeactivateTargeting();
                } else if (Input.GetMouseButtonDown(1)) {
                    DeactivateTargeting();
                }
                break;
        }
    }

    public void CreateSkills(EnemyBattler CharacterInTurn) {
        CharacterWithTurn = CharacterInTurn;
        TargetedUnits.Clear();
        ListOfSkillButtons.Clear();
        // For AI units no bar is built, but CharacterWithTurn is still stored, so cooldown and
        // availability checks and tile scans work for the AI. ActiveSkillList and AvailableSkills
        // keep their previous values in that case.
        if (CharacterInTurn.Controller == EnemyBattler.UnitController.AI) return;
        AvailableSkills = 0;
        ActiveSkillList.Clear();
        foreach (Skill skill in CharacterInTurn.ThisCharacter.CharacterSkills) {
            if (skill != null) {
                AvailableSkills += 1;
                GameObject NewSkillSlot = Instantiate(SkillSlot);
                // Passing false for worldPositionStays lets the slot take the panel's layout
                // instead of keeping its prefab world position.
                NewSkillSlot.transform.SetParent(SkillPanel, false);
                SkillButton ButtonScript = NewSkillSlot.GetComponentInChildren<SkillButton>();

                // Every click on the slot's button also closes open tooltips through UIManager.
                NewSkillSlot.GetComponentInChildren<Button>().onClick.AddListener(() => {
                    UIManager.instance.CloseAllTooltips(3);
                });

                ListOfSkillButtons.Add(NewSkillSlot);
                ActiveSkillList.Add(ButtonScript);
                ButtonScript.skill = skill;
                // Unavailable skills still get a slot, so indices stay aligned, but the slot is
                // disabled and dimmed. The turn count shows only when a cooldown is the reason;
                // for example, a skill with 2 turns left shows "2".
                if (!CheckSkillAvailability(skill, CharacterInTurn.ThisCharacter)) {
                    if (CheckCooldown(skill) > 0) {
                        ButtonScript.CooldownTimer.SetText(CheckCooldown(skill).ToString());
                        ButtonScript.CooldownTimer.gameObject.SetActive(true);
                    }
                    NewSkillSlot.GetComponentInChildren<Button>().interactable = false;
                    NewSkillSlot.transform.Find("Button/Mask/SkillPicture").GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                }
            } else {
                Debug.Log("Trying to create skillbutton with null");
            }
        }
    }

    /// <summary>
    /// index is 1-based, so 1 activates the first shown skill. Callers must pass a value from 1 to
    /// the number of shown skills.
    /// </summary>
    public void TryToActivateSkill(int index) {
        if (CheckSkillAvailability(ActiveSkillList[index - 1].skill, CharacterWithTurn.ThisCharacter)) {
            ActiveSkillList[index - 1].SkillButtonClicked();
            // If the click produced targets, the first one is highlighted at once so keyboard
            // selection starts on it.
            if (AreThereActiveTargets()) {
                CycleTarget();
            }
        }
    }

    /// <summary>
    /// Moves the Selector2 highlight through TargetedUnits with wrap-around. With three targets,
    /// forward from index 2 goes to index 0 and backward from index 0 goes to index 2. With nothing
    /// highlighted, forward starts at the first target and backward at the last. Does nothing when
    /// the list is empty.
    /// </summary>
    public void CycleTarget(bool forward = true) {
        if (AreThereActiveTargets()) {
            if (CurrentHighlightedTarget != null) {
                CurrentHighlightedTarget.transform.Find("Selector2").gameObject.SetActive(false);
                int Index = TargetedUnits.IndexOf(CurrentHighlightedTarget);
                if (forward) {
                    if ((TargetedUnits.Count - 1) > Index) {
                        CurrentHighlightedTarget = TargetedUnits[Index + 1];
                    } else {
                        CurrentHighlightedTarget = TargetedUnits[0];
                    }
                } else {
                    if (Index == 0) {
                        CurrentHighlightedTarget = TargetedUnits[(TargetedUnits.Count - 1)];
                    } else {
                        CurrentHighlightedTarget = TargetedUnits[Index - 1];
                    }
                }
            } else {
                if (forward) {
                    CurrentHighlightedTarget = TargetedUnits[0];
                } else {
                    CurrentHighlightedTarget = TargetedUnits[(TargetedUnits.Count - 1)];
                }
            }
            CurrentHighlightedTarget.transform.Find("Selector2").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns false in four cases: the skill costs more MP than the character has, it is cooling
    /// down, the acting unit carries an Amnesia buff, or it is a bow skill and equipment slot 0
    /// holds no bow. The buff and cooldown checks read CharacterWithTurn, not the Character
    /// argument.
    /// </summary>
    public bool CheckSkillAvailability(Skill skill, CharacterTemplate Character) {
        bool Amnesia = false;
        // A single non-null Amnesia buff blocks every skill.
        foreach (Buff buff in CharacterWithTurn.Buffs) {
            if (buff != null) {
                if (buff.BuffType == "Amnesia") {
                    Amnesia = true;
                }
            }
        }
        // && binds tighter than ||, so the bow test applies only to bow skills.
        if ((skill.ManaCost > Character.CurrentMP) || (CheckCooldown(skill) > 0) || Amnesia || skill.BowSkill && !Character.CharacterEquipList[0].Bow) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// This only disables slots. A skill that becomes usable again stays greyed until CreateSkills
    /// rebuilds the bar.
    /// </summary>
    public void RecheckSkillAvailability(CharacterTemplate Character) {
        int Index = 0;
        foreach (Skill skill in Character.CharacterSkills) {
            if (skill != null) {
                if (!CheckSkillAvailability(skill, Character)) {
                    GameObject slot = ListOfSkillButtons[Index];
                    slot.GetComponentInChildren<Button>().interactable = false;
                    slot.transform.Find("Button/Mask/SkillPicture").GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                }
                // Index advances only for non-null skills, matching how CreateSkills added slots,
                // so each skill pairs with its own slot.
                Index++;
            }
        }
    }

    /// <summary>
    /// Skills absent from the acting unit's Cooldowns dictionary count as 0 turns left, which means
    /// ready.
    /// </summary>
    public int CheckCooldown(Skill skill) {
        if (CharacterWithTurn.Cooldowns.TryGetValue(skill, out int RemainingCooldown)) return RemainingCooldown;
        return 0;
    }

    public bool AreThereActiveTargets() {
        if (TargetedUnits.Count > 0) return true;
        return false;
    }

    /// <summary>
    /// DeactivateTargeting runs first because it reads CharacterWithTurn, which is cleared at the
    /// end.
    /// </summary>
    public void ClearSkills() {
        DeactivateTargeting();
        List<GameObject> itemsToDestroy = new List<GameObject>();
        foreach (Transform child in SkillPanel) {
            itemsToDestroy.Add(child.gameObject);
        }
        itemsToDestroy.ForEach(child => Destroy(child));
        CharacterWithTurn = null;
    }

    /// <summary>
    /// Applies a skill from User to target for both player and AI units. It is ignored while the
    /// acting unit's ActionCooldown is set. The 1 added to TurnHasRemainingTasks marks work in
    /// progress and is removed once HandleAttack returns.
    /// </summary>
    public void UseSkill(Skill skill, GameObject target, GameObject User) {
        if (CharacterWithTurn.ActionCooldown) return;
        BattleProcessor.instance.TurnHasRemainingTasks.Add(1);
        EnemyBattler Attacker = User.GetComponent<EnemyBattler>();
        Attacker.LogEntryThisTurn = true;
        // The cooldown is stored as MaxCooldown + 1 while the button shows MaxCooldown; for
        // example, MaxCooldown 2 stores 3 and displays "2". Dictionary.Add throws if the skill
        // already has an entry in Cooldowns.
        if (skill.MaxCooldown > 0) {
            if (User.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI) {
                Attacker.Cooldowns.Add(skill, skill.MaxCooldown + 1);
            } else {
                // For player units the button shows the cooldown and is disabled. ActiveButton is
                // cleared before DeactivateTargeting, so ButtonUnpressed is not called on it.
                Attacker.Cooldowns.Add(skill, skill.MaxCooldown + 1);
                ActiveButton.CooldownTimer.SetText(skill.MaxCooldown.ToString());
                ActiveButton.CooldownTimer.gameObject.SetActive(true);
                ActiveButton.GetComponentInChildren<Button>().interactable = false;
                ActiveButton = null;
            }
        }
        DeactivateTargeting();
        if (skill.ManaCost != 0) {
            Attacker.ThisCharacter.CurrentMP -= skill.ManaCost;
            Attacker.UpdateBar();
        }
        // Skills with ConsumesTurns use up moves. A skill that costs mana but no moves rechecks
        // the player's bar instead, so skills the unit can no longer afford are disabled. For
        // example, with 10 MP a 6-MP free skill leaves 4, and a 5-MP skill is greyed.
        if (skill.ConsumesTurns != 0) {
            Attacker.RemainingMoves -= skill.ConsumesTurns;
        } else if (skill.ManaCost > 0) {
            if (User.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI) {} else {
                RecheckSkillAvailability(CharacterWithTurn.ThisCharacter);
            }
        }
        AttackDetails Attack = new AttackDetails();
        Attack.AttackSkill = skill.name;
        Attack.AttackerObject = User;
        Attack.TargetObject = target;
        Attack.Skill = skill.SkillType;
        Attack.ExtraDamage = skill.ExtraDamage;
        Attack.SkillNumberVariable = skill.SkillNumberVariable;
        Attack.ShowInLog = skill.ShowInLog;
        Attack.HitAnimation = skill.HitAnimation;
        Attack.HitSFX = skill.HitSFX;
        Attack.DamageType = skill.DamageType;
        Attack.CausesBuff = skill.CausesBuff;
        Attack.BuffChance = skill.BuffChance;
        BattleProcessor.instance.HandleAttack(Attack, 1);
        BattleProcessor.instance.TurnHasRemainingTasks.Remove(1);
    }

    /// <summary>
    /// Starts targeting for a player skill. Any earlier targeting session is ended first, even when
    /// this call then returns because the unit has no moves left or is on ActionCooldown.
    /// </summary>
    public void ActivateTargeting(Skill skill, SkillButton Button) {
        if (TargetingIsActive) DeactivateTargeting();
        if ((CharacterWithTurn.RemainingMoves <= 0) || CharacterWithTurn.ActionCooldown) return;
        TargetingActiveSkill = skill;
        TargetingIsActive = true;
        ActiveButton = Button;
        // AI is false here, so every valid target gets its Selector marker shown.
        CheckSurroundingTiles(skill.Range, skill.SkillTargets, skill.SkillType, false);
        // This list of twelve straight-line types must match the one in CheckSurroundingTiles.
        // These types use the Charge ring sprites, which exist only for ranges 2 to 5, so ranges 0
        // and 1 show no ring.
        if (skill.SkillType == SkillType.Charge ||
            skill.SkillType == SkillType.ChargeKnockback ||
            skill.SkillType == SkillType.ChargeScaling ||
            skill.SkillType == SkillType.ChargeKnockbackScaling ||
            skill.SkillType == SkillType.PacifistCharge ||
            skill.SkillType == SkillType.RangedStraigth ||
            skill.SkillType == SkillType.MagicStraigth ||
            skill.SkillType == SkillType.KnockbackStraigthRanged ||
            skill.SkillType == SkillType.KnockbackStraigthMagic ||
            skill.SkillType == SkillType.MagicStraigthScaling ||
            skill.SkillType == SkillType.RangedStraigthScaling ||
            skill.SkillType == SkillType.KnockbackStraigthRangedScaling) {
            switch (skill.Range) {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing2Charge;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 3:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing3Charge;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 4:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing4Charge;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 5:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing5Charge;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
            }
        } else {
            // Other skills pick AoERing1 to AoERing5 by range. Range 0, or any range above 5,
            // shows no ring.
            switch (skill.Range) {
                case 1:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing1;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 2:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing2;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 3:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing3;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 4:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing4;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 5:
                    CharacterWithTurn.TargetingRing.gameObject.GetComponent<SpriteRenderer>().sprite = AoERing5;
                    CharacterWithTurn.TargetingRing.gameObject.SetActive(true);
                    break;
                case 0:
                    break;
            }
        }
        // Enables the cancel input checked in Update.
        CommandListener = ListenForCommands.ON;
    }

    /// <summary>
    /// Does nothing unless targeting is on. Otherwise it releases the button, hides the ring and
    /// both highlight layers, stops cancel listening and empties TargetedUnits.
    /// </summary>
    public void DeactivateTargeting() {
        if (TargetingIsActive) {
            if (ActiveButton != null) {
                ActiveButton.ButtonUnpressed();
            }
            ActiveButton = null;
            CommandListener = ListenForCommands.OFF;
            TargetingIsActive = false;
            CharacterWithTurn.TargetingRing.gameObject.SetActive(false);
            if (CurrentHighlightedTarget != null) {
                CurrentHighlightedTarget.transform.Find("Selector2").gameObject.SetActive(false);
            }
            CurrentHighlightedTarget = null;
            foreach (GameObject Target in TargetedUnits) {
                Target.transform.Find("Selector").gameObject.SetActive(false);
            }
            TargetedUnits.Clear();
        }
    }

    /// <summary>
    /// Collects units in a square within Range tiles of the acting unit; Range 2 scans a 5 by 5
    /// block of 25 tiles, including the unit's own. It filters them by TargetType. For
    /// straight-line skills it keeps only the nearest unit in each of the four straight directions,
    /// and only if its path is clear. It returns the TargetedUnits field itself, so later clears
    /// also empty the caller's list.
    /// </summary>
    public List<GameObject> CheckSurroundingTiles(int Range, SkillTargets TargetType, SkillType skilltype, bool AI = false) {
        TargetedUnits.Clear();
        List<GameObject> AllTargets = new List<GameObject>();
        Vector3 Position = CharacterWithTurn.transform.position;
        for (int xOffset = 0 - Range; xOffset <= Range; xOffset++) {
            for (int yOffset = 0 - Range; yOffset <= Range; yOffset++) {
                Vector3 Pos = Position + new Vector3(xOffset, yOffset, 0);

                GameObject Target = BattleProcessor.instance.IsTileOccupied(Pos);

                if (Target != null) {
                    // Enemy means a different tag. Ally means the same tag but not the unit
                    // itself, Friendly also includes the unit itself, Self matches only the unit,
                    // and Anyone takes every occupied tile.
                    switch (TargetType) {
                        case SkillTargets.Enemy:
                            if (Target.tag != CharacterWithTurn.tag)
                                AllTargets.Add(Target);
                            break;
                        case SkillTargets.Ally:
                            if (Target.tag == CharacterWithTurn.tag && Target != CharacterWithTurn.gameObject)
                                AllTargets.Add(Target);
                            break;
                        case SkillTargets.Friendly:
                            if (Target.tag == CharacterWithTurn.tag)
                                AllTargets.Add(Target);
                            break;
                        case SkillTargets.Self:
                            if (Target == CharacterWithTurn.gameObject)
                                AllTargets.Add(Target);
                            break;
                        case SkillTargets.Anyone:
                            AllTargets.Add(Target);
                            break;
                    }
                }
            }
        }
        if (skilltype == SkillType.Charge ||
            skilltype == SkillType.ChargeKnockback ||
            skilltype == SkillType.PacifistCharge ||
            skilltype == SkillType.RangedStraigth ||
            skilltype == SkillType.MagicStraigth ||
            skilltype == SkillType.KnockbackStraigthRanged ||
            skilltype == SkillType.KnockbackStraigthMagic ||
            skilltype == SkillType.ChargeScaling ||
            skilltype == SkillType.ChargeKnockbackScaling ||
            skilltype == SkillType.MagicStraigthScaling ||
            skilltype == SkillType.RangedStraigthScaling ||
            skilltype == SkillType.KnockbackStraigthRangedScaling) {
            // Drops units off the caster's row and column, because these skill types only travel
            // in straight lines.
            List<GameObject> DiagonalTargets = new List<GameObject>();
            foreach (GameObject Candidate in AllTargets) {
                if (Candidate.transform.position.x != Position.x && Candidate.transform.position.y != Position.y) {
                    DiagonalTargets.Add(Candidate);
                }
            }
            foreach (GameObject DiagonalTarget in DiagonalTargets) {
                AllTargets.Remove(DiagonalTarget);
            }
            DiagonalTargets.Clear();

            // ±99 are starting values beyond any distance scanned for ranges under 99, so the
            // first candidate in each direction always replaces them.
            float ClosestRightX = 99;
            float ClosestLeftX = -99;
            float ClosestUpY = 99;
            float ClosestDownY = -99;
            GameObject GameObjectUp = null;
            GameObject GameObjectDown = null;
            GameObject GameObjectLeft = null;
            GameObject GameObjectRight = null;
            foreach (GameObject Candidate in AllTargets) {
                // The caster's own tile, if it passed the filter, matches on both axes. It is
                // never picked in any direction, so it is removed below.
                if (Candidate.transform.position.x != Position.x) {
                    float ChangeInX = Candidate.transform.position.x - Position.x;
                    if (ChangeInX > 0) {
                        if (ChangeInX < ClosestRightX) {
                            GameObjectRight = Candidate;
                            ClosestRightX = ChangeInX;
                        }
                    } else if (ChangeInX < 0) {
                        if (ChangeInX > ClosestLeftX) {
                            GameObjectLeft = Candidate;
                            ClosestLeftX = ChangeInX;
                        }
                    }
                } else {
                    if (Candidate.transform.position.y != Position.y) {
                        float ChangeInY = Candidate.transform.position.y - Position.y;
                        if (ChangeInY > 0) {
                            if (ChangeInY < ClosestUpY) {
                                GameObjectUp = Candidate;
                                ClosestUpY = ChangeInY;
                            }
                        } else if (ChangeInY < 0) {
                            if (ChangeInY > ClosestDownY) {
                                GameObjectDown = Candidate;
                                ClosestDownY = ChangeInY;
                            }
                        }
                    }
                }
            }

            // Every candidate that is not the nearest in its direction is marked for removal. For
            // example, enemies at x+2 and x+4 on the same row leave only the one at x+2.
            foreach (GameObject Candidate in AllTargets) {
                if (Candidate != GameObjectRight && Candidate != GameObjectLeft && Candidate != GameObjectUp && Candidate != GameObjectDown) {
                    DiagonalTargets.Add(Candidate);
                }
            }

            // Walks the tiles strictly between the caster and the chosen unit. A position listed
            // in tileWorldLocations stops the walk and removes the unit, and so does any occupied
            // tile on the way. For example, with the caster at x 0, an ally at x 1 and an enemy at
            // x 3 under Enemy targeting, the enemy is nearest to the right but the ally blocks it.
            // The three blocks below repeat this for left, up and down.
            if (GameObjectRight != null) {
                int EndPoint = Mathf.Abs(Mathf.RoundToInt(GameObjectRight.transform.position.x - Position.x));
                for (int xP = 1; xP < EndPoint; xP++) {
                    Vector3 PosToCheck = new Vector3(Position.x + xP, Position.y, Position.z);
                    if (BattleProcessor.instance.tileWorldLocations.Contains(PosToCheck)) {
                        DiagonalTargets.Add(GameObjectRight);
                        break;
                    }
                    if (BattleProcessor.instance.IsTileOccupied(PosToCheck)) {
                        // Several blockers can add the same unit more than once. Later List.Remove
                        // calls then simply find nothing.
                        DiagonalTargets.Add(GameObjectRight);
                    }
                }
            }
            if (GameObjectLeft != null) {
                int EndPoint = Mathf.Abs(Mathf.RoundToInt(GameObjectLeft.transform.position.x - Position.x));
                for (int xP = 1; xP < EndPoint; xP++) {
                    Vector3 PosToCheck = new Vector3(Position.x - xP, Position.y, Position.z);
                    if (BattleProcessor.instance.tileWorldLocations.Contains(PosToCheck)) {
                        DiagonalTargets.Add(GameObjectLeft);
                        break;
                    }
                    if (BattleProcessor.instance.IsTileOccupied(PosToCheck)) {
                        DiagonalTargets.Add(GameObjectLeft);
                    }
                }
            }
            if (GameObjectUp != null) {
                int EndPoint = Mathf.Abs(Mathf.RoundToInt(GameObjectUp.transform.position.y - Position.y));
                for (int yP = 1; yP < EndPoint; yP++) {
                    Vector3 PosToCheck = new Vector3(Position.x, Position.y + yP, Position.z);
                    if (BattleProcessor.instance.tileWorldLocations.Contains(PosToCheck)) {
                        DiagonalTargets.Add(GameObjectUp);
                        break;
                    }
                    if (BattleProcessor.instance.IsTileOccupied(PosToCheck)) {
                        DiagonalTargets.Add(GameObjectUp);
                    }
                }
            }
            if (GameObjectDown != null) {
                int EndPoint = Mathf.Abs(Mathf.RoundToInt(GameObjectDown.transform.position.y - Position.y));
                for (int yP = 1; yP < EndPoint; yP++) {
                    Vector3 PosToCheck = new Vector3(Position.x, Position.y - yP, Position.z);
                    if (BattleProcessor.instance.tileWorldLocations.Contains(PosToCheck)) {
                        DiagonalTargets.Add(GameObjectDown);
                        break;
                    }
                    if (BattleProcessor.instance.IsTileOccupied(PosToCheck)) {
                        DiagonalTargets.Add(GameObjectDown);
                    }
                }
            }

            foreach (GameObject DiagonalTarget in DiagonalTargets) {
                AllTargets.Remove(DiagonalTarget);
            }
        }
        // AI scans fill TargetedUnits without showing Selector markers.
        if (AI) {
            foreach (GameObject Target in AllTargets) {
                TargetedUnits.Add(Target);
            }
        } else {
            foreach (GameObject Target in AllTargets) {
                TargetedUnits.Add(Target);
                Target.transform.Find("Selector").gameObject.SetActive(true);
            }
        }
        return TargetedUnits;
    }

    /// <summary>
    /// Uses the skill chosen in ActivateTargeting, with the acting unit as user, against the
    /// clicked unit. It is ignored during ActionCooldown.
    /// </summary>
    public void ChooseTarget(GameObject unit) {
        if (CharacterWithTurn.ActionCooldown) return;
        UseSkill(TargetingActiveSkill, unit, CharacterWithTurn.gameObject);
    }
}
