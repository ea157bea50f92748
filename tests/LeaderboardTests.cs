/*
 * Leaderboard tests that run a DataServer process loaded with members built from a short spec,
 * point the player at it through TELLEREN_DATA_URL and wait in real time for replies on screen.
 * The port is chosen when the test instance is made, so a test can start the player before the
 * server and get a failed request first. StartPlayer clears the static state that a new process
 * would not have. Dispose quits a player still running, kills the server and clears the
 * environment variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// The leaderboard jobs through the scenes, against the studio web service stand-in (stubs/DataServer) that each
// test starts on a free port. Replies come back in real time, so the tests run frames until the screen shows them.
public class LeaderboardTests : IDisposable
{
    private Process m_Server;
    private string m_ServerData;
    /// <summary>
    /// Fixed per test instance; StartPlayer and StartServer both use it, whichever runs first.
    /// </summary>
    private int m_Port = FreePort();
    private PlayerSession m_Player;

    public void Dispose()
    {
        // A test may already have quit the player itself.
        if (m_Player != null && !m_Player.Ended)
        {
            m_Player.Run("quit");
        }
        if (m_Server != null && !m_Server.HasExited)
        {
            m_Server.Kill();
        }
        // Cleared so the address does not carry over into later tests in the same process.
        Environment.SetEnvironmentVariable("TELLEREN_DATA_URL", null);
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Members are "name password points"; matches and rounds are made up from the points.
    private void StartServer(params string[] members)
    {
        StringBuilder xml = new StringBuilder("<DataServer><Members>");
        for (int i = 0; i < members.Length; i++)
        {
            string[] m = members[i].Split(' ');
            // Stats are derived from points; for 900 points: MatchesWon 9, MatchesPlayed 18,
            // RoundsWon 45, RoundsPlayed 90, the "9 / 18 50%" and "45 / 90 50%" the scroll test
            // expects. Ids count from 1 in argument order.
            int points = int.Parse(m[2]);
            xml.AppendFormat("<Member Id=\"{0}\" Name=\"{1}\" Password=\"{2}\" Points=\"{3}\" MatchesWon=\"{4}\" MatchesPlayed=\"{5}\" RoundsWon=\"{6}\" RoundsPlayed=\"{7}\" />",
                i + 1, m[0], m[1], points, points / 100, points / 50, points / 20, points / 10);
        }
        m_ServerData = Path.Combine(Path.GetTempPath(), "nyn-ds-" + Path.GetRandomFileName() + ".xml");
        File.WriteAllText(m_ServerData, xml.Append("</Members></DataServer>").ToString());

        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "NukeYourNeighbor.slnx")))
        {
            // TrimEnd drops the trailing separator that BaseDirectory carries, so each
            // GetDirectoryName moves one directory up towards the solution file.
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        }
        // Takes the first DataServer.exe under any configuration folder.
        string exe = Directory.GetFiles(Path.Combine(root, "stubs/DataServer/bin"), "DataServer.exe", SearchOption.AllDirectories).First();
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" --port " + m_Port + " --data \"" + m_ServerData + "\"");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        m_Server = Process.Start(start);
        // Blocks until the server prints its first line, which must say it is listening.
        Assert.Contains("listening", m_Server.StandardOutput.ReadLine());
    }

    private int ServerCount(string element)
    {
        // Counts elements in the data file as the server left it, for example one Install per id
        // handed out.
        return XDocument.Load(m_ServerData).Descendants(element).Count();
    }

    // A new run of the player (statics that a new process would not have are cleared) with the service's address.
    private PlayerSession StartPlayer(string data)
    {
        Environment.SetEnvironmentVariable("TELLEREN_DATA_URL", "http://127.0.0.1:" + m_Port + "/DataRequest.aspx");
        EngineLoop.Reset();
        // Zero makes the first start ask the service for an install id.
        AppGlobal.InstallID = 0;
        SharedCode.LeaderBoardStats.ResetArray();
        m_Player = new PlayerSession(data);
        return m_Player;
    }

    private static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
    }

    // Runs a frame at a time, in real time, until the screen shows text; returns that screen.
    private static string WaitFor(PlayerSession player, string text)
    {
        string screen = string.Empty;
        // Up to 300 rounds of 30 ms sleep plus 0.03 s of frames, about 9 s of real time.
        for (int i = 0; i < 300 && !screen.Contains(text); i++)
        {
            Thread.Sleep(30);
            player.Run("wait 0.03");
            screen = player.Run("screen");
        }
        Assert.Contains(text, screen);
        return screen;
    }

    private PlayerSession OpenLeaderboard(string shown)
    {
        PlayerSession player = StartPlayer(NewDataFolder());
        player.Run("wait 6");
        player.Run("click Leaderboard");
        WaitFor(player, shown);
        return player;
    }

    [Fact]
    public void FirstStartGetsAnInstallIdAndKeepsIt()
    {
        StartServer();
        string data = NewDataFolder();
        PlayerSession player = StartPlayer(data);
        // The reply may be slow on a busy machine: the Logo's 4 s of frames get 100 ms of real time each.
        for (int i = 0; i < 150 && AppGlobal.InstallID == 0; i++)
        {
            Thread.Sleep(100);
            player.Run("wait 0.03");
        }
        // The empty server hands out id 1 while the Logo scene is still showing.
        Assert.Equal(1, AppGlobal.InstallID);
        Assert.Equal("Logo", EngineLoop.LoadedScene);
        player.Run("wait 6");
        player.Run("quit");

        player = StartPlayer(data);
        // The second run reads id 1 back from the same data folder, and the server still holds
        // just one Install.
        Assert.Equal(1, AppGlobal.InstallID);
        player.Run("wait 6");
        WaitFor(player, "Leaderboard");
        Assert.Equal(1, ServerCount("Install"));
    }

    [Fact]
    public void LeaderboardShowsTheRowsScrollsAndGoesBack()
    {
        // Twelve members, membera to memberl, with points from 900 down to 350 in steps of 50; six
        // rows fit on the screen.
        StartServer(Enumerable.Range(0, 12).Select(i => "member" + (char)('a' + i) + " pw " + (900 - 50 * i)).ToArray());
        PlayerSession player = OpenLeaderboard("membera");
        string screen = player.Run("screen");
        Assert.Contains("    1\n    membera\n    9 / 18  50%\n    45 / 90  50%\n    900\n", screen.Replace("\r", ""));
        Assert.Contains("    6\n    memberf\n", screen);
        Assert.DoesNotContain("memberg", screen);

        player.Run("drag \"scroll button\" \"scroll bar\"");
        screen = player.Run("screen");
        Assert.Contains("memberh", screen);
        Assert.DoesNotContain("membera", screen);
        // Moving the scroll bar back to 0 brings the first row into view again.
        ScreenLeaderboard.mSelf.m_ScrollBar.SetPositionForPercentage(0);
        player.Run("wait 0.1");
        Assert.Contains("membera", player.Run("screen"));

        player.Run("click Back");
        Assert.StartsWith("Splash", player.Run("screen"));
    }

    [Fact]
    public void LeaderboardRepliesFailureAndNoRows()
    {
        // No server is listening yet, so the first request fails; the server then starts on the
        // same port and has no members.
        PlayerSession player = OpenLeaderboard("Failed to download leaderboard statistics. / Make sure you have an active internet connection!");
        player.Run("click Back");
        StartServer();
        player.Run("click Leaderboard");
        WaitFor(player, "No leaderboard data available!");
    }

    [Fact]
    public void SignInWithTheKeyboardThenSignOut()
    {
        // Carol's 500 points rank her above alice, so alice's row is drawn last.
        StartServer("carol pw1 500", "alice secret1 100");
        PlayerSession player = OpenLeaderboard("alice");
        Assert.Equal(Color.white, ScreenLeaderboard.mSelf.m_StatStyle.normal.textColor);
        Assert.Contains("OpenURL: https://www.daldatec.com/Registration.aspx", player.Run("click Join"));

        player.Run("click Sign In");
        player.Run("click Member Name");
        player.Run("type alice");
        player.Run("click Password");
        player.Run("type secret2");
        // The password field shows one asterisk for each of the seven typed characters.
        Assert.Contains("[*] *******\n", player.Run("screen"));
        player.Run("click Sign In");
        WaitFor(player, "Invalid member name or password.");

        player.Run("click Dismiss");
        player.Run("click Password");
        player.Run("type secret1");
        player.Run("click Sign In");
        string screen = WaitFor(player, "Signed in as alice");
        Assert.Contains("[*] Sign Out", screen);
        Assert.Equal(Color.yellow, ScreenLeaderboard.mSelf.m_StatStyle.normal.textColor);   // alice's row, drawn last

        player.Run("click Back");
        player.Run("click Start Game");
        // The signed-in state also shows on the Start Game screen.
        Assert.Contains("[*] Signed in as alice", player.Run("screen"));
        player.Run("click Back");
        player.Run("click Leaderboard");
        player.Run("click Sign Out");
        screen = player.Run("screen");
        Assert.Contains("(not signed in)", screen);
        Assert.Contains("[*] Sign In", screen);
    }

    [Fact]
    public void FastestLastCardTimeSurvivesARestart()
    {
        string data = NewDataFolder();
        PlayerSession player = StartPlayer(data);
        player.Run("wait 6");
        // Set as 3.25 seconds; after the restart it reads back as 3250, a thousand times that
        // value.
        SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Easy, 3.25f);
        player.Run("quit");

        player = StartPlayer(data);
        player.Run("wait 6");
        player.Run("click Leaderboard");
        Assert.Equal(3250, SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Easy));
    }
}
