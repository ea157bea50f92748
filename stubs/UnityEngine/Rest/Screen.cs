// Stand-in for UnityEngine.Screen, ScreenOrientation, Cursor and SystemInfo: the landscape phone screen
// (800 x 480) the game was laid out for, and the device it runs on.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        public static int width { get { return 800; } }
        public static int height { get { return 480; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        static string s_Id;

        public static string deviceModel { get { return "PC"; } }

        public static string operatingSystem { get { return "Linux " + Environment.OSVersion.Version; } }

        // Stable per machine: a hash of the machine id (or the host name where there is none).
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(seed));
                    s_Id = BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
                }
                return s_Id;
            }
        }
    }
}
