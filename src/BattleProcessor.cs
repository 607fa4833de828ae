/*
 * Runs one grid battle as the single scene-wide instance: Start spawns both teams from
 * ProgressManager, interleaves them into TurnOrder and plays an intro. After that, Update drives
 * battleStates from TURNSTART to DEALTURN, idles in WAIT while the current unit acts, and loops
 * back once TURNEND finds no pending tasks. HandleAttack resolves every attack and skill: it rolls
 * dodge and crit, works out damage per skill type, then handles blood, deaths, buffs and kill
 * bookkeeping, holding a token in TurnHasRemainingTasks until it finishes so a turn cannot end in
 * the middle of an attack. The Emperor's demand and desire are plain strings in ProgressManager,
 * checked at round starts, on hits, kills and blood; a broken demand shows up as a chat window
 * that pauses play and applies a penalty when it closes. When one side has no living-tagged units,
 * VICTORY or LOSS applies injuries, permanent deaths, gold and stat gains and shows the end
 * screen, and GAMEEND leaves for town.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using I2.Loc;
using UnityEngine.Tilemaps;
using System.Linq;
using TMPro;

public class BattleProcessor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the one surviving BattleProcessor; a second copy destroys itself instead of
    /// replacing this.
    /// </summary>
    public static BattleProcessor instance;
    //Combat logic
    public PerformAction battleStates;
    /// <summary>
    /// Every hero battler found at Start. Fallen heroes stay in this list and are told apart only
    /// by their tag changing from Hero to DeadHero, so loops that want living units check the tag.
    /// </summary>
    public List<EnemyBattler> HerosInBattle = new List<EnemyBattler>();
    /// <summary>
    /// Every enemy battler found at Start; fallen enemies stay here with the tag DeadEnemy, so
    /// loops that want living enemies check the tag.
    /// </summary>
    public List<EnemyBattler> EnemiesInBattle = new List<EnemyBattler>();
    /// <summary>
    /// Turn queue of living units: index 0 is the next to act, DEALTURN moves it to the back, and
    /// CheckForDeaths removes fallen units, so its count is always the number of units still
    /// standing.
    /// </summary>
    public List<EnemyBattler> TurnOrder = new List<EnemyBattler>();
    public Tilemap CollideTilemap;
    /// <summary>
    /// World-space centers of every filled cell on CollideTilemap, built once by CheckTiles;
    /// CheckArrows treats a neighbouring position found in this list as a wall.
    /// </summary>
    public List<Vector3> tileWorldLocations;

    [Header("Battle")]
    public EnemyBattler CurrentCharacter;

    //Char prefab
    [HideInInspector]
    public Transform Characterprefab;
    public GameObject CharacterBattleBarprefab;
    /// <summary>
    /// The unit spawned most recently. PrepareBoard sets it and CreateBars reads it, so CreateBars
    /// has to run right after each Instantiate and tag assignment.
    /// </summary>
    private Transform NewCharacter;

    //Boards and panels
    public Transform EnemyPanel;
    public Transform HeroPanel;
    public Transform RewardScreen;
    public Transform RewardPanel;
    public GameObject RewardSlot;
    public GameObject VictoryText;
    public GameObject LossText;
    public GameObject RewardChest;
    public int RewardAmount = 3;
    public int TurnTimer;
    public int WarningTurn;
    public bool WarningTurnReached;
    public int FinalTurn;
    public bool FinalTurnReached;
    public TextMeshProUGUI EnemyTeamNamePanel;
    public TextMeshProUGUI HeroTeamNamePanel;
    public Transform SkillGainPanel;
    public Transform EndGoldGain;
    public Transform LossToTownButton;
    public Transform WinOrLossText;
    public GameObject StatGainTextPrefab;

    [Header("Buttons")]
    public Transform ButtonArrowNW;
    public Transform ButtonArrowN;
    public Transform ButtonArrowNE;
    public Transform ButtonArrowW;
    public Transform ButtonArrowPass;
    public Transform ButtonArrowE;
    public Transform ButtonArrowSW;
    public Transform ButtonArrowS;
    public Transform ButtonArrowSE;
    private GameObject OccupiedOrNot;
    /// <summary>
    /// Seconds that ArrowButtonCooldown blocks further arrow presses after one is accepted.
    /// </summary>
    private float ButtonCooldownDuration = 0.25f;
    private bool ButtonCooldownOn = false;
    /// <summary>
    /// Direction codes (NW, N, NE, W, E, SW, S, SE) that CheckArrows found blocked for the current
    /// unit; a friendly unit on the tile counts as a wall here, so the arrow handlers refuse to
    /// move there.
    /// </summary>
    private List<string> DirectionBlockedByWall = new List<string>();
    /// <summary>
    /// Directions CheckArrows found holding a unit with a different tag; the arrow handlers turn a
    /// press toward one of these into a melee attack instead of a move.
    /// </summary>
    private List<string> DirectionBlockedByEnemy = new List<string>();
    //Blood stains
    [Header("Blood stains")]
    public List<Sprite> BloodSmallList = new List<Sprite>();
    public List<Sprite> BloodMediumList = new List<Sprite>();
    public List<Sprite> BloodBigList = new List<Sprite>();
    /// <summary>
    /// Stain objects keyed by the exact world position they were spawned at. A tile holds at most
    /// one stain across the three maps, because SpillBlood removes the old entry before adding an
    /// upgraded one and ConsumeBlood removes whichever one it finds.
    /// </summary>
    public Dictionary<Vector3, GameObject> BloodSmallLocations = new Dictionary<Vector3, GameObject>();
    public Dictionary<Vector3, GameObject> BloodMediumLocations = new Dictionary<Vector3, GameObject>();
    public Dictionary<Vector3, GameObject> BloodBigLocations = new Dictionary<Vector3, GameObject>();
    public GameObject Blood;
    //Are there tasks to complete before the turn ends?
    [Header("Trackers")]
    public List<int> TurnHasRemainingTasks = new List<int>();
    /// <summary>
    /// Copy of the starting turn order that DEALTURN never rotates, so its last entry marks the end
    /// of a round for TurnTimer. CheckForDeaths removes fallen units, which moves the round marker
    /// to whoever is last among the survivors.
    /// </summary>
    public List<EnemyBattler> BattleDurationTimer = new List<EnemyBattler>();
    /// <summary>
    /// Heroes whose InjuryCount went above 10 in CasualEndActivities; ShowEndStats lists them in
    /// red on the end screen.
    /// </summary>
    public List<CharacterTemplate> HerosThatDiedThisBattle = new List<CharacterTemplate>();
    /// <summary>
    /// Distinct player-side units that knocked someone out; the Unmatched champion demand breaks as
    /// soon as this holds more than one.
    /// </summary>
    public List<CharacterTemplate> HerosThatKilledThisBattle = new List<CharacterTemplate>();
    public bool GameIsOver = false;
    /// <summary>
    /// Fraction by which HandleAttack widens each hit around its computed value: 0.1 turns 20
    /// damage into a random value from 18 to 22.
    /// </summary>
    public float DamageVariance;
    /// <summary>
    /// Flipped by TogglePauseBattle; ChatMessage and CloseChatWindow each call it once, so opening
    /// and closing a chat disable and then re-enable the arrows.
    /// </summary>
    private bool isBattlePaused;

    //Demand and desire trackers
    public bool isEmperorAnnoyed = false;
    public bool isEmperorMildlyAnnoyed = false;
    public bool FirstBlood;
    /// <summary>
    /// Set once the main demand penalty has been applied, so a broken demand punishes the team only
    /// once per battle.
    /// </summary>
    private bool DemandPenaltyGiven;
    /// <summary>
    /// Keeps the round-5 no-blood warning to a single showing.
    /// </summary>
    private bool MinorPenaltyGiven;
    /// <summary>
    /// True between EmperorSpeaks and the final close of its chat; CloseChatWindow then calls
    /// EmperorStopsSpeaking, which applies any pending penalty.
    /// </summary>
    private bool isEmperorSpeaking = false;
    /// <summary>
    /// True while the chat window is open; the submit key in Update only pages or closes chat while
    /// this is set.
    /// </summary>
    private bool ChatMessageActive = false;
    /// <summary>
    /// Gate for the submit-key check in Update; ChatMessage turns it on and CloseChatWindow turns
    /// it off.
    /// </summary>
    private bool KeyboardListenerActive = false;

    //Reward cycle trackers
    public TextMeshProUGUI APCounter;
    public Sprite EmperorPortrait;
    public Animator EmperorAnimator;
    /// <summary>
    /// Queued chat pages: CloseChatWindow shows SecondMessage, then ThirdMessage, and only closes
    /// the window once both are empty strings.
    /// </summary>
    public string SecondMessage;
    public string ThirdMessage;
    public List<RewardButton> SpawnedRewards = new List<RewardButton>();
    /// <summary>
    /// Guards AttackDelay so only one delayed second hit can be waiting at a time.
    /// </summary>
    private bool attackdelayactive;
    /// <summary>
    /// Shared guard for StartActivities and FadeInEndStatPanel: while either coroutine runs,
    /// starting either one returns at once.
    /// </summary>
    private bool fadestarted;
    public CanvasGroup EndStatScreenCanvas;
    public CanvasGroup StartScreenCanvas;
    public CanvasGroup StartScreenTeamACanvas;
    public CanvasGroup StartScreenTeamBCanvas;
    public CanvasGroup StartScreenVSCanvas;
    public CanvasGroup StartScreenInitiativeCanvas;
    public CanvasGroup FightTextCanvas;
    public CanvasGroup BonusGoldCanvas;
    public CanvasGroup InitiativeOrb;
    public TextMeshProUGUI TeamAText;
    public TextMeshProUGUI TeamBText;
    public TextMeshProUGUI InitiativeText;
    public TextMeshProUGUI BonusGoldText;
    public TextMeshProUGUI TurnTimerText;
    public GameObject DesireNotification;
    private int BonusGold;
    /// <summary>
    /// Enemy knockouts counted in CheckForDeaths; 2 or more completes the Chain knockouts desire,
    /// and 3 or more unlocks an achievement.
    /// </summary>
    public int KillStreak;
    /// <summary>
    /// Enemy knockouts this battle; any before round 5 break the Slow burn demand.
    /// </summary>
    public int EnemiesKilled;
    /// <summary>
    /// Coin flip made in Start; it decides which team fills the first slot of TurnOrder and which
    /// team name and color StartActivities shows for initiative.
    /// </summary>
    private bool EnemyStarts;
    public bool EndDelayStarted;
    public bool EndRewardPicked;
    public bool ChampionshipMatch = false;
    public Animator TurnStartAnimation;
    public Buff EmperorDotAll;
    public Buff EmperorDotSingle;
    /// <summary>
    /// Color tag for the round counter text; Start sets it, and TURNSTART changes it at round 15
    /// and again at round 18.
    /// </summary>
    public string TurnColor;

    //ChatWindow
    [Header("ChatWindow")]
    public Transform ChatWindow;
    public Transform ChatText;
    public Transform ChatPortrait;

    public List<TileBase> AllTiles = new List<TileBase>();
    public TextMeshProUGUI TurnTracker;
    public GameObject GridOutline;
    /// <summary>
    /// Keeps a single TurnEndDebugTimer watchdog running at a time.
    /// </summary>
    public bool TurnEndDebugTimerStarted;

    /// <summary>
    /// A second BattleProcessor logs a warning and destroys its own GameObject before touching
    /// instance, so the first one stays in charge. The survivor starts in WAIT, so Update does
    /// nothing until StartActivities or a closed chat window moves the state on.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of BattleProcessor found!");
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        battleStates = PerformAction.WAIT;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Sets up the battle in a fixed order: map, board and spawned units first, then the team
        // lists read back by tag, then TurnOrder, walls and the demand marker, and finally the
        // intro coroutine that starts the turn cycle. ChampionshipMatch is true only once
        // ProgressionLevel has gone past ProgressionLevelMax.
        ChampionshipMatch = false;
        if(ProgressManager.instance.ProgressionLevel > ProgressManager.instance.ProgressionLevelMax)
        {
            ChampionshipMatch = true;
        }
        DisableArrowButtons();
        MapManager.instance.StartMap();
        // The battle starts on round 1; TURNSTART raises it after the last unit in
        // BattleDurationTimer has acted.
        TurnTimer = 1;
        // PrepareBoard must run before the tag searches below, because it is what tags the spawned
        // units Hero and Enemy.
        PrepareBoard();
        List<GameObject> EnemyTeam = new List<GameObject>();
        List<GameObject> HerosTeam = new List<GameObject>();
        EnemyTeam.AddRange(GameObject.FindGameObjectsWithTag("Enemy"));
        HerosTeam.AddRange(GameObject.FindGameObjectsWithTag("Hero"));
        foreach(GameObject E in EnemyTeam)
        {
            EnemiesInBattle.Add(E.GetComponent<EnemyBattler>());
        }
        foreach (GameObject H in HerosTeam)
        {
            HerosInBattle.Add(H.GetComponent<EnemyBattler>());
        }
        // Clears any chat pages left queued, so the first chat shows only its own messages.
        SecondMessage = "";
        ThirdMessage = "";

        // Random.value lies in 0 to 1, so each side takes initiative about half the time.
        EnemyStarts = UnityEngine.Random.value > 0.5f;

        //Builds the turn order by alternating the teams, starting with the team that has the initiative
        for (int i = 0; i < 4; i++)
        {
            // At most four units per team join the order, alternating sides. With heroes starting,
            // two heroes and three enemies give H0, E0, H1, E1, E2; with enemies starting, they
            // give E0, H0, E1, H1, E2. BattleDurationTimer gets the same sequence.
            if (i < EnemiesInBattle.Count && EnemyStarts)
            {
                TurnOrder.Add(EnemiesInBattle[i]);
                BattleDurationTimer.Add(EnemiesInBattle[i]);
            }
            if (i < HerosInBattle.Count)
            {
                TurnOrder.Add(HerosInBattle[i]);
                BattleDurationTimer.Add(HerosInBattle[i]);
            }
            if (i < EnemiesInBattle.Count && !EnemyStarts)
            {
                TurnOrder.Add(EnemiesInBattle[i]);
                BattleDurationTimer.Add(EnemiesInBattle[i]);
            }
        }

        //Collects locations of all walls to be checked during unit movement
        CheckTiles();
        TurnColor = "#FFFFFF";
        // Shows or hides the demand/desire marker for whatever ProgressManager holds as the battle
        // opens.
        AreThereDesiresOrDemands();

        // StartActivities plays the intro and then either sets TURNSTART or opens a chat window
        // whose closing sets DEALTURN; until then the state stays WAIT.
        StartCoroutine(StartActivities());
    }

    // Update is called once per frame
    void Update()
    {
        // Only the submit key is handled here. Each press while a chat is open either shows the
        // next queued page or, when none is left, closes the window and resumes the battle.
        if(KeyboardListenerActive)
        {
            if((KeyBindingManager.GetKeyDown(KeyAction.submit)) && ChatMessageActive)
            {
                CloseChatWindow();
            }
        }


        // Per-frame turn state machine. TURNSTART counts rounds and checks demands and desires,
        // then either opens an Emperor chat or moves to DEALTURN. DEALTURN hands the turn to the
        // head of TurnOrder and parks in WAIT, and TURNEND waits for pending tasks before looping
        // to TURNSTART. VICTORY, LOSS and GAMEEND each run once because they switch to WAIT first.
        switch (battleStates)
        {
            case PerformAction.TURNSTART:
                // CheckRandom(10) gives a 10 percent chance per round start of the Emperor's idle
                // hand animation.
                if(CheckRandom(10))
                {
                    EmperorAnimator.SetTrigger("IdleHand");
                }
                //Calculate battle duration
                if (CurrentCharacter == BattleDurationTimer[BattleDurationTimer.Count - 1])
                {
                    // CurrentCharacter here is still the unit whose turn just ended, so the round
                    // goes up once the last unit of the starting order has acted. With order H0,
                    // E0, H1, E1, the round rises after E1 finishes. On the very first TURNSTART,
                    // CurrentCharacter is still unset and nothing is added.
                    TurnTimer++;
                }

                //Update turn clock
                if(TurnTimer >= 18)
                {
                    // From round 18 the counter uses this color and from round 15 the one below;
                    // earlier rounds keep the color set in Start.
                    TurnColor = "#FF5858";
                }
                else if (TurnTimer >= 15)
                {
                    TurnColor = "#FF8A28";
                }

                // Shows the localized label with round and limit, for example 7/20 when FinalTurn
                // is 20.
                TurnTimerText.SetText($"<color={TurnColor}>{LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_turn")} {TurnTimer}/{FinalTurn}</color>");

                //Check demands and desires each round

                //  DEMANDS
                //  ------------SLOW BURN-----------
                if(ProgressManager.instance.EmpDemand == "Slow burn" && TurnTimer < 5 && EnemiesKilled > 0)
                {
                    // Slow burn is broken by any enemy knockout before round 5.
                    isEmperorAnnoyed = true;
                }
                //  ------------FAST MATCH-----------
                if (ProgressManager.instance.EmpDemand == "Fast match" && TurnTimer > 6)
                {
                    // Fast match is broken as soon as a round start finds the counter above 6.
                    isEmperorAnnoyed = true;
                }

                //  DESIRES
                //  ------------LONG MATCH-----------
                if(ProgressManager.instance.EmpDesire == "Long match" && TurnTimer >= 10)
                {
                    // Desires are met when their condition holds at any round start.
                    // CompleteDesire sets EmpDesire to Completed, so no desire check matches again
                    // afterwards and each desire completes at most once.
                    CompleteDesire();
                }
                //  ------------EVEN MATCH-----------
                if (ProgressManager.instance.EmpDesire == "Even match" && TurnOrder.Count == 2)
                {
                    // Even match is met when exactly two units are left in TurnOrder, whichever
                    // sides they are on.
                    CompleteDesire();
                }


                //If Emperor is annoyed, then he comes and talks to the player
                if (isEmperorAnnoyed && !DemandPenaltyGiven)
                {
                    // Only one branch runs per TURNSTART. Opening a chat sets WAIT and
                    // CloseChatWindow later sets DEALTURN, so a speech takes the place of this
                    // round start's move to DEALTURN. The annoyed branch keeps firing at each
                    // round start until EmperorStopsSpeaking applies the penalty and sets
                    // DemandPenaltyGiven.
                    EmperorSpeaks("<size=32>" + LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad1a") + "</size>", LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad1b"));
                }
                else if(!FirstBlood && TurnTimer == 5 && HerosInBattle.Count > 1 && !MinorPenaltyGiven)
                {
                    // Round 5 with no first blood yet and more than one hero in the list: a
                    // one-time warning whose minor penalty is applied when the chat closes.
                    isEmperorMildlyAnnoyed = true;
                    MinorPenaltyGiven = true;
                    EmperorSpeaks("<size=32>" + LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad2a") + "</size>", LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad2b"));
                }
                else if (TurnTimer == WarningTurn && !WarningTurnReached)
                {
                    // The warning message fires once, on the round that equals WarningTurn
                    // exactly.
                    WarningTurnReached = true;
                    EmperorSpeaks(LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad3a"), LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad3b"));
                }
                else if (TurnTimer > FinalTurn && !FinalTurnReached)
                {
                    // Going past FinalTurn ends the match: once this chat is closed,
                    // EmperorStopsSpeaking sees FinalTurnReached and sets LOSS.
                    FinalTurnReached = true;
                    EmperorSpeaks("<size=32>" + LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad4a") + "</size>", LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad4b"), LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_emperormad4c"));
                }
                else
                {
                    // No speech is due, so the next Update deals the turn.
                    battleStates = PerformAction.DEALTURN;
                }
                break;
            case PerformAction.DEALTURN:
                if (GameIsOver)
                {
                    battleStates = PerformAction.WAIT;
                }
                // Called before the rotation below, so index 1 is the unit that follows the one
                // starting now.
                UpdateTurnTracker(false);
                // The head of the queue becomes the acting unit. Setting its state to STARTTURN is
                // the signal to that unit, and this class then idles in WAIT until battleStates is
                // set to TURNEND.
                CurrentCharacter = TurnOrder[0];
                CurrentCharacter.CharacterState = EnemyBattler.CharacterStates.STARTTURN;

                // A skill tooltip left open without the character tooltip is closed at each new
                // turn.
                if (UIManager.instance.TooltipSkill.activeSelf && !UIManager.instance.CharTooltip.activeSelf)
                {
                    UIManager.instance.CloseAllTooltips(3);
                }
                // Rotate the queue: the acting unit goes to the back, so H0, E0, H1 becomes E0,
                // H1, H0 and E0 acts next.
                TurnOrder.Add(TurnOrder[0]);
                TurnOrder.RemoveAt(0);
                battleStates = PerformAction.WAIT;
                break;
            case PerformAction.TURNEND:

                // TURNEND only advances when every HandleAttack run has given back its task token;
                // TurnEndDebugTimer can clear tokens that are still held after a second.
                if (TurnHasRemainingTasks.Count == 0)
                {
                    battleStates = PerformAction.TURNSTART;
                }
                break;
            case PerformAction.VICTORY:
                // GameIsOver and WAIT are set first so the end-of-game work below runs once, and
                // CheckIfGameShouldEnd stops reporting a result.
                GameIsOver = true;
                battleStates = PerformAction.WAIT;

                GameEndActivitiesBeforeStats();
                StartCoroutine(AudienceManager.instance.Cheer(10));

                // Null team slots are skipped; each fielded character gets a win.
                foreach(CharacterTemplate CT in ProgressManager.instance.Team)
                {
                    if(CT != null)
                    {
                        CT.WinCount++;
                    }
                }
                ProgressManager.instance.TotalWins++;
                ProgressManager.instance.ProgressionLevelWins++;
                // ProgressionList records one bool per battle, true for a win and false for a
                // loss.
                ProgressManager.instance.ProgressionList.Add(true);

                ShowEndStats(true);
                break;
            case PerformAction.LOSS:
                // Same one-shot pattern as VICTORY: the state drops to WAIT before the losing
                // totals and end screen are handled.
                GameIsOver = true;
                battleStates = PerformAction.WAIT;
                ProgressManager.instance.ProgressionLevelLosses++;
                ProgressManager.instance.ProgressionList.Add(false);

                GameEndActivitiesBeforeStats();
                foreach (CharacterTemplate CT in ProgressManager.instance.Team)
                {
                    if (CT != null)
                    {
                        CT.LossCount++;
                    }
                }
                ShowEndStats(false);
                break;
            case PerformAction.GAMEEND:
                // Switches to WAIT first so the injury update and the return to town are requested
                // only once.
                battleStates = PerformAction.WAIT;
                ProgressManager.instance.ReduceInjuryCountForAll();
                ProgressManager.instance.GoToTown();
                break;
            case PerformAction.WAIT:
                break;
        }
    }

    /// <summary>
    /// Scans every cell position inside the tilemap's bounds and keeps the world center of each one
    /// that actually holds a tile; empty cells within the bounds are left out. CheckArrows compares
    /// these centers with a unit's position plus one step, so units have to stand on cell centers
    /// for the comparison to match.
    /// </summary>
    private void CheckTiles()
    {
        tileWorldLocations = new List<Vector3>();
        foreach (var pos in CollideTilemap.cellBounds.allPositionsWithin)
        {
            Vector3Int localPlace = (new Vector3Int(pos.x, pos.y, pos.z));
            Vector3 place = CollideTilemap.GetCellCenterWorld(localPlace);
            if (CollideTilemap.HasTile(localPlace))
            {
                tileWorldLocations.Add(place);
            }
        }
    }

    /// <summary>
    /// Gives every unit's skills a starting cooldown. With RandomizeCDAtStart on, the int
    /// Random.Range has an exclusive top, so MaxCooldown 4 yields 1 to 4. Otherwise a skill with
    /// MaxCooldown above 1 starts at half rounded up (5 gives 3), and one with MaxCooldown 0 or 1
    /// gets no entry. Dictionary.Add throws on a key already present, so a unit's Cooldowns must
    /// not already hold these skills.
    /// </summary>
    public void SetCooldowns()
    {
        foreach(EnemyBattler HIB in HerosInBattle)
        {
            foreach(Skill S in HIB.ThisCharacter.CharacterSkills)
            {
                if(GlobalVariables.instance.RandomizeCDAtStart)
                {
                    int RandomNumber = UnityEngine.Random.Range(1, S.MaxCooldown + 1);
                    HIB.Cooldowns.Add(S, RandomNumber);
                }
                else
                {
                    if(S.MaxCooldown > 1)
                    {
                        int Split = Mathf.CeilToInt(S.MaxCooldown / 2f);
                        HIB.Cooldowns.Add(S, Split);
                    }
                }
            }
        }

        // Same cooldown rules applied to the enemy side.
        foreach (EnemyBattler EIB in EnemiesInBattle)
        {
            foreach (Skill S in EIB.ThisCharacter.CharacterSkills)
            {
                if (GlobalVariables.instance.RandomizeCDAtStart)
                {
                    int RandomNumber = UnityEngine.Random.Range(1, S.MaxCooldown + 1);
                    EIB.Cooldowns.Add(S, RandomNumber);
                }
                else
                {
                    if (S.MaxCooldown > 1)
                    {
                        int Split = Mathf.CeilToInt(S.MaxCooldown / 2f);
                        EIB.Cooldowns.Add(S, Split);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves one attack or skill use from start to finish. Phase 1 is the normal hit: it logs,
    /// rolls dodge and crit, and on a crit schedules phase 2 through AttackDelay and returns. Phase
    /// 2 is the delayed crit replay, which skips both rolls and doubles damage. Either phase then
    /// picks base damage by SkillType, applies variance, calls TakeDamage and, if the hit landed,
    /// runs lifesteal, self-damage, blood, death and demand checks, then buffs. It finishes by
    /// freeing the attacker and giving back its task token.
    /// </summary>
    public void HandleAttack(AttackDetails Attack, int phase = 1)
    {

        EnemyBattler EnemyBattlerTargetCharacter;
        CharacterTemplate CharacterTarget;
        EnemyBattler EnemyBattlerAttackerCharacter;
        CharacterTemplate CharacterAttacker;

        try
        {
            //Figure out whether the attack will be directed at one particular unit or a random enemy
            if (Attack.Skill == SkillType.RandomEnemyTarget)
            {
                // RandomEnemyTarget picks a living unit from EnemiesInBattle whichever side
                // attacks, instead of using TargetObject; TargetPosition below is still read from
                // TargetObject.
                EnemyBattlerTargetCharacter = GetRandomAliveUnit(true);
            }
            else
            {
                EnemyBattlerTargetCharacter = Attack.TargetObject.GetComponent<EnemyBattler>();
            }

            CharacterTarget = EnemyBattlerTargetCharacter.ThisCharacter;
            EnemyBattlerAttackerCharacter = Attack.AttackerObject.GetComponent<EnemyBattler>();
            CharacterAttacker = EnemyBattlerAttackerCharacter.ThisCharacter;

        }
        catch (System.Exception e)
        {
            // Any failure while looking up the battlers ends the attack here, before a task token
            // is added, so TURNEND is not held up; CheckArrows refreshes the arrows, which it does
            // only for a non-AI current unit.
            Debug.Log("BP ERROR:" + e.Message);
            CheckArrows();
            return;
        }
        // Token for this attack; every later return has to leave the list as it found it. A crit
        // returns still holding this token, and phase 2 adds its own and removes two, one at its
        // start and one at the end.
        TurnHasRemainingTasks.Add(1);

        // AttackCooldown stays true until the attack finishes or is dodged.
        EnemyBattlerAttackerCharacter.AttackCooldown = true;
        Vector3 TargetPosition = new Vector3(Attack.TargetObject.transform.position.x, Attack.TargetObject.transform.position.y, Attack.TargetObject.transform.position.z);
        Vector3 AttackerPosition = new Vector3(Attack.AttackerObject.transform.position.x, Attack.AttackerObject.transform.position.y, Attack.AttackerObject.transform.position.z);
        string TempMessage = "";

        // Only phase 1 logs, so a crit replay is not logged twice. ShowInLog 1 writes attacker,
        // skill (or a plain attack line) and target, 2 writes attacker and skill only, and any
        // other value writes nothing.
        if (phase == 1 && Attack.ShowInLog == 1)
        {
            if(Attack.AttackSkill != null)
            {
                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_useskill1");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                // Skill names are looked up under SKILL/SKILL_ plus the skill's string form and
                // shown in a color tag.
                TempMessage = TempMessage.Replace("<SKILL>", $"<color=#0000ffff>{LocalizationManager.GetTranslation("SKILL/SKILL_" + Attack.AttackSkill)}</color>");
                TempMessage = TempMessage.Replace("<TARGET>", CharacterTarget.Charname);


                CombatLog.instance.WriteLog(TempMessage);
            }
            else
            {
                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_attack");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                TempMessage = TempMessage.Replace("<TARGET>", CharacterTarget.Charname);

                CombatLog.instance.WriteLog(TempMessage);
            }
        }
        else if(phase == 1 && Attack.ShowInLog == 2)
        {
            TempMessage = LocalizationManager.GetTranslation("LOG/LOG_useskill2");
            TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
            TempMessage = TempMessage.Replace("<SKILL>", $"<color=#0000ffff>{LocalizationManager.GetTranslation("SKILL/SKILL_" + Attack.AttackSkill)}</color>");

            CombatLog.instance.WriteLog(TempMessage);
        }
        if (phase == 1)
        {
            // Charges, environmental damage and the buff and buff-changing skills in this list
            // cannot be dodged; every other skill rolls dodge in phase 1.
            if (Attack.Skill != SkillType.Environmental && Attack.Skill != SkillType.Charge && Attack.Skill != SkillType.ChargeKnockback && Attack.Skill != SkillType.ChargeKnockbackScaling
                && Attack.Skill != SkillType.ChargeScaling && Attack.Skill != SkillType.Buff && Attack.Skill != SkillType.BuffAll && Attack.Skill != SkillType.DebuffAll && Attack.Skill != SkillType.PacifistCharge
                    && Attack.Skill != SkillType.RandomBuffAll && Attack.Skill != SkillType.RandomDebuffAll
                    && Attack.Skill != SkillType.BerserkBuff && Attack.Skill != SkillType.BurnBuffs && Attack.Skill != SkillType.BurnBuffsAll && Attack.Skill != SkillType.DoubleBuffs
                    && Attack.Skill != SkillType.DoubleBuffsAll)
            {
                //Check dodge
                if(Attack.DamageType == DamageType.magic)
                {
                    // Magic attacks roll the same dodge and differ only in the dodge sound and
                    // effect. A dodge frees the attacker and returns; CheckDodge has already given
                    // back the task token.
                    if (CheckDodge(EnemyBattlerTargetCharacter, false))
                    {
                        EnemyBattlerAttackerCharacter.AttackCooldown = false;
                        return;
                    }
                }
                else
                {
                    if (CheckDodge(EnemyBattlerTargetCharacter))
                    {
                        EnemyBattlerAttackerCharacter.AttackCooldown = false;
                        return;
                    }
                }
            }
        }
        if(phase == 1)
        {
            //Check crit
            if (Attack.Skill == SkillType.ChargeCont || Attack.Skill == SkillType.ChargeKnockbackCont || Attack.Skill == SkillType.ChargeContScaling || Attack.Skill == SkillType.ChargeKnockbackContScaling)
            {
                // The follow-up hits of a charge roll crit too, and on a crit they replay at once
                // (0 seconds) as phase 2; the token from this call stays held until phase 2
                // finishes.
                if (CheckCrit(EnemyBattlerAttackerCharacter))
                {
                    StartCoroutine(AttackDelay(Attack, 0f));
                    return;
                }
            }
            else if (Attack.Skill != SkillType.Environmental && Attack.Skill != SkillType.Charge && Attack.Skill != SkillType.ChargeKnockback && Attack.Skill != SkillType.ChargeScaling && Attack.Skill != SkillType.ChargeKnockbackScaling 
                && Attack.Skill != SkillType.KnockbackNoDamage && Attack.Skill != SkillType.Buff && Attack.Skill != SkillType.BuffAll && Attack.Skill != SkillType.DebuffAll && Attack.Skill != SkillType.PacifistCharge
                    && Attack.Skill != SkillType.RandomBuffAll && Attack.Skill != SkillType.RandomDebuffAll && Attack.Skill != SkillType.MagicDestroyMP
                    && Attack.Skill != SkillType.BerserkBuff && Attack.Skill != SkillType.BurnBuffs && Attack.Skill != SkillType.BurnBuffsAll && Attack.Skill != SkillType.DoubleBuffs
                    && Attack.Skill != SkillType.DoubleBuffsAll && Attack.Skill != SkillType.RangedPotion && Attack.Skill != SkillType.MagicPercentual && Attack.Skill != SkillType.Obliteration)
            {
                // Other skills that roll crit wait AttackDelay's default 0.3 seconds before the
                // doubled phase 2 hit. Skills in this list never crit, including MagicDestroyMP,
                // RangedPotion, MagicPercentual, Obliteration and KnockbackNoDamage, so they never
                // reach phase 2.
                if (CheckCrit(EnemyBattlerAttackerCharacter))
                {
                    StartCoroutine(AttackDelay(Attack));
                    return;
                }
            }
        }
        else if(phase == 2)
        {
            // Phase 2 removes the token that phase 1 left held; its own token is removed at the
            // end of this call.
            TurnHasRemainingTasks.Remove(1);
        }

        //If attack will go through
        bool send = true;
        bool forceAnimation = false;

        //Just to be safe
        if (Mathf.CeilToInt(EnemyBattlerAttackerCharacter.transform.position.x) - 0.5f != EnemyBattlerAttackerCharacter.transform.position.x || Mathf.CeilToInt(EnemyBattlerAttackerCharacter.transform.position.y) - 0.5f != EnemyBattlerAttackerCharacter.transform.position.y)
        {
            // Units belong on tile centers at .5 coordinates, where ceil(x) - 0.5 equals x: 3.5
            // passes, while 3.2 gives 4 - 0.5 = 3.5 and fails. An off-center attacker is snapped,
            // every unit's position is logged, and AttackerPosition is read again so the distance
            // below uses the snapped spot.
            Debug.LogError("BP: UNIT OFF GRID!! " + CharacterAttacker.Charname + " " + EnemyBattlerAttackerCharacter.transform.position.x + " : " + EnemyBattlerAttackerCharacter.transform.position.y);
            EnemyBattlerAttackerCharacter.SnapToGrid();
            DebugLocations();
            AttackerPosition = new Vector3(Attack.AttackerObject.transform.position.x, Attack.AttackerObject.transform.position.y, Attack.AttackerObject.transform.position.z);
        }

        //report rushing
        if (Attack.Skill == SkillType.Charge || Attack.Skill == SkillType.PacifistCharge || Attack.Skill == SkillType.ChargeKnockback || Attack.Skill == SkillType.ChargeKnockbackScaling
                || Attack.Skill == SkillType.ChargeKnockback || Attack.Skill == SkillType.ChargeScaling)
        {
            //Player controlled
            if (EnemyBattlerAttackerCharacter.AI == false)
            {
                // Heroes get no AIModule in PrepareBoard, so a null AI marks a player unit; any
                // player charge reaching this point breaks the No rushing demand.
                if (ProgressManager.instance.EmpDemand == "No rushing")
                {
                    isEmperorAnnoyed = true;
                }
            }
        }

        //Calc distance
        float distance = Vector3.Distance(AttackerPosition, TargetPosition);

        //Calc damage
        int newDmg = 0;
        // Scratch values shared by several cases: tempDmgDealt holds HP or MP gained or removed,
        // and tempDmgDraintemp holds stacked buff durations, buff counts or self-damage.
        int tempDmgDealt = 0;
        int tempDmgDraintemp = 0;
        float hurtPercent = 0;
        // MeleeDestroyMP parks its hit animation here and clears it on Attack, so the hit itself
        // plays none and the parked animation runs later only if MP was actually removed.
        string DestroyMPAnimation = "";

        // Each case sets the base damage and its side effects. send = false makes the TakeDamage
        // call below apply no hit, and forceAnimation is passed through to TakeDamage unchanged.
        switch (Attack.Skill)
        {
            case SkillType.Melee:
                // Physical damage plus the attack's bonus. Phase 2 is the crit replay from
                // AttackDelay, so a crit turns 12 into 24.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                // On a knockback roll the push is damage divided by 6 in integer steps, but at
                // least 1: 14 damage pushes 2 tiles, 4 damage pushes 1.
                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                // The attack animation runs on CurrentCharacter, so this relies on the attacker
                // being the unit whose turn it is.
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));

                break;
            case SkillType.MeleeSkill:
                // Computed exactly like Melee; any difference between the two comes from the
                // Attack fields the caller fills in.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                break;
            case SkillType.MeleeSelfBuff:
                // Damage as in Melee; the buff goes to the attacker itself in the buff section
                // near the end.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                break;
            case SkillType.MeleeIcarus:
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                //Calculate missing hp modifier (100 percent damage at full HP that multiplies with more damage with less hp)
                hurtPercent = 2 - ((float)CharacterAttacker.CurrentHP/(float)CharacterAttacker.HP.GetValue());

                // hurtPercent runs from 1 at full HP toward 2 near 0 HP: at 30 of 100 HP it is
                // 1.7, so 10 damage becomes 17.
                newDmg = Mathf.RoundToInt(newDmg * hurtPercent);

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                break;
            case SkillType.MeleeHitVampiric:
                // Damage as in Melee; after TakeDamage the attacker heals by the HP the target
                // actually lost.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                
                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));

                break;
            case SkillType.MeleeHitHealing:
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                
                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                // Heals a flat SkillNumberVariable before the hit lands. RegainHP returns the
                // amount gained; the effect and sound play only when it is above 0, while the log
                // line is written even for 0.
                tempDmgDealt = CharacterAttacker.RegainHP(Attack.SkillNumberVariable);
                if(tempDmgDealt > 0)
                {
                    EnemyBattlerAttackerCharacter.BuffAnimator.SetTrigger("PixelBuff");
                    AudioManager.instance.AudioEffect("RegainHP");
                }

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_regainhp");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#258500>{tempDmgDealt.ToString()}</color>");

                CombatLog.instance.WriteLog(TempMessage);

                EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();

                break;
            case SkillType.BerserkMelee:
                // Damage as in Melee; after the hit the attacker pays a third of the HP the target
                // lost.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                break;
            case SkillType.Obliteration:
                // Base damage is the target's current HP minus 1, so 30 HP gives 29 before
                // variance; after a landed hit the attacker loses its max HP minus 1.
                newDmg = CharacterTarget.CurrentHP - 1;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                break;
            case SkillType.MeleeRegainMP:
                // Restores SkillNumberVariable MP to the attacker. HitAnimation goes to the
                // attacker's buff effect when MP was gained, and it is cleared on Attack so
                // TakeDamage receives none.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                tempDmgDealt = CharacterAttacker.RegainMP(Attack.SkillNumberVariable);
                
                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_regainmp");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#0000ffff>{tempDmgDealt.ToString()}</color>");

                CombatLog.instance.WriteLog(TempMessage);

                if (tempDmgDealt > 0)
                {
                    AudioManager.instance.AudioEffect("RegainMP");
                    EnemyBattlerAttackerCharacter.BuffAnimator.SetTrigger(Attack.HitAnimation);
                }
                Attack.HitAnimation = "";
                EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();
                break;
            case SkillType.MeleeDestroyMP:
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }

                // The animation is parked before AttackAnimation starts and cleared on Attack, so
                // the strike and TakeDamage both run without it.
                DestroyMPAnimation = Attack.HitAnimation;
                Attack.HitAnimation = "";
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));

                break;
            case SkillType.MagicDestroyMP:
                //Do no damage
                send = false;
                // Deals no HP damage: removes SkillNumberVariable MP from the target and logs the
                // amount ReduceMP returns. send stays false while forceAnimation is set for the
                // TakeDamage call.
                tempDmgDealt = CharacterTarget.ReduceMP(Attack.SkillNumberVariable);

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_losemp");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterTarget.Charname);
                TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#0000ffff>{tempDmgDealt.ToString()}</color>");

                CombatLog.instance.WriteLog(TempMessage);
                EnemyBattlerTargetCharacter.CharacterBattleBar.UpdateBar();

                newDmg = 0;
                forceAnimation = true;

                break;
            case SkillType.MagicSelfBuff:
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.MagicPercentual:
                // A percentage of the target's current HP: 50 HP with SkillNumberVariable 20 gives
                // 10. No phase 2 doubling exists here because this skill never crits.
                newDmg = Mathf.RoundToInt(CharacterTarget.CurrentHP * (Attack.SkillNumberVariable / 100f));
                break;
            case SkillType.Knockback:
                // Always pushes SkillNumberVariable tiles, with no knockback roll, and then deals
                // physical damage.
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.KnockbackNoDamage:
                // Push only: send is false, so the target takes no hit.
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                newDmg = 0;
                send = false;
                break;
            case SkillType.KnockbackMagic:
                // Always pushes and deals magic damage; no attack animation is started for this
                // type.
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.KnockbackStraigthRanged:
                // The hit sound plays here and HitSFX is cleared, so the sound is not handed on to
                // TakeDamage.
                AudioManager.instance.AudioEffect(Attack.HitSFX);
                Attack.HitSFX = "";
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.KnockbackStraigthRangedScaling:
                AudioManager.instance.AudioEffect(Attack.HitSFX);
                Attack.HitSFX = "";
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                // Adds 10 percent per unit of distance beyond 1: at distance 4, 10 damage becomes
                // 13. A diagonal neighbour at about 1.41 adds about 4 percent, which rounds away
                // on small hits.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Calculate bonus damage
                newDmg = Mathf.RoundToInt(newDmg * 
                    (1f + ((distance - 1f) * 0.1f)));

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.KnockbackStraigthMagic:
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;

            case SkillType.Environmental:
                // Damage is just ExtraDamage, with no attacker stat, and HitSFX is set to none;
                // this type skips dodge and crit, so it is never doubled.
                newDmg = Attack.ExtraDamage;
                Attack.HitSFX = "none";
                break;
            case SkillType.Magic:

                // Magic damage plus the bonus; phase 2 is the crit replay.
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.MagicStraigth:

                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.MagicStraigthScaling:
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;
                // Same distance bonus as the ranged scaling types: 10 magic damage at distance 3
                // becomes 12.
                newDmg = Mathf.RoundToInt(newDmg * 
                    (1f + ((distance - 1f) * 0.1f)));

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.Immolation:
                // Adds SkillNumberVariable damage per point of Duration on each DoTFire buff of
                // the target: fire buffs of 2 and 3 with SkillNumberVariable 4 add 20. The fire
                // buffs stay on.
                foreach (Buff BUFF in EnemyBattlerTargetCharacter.Buffs)
                {
                    if (BUFF.BuffType == "DoTFire")
                    {
                        tempDmgDraintemp += BUFF.Duration;
                    }
                }
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage + tempDmgDraintemp * Attack.SkillNumberVariable;
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.PoisonExplosion:
                //First calculate all buffs
                List<Buff> TempList = new List<Buff>();
                // Poison buffs are collected first and removed after the loop, since removing from
                // Buffs while a foreach runs over it would throw.
                foreach (Buff BUFF in EnemyBattlerTargetCharacter.Buffs)
                {
                    if (BUFF.BuffType == "DoTPoison")
                    {
                        TempList.Add(BUFF);
                        tempDmgDraintemp += BUFF.Duration;
                    }
                }

                //Remove all poison buffs
                if (TempList.Count > 0)
                {
                    foreach (Buff BUFF in TempList)
                    {
                        EnemyBattlerTargetCharacter.Buffs.Remove(BUFF);
                    }
                    EnemyBattlerTargetCharacter.CharacterBattleBar.RecheckBuffs();
                }
                // Poison bonus as in Immolation: two poisons of duration 3 with
                // SkillNumberVariable 2 add 12 to the magic damage.
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage + tempDmgDraintemp * Attack.SkillNumberVariable;
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.MagicIcarus:
                // Magic version of the Icarus formula: the lower the caster's HP fraction, the
                // closer the multiplier gets to 2.
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;

                //Calculate missing hp modifier (100 percent damage at full HP that multiplies with more damage with less hp)
                hurtPercent = 2 - ((float)CharacterAttacker.CurrentHP / (float)CharacterAttacker.HP.GetValue());

                newDmg = Mathf.RoundToInt(newDmg * hurtPercent);

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.MagicHitHealing:
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                // Flat heal of SkillNumberVariable before the hit; the effect and sound play only
                // when something was healed.
                tempDmgDealt = CharacterAttacker.RegainHP(Attack.SkillNumberVariable);
                if (tempDmgDealt > 0)
                {
                    EnemyBattlerAttackerCharacter.BuffAnimator.SetTrigger("PixelBuff");
                    AudioManager.instance.AudioEffect("RegainHP");
                }

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_regainhp");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#258500>{tempDmgDealt.ToString()}</color>");

                CombatLog.instance.WriteLog(TempMessage);
                EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();

                break;
            case SkillType.MagicHitVampiric:
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.Ranged:
                // Physical damage plus bonus, with no knockback roll and no attack animation
                // started here.
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.RangedStraigth:
                // Plays the hit sound here and clears HitSFX so TakeDamage receives none.
                AudioManager.instance.AudioEffect(Attack.HitSFX);
                Attack.HitSFX = "";
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.RangedStraigthScaling:
                AudioManager.instance.AudioEffect(Attack.HitSFX);
                Attack.HitSFX = "";
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                // Distance bonus as above: at distance 2, 15 damage becomes round(16.5), which
                // Mathf.RoundToInt takes to 16.
                newDmg = Mathf.RoundToInt(newDmg * 
                    (1f + ((distance - 1f) * 0.1f)));

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.RangedPotion:
                // Damage comes only from ExtraDamage. This skill can be dodged but never crits,
                // and with DamageType NoDamage it applies its buff to the target in the buff
                // section.
                newDmg = Attack.ExtraDamage;
                AudioManager.instance.AudioEffect("Throw");
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.Buff:
                newDmg = 0;
                send = false;
                break;
            case SkillType.BerserkBuff:
                newDmg = 0;

                // Costs a fifth of current HP, rounded: 42 HP costs 8. The cost is logged and
                // bleeds only when ReduceHP returns more than 0, and no hit is sent to the target.
                tempDmgDraintemp = CharacterAttacker.ReduceHP(Mathf.RoundToInt(CharacterAttacker.CurrentHP / 5f), false);
                if (tempDmgDraintemp > 0)
                {
                    TempMessage = LocalizationManager.GetTranslation("LOG/LOG_losehp");
                    TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                    TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#ff0000ff>{tempDmgDraintemp.ToString()}</color>");

                    CombatLog.instance.WriteLog(TempMessage);
                    EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();
                    AudioManager.instance.AudioEffect("SmallDamage");
                    SpillBlood(AttackerPosition, tempDmgDraintemp);
                }
                send = false;
                break;
            case SkillType.BuffAll:
                newDmg = 0;
                send = false;
                break;
            case SkillType.DebuffAll:
                newDmg = 0;
                send = false;
                forceAnimation = true;
                break;
            case SkillType.RandomBuffAll:
                newDmg = 0;
                send = false;
                break;
            case SkillType.RandomDebuffAll:
                newDmg = 0;
                send = false;
                break;
            case SkillType.BurnBuffs:
                // Strips every buff from the target and deals SkillNumberVariable per buff
                // removed, as piercing damage: 3 buffs at 5 each give 15 before variance. The
                // DamageType change is written onto Attack itself.
                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_purge");
                TempMessage = TempMessage.Replace("<CHAR>", EnemyBattlerTargetCharacter.ThisCharacter.Charname);

                CombatLog.instance.WriteLog("<color=red>" + TempMessage + "</color>");

                tempDmgDraintemp = EnemyBattlerTargetCharacter.Buffs.Count;
                EnemyBattlerTargetCharacter.RemoveAllBuffs();
                EnemyBattlerTargetCharacter.CharacterBattleBar.RecheckBuffs();
                Attack.DamageType = DamageType.piercing;
                newDmg = tempDmgDraintemp * Attack.SkillNumberVariable;
                forceAnimation = true;
                break;
            case SkillType.BurnBuffsAll:
                AudioManager.instance.AudioEffect(Attack.HitSFX);
                // Purges every unit still in TurnOrder on both teams and plays the hit animation
                // on each; only units that lost at least one buff are logged. HitAnimation and
                // HitSFX are then set to none for the TakeDamage call.
                foreach(EnemyBattler EB in TurnOrder)
                {
                    StartCoroutine(EB.GotHit(Attack.HitAnimation));
                    if(EB.RemoveAllBuffs() > 0)
                    {
                        EB.CharacterBattleBar.RecheckBuffs();
                        TempMessage = LocalizationManager.GetTranslation("LOG/LOG_purge");
                        TempMessage = TempMessage.Replace("<CHAR>", EB.ThisCharacter.Charname);

                        CombatLog.instance.WriteLog("<color=red>" + TempMessage + "</color>");
                    }
                }
                newDmg = 0;
                send = false;
                Attack.HitAnimation = "none";
                Attack.HitSFX = "none";
                break;
            case SkillType.DoubleBuffs:
                // Doubles each buff's Duration, capped at 99: 4 becomes 8 and 60 becomes 99.
                foreach(Buff BUFF in EnemyBattlerTargetCharacter.Buffs)
                {
                    BUFF.Duration = Mathf.Clamp(BUFF.Duration * 2, 0, 99);
                }
                newDmg = 0;

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_extension");
                TempMessage = TempMessage.Replace("<CHAR>", EnemyBattlerTargetCharacter.ThisCharacter.Charname);

                CombatLog.instance.WriteLog("<color=red>" + TempMessage + "</color>");

                send = false;
                forceAnimation = true;
                break;
            case SkillType.DoubleBuffsAll:
                AudioManager.instance.AudioEffect(Attack.HitSFX);
                // Same doubling for every unit in TurnOrder on both teams; only units with at
                // least one buff get a log line.
                foreach (EnemyBattler EB in TurnOrder)
                {
                    StartCoroutine(EB.GotHit(Attack.HitAnimation));
                    if(EB.Buffs.Count > 0)
                    {
                        TempMessage = LocalizationManager.GetTranslation("LOG/LOG_extension");
                        TempMessage = TempMessage.Replace("<CHAR>", EB.ThisCharacter.Charname);

                        CombatLog.instance.WriteLog("<color=red>" + TempMessage + "</color>");
                    }
                    foreach(Buff BUFF in EB.Buffs)
                    {
                        BUFF.Duration = Mathf.Clamp(BUFF.Duration * 2, 0, 99);
                    }
                }
                Attack.HitAnimation = "none";
                Attack.HitSFX = "none";
                newDmg = 0;
                send = false;
                break;
            case SkillType.PacifistCharge:
                newDmg = 0;
                send = false;
                // Charges deal nothing at this point; the Charge coroutine on CurrentCharacter
                // takes over. The two bool arguments differ by type (false/false here, false/true
                // for Charge, true/true for ChargeKnockback), and the scaling types also pass the
                // distance.
                StartCoroutine(CurrentCharacter.Charge(Attack, false, false));
                break;
            case SkillType.Charge:
                newDmg = 0;
                send = false;
                StartCoroutine(CurrentCharacter.Charge(Attack, false, true));
                break;
            case SkillType.ChargeKnockback:
                newDmg = 0;
                send = false;
                StartCoroutine(CurrentCharacter.Charge(Attack, true, true));
                break;
            case SkillType.ChargeScaling:
                newDmg = 0;
                send = false;
                StartCoroutine(CurrentCharacter.Charge(Attack, false, true, distance));
                break;
            case SkillType.ChargeKnockbackScaling:
                newDmg = 0;
                send = false;
                StartCoroutine(CurrentCharacter.Charge(Attack, true, true, distance));
                break;
            case SkillType.ChargeCont:
                // Follow-up hit of a charge, handled like Melee with an impact sound; it rolls
                // dodge and crit, and a crit replays at once.
                AudioManager.instance.AudioEffect("ImpactMedium");
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));

                break;
            case SkillType.ChargeKnockbackCont:
                AudioManager.instance.AudioEffect("ImpactMedium");
                // Always pushes SkillNumberVariable tiles, then deals physical damage.
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;
                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.ChargeContScaling:
                AudioManager.instance.AudioEffect("ImpactMedium");
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                // Scales by Attack.SpecialVariable instead of distance, 10 percent per point
                // beyond 1: SpecialVariable 5 makes 10 damage 14.
                newDmg = Mathf.RoundToInt(newDmg * 
                    (1f + ((Attack.SpecialVariable -1f)* 0.1f)));

                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                if (CheckKnockback(CharacterAttacker))
                {
                    StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Mathf.Clamp(newDmg / 6, 1, int.MaxValue)));
                }
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));

                break;
            case SkillType.ChargeKnockbackContScaling:
                AudioManager.instance.AudioEffect("ImpactMedium");
                StartCoroutine(EnemyBattlerTargetCharacter.KnockbackAnimation(AttackerPosition, TargetPosition, Attack.SkillNumberVariable));
                StartCoroutine(CurrentCharacter.AttackAnimation(Attack));
                newDmg = CharacterAttacker.PhysicalDamage.GetValue() + Attack.ExtraDamage;

                // Same SpecialVariable scaling, together with the guaranteed push above.
                newDmg = Mathf.RoundToInt(newDmg * 
                    (1f + ((Attack.SpecialVariable - 1f) * 0.1f)));

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.Bow:
                // AGI is halved with integer division, so AGI 15 gives 7, plus ExtraDamage.
                newDmg = (CharacterAttacker.AGI.GetValue() / 2) + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }
                break;
            case SkillType.RandomEnemyTarget:
                // Magic damage against the randomly chosen enemy picked at the top of this method.
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;

                //Do double damage if stab attack
                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.BloodDrinker:

                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;

                // Consumes every stain within one tile, the attacker's own tile included, and adds
                // 10 percent per stain: 3 stains turn 10 damage into 13. Those stains are
                // destroyed even if the attack then misses.
                newDmg = Mathf.RoundToInt(newDmg *
                    (1f + ((float)ConsumeBlood(1, AttackerPosition) / 10)));
                //Do double damage if stab attack

                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.ManaBoostedSpell:

                // Adds a tenth of the caster's current MP in integer steps: 45 MP adds 4. MP is
                // not spent here.
                newDmg = CharacterAttacker.MagicDamage.GetValue() + Attack.ExtraDamage;

                //Bonus damage from the caster's current MP
                newDmg += CharacterAttacker.CurrentMP/10;

                //Do double damage if stab attack

                if (phase == 2)
                {
                    newDmg = newDmg * 2;
                }

                break;
            case SkillType.ManaBoostedSelfHeal:
                // Heals SkillNumberVariable plus a fifth of current MP in integer steps: 10 and 27
                // MP heal up to 15. No damage is sent to the target.
                tempDmgDealt = CharacterAttacker.RegainHP(Attack.SkillNumberVariable + (CharacterAttacker.CurrentMP/5));
                if (tempDmgDealt > 0)
                {
                    EnemyBattlerAttackerCharacter.BuffAnimator.SetTrigger("PixelBuff");
                    AudioManager.instance.AudioEffect("RegainHP");
                }
                
                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_regainhp");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#258500>{tempDmgDealt.ToString()}</color>");

                CombatLog.instance.WriteLog(TempMessage);

                EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();
                newDmg = 0;
                send = false;
                break;
        }

        //Apply variance
        newDmg = Mathf.RoundToInt(Random.Range((1f - DamageVariance) * newDmg, (1f + DamageVariance) * newDmg));
        // Variance above: DamageVariance 0.1 and 20 damage give a float from 18 to 22, rounded,
        // and 0 stays 0. This HP snapshot is compared after TakeDamage, and lifesteal, MP drain,
        // berserk cost, blood and the Devastating blow desire all use the HP actually lost rather
        // than newDmg.
        int TargetHpBeforeHit = EnemyBattlerTargetCharacter.ThisCharacter.CurrentHP;
        // The on-hit effects below run only when TakeDamage returns true.
        if (EnemyBattlerTargetCharacter.TakeDamage(newDmg, Attack.DamageType, send, Attack.HitAnimation, Attack.HitSFX, forceAnimation))
        {
            if (GlobalVariables.instance.FirstBlood)
            {
                if(!FirstBlood)
                {
                    // The first landed hit of the battle shows the notice once and sets
                    // FirstBlood, which also stops the round-5 warning.
                    FirstBlood = true;
                    // The notice appears one world unit above the target, converted into
                    // tooltip-canvas coordinates.
                    UIManager.instance.ShowNotificationMessage(LocalizationManager.GetTranslation("LOG/LOG_firstblood"), 12, "#FF0000", GetUnitPositionOnCanvas(TargetPosition + Vector3.up), 0.7f);
                }
            }

            int TargetHpAfterHit = EnemyBattlerTargetCharacter.ThisCharacter.CurrentHP;
            int HpDifference = TargetHpBeforeHit - TargetHpAfterHit;
            if (ProgressManager.instance.EmpDesire == "Devastating blow")
            {
                // Devastating blow: a single hit on an AI-controlled target that removes at least
                // its full max HP.
                if (EnemyBattlerTargetCharacter.AI && HpDifference >= EnemyBattlerTargetCharacter.ThisCharacter.HP.GetValue())
                {
                    CompleteDesire();
                }
            }

            //Additional effect Vampiric
            if (Attack.Skill == SkillType.MeleeHitVampiric || Attack.Skill == SkillType.MagicHitVampiric)
            {
                // Heals the attacker by exactly the HP the target lost; sound and effect play only
                // when something was healed.
                tempDmgDraintemp = CharacterAttacker.RegainHP(HpDifference);
                if (tempDmgDraintemp > 0)
                {
                    AudioManager.instance.AudioEffect("RegainHP");
                    EnemyBattlerAttackerCharacter.BuffAnimator.SetTrigger("PixelBuff");
                }

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_regainhp");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#258500>{tempDmgDraintemp.ToString()}</color>");

                CombatLog.instance.WriteLog(TempMessage);
                EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();
            }
            else if (Attack.Skill == SkillType.MeleeDestroyMP)
            {
                // Drains target MP equal to the HP it lost; the parked animation and sound play
                // only when some MP was removed.
                tempDmgDraintemp = CharacterTarget.ReduceMP(HpDifference);
                if (tempDmgDraintemp > 0)
                {
                    EnemyBattlerTargetCharacter.BuffAnimator.SetTrigger(DestroyMPAnimation);
                    AudioManager.instance.AudioEffect("LoseMP");
                }

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_losemp");
                TempMessage = TempMessage.Replace("<CHAR>", CharacterTarget.Charname);
                TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#0000ffff>{tempDmgDraintemp.ToString()}</color>");

                CombatLog.instance.WriteLog(TempMessage);
                EnemyBattlerTargetCharacter.CharacterBattleBar.UpdateBar();
            }
            else if (Attack.Skill == SkillType.BerserkMelee)
            {
                // A hit that removes 10 HP costs the attacker round(10/3) = 3.
                tempDmgDraintemp = CharacterAttacker.ReduceHP(Mathf.RoundToInt(HpDifference / 3f), false);
                if (tempDmgDraintemp > 0)
                {
                    TempMessage = LocalizationManager.GetTranslation("LOG/LOG_losehp");
                    TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                    TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#ff0000ff>{tempDmgDraintemp.ToString()}</color>");

                    CombatLog.instance.WriteLog(TempMessage);
                    EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();
                    AudioManager.instance.AudioEffect("SmallDamage");
                    SpillBlood(AttackerPosition, tempDmgDraintemp);
                }
            }
            else if (Attack.Skill == SkillType.Obliteration)
            {
                // The attacker loses its max HP minus 1 in one go; ReduceHP's return decides
                // whether the loss is logged and bleeds.
                tempDmgDraintemp = CharacterAttacker.ReduceHP(CharacterAttacker.HP.GetValue() - 1, false);
                if (tempDmgDraintemp > 0)
                {
                    TempMessage = LocalizationManager.GetTranslation("LOG/LOG_losehp");
                    TempMessage = TempMessage.Replace("<CHAR>", CharacterAttacker.Charname);
                    TempMessage = TempMessage.Replace("<AMOUNT>", $"<color=#ff0000ff>{tempDmgDraintemp.ToString()}</color>");

                    CombatLog.instance.WriteLog(TempMessage);
                    EnemyBattlerAttackerCharacter.CharacterBattleBar.UpdateBar();
                    AudioManager.instance.AudioEffect("SmallDamage");
                    SpillBlood(AttackerPosition, tempDmgDraintemp);
                }
            }
            // Stain on the target tile sized by the HP it actually lost, using SpillBlood's
            // thresholds.
            SpillBlood(TargetPosition, HpDifference);
            // CheckForDeaths counts every unit that fell in this sweep on both teams, and may
            // switch the state to VICTORY or LOSS.
            int Kills = CheckForDeaths();
            if (Kills > 0)
            {
                CharacterAttacker.KillCount += Kills;
                // Kill bookkeeping and the kill-based demands apply only to non-AI controllers and
                // never to environmental damage.
                if (EnemyBattlerAttackerCharacter.Controller != EnemyBattler.UnitController.AI &&
                    Attack.Skill != SkillType.Environmental)
                {
                    EnemyBattlerAttackerCharacter.KilledSomethingThisTurn = true;
                    if (!HerosThatKilledThisBattle.Contains(EnemyBattlerAttackerCharacter.ThisCharacter))
                    {
                        HerosThatKilledThisBattle.Add(EnemyBattlerAttackerCharacter.ThisCharacter);
                    }
                    if (ProgressManager.instance.EmpDemand == "Unmatched champion" && HerosThatKilledThisBattle.Count > 1)
                    {
                        isEmperorAnnoyed = true;
                    }

                    // With 1.5 as the cut, a diagonal neighbour at about 1.41 counts as a melee
                    // kill and anything two tiles away counts as ranged.
                    float KillRange = Vector3.Distance(AttackerPosition, TargetPosition);
                    if (ProgressManager.instance.EmpDemand == "Melee knockouts" && KillRange > 1.5f)
                    {
                        isEmperorAnnoyed=true;
                    }

                    if (ProgressManager.instance.EmpDemand == "Ranged knockouts" && KillRange < 1.5f)
                    {
                        isEmperorAnnoyed = true;
                    }

                    // Special knockouts breaks when a kill comes from a plain Melee hit.
                    if(ProgressManager.instance.EmpDemand == "Special knockouts" && Attack.Skill == SkillType.Melee)
                    {
                        isEmperorAnnoyed = true;
                    }

                }
                // Mid-turn refresh: TurnOrder has already rotated and the fallen are gone, so
                // index 0 is the next unit to act.
                UpdateTurnTracker(true);
            }
            
        }

        //Buffs and debuffs
        if (Attack.CausesBuff != null)
        {
            // Placeholder buffs are swapped for a random real buff or debuff, and the replacement
            // is written into Attack.CausesBuff.
            if (Attack.CausesBuff.BuffType == "RandomPositive")
            {
                Attack.CausesBuff = DataTablesBattle.instance.GetRandomBuff();
            }
            else if (Attack.CausesBuff.BuffType == "RandomNegative")
            {
                Attack.CausesBuff = DataTablesBattle.instance.GetRandomDebuff();
            }
        }
        if (Attack.Skill == SkillType.BuffAll || Attack.Skill == SkillType.RandomBuffAll)
        {
            // BuffAll goes to the attacker's own side, chosen by its tag; RandomBuffAll rolls a
            // fresh buff for each living unit.
            if (Attack.AttackerObject.tag == "Hero")
            {
                foreach (EnemyBattler H in HerosInBattle)
                {
                    if (H.tag != "DeadHero")
                    {
                        if (Attack.Skill == SkillType.RandomBuffAll)
                        {
                            Attack.CausesBuff = DataTablesBattle.instance.GetRandomBuff();
                        }
                        H.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, true, CharacterAttacker.AIChar);
                    }
                }
            }
            else
            {
                foreach (EnemyBattler E in EnemiesInBattle)
                {
                    if (E.tag != "DeadEnemy")
                    {
                        if (Attack.Skill == SkillType.RandomBuffAll)
                        {
                            Attack.CausesBuff = DataTablesBattle.instance.GetRandomBuff();
                        }
                        E.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, true, CharacterAttacker.AIChar);
                    }
                }
            }
        }
        else if (Attack.Skill == SkillType.DebuffAll || Attack.Skill == SkillType.RandomDebuffAll)
        {
            // DebuffAll goes to the side opposite the attacker's tag, skipping fallen units;
            // RandomDebuffAll rolls a fresh debuff per unit.
            if (Attack.AttackerObject.tag == "Hero")
            {
                foreach (EnemyBattler E in EnemiesInBattle)
                {
                    if (E.tag != "DeadEnemy")
                    {
                        if (Attack.Skill == SkillType.RandomDebuffAll)
                        {
                            Attack.CausesBuff = DataTablesBattle.instance.GetRandomDebuff();
                        }
                        E.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, true, CharacterAttacker.AIChar);
                    }
                }
            }
            else
            {
                foreach (EnemyBattler H in HerosInBattle)
                {
                    if (H.tag != "DeadHero")
                    {
                        if (Attack.Skill == SkillType.RandomDebuffAll)
                        {
                            Attack.CausesBuff = DataTablesBattle.instance.GetRandomDebuff();
                        }
                        H.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, true, CharacterAttacker.AIChar);
                    }
                }
            }
        }
        else if (Attack.Skill == SkillType.MeleeSelfBuff || Attack.Skill == SkillType.MagicSelfBuff)
        {
            // Self-buff skills put their buff on the attacker with the flag false, while the
            // team-wide and targeted calls pass true.
            EnemyBattlerAttackerCharacter.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, false, CharacterAttacker.AIChar);
        }
        else if (Attack.Skill == SkillType.Buff)
        {
            // A pure Buff skill targets one unit through TargetObject, which may be an ally.
            EnemyBattlerTargetCharacter.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, true, CharacterAttacker.AIChar);
        }
        else if (Attack.Skill == SkillType.RangedPotion && Attack.DamageType == DamageType.NoDamage)
        {
            // A potion thrown with DamageType NoDamage delivers its buff to the target instead of
            // damage.
            EnemyBattlerTargetCharacter.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, true, CharacterAttacker.AIChar);
        }
        else
        {
            if (Attack.CausesBuff != null)
            {
                // Any other skill carrying a buff tries it on the target through the overload
                // without the bool flag.
                EnemyBattlerTargetCharacter.TryToAddBuff(Attack.CausesBuff, Attack.BuffChance, CharacterAttacker.AIChar);
            }
        }

        //When attack is finished, check to see if MP is less than 20%. If player, report it.
        if (ProgressManager.instance.EmpDemand == "High spirits")
        {
            if(!EnemyBattlerAttackerCharacter.AI)
            {
                // High spirits breaks when a player unit finishes an attack under a fifth of its
                // max MP: 9 of 50 breaks it, 10 of 50 does not.
                if(CharacterAttacker.CurrentMP < CharacterAttacker.MP.GetValue()/5f)
                {
                    isEmperorAnnoyed=true;
                }
            }
        }


        // Arrows are refreshed only while the attacker can still move, since knockbacks and deaths
        // may have changed its neighbours.
        if(EnemyBattlerAttackerCharacter.RemainingMoves > 0)
        {
            CheckArrows();
        }
        EnemyBattlerAttackerCharacter.AttackCooldown = false;
        // Gives back this call's token; with the list empty, TURNEND can move on.
        TurnHasRemainingTasks.Remove(1);
    }

    /// <summary>
    /// Places or grows a stain on the given tile by damage tier: above 20 is big, 11 to 20 medium,
    /// 1 to 10 small, and 0 or less adds nothing. A tile never shrinks: a big stain blocks every
    /// later hit, a medium one blocks small hits, and a small hit on a small stain upgrades it to
    /// medium. The demand and desire stain counts are checked even with blood turned off.
    /// </summary>
    public void SpillBlood(Vector3 Location, int Damage)
    {
        // With blood turned off in the profile, no stains are added, so the counts checked below
        // stay as they were.
        if (ProfileManager.instance.BloodEnabled)
        {
            if (Damage > 20)
            {
                if (!BloodBigLocations.ContainsKey(Location))
                {
                    if (BloodMediumLocations.ContainsKey(Location))
                    {
                        Destroy(BloodMediumLocations[Location]);
                        BloodMediumLocations.Remove(Location);
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodBigLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodBigList[Random.Range(0, BloodBigList.Count)];
                    }
                    else if (BloodSmallLocations.ContainsKey(Location))
                    {
                        Destroy(BloodSmallLocations[Location]);
                        BloodSmallLocations.Remove(Location);
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodBigLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodBigList[Random.Range(0, BloodBigList.Count)];
                    }
                    else
                    {
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodBigLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodBigList[Random.Range(0, BloodBigList.Count)];
                    }
                }
            }
            else if (Damage > 10)
            {
                if (!BloodBigLocations.ContainsKey(Location))
                {
                    if (BloodMediumLocations.ContainsKey(Location))
                    {
                        Destroy(BloodMediumLocations[Location]);
                        BloodMediumLocations.Remove(Location);
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodMediumLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodBigList[Random.Range(0, BloodBigList.Count)];
                    }
                    else if (BloodSmallLocations.ContainsKey(Location))
                    {
                        Destroy(BloodSmallLocations[Location]);
                        BloodSmallLocations.Remove(Location);
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodMediumLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodMediumList[Random.Range(0, BloodMediumList.Count)];
                    }
                    else
                    {
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodMediumLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodMediumList[Random.Range(0, BloodMediumList.Count)];
                    }
                }
            }
            else if (Damage > 0)
            {
                // Small hits only act on tiles with no stain or a small one; a small stain hit
                // again becomes medium.
                if (!BloodBigLocations.ContainsKey(Location) && !BloodMediumLocations.ContainsKey(Location))
                {
                    if (BloodSmallLocations.ContainsKey(Location))
                    {
                        Destroy(BloodSmallLocations[Location]);
                        BloodSmallLocations.Remove(Location);
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodMediumLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodMediumList[Random.Range(0, BloodMediumList.Count)];
                    }
                    else
                    {
                        var NewBlood = Instantiate(Blood.transform, Location, Quaternion.identity);
                        BloodSmallLocations.Add(Location, NewBlood.gameObject);
                        NewBlood.GetComponentInParent<SpriteRenderer>().sprite = BloodSmallList[Random.Range(0, BloodSmallList.Count)];
                    }
                }
            }
        }

        if(ProgressManager.instance.EmpDemand == "Clean fight")
        {
            // Clean fight breaks once more than 12 tiles carry a stain of any size.
            if(BloodSmallLocations.Count + BloodMediumLocations.Count + BloodBigLocations.Count > 12)
            {
                isEmperorAnnoyed = true;
            }
        }

        if(ProgressManager.instance.EmpDesire == "Carnage")
        {
            // Carnage completes once at least 20 tiles carry a stain.
            if(BloodSmallLocations.Count + BloodMediumLocations.Count + BloodBigLocations.Count >= 20)
            {
                CompleteDesire();
            }
        }
    }

    /// <summary>
    /// Sweeps both teams for units at 0 HP or below that still have a living tag. Each one is
    /// retagged so later sweeps skip it, taken out of TurnOrder and BattleDurationTimer, logged,
    /// set to DYING and given a death type from how far below zero it went: -25 is MORTAL, -12
    /// COMA, -3 KNOCKOUT. Heroes are swept before enemies, and the game-end check runs once
    /// afterwards.
    /// </summary>
    public int CheckForDeaths()
    {
        string TempMessage = "";
        int FallenAmount = 0;
        foreach (EnemyBattler EB in HerosInBattle)
        {
            if (EB.ThisCharacter.CurrentHP <= 0 && EB.tag == "Hero")
            {
                AudioManager.instance.AudioEffect("Death");
                StartCoroutine(AudienceManager.instance.Cheer(3));
                TurnOrder.Remove(EB);
                BattleDurationTimer.Remove(EB);
                EB.tag = "DeadHero";
                FallenAmount += 1;

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_knockedout");
                TempMessage = TempMessage.Replace("<CHAR>", EB.ThisCharacter.Charname);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + "</color>");

                // The boundaries are inclusive: exactly -20 is MORTAL and exactly -10 is COMA.
                if(EB.ThisCharacter.CurrentHP <= -20)
                {
                    EB.DeathType = EnemyBattler.DeathState.MORTAL;
                }
                else if (EB.ThisCharacter.CurrentHP <= -10)
                {
                    EB.DeathType = EnemyBattler.DeathState.COMA;
                }
                else
                {
                    EB.DeathType = EnemyBattler.DeathState.KNOCKOUT;
                }

                EB.CharacterState = EnemyBattler.CharacterStates.DYING;
                // Flawless win breaks on any hero falling.
                if(ProgressManager.instance.EmpDemand == "Flawless win")
                {
                    isEmperorAnnoyed = true;
                }
            }
        }
        foreach (EnemyBattler EB in EnemiesInBattle)
        {
            if (EB.ThisCharacter.CurrentHP <= 0 && EB.tag == "Enemy")
            {
                AudioManager.instance.AudioEffect("Death");
                // EnemiesKilled feeds the Slow burn demand at round start; KillStreak feeds Chain
                // knockouts and the streak achievement.
                EnemiesKilled++;
                KillStreak++;
                StartCoroutine(AudienceManager.instance.Cheer(3));
                TurnOrder.Remove(EB);
                BattleDurationTimer.Remove(EB);
                EB.tag = "DeadEnemy";
                FallenAmount += 1;

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_knockedout");
                TempMessage = TempMessage.Replace("<CHAR>", EB.ThisCharacter.Charname);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + "</color>");

                if (EB.ThisCharacter.CurrentHP <= -20)
                {
                    EB.DeathType = EnemyBattler.DeathState.MORTAL;
                    // Ordinary hits breaks on any enemy falling to -10 or lower.
                    if (ProgressManager.instance.EmpDemand == "Ordinary hits")
                    {
                        isEmperorAnnoyed = true;
                    }
                    if (ProgressManager.instance.EmpDesire == "Overkill")
                    {
                        CompleteDesire();
                    }
                    // An enemy knocked to -100 or lower also unlocks an achievement.
                    if(EB.ThisCharacter.CurrentHP <= -100)
                    {
                        SteamAchievements.instance.UnlockSteamAchievement("ACH_Overkill");
                    }
                }
                else if (EB.ThisCharacter.CurrentHP <= -10)
                {
                    EB.DeathType = EnemyBattler.DeathState.COMA;
                    if (ProgressManager.instance.EmpDemand == "Ordinary hits")
                    {
                        isEmperorAnnoyed = true;
                    }
                }
                else
                {
                    EB.DeathType = EnemyBattler.DeathState.KNOCKOUT;
                    // Precise knockout needs an enemy to land on exactly 0 HP.
                    if(ProgressManager.instance.EmpDesire == "Precise knockout" && EB.ThisCharacter.CurrentHP == 0)
                    {
                        CompleteDesire();
                    }
                }

                EB.CharacterState = EnemyBattler.CharacterStates.DYING;

                // Quick knockout completes on any enemy knockout during rounds 1 to 3.
                if (ProgressManager.instance.EmpDesire == "Quick knockout" && TurnTimer <= 3)
                {
                    CompleteDesire();
                }

                if (ProgressManager.instance.EmpDesire == "Chain knockouts" && KillStreak >= 2)
                {
                    CompleteDesire();
                }
                if (KillStreak >= 3)
                {
                    SteamAchievements.instance.UnlockSteamAchievement("ACH_SerialKiller");
                }
            }
        }
        // Runs after both sweeps; a wiped side sets VICTORY or LOSS, which the next Update acts
        // on.
        CheckIfGameShouldEnd();
        return FallenAmount;
    }

    /// <summary>
    /// Waits and then replays the attack as phase 2. The guard allows one pending replay; a call
    /// made while one is waiting ends at once.
    /// </summary>
    IEnumerator AttackDelay(AttackDetails attackdetails, float duration = 0.3f)
    {
        if(attackdelayactive)
        {
            yield break;
        }
        attackdelayactive = true;
        yield return new WaitForSeconds(duration);
        HandleAttack(attackdetails, 2);
        attackdelayactive = false;
    }

    /// <summary>
    /// Rolls the target's DodgeChance as a percent. On a dodge it logs, plays the plain or magic
    /// dodge effect and gives back HandleAttack's task token, which is why the caller returns
    /// immediately when this is true.
    /// </summary>
    bool CheckDodge(EnemyBattler Char, bool IsNormal = true)
    {
        string TempMessage = "";
        int dodge = Char.ThisCharacter.DodgeChance.GetValue();
        if (!Char.AI && dodge > 0)
        {
            // Player units with any dodge at all get 5 more points: 10 becomes 15, while 0 stays
            // 0.
            dodge += 5;
        }
        if (CheckRandom(dodge))
        {

            TempMessage = LocalizationManager.GetTranslation("LOG/LOG_dodge");
            TempMessage = TempMessage.Replace("<CHAR>", Char.ThisCharacter.Charname);

            CombatLog.instance.WriteLog(TempMessage);
            if (IsNormal)
            {
                AudioManager.instance.AudioEffect("Dodge");
                StartCoroutine(Char.GotHit("Dodge"));
            }
            else
            {
                AudioManager.instance.AudioEffect("DodgeMagic");
                StartCoroutine(Char.GotHit("DodgeMagic"));
            }
            TurnHasRemainingTasks.Remove(1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rolls the attacker's CritChance as a percent; on success it logs the crit and starts the
    /// Crit effect, and the caller then schedules phase 2.
    /// </summary>
    bool CheckCrit(EnemyBattler Char)
    {
        if (CheckRandom(Char.ThisCharacter.CritChance.GetValue()))
        {
            string TempMessage = LocalizationManager.GetTranslation("LOG/LOG_crit");

            CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + "</color>");
            
            StartCoroutine(Char.PlayEffect("Crit"));
            return true;
        }
        return false;
    }

    /// <summary>
    /// True on a KnockbackChance percent roll, or every time for AI-controlled units while the
    /// ChallengeBurlyEnemies setting is on; both cases log a knockback line.
    /// </summary>
    bool CheckKnockback(CharacterTemplate Char)
    {
        if (CheckRandom(Char.KnockbackChance.GetValue()) || (GlobalVariables.instance.ChallengeBurlyEnemies && Char.BattleUnit.AI))
        {
            string TempMessage = LocalizationManager.GetTranslation("LOG/LOG_knockback");
            CombatLog.instance.WriteLog("<color=#FF8500>" + TempMessage + "</color>");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes stains in the square of side 2 × Range + 1 around the unit, its own tile included,
    /// and returns how many tiles had one; each tile counts once whatever its size, so Range 1
    /// checks 9 tiles and returns 0 to 9.
    /// </summary>
    private int ConsumeBlood(int Range, Vector3 UnitPosition)
    {
        if (Mathf.CeilToInt(UnitPosition.x) - 0.5f != UnitPosition.x || Mathf.CeilToInt(UnitPosition.y) - 0.5f != UnitPosition.y)
        {
            Debug.LogError("BP (ConsumeBlood): ATTACKER IN UNAUTHORIZED POSITION. OLD: " + UnitPosition.x + ":" + UnitPosition.y);
            // An off-center position is moved to ceil(x) - 0.5 on each axis (3.2 becomes 3.5) with
            // z set to 0, so the checked positions line up with stain keys.
            UnitPosition = new Vector3(Mathf.CeilToInt(UnitPosition.x) - 0.5f, Mathf.CeilToInt(UnitPosition.y) - 0.5f, 0);
            Debug.Log("Corrected position: " + UnitPosition.x + ":" + UnitPosition.y);
        }
        int BloodConsumeCount = 0;
        Vector3 CheckLocation;
        for (int x = 0 - Range; x <= Range; x++)
        {
            for (int y = 0 - Range; y <= Range; y++)
            {
                CheckLocation = UnitPosition + new Vector3(x, y, 0);
                if (BloodBigLocations.ContainsKey(CheckLocation))
                {
                    Destroy(BloodBigLocations[CheckLocation]);
                    BloodBigLocations.Remove(CheckLocation);
                    BloodConsumeCount++;
                }
                else if (BloodMediumLocations.ContainsKey(CheckLocation))
                {
                    Destroy(BloodMediumLocations[CheckLocation]);
                    BloodMediumLocations.Remove(CheckLocation);
                    BloodConsumeCount++;
                }
                else if (BloodSmallLocations.ContainsKey(CheckLocation))
                {
                    Destroy(BloodSmallLocations[CheckLocation]);
                    BloodSmallLocations.Remove(CheckLocation);
                    BloodConsumeCount++;
                }
            }
        }
        return BloodConsumeCount;
    }

    /// <summary>
    /// Counts GameObjects still carrying a living tag in the scene. Enemies are tested first, so if
    /// both sides are empty at once the result is VICTORY, and once GameIsOver is set nothing more
    /// is reported.
    /// </summary>
    bool CheckIfGameShouldEnd()
    {
        if (GameObject.FindGameObjectsWithTag("Enemy").Length == 0 && !GameIsOver)
        {
            battleStates = PerformAction.VICTORY;
            return true;
        }
        if (GameObject.FindGameObjectsWithTag("Hero").Length == 0 && !GameIsOver)
        {
            battleStates = PerformAction.LOSS;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spawns both teams from ProgressManager, tags and names each unit, builds its bar and sets
    /// its starting HP and MP; heroes are player-controlled and enemies get an AI module.
    /// </summary>
    private void PrepareBoard()
    {
        EnemyTeamNamePanel.SetText(ProgressManager.instance.EnemyTeamName);
        HeroTeamNamePanel.SetText(ProgressManager.instance.HeroTeamName);
        int Column = 0;
        foreach (CharacterTemplate HT in ProgressManager.instance.Team)
        {
            if (HT != null)
            {
                // Heroes line up on row y = -9.5 from x = -24.5. Column also advances for empty
                // slots, so team slot 3 always spawns at x = -21.5.
                NewCharacter = Instantiate(Characterprefab, new Vector3(-24.5f + Column, -9.5f, 0), Quaternion.identity);
                NewCharacter.tag = "Hero";
                NewCharacter.GetComponent<EnemyBattler>().ThisCharacter = HT;
                NewCharacter.GetComponent<EnemyBattler>().Controller = EnemyBattler.UnitController.Player;
                NewCharacter.name = HT.Charname;
                if (HT.Boss)
                {
                    MakeThisCharacterBoss(NewCharacter.GetComponent<SpriteRenderer>());
                }
                CreateBars(HT);
                // Starting HP shrinks by 10 percent per injury: 3 injuries and 50 max HP give 35.
                // MP starts full and never below 0.
                HT.CurrentHP = Mathf.RoundToInt(((10 - HT.InjuryCount) / 10f) * HT.HP.GetValue());
                HT.CurrentMP = Mathf.Clamp(HT.MP.GetValue(), 0, int.MaxValue);
                NewCharacter.GetComponent<EnemyBattler>().UpdateBar();
            }
            Column++;
        }

        Column = 0;
        foreach (CharacterTemplate ET in ProgressManager.instance.EnemyTeam)
        {
                // Enemies line up on row y = -0.5 with their own column count, which starts again
                // at 0.
                NewCharacter = Instantiate(Characterprefab, new Vector3(-24.5f + Column, -0.5f, 0), Quaternion.identity);
                NewCharacter.tag = "Enemy";
                NewCharacter.GetComponent<EnemyBattler>().ThisCharacter = ET;
                NewCharacter.GetComponent<EnemyBattler>().Controller = EnemyBattler.UnitController.AI;
                // The AIModule is linked both ways and initialized with the current difficulty.
                // Heroes never get one, which is what the null AI checks elsewhere rely on.
                NewCharacter.gameObject.AddComponent<AIModule>();
                NewCharacter.GetComponent<EnemyBattler>().AI = NewCharacter.GetComponent<AIModule>();
                NewCharacter.GetComponent<AIModule>().Unit = NewCharacter.GetComponent<EnemyBattler>();
                NewCharacter.GetComponent<AIModule>().InitializeAI(ChangingVariables.instance.EnemyDifficulty, true);
                NewCharacter.name = ET.Charname;
                if (ET.Boss)
                {
                    MakeThisCharacterBoss(NewCharacter.GetComponent<SpriteRenderer>());
                }
                CreateBars(ET);
                Column++;
                ET.CurrentHP = Mathf.RoundToInt(((10 - ET.InjuryCount) / 10f) * ET.HP.GetValue());
                ET.CurrentMP = Mathf.Clamp(ET.MP.GetValue(), 0, int.MaxValue);
                NewCharacter.GetComponent<EnemyBattler>().UpdateBar();
        }
        // The audience is built from ProgressManager's excitement value once both teams are
        // placed.
        AudienceManager.instance.CreateAudience(ProgressManager.instance.CalculateAudienceExcitedness());
    }

    /// <summary>
    /// Builds the side-panel bar for the unit spawned last (NewCharacter), links battler, character
    /// and bar to one another, and colors it by team and rarity. It has to be called right after
    /// that unit is instantiated and tagged.
    /// </summary>
    private void CreateBars(CharacterTemplate TeamMember)
    {
        GameObject NewBar = Instantiate(CharacterBattleBarprefab);
        EnemyBattler Battler = NewCharacter.GetComponent<EnemyBattler>();
        TeamMember.BattleUnit = Battler;
        Battler.CharacterBattleBar = NewBar.GetComponent<BattleCharacterBar>();
        Battler.CharacterBattleBar.CharacterController = Battler;
        Battler.CharacterBattleBar.Character = TeamMember;
        Battler.CharacterBattleBar.CharTooltippable.Character = Battler.ThisCharacter;
        switch (TeamMember.characterRarity)
        {
            case Rarity.Legendary:
                Battler.CharacterBattleBar.PortraitBorder.sprite = UIManager.instance.BorderLegendary;
                break;
            case Rarity.Epic:
                Battler.CharacterBattleBar.PortraitBorder.sprite = UIManager.instance.BorderEpic;
                break;
            case Rarity.Rare:
                Battler.CharacterBattleBar.PortraitBorder.sprite = UIManager.instance.BorderRare;
                break;
            case Rarity.Uncommon:
                Battler.CharacterBattleBar.PortraitBorder.sprite = UIManager.instance.BorderUncommon;
                break;
            case Rarity.Common:
                Battler.CharacterBattleBar.PortraitBorder.sprite = UIManager.instance.BorderCommon;
                break;
            default:
                break;
        }
        // The animator's Race parameter takes the enum's integer value.
        Battler.Animator.SetInteger("Race", (int)TeamMember.Race);

        NewBar.name = TeamMember.Charname + "Bar";
        Battler.CharacterBattleBar.CharacterName.text = TeamMember.Charname;
        Battler.CharacterBattleBar.Portrait.sprite = TeamMember.Portrait;
        // The tag set in PrepareBoard picks the panel: Enemy goes to EnemyPanel with red tones and
        // anything else to HeroPanel with green tones.
        if (NewCharacter.tag == "Enemy")
        {
            NewBar.transform.SetParent(EnemyPanel, false);
            NewBar.transform.Find("Background").GetComponent<Image>().color = new Color32(215, 84, 84, 255);
            Battler.transform.Find("TeamIndicator").gameObject.GetComponent<SpriteRenderer>().color = new Color32(255, 0, 0, 230);
        }
        else
        {
            NewBar.transform.SetParent(HeroPanel, false);
            // Subtracting 2 from the hero portrait's x scale mirrors it when that scale was 1,
            // since it becomes -1.
            NewBar.transform.Find("PortraitPicture").transform.localScale += new Vector3(-2f, 0, 0);
            NewBar.transform.Find("Background").GetComponent<Image>().color = new Color32(108, 226, 108, 255);
            Battler.transform.Find("TeamIndicator").gameObject.GetComponent<SpriteRenderer>().color = new Color32(0, 200, 0, 230);
        }
    }

    /// <summary>
    /// Returns the first unit in TurnOrder standing at this position, or null. Fallen units have
    /// already left TurnOrder, so they never block a tile.
    /// </summary>
    public GameObject IsTileOccupied(Vector3 position)
    {
        foreach (EnemyBattler EB in TurnOrder)
        {
            if (EB.transform.position == position)
            {
                return EB.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Bosses get a reddish tint on their sprite; nothing else changes.
    /// </summary>
    public void MakeThisCharacterBoss(SpriteRenderer Character)
    {
        Character.GetComponent<SpriteRenderer>().color = new Color32(255, 120, 120, 255);
    }

    /// <summary>
    /// Opens the chest and spawns RewardAmount reward slots, with one reward category rolled for
    /// the whole set.
    /// </summary>
    public void CreateRewards()
    {
        Destroy(RewardChest);
        AudioManager.instance.AudioEffect("Treasure");
        RewardScreen.gameObject.SetActive(true);
        // A roll from 0 to 99 is compared against stacked chances. With character 10, equipment 30
        // and item 30, a roll of 90 or more gives a character if the roster has room, 60 or more
        // equipment, 30 or more an item if the inventory has room, and anything else type 4. A
        // full roster or inventory lets the roll fall through to the next check.
        int RewardType = UnityEngine.Random.Range(0, 100);

        if(RewardType >= 100 - GlobalVariables.instance.rewardCharacterChance && RosterManager.instance.IsThereRoom())
        {
            RewardType = 1;
        }
        else if(RewardType >= 100 - GlobalVariables.instance.rewardCharacterChance - GlobalVariables.instance.rewardEquipmentChance && InventoryManager.instance.IsThereRoom(1))
        {
            RewardType = 2;
        }
        else if (RewardType >= 100 - GlobalVariables.instance.rewardCharacterChance - GlobalVariables.instance.rewardEquipmentChance - GlobalVariables.instance.rewardItemChance && InventoryManager.instance.IsThereRoom(1))
        {
            RewardType = 3;
        }
        else
        {
            RewardType = 4;
        }

        int BaseRarity = 0;
        if(GlobalVariables.instance.SameRarityBattleRewards)
        {
            // Base rarity rises by one per 20 audience members, counting 2 extra: an audience of
            // 38 gives 1 + 40/20 = 3. Without SameRarityBattleRewards it stays 0.
            BaseRarity = 1 + ((AudienceManager.instance.AudienceCount + 2) / 20);
        }

        for (int Spawn = 0; Spawn < RewardAmount; Spawn++)
        {
            GameObject NewReward = Instantiate(RewardSlot);
            NewReward.transform.SetParent(RewardPanel, false);
            // Slots sit 170 units apart starting at -170, so three rewards land at -170, 0 and
            // 170.
            NewReward.transform.localPosition = new Vector2(-170 + (Spawn * 170), 0);
            // With GroupBattleRewards each slot gets the shared rolled type; otherwise 0 is
            // passed.
            if (GlobalVariables.instance.GroupBattleRewards)
            {
                NewReward.GetComponent<RewardButton>().InitializeReward(AudienceManager.instance.AudienceCount, BaseRarity, RewardType);
            }
            else
            {
                NewReward.GetComponent<RewardButton>().InitializeReward(AudienceManager.instance.AudienceCount, BaseRarity, 0);
            }
            SpawnedRewards.Add(NewReward.GetComponent<RewardButton>());
        }
        Debug.Log("Rewards spawned");
    }

    /// <summary>
    /// Marks the pick, fades every other offered reward over 5 seconds and then moves to GAMEEND
    /// after a short delay.
    /// </summary>
    public void RewardPicked(RewardButton ChosenReward)
    {
        EndRewardPicked = true;
        SpawnedRewards.Remove(ChosenReward);
        AudioManager.instance.AudioEffect("TreasureChosen");
        UIManager.instance.CloseAllTooltips(3);
        foreach(RewardButton RB in SpawnedRewards)
        {
            StartCoroutine(RB.FadeThis(5f));
        }

        StartCoroutine(ShortDelayBetweenEnd());
        Debug.Log("Reward picked");
    }

    /// <summary>
    /// Leaves without a reward by going straight to GAMEEND.
    /// </summary>
    public void SkipReward()
    {
        AudioManager.instance.AudioEffect("ButtonClick");
        battleStates = PerformAction.GAMEEND;
    }

    /// <summary>
    /// Ends the battle right away through the GAMEEND state.
    /// </summary>
    public void EndBattle()
    {
        battleStates = PerformAction.GAMEEND;
    }

    /// <summary>
    /// Sets GAMEEND a quarter second later; the guard stops a second pick from starting another
    /// countdown.
    /// </summary>
    public IEnumerator ShortDelayBetweenEnd()
    {
        if(EndDelayStarted)
        {
            yield break;
        }
        EndDelayStarted = true;
        yield return new WaitForSeconds(0.25f);
        battleStates = PerformAction.GAMEEND;
    }

    /// <summary>
    /// Makes all nine arrow buttons non-interactive; their tints are left as they were.
    /// </summary>
    public void DisableArrowButtons()
    {
        ButtonArrowNW.GetComponent<Button>().interactable = false;
        ButtonArrowN.GetComponent<Button>().interactable = false;
        ButtonArrowNE.GetComponent<Button>().interactable = false;
        ButtonArrowW.GetComponent<Button>().interactable = false;
        ButtonArrowE.GetComponent<Button>().interactable = false;
        ButtonArrowSW.GetComponent<Button>().interactable = false;
        ButtonArrowS.GetComponent<Button>().interactable = false;
        ButtonArrowSE.GetComponent<Button>().interactable = false;
        ButtonArrowPass.GetComponent<Button>().interactable = false;
    }

    public void EnableArrowButtons()
    {
        ButtonArrowNW.GetComponent<Button>().interactable = true;
        ButtonArrowN.GetComponent<Button>().interactable = true;
        ButtonArrowNE.GetComponent<Button>().interactable = true;
        ButtonArrowW.GetComponent<Button>().interactable = true;
        ButtonArrowE.GetComponent<Button>().interactable = true;
        ButtonArrowSW.GetComponent<Button>().interactable = true;
        ButtonArrowS.GetComponent<Button>().interactable = true;
        ButtonArrowSE.GetComponent<Button>().interactable = true;
        ButtonArrowPass.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Greys every arrow icon without changing whether the buttons can be clicked.
    /// </summary>
    public void BlockArrows()
    {
        ButtonArrowNW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowN.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowNE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowSW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowS.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowSE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        ButtonArrowPass.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
    }

    /// <summary>
    /// Rebuilds the blocked-direction lists and arrow tints for the current unit. It returns at
    /// once for AI characters, so their moves never touch the lists.
    /// </summary>
    public void CheckArrows()
    {
        // For an AI character the lists keep whatever the last player turn left in them.
        if (CurrentCharacter.ThisCharacter.AIChar)
        {
            return;
        }
        DirectionBlockedByWall.Clear();
        DirectionBlockedByEnemy.Clear();

        // Every arrow is reset to full white before the eight neighbours are checked again.
        ButtonArrowNW.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowN.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowNE.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowW.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowE.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowSW.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowS.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowSE.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ButtonArrowPass.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);

        Vector3 Location = CurrentCharacter.transform.position;

        // Each of the eight neighbours gets two checks in turn: a wall tile greys it, then an
        // occupant either greys it too (same tag, recorded as a wall) or tints it red (other tag,
        // recorded as an enemy).
        Vector3 BlockCheck = Location + Vector3.up + Vector3.left;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("NW");
            ButtonArrowNW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        // IsTileOccupied only looks at living units, so a fallen unit's tile stays open.
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowNW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("NW");
            }
            else
            {
                ButtonArrowNW.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("NW");
            }
        }

        BlockCheck = Location + Vector3.up;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("N");
            ButtonArrowN.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowN.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("N");
            }
            else
            {
                ButtonArrowN.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("N");
            }
        }

        BlockCheck = Location + Vector3.up + Vector3.right;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("NE");
            ButtonArrowNE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowNE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("NE");
            }
            else
            {
                ButtonArrowNE.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("NE");
            }
        }

        BlockCheck = Location + Vector3.left;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("W");
            ButtonArrowW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("W");
            }
            else
            {
                ButtonArrowW.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("W");
            }
        }

        BlockCheck = Location + Vector3.right;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("E");
            ButtonArrowE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("E");
            }
            else
            {
                ButtonArrowE.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("E");
            }
        }

        BlockCheck = Location + Vector3.down + Vector3.left;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("SW");
            ButtonArrowSW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowSW.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("SW");
            }
            else
            {
                ButtonArrowSW.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("SW");
            }
        }

        BlockCheck = Location + Vector3.down;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("S");
            ButtonArrowS.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowS.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("S");
            }
            else
            {
                ButtonArrowS.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("S");
            }
        }

        BlockCheck = Location + Vector3.down + Vector3.right;
        if (tileWorldLocations.Contains(BlockCheck))
        {
            DirectionBlockedByWall.Add("SE");
            ButtonArrowSE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
        }
        OccupiedOrNot = IsTileOccupied(BlockCheck);
        if (OccupiedOrNot != null)
        {
            if (OccupiedOrNot.tag == CurrentCharacter.tag)
            {
                ButtonArrowSE.GetChild(0).GetComponent<Image>().color = new Color32(110, 110, 110, 60);
                DirectionBlockedByWall.Add("SE");
            }
            else
            {
                ButtonArrowSE.GetChild(0).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                DirectionBlockedByEnemy.Add("SE");
            }
        }
    }

    /// <summary>
    /// Handler for the NW arrow; the other direction handlers follow the same pattern. Presses are
    /// ignored during the button cooldown, while the unit's ActionCooldown is on, or when the
    /// current unit is AI-controlled. It relies on the lists CheckArrows built for the current
    /// position.
    /// </summary>
    public void ArrowNW()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.up + Vector3.left;
        // The enemy list is tested first, so a red direction always becomes a melee attack on the
        // unit there; otherwise the unit tries to move unless the direction is walled.
        if (DirectionBlockedByEnemy.Contains("NW"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if(!DirectionBlockedByWall.Contains("NW"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    public void ArrowN()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.up;
        if (DirectionBlockedByEnemy.Contains("N"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if (!DirectionBlockedByWall.Contains("N"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    public void ArrowNE()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.up + Vector3.right;
        if (DirectionBlockedByEnemy.Contains("NE"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if (!DirectionBlockedByWall.Contains("NE"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    public void ArrowW()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.left;
        if (DirectionBlockedByEnemy.Contains("W"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if (!DirectionBlockedByWall.Contains("W"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    /// <summary>
    /// Passing checks only the button cooldown and AI control, so a unit can pass while its
    /// ActionCooldown is running.
    /// </summary>
    public void ArrowPass()
    {
        if (ButtonCooldownOn)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        CurrentCharacter.PassTurn();
    }

    public void ArrowE()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.right;
        if (DirectionBlockedByEnemy.Contains("E"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if (!DirectionBlockedByWall.Contains("E"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    public void ArrowSW()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.down + Vector3.left;
        if (DirectionBlockedByEnemy.Contains("SW"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if (!DirectionBlockedByWall.Contains("SW"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    public void ArrowS()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.down;
        if (DirectionBlockedByEnemy.Contains("S"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if (!DirectionBlockedByWall.Contains("S"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    public void ArrowSE()
    {
        if (ButtonCooldownOn || CurrentCharacter.ActionCooldown)
        {
            return;
        }
        if (CurrentCharacter.GetComponent<EnemyBattler>().Controller == EnemyBattler.UnitController.AI)
        {
            return;
        }
        StartCoroutine(ArrowButtonCooldown());
        Vector3 Target = CurrentCharacter.transform.position + Vector3.down + Vector3.right;
        if (DirectionBlockedByEnemy.Contains("SE"))
        {
            CurrentCharacter.MeleeAttack(IsTileOccupied(Target));
        }
        else
        {
            if (!DirectionBlockedByWall.Contains("SE"))
            {
                CurrentCharacter.TryToMove(CurrentCharacter.transform.position, Target);
            }
        }
    }

    /// <summary>
    /// Blocks arrow presses for ButtonCooldownDuration (0.25 s); a start while the block is on
    /// returns at once, so the timer is never extended.
    /// </summary>
    IEnumerator ArrowButtonCooldown()
    {
        if (ButtonCooldownOn)
        {
            yield break;
        }
        ButtonCooldownOn = true;
        yield return new WaitForSeconds(ButtonCooldownDuration);
        ButtonCooldownOn = false;
    }

    /// <summary>
    /// Counts the given side's battlers whose tag is not the dead tag, so units never tagged dead
    /// count as alive.
    /// </summary>
    public int HowManyAlive(bool Hero)
    {
        int Count = 0;

        if (Hero)
        {
            foreach (EnemyBattler EB in HerosInBattle)
            {
                if (EB.gameObject.tag != "DeadHero")
                {
                    Count++;
                }
            }
        }
        else
        {
            foreach (EnemyBattler EB in EnemiesInBattle)
            {
                if (EB.gameObject.tag != "DeadEnemy")
                {
                    Count++;
                }
            }
        }

        return Count;
    }

    /// <summary>
    /// Marks the desire as met, shows the congratulation message and hides the marker when no
    /// demand is active either; ShowEndStats later turns Completed into bonus gold.
    /// </summary>
    public void CompleteDesire()
    {
        ProgressManager.instance.EmpDesire = "Completed";
        UIManager.instance.ShowCongratulationMessage(LocalizationManager.GetTranslation("Z.ADDITIONAL/Z.ADDITIONAL_desire_complete"), 0.5f);
        AreThereDesiresOrDemands();
    }

    /// <summary>
    /// Runs once at either end of the match: stops music and input, clears skills and tooltips,
    /// parks units and strips hero buffs, then applies injuries and permanent deaths.
    /// </summary>
    private void GameEndActivitiesBeforeStats()
    {
        AudioManager.instance.FadeOutMusic();
        DisableArrowButtons();
        SkillController.instance.ClearSkills();
        UIManager.instance.CloseAllTooltips(3);

        // Each unit still in TurnOrder is set to WAIT; CurrentCharacter is left pointing at the
        // last of them.
        foreach (EnemyBattler EB in TurnOrder)
        {
            CurrentCharacter = EB;
            CurrentCharacter.CharacterState = EnemyBattler.CharacterStates.WAIT;
        }

        int StandingHeroCount = 0;
        EnemyBattler StandingHero = null;

        // Buffs are removed from every hero, fallen ones included, while the loop counts the
        // heroes still tagged Hero.
        foreach (EnemyBattler HIB in HerosInBattle)
        {
            HIB.RemoveAllBuffs();
            if (HIB.tag == "Hero")
            {
                StandingHeroCount++;
                StandingHero = HIB;
            }
        }
        // Winning with exactly one hero standing at exactly 1 HP unlocks an achievement.
        if (StandingHeroCount == 1 && StandingHero != null && StandingHero.ThisCharacter != null)
        {
            if(StandingHero.ThisCharacter.CurrentHP == 1)
            SteamAchievements.instance.UnlockSteamAchievement("ACH_1unit1hpWin");
        }

        

        CasualEndActivities();
    }

    /// <summary>
    /// Injures every hero that fell this battle and then permanently removes any hero whose
    /// injuries went above 10.
    /// </summary>
    private void CasualEndActivities()
    {
        //Calculate injuries
        foreach (EnemyBattler EB in HerosInBattle)
        {
            // Only heroes that are DYING or DEAD receive injuries here.
            if (EB.CharacterState == EnemyBattler.CharacterStates.DEAD || EB.CharacterState == EnemyBattler.CharacterStates.DYING)
            {
                int InjuryToAdd = 0;
                switch (EB.DeathType)
                {
                    case EnemyBattler.DeathState.KNOCKOUT:
                        InjuryToAdd = 2;
                        break;
                    case EnemyBattler.DeathState.COMA:
                        InjuryToAdd = 4;
                        break;
                    case EnemyBattler.DeathState.MORTAL:
                        InjuryToAdd = 6;
                        break;
                }

                // Injuries by death type are 2, 4 or 6; SevereInjuries 1 doubles them.
                if(ChangingVariables.instance.SevereInjuries == 1)
                {
                    InjuryToAdd *= 2;
                }

                //Instant perma death
                if (ChangingVariables.instance.SevereInjuries == 2 || GlobalVariables.instance.ChallengeDeadIsDead)
                {
                    // SevereInjuries 2 or the ChallengeDeadIsDead setting gives 20, which with the
                    // extra point below is always above the limit of 10.
                    InjuryToAdd = 20;
                }

                //Add one to every injury for cushion
                InjuryToAdd++;

                // Each Healthy perk takes one away and each Heroic or Zealous perk adds two: a
                // COMA with SevereInjuries 1 gives 8, plus the cushion 9, and a Heroic perk makes
                // it 11.
                foreach (Perk P in EB.ThisCharacter.CharacterPerks)
                {
                    if (P.name == "Healthy")
                    {
                        InjuryToAdd--;
                    }
                    if (P.name == "Heroic" || P.name == "Zealous")
                    {
                        InjuryToAdd += 2;
                    }
                }

                EB.ThisCharacter.InjuryCount += InjuryToAdd;
            }
        }

        //Determine deaths
        foreach (EnemyBattler EB in HerosInBattle)
        {
            // The limit covers every hero's total InjuryCount, including injuries from earlier
            // battles and demand penalties; above 10 the character is permanently killed.
            if (EB.ThisCharacter.InjuryCount > 10)
            {
                HerosThatDiedThisBattle.Add(EB.ThisCharacter);
                ProgressManager.instance.PermanentlyKillUnit(EB.ThisCharacter);
                if (GlobalVariables.instance.ChallengeNoDeaths)
                {
                    // With ChallengeNoDeaths, any permanent death sets the progression losses to
                    // their maximum.
                    ProgressManager.instance.ProgressionLevelLosses = ProgressManager.instance.ProgressionLevelMaxLosses;
                }
            }
        }
    }

    /// <summary>
    /// Works out gold, bonus and stat gains, fills the victory or defeat screen, lists permanent
    /// deaths and fades the panel in.
    /// </summary>
    private void ShowEndStats(bool VictoryOrNot)
    {
        float BuffMultiplier=1;
        foreach (EnemyBattler HB in HerosInBattle)
        {
            foreach (Perk P in HB.ThisCharacter.CharacterPerks)
            {
                if (P.name == "Greedy")
                {
                    BuffMultiplier += 0.1f;
                }
            }
        }

        // Each Greedy perk on any hero, fallen or not, adds 10 percent. With an audience of 20, a
        // roll of 15 (the int range is 10 to 29) and one Greedy perk: (70 + 15) × 1.1 = 93.5,
        // which rounds to 94.
        int GoldReward = Mathf.RoundToInt((3.5f * AudienceManager.instance.AudienceCount + Random.Range(10, 30)) * BuffMultiplier);

        if (VictoryOrNot)
        {
            Debug.Log("Won battle");
            AudioManager.instance.AudioEffect("Win");
            // A championship win shows the town button instead of the reward chest.
            if (!ChampionshipMatch)
            {
                RewardChest.SetActive(true);
            }
            else
            {
                LossToTownButton.gameObject.SetActive(true);
            }
            EndGoldGain.GetComponent<TextMeshProUGUI>().SetText(GoldReward.ToString());
            if (ProgressManager.instance.EmpDesire == "Completed")
            {

                // The desire bonus is 30 percent of the gold, with the Greedy multiplier applied a
                // second time: 94 × 0.3 × 1.1 gives 31.
                BonusGold = Mathf.RoundToInt(GoldReward * 0.3f * BuffMultiplier);
                BonusGoldText.SetText("+" + BonusGold.ToString());
                BonusGoldCanvas.gameObject.SetActive(true);
                BonusGoldCanvas.alpha = 1;
                if(ProgressManager.instance.EmpDemand != "" && ProgressManager.instance.EmpDemand != "NODEMAND")
                {
                    SteamAchievements.instance.UnlockSteamAchievement("ACH_DesireDemandCompleted");
                }
            }
            else
            {
                BonusGold = 0;
            }

            ProgressManager.instance.ChangeGold(GoldReward + BonusGold);

            WinOrLossText.GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_victory");

            foreach (EnemyBattler HIB in HerosInBattle)
            {
                // Only battlers whose character is still in the ProgressManager team gain stats,
                // and only standing heroes unless StatgainForDead is set.
                if (ProgressManager.instance.Team.Contains(HIB.ThisCharacter))
                {
                    if (GlobalVariables.instance.StatgainForDead || HIB.gameObject.tag == "Hero")
                    {
                        //Find out if character has savant perk
                        bool Hassavant = false;
                        foreach (Perk P in HIB.ThisCharacter.CharacterPerks)
                        {
                            if (P.name == "Savant")
                            {
                                Hassavant = true;
                            }
                        }

                        CharacterTemplate TempChar = HIB.ThisCharacter;

                        GameObject TextLine = Instantiate(StatGainTextPrefab);

                        string mystat;
                        if (Hassavant)
                        {
                            // A Savant perk makes the displayed gain +2 instead of +1 for one
                            // random stat; secondary stats are recalculated after the gain.
                            mystat = TempChar.GainRandomStat(2, 9);
                            TextLine.GetComponent<TextMeshProUGUI>().SetText(TempChar.Charname + " " + mystat + " +2");
                        }
                        else
                        {
                            mystat = TempChar.GainRandomStat(1, 9);
                            TextLine.GetComponent<TextMeshProUGUI>().SetText(TempChar.Charname + " " + mystat + " +1");
                        }

                        TextLine.transform.SetParent(SkillGainPanel, false);
                        TempChar.UpdateSecondaryStats();
                    }
                }
            }
        }
        else
        {
            Debug.Log("Lost battle");
            AudioManager.instance.AudioEffect("Lose");
            WinOrLossText.GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_defeat");
            LossToTownButton.gameObject.SetActive(true);
            // Losing halves the gold with integer division, so 93 becomes 46, and the desire bonus
            // is then 30 percent of the halved amount.
            GoldReward = Mathf.RoundToInt(GoldReward / 2);
            EndGoldGain.GetComponent<TextMeshProUGUI>().SetText(GoldReward.ToString());
            if (ProgressManager.instance.EmpDesire == "Completed")
            {
                BonusGold = Mathf.RoundToInt(GoldReward * 0.3f * BuffMultiplier);
                BonusGoldText.SetText("+" + BonusGold.ToString());
                BonusGoldCanvas.gameObject.SetActive(true);
                BonusGoldCanvas.alpha = 1;
            }
            else
            {
                BonusGold = 0;
            }

            ProgressManager.instance.ChangeGold(GoldReward + BonusGold);
        }

        string TempHeroName = "";
        //Show perma deaths
        foreach (CharacterTemplate CT in HerosThatDiedThisBattle)
        {
            // One red line per permanently killed hero, built from the localized text with the
            // name swapped in.
            GameObject TextLine = Instantiate(StatGainTextPrefab);
            TempHeroName = LocalizationManager.GetTranslation("TOOLTIP/TOOLTIP_punishdead");
            TempHeroName = TempHeroName.Replace("<CHAR>", CT.Charname);

            TextLine.GetComponent<TextMeshProUGUI>().SetText(TempHeroName);
            TextLine.GetComponent<TextMeshProUGUI>().color = new Color32(255, 0, 0, 255);
            TextLine.transform.SetParent(SkillGainPanel, false);
        }

        // Fading in is skipped if another fade or the intro is still holding the shared guard.
        StartCoroutine(FadeInEndStatPanel());
    }

    /// <summary>
    /// Watchdog: after one second, if the given unit is still CurrentCharacter, every pending token
    /// is dropped so TURNEND can move on. Only one watchdog runs at a time.
    /// </summary>
    public IEnumerator TurnEndDebugTimer(EnemyBattler CharacterWithAnimationsRemaining)
    {
        if(TurnEndDebugTimerStarted)
        {
            yield break;
        }
        TurnEndDebugTimerStarted = true;
        yield return new WaitForSeconds(1f);

        // If the turn has already passed to someone else, the tokens are left alone.
        if(CharacterWithAnimationsRemaining == CurrentCharacter)
        {
            TurnHasRemainingTasks.Clear();
            Debug.Log("TurnEndDebugTimer: Cleared remaining tasks");
        }
        TurnEndDebugTimerStarted = false;
    }

    /// <summary>
    /// Shows the end panel, waits a second and raises its alpha by twice the frame time until it
    /// reaches 1, about half a second, before making it interactive.
    /// </summary>
    public IEnumerator FadeInEndStatPanel()
    {
        if (fadestarted)
        {
            yield break;
        }
        fadestarted = true;
        EndStatScreenCanvas.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);

        // The loop stops once alpha reaches 1, so the last frame can step past 1 and CanvasGroup
        // clamps it.
        while (EndStatScreenCanvas.alpha < 1)
        {
            EndStatScreenCanvas.alpha += Time.deltaTime * 2;
            yield return null;
        }
        EndStatScreenCanvas.interactable = true;
        fadestarted = false;
    }

    /// <summary>
    /// Intro sequence, then the first turn. Unless the profile skips the intro, it fades in the
    /// start screen, the team names, VS and the initiative team one after another with pauses. It
    /// then shows the fight text, fades the start screen out, freezes the units' animators and
    /// either opens a taunt chat or sets TURNSTART directly before starting the battle music.
    /// </summary>
    public IEnumerator StartActivities()
    {
        if (fadestarted)
        {
            yield break;
        }
        fadestarted = true;

        if (!ProfileManager.instance.SkipBattleIntro)
        {
            StartCoroutine(AudienceManager.instance.Cheer(10));
            // Alpha grows by twice the frame time, so this fade takes about half a second; the
            // later fades use three times, about a third of a second.
            while (StartScreenCanvas.alpha < 1)
            {
                StartScreenCanvas.alpha += Time.deltaTime * 2;
                yield return null;
            }
            StartScreenCanvas.interactable = true;
            TeamAText.SetText("<color=#64E632>" + ProgressManager.instance.HeroTeamName + "</color>");
            TeamBText.SetText("<color=#FF4040>" + ProgressManager.instance.EnemyTeamName + "</color>");
            // The initiative line names whichever team won the coin flip in Start, in that team's
            // color.
            if (EnemyStarts)
            {
                InitiativeText.SetText(LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_initiative").Replace("<TEAM>", "<color=#FF4040>" + ProgressManager.instance.EnemyTeamName + "</color>"));
            }
            else
            {
                InitiativeText.SetText(LocalizationManager.GetTranslation("UI.BATTLE/UI.BATTLE_initiative").Replace("<TEAM>", "<color=#64E632>" + ProgressManager.instance.HeroTeamName + "</color>"));
            }
            yield return new WaitForSeconds(1f);
            while (StartScreenTeamACanvas.alpha < 1)
            {
                StartScreenTeamACanvas.alpha += Time.deltaTime * 3;
                yield return null;
            }
            yield return new WaitForSeconds(1f);

            AudioManager.instance.AudioEffect("BattleStart");
            while (StartScreenVSCanvas.alpha < 1)
            {
                StartScreenVSCanvas.alpha += Time.deltaTime * 3;
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            while (StartScreenTeamBCanvas.alpha < 1)
            {
                StartScreenTeamBCanvas.alpha += Time.deltaTime * 3;
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            if (EnemyStarts)
            {
                TurnStartAnimation.SetTrigger("Red");
            }
            else
            {
                TurnStartAnimation.SetTrigger("Green");
            }

            // The initiative orb shows at full alpha at once, right after the red or green turn
            // animation is triggered.
            InitiativeOrb.alpha = 1;
            yield return new WaitForSeconds(1.5f);

            while (StartScreenInitiativeCanvas.alpha < 1)
            {
                StartScreenInitiativeCanvas.alpha += Time.deltaTime * 3;
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            // All five intro layers fade out together, timed by the team A canvas reaching 0.
            while (StartScreenTeamACanvas.alpha > 0)
            {
                StartScreenTeamACanvas.alpha -= Time.deltaTime * 3;
                StartScreenTeamBCanvas.alpha -= Time.deltaTime * 3;
                StartScreenVSCanvas.alpha -= Time.deltaTime * 3;
                InitiativeOrb.alpha -= Time.deltaTime * 3;
                StartScreenInitiativeCanvas.alpha -= Time.deltaTime * 3;
                yield return null;
            }
        }
        else
        {
            // With the intro skipped, only a short pause and a brief cheer come before the fight
            // text.
            yield return new WaitForSeconds(0.3f);
            StartCoroutine(AudienceManager.instance.Cheer(2));
        }
        AudioManager.instance.AudioEffect("BattleStart2");
        StartCoroutine(ScreenShake.instance.ShakeScreen(0.6f, 0.3f));
        FightTextCanvas.alpha = 1;
        yield return new WaitForSeconds(0.5f);
        while (StartScreenCanvas.alpha > 0)
        {
            StartScreenCanvas.alpha -= Time.deltaTime * 3;
            yield return null;
        }
        StartScreenCanvas.interactable = false;

        // Every unit's animator is switched off once the intro is over.
        foreach (EnemyBattler TO in TurnOrder)
        {
            TO.Animator.enabled = false;
        }

        yield return new WaitForSeconds(0.1f);

        // A championship match always opens with the champions' taunt.
        if (ProgressManager.instance.ProgressionLevel > ProgressManager.instance.ProgressionLevelMax)
        {
            //Champion battle
            ChatMessage(EnemiesInBattle[0].ThisCharacter.Portrait, LocalizationManager.GetTranslation("TAUNT/TAUNT_champs"));
        }
        else
        if (CheckRandom(ChangingVariables.instance.TauntChance))
        {
            // Otherwise a TauntChance percent roll shows a random taunt from the first enemy. When
            // any chat opens, closing it sets DEALTURN, so the first round then skips TURNSTART.
            ChatMessage(EnemiesInBattle[0].ThisCharacter.Portrait);
        }
        else
        {
            // No chat: the turn cycle starts on the next Update.
            battleStates = PerformAction.TURNSTART;
        }
        EnableArrowButtons();
        fadestarted = false;
        if(ProgressManager.instance.ProgressionLevel > ProgressManager.instance.ProgressionLevelMax)
        {
            AudioManager.instance.PlayMusic("ChampionshipBattle");
        }
        else
        {
            AudioManager.instance.PlayMusic("Battle");
        }
    }

    /// <summary>
    /// Picks random units from the chosen list until one still carries its living tag, for up to 50
    /// tries. Enemy true draws from EnemiesInBattle, false from HerosInBattle.
    /// </summary>
    public EnemyBattler GetRandomAliveUnit(bool Enemy)
    {
        EnemyBattler TempUnit;
        int Attempt = 0;

        do
        {
            if (Enemy)
            {
                TempUnit = EnemiesInBattle[Random.Range(0, EnemiesInBattle.Count)];
                if (TempUnit.tag == "Enemy")
                {
                    break;
                }
            }
            else
            {
                TempUnit = HerosInBattle[Random.Range(0, HerosInBattle.Count)];

                if (TempUnit.tag == "Hero")
                {
                    break;
                }
            }

            Attempt++;
        } while (Attempt < 50);

        // If all 50 tries hit fallen units, the last pick is returned anyway, so callers can
        // receive a fallen unit.
        return TempUnit;
    }
    /// <summary>
    /// Opens the chat window, pauses the battle by disabling the arrows and holds the state in WAIT
    /// until the last page is closed. An empty message is replaced by a random taunt, and non-empty
    /// second and third messages are queued for paging.
    /// </summary>
    public void ChatMessage(Sprite Portrait, string message="", string secondmessage="", string thirdmessage="")
    {
        UIManager.instance.CloseAllTooltips(3);
        AudioManager.instance.AudioEffect("Dialogue");
        // Paired with the toggle in CloseChatWindow; each chat flips the pause flag once on
        // opening and once on the final close.
        TogglePauseBattle();
        ActivateKeyboardListener();
        ChatMessageActive = true;
        battleStates = PerformAction.WAIT;
        ChatWindow.gameObject.SetActive(true);
        ChatPortrait.GetComponent<Image>().sprite = Portrait;
        // An empty first message means a random pre-battle taunt.
        if (message == "")
        {
            message = DataTables.instance.GetRandomBeforeBattleTaunt();
        }
        if(secondmessage != "")
        {
            SecondMessage = secondmessage;
        }
        if(thirdmessage != "")
        {
            ThirdMessage = thirdmessage;
        }

        ChatText.GetComponent<TextMeshProUGUI>().SetText(message);
    }

    /// <summary>
    /// Each call shows the next queued page and returns; only when none is left does it close the
    /// window, stop listening for the key, set DEALTURN, unpause, and let the Emperor apply any
    /// penalty.
    /// </summary>
    public void CloseChatWindow()
    {
        if(SecondMessage != "")
        {
            ChatText.GetComponent<TextMeshProUGUI>().SetText(SecondMessage);
            SecondMessage = "";
            return;
        }
        if(ThirdMessage!="")
        {
            ChatText.GetComponent<TextMeshProUGUI>().SetText(ThirdMessage);
            ThirdMessage = "";
            return;
        }
        AudioManager.instance.AudioEffect("DialogueOK");
        ChatWindow.gameObject.SetActive(false);
        ChatMessageActive = false;
        DisableKeyboardListener();
        // Closing always resumes with DEALTURN, both after a round-start speech and after the
        // opening taunt.
        battleStates = PerformAction.DEALTURN;
        TogglePauseBattle();
        if (isEmperorSpeaking)
        {
            EmperorStopsSpeaking();
        }
    }

    /// <summary>
    /// Emperor version of ChatMessage: marks him as speaking, starts his talk animation and a small
    /// screen shake, then opens the chat with his portrait and up to three pages.
    /// </summary>
    public void EmperorSpeaks(string message = "", string message2="", string message3="")
    {
        isEmperorSpeaking = true;
        EmperorAnimator.SetTrigger("StartSpeak");
        StartCoroutine(ScreenShake.instance.ShakeScreen(0.2f, 0.2f));

        ChatMessage(EmperorPortrait, message, message2, message3);
    }

    /// <summary>
    /// Picks a random battler from the chosen side that is not tagged dead, for up to 31 tries, and
    /// returns the last pick even if every try hit a fallen unit.
    /// </summary>
    public EnemyBattler ChooseRandomUnit(bool Hero)
    {
        EnemyBattler TempUnit = null;
        int safetycounter = 0;
        if(Hero)
        {
            // The counter is raised before each pick and the loop continues while it is 30 or
            // less, so at most 31 picks are made.
            do
            {
                safetycounter++;
                TempUnit = HerosInBattle[UnityEngine.Random.Range(0, HerosInBattle.Count)];
                if (TempUnit.tag != "DeadHero")
                {
                    break;
                }
            }while (safetycounter <= 30);
        }
        else
        {
            // The enemy branch checks the dead tag in the loop condition instead of breaking, with
            // the same try limit.
            do
            {
                safetycounter++;
                TempUnit = EnemiesInBattle[UnityEngine.Random.Range(0, EnemiesInBattle.Count)];
            } while (TempUnit.tag == "DeadEnemy" && safetycounter <= 30);
        }
        return TempUnit;
    }

    /// <summary>
    /// Punishes the hero team for a broken demand, or gives the lighter warning penalty. The
    /// penalty type is rolled, overridden for minor penalties and for progression level 2, and then
    /// applied to one random hero (types 1 to 3) or to the whole team (types 4 to 6). A full
    /// penalty also marks the demand as Failed.
    /// </summary>
    public void CauseDemandPenalty(bool minorpenalty = false)
    {
        string TempMessage = "";
        int ActiveChars = 0;
        foreach (EnemyBattler HB in HerosInBattle)
        {
            if(HB.tag == "Hero")
            {
                ActiveChars++;
            }
        }

        int demandtype = 0;
        if(ActiveChars > 1)
        {
            // int Random.Range excludes its top, so more than one standing hero gives types 1 to 6
            // and a lone hero gives only the single-target types 1 to 3.
            demandtype = UnityEngine.Random.Range(1, 7);
        }
        else
        {
            demandtype = UnityEngine.Random.Range(1, 4);
        }
        // The hero is chosen before the type is final, so it exists even when a team-wide type
        // ends up being used.
        EnemyBattler ChosenHeroForPenalty = ChooseRandomUnit(true);
        // A minor penalty is always type 2, the single-target debuff.
        if (minorpenalty)
        {
            demandtype = 2;
        }
        else if (ProgressManager.instance.ProgressionLevel == 2)
        {
            // On progression level 2 a full penalty is always team-wide, type 4 or 5 with equal
            // chance.
            if (UnityEngine.Random.value > 0.5f)
            {
                demandtype = 4;
            }
            else
            {
                demandtype = 5;
            }
        }

        // Single-target types show the lightning effect on the chosen hero; team-wide types show
        // it on every hero in the list, fallen ones included.
        if (demandtype < 4)
        {
            ChosenHeroForPenalty.HitEffectAnimator.SetTrigger("LightningBurst");
            AudioManager.instance.AudioEffect("Debuff1");
        }
        else
        {
            foreach(EnemyBattler HB in HerosInBattle)
            {
                HB.HitEffectAnimator.SetTrigger("LightningBurst");
                AudioManager.instance.AudioEffect("Debuff1");
            }
        }
        switch(demandtype)
        {
            // Types: 1 adds 5 injuries to one hero, 2 gives one hero the single debuff at chance
            // 1000, 3 deals 20 piercing damage to one hero, 4 adds 2 injuries to every hero, 5
            // debuffs every standing hero, and 6 deals 10 piercing damage to every standing hero.
            case 1:
                //INJURE UNIT
                ChosenHeroForPenalty.ThisCharacter.InjuryCount += 5;

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_punishteam");
                TempMessage = TempMessage.Replace("<TEAM>", ProgressManager.instance.HeroTeamName);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + " " + LocalizationManager.GetTranslation("LOG/LOG_punish1") + "</color>");
                break;
            case 2:
                //APPLY NOSKILLS TO UNIT
                ChosenHeroForPenalty.TryToAddBuff(EmperorDotSingle, 1000, true, false);

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_punishteam");
                TempMessage = TempMessage.Replace("<TEAM>", ProgressManager.instance.HeroTeamName);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + " " + LocalizationManager.GetTranslation("LOG/LOG_punish2") + "</color>");
                break;
            case 3:
                //DAMAGE UNIT
                ChosenHeroForPenalty.TakeDamage(20, DamageType.piercing);

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_punishteam");
                TempMessage = TempMessage.Replace("<TEAM>", ProgressManager.instance.HeroTeamName);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + " " + LocalizationManager.GetTranslation("LOG/LOG_punish3") + "</color>");
                break;
            case 4:
                //INJURE ALL
                foreach(EnemyBattler HB in HerosInBattle)
                {
                    HB.ThisCharacter.InjuryCount += 2;
                }

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_punishteam");
                TempMessage = TempMessage.Replace("<TEAM>", ProgressManager.instance.HeroTeamName);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + " " + LocalizationManager.GetTranslation("LOG/LOG_punish4") + "</color>");
                break;
            case 5:
                //APPLY NOSKILLS TO ALL
                foreach (EnemyBattler HB in HerosInBattle)
                {
                    if (HB.tag != "DeadHero")
                    {
                        HB.TryToAddBuff(EmperorDotAll, 1000, true, false);
                    }
                }

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_punishteam");
                TempMessage = TempMessage.Replace("<TEAM>", ProgressManager.instance.HeroTeamName);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + " " + LocalizationManager.GetTranslation("LOG/LOG_punish5") + "</color>");
                break;
            case 6:
                //DAMAGE ALL
                foreach (EnemyBattler HB in HerosInBattle)
                {
                    if (HB.tag != "DeadHero")
                    {
                        HB.TakeDamage(10, DamageType.piercing);
                    }
                }

                TempMessage = LocalizationManager.GetTranslation("LOG/LOG_punishteam");
                TempMessage = TempMessage.Replace("<TEAM>", ProgressManager.instance.HeroTeamName);

                CombatLog.instance.WriteLog("<color=#FF0000>" + TempMessage + " " + LocalizationManager.GetTranslation("LOG/LOG_punish6") + "</color>");
                break;
        }

        // Only a full penalty fails the demand; after that no demand check matches it again and
        // the marker is refreshed.
        if (!minorpenalty)
        {
            ProgressManager.instance.EmpDemand = "Failed";
            AreThereDesiresOrDemands();
        }
    }

    /// <summary>
    /// Shows the marker while a demand is still active (not Failed, empty or NODEMAND) or, failing
    /// that, while a desire is still open (not Completed, empty or NODESIRE).
    /// </summary>
    public void AreThereDesiresOrDemands()
    {
        bool Notification = false;
        if(ProgressManager.instance.EmpDemand != "Failed" && ProgressManager.instance.EmpDemand != "" && ProgressManager.instance.EmpDemand != "NODEMAND")
        {
            Notification = true;
        }
        else
        {
            if(ProgressManager.instance.EmpDesire != "Completed" && ProgressManager.instance.EmpDesire != "" && ProgressManager.instance.EmpDesire != "NODESIRE")
            {
                Notification = true;
            }
        }

        if(Notification)
        {
            DesireNotification.SetActive(true);
        }
        else
        {
            DesireNotification.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the full penalty once per battle if a demand was broken, otherwise the minor penalty
    /// if one is pending, then ends the talk animation. If the final round was passed, this is
    /// where the match turns into a loss.
    /// </summary>
    public void EmperorStopsSpeaking()
    {
        if (isEmperorAnnoyed && !DemandPenaltyGiven)
        {
            isEmperorAnnoyed = false;
            CauseDemandPenalty();
            DemandPenaltyGiven = true;
        }
        else if(isEmperorMildlyAnnoyed)
        {
            isEmperorMildlyAnnoyed = false;
            CauseDemandPenalty(true);
        }

        EmperorAnimator.SetTrigger("StopSpeak");
        isEmperorSpeaking = false;

        // Reaching the final-turn speech means the loss state follows its closing.
        if(FinalTurnReached)
        {
            battleStates = PerformAction.LOSS;
        }
    }

    /// <summary>
    /// Shows the name of the next unit to act in green for player characters or red for AI ones.
    /// Before DEALTURN rotates the queue the next unit is at index 1, and mid-turn, after the
    /// rotation, it is at index 0.
    /// </summary>
    public void UpdateTurnTracker(bool midturn)
    {
        int NextIndex = 1;
        if(midturn)
        {
            NextIndex = 0;
        }

        string NameColor = "#64E632";

        // AIChar on the character decides the color, not the battler's controller.
        if(TurnOrder[NextIndex].ThisCharacter.AIChar)
        {
            NameColor = "#FF4040";
        }

        TurnTracker.SetText($"<color={ NameColor }>{TurnOrder[NextIndex].ThisCharacter.Charname}</color>");
    }

    public void ActivateKeyboardListener()
    {
        KeyboardListenerActive = true;
    }
    public void DisableKeyboardListener()
    {
        KeyboardListenerActive = false;
    }

    /// <summary>
    /// int Random.Range(0, 100) gives 0 to 99, so this is true with comparison percent chance: 10
    /// succeeds one time in ten, 0 or less never, and 100 or more always.
    /// </summary>
    public bool CheckRandom(int comparison)
    {
        if(Random.Range(0, 100) < comparison)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pausing disables the arrows and unpausing re-enables them; the flag only records which of
    /// the two happened last.
    /// </summary>
    public void TogglePauseBattle()
    {
        if (isBattlePaused)
        {
            EnableArrowButtons();
            isBattlePaused = false;
        }
        else
        {
            DisableArrowButtons();
            isBattlePaused = true;
        }
    }

    /// <summary>
    /// Inspector button that shows the win screen directly, without the VICTORY state's win counts,
    /// end-of-match work or GameIsOver flag.
    /// </summary>
    [Button]
    public void DebugWin()
    {
        ShowEndStats(true);
    }

    /// <summary>
    /// Inspector button that logs every battler's name, AI or player marker and position;
    /// HandleAttack also calls it when it finds an off-grid attacker.
    /// </summary>
    [Button]
    public void DebugLocations()
    {
        string activity = "";
        foreach (EnemyBattler HB in HerosInBattle)
        {
            if(HB.ThisCharacter.AIChar)
            {
                activity = " (AI) ";
            }
            else
            {
                activity = " (PC) ";
            }

            Debug.Log(HB.ThisCharacter.Charname + activity + HB.transform.position.x + "," + HB.transform.position.y + "," + HB.transform.position.z);
        }
        foreach (EnemyBattler EB in EnemiesInBattle)
        {
            if(EB.ThisCharacter.AIChar)
            {
                activity = " (AI) ";
            }
            else
            {
                activity = " (PC) ";
            }
            Debug.Log(EB.ThisCharacter.Charname + activity + EB.transform.position.x + "," + EB.transform.position.y + "," + EB.transform.position.z);
        }
    }

    /// <summary>
    /// Shows or hides the grid overlay.
    /// </summary>
    public void ToggleGridOutline()
    {
        GridOutline.SetActive(!GridOutline.activeSelf);
    }

    /// <summary>
    /// Converts a world position to the screen with the main camera, then to local coordinates
    /// inside the tooltip canvas rect. The camera argument is null, which Unity uses for Screen
    /// Space Overlay canvases.
    /// </summary>
    public Vector2 GetUnitPositionOnCanvas(Vector2 position)
    {
        Vector2 result;
        Vector2 viewportPosition = Camera.main.WorldToScreenPoint(position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(UIManager.instance.TooltipCanvasRectTransform,
            viewportPosition, null, out result);
        return result;
    }

    /// <summary>
    /// States for Update's switch. WAIT is the idle state the machine sits in while a unit acts, a
    /// chat is open or the match is over, and the other states each set a new state when handled,
    /// so they do not repeat on their own.
    /// </summary>
    public enum PerformAction
    {
        TURNSTART,
        DEALTURN,
        WAIT,
        TURNEND,
        VICTORY,
        LOSS,
        GAMEEND
    }
}
