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
    public void StartsOnTheMainMenuWithTheHallOfFameAndTheContinueButtonFromTheSaves()
    {
        GameHost host = NewHost(out string dir);
        ES3.Save("HighScore1", new List<string> { "12", "Red Lions", "Ann", "Elf" }, "Profile.es3");

        string log = host.Start();

        Assert.Equal("MainMenu", Engine.ActiveScene);
        Assert.Contains("Main Menu Loaded", log);
        HallOfFameEntry entry = Engine.Live<HallOfFameEntry>().Single();
        Assert.Equal(new[] { "#1", "12", "Red Lions" }, new[] { entry.Rank.text, entry.Score.text, entry.TeamName.text });
        HallOfFameUnit unit = Engine.Live<HallOfFameUnit>().Single();
        Assert.Equal("Ann", unit.CharName.text);
        Assert.Equal("Elf", unit.CharPortrait.sprite.name);
        GameObject continueButton = MainMenuScript.instance.ContinueGameButton;
        Assert.False(continueButton.GetComponent<Button>().interactable);
        Assert.Equal(0.3f, continueButton.GetComponent<CanvasGroup>().alpha);

        ES3.Save("Gold", 100);
        new GameHost(1, dir).Start();

        continueButton = MainMenuScript.instance.ContinueGameButton;
        Assert.True(continueButton.GetComponent<Button>().interactable);
        Assert.Equal(1f, continueButton.GetComponent<CanvasGroup>().alpha);
    }
}
