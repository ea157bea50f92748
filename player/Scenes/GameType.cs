// "GameType": GameTypeScreen's menu (Classic / Elimination / Back).
using UnityEngine;

/// <summary>
/// Builds the game type scene: a camera, a fixed heading, a menu of Classic, Elimination and Back
/// handed to a new GameTypeScreen, and then SceneKit.AddAppGlobal.
/// </summary>
public static class GameTypeScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        SceneKit.Caption("Heading", "Select a Game Type", null, new Vector3(0, 1.9f, 0));
        GameMenu3D menu = SceneKit.GameMenu("GameMenu3D", new Vector3(0, 0.9f, 0), "Classic", "Elimination", "Back");
        new GameObject("GameTypeScreen").AddComponent<GameTypeScreen>().m_GameMenu3D = menu;
        SceneKit.AddAppGlobal();
    }
}
