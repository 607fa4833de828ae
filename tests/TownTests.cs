/*
 * Tests of the town screen, each starting a fresh game through the host and driving it with text
 * commands ("click", "drop", "set", "wait", or a method called by name), then checking the live
 * objects and the text that Screen(host) returns. ShopSlotWith and EmptyInventorySlot pick drop
 * and buy targets among the live UI objects. The tests read the results off shared instances such
 * as Progress, Town, UI, InventoryManager.instance and EquipmentManager.instance. Several tests
 * write fields directly, such as the team, the roster or the next event, to reach a case without
 * playing up to it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// What the town does, played through the host from the main menu (seed 1).
public class TownTests
{
    /// <summary>
    /// The first live shop slot whose item matches; slots holding no item, or an item whose
    /// contained item is gone, are skipped so the match only sees real items. First throws when
    /// nothing matches, which fails the calling test.
    /// </summary>
    static ShopSlot ShopSlotWith(System.Func<Item, bool> match)
    {
        return Engine.Live<ShopSlot>().First(s => s.Item != null && s.Item.containeditem != null && match(s.Item.containeditem));
    }

    /// <summary>
    /// A slot with no child holds no item icon, so it is free; only slots parented directly to the
    /// town's inventory panel count, which leaves out sell-window and equipment slots.
    /// </summary>
    static Slot EmptyInventorySlot()
    {
        return Engine.Live<Slot>().First(s => s.transform.parent == Town.InventoryItemPanel && s.transform.childCount == 0);
    }

    [Fact]
    public void T1_ANewGameEntersTownWithShopRecruitsEnemiesChartAndTheManagersWelcome()
    {
        // The save directory is discarded because this test reads no files.
        GameHost host = InTown(out _);

        Assert.Equal("Town", Engine.ActiveScene);
        // The shop's data list and the slots drawn under its panel must both hold ShopItems
        // entries.
        Assert.Equal(ChangingVariables.instance.ShopItems, Town.ShopList.Count);
        Assert.Equal(ChangingVariables.instance.ShopItems, Town.ShopPanel.childCount);
        Assert.Equal(ChangingVariables.instance.RecruitAmount, Town.RecruitableList.Count);
        // The first round's enemy team has one member.
        Assert.Single(Progress.EnemyTeam);
        Assert.False(string.IsNullOrEmpty(Progress.EnemyTeamName));
        // The first fight's mark on the chart shows the next-fight sprite, and the chart is fully
        // visible (alpha 1).
        Assert.Same(Town.ProgressionNextFight, Town.ProgressionLevel1FightPanel.GetChild(0).GetComponent<Image>().sprite);
        Assert.Equal(1f, Town.ProgressionLevel1FightPanel.parent.GetComponent<CanvasGroup>().alpha);
        Assert.True(Town.FirstTimeRecruitText.activeSelf);
        string screen = Screen(host);
        // A new normal game starts with 300 gold.
        Assert.Contains("GoldAmount: 300", screen);
        Assert.Contains("Difficulty: UI.NEWGAME/UI.NEWGAME_normal", screen);
        Assert.Contains("InfoScreenText: UI.TOWN/UI.TOWN_managermsg1", screen);

        // Closing the manager's welcome starts no event before the first fight.
        host.Do("click InfoOkButton");
        Assert.False(Town.InfoScreenBackground.activeSelf);
        Assert.False(Town.EventStarted);
    }

    [Fact]
    public void T1_BackFromABattleTheRunsObjectsStayAndTheNewTownRedrawsThem()
    {
        // The objects taken here are compared after the fight to tell which survive the scene
        // change and which are made anew.
        GameHost host = InTown(out _);
        CharacterTemplate hero = Recruit(host, 0);
        ProgressManager progress = Progress;
        UIManager ui = UI;
        TownManager firstTown = Town;

        host.Do("TownManager.StartFight");
        Assert.Equal("GladGBattle", Engine.ActiveScene);
        BackFromAWonFight(host);

        Assert.Equal("Town", Engine.ActiveScene);
        // ProgressManager and UIManager are the same objects and DataTables stays single, while
        // the TownManager is a new one.
        Assert.Same(progress, Engine.Live<ProgressManager>().Single());
        Assert.Same(ui, Engine.Live<UIManager>().Single());
        Assert.Single(Engine.Live<DataTables>());
        Assert.NotSame(firstTown, Town);
        Assert.Same(hero, Progress.Team[0]);
        // The surviving managers are pointed at the new town's panels, so they draw into the
        // current scene rather than into the first town's.
        Assert.Same(Town.RosterPanel, RosterManager.instance.RosterPanel);
        Assert.Same(Town.InventoryItemPanel, InventoryManager.instance.InventoryPanel);
        Assert.Same(Town.H1EquipBar, EquipmentManager.instance.H1EquipBar);
        Assert.Equal(ChangingVariables.instance.ShopItems, Town.ShopPanel.childCount);
        // After the first round the enemy team follows EnemyTeamSize instead of the single enemy
        // of the start.
        Assert.Equal(ChangingVariables.instance.EnemyTeamSize, Progress.EnemyTeam.Count);
        // The chart now reads a victory in its first mark and the next fight in its second.
        Assert.Same(Town.ProgressionVictory, Town.ProgressionLevel1FightPanel.GetChild(0).GetComponent<Image>().sprite);
        Assert.Same(Town.ProgressionNextFight, Town.ProgressionLevel1FightPanel.GetChild(1).GetComponent<Image>().sprite);
        // A new round: its event is prepared, saved and shown.
        Assert.NotNull(Progress.CurrentEvent);
        // The event is drawn at once, its title key built from the event id and the hero shown by
        // name.
        Assert.True(Town.EventStarted);
        Assert.True(Town.EventPanel.gameObject.activeSelf);
        string screen = Screen(host);
        Assert.Contains("Title: EVENT/EVENT_" + Progress.CurrentEvent.id + "title", screen);
        Assert.Contains("Name: " + hero.Charname, screen);
    }

    [Fact]
    public void T1_EndlessModeShowsTheWinCounterInsteadOfTheChart()
    {
        // The profile holds three game wins so the endless toggle can be turned on in the new-game
        // screen.
        GameHost host = InTown(out _, new Dictionary<string, object> { ["TotalGameWins"] = 3, ["GamesPlayed"] = 3 }, "click EndlessModeToggle");

        Assert.True(GlobalVariables.instance.EndlessModeActivated);
        // The chart window is hidden and the counter of endless wins starts at 0.
        Assert.False(Town.ProgressionWindow.gameObject.activeSelf);
        Assert.Contains("EndlessCounter: 0", Screen(host));
    }

    [Fact]
    public void T2_TheShopSellsIntoTheInventoryForGold()
    {
        GameHost host = InTown(out _);
        // Opening the shop shows the inventory beside it; closing hides both.
        host.Do("TownManager.OpenShop");
        Assert.True(Town.ShopBackground.gameObject.activeSelf);
        Assert.True(Town.Inventory.gameObject.activeSelf);

        // The price is read before buying, while the slot still holds the item.
        ShopSlot slot = Engine.Live<ShopSlot>()[0];
        int price = slot.Item.containeditem.GetShopValue();
        Item item = Buy(host, slot);

        // Starting gold less the price: an item of 45 gold leaves 255.
        Assert.Equal(300 - price, Progress.Gold);
        Assert.Contains(item, InventoryManager.instance.InventoryList);
        Assert.DoesNotContain(item, Town.ShopList);
        // A sold slot hides its buy button, so the item cannot be bought twice.
        Assert.False(slot.BuyButton.gameObject.activeSelf);
        string screen = Screen(host);
        Assert.Contains("GoldAmount: " + (300 - price), screen);
        // One item in an inventory of 20 places.
        Assert.Contains("InventoryCount: 1 / 20", screen);

        host.Do("TownManager.CloseShop");
        Assert.False(Town.ShopBackground.gameObject.activeSelf);
        Assert.False(Town.Inventory.gameObject.activeSelf);
    }

    [Fact]
    public void T2_WithoutGoldOrRoomTheShopShowsItsErrorAndKeepsTheItem()
    {
        GameHost host = InTown(out _);
        host.Do("TownManager.OpenShop");
        // Buying the dearest item first leaves the least gold one purchase can, so an item dearer
        // than what is left can be found next.
        Buy(host, Engine.Live<ShopSlot>().OrderByDescending(s => s.Item.containeditem.GetShopValue()).First());
        int gold = Progress.Gold;
        // The gold is held in a local so the lambda compares against the amount after the first
        // purchase.
        ShopSlot tooDear = ShopSlotWith(i => i.GetShopValue() > gold);

        // BuyItem is called on the slot directly; a refusal must keep both the gold and the shop's
        // item.
        host.Do(Ref(tooDear) + ".BuyItem");
        Assert.Contains("ErrorMessageText: MESSAGE/MESSAGE_nogold", Screen(host));
        Assert.Equal(gold, Progress.Gold);
        Assert.Contains(tooDear.Item.containeditem, Town.ShopList);

        while (InventoryManager.instance.IsThereRoom()) InventoryManager.instance.AddToInventory(Object.Instantiate(Town.ShopList[0]));
        // An affordable item is chosen so the refusal can only come from the full inventory, not
        // from the gold.
        ShopSlot cheap = ShopSlotWith(i => i.GetShopValue() <= gold);
        host.Do(Ref(cheap) + ".BuyItem");
        Assert.Contains("ErrorMessageText: MESSAGE/MESSAGE_invfull", Screen(host));
        Assert.Equal(gold, Progress.Gold);
        Assert.Contains(cheap.Item.containeditem, Town.ShopList);
    }

    [Fact]
    public void T3_TheSellWindowPaysItsPriceAndReturnsWhatIsLeft()
    {
        GameHost host = InTown(out _);
        host.Do("TownManager.OpenShop");
        Item first = Buy(host, Engine.Live<ShopSlot>()[0]);
        Item second = Buy(host, Engine.Live<ShopSlot>()[1]);
        // While the sell window is open the sell button reads "back".
        host.Do("TownManager.ShowSellWindow");
        Assert.True(Town.SellWindow.gameObject.activeSelf);
        Assert.Equal("UI.OPTIONS/UI.OPTIONS_back", Town.SellButtonText.text);

        // The sell window's slots are those parented to its panel, in panel order.
        List<Slot> sellSlots = Engine.Live<Slot>().Where(s => s.transform.parent == SellWindowManager.instance.SellWindowPanel).ToList();
        // An item dropped into the sell window leaves the inventory at once; its price is the shop
        // value times SellVariable, rounded, e.g. 50 times 0.4 gives 20.
        host.Do("drop " + Ref(Shown(first).GetComponent<DragHandlerItem>()) + " " + Ref(sellSlots[0]));
        int price = Mathf.RoundToInt(first.GetShopValue() * ChangingVariables.instance.SellVariable);
        Assert.DoesNotContain(first, InventoryManager.instance.InventoryList);
        Assert.Contains("SellPriceText: " + price + " G", Screen(host));

        int gold = Progress.Gold;
        // Selling pays the listed price, empties the sell list and resets the shown total to 0.
        host.Do("SellWindowManager.SellItems");
        Assert.Equal(gold + price, Progress.Gold);
        Assert.Empty(SellWindowManager.instance.SellList);
        Assert.Contains("SellPriceText: 0 G", Screen(host));

        // An item left in the sell window when it is hidden goes back into the inventory instead
        // of being lost, and the button text returns to "sell".
        host.Do("drop " + Ref(Shown(second).GetComponent<DragHandlerItem>()) + " " + Ref(sellSlots[1]));
        Assert.DoesNotContain(second, InventoryManager.instance.InventoryList);
        host.Do("TownManager.HideSellWindow");
        Assert.Contains(second, InventoryManager.instance.InventoryList);
        Assert.False(Town.SellWindow.gameObject.activeSelf);
        Assert.Equal("UI.TOWN/UI.TOWN_sell", Town.SellButtonText.text);
    }

    [Fact]
    public void T4_GearDraggedOntoItsSlotIsWornAndDraggedBackIsTakenOff()
    {
        GameHost host = InTown(out _);
        CharacterTemplate hero = Recruit(host, 0);
        host.Do("TownManager.OpenShop");
        // Gear whose stat modifiers sum above zero changes at least one stat when worn, which the
        // stat checks below rely on.
        Equipment gear = (Equipment)Buy(host, ShopSlotWith(i => i is Equipment e && e.STRmodifier + e.AGImodifier + e.WISmodifier + e.VITmodifier > 0));
        // The stats are read before anything is worn, as the base for the sums below.
        int strength = hero.STR.GetValue(), agility = hero.AGI.GetValue(), wisdom = hero.WIS.GetValue(), vitality = hero.VIT.GetValue();
        // The first hero's equipment bar: the slots parented to H1EquipBar.
        List<NewEquipmentSlot> bar = Engine.Live<NewEquipmentSlot>().Where(s => s.transform.parent == Town.H1EquipBar).ToList();

        // A slot of another kind refuses the gear: it stays in the inventory and nothing is worn.
        NewEquipmentSlot wrong = bar.First(s => s.equipSlot != gear.equipSlot);
        host.Do("drop " + Ref(Shown(gear).GetComponent<DragHandlerItem>()) + " " + Ref(wrong));
        Assert.Contains(gear, InventoryManager.instance.InventoryList);
        Assert.Empty(EquipmentManager.instance.Hero1Equipment);

        // Single: the bar has exactly one slot of each kind.
        NewEquipmentSlot right = bar.Single(s => s.equipSlot == gear.equipSlot);
        host.Do("drop " + Ref(Shown(gear).GetComponent<DragHandlerItem>()) + " " + Ref(right));
        Assert.DoesNotContain(gear, InventoryManager.instance.InventoryList);
        Assert.Equal(new[] { gear }, EquipmentManager.instance.Hero1Equipment);
        // The hero's equipment list is the manager's Hero1Equipment list itself, so what the bar
        // holds is what the hero wears.
        Assert.Same(EquipmentManager.instance.Hero1Equipment, hero.CharacterEquipList);
        Assert.Equal(strength + gear.STRmodifier, hero.STR.GetValue());
        Assert.Equal(agility + gear.AGImodifier, hero.AGI.GetValue());
        Assert.Equal(wisdom + gear.WISmodifier, hero.WIS.GetValue());
        Assert.Equal(vitality + gear.VITmodifier, hero.VIT.GetValue());
        // The slot's placeholder (its first child) is hidden while the gear is worn and shown
        // again once it is taken off.
        Assert.Equal(0, right.transform.GetChild(0).GetComponent<CanvasGroup>().alpha);

        // Dropping the worn gear on a free inventory slot takes it off and the stats return to
        // their earlier values.
        host.Do("drop " + Ref(Shown(gear).GetComponent<DragHandlerItem>()) + " " + Ref(EmptyInventorySlot()));
        Assert.Contains(gear, InventoryManager.instance.InventoryList);
        Assert.Empty(EquipmentManager.instance.Hero1Equipment);
        Assert.Equal(strength, hero.STR.GetValue());
        Assert.Equal(vitality, hero.VIT.GetValue());
        Assert.Equal(1, right.transform.GetChild(0).GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void T5_AChosenRecruitJoinsTheTeamForItsPrice()
    {
        GameHost host = InTown(out _);
        host.Do("TownManager.OpenRecruitScreen");
        Assert.True(Town.RecruitBackground.gameObject.activeSelf);
        RecruitSlot slot = Engine.Live<RecruitSlot>()[0];
        CharacterTemplate recruit = slot.Recruitable;
        // The price is read before hiring, since the slot no longer holds the recruit afterwards.
        int price = recruit.GetShopValue();

        // The output of ShowDetails and the screen text are joined so the checks can look at both.
        string screen = host.Do(Ref(slot) + ".ShowDetails") + Screen(host);
        Assert.Same(recruit, RecruitShowcaseWindow.instance.CurrentlyShownCharacter);
        Assert.Contains(recruit.Charname + "</color>", screen);
        // The skill count is shown out of 4.
        Assert.Contains("SkillsText: TOOLTIP/TOOLTIP_character_skills " + recruit.HowManySkills() + " / 4", screen);
        // Showing a recruit's details hides the first-time recruit hint.
        Assert.False(Town.FirstTimeRecruitText.activeSelf);

        // The recruit fills the first team slot, its price is paid and its slot is emptied and
        // disabled.
        host.Do("click RecruitChosenButton");
        Assert.Same(recruit, Progress.Team[0]);
        Assert.Equal(300 - price, Progress.Gold);
        Assert.DoesNotContain(recruit, Town.RecruitableList);
        Assert.Null(slot.Recruitable);
        Assert.False(slot.GetComponent<Button>().interactable);
        screen = Screen(host);
        Assert.Contains("Name: " + recruit.Charname, screen);
        Assert.Contains("GoldAmount: " + (300 - price), screen);
    }

    [Fact]
    public void T5_ARecruitTooDearIsRefused()
    {
        GameHost host = InTown(out _);
        // The slots are ordered dearest first; the second dearest is hired, and the dearest must
        // then cost more than what is left, e.g. prices of 180 and 150 leave 150 gold against 180.
        List<RecruitSlot> byPrice = Engine.Live<RecruitSlot>().OrderByDescending(s => s.Recruitable.GetShopValue()).ToList();
        RecruitSlot dear = byPrice[0];
        // Recruit takes a slot's position, so the chosen slot is mapped back to its index.
        Recruit(host, Engine.Live<RecruitSlot>().IndexOf(byPrice[1]));
        int gold = Progress.Gold;
        Assert.True(dear.Recruitable.GetShopValue() > gold);

        host.Do("TownManager.OpenRecruitScreen");
        host.Do(Ref(dear) + ".ShowDetails");
        // Recruitchosen is called by name so its log output can be read.
        string output = host.Do("RecruitShowcaseWindow.Recruitchosen");
        Assert.Contains("Recruit was not successful", output);
        Assert.Contains("ErrorMessageText: MESSAGE/MESSAGE_nogold", Screen(host));
        Assert.Equal(gold, Progress.Gold);
        // The refused recruit stays in its slot and the team keeps its one member.
        Assert.Equal(1, Progress.GetTeamSize());
        Assert.NotNull(dear.Recruitable);
    }

    [Fact]
    public void T6_PortraitsMoveBetweenTeamSlotsAndTheRoster()
    {
        GameHost host = InTown(out _);
        CharacterTemplate first = Recruit(host, 0);
        CharacterTemplate second = Recruit(host, 1);
        host.Do("TownManager.OpenRecruitScreen");
        // One drag handler per team slot, found by its path under the slot; the list is kept so
        // the same handlers are used after the moves.
        List<DragHandlerCharacter> team = Town.TeamPanel.Cast<Transform>().Select(slot => slot.Find("PortraitPanel/PortraitPicture").GetComponent<DragHandlerCharacter>()).ToList();

        // Dropping the second hero on the roster empties team slot 1 and hides its portrait; the
        // roster holds 1 of 10 places.
        host.Do("drop " + Ref(team[1]) + " RosterPanel");
        Assert.Null(Progress.Team[1]);
        Assert.Equal(new[] { second }, RosterManager.instance.Roster);
        Assert.Contains("RosterCount: 1 / 10", Screen(host));
        Assert.False(team[1].gameObject.activeSelf);

        // The roster's only portrait is the one handler parented to the roster panel.
        DragHandlerCharacter bar = Engine.Live<DragHandlerCharacter>().Single(d => d.transform.parent == Town.RosterPanel);
        Assert.Same(second, bar.Character);
        // TeamSlot4 is index 3 of the team; the hero's equipment list becomes that slot's
        // Hero4Equipment, so gear follows the slot, not the hero.
        host.Do("drop " + Ref(bar) + " TeamSlot4");
        Assert.Same(second, Progress.Team[3]);
        Assert.Empty(RosterManager.instance.Roster);
        Assert.Same(EquipmentManager.instance.Hero4Equipment, second.CharacterEquipList);

        // Dropping one team portrait on another swaps the two heroes, their equipment lists and
        // the names drawn in the team panel.
        host.Do("drop " + Ref(team[0]) + " " + Ref(team[3]));
        Assert.Same(second, Progress.Team[0]);
        Assert.Same(first, Progress.Team[3]);
        Assert.Same(EquipmentManager.instance.Hero1Equipment, second.CharacterEquipList);
        Assert.Equal(second.Charname, Town.TeamPanel.GetChild(0).Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(first.Charname, Town.TeamPanel.GetChild(3).Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void T7_TheTrainerRaisesAStatOrHealsForGoldAndRefusesWithoutIt()
    {
        GameHost host = InTown(out _);
        CharacterTemplate hero = Recruit(host, 0);
        host.Do("TownManager.OpenGuildhouse");
        Assert.True(Town.GuildHouseBackground.gameObject.activeSelf);
        DragHandlerCharacter portrait = Portrait(0);

        // A hero seated at the trainer leaves its team slot until it is taken back.
        host.Do("drop " + Ref(portrait) + " TrainBar");
        Assert.Same(hero, Trainer.instance.Character);
        Assert.Null(Progress.Team[0]);
        Assert.Contains("Name: " + hero.Charname, Screen(host));

        // The cost is taken from the base value before training, e.g. a base of 5 costs 110 and
        // becomes 6.
        int strength = hero.STR.GetBaseValue();
        int cost = 60 + 10 * strength; // 60 gold plus 10 per point of the stat's base value
        int gold = Progress.Gold;
        host.Do("click STRButton");
        // Stat 1 is strength.
        Assert.Equal(1, Trainer.instance.SelectedStat);
        Assert.Contains("GoldCostText: " + cost, Screen(host));
        Assert.True(Trainer.instance.TrainButton.interactable);
        host.Do("click TrainButton");
        Assert.Equal(strength + 1, hero.STR.GetBaseValue());
        Assert.Equal(gold - cost, Progress.Gold);

        // Two injuries; healing costs 60 gold and removes one, leaving 1.
        hero.CauseInjuryInTown(2);
        host.Do("wait 0.5");
        host.Do("click HealButton");
        host.Do("click TrainButton");
        Assert.Equal(1, hero.InjuryCount);
        // The gold has paid both the training and the heal.
        Assert.Equal(gold - cost - 60, Progress.Gold);

        // Each pass spends gold and raises the next point's cost, so the loop ends once the
        // trainer disables the button for a point the gold cannot pay.
        host.Do("click STRButton");
        while (Trainer.instance.TrainButton.interactable)
        {
            host.Do("click TrainButton");
            host.Do("wait 0.3");
        }
        Assert.True(hero.CalculateTrainingCost(1, 60) > Progress.Gold);
        Assert.False(Trainer.instance.TrainButton.interactable);

        // With the team and the roster full, the hero stays in the seat and the player is told.
        CharacterTemplate other = Town.RecruitableList[0];
        // Every team slot and the whole roster are filled with the same recruit object, leaving no
        // place for the seated hero without hiring anyone.
        for (int i = 0; i < Progress.Team.Count; i++) Progress.Team[i] = other;
        RosterManager.instance.Roster.AddRange(Enumerable.Repeat(other, GlobalVariables.instance.RosterMaxSize));
        // With nowhere to go the hero stays seated, the guildhouse stays open and the player is
        // told the roster is full.
        host.Do("TownManager.CloseGuildhouse");
        Assert.Same(hero, Trainer.instance.Character);
        Assert.Contains("ErrorMessageText: MESSAGE/MESSAGE_rosterfull", Screen(host));
        // Freeing the first team slot gives the hero a place, so the next close returns it there.
        Progress.Team[0] = null;

        host.Do("TownManager.CloseGuildhouse");
        Assert.Null(Trainer.instance.Character);
        Assert.Same(hero, Progress.Team[0]);
        Assert.False(Town.GuildHouseBackground.gameObject.activeSelf);
    }

    [Fact]
    public void T8_TheLobbyShowsTheEnemyTeamAndTheEmperorsWishes()
    {
        // Challenge2Toggle turns on the needy-emperor challenge, as the next check shows.
        GameHost host = InTown(out _, new Dictionary<string, object> { ["TotalGameWins"] = 1, ["GamesPlayed"] = 1 }, "click ChallengesButton", "click Challenge2Toggle");
        Assert.True(GlobalVariables.instance.ChallengeNeedyEmperor);

        host.Do("TownManager.OpenLobby");
        Assert.True(Town.LobbyBackground.gameObject.activeSelf);
        // The lobby draws one enemy slot, for the first round's single enemy, under its own enemy
        // panel.
        EnemyTeamSlot enemy = Engine.Live<EnemyTeamSlot>().Single();
        Assert.Same(Progress.EnemyTeam[0], enemy.Character);
        Assert.Same(Town.LobbyEnemyTeamPanel, enemy.transform.parent);
        string screen = Screen(host);
        Assert.Contains("EnemyTeamName: " + Progress.EnemyTeamName, screen);
        // The demand is shown by its key, and both tooltips take the demand and desire strings as
        // their types.
        Assert.Contains("EmperorDemand: DEMAND/DEMAND_" + Progress.EmpDemand, screen);
        Assert.Equal(Progress.EmpDemand, Town.EmperorDemandTooltip.type);
        Assert.Equal(Progress.EmpDesire, Town.EmperorDesireTooltip.type);
        // An expansion wish, as a run saved with it holds it, has its description under the tooltip.
        Progress.EmpDesire = "Mass afflictions";
        // The redraw gives the desire tooltip its new type before it is hovered.
        host.Do("TownManager.RedrawEmperorDemands");
        host.Do(Ref(Town.EmperorDesireTooltip) + ".OnPointerEnter");
        // The tooltip's description key is the desire's name with "_desc".
        Assert.Contains("DESIRE/DESIRE_Mass afflictions_desc", UI.TooltipText.text);

        host.Do("TownManager.CloseLobby");
        Assert.False(Town.LobbyBackground.gameObject.activeSelf);
    }

    [Fact]
    public void T9_AFightNeedsATeamThenSavesAndGoesToTheArena()
    {
        // The new game is started by hand here, through the first-game message, with the directory
        // kept to look for the save file.
        GameHost host = Started(out string dir);
        host.Do("click NewGameButton");
        host.Do("click StartFightButton");
        host.Do("click FirstGameMessageOkButton");

        // With no hero the fight is refused, the town stays and the one-unit message is shown.
        host.Do("TownManager.StartFight");
        Assert.Equal("Town", Engine.ActiveScene);
        Assert.Contains("ErrorMessageText: MESSAGE/MESSAGE_1unit", Screen(host));

        Recruit(host, 0);
        host.Do("TownManager.OpenLobby");
        // The lobby's fight button saves the run, writing Data.es3, before the arena scene is
        // loaded.
        string output = host.Do("click FightButton");
        Assert.Contains("---Saved run data---", output);
        Assert.True(File.Exists(Path.Combine(dir, "Data.es3")));
        Assert.Equal("GladGBattle", Engine.ActiveScene);
    }

    [Fact]
    public void T10_AnEventShowsItsChoicesAppliesTheChosenActionAndCloses()
    {
        GameHost host = InTown(out _);
        CharacterTemplate hero = Recruit(host, 0);
        // Setting NextEvent makes StartEvent play event 1 instead of a random one.
        Progress.NextEvent = DataTables.instance.ListOfEvents.Single(e => e.id == 1);

        host.Do("EventController.StartEvent");
        Assert.True(Town.EventPanel.gameObject.activeSelf);
        // The only hero is the one the event affects; event 1 offers two choices.
        Assert.Same(hero, EventController.instance.AffectedCharacter);
        Assert.Equal(2, EventController.instance.ChoicesPanel.childCount);
        // The screen is read after two seconds of host time, with the choices interactable.
        host.Do("wait 2");
        string screen = Screen(host);
        Assert.Contains("Title: EVENT/EVENT_1title", screen);
        Assert.Contains("ChoiceText: EVENT/EVENT_1choice1", screen);
        Assert.Contains("ChoiceText: EVENT/EVENT_1choice2", screen);
        Assert.All(Engine.Live<Eventchoice>(), c => Assert.True(c.GetComponent<Button>().interactable));

        int gold = Progress.Gold;
        // Choice 1 of event 1 pays 40 gold, removes the choices, shows one gold reward and the
        // leave button.
        host.Do("EventController.ChooseChoice 1");
        Assert.Equal(gold + 40, Progress.Gold);
        Assert.Equal(0, EventController.instance.ChoicesPanel.childCount);
        EventRewardSlot reward = Engine.Live<EventRewardSlot>().Single();
        Assert.Equal("REWARDGOLD", reward.RewardType);
        Assert.Equal(40, reward.RewardValue);
        Assert.True(EventController.instance.LeaveButton.gameObject.activeSelf);
        Assert.Contains("EventText: EVENT/EVENT_1choice1success", Screen(host));

        // Leaving closes the event panel and removes its reward slots.
        host.Do("click LeaveButton");
        Assert.False(Town.EventPanel.gameObject.activeSelf);
        Assert.Empty(Engine.Live<EventRewardSlot>());
    }

    [Fact]
    public void T10_EventActionsBringCharactersAndContinuationEventsFollow()
    {
        GameHost host = InTown(out _);
        Recruit(host, 0);

        // Choice 1 of event 8 brings a character, who takes team slot 1 and is shown as the
        // reward.
        Progress.NextEvent = DataTables.instance.ListOfEvents.Single(e => e.id == 8);
        host.Do("EventController.StartEvent");
        host.Do("wait 2");
        host.Do("EventController.ChooseChoice 1");
        Assert.Equal(2, Progress.GetTeamSize());
        EventRewardSlot reward = Engine.Live<EventRewardSlot>().Single();
        Assert.Equal("REWARDCHARACTER", reward.RewardType);
        Assert.Same(Progress.Team[1], reward.RewardCharacter);
        host.Do("click LeaveButton");

        // Choice 1 of event 15 leads on to event 2000: no leave button, and after two seconds the
        // new event is shown with three choices.
        Progress.NextEvent = DataTables.instance.ListOfEvents.Single(e => e.id == 15);
        host.Do("EventController.StartEvent");
        host.Do("wait 2");
        host.Do("EventController.ChooseChoice 1");
        Assert.Equal(2000, EventController.instance.NextEvent.id);
        Assert.False(EventController.instance.LeaveButton.gameObject.activeSelf);
        host.Do("wait 2");
        Assert.Contains("Title: EVENT/EVENT_2000title", Screen(host));
        Assert.Equal(3, EventController.instance.ChoicesPanel.childCount);
    }

    [Fact]
    public void T11_TheCharacterSheetRenamesForgetsAndRetires()
    {
        GameHost host = InTown(out _);
        CharacterTemplate hero = Recruit(host, 0);
        // The first team slot's portrait, used to open the character sheet.
        DragHandlerCharacter portrait = Portrait(0);

        // Hovering the portrait opens the sheet for that hero, its name drawn inside a colour tag.
        host.Do(Ref(portrait) + ".OnPointerEnter");
        Assert.True(UI.CharTooltip.activeSelf);
        Assert.Same(hero, UI.ActiveCharacter);
        Assert.Contains("CharacterName: <color=", Screen(host));

        // The pointer moves from the portrait onto the sheet, which stays open while it is there.
        host.Do(Ref(portrait) + ".OnPointerExit");
        host.Do(Ref(UI.MouseOverCharTooltip) + ".OnPointerEnter");
        host.Do("wait 0.5");
        // The settings menu of the sheet renames the hero, and the team panel shows the new name.
        host.Do("click SettingsButton");
        host.Do("click RenameButton");
        host.Do("set NewNameField.text Brutus");
        host.Do("click RenameOkButton");
        Assert.Equal("Brutus", hero.Charname);
        Assert.Contains("Name: Brutus", Screen(host));

        // Forgetting the first skill empties it and lowers the count by one, e.g. 3 to 2, also in
        // the sheet's text.
        int skills = hero.HowManySkills();
        host.Do("click ForgetButton");
        host.Do("click ForgetSkill1Button");
        Assert.Null(hero.Skill1);
        Assert.Equal(skills - 1, hero.HowManySkills());
        Assert.Contains("SkillsText: TOOLTIP/TOOLTIP_character_skills " + (skills - 1) + " / 4", Screen(host));

        // Leaving the sheet closes it after the half-second wait.
        host.Do(Ref(UI.MouseOverCharTooltip) + ".OnPointerExit");
        host.Do("wait 0.5");
        Assert.False(UI.CharTooltip.activeSelf);

        // A retired hero leaves the team and is not counted among the dead, and the sheet closes.
        host.Do(Ref(portrait) + ".OnPointerEnter");
        host.Do("click SettingsButton");
        host.Do("click RetireButton");
        host.Do("click RetireConfirmButton");
        Assert.Equal(0, Progress.GetTeamSize());
        Assert.Empty(Progress.DeadHeroes);
        Assert.False(UI.CharTooltip.activeSelf);
        Assert.DoesNotContain("Name: Brutus", Screen(host));
    }

    [Fact]
    public void Tooltips_HoveringShowsTheTextAndLeavingHidesIt()
    {
        GameHost host = InTown(out _);
        CharacterTemplate hero = Recruit(host, 0);
        host.Do("TownManager.OpenShop");
        // An equipment item is bought so its icon in the inventory can be hovered.
        Item item = Buy(host, ShopSlotWith(i => i is Equipment));

        // The tooltip shows the item's own text and hides half a second after the pointer leaves.
        host.Do(Ref(Shown(item)) + ".OnPointerEnter");
        Assert.True(UI.Tooltip.activeSelf);
        Assert.Equal(item.GetTooltip(), UI.TooltipText.text);
        host.Do(Ref(Shown(item)) + ".OnPointerExit");
        host.Do("wait 0.5");
        Assert.False(UI.Tooltip.activeSelf);
        host.Do("TownManager.CloseShop");

        host.Do("TownManager.OpenRecruitScreen");
        // The first recruit slot that still holds a recruit; its tooltip is the recruit's own
        // text.
        RecruitSlot recruit = Engine.Live<RecruitSlot>().First(s => s.Recruitable != null);
        host.Do(Ref(recruit) + ".OnPointerEnter");
        Assert.Equal(recruit.Recruitable.GetTooltip(), UI.TooltipText.text);
        Assert.True(UI.Tooltip.activeSelf);
        host.Do(Ref(recruit) + ".OnPointerExit");
        host.Do("wait 0.5");
        Assert.False(UI.Tooltip.activeSelf);
        host.Do("TownManager.CloseRecruitScreen");

        DragHandlerCharacter portrait = Portrait(0);
        // The sheet is opened first so its stat and skill buttons are live; the strength stat's
        // tooltip shows its description key.
        host.Do(Ref(portrait) + ".OnPointerEnter");
        TooltippableGeneral strength = Engine.Live<TooltippableGeneral>().First(t => t.type == "STR");
        host.Do(Ref(strength) + ".OnPointerEnter");
        Assert.True(UI.Tooltip.activeSelf);
        Assert.Contains("STAT/STAT_strength_desc1", UI.TooltipText.text);
        host.Do(Ref(strength) + ".OnPointerExit");

        // A skill button whose grandparent is the sheet, so it belongs to the sheet and not to
        // another panel.
        SkillButton skill = Engine.Live<SkillButton>().First(s => s.transform.parent.parent == UI.CharTooltip.transform);
        host.Do(Ref(skill) + ".OnPointerEnter");
        Assert.True(UI.TooltipSkill.activeSelf);
        Assert.Contains("SkillName: SKILL/SKILL_" + skill.skill.name, Screen(host));
        host.Do(Ref(skill) + ".OnPointerExit");

        // Leaving the portrait closes the sheet and the skill tooltip with it.
        host.Do(Ref(portrait) + ".OnPointerExit");
        host.Do("wait 0.5");
        Assert.False(UI.CharTooltip.activeSelf);
        Assert.False(UI.TooltipSkill.activeSelf);
    }

    [Fact]
    public void Tooltips_PerkSlotsShowThePerk()
    {
        GameHost host = InTown(out _);
        host.Do("TownManager.OpenRecruitScreen");
        // The first recruit with a perk; showing its details draws its perk slots, of which only
        // an active one is hovered.
        RecruitSlot slot = Engine.Live<RecruitSlot>().First(s => s.Recruitable.CharacterPerks.Count > 0);
        host.Do(Ref(slot) + ".ShowDetails");

        PerkSlot perk = Engine.Live<PerkSlot>().First(p => p.gameObject.activeInHierarchy);
        host.Do(Ref(perk) + ".OnPointerEnter");
        Assert.True(UI.TooltipPerk.activeSelf);
        // The perk tooltip shows the perk's own text and hides half a second after the pointer
        // leaves.
        Assert.Equal(perk.ContainsPerk.GetTooltip(), UI.TooltipPerkText.text);
        host.Do(Ref(perk) + ".OnPointerExit");
        host.Do("wait 0.5");
        Assert.False(UI.TooltipPerk.activeSelf);
    }

    // The shipped data, as the Town scene loads it into DataTables: every list it fills is emptied first.
    [Fact]
    public void DataTablesFillEveryTierFromTheShippedData()
    {
        GameHost host = InTown(out _);
        DataTables tables = DataTables.instance;
        // A function instead of an array, so each pass reads the lists from the tables afresh and
        // sees a list CreateDataTables may have put in place of the old one.
        System.Func<System.Collections.IList[]> lists = () => new System.Collections.IList[]
        {
            tables.ListOfSkillsLevel1, tables.ListOfSkillsLevel2, tables.ListOfSkillsLevel3,
            tables.ListOfPerksLevel1, tables.ListOfPerksLevel2, tables.ListOfPerksLevel3,
            tables.ListOfEvents, tables.ListOfSpecialEvents, tables.ListOfContinuationEvents,
            tables.EmperorDemands, tables.EmperorDesires, tables.ListOfTitles, tables.BeforeBattleTaunts, tables.AfterDeathTaunts,
            tables.ListOfAdjectives, tables.ListOfWeaponNames, tables.ListOfArmorNames, tables.ListOfAccessoryNames,
            tables.MinotaurNames, tables.WerewolfNames, tables.ElfNames, tables.DryadNames, tables.VampireNames, tables.DemonNames,
            tables.WizardNames, tables.WhispererNames, tables.GnomeNames, tables.TrollNames, tables.UndineNames, tables.LizardNames, tables.MiscNames,
        };
        // Clearing first means the checks below can only pass if CreateDataTables fills each list
        // again.
        foreach (var list in lists()) list.Clear();

        host.Do("DataTables.CreateDataTables");

        foreach (var list in lists()) Assert.NotEmpty(list);
        Assert.NotNull(tables.GetRandomEvent());
        // A special event looked up by id comes back with that id.
        Assert.Equal(1004, tables.GetSpecificSpecialEvent(1004).id);
        // Every race gets a non-empty random name from its name list.
        foreach (CharacterTemplate race in tables.ListOfRaces)
        {
            Assert.False(string.IsNullOrEmpty(tables.GetRandomCharacterName(race)));
        }
    }
}
