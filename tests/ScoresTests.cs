/*
 * Checks the Scores screen after a game: posting a score, the forum name check, the global and
 * local lists, and the messages when the server cannot be reached. OpenScoresAfterAGame sets the
 * unlocked flag and the score by hand once the splash has passed, then opens Scores, so each test
 * controls whether posting is offered.
 */
using System;
using UnityEngine;
using Xunit;

public class ScoresTests
{
    /// <summary>A game played to the given score, then Scores opened from the navigation bar.</summary>
    static void OpenScoresAfterAGame(int score, bool web = true, bool unlocked = false)
    {
        Sim.Start(web: web);
        Sim.Run("seconds 8");
        // The flag and the score are set after the eight-second wait and before Scores is pressed,
        // so the screen finds them when it opens.
        UIAbout.unlocked = unlocked;
        UISettings.score = score;
        Sim.Run("press ButtonScores", "frames 10");
        Assert.Equal("Scores", Sim.Scene);
    }

    [Fact]
    public void AnUnlockedPlayerWhoBeatsTheTablePostsTheScoreAndSeesIt()
    {
        string name = "tester";
        OpenScoresAfterAGame(100, unlocked: true);
        string screen = Sim.Run("show");
        
        Assert.Contains("text TextScoreTitle [MiddleCenter]: Your score: 100", screen);
        Assert.Contains("button ButtonPost: Post", screen);
        Sim.Run("type InputRegisterName " + name, "press ButtonPost", "seconds 1.2");

        Assert.Contains($"GET www.game-scores.example /Perspectrip/addscore.php name={name}&score=100&hash={Md5.Md5Sum(name + "100" + "YOUR_SECRET_KEY")}", WebStandIn.LogHaving("addscore"));
        screen = Sim.Run("show");
        Assert.Matches($"TextListPlayerNameGlobal .*\\|  {name} \\|", screen);
        Assert.Matches("TextListScoreGlobal .*\\| 100 \\|", screen);
        Assert.Equal(name, PlayerPrefs.GetString("Username"));
    }

    [Fact]
    public void TheGlobalListHasRankNameAndScoreColumnsAndTheLocalListKeepsTheTopTen()
    {
        // A locked game with a score of 35 offers no posting. The score is stored under MyScore9,
        // the current score is cleared, and the local list shows 35 first.
        OpenScoresAfterAGame(35);
        string screen = Sim.Run("show");
        Assert.Contains("text TextScoreTitle [MiddleCenter]: Top 100 Scores", screen);
        Assert.Matches("TextListOrderGlobal \\[MiddleLeft\\]:  \\| 1 \\|  \\| 2 \\|", screen);
        Assert.DoesNotContain("PanelRegisterScore", screen);
        Assert.Equal(35, PlayerPrefs.GetInt("MyScore9"));
        Assert.Equal(0, UISettings.score);

        screen = Sim.Run("press ButtonLocal", "frames 1", "show");
        Assert.Contains("text TextScoreTitle [MiddleCenter]: Top 10 Scores", screen);
        Assert.Contains("text TextListScoreLocal [MiddleLeft]: 35 |  | 0 |", screen);
        Assert.DoesNotContain("TextListScoreGlobal", screen);
    }

    [Fact]
    public void AnEmptyGlobalListLoadsWithoutAnError()
    {
        Sim.Start();
        Sim.Run("seconds 8");
        // WEB_STANDIN_URL is pointed at a fake server that answers every path with an empty body,
        // so the global list loads with no rows and must show no exception text.
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", FakeServer.Serve(path => ""));
        string output = Sim.Run("press ButtonScores", "frames 10", "show");
        Assert.Contains("text TextScoreTitle [MiddleCenter]: Top 100 Scores", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void PostingChecksTheNameWithTheForum()
    {
        OpenScoresAfterAGame(100, unlocked: true);
        Sim.Run("press ButtonRegister");
        Assert.Contains("opened https://www.game-scores.example/Forums/register.html", Sim.Run("show"));
        // Username is taken as a registered forum user, so Post stays on screen. nobody-here is
        // refused with an error, and the log lines for its forum check hold no addscore request.
        Sim.Run("type InputRegisterName Username", "press ButtonPost", "frames 5");
        Assert.Contains("button ButtonPost", Sim.Run("show"));
        Sim.Run("type InputRegisterName nobody-here", "press ButtonPost", "frames 5");

        Assert.Contains("text TextErrorMessageGlobal [MiddleCenter]: This name is not a registered forum user", Sim.Run("show"));
        Assert.DoesNotContain("addscore.php", WebStandIn.LogHaving("forum_user=nobody-here"));
    }

    [Fact]
    public void WithTheServerDownTheScreenSaysItCantGetOrPostTheScores()
    {
        // With web off the list cannot load. The second game runs with web on, but the URL is then
        // moved to port 1 on the loopback address, so posting fails with its own message.
        OpenScoresAfterAGame(100, web: false);

        Assert.Contains("text TextErrorMessageGlobal [MiddleCenter]: Could not get the scores", Sim.Run("show"));

        OpenScoresAfterAGame(100, unlocked: true);
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", "http://127.0.0.1:1");
        Sim.Run("type InputRegisterName tester", "press ButtonPost", "frames 5");
        Assert.Contains("text TextErrorMessageGlobal [MiddleCenter]: Could not post your score", Sim.Run("show"));
    }
}
