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

        SceneKit.AddAppGlobal();

        MusicController music = new GameObject("MusicController").AddComponent<MusicController>();
        music.m_AudioClips = new[] { SceneKit.BlankClip("Menu"), SceneKit.BlankClip("Postgame") };
        music.m_EffectClips = new[] { null, SceneKit.BlankClip("MenuButtonPress"), SceneKit.BlankClip("AddInPurchaseFailed") };

        LoadScreen load = new GameObject("LoadScreen").AddComponent<LoadScreen>();
        load.GetComponent<GUITexture>().texture = SceneKit.BlankTexture();
        load.m_GUIStyle_Caption = new GUIStyle();
    }
}
