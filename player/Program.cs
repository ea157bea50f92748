// The start: the Unity player's part. Builds the scenes, runs the frames, reads commands from standard input.
using System;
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

        bool echo = Console.IsInputRedirected;
        string line;
        while (!session.Ended && (line = Console.ReadLine()) != null)
        {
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
        Environment.Exit(0);
        return 0;
    }
}
