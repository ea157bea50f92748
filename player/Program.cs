// The start: the Unity player's part. Builds the scenes, runs the frames, reads commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = "data";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else
            {
                Console.Error.WriteLine("usage: player [--data DIR]");
                return 2;
            }
        }

        PlayerSession session = new PlayerSession(data);
        Console.WriteLine("Nuke Your Neighbor. Data folder: " + EngineLoop.DataFolder);
        Console.WriteLine("Commands: " + PlayerSession.Commands);
        Console.Write(session.TakeOutput());

        // In a room the game runs on between commands, as on a device; elsewhere it waits for the next command.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() => { for (string read; (read = Console.ReadLine()) != null; lines.Add(read)) { } lines.CompleteAdding(); }) { IsBackground = true }.Start();
        bool echo = Console.IsInputRedirected;
        string line;
        while (!session.Ended && !lines.IsCompleted)
        {
            if (!lines.TryTake(out line, PhotonNetwork.inRoom ? 0 : Timeout.Infinite))
            {
                session.Frames(1);
                Console.Write(session.TakeOutput());
                continue;
            }
            if (echo)
            {
                Console.WriteLine("> " + line);
            }
            Console.Write(session.Run(line));
        }
        if (!session.Ended)
        {
            Console.Write(session.Run("quit"));
        }
        Console.Out.Flush();
        // The process ends here, PlayerPrefs saved, as a device's player does: HttpQueue's threads still waiting on
        // an unreachable web service would hold Mono's Environment.Exit.
        _exit(0);
        return 0;
    }

    [DllImport("libc")]
    private static extern void _exit(int status);
}
