using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The steps the tests share, played through the host (seed 1); the test classes use them by
// `using static Play;`.
static class Play
{
    public static TownManager Town { get { return TownManager.instance; } }
    public static ProgressManager Progress { get { return ProgressManager.instance; } }
    public static UIManager UI { get { return UIManager.instance; } }
    public static BattleProcessor BP { get { return BattleProcessor.instance; } }
    public static EnemyBattler Hero { get { return BP.HerosInBattle[0]; } }
    public static EnemyBattler Enemy { get { return BP.EnemiesInBattle[0]; } }

    // A host on a fresh engine with its own empty save folder.
    public static GameHost NewHost(out string saveDir)
    {
        saveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        return new GameHost(1, saveDir);
    }

    // A new host started on the main menu, on Profile.es3 as earlier runs left it.
    public static GameHost Started(out string dir, Dictionary<string, object> profile = null)
    {
        GameHost host = NewHost(out dir);
        foreach (var pair in profile ?? new Dictionary<string, object>()) ES3.Save(pair.Key, pair.Value, "Profile.es3");
        host.Start();
        return host;
    }

    // Main menu -> New game, the New Game screen set by the commands given -> start (past the
    // first-game message) -> Town.
    public static GameHost ToTown(GameHost host, params string[] newGameSettings)
    {
        host.Do("click NewGameButton");
        foreach (string command in newGameSettings) host.Do(command);
        host.Do("click StartFightButton");
        if (Engine.ActiveScene != "Town") host.Do("click FirstGameMessageOkButton");
        host.Do("wait 1");
        return host;
    }

    // Started, then into the town.
    public static GameHost InTown(out string dir, Dictionary<string, object> profile = null, params string[] newGameSettings)
    {
        return ToTown(Started(out dir, profile), newGameSettings);
    }

    // "Type#n" for a live component, as the host addresses it.
    public static string Ref<T>(T component) where T : Component
    {
        return typeof(T).Name + "#" + (Engine.Live<T>().IndexOf(component) + 1);
    }

    public static string Screen(GameHost host)
    {
        return host.Do("screen");
    }

    // Recruits the recruit slot at index (0-based) through the showcase window.
    public static CharacterTemplate Recruit(GameHost host, int index)
    {
        host.Do("TownManager.OpenRecruitScreen");
        RecruitSlot slot = Engine.Live<RecruitSlot>()[index];
        CharacterTemplate recruit = slot.Recruitable;
        host.Do(Ref(slot) + ".ShowDetails");
        host.Do("RecruitShowcaseWindow.Recruitchosen");
        host.Do("TownManager.CloseRecruitScreen");
        return recruit;
    }

    // Buys the item of the shop slot (the shop open).
    public static Item Buy(GameHost host, ShopSlot slot)
    {
        Item item = slot.Item.containeditem;
        host.Do(Ref(slot) + ".BuyItem");
        return item;
    }

    // The inventory's or the equipment bar's picture of the item, the one that can be dragged.
    public static ItemDetails Shown(Item item)
    {
        return Engine.Live<ItemDetails>().First(d => d.containeditem == item && d.GetComponent<DragHandlerItem>() != null);
    }

    // A spellbook in the inventory used on the first hero through its tooltip's learn button,
    // the pointer moved from the book onto the tooltip.
    public static string Teach(GameHost host, Spellbook book)
    {
        host.Do(Ref(Shown(book)) + ".OnPointerEnter");
        host.Do(Ref(Shown(book)) + ".OnPointerExit");
        host.Do(Ref(UI.TooltipSpellbook.GetComponent<TooltipHelperScript>()) + ".OnPointerEnter");
        host.Do("wait 0.5");
        host.Do("click LearnButton");
        string output = host.Do("click UnitSelectionButton(Clone)");
        return output + host.Do("screen");
    }

    // The portrait of the team slot at index (0-based) in the town.
    public static DragHandlerCharacter Portrait(int index)
    {
        return Town.TeamPanel.GetChild(index).Find("PortraitPanel/PortraitPicture").GetComponent<DragHandlerCharacter>();
    }

    // From the town to a fight and back: the battle's result as BattleProcessor's VICTORY records
    // it, then the way back to town.
    public static void BackFromAWonFight(GameHost host)
    {
        Progress.TotalWins++;
        Progress.ProgressionLevelWins++;
        Progress.ProgressionList.Add(true);
        host.Do("BattleProcessor.EndBattle");
        host.Do("wait 1");
    }

    // Runs frames until the hero waits for a command on its turn.
    public static void HeroTurn(GameHost host)
    {
        for (int i = 0; i < 400 && !HeroMayAct(); i++) host.Do("wait 0.1");
        Assert.True(HeroMayAct());
    }

    public static bool HeroMayAct()
    {
        return BP.CurrentCharacter == Hero && Hero.CharacterState == EnemyBattler.CharacterStates.MOVE && !Hero.ActionCooldown && !BP.GameIsOver;
    }

    // An arrow button pressed, then the 0.25 s button cooldown let run out.
    public static void Arrow(GameHost host, string direction)
    {
        host.Do("BattleProcessor.Arrow" + direction);
        host.Do("wait 0.3");
    }

    // The arrow pointing from the hero at the unit.
    public static string Toward(EnemyBattler unit)
    {
        Vector3 d = unit.transform.position - Hero.transform.position;
        return (d.y > 0 ? "N" : d.y < 0 ? "S" : "") + (d.x > 0 ? "E" : d.x < 0 ? "W" : "");
    }

    public static int Distance(EnemyBattler unit)
    {
        Vector3 d = unit.transform.position - Hero.transform.position;
        return Mathf.RoundToInt(Math.Max(Math.Abs(d.x), Math.Abs(d.y)));
    }

    // Hero turns spent stepping toward the enemy until it stands within range.
    public static void Approach(GameHost host, int range)
    {
        for (int i = 0; i < 20; i++)
        {
            HeroTurn(host);
            if (Distance(Enemy) <= range) return;
            Arrow(host, Toward(Enemy));
        }
        Assert.Fail("the enemy never came within " + range);
    }

    // Hero turns of melee, stepping toward the enemy, until the battle ends.
    public static void FightToTheEnd(GameHost host)
    {
        for (int i = 0; i < 40 && !BP.GameIsOver; i++)
        {
            Approach(host, 1);
            Arrow(host, Toward(Enemy));
        }
        Assert.True(BP.GameIsOver);
    }
}
