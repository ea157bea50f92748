// "Splash", the main menu: MainMenuScreen answers the four buttons of its GameMenu3D.
using UnityEngine;

public static class SplashScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        GameMenu3D menu = SceneKit.GameMenu("GameMenu3D", new Vector3(0, 1.35f, 0), "Start Game", "Leaderboard", "Help & Options", "Quit");
        new GameObject("MainMenuScreen").AddComponent<MainMenuScreen>().m_GameMenu3D = menu;
        SceneKit.AddAppGlobal();
    }
}
