using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Save and continue across two starts of the host, preferences and profile at the next
// start, and the end of a run (won or lost) with the profile and hall of fame it leaves.
public class SaveAndEndTests
{
    // A first start on Profile.es3 as earlier runs left it; the New Game screen set by the commands
    // given, then started (past the first-game message) into the town, the manager's welcome closed.
    static GameHost NewGame(out string dir, Dictionary<string, object> profile, params string[] settings)
    {
        GameHost host = InTown(out dir, profile, settings);
        host.Do("click InfoOkButton");
        return host;
    }

    // The cheapest item of the shop that matches, bought (the shop opened and closed for it).
    static Item BuyCheapest(GameHost host, Func<Item, bool> match)
    {
        host.Do("TownManager.OpenShop");
        Item item = Buy(host, Engine.Live<ShopSlot>().Where(s => s.Item.containeditem != null && match(s.Item.containeditem))
            .OrderBy(s => s.Item.containeditem.GetShopValue()).First());
        host.Do("TownManager.CloseShop");
        return item;
    }

    // A fight from the town to its result and back: the fight is started, the chat closed, then the
    // last blow is dealt by setting the HP of the side that falls to 0 and running the battle's own
    // death check (BattleTests play the blows themselves); the player leaves by the end screen.
    static void Fight(GameHost host, bool win)
    {
        host.Do("OptionsMenu.ToggleSkipBattleIntro true");
        host.Do("TownManager.StartFight");
        host.Do("wait 1");
        if (BattleProcessor.instance.ChatWindow.gameObject.activeSelf) host.Do("click ChatWindow");
        foreach (EnemyBattler unit in win ? BattleProcessor.instance.EnemiesInBattle : BattleProcessor.instance.HerosInBattle) unit.ThisCharacter.CurrentHP = 0;
        host.Do("BattleProcessor.CheckForDeaths");
        host.Do("wait 3");
        if (BattleProcessor.instance.RewardChest.activeSelf)
        {
            host.Do("click RewardChest");
            host.Do("click SkipRewardButton");
        }
        else
        {
            host.Do("click LossToTownButton");
        }
        host.Do("wait 1");
        Assert.Equal("Town", Engine.ActiveScene);
    }

    static string Names(IEnumerable<UnityEngine.Object> things)
    {
        return string.Join(", ", things.Select(t => t == null ? "-" : t is Item i ? i.ItemName + " " + i.GetShopValue() + "G" : t is CharacterTemplate c ? c.Charname : t.name));
    }

    // What a run holds, written out: compared before the quit and after the continue.
    static List<string> RunState()
    {
        ProgressManager p = Progress;
        GlobalVariables g = GlobalVariables.instance;
        List<string> state = new List<string>
        {
            "gold " + p.Gold + ", wins " + p.TotalWins + ", level " + p.ProgressionLevel + "/" + p.ProgressionLevelMax + " " + p.ProgressionLevelWins + "-" + p.ProgressionLevelLosses
                + " of " + p.ProgressionLevelFightsRequired + " (max losses " + p.ProgressionLevelMaxLosses + "), chart " + string.Join("", p.ProgressionList.Select(b => b ? "W" : "L")),
            "teams " + p.HeroTeamName + " vs " + p.EnemyTeamName + ": " + Names(p.EnemyTeam) + ", difficulty " + p.difficultyLevel + ", enemy size " + ChangingVariables.instance.EnemyTeamSize,
            // No wish yet: "" in a new round, its sentinel once RedrawEmperorDemands has shown it.
            "emperor " + (p.EmpDemand == "" ? "NODEMAND" : p.EmpDemand) + " / " + (p.EmpDesire == "" ? "NODESIRE" : p.EmpDesire) + ", luck " + p.EventLuckBonusDefault,
            "event " + p.CurrentEvent?.id + " on " + p.CurrentEventAffectedCharacter + ", next " + p.NextEvent?.id + ", done " + string.Join(" ", p.CompletedEvents.Select(e => e.id)) + ", started " + Town.EventStarted,
            "roster " + Names(RosterManager.instance.Roster),
            "inventory " + Names(InventoryManager.instance.InventoryList),
            "shop " + Names(Town.ShopList),
            "recruits " + Names(Town.RecruitableList) + " " + string.Join(" ", Town.RecruitableList.Select(c => c.GetShopValue())),
            "settings " + g.ChosenGameDifficulty + " glory " + g.GloryLevel + " endless " + g.EndlessModeActivated + " challenges " + g.CountChallenges(),
        };
        List<List<Equipment>> gear = EquipmentManager.instance.ListOfHeroEquipLists;
        for (int i = 0; i < p.Team.Count; i++)
        {
            CharacterTemplate c = p.Team[i];
            state.Add(c == null ? "slot " + i + " empty, gear " + Names(gear[i]) : "slot " + i + " " + c.Charname + " " + c.Race + " injuries " + c.InjuryCount + " wins " + c.WinCount + "/" + c.LossCount
                + " STR " + c.STR.GetValue() + " AGI " + c.AGI.GetValue() + " WIS " + c.WIS.GetValue() + " VIT " + c.VIT.GetValue() + " HP " + c.CurrentHP + "/" + c.HP.GetValue() + " armor " + c.ARMOR.GetValue()
                + " skills " + Names(c.CharacterSkills) + " perks " + Names(c.CharacterPerks) + " gear " + Names(c.CharacterEquipList) + (c.CharacterEquipList == gear[i] ? "" : " (not its slot's list)"));
        }
        return state;
    }

    [Fact]
    public void M3_AGameLeftInTownContinuesAtTheNextStartAsItWasSaved()
    {
        GameHost host = NewGame(out string dir, null, "click EasyButton", "set InputField.text \"Brass Knuckles\"");
        Recruit(host, 0);
        Recruit(host, 1);
        host.Do("TownManager.OpenRecruitScreen");
        host.Do("drop " + Ref(Portrait(1)) + " RosterPanel");
        host.Do("TownManager.CloseRecruitScreen");
        Equipment gear = (Equipment)BuyCheapest(host, i => i is Equipment);
        // A spellbook set to teach the first hero's own skill, kept in the inventory.
        ((Spellbook)BuyCheapest(host, i => i is Spellbook)).TeachesSkill = Progress.Team[0].Skill1;
        host.Do("TownManager.OpenShop");
        NewEquipmentSlot slot = Engine.Live<NewEquipmentSlot>().Single(s => s.transform.parent == Town.H1EquipBar && s.equipSlot == gear.equipSlot);
        host.Do("drop " + Ref(Shown(gear).GetComponent<DragHandlerItem>()) + " " + Ref(slot));
        host.Do("TownManager.CloseShop");

        // A fight (it saves first), lost, and back to town: the new round's shop, recruits, enemy
        // team and event are prepared and saved. Then the player quits.
        Fight(host, win: false);
        host.Do("wait 2");
        List<string> saved = RunState();
        string screen = host.Do("screen");
        host.Do("quit");

        host = new GameHost(1, dir);
        host.Start();
        Assert.True(MainMenuScript.instance.ContinueGameButton.GetComponent<Button>().interactable);
        ContinueToTown(host);
        Assert.Equal(saved, RunState());
        Assert.Equal(screen, host.Do("screen"));
        // The hero's skill is the game's own again, so the book teaching it is refused.
        CharacterTemplate hero = Progress.Team[0];
        Assert.Same(DataTables.instance.ListOfSkills.Single(s => s.name == hero.Skill1.name), hero.Skill1);
        Assert.Contains("ErrorMessageText: MESSAGE/MESSAGE_skillknown", Teach(host, InventoryManager.instance.InventoryList.OfType<Spellbook>().Single()));

        // The run goes on from there: the event is answered and the next fight starts with the team.
        host.Do("EventController.ChooseChoice 1");
        host.Do("click LeaveButton");
        host.Do("TownManager.StartFight");
        host.Do("wait 1");
        Assert.Equal("GladGBattle", Engine.ActiveScene);
        Assert.Same(hero, BattleProcessor.instance.HerosInBattle[0].ThisCharacter);
    }

    [Fact]
    public void M3_ASaveThatLacksAKeyStillLiftsTheLoadScreen()
    {
        GameHost host = NewGame(out string dir, null);
        Recruit(host, 0);
        host.Do("TownManager.StartFight");
        host.Do("quit");
        // As a save written only without its full-save block would be.
        string file = Path.Combine(dir, "Data.es3");
        Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
        data.Remove("TotalWins");
        File.WriteAllText(file, data.ToString());

        host = new GameHost(1, dir);
        host.Start();
        ContinueToTown(host);
    }

    // Continue from the main menu: the town is loaded and the load screen is lifted.
    static void ContinueToTown(GameHost host)
    {
        host.Do("click ContinueGameButton");
        host.Do("wait 3");
        Assert.Equal("Town", Engine.ActiveScene);
        Assert.False(SaveManager.instance.LoadActive);
        Assert.Equal(0f, SaveManager.instance.LoadScreen.alpha);
        Assert.False(SaveManager.instance.LoadScreen.blocksRaycasts);
    }

    static List<HallOfFameEntry> HallOfFame(GameHost host)
    {
        host.Do("click HallOfFameButton");
        return MainMenuScript.instance.HallOfFameEntryParent.transform.Cast<Transform>().Select(t => t.GetComponent<HallOfFameEntry>()).ToList();
    }

    static string Row(HallOfFameEntry entry)
    {
        return string.Join(" ", new[] { entry.Rank.text, entry.Score.text, entry.TeamName.text }
            .Concat(entry.UnitPanel.transform.Cast<Transform>().Select(u => u.GetComponent<HallOfFameUnit>()).Select(u => u.CharName.text + " " + u.CharPortrait.sprite.name)));
    }

    [Fact]
    public void Presets_TheNewGameChoicesAndTheGamesPlayedComeBackAtTheNextStart()
    {
        GameHost host = NewGame(out string dir, new Dictionary<string, object> { ["TotalGameWins"] = 3 }, "click EasyButton", "set InputField.text \"Brass Knuckles\"", "click EndlessModeToggle");
        Assert.True(GlobalVariables.instance.EndlessModeActivated);
        host.Do("quit");

        host = new GameHost(1, dir);
        host.Start();
        MainMenuScript menu = MainMenuScript.instance;
        host.Do("click NewGameButton");
        Assert.Equal("Brass Knuckles", menu.TeamName.text);
        Assert.Equal(1, menu.DifficultySetting);
        Assert.False(menu.EasyButton.interactable);
        Assert.True(menu.EndlessModeToggle.isOn);
        // One game played: no first-game message this time.
        host.Do("click StartFightButton");
        Assert.False(menu.FirstGameMessage.activeSelf);
        Assert.Equal(2, ES3.Load<int>("GamesPlayed", "Profile.es3"));
    }

    [Fact]
    public void T12_TheLastLevelWonEndsTheRunWithItsScoreUnlocksAndHallOfFameEntry()
    {
        Dictionary<string, object> profile = new Dictionary<string, object>
        {
            ["TotalGameWins"] = 2, ["GamesPlayed"] = 2, ["HighScore1"] = new List<string> { "100", "Old Guard", "Ann", "Elf" }
        };
        // Seven of the eight challenges done before on normal; the run plays the eighth (small team).
        foreach (string done in new[] { "DeadisDead", "Burlyenemies", "Longtournament", "NeedyEmperor", "Randomskills", "Nodeaths", "Nolosses" }) profile["ChallengeCompleted" + done] = true;
        GameHost host = NewGame(out string dir, profile, "set InputField.text \"Brass Knuckles\"", "click AdditionalGloryToggle", "click ChallengesButton", "click Challenge6Toggle");
        Assert.Equal((1, true), (GlobalVariables.instance.GloryLevel, GlobalVariables.instance.ChallengeSmallTeam));
        Recruit(host, 0);
        CharacterTemplate hero = Progress.Team[0];

        // Five levels of three fights, all won, then the final: a full tournament takes sixteen
        // fights, so the progression is put at the final through ProgressManager's fields.
        Progress.ProgressionLevel = 6;
        Progress.TotalWins = 15;
        Progress.ProgressionList = Enumerable.Repeat(true, 15).ToList();
        Fight(host, win: true);

        Assert.True(Progress.GameHasEnded);
        Assert.True(Town.VictoryAnimationTrophy.activeSelf);
        Assert.False(File.Exists(Path.Combine(dir, "Data.es3")));
        Assert.Equal(new[] { "ACH_Win1", "ACH_WinAllMatches", "ACH_EmptyGraveyard", "ACH_NormalChallengesCompleted" }, SteamAchievements.instance.UnlockedAchievements);
        Assert.Equal(3, ES3.Load<int>("TotalGameWins", "Profile.es3"));
        Assert.Equal(2, ES3.Load<int>("GloryLevelUnlocked", "Profile.es3"));
        Assert.True(ES3.Load<bool>("ChallengeCompletedSmallteam", "Profile.es3"));
        Assert.False(ES3.Load<bool>("ChallengeCompletedSmallteamEasy", "Profile.es3"));
        // Gold / 100, 10 a won fight and the kills, times 8 on normal, plus a tenth for the
        // challenge and one for the glory level.
        int score = Mathf.RoundToInt((Progress.Gold / 100 + 16 * 10 + hero.KillCount) * 8 * 1.2f);
        Assert.Equal(new List<string> { score.ToString(), "Brass Knuckles", hero.Charname, hero.Race.ToString() }, ES3.Load<List<string>>("HighScore2", "Profile.es3"));

        // The trophy plays for six seconds, then the end screen with the third win's unlock.
        host.Do("wait 6.5");
        Assert.False(Town.VictoryAnimationTrophy.activeSelf);
        string screen = host.Do("screen");
        Assert.Contains("EndScreenTitle: <color=#FFF475>UI.ENDSCREEN/UI.ENDSCREEN_victory</color>", screen);
        Assert.Contains("EndScreenTeamName: Brass Knuckles", screen);
        Assert.Contains("EndScreenDetails: <size=26>UI.ENDSCREEN/UI.ENDSCREEN_score: <color=#66FF4A>" + score + "</color></size>", screen);
        Assert.Contains("RewardPopUpText: <size=24>UI.ENDSCREEN/UI.ENDSCREEN_unlockedpopup\n    UI.NEWGAME/UI.NEWGAME_setting_endless!</size>", screen);
        Assert.True(Town.EndScreenLaurel.activeSelf);

        host.Do("click EndScreenMainMenuButton");
        Assert.Equal("MainMenu", Engine.ActiveScene);
        Assert.False(MainMenuScript.instance.ContinueGameButton.GetComponent<Button>().interactable);
        Assert.Equal(new[] { "#1 " + score + " Brass Knuckles " + hero.Charname + " " + hero.Race, "#2 100 Old Guard Ann Elf" }, HallOfFame(host).Select(Row));

        // The next start reads the new profile: three wins, glory level 2 open, the eighth trophy.
        host = new GameHost(1, dir);
        host.Start();
        MainMenuScript menu = MainMenuScript.instance;
        screen = host.Do("click NewGameButton") + host.Do("screen");
        Assert.Contains("TotalWinsText: UI.NEWGAME/UI.NEWGAME_totalwins <color=white>3</color>", screen);
        Assert.True(menu.EndlessModeToggle.interactable);
        Assert.True(menu.Challenge6Trophy.activeSelf);
        Assert.Equal(1, menu.GloryLevel);
        host.Do("click GloryRightButton");
        Assert.Equal(2, menu.GloryLevel);
    }

    [Fact]
    public void T12_LosingTooOftenEndsTheRunOnTheDefeatScreenWithoutAnEntry()
    {
        // The no-losses challenge allows one loss a level.
        GameHost host = NewGame(out string dir, new Dictionary<string, object> { ["TotalGameWins"] = 1, ["GamesPlayed"] = 1 }, "click ChallengesButton", "click Challenge8Toggle");
        Recruit(host, 0);
        Fight(host, win: false);

        Assert.True(Progress.GameHasEnded);
        string screen = host.Do("screen");
        Assert.Contains("EndScreenTitle: <color=#FF4040>UI.ENDSCREEN/UI.ENDSCREEN_defeat</color>", screen);
        Assert.Contains("EndScreenDescription1: \n    UI.ENDSCREEN/UI.ENDSCREEN_defeatdesc1", screen);
        Assert.DoesNotContain("ENDSCREEN_score", screen);
        Assert.True(Town.EndScreenThorns.activeSelf);
        Assert.False(File.Exists(Path.Combine(dir, "Data.es3")));
        Assert.Empty(SteamAchievements.instance.UnlockedAchievements);

        host.Do("click EndScreenMainMenuButton");
        Assert.Equal("MainMenu", Engine.ActiveScene);
        Assert.False(MainMenuScript.instance.ContinueGameButton.GetComponent<Button>().interactable);
        Assert.Empty(HallOfFame(host));
        Assert.Equal(1, ES3.Load<int>("TotalGameWins", "Profile.es3"));
        Assert.False(ES3.Load<bool>("ChallengeCompletedNolosses", "Profile.es3"));
    }

    [Fact]
    public void T12_AnEndlessRunLostKeepsItsWinsAsTheEndlessRecord()
    {
        GameHost host = NewGame(out string dir, new Dictionary<string, object> { ["TotalGameWins"] = 3, ["GamesPlayed"] = 3 }, "set InputField.text \"Brass Knuckles\"", "click EndlessModeToggle");
        Recruit(host, 0);
        CharacterTemplate hero = Progress.Team[0];
        Fight(host, win: true);
        host.Do("wait 3");
        host.Do("EventController.ChooseChoice 1");
        host.Do("click LeaveButton");
        // Endless mode allows no loss: the first one ends the run, one win long.
        Fight(host, win: false);

        string screen = host.Do("screen");
        Assert.Contains("EndScreenTitle: <color=#FF4040>UI.ENDSCREEN/UI.ENDSCREEN_defeat</color>", screen);
        Assert.Contains("EndScreenDetails: UI.ENDSCREEN/UI.ENDSCREEN_difficulty: UI.NEWGAME/UI.NEWGAME_normal\n    UI.NEWGAME/UI.NEWGAME_setting_endless", screen);
        Assert.False(File.Exists(Path.Combine(dir, "Data.es3")));
        Assert.Equal(1, ES3.Load<int>("HighestEndlessScore", "Profile.es3"));
        Assert.Equal(new List<string> { "1", "Brass Knuckles", hero.Charname, hero.Race.ToString() }, ES3.Load<List<string>>("HighScoreEndless", "Profile.es3"));

        host.Do("click EndScreenMainMenuButton");
        Assert.Equal(new[] { "∞ 1 Brass Knuckles " + hero.Charname + " " + hero.Race }, HallOfFame(host).Select(Row));
        host = new GameHost(1, dir);
        host.Start();
        Assert.Contains("HighestEndlessScoreText: UI.NEWGAME/UI.NEWGAME_endlessscore <color=white>1</color>", host.Do("click NewGameButton") + host.Do("screen"));
    }
}
