using System.IO;
using UnityEngine;
using Xunit;

public class PlayerStartTests
{
    private static PlayerSession StartPlayer(out string data)
    {
        EngineLoop.Reset();
        data = Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
        return new PlayerSession(data);
    }

    [Fact]
    public void LogoFadesIntoTheMainMenu()
    {
        PlayerSession player = StartPlayer(out string data);
        Assert.StartsWith("Logo", player.Run("screen"));
        player.Run("wait 6");
        string screen = player.Run("screen");
        Assert.StartsWith("Splash", screen);
        foreach (string caption in new[] { "Start Game", "Leaderboard", "Help & Options", "Quit" })
        {
            Assert.Contains("[*] " + caption + "\n", screen + "\n");
        }
    }

    [Fact]
    public void QuitEndsTheRunAndSavesPrefs()
    {
        PlayerSession player = StartPlayer(out string data);
        player.Run("wait 6");
        Assert.Contains("No 'High Scores' on the screen", player.Run("click High Scores"));
        Assert.False(player.Ended);
        player.Run("click Quit");
        Assert.True(player.Ended);
        Assert.True(EngineLoop.HasQuit);
        Assert.True(File.Exists(Path.Combine(data, "PlayerPrefs.txt")));
    }
}
