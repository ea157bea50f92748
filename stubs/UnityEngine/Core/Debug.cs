// Stand-in for UnityEngine.Debug: log lines go to Player.log in the data folder, as a Unity player's log does.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        // Editor scene-view drawing: nothing to draw in a player.
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        internal static string LogPath
        {
            get { return Path.Combine(EngineLoop.DataFolder, "Player.log"); }
        }

        static void Write(string line)
        {
            lock (s_Lock)
            {
                Directory.CreateDirectory(EngineLoop.DataFolder);
                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
    }
}
