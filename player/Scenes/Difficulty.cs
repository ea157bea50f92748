// "Difficulty": DifficultyScreen's menu, one button a ProfileScreen.Difficulty, then Back.
using UnityEngine;

public static class DifficultyScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        GameMenu3D menu = SceneKit.GameMenu("GameMenu3D", new Vector3(0, 1.8f, 0), "Newbie", "Easy", "Normal", "Hard", "Back");
        new GameObject("DifficultyScreen").AddComponent<DifficultyScreen>().m_GameMenu3D = menu;
        SceneKit.AddAppGlobal();
    }
}
