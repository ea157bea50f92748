using System.IO;
using UnityEngine;
using Xunit;

public class PlayerStartTests
{
    private static PlayerSession StartPlayer(out string data)
    {
        EngineLoop.Reset();
        // No web service here: the install id request goes to a closed loopback port and fails quietly.
        System.Environment.SetEnvironmentVariable("TELLEREN_DATA_URL", "http://127.0.0.1:9/DataRequest.aspx");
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
            // A newline is appended to both sides so each caption must end its line; "Quit" cannot
            // match a longer caption that starts with it.
            Assert.Contains("[*] " + caption + "\n", screen + "\n");
        }
        // A button pressed and left before the release still gets its up, as a finger leaving it would.
        player.Run("drag Leaderboard \"Start Game\"");
        Assert.StartsWith("Leaderboard", player.Run("screen"));
    }

    [Fact]
    public void QuitEndsTheRunAndSavesPrefs()
    {
        PlayerSession player = StartPlayer(out string data);
        player.Run("wait 6");
        // Clicking a caption that is not on the screen only reports it and does not end the run.
        Assert.Contains("No 'High Scores' on the screen", player.Run("click High Scores"));
        Assert.False(player.Ended);
        SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, 1);
        player.Run("click Quit");
        // The stats are static. They are cleared once Quit has written them, so the Jokers count
        // does not reach other tests, and the file still holds what was saved.
        SharedCode.LeaderBoardStats.ResetArray();
        Assert.True(player.Ended);
        Assert.True(EngineLoop.HasQuit);
        Assert.Contains("LeaderBoardStats", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
    }
}
