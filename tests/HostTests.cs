/*
 * Starts seeded GameHost instances through the Play helpers and checks the state they reach. One
 * test covers the first start on the main menu, with a high score read from Profile.es3. The other
 * shows that the DLC flag cannot be set or unlocked through host commands.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class HostTests
{
    [Fact]
    public void StartsOnTheMainMenuWithTheHallOfFameUnitsAndTheContinueButtonLocked()
    {
        GameHost host = NewHost(out _);
        // The profile must hold the score before Start, because the menu reads it on loading. The
        // list holds score, team, hero name and portrait sprite name, in that order.
        ES3.Save("HighScore1", new List<string> { "12", "Red Lions", "Ann", "Elf" }, "Profile.es3");

        string log = host.Start();

        Assert.Equal("MainMenu", Engine.ActiveScene);
        Assert.Contains("Main Menu Loaded", log);
        Assert.Equal("12", Engine.Live<HallOfFameEntry>().Single().Score.text);
        HallOfFameUnit unit = Engine.Live<HallOfFameUnit>().Single();
        Assert.Equal("Ann", unit.CharName.text);
        Assert.Equal("Elf", unit.CharPortrait.sprite.name);
        GameObject continueButton = MainMenuScript.instance.ContinueGameButton;
        // With only a profile in the save folder there is no game to continue, so the button is
        // both disabled and dimmed.
        Assert.False(continueButton.GetComponent<Button>().interactable);
        Assert.Equal(0.3f, continueButton.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void NoCommandPassesThePurchaseCheck()
    {
        GameHost host = Started(out _);
        // The host's set command refuses fields that no control writes.
        Assert.Contains("set writes only what a control writes", host.Do("set ProfileManager.DLC true"));
        ToTown(host);
        Assert.Contains("stays locked", host.Do("DataTables.ExtraDLCAdjustments"));
        Assert.False(ProfileManager.instance.DLC);
        // Calling the adjustment directly adds no DLC race to the race list.
        Assert.Empty(DataTables.instance.ListOfRaces.Intersect(DataTables.instance.ListOfDLCRaces));
    }
}
