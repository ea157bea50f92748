using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// Online matches as two users would play them: the relay (stubs/Photon/Relay) on a free loopback port and two
// player processes (the engine and the scripts keep static state), each driven through its standard input.
public class OnlineTests : IDisposable
{
    static readonly string Bin = Path.GetDirectoryName(typeof(OnlineTests).Assembly.Location);     // tests/bin/<Config>/net48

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
            m_Process.OutputDataReceived += (sender, e) => { lock (m_Lines) m_Lines.Add(e.Data ?? string.Empty); };
            m_Process.BeginOutputReadLine();
        }

        // Lines not read yet, once one contains text (or after 60 s).
        public string ReadUntil(string text)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 60)
            {
                lock (m_Lines)
                {
                    int found = m_Lines.FindIndex(m_Read, line => line.Contains(text));
                    if (found >= 0)
                    {
                        string read = string.Join("\n", m_Lines.Skip(m_Read).Take(found + 1 - m_Read));
                        m_Read = found + 1;
                        return read;
                    }
                }
                Thread.Sleep(20);
            }
            throw new TimeoutException("no '" + text + "' from the process; got:\n" + string.Join("\n", m_Lines.Skip(m_Read)));
        }

        // The player: runs the commands and returns what they printed (an unknown command marks the end).
        public string Run(params string[] commands)
        {
            string sync = "sync" + (++m_Sync);
            foreach (string command in commands.Concat(new[] { sync }))
            {
                m_Process.StandardInput.WriteLine(command);
            }
            m_Process.StandardInput.Flush();
            string output = ReadUntil("Unknown command '" + sync + "'");
            return output.Substring(0, output.LastIndexOf("> " + sync));
        }

        // Runs half-second waits until the screen shows text (the other process's messages come in real time).
        public string Until(string text)
        {
            string screen = string.Empty;
            for (int i = 0; i < 40; i++)
            {
                screen = Run("wait 0.5", "screen");
                if (screen.Contains(text))
                {
                    return screen;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no '" + text + "' on the screen:\n" + screen);
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.Kill();
            }
            m_Process.WaitForExit();
        }
    }

    readonly int m_Port;
    readonly Program m_Relay;
    readonly List<Program> m_Players = new List<Program>();

    public OnlineTests()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        m_Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string relay = Path.GetFullPath(Path.Combine(Bin, "../../../../stubs/Photon/Relay/bin", new DirectoryInfo(Bin).Parent.Name, "net48/PhotonRelay.exe"));
        Assert.True(File.Exists(relay), relay + " is not built");
        m_Relay = new Program(relay, "--port " + m_Port, m_Port);
        m_Relay.ReadUntil("listening");
    }

    public void Dispose()
    {
        m_Players.ForEach(p => p.Dispose());
        m_Relay.Dispose();
    }

    // A player process on a fresh data folder, at the main menu.
    Program StartPlayer(int port)
    {
        string data = Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
        Program player = new Program(Path.Combine(Bin, "player.exe"), "--data \"" + data + "\"", port);
        m_Players.Add(player);
        player.Run("wait 6");
        return player;
    }
}
