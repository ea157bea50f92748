// Scene 0 "Logo": the studio logo fades out, then LogoScreen loads the main menu. MusicController, LoadScreen
// and the WebInterface made by AppGlobal live on from here.
using UnityEngine;

public static class LogoScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        MeshRenderer background = SceneKit.Quad("Background", null, new Vector3(0, 0, 1), SceneKit.ViewWidth, SceneKit.ViewHeight,
            SceneKit.BlankMaterial(Color.white, "studio logo"));
        new GameObject("LogoScreen").AddComponent<LogoScreen>().m_Background = background;

        AddInObjects(SceneKit.AddAppGlobal().m_WebInterfacePrefab.transform);

        MusicController music = new GameObject("MusicController").AddComponent<MusicController>();
        music.m_AudioClips = new[] { SceneKit.BlankClip("Menu"), SceneKit.BlankClip("Postgame") };
        music.m_EffectClips = new[] { null, SceneKit.BlankClip("MenuButtonPress"), SceneKit.BlankClip("AddInPurchaseFailed") };

        LoadScreen load = new GameObject("LoadScreen").AddComponent<LoadScreen>();
        load.GetComponent<GUITexture>().texture = SceneKit.BlankTexture();
        load.m_GUIStyle_Caption = new GUIStyle();
    }

    // The add-in objects ride on AppGlobal's WebInterface prefab, so they are made once and live across scenes
    // with it: AddInsManager (store, validation, its message box), StoreKitValidationDialog, and AdBannerManager
    // with its placeholder banner, hidden until DoorAnimater shows it on the game's doors.
    static void AddInObjects(Transform web)
    {
        SceneKit.MakeObject("AddInsManager", web, Vector3.zero).AddComponent<AddInsManager>().m_MessageStyle = new GUIStyle();
        StoreKitValidationDialog dialog = SceneKit.MakeObject("StoreKitValidationDialog", web, new Vector3(0, 0, -9.5f)).AddComponent<StoreKitValidationDialog>();
        dialog.m_Caption = SceneKit.Caption("Caption", string.Empty, dialog.transform, Vector3.zero);
        AdBannerManager ads = SceneKit.MakeObject("AdBannerManager", web, Vector3.zero).AddComponent<AdBannerManager>();
        ads.m_Banner = SceneKit.Quad("Ad Banner", ads.transform, new Vector3(0, 2.45f, -3.5f), 3.2f, 0.3f, SceneKit.BlankMaterial(Color.white, "ad banner")).gameObject;
        ads.m_Banner.SetActive(false);
        EngineLoop.MakePrefab(web.gameObject);
    }
}
