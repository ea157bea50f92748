// "Splash", the main menu: MainMenuScreen answers the four buttons of its GameMenu3D.
using UnityEngine;

public static class SplashScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        GameMenu3D menu = SceneKit.GameMenu("GameMenu3D", new Vector3(0, 1.35f, 0), "Start Game", "Leaderboard", "Help & Options", "Quit");
        new GameObject("MainMenuScreen").AddComponent<MainMenuScreen>().m_GameMenu3D = menu;
        new GameObject("NewsScreen").AddComponent<NewsScreen>();
        SceneKit.AddAppGlobal();

        // The Ad Free button (AdFreeButton takes OnMouseUp through the face's collider) starts the add-in's purchase.
        MeshRenderer adFree = SceneKit.Quad("Ad Free Button", null, new Vector3(2.9f, -1.95f, 0), 1.6f, 0.5f, SceneKit.BlankMaterial(new Color(0.2f, 0.6f, 0.3f)));
        SceneKit.Caption("Caption", "Ad Free", adFree.transform, new Vector3(0, 0, -0.05f));
        adFree.gameObject.AddComponent<BoxCollider>();
        adFree.gameObject.AddComponent<AdFreeButton>();
    }
}
