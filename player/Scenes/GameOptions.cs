// "GameOptions", Help & Options: GameOptionsScreen answers the four buttons of its GameMenu3D.
using UnityEngine;

public static class GameOptionsScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        GameMenu3D menu = SceneKit.GameMenu("GameMenu3D", new Vector3(0, 1.35f, 0), "How To Play", "Credits", "Audio", "Back");
        new GameObject("GameOptionsScreen").AddComponent<GameOptionsScreen>().m_GameMenu3D = menu;
        SceneKit.AddAppGlobal();
    }
}
