// One run of the game: the commands of the player (wait, screen, click, drag, key, type, quit) on the engine loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public class PlayerSession
{
    public const string Commands = "wait S, screen, click TEXT, drag TEXT TEXT, key NAME, type TEXT, quit";
    public const int FramesPerSecond = 30;
    private const int SettleFrames = 5;
    private const int DragFrames = 10;
    private const float DragPixelsPerFrame = 4;

    private readonly StringBuilder m_Output = new StringBuilder();
    private readonly Stopwatch m_Clock = Stopwatch.StartNew();
    private long m_LastFrame;

    public bool Ended { get; private set; }

    // Starts the game at scene 0 with PlayerPrefs and Player.log in dataFolder, and shows its first frame.
    public PlayerSession(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        EngineLoop.DataFolder = Path.GetFullPath(dataFolder);
        EngineLoop.Print = Print;
        SceneTable.Register();
        EngineLoop.Start();
        Frames(1);
    }

    public void Print(string line)
    {
        m_Output.AppendLine(line);
    }

    // What was printed since the last call.
    public string TakeOutput()
    {
        string text = m_Output.ToString();
        m_Output.Length = 0;
        return text;
    }

    // Runs one command line and returns what it printed.
    public string Run(string line)
    {
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        if (Ended || command.Length == 0)
        {
            return TakeOutput();
        }

        switch (command)
        {
            case "wait":
                float seconds;
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
                {
                    Frames(Mathf.RoundToInt(seconds * FramesPerSecond));
                }
                else
                {
                    Print("wait takes seconds, e.g. wait 2");
                }
                break;
            case "screen":
                Print(ScreenItems.Show());
                break;
            case "click":
                Click(arg);
                break;
            case "drag":
                Drag(arg);
                break;
            case "key":
                KeyCode key;
                if (Enum.TryParse(arg, true, out key) && Enum.IsDefined(typeof(KeyCode), key))
                {
                    Input.PressKey(key);
                    Frames(SettleFrames);
                }
                else
                {
                    Print("Unknown key '" + arg + "'");
                }
                break;
            case "type":
                Input.TypeText(arg);
                Input.PressKey(KeyCode.Return);
                Frames(SettleFrames);
                break;
            case "quit":
                if (!EngineLoop.HasQuit)
                {
                    Application.Quit();
                }
                Ended = true;
                break;
            default:
                Print("Unknown command '" + command + "'. Commands: " + Commands);
                break;
        }
        return TakeOutput();
    }

    // Runs frames until count is done or the game has quit. In a room, two players in two processes keep step as two
    // devices do: no frame comes before its time, and frames that came late are made up at once, as a device's game
    // time keeps to the clock when its frames slow down.
    public void Frames(int count)
    {
        for (int i = 0; i < count && !Ended; i++)
        {
            long rest = m_LastFrame + 1000 / FramesPerSecond - m_Clock.ElapsedMilliseconds;
            if (PhotonNetwork.inRoom && rest > 0)
            {
                Thread.Sleep((int)rest);
            }
            m_LastFrame = PhotonNetwork.inRoom ? m_LastFrame + 1000 / FramesPerSecond : m_Clock.ElapsedMilliseconds;
            EngineLoop.Frame();
            Ended = EngineLoop.HasQuit;
        }
    }

    private void Click(string text)
    {
        ScreenItem item = ScreenItems.Find(Unquote(text), Print);
        if (item == null)
        {
            return;
        }
        Input.SetMouse(item.Point, false);
        Frames(1);
        Input.SetMouse(item.Point, true);
        Frames(1);
        Input.SetMouse(item.Point, false);
        Frames(SettleFrames);
    }

    // Drags from the lowest item showing the first text (a card in the hand, when the pile shows the same card).
    private void Drag(string arg)
    {
        ScreenItem from = null, to = null;
        if (arg.StartsWith("\""))
        {
            int end = arg.IndexOf('"', 1);
            if (end > 0)
            {
                from = ScreenItems.Find(arg.Substring(1, end - 1), Print, true);
                to = from == null ? null : ScreenItems.Find(Unquote(arg.Substring(end + 1).Trim()), Print);
            }
        }
        else
        {
            // No quotes: the first split of the words where both halves name something on the screen.
            string[] words = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 1; i < words.Length && to == null; i++)
            {
                from = ScreenItems.Find(string.Join(" ", words, 0, i), null, true);
                to = from == null ? null : ScreenItems.Find(Unquote(string.Join(" ", words, i, words.Length - i)), null);
            }
            if (to == null)
            {
                Print("drag needs two things on the screen, e.g. drag \"Seven of Hearts\" \"card back\"");
            }
        }
        if (from == null || to == null)
        {
            return;
        }

        Input.SetMouse(from.Point, false);
        Frames(1);
        Input.SetMouse(from.Point, true);
        Frames(1);
        // Up (or down) to the target's height, then across: a hand's drag, slow enough (DragPixelsPerFrame) for the
        // game to see it start, and off the first item straight, not across its neighbours.
        Vector3 corner = new Vector3(from.Point.x, to.Point.y, 0);
        MoveMouse(from.Point, corner);
        MoveMouse(corner, to.Point);
        Input.SetMouse(to.Point, false);
        Frames(SettleFrames);
    }

    private void MoveMouse(Vector3 from, Vector3 to)
    {
        int steps = Math.Max(DragFrames / 2, (int)Math.Ceiling(Vector3.Distance(from, to) / DragPixelsPerFrame));
        for (int i = 1; i <= steps; i++)
        {
            Input.SetMouse(from + (to - from) * (i / (float)steps), true);
            Frames(1);
        }
    }

    private static string Unquote(string text)
    {
        return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
    }
}
