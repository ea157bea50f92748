using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Online matches as two users would play them: the relay (stubs/Photon/Relay) on a free loopback port and two
// player processes (the engine and the scripts keep static state), each driven through its standard input.
public class OnlineTests : IDisposable
{
    static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(OnlineTests).Assembly.CodeBase).LocalPath);     // tests/bin/<Config>/net48

    // A process whose output lines are collected as they come.
    class Program : IDisposable
    {
        readonly Process m_Process;
        readonly List<string> m_Lines = new List<string>();
        int m_Read;
        int m_Sync;

        public Program(string exe, string arguments, int port)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["PHOTON_SERVER"] = "127.0.0.1:" + port;
            info.EnvironmentVariables["TELLEREN_DATA_URL"] = "http://127.0.0.1:9/DataRequest.aspx";   // no web service here
            m_Process = Process.Start(info);
            // The handler runs on another thread, hence the lock; Data is null at the end of the
            // stream, and an empty line keeps Contains from throwing.
            m_Process.OutputDataReceived += (sender, e) => { lock (m_Lines) m_Lines.Add(e.Data ?? string.Empty); };
            m_Process.BeginOutputReadLine();
        }

        // The lines not read yet, up to the first containing text (waits up to 60 s for it).
        public string ReadUntil(string text)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 60)
            {
                lock (m_Lines)
                {
                    // Only lines not yet read are searched.
                    int found = m_Lines.FindIndex(m_Read, line => line.Contains(text));
                    if (found >= 0)
                    {
                        string read = string.Join("\n", m_Lines.Skip(m_Read).Take(found + 1 - m_Read));
                        m_Read = found + 1;
                        return read;
                    }
                }
                Thread.Sleep(10);
            }
            throw new TimeoutException("no '" + text + "' from the process; got:\n" + string.Join("\n", m_Lines.Skip(m_Read)));
        }

        // The player: Send writes the commands, Read returns what they printed (an unknown command marks the end).
        public void Send(params string[] commands)
        {
            // A numbered "sync" follows each batch; the player answers it with "Unknown command",
            // which marks where this batch's output ends, and the number keeps an earlier batch's
            // answer from matching.
            foreach (string command in commands.Concat(new[] { "sync" + (++m_Sync) }))
            {
                m_Process.StandardInput.WriteLine(command);
            }
            m_Process.StandardInput.Flush();
        }

        public string Read()
        {
            string output = ReadUntil("Unknown command 'sync" + m_Sync + "'");
            // Cuts at the echo of the sync command, dropping it and the error that follows.
            output = output.Substring(0, output.LastIndexOf("> sync" + m_Sync));
            return string.Join("\n", output.Split('\n').Where(line => !line.StartsWith("> ")));      // without the echoed commands
        }

        public string Run(params string[] commands)
        {
            Send(commands);
            return Read();
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.Kill();
            }
            // Kill only asks the process to end; waiting makes sure it is gone before the test
            // goes on.
            m_Process.WaitForExit();
        }
    }

    readonly int m_Port;
    readonly Program m_Relay;
    readonly List<Program> m_Players = new List<Program>();

    public OnlineTests()
    {
        m_Port = FreePort();
        // Bin is tests/bin/<Config>/net48, so four levels up is the repository root and
        // Parent.Name picks the relay built for the same configuration.
        string relay = Path.GetFullPath(Path.Combine(Bin, "../../../../stubs/Photon/Relay/bin", new DirectoryInfo(Bin).Parent.Name, "net48/PhotonRelay.exe"));
        Assert.True(File.Exists(relay), relay + " is not built");
        m_Relay = new Program(relay, "--port " + m_Port, m_Port);
        // Players connect only after the relay listens.
        m_Relay.ReadUntil("listening");
    }

    public void Dispose()
    {
        // Players end before the relay they are connected to.
        m_Players.ForEach(p => p.Dispose());
        m_Relay.Dispose();
    }

    static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // A new user's way to the lobby: the main menu, a profile, an offline match and its Pause menu's Quit.
    Program StartInLobby(string profile, int port)
    {
        string data = Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
        Program player = new Program(Path.Combine(Bin, "player.exe"), "--data \"" + data + "\"", port);
        m_Players.Add(player);
        // "wait 6" runs past the Logo to the main menu before the first click.
        player.Run("wait 6", "click Start Game", "click New Profile", "type " + profile, "click OK", "click " + profile, "click Classic",
            "click Normal", "click Begin Match", "wait 2", "click Pause", "click Quit", "wait 1");
        return player;
    }

    // Every player runs half a second of frames at once, as devices would.
    void Step()
    {
        // Every command is sent before any output is read, so the processes run their frames at
        // the same time rather than one after another.
        m_Players.ForEach(p => p.Send("wait 0.5"));
        m_Players.ForEach(p => p.Read());
    }

    // Steps all players until who's screen shows one of the texts; returns that screen.
    string Until(Program who, params string[] texts)
    {
        // The first text only names what was awaited in the timeout message.
        return Until(who, screen => texts.Any(screen.Contains), texts[0]);
    }

    string Until(Program who, Func<string, bool> shows, string what)
    {
        string screen = string.Empty;
        for (int i = 0; i < 300; i++)
        {
            screen = who.Run("screen");
            if (shows(screen))
            {
                return screen;
            }
            Step();
        }
        throw new TimeoutException("no " + what + " on the screen:\n" + screen);
    }

    // The screen's items without the clickable marks.
    static string[] Lines(string screen)
    {
        // Drops the four-character prefix before each item: "[*] Sign Out" becomes "Sign Out";
        // items of four characters or fewer are kept as they are.
        return screen.Split('\n').Select(line => line.Length > 4 ? line.Substring(4) : line).ToArray();
    }

    // Create Match with Match Type Online and seats Total Players; returns the host's name from RoomLobby.
    string Host(Program host, int seats)
    {
        host.Run("click Create Match");
        // Total Players starts at 4 and each "<" lowers it by one: two seats take two clicks.
        for (int i = seats; i < 4; i++)
        {
            host.Run("click Total Players <");
        }
        host.Run("click OK");
        return Lines(Until(host, " (Host)")).First(line => line.EndsWith(" (Host)")).Replace(" (Host)", string.Empty);
    }

    // The guest joins the host's room (its row's Join, or Join Any Match) and the host starts the match; returns
    // the host's and the guest's names.
    string[] StartMatch(Program host, Program guest, int seats, string join = "Join")
    {
        string hostName = Host(host, seats);
        Until(guest, hostName);
        guest.Run("click " + join);
        string room = Until(guest, "Waiting for the host");
        // The guest's row starts with "Guest"; the host's row, ending in "(Host)", is excluded.
        string guestName = Lines(room).First(line => line.StartsWith("Guest") && !line.EndsWith("(Host)"));
        Until(host, "[*] Start Match");
        host.Run("click Start Match");
        return new[] { hostName, guestName };
    }

    static readonly string[] Suits = { "Hearts", "Diamonds", "Spades", "Clubs" };
    static readonly string[] Ranks = { "Ace", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Jack", "Queen", "King" };

    static bool IsCard(string line)
    {
        string[] words = line.Split(new[] { " of " }, StringSplitOptions.None);
        // && binds tighter than ||: either a Joker or exactly "rank of suit" with both words
        // known.
        return line == "Joker" || words.Length == 2 && Ranks.Contains(words[0]) && Suits.Contains(words[1]);
    }

    // The pile's top card shows beside the deck; the other faces showing are the player's own hand.
    static string PileTop(string screen)
    {
        string[] lines = Lines(screen);
        int deck = Array.IndexOf(lines, "(deck)");
        // Null when no deck shows or nothing follows it.
        return deck >= 0 && deck + 1 < lines.Length ? lines[deck + 1] : null;
    }

    static string[] Hand(string screen)
    {
        string[] lines = Lines(screen);
        // With no deck, IndexOf gives -1 and top becomes 0, so only the first line, the scene
        // name, is skipped.
        int top = Array.IndexOf(lines, "(deck)") + 1;
        return lines.Where((line, i) => i != top && IsCard(line)).ToArray();
    }

    // A user's moves on this screen: the Last Card pattern pressed, a suit when asked, else a card that matches
    // the pile top dragged onto it in the user's turn, else a draw from the deck; as a person, a moment after the
    // screen shows the turn (the other device may still be moving the cards that gave it).
    static string[] Moves(string screen)
    {
        string[] pattern = Lines(screen).Where(line => new[] { "(Red)", "(Green)", "(Blue)", "(Yellow)" }.Contains(line)).ToArray();
        if (pattern.Length > 0)
        {
            // The colours are clicked in the order the screen lists them.
            return pattern.Select(colour => "click " + colour.Trim('(', ')')).ToArray();
        }
        if (screen.Contains("Choose a Suit"))
        {
            return new[] { "wait 1", "click Hearts" };
        }
        // Another's turn: their turn timer shows above the chat log (the user's own shows below it, none on a round's first turn).
        string[] lines = Lines(screen);
        int timer = Array.LastIndexOf(lines, "(turn timer)");
        string top = PileTop(screen);
        if (top == null || Hand(screen).Length == 0 || timer >= 0 && timer < Array.FindLastIndex(lines, line => line.Contains(" / ")))
        {
            return new[] { "wait 0.5" };
        }
        string[] words = top.Split(new[] { " of " }, StringSplitOptions.None);
        string[] hand = Hand(screen);
        // A match is the top card's rank or suit, or any Jack or Joker; on a Joker top the one
        // word is both rank and suit, so only Jacks and Jokers match.
        string card = hand.FirstOrDefault(c => c.StartsWith(words[0] + " of ") || c.EndsWith(" of " + words.Last()) || c.StartsWith("Jack") || c == "Joker");
        // No match: draw, or, when three progress blocks make any card playable (the deck then refuses), play the last one.
        return card != null ? new[] { "wait 1", "drag \"" + card + "\" \"" + top + "\"" }
            : new[] { "wait 1", "click deck", "drag \"" + hand.Last() + "\" \"" + top + "\"" };
    }

    // Every player makes its moves (a drag runs some three seconds of frames, else a second passes) and shows its
    // screen, until each of who has shown a line or chat log entry starting with one of the texts; returns it. In a
    // room the players run in real time, so each finds the other's messages as on two devices.
    string Play(Program who, params string[] texts)
    {
        return Play(new[] { who }, entry => texts.Any(entry.StartsWith), texts[0]);
    }

    string Play(Program[] who, Func<string, bool> wanted, string what)
    {
        string[] screens = m_Players.Select(p => p.Run("screen")).ToArray();
        HashSet<Program> shown = new HashSet<Program>();
        for (int i = 0; i < 300; i++)
        {
            string line = null;
            foreach (Program p in who)
            {
                // Chat log entries sharing a line are split on " / " and checked one by one; "??
                // line" keeps an earlier player's match when this one has none.
                line = Lines(screens[m_Players.IndexOf(p)]).SelectMany(l => l.Split(new[] { " / " }, StringSplitOptions.None)).FirstOrDefault(wanted) ?? line;
                // Once a player has shown the text it stays counted, even if a later screen no
                // longer shows it.
                shown.UnionWith(line != null ? new[] { p } : new Program[0]);
            }
            if (shown.Count == who.Length)
            {
                return line;
            }
            for (int p = 0; p < m_Players.Count; p++)
            {
                string[] moves = Moves(screens[p]);
                // A drag runs its own seconds of frames, so only other moves get an extra second;
                // all players are sent their moves before any output is read, so they move at the
                // same time.
                m_Players[p].Send(moves.Concat(moves.Any(move => move.StartsWith("drag")) ? new[] { "screen" } : new[] { "wait 1", "screen" }).ToArray());
            }
            screens = m_Players.Select(p => p.Read()).ToArray();
        }
        throw new TimeoutException("no " + what + " on the screen:\n" + string.Join("\n", screens));
    }

    [Fact]
    public void CreateMatchOnlineShowsTheRoomLobbyAsHost()
    {
        Program alice = StartInLobby("Alice", m_Port);
        Assert.StartsWith("GameLobby", alice.Run("screen"));
        // The relay logs "in lobby" once the player's client is in its lobby.
        m_Relay.ReadUntil("in lobby");

        alice.Run("click Create Match");
        string[] dialog = Lines(alice.Run("screen"));
        foreach (string shown in new[] { "Match Settings", "Match Type", "Online", "Difficulty", "Normal", "Game Type", "Classic", "Total Players", "4", "OK", "Cancel" })
        {
            Assert.Contains(shown, dialog);
        }
        alice.Run("click Game Type >", "click Difficulty >", "click Total Players <");
        dialog = Lines(alice.Run("screen"));
        Assert.Contains("Elimination", dialog);
        Assert.Contains("Hard", dialog);
        Assert.Contains("3", dialog);

        alice.Run("click OK");
        string room = Until(alice, " (Host)");
        Assert.StartsWith("RoomLobby", room);
        // One "Total Players <" from 4 leaves three seats, with the host in one of them.
        Assert.Contains("1 / 3", room);
        Assert.Contains("Waiting for atleast 1 more player", room);
        Assert.DoesNotContain("Start Match", room);
    }

    [Fact]
    public void SecondPlayerListsTheRoomAndJoinsIt()
    {
        Program alice = StartInLobby("Alice", m_Port);
        Program bob = StartInLobby("Bob", m_Port);
        string host = Host(alice, 2);

        string[] list = Lines(Until(bob, "In Lobby"));
        int row = Array.IndexOf(list, host);
        // A room's row is its host, game type, state, players over seats, and Join.
        Assert.Equal(new[] { host, "Classic", "In Lobby", "1/2", "Join" }, list.Skip(row).Take(5));

        bob.Run("click Join");
        string bobRoom = Until(bob, "Waiting for the host to start the match.");
        Assert.StartsWith("RoomLobby", bobRoom);
        Assert.Contains(host + " (Host)", bobRoom);
        Assert.Contains("2 / 2", bobRoom);
        Assert.DoesNotContain("Start Match", bobRoom);
        string guest = Lines(bobRoom).First(line => line.StartsWith("Guest") && !line.EndsWith("(Host)"));

        string aliceRoom = Until(alice, "[*] Start Match");
        Assert.Contains(host + " (Host)", aliceRoom);
        Assert.Contains("\n    " + guest + "\n", aliceRoom);
        Assert.Contains("Waiting for you to start the match.", aliceRoom);
    }

    [Fact]
    public void StartedMatchPlaysTheSameOnBoth()
    {
        Program alice = StartInLobby("Alice", m_Port);
        Program bob = StartInLobby("Bob", m_Port);
        string[] names = StartMatch(alice, bob, 3, "Join Any Match");

        // The same deal, each hand face up at its own bottom, the empty seat an AI.
        Func<string, bool> dealt = screen => Hand(screen).Length >= 5 && IsCard(PileTop(screen) ?? string.Empty);
        string bobScreen = string.Empty;
        // && reads Bob's screen only once Alice's shows the deal, and keeps the last one read for
        // the checks below.
        string aliceScreen = Until(alice, screen => dealt(screen) && dealt(bobScreen = bob.Run("screen")), "deal on both");
        Assert.StartsWith("GamePlay", aliceScreen);
        Assert.StartsWith("GamePlay", bobScreen);
        Assert.Contains("CPU 3", aliceScreen);
        Assert.Contains("CPU 3", bobScreen);
        Assert.Contains(names[1], aliceScreen);
        Assert.Contains(names[0], bobScreen);
        Assert.Equal(PileTop(aliceScreen), PileTop(bobScreen));
        Assert.NotEqual(Hand(aliceScreen), Hand(bobScreen));

        // A card Bob plays shows on Alice's screen; the AI's turns show on both.
        string flip = PileTop(aliceScreen);     // the deal's last card, turned onto the pile in the dealer's name
        // An entry ending in the flipped card may be the deal's flip in Bob's name, so it is
        // skipped to find a card Bob played himself.
        Until(alice, Play(new[] { bob }, entry => entry.StartsWith(names[1] + " played a") && !entry.EndsWith(" " + flip), "card of Bob's"));
        Until(bob, Play(alice, "CPU 3 played a", "CPU 3 draws"));

        // The round's summary shows on both (the guest's until the host's game carries both on to the next round).
        Play(new[] { alice, bob }, entry => entry == "ROUND 1 SUMMARY", "round summary on both");
        Until(alice, "ROUND 2");
        Until(bob, "ROUND 2");
    }

    [Fact]
    public void PlayerLeavingMidMatchBecomesAnAI()
    {
        Program alice = StartInLobby("Alice", m_Port);
        Program bob = StartInLobby("Bob", m_Port);
        string[] names = StartMatch(alice, bob, 2);
        Until(bob, " deals ");

        bob.Run("click Pause", "click Quit", "wait 1");
        Assert.StartsWith("GameLobby", bob.Run("screen"));
        string screen = Until(alice, names[1] + " has left the match");
        // "CPU " and one digit: a CPU seat's row, not a chat entry naming one.
        string cpu = Lines(screen).Single(line => line.StartsWith("CPU ") && line.Length <= 5);
        Assert.DoesNotContain(names[1], Lines(screen));
        Play(alice, cpu + " played a", cpu + " draws");
    }

    [Fact]
    public void BackLeavesTheRoomThenTheLobby()
    {
        Program alice = StartInLobby("Alice", m_Port);
        Program bob = StartInLobby("Bob", m_Port);
        string host = Host(alice, 2);
        Until(bob, host);
        bob.Run("click Join");
        string guest = Lines(Until(bob, "Waiting for the host")).First(line => line.StartsWith("Guest") && !line.EndsWith("(Host)"));
        Until(alice, "[*] Start Match");

        bob.Run("click Back");
        string lobby = Until(bob, "1/2");
        Assert.StartsWith("GameLobby", lobby);
        string room = Until(alice, "Waiting for atleast 1 more player");
        Assert.DoesNotContain(guest, room);
        Assert.Contains("1 / 2", room);

        bob.Run("click Back");
        Assert.StartsWith("Splash", bob.Run("screen"));
    }

    [Fact]
    public void WithNoRelayTheOfflineMatchStillStarts()
    {
        // A free port with nothing listening, so the player never reaches a relay.
        Program carol = StartInLobby("Carol", FreePort());
        string lobby = carol.Run("wait 1", "screen");
        Assert.StartsWith("GameLobby", lobby);
        Assert.Contains("No joinable matches found.", lobby);

        // Two "<" from 4 leave two seats: Carol and one CPU, as checked below.
        carol.Run("click Join Any Match", "click Create Match", "click Match Type >", "click Total Players <", "click Total Players <", "click OK", "wait 4");
        string screen = carol.Run("screen");
        Assert.StartsWith("GamePlay", screen);
        Assert.Contains("Carol", screen);
        Assert.Single(Lines(screen), line => line.StartsWith("CPU ") && line.Length <= 5);
    }

    // A RoomLobby row given up by a player who left and reused for one who joined loads the new player's avatar
    // (in this process: the row's own code, without the relay).
    [Fact]
    public void ReusedRoomPlayerRowLoadsTheNewPlayersAvatar()
    {
        UnityEngine.EngineLoop.Reset();
        UnityEngine.EngineLoop.DataFolder = Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
        UnityEngine.GameObject row = new UnityEngine.GameObject("RoomPlayer");
        RoomPlayer roomPlayer = row.AddComponent<RoomPlayer>();
        roomPlayer.m_UserName = row.AddComponent<UnityEngine.TextMesh>();
        roomPlayer.m_Icon = new UnityEngine.GameObject("Icon").AddComponent<UnityEngine.MeshRenderer>();
        Func<string, UnityEngine.Texture> shown = avatar =>
        {
            // The constructor is not public, so it is called through reflection.
            PhotonPlayer player = (PhotonPlayer)Activator.CreateInstance(typeof(PhotonPlayer), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { false, 2, avatar }, null);
            player.customProperties["avatarID"] = avatar;
            // The icon path names a file that does not exist; the test only checks that the row's
            // texture changes, not what it shows.
            PlayerAvatarList.mIconPaths[avatar] = "file:///nonexistent/" + avatar + ".png";
            row.SetActive(true);
            roomPlayer.SetPlayer(player);
            UnityEngine.Texture before = roomPlayer.m_Icon.material.mainTexture;
            // Up to 300 frames of 10 ms, about 3 s, for the row to set a new texture.
            for (int i = 0; i < 300 && roomPlayer.m_Icon.material.mainTexture == before; i++)
            {
                UnityEngine.EngineLoop.Frame();
                Thread.Sleep(10);
            }
            row.SetActive(false);   // the player leaves
            return roomPlayer.m_Icon.material.mainTexture;
        };
        UnityEngine.Texture first = shown("Avatar1");
        Assert.NotNull(first);
        Assert.NotSame(first, shown("Avatar2"));
    }

    [Fact]
    public void InviteFriendsHandsTheMessageToTheSmsComposer()
    {
        Program alice = StartInLobby("Alice", m_Port);
        Assert.Contains("SMS composer: Lets play Nuke your Neighbor!", alice.Run("click Invite Friends"));
    }
}
