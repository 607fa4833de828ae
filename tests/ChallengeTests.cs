using UnityEngine;
using Xunit;

public class ChallengeTests
{
    [Fact]
    public void CountChallengesCountsTheEightFlagsButNotEndless()
    {
        GlobalVariables globals = new GameObject("GlobalVariables").AddComponent<GlobalVariables>();
        globals.ChallengeDeadIsDead = true;
        globals.ChallengeSmallTeam = true;
        globals.EndlessModeActivated = true;

        Assert.Equal(2, globals.CountChallenges());
        Assert.StartsWith("<color=#FF6D60>", globals.GetChallengeDescriptions());
    }
}
