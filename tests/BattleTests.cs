using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using static Play;

// What the battle does, played through the host: main menu -> town -> StartFight (seed 1).
public class BattleTests
{
    // A new game; the first recruit joins the team; setup(hero, enemy) acts on the town's state
    // (skills learned, injuries, the emperor's wishes); then the fight starts.
    static GameHost InBattle(Action<CharacterTemplate, CharacterTemplate> setup = null, bool skipIntro = true)
    {
        GameHost host = InTown(out _);
        Recruit(host, 0);
        host.Do("OptionsMenu.ToggleSkipBattleIntro " + skipIntro);
        setup?.Invoke(Progress.Team[0], Progress.EnemyTeam[0]);
        host.Do("TownManager.StartFight");
        return host;
    }

    static Skill SkillNamed(string name)
    {
        return DataTables.instance.ListOfSkills.First(s => s.name == name);
    }

    // Runs frames until the chat window opens.
    static void UntilChat(GameHost host)
    {
        for (int i = 0; i < 400 && !BP.ChatWindow.gameObject.activeSelf; i++) host.Do("wait 0.1");
        Assert.True(BP.ChatWindow.gameObject.activeSelf);
    }

    static List<string> Log()
    {
        List<string> lines = new List<string>();
        foreach (Transform line in CombatLog.instance.TextArea) lines.Add(line.GetComponent<TMPro.TextMeshProUGUI>().text);
        return lines;
    }

    [Fact]
    public void B1_TheBattleSetsUpTheTeamsTheirBarsTheArenaTheAudienceAndTheIntro()
    {
        GameHost host = InBattle((hero, enemy) => enemy.InjuryCount = 3, skipIntro: false);

        Assert.Equal("GladGBattle", Engine.ActiveScene);
        Assert.Same(Progress.Team[0], Hero.ThisCharacter);
        Assert.Equal(("Hero", EnemyBattler.UnitController.Player), (Hero.tag, Hero.Controller));
        Assert.Equal(new Vector3(-24.5f, -9.5f, 0), Hero.transform.position);
        Assert.Same(Progress.EnemyTeam[0], Enemy.ThisCharacter);
        Assert.Equal(("Enemy", EnemyBattler.UnitController.AI), (Enemy.tag, Enemy.Controller));
        Assert.Same(Enemy, Enemy.AI.Unit);
        Assert.Equal(new Vector3(-24.5f, -0.5f, 0), Enemy.transform.position);
        // Three injuries take three tenths of the maximum HP.
        CharacterTemplate foe = Enemy.ThisCharacter;
        Assert.Equal(Mathf.RoundToInt(0.7f * foe.HP.GetValue()), foe.CurrentHP);
        Assert.Equal(new[] { Hero, Enemy }, BP.TurnOrder);

        BattleCharacterBar bar = Enemy.CharacterBattleBar;
        Assert.Same(BP.EnemyPanel, bar.transform.parent);
        Assert.Same(BP.HeroPanel, Hero.CharacterBattleBar.transform.parent);
        Assert.Equal((foe.Charname, foe.CurrentHP + " / " + foe.HP.GetValue()), (bar.CharacterName.text, bar.HpText.text));
        Assert.Same(foe, bar.CharTooltippable.Character);

        MapManager maps = MapManager.instance;
        Assert.Single(maps.Maps, m => m.activeSelf);
        Assert.Same(maps.CollideTilemaps[maps.Maps.FindIndex(m => m.activeSelf)], BP.CollideTilemap);
        Assert.Equal(BP.CollideTilemap.tiles.Count, BP.tileWorldLocations.Count);
        Assert.Contains(new Vector3(-24.5f, -11.5f, 0), BP.tileWorldLocations);
        Assert.Equal(AudienceManager.instance.AudienceCount, Engine.Live<Animator>().Count(a => a.name.StartsWith("Spectator")));

        // The intro names the teams and the initiative before the first turn is dealt.
        host.Do("wait 3");
        Assert.Equal("<color=#64E632>" + Progress.HeroTeamName + "</color>", BP.TeamAText.text);
        Assert.Equal("<color=#FF4040>" + Progress.EnemyTeamName + "</color>", BP.TeamBText.text);
        Assert.Null(BP.CurrentCharacter);

        HeroTurn(host);
        Assert.True(BP.StartScreenCanvas.alpha <= 0);
        Assert.Equal("<color=#FFFFFF>UI.BATTLE/UI.BATTLE_turn 1/" + BP.FinalTurn + "</color>", BP.TurnTimerText.text);
        Assert.Equal(Hero.ThisCharacter.MaxAP.GetValue().ToString(), BP.APCounter.text);
        Assert.True(Hero.CharacterBattleBar.Outline.enabled);
    }

    [Fact]
    public void B2_TurnsPassBetweenTheUnitsTheWarningTurnWarnsAndTheFinalTurnEndsInALoss()
    {
        GameHost host = InBattle();
        BP.WarningTurn = 2;
        BP.FinalTurn = 2;
        int gold = Progress.GetGold();

        HeroTurn(host);
        Assert.Equal(1, BP.TurnTimer);
        Assert.Equal("", BP.TeamAText.text);
        host.Do("BattleProcessor.ArrowPass");
        host.Do("wait 0.1");
        Assert.Same(Enemy, BP.CurrentCharacter);
        Assert.Equal(new[] { Hero, Enemy }, BP.TurnOrder);

        // The enemy's turn ends the round; the next round is the warning turn.
        UntilChat(host);
        Assert.Equal(2, BP.TurnTimer);
        Assert.True(BP.WarningTurnReached);
        Assert.Equal("UI.BATTLE/UI.BATTLE_emperormad3a", BP.ChatText.GetComponent<TMPro.TextMeshProUGUI>().text);
        host.Do("key Space");
        Assert.Equal("UI.BATTLE/UI.BATTLE_emperormad3b", BP.ChatText.GetComponent<TMPro.TextMeshProUGUI>().text);
        host.Do("click ChatWindow");
        Assert.False(BP.ChatWindow.gameObject.activeSelf);

        HeroTurn(host);
        host.Do("key P");
        UntilChat(host);
        Assert.Equal(3, BP.TurnTimer);
        Assert.True(BP.FinalTurnReached);
        for (int i = 0; i < 3; i++) host.Do("key Space");

        Assert.True(BP.GameIsOver);
        Assert.Equal(1, Progress.ProgressionLevelLosses);
        Assert.Equal(new[] { false }, Progress.ProgressionList);
        Assert.Equal(1, Hero.ThisCharacter.LossCount);
        Assert.Equal("UI.ENDSCREEN/UI.ENDSCREEN_defeat", BP.WinOrLossText.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(gold + int.Parse(BP.EndGoldGain.GetComponent<TMPro.TextMeshProUGUI>().text), Progress.GetGold());
        Assert.True(BP.LossToTownButton.gameObject.activeSelf);

        host.Do("click LossToTownButton");
        host.Do("wait 0.1");
        Assert.Equal("Town", Engine.ActiveScene);
    }

    [Fact]
    public void B3_ArrowsAndKeysMoveTheHeroAndMovingIntoTheEnemyAttacksIt()
    {
        GameHost host = InBattle();
        HeroTurn(host);
        // The town's music fades out as the fight starts; the battle's, begun meanwhile, plays on.
        Assert.True(AudioManager.instance.MusicPlayer.isPlaying);

        // A long frame (0.1 s) takes the hero onto the square in the step's first frame.
        Engine.DeltaTime = 0.1f;
        try { Arrow(host, "N"); } finally { Engine.DeltaTime = 0.02f; }
        Assert.Equal(new Vector3(-24.5f, -8.5f, 0), Hero.transform.position);
        Assert.Equal((1, 1, "1"), (Hero.RemainingMoves, Hero.MovesTaken, BP.APCounter.text));
        Assert.True(HeroMayAct());
        host.Do("key W");
        host.Do("wait 0.3");
        Assert.Equal(new Vector3(-24.5f, -7.5f, 0), Hero.transform.position);
        Assert.Same(Enemy, BP.CurrentCharacter);

        Approach(host, 1);
        int hp = Enemy.ThisCharacter.CurrentHP;
        host.Do("click ButtonArrow" + Toward(Enemy));
        host.Do("wait 0.3");
        Assert.True(Enemy.ThisCharacter.CurrentHP < hp);
        Assert.True(Hero.RemainingMoves <= 0);
        Assert.Contains("LOG/LOG_attack", Log());
    }

    [Fact]
    public void B4_ASkillClickedTargetedAndChosenSpendsManaSetsItsCooldownAndDealsItsDamage()
    {
        GameHost host = InBattle((hero, enemy) => hero.LearnSkill(SkillNamed("Firebolt")));
        Skill firebolt = SkillNamed("Firebolt");
        Approach(host, firebolt.Range);
        SkillButton button = Engine.Live<SkillButton>().Single(b => b.skill == firebolt);
        int mp = Hero.ThisCharacter.CurrentMP;
        int hp = Enemy.ThisCharacter.CurrentHP;

        // The skill's button is clicked; a right click cancels the targeting; the target is then
        // picked with the mouse.
        string click = "click Button#" + (Engine.Live<UnityEngine.UI.Button>().Where(b => b.name == "Button").ToList().IndexOf(button.GetComponent<UnityEngine.UI.Button>()) + 1);
        host.Do(click);
        Assert.True(SkillController.instance.TargetingIsActive);
        host.Do("mouse 1");
        Assert.False(SkillController.instance.TargetingIsActive);
        host.Do(click);
        Assert.True(SkillController.instance.TargetingIsActive);
        Assert.Same(button, SkillController.instance.ActiveButton);
        Assert.True(Enemy.transform.Find("Selector").gameObject.activeSelf);
        host.Do("key D");
        Assert.Same(Enemy.gameObject, SkillController.instance.CurrentHighlightedTarget);
        Assert.True(Enemy.transform.Find("Selector2").gameObject.activeSelf);
        host.Do("mouse 0 " + Ref(Enemy.transform.Find("Selector").GetComponent<SelectionDetector>()));

        Assert.False(SkillController.instance.TargetingIsActive);
        Assert.False(Enemy.transform.Find("Selector").gameObject.activeSelf);
        Assert.Equal(mp - firebolt.ManaCost, Hero.ThisCharacter.CurrentMP);
        Assert.Equal(firebolt.MaxCooldown + 1, Hero.Cooldowns[firebolt]);
        Assert.Equal(firebolt.MaxCooldown.ToString(), button.CooldownTimer.text);
        Assert.True(Hero.RemainingMoves <= 0);
        // Magic damage: the caster's magic damage and the skill's extra, less the target's magic defence.
        int hit = Hero.ThisCharacter.MagicDamage.GetValue() + firebolt.ExtraDamage - Enemy.ThisCharacter.MagicDefense.GetValue();
        Assert.InRange(hp - Enemy.ThisCharacter.CurrentHP, hit - 1, hit + 1);
        Assert.Contains("LOG/LOG_useskill1", Log());
        Assert.Contains("LOG/LOG_takedamage2", Log());
    }

    // Skill keys 1-4 start targeting and highlight the first target; the submit key uses the skill on it.
    static void UseSkill(GameHost host, Skill skill)
    {
        host.Do("key Alpha" + (Hero.ThisCharacter.CharacterSkills.IndexOf(skill) + 1));
        host.Do("key Space");
    }

    [Fact]
    public void B5_BuffsFromSkillsApplyOnApplyOrEveryTurnShowTheirIconsAndExpire()
    {
        GameHost host = InBattle((hero, enemy) =>
        {
            hero.LearnSkill(SkillNamed("Meditate"));
            hero.LearnSkill(SkillNamed("PoisonDart"));
        });
        Skill meditate = SkillNamed("Meditate");
        Skill dart = SkillNamed("PoisonDart");
        HeroTurn(host);
        int mp = Hero.ThisCharacter.MP.GetValue();

        // Meditate: Clarity on the hero, on apply +10 maximum MP, its icon on the hero's bar.
        UseSkill(host, meditate);
        Buff clarity = Assert.Single(Hero.Buffs);
        Assert.Equal(("Clarity", 3), (clarity.title, clarity.Duration));
        Assert.Equal(mp + clarity.BuffValue, Hero.ThisCharacter.MP.GetValue());
        Transform icon = Assert.Single(Hero.CharacterBattleBar.BuffPanel.Cast<Transform>());
        Assert.Same(clarity, icon.GetComponent<BuffSlot>().ContainsBuff);
        Assert.Same(meditate.CausesBuff.Icon, icon.GetComponent<UnityEngine.UI.Image>().sprite);
        Arrow(host, "Pass");
        Assert.Equal(2, clarity.Duration);

        // Poison on the enemy: every turn at its start, damage and a log line.
        Approach(host, dart.Range);
        UseSkill(host, dart);
        Buff poison = Assert.Single(Enemy.Buffs);
        Assert.Equal(("Poisoned", 4), (poison.title, poison.Duration));
        Assert.Single(Enemy.CharacterBattleBar.BuffPanel.Cast<Transform>());
        int hp = Enemy.ThisCharacter.CurrentHP;
        for (int i = 0; i < 50 && BP.CurrentCharacter != Enemy; i++) host.Do("wait 0.1");
        Assert.Equal(3, poison.Duration);
        Assert.Equal(hp - poison.BuffValue, Enemy.ThisCharacter.CurrentHP);
        Assert.Contains("<color=red>LOG/LOG_poison</color>", Log());

        // Three turn ends after Meditate, Clarity is gone: its MP back and its icon removed.
        HeroTurn(host);
        Assert.Empty(Hero.Buffs);
        Assert.Equal(mp, Hero.ThisCharacter.MP.GetValue());
        Assert.Empty(Hero.CharacterBattleBar.BuffPanel.Cast<Transform>());
    }

    [Fact]
    public void B6_TheEnemyActsByItselfStepsTowardTheHeroAndUsesItsSkillsAndAttacks()
    {
        GameHost host = InBattle();
        Assert.Equal(AIModule.AIdifficulty.Normal, Enemy.AI.AIDifficulty);
        HeroTurn(host);
        host.Do("BattleProcessor.ArrowPass");
        HeroTurn(host);
        Assert.Same(Hero.gameObject, Enemy.AI.CurrentTarget);
        Assert.Equal(new Vector3(-24.5f, -2.5f, 0), Enemy.transform.position);

        CharacterTemplate hero = Hero.ThisCharacter;
        for (int i = 0; i < 10 && hero.CurrentHP == hero.HP.GetValue(); i++)
        {
            host.Do("BattleProcessor.ArrowPass");
            HeroTurn(host);
        }
        Assert.True(hero.CurrentHP < hero.HP.GetValue());
        Assert.Equal(1, Distance(Enemy));
        Assert.Contains("LOG/LOG_useskill1", Log());
        Assert.NotEmpty(Enemy.Cooldowns);
    }

    [Fact]
    public void B7_TheEmperorsDesireMetIsCongratulatedAndHisDemandBrokenIsPunished()
    {
        GameHost host = InBattle((hero, enemy) =>
        {
            Progress.EmpDemand = "Snail pace";
            Progress.EmpDesire = "Even match";
        });
        HeroTurn(host);
        // One against one from the first round: an even match.
        Assert.Equal("Completed", Progress.EmpDesire);
        Assert.Contains("CongratulationMessageText: Z.ADDITIONAL/Z.ADDITIONAL_desire_complete", host.Do("screen"));
        Assert.True(BP.DesireNotification.activeSelf);
        host.Do(Ref(BP.DesireNotification.GetComponent<TooltippableGeneral>()) + ".OnPointerEnter");
        Assert.Contains("DEMAND/DEMAND_Snail pace", UI.TooltipText.text);

        // More than one step in a turn breaks "Snail pace": the emperor speaks, then punishes.
        Arrow(host, "N");
        Arrow(host, "N");
        Assert.True(BP.isEmperorAnnoyed);
        UntilChat(host);
        Assert.Equal("<size=32>UI.BATTLE/UI.BATTLE_emperormad1a</size>", BP.ChatText.GetComponent<TMPro.TextMeshProUGUI>().text);
        host.Do("key Space");
        host.Do("key Space");

        Assert.False(BP.ChatWindow.gameObject.activeSelf);
        Assert.Equal("Failed", Progress.EmpDemand);
        Assert.False(BP.DesireNotification.activeSelf);
        // Penalty 2: the emperor's wrath, an amnesia that blocks the hero's skills.
        Assert.Equal(new[] { "BUFF/BUFF_EmperorWrath_onapply", "<color=#FF0000>LOG/LOG_punishteam LOG/LOG_punish2</color>" }, Log());
        Assert.Equal("Amnesia", Assert.Single(Hero.Buffs).BuffType);
    }

    [Fact]
    public void B8_B9_AWonBattleIsLoggedCountedPaidAndGivesStatsAndAChosenRewardRolledWithTheAudienceBonus()
    {
        GameHost host = InBattle((hero, enemy) => enemy.InjuryCount = 9);
        CharacterTemplate hero = Progress.Team[0];
        int gold = Progress.GetGold();
        FightToTheEnd(host);

        // The log: attacks, damage and the knockout, with a line between turns.
        List<string> log = Log();
        Assert.Equal(new[] { "LOG/LOG_attack", "LOG/LOG_takedamage2", "<color=#FF0000>LOG/LOG_knockedout</color>" }, log.Skip(log.Count - 3));
        Assert.Contains("<cspace=8><color=#675B41>   --------", log);

        Assert.Equal("DeadEnemy", Enemy.tag);
        Assert.Equal((1, 1, 1), (Progress.TotalWins, Progress.ProgressionLevelWins, hero.WinCount));
        Assert.Equal(new[] { true }, Progress.ProgressionList);
        host.Do("wait 2");
        Assert.Equal("UI.ENDSCREEN/UI.ENDSCREEN_victory", BP.WinOrLossText.GetComponent<TMPro.TextMeshProUGUI>().text);
        int won = int.Parse(BP.EndGoldGain.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(gold + won, Progress.GetGold());
        string gain = Assert.Single(BP.SkillGainPanel.Cast<Transform>()).GetComponent<TMPro.TextMeshProUGUI>().text;
        Assert.StartsWith(hero.Charname + " ", gain);
        Assert.EndsWith(" +1", gain);
        Assert.True(BP.RewardChest.activeSelf);

        // The rewards' rarity is rolled against thresholds raised by half the audience: 200
        // spectators give 100, above every roll of 0 to 99, so every reward is Legendary.
        AudienceManager.instance.AudienceCount = 200;
        host.Do("click RewardChest");
        Assert.Equal(BP.RewardAmount, BP.RewardPanel.childCount);
        Assert.All(BP.SpawnedRewards, reward =>
        {
            Assert.StartsWith("<color=#FF4000>", reward.GetDescription());
            Assert.Equal(((Color)new Color32(255, 64, 0, 255)).ToString(), reward.GetComponent<GlowEffect>().Glow.color.ToString());
        });
        // The first reward picked: the item it offered is the one in the inventory.
        string offered = BP.SpawnedRewards[0].GetDescription();
        host.Do("click RewardSlot(Clone)#1");
        Item picked = Assert.Single(InventoryManager.instance.InventoryList, item => item != null);
        Assert.StartsWith("<color=#FF4000>" + picked.ItemName + "</color>", offered);
        Assert.True(BP.EndRewardPicked);
        host.Do("wait 0.5");

        Assert.Equal("Town", Engine.ActiveScene);
        Assert.Equal(1, Progress.TotalWins);
    }

    [Fact]
    public void B9_AFallenHeroIsInjuredPastTenAndDiesAndTheLostBattleReturnsToTown()
    {
        GameHost host = InBattle((hero, enemy) => hero.InjuryCount = 9);
        CharacterTemplate hero = Progress.Team[0];
        for (int i = 0; i < 1000 && !BP.GameIsOver; i++) host.Do(HeroMayAct() ? "BattleProcessor.ArrowPass" : "wait 0.1");
        host.Do("wait 2");

        Assert.Equal(("DeadHero", EnemyBattler.CharacterStates.DEAD), (Hero.tag, Hero.CharacterState));
        Assert.True(Hero.CharacterBattleBar.StatusIndicator.gameObject.activeSelf);
        Transform status = Assert.Single(Hero.CharacterBattleBar.BuffPanel.Cast<Transform>());
        Assert.Equal("Status", status.GetComponent<BuffSlot>().ContainsBuff.BuffType);
        Assert.Equal(1, Progress.ProgressionLevelLosses);
        // Nine injuries and the fall's three (a knockout: 2, and 1 more) pass ten: the hero dies.
        Assert.Equal(EnemyBattler.DeathState.KNOCKOUT, Hero.DeathType);
        Assert.Equal(12, hero.InjuryCount);
        Assert.Equal(new[] { hero }, BP.HerosThatDiedThisBattle);
        Assert.DoesNotContain(hero, Progress.Team);
        Assert.Contains(hero, Progress.DeadHeroes);
        Assert.Equal("TOOLTIP/TOOLTIP_punishdead", Assert.Single(BP.SkillGainPanel.Cast<Transform>()).GetComponent<TMPro.TextMeshProUGUI>().text);

        host.Do("click LossToTownButton");
        host.Do("wait 0.1");
        Assert.Equal("Town", Engine.ActiveScene);
        Assert.Equal(1, Progress.ProgressionLevelLosses);
    }

    [Fact]
    public void RefusedActions_NotEnoughManaASkillOnCooldownAndEscapeCancellingTargeting()
    {
        GameHost host = InBattle((hero, enemy) =>
        {
            hero.LearnSkill(SkillNamed("Bolster"));
            hero.LearnSkill(SkillNamed("Immolate"));
        });
        Skill bolster = SkillNamed("Bolster");
        Skill immolate = SkillNamed("Immolate");
        HeroTurn(host);
        SkillController skills = SkillController.instance;
        CharacterTemplate hero = Hero.ThisCharacter;
        Assert.Equal(immolate.ManaCost, hero.CurrentMP);

        UseSkill(host, bolster);
        SkillButton bolsterButton = Engine.Live<SkillButton>().Single(b => b.skill == bolster);
        Assert.Equal(immolate.ManaCost - bolster.ManaCost, hero.CurrentMP);
        Assert.False(bolsterButton.GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.True(bolsterButton.CooldownTimer.gameObject.activeSelf);

        // On cooldown: its key starts no targeting.
        host.Do("key Alpha" + (hero.CharacterSkills.IndexOf(bolster) + 1));
        Assert.False(skills.TargetingIsActive);
        // Not enough mana: neither does this one's.
        host.Do("key Alpha" + (hero.CharacterSkills.IndexOf(immolate) + 1));
        Assert.False(skills.TargetingIsActive);
        Assert.Equal(immolate.ManaCost - bolster.ManaCost, hero.CurrentMP);

        // Escape cancels the targeting a skill started.
        SkillButton first = Engine.Live<SkillButton>().Single(b => b.skill == hero.CharacterSkills[0]);
        host.Do(Ref(first) + ".SkillButtonClicked");
        Assert.True(skills.TargetingIsActive);
        Assert.True(first.ButtonToggle);
        host.Do("key Escape");
        Assert.False(skills.TargetingIsActive);
        Assert.False(first.ButtonToggle);
        Assert.Null(skills.ActiveButton);
        Assert.Equal(1, Hero.RemainingMoves);

        // The next turn a skill that costs more than the MP left comes greyed out.
        host.Do("BattleProcessor.ArrowPass");
        HeroTurn(host);
        SkillButton immolateButton = Engine.Live<SkillButton>().Single(b => b.skill == immolate);
        Assert.False(immolateButton.GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.False(immolateButton.CooldownTimer.gameObject.activeSelf);
    }
}
