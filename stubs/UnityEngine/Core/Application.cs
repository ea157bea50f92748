// Stand-in for UnityEngine.Application and RuntimePlatform: a Linux player (never the editor) whose levels come
// from the player's scene table and whose data folder is EngineLoop.DataFolder.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool genuine
        {
            get { return true; }
        }

        public static bool runInBackground { get; set; }

        public static string dataPath
        {
            get { return EngineLoop.DataFolder; }
        }

        public static string persistentDataPath
        {
            get { return EngineLoop.DataFolder; }
        }

        public static int loadedLevel
        {
            get { return EngineLoop.s_LoadedIndex; }
        }

        public static string loadedLevelName
        {
            get { return EngineLoop.LoadedScene; }
        }

        // The level replaces the current one at the end of this frame.
        public static void LoadLevel(string name)
        {
            EngineLoop.RequestLoad(EngineLoop.s_SceneNames.IndexOf(name), name);
        }

        public static void LoadLevel(int index)
        {
            EngineLoop.RequestLoad(index, index.ToString());
        }

        // OnApplicationQuit to every object, PlayerPrefs saved, then the run ends (at the end of the frame when
        // called from a script).
        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        // No browser here: the address is shown to the user.
        public static void OpenURL(string url)
        {
            EngineLoop.Print("OpenURL: " + url);
        }
    }
}
