/*
 * Checks that the splash stays up past five seconds, gives way to the game by sixteen with a zero
 * score and spawned clones, and that each quit in the same home adds one to the stored Runs count.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashLoadsGameByItselfAndCountsRuns()
    {
        Sim.Start();
        Sim.Run("seconds 5");
        Assert.Equal("Splash", Sim.Scene);
        Sim.Run("seconds 11");
        Assert.Equal("Game", Sim.Scene);
        string screen = Sim.Run("show");
        Assert.Contains("text TextScore [UpperLeft]: Score: 0", screen);
        Assert.Contains("Orbit the camera", screen);
        Assert.Contains("(Clone) pos=", Sim.Run("objects"));
        Sim.Run("quit");
        Assert.Equal(1, PlayerPrefs.GetInt("Runs"));

        Sim.Start(keepHome: true);
        Sim.Run("seconds 1", "quit");
        Assert.Equal(2, PlayerPrefs.GetInt("Runs"));
    }
}
