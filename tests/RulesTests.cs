using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;
using static Play;

// The rules the game's own classes carry, each through the game code that
// uses it, played through the host from the main menu (seed 1).
public class RulesTests
{
    // Main menu -> New game -> start (past the first-game message) -> Town, with the first recruit
    // in the team; on a fresh save folder, or on the one given.
    static GameHost InTownWithAHero(out CharacterTemplate hero, string dir = null)
    {
        GameHost host = dir == null ? NewHost(out _) : new GameHost(1, dir);
        host.Start();
        ToTown(host);
        Recruit(host, 0);
        hero = Progress.Team[0];
        return host;
    }

    static T Private<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    static string Colour(TextMeshProUGUI text)
    {
        return text.color.ToString();
    }

    static string Colour(byte r, byte g, byte b)
    {
        return ((Color)new Color32(r, g, b, 255)).ToString();
    }

    // The character sheet of the first team member, as hovering its portrait opens it.
    static void OpenSheet(GameHost host)
    {
        host.Do(Ref(Portrait(0)) + ".OnPointerEnter");
    }

    // The tooltip of the sheet's element of that type, as hovering it shows it.
    static string Hover(GameHost host, string type)
    {
        TooltippableGeneral element = Engine.Live<TooltippableGeneral>().First(t => t.type == type && t.gameObject.activeInHierarchy);
        host.Do(Ref(element) + ".OnPointerEnter");
        string text = UI.TooltipText.text;
        host.Do(Ref(element) + ".OnPointerExit");
        return text;
    }

    // A piece of the game's gear put in the inventory and dragged onto its slot of the first hero.
    static void Wear(GameHost host, string name)
    {
        Equipment gear = Object.Instantiate(DataTables.instance.ListOfEquipment.Concat(DataTables.instance.ListOfAllSpecialStuff).First(e => e.name == name));
        InventoryManager.instance.AddToInventory(gear);
        host.Do("wait 0.1");
        NewEquipmentSlot slot = Engine.Live<NewEquipmentSlot>().Single(s => s.transform.parent == Town.H1EquipBar && s.equipSlot == gear.equipSlot);
        host.Do("drop " + Ref(Shown(gear).GetComponent<DragHandlerItem>()) + " " + Ref(slot));
    }

    // Stat: a stat is its base plus its sources; the sheet shows the sum, the stat's
    // tooltip lists the base and each non-zero source in green or red, and the derived stats are
    // green, red or white as their modifiers raise, lower or leave them.
    [Fact]
    public void StatsSumTheirSourcesTheTooltipBreaksThemDownAndTheSheetColoursModifiedStats()
    {
        GameHost host = InTownWithAHero(out CharacterTemplate hero);
        int agility = hero.AGI.GetValue(), strength = hero.STR.GetValue();
        host.Do("TownManager.OpenShop");

        Wear(host, "Sword");          // physical damage +2
        Wear(host, "HauntedPlate");   // agility -3, wisdom -2
        Wear(host, "RingOfGreed");    // HP -10
        OpenSheet(host);

        Assert.Equal(agility - 3, hero.AGI.GetValue());
        Assert.Equal((agility - 3).ToString(), Private<TextMeshProUGUI>(UI, "AGI").text);
        string tooltip = Hover(host, "AGI");
        Assert.Contains("\n<color=#66FF4A>STAT/STAT_base</color> " + hero.AGI.GetBaseValue(), tooltip);
        Assert.Contains("\n<color=#FF4A4C>STAT/STAT_fromgear</color> -3", tooltip);
        Assert.Equal(hero.AGI.GetRaceModifiers() != 0, tooltip.Contains("STAT/STAT_fromrace"));
        Assert.DoesNotContain("STAT/STAT_fromtitle", tooltip);

        TextMeshProUGUI damage = Private<TextMeshProUGUI>(UI, "atk"), health = Private<TextMeshProUGUI>(UI, "hp"), magic = Private<TextMeshProUGUI>(UI, "mdmg");
        Assert.Equal((strength + 2).ToString(), damage.text);
        Assert.Equal(Colour(0, 255, 0), Colour(damage));
        Assert.Equal(Colour(255, 75, 75), Colour(health));
        // Lower wisdom lowers magic damage's base, not a modifier of its own: it stays white.
        Assert.Equal(Colour(255, 255, 255), Colour(magic));
    }

    // Stat (title source): ten knockouts earn a title when the town is entered after the
    // battle; it raises one main stat by the +3 the title tooltip promises, listed as its own source.
    [Fact]
    public void ATitleEarnedInTownRaisesOneStatByTheThreeItsTooltipPromises()
    {
        GameHost host = InTownWithAHero(out CharacterTemplate hero);
        hero.KillCount = 10;
        Stat[] main = { hero.STR, hero.AGI, hero.WIS, hero.VIT };
        int[] before = main.Select(s => s.GetValue() - s.GetPerkModifiers()).ToArray();

        host.Do("TownManager.StartFight");
        BackFromAWonFight(host);

        Assert.Equal("Town", Engine.ActiveScene);
        Assert.NotEqual("", hero.Title);
        Assert.NotNull(hero.PerkFromTitle);
        // Apart from the title perk's own effects, one stat has risen, by 3.
        int raised = Enumerable.Range(0, 4).Single(i => main[i].GetValue() - main[i].GetPerkModifiers() != before[i]);
        Assert.Equal(before[raised] + 3, main[raised].GetValue() - main[raised].GetPerkModifiers());
        OpenSheet(host);
        string statName = new[] { "STAT/STAT_strength", "STAT/STAT_agility", "STAT/STAT_wisdom", "STAT/STAT_vitality" }[raised];
        Assert.Contains("\n<color=#66FF4A>+3</color> " + statName, Hover(host, "TITLE"));
        Assert.Contains("\n<color=#66FF4A>STAT/STAT_fromtitle</color> 3", Hover(host, new[] { "STR", "AGI", "WIS", "VIT" }[raised]));
    }

    // The Debt Collector (special event 1000), refused: PUNISHINJUREONE 2 on the hero.
    static EventRewardSlot RefuseTheDebtCollector(GameHost host)
    {
        Progress.NextEvent = DataTables.instance.GetSpecificSpecialEvent(1000);
        host.Do("EventController.StartEvent");
        host.Do("wait 2");
        host.Do("EventController.ChooseChoice 2");
        EventRewardSlot slot = Engine.Live<EventRewardSlot>().Single(s => s.RewardCharacter != null);
        host.Do("click LeaveButton");
        return slot;
    }

    // Injuries: each takes a tenth of the maximum HP; the tenth is death, and the event
    // shows it so.
    [Fact]
    public void InjuriesInTownTakeATenthOfTheHPEachAndTheTenthKills()
    {
        GameHost host = InTownWithAHero(out CharacterTemplate hero);
        hero.InjuryCount = 6;

        Assert.Equal("INJURED", RefuseTheDebtCollector(host).RewardType);
        Assert.Equal(8, hero.InjuryCount);
        Assert.Equal(Mathf.RoundToInt(0.2f * hero.HP.GetValue()), hero.CurrentHP);
        Assert.Same(hero, Progress.Team[0]);

        Assert.Equal("DEAD", RefuseTheDebtCollector(host).RewardType);
        Assert.Equal(10, hero.InjuryCount);
        Assert.DoesNotContain(hero, Progress.Team);
        Assert.Equal(new[] { hero }, Progress.DeadHeroes);
    }

    // Skills (and the spellbook: the learn button, the unit chosen, LearnSpell): a learned
    // skill takes the first empty slot, forgetting empties one slot and leaves the others, and a
    // skill already known is refused with the book kept.
    [Fact]
    public void ASkillIsLearnedIntoTheFirstEmptySlotForgottenFromItsOwnAndNeverTwice()
    {
        GameHost host = InTownWithAHero(out CharacterTemplate hero);
        Assert.Equal(1, hero.HowManySkills());
        Skill first = hero.Skill1;
        host.Do("TownManager.OpenShop");
        List<Spellbook> books = Town.ShopList.OfType<Spellbook>().GroupBy(b => b.TeachesSkill).Select(g => g.First()).Where(b => b.TeachesSkill != first).Take(2).ToList();
        foreach (Spellbook book in books) Buy(host, Engine.Live<ShopSlot>().First(s => s.Item != null && s.Item.containeditem == book));
        Spellbook again = Object.Instantiate(books[0]);
        InventoryManager.instance.AddToInventory(again);
        host.Do("wait 0.1");

        Teach(host, books[0]);
        Assert.Equal(new[] { first, books[0].TeachesSkill }, new[] { hero.Skill1, hero.Skill2 });

        OpenSheet(host);
        host.Do("click SettingsButton");
        host.Do("click ForgetButton");
        host.Do("click ForgetSkill1Button");
        Assert.Equal(new[] { null, books[0].TeachesSkill }, new[] { hero.Skill1, hero.Skill2 });
        host.Do("wait 0.5");

        Teach(host, books[1]);
        Assert.Equal(new[] { books[1].TeachesSkill, books[0].TeachesSkill, null }, new[] { hero.Skill1, hero.Skill2, hero.Skill3 });
        Assert.Equal(new[] { books[1].TeachesSkill, books[0].TeachesSkill }, hero.CharacterSkills);

        Assert.Contains("ErrorMessageText: MESSAGE/MESSAGE_skillknown", Teach(host, again));
        Assert.Null(hero.Skill3);
        Assert.Contains(again, InventoryManager.instance.InventoryList);
    }

    // Shop value: an item's price is its base value times its rarity, within the shop's variance;
    // the shop halves the price of the items it puts on sale.
    [Fact]
    public void ShopPricesFollowBaseValueAndRarityAndSaleItemsCostHalf()
    {
        GameHost host = InTownWithAHero(out _);
        host.Do("TownManager.OpenShop");
        float variance = GlobalVariables.instance.ShopItemVariance;
        List<ShopSlot> slots = Engine.Live<ShopSlot>().Where(s => s.Item != null && s.Item.containeditem != null).ToList();

        Assert.Equal(ChangingVariables.instance.DiscountedItemAmount, slots.Count(s => s.SaleIcon.activeSelf));
        foreach (ShopSlot slot in slots)
        {
            Item item = slot.Item.containeditem;
            float full = item.BaseValue * (int)item.itemRarity * (slot.SaleIcon.activeSelf ? 0.5f : 1f);
            Assert.InRange(int.Parse(slot.GoldCost.text), (int)System.Math.Floor(full * (1 - variance)), (int)System.Math.Ceiling(full * (1 + variance)));
        }
    }

    // The rarity cap: a spellbook's rarity, rolled like any item's, stops at Rare, and it
    // teaches a skill of that tier.
    [Fact]
    public void ASpellbookRolledLegendaryStopsAtRare()
    {
        GameHost host = InTownWithAHero(out _);
        // Every roll of 0 to 99 falls under the Legendary threshold.
        GlobalVariables.instance.EquipmentRarityLegendary = 100;

        Progress.NextEvent = DataTables.instance.ListOfEvents.Single(e => e.id == 0);
        host.Do("EventController.StartEvent");
        host.Do("wait 2");
        host.Do("EventController.ChooseChoice 1");

        Spellbook book = (Spellbook)Engine.Live<EventRewardSlot>().Single(s => s.RewardItem != null).RewardItem;
        Assert.Equal(Rarity.Rare, book.itemRarity);
        Assert.Contains(book.TeachesSkill, DataTables.instance.ListOfSkillsLevel3);
        Assert.Contains(book, InventoryManager.instance.InventoryList);
    }

    // Key bindings: the battle reads each action through its binding, and a binding
    // changed and saved with the preferences (the options window saves them on closing) is the
    // one the next start uses.
    [Fact]
    public void AKeyRebindingSavedWithThePreferencesMovesTheHeroAfterTheNextStart()
    {
        GameHost host = Started(out string dir);
        // The bindings as a rebinding would leave them: up on Q, up-left on W.
        KeyBindingManager.keyDict[KeyAction.up] = KeyCode.Q;
        KeyBindingManager.keyDict[KeyAction.upleft] = KeyCode.W;
        host.Do("click MenuOptionsButton");
        host.Do("click MenuOptionsButton");
        // The next start is a new process: nothing bound until the preferences are loaded.
        KeyBindingManager.keyDict = new Dictionary<KeyAction, KeyCode>();

        host = InTownWithAHero(out _, dir);
        host.Do("OptionsMenu.ToggleSkipBattleIntro true");
        host.Do("TownManager.StartFight");
        EnemyBattler hero = BP.HerosInBattle[0];
        HeroTurn(host);
        Vector3 start = hero.transform.position;

        host.Do("key Q");
        host.Do("wait 0.3");
        Assert.Equal(start + new Vector3(0, 1, 0), hero.transform.position);
        host.Do("key W");
        host.Do("wait 0.3");
        Assert.Equal(start + new Vector3(-1, 2, 0), hero.transform.position);
    }
}
