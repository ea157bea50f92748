// "Credits": CreditsScreen draws the credits and the two link buttons with IMGUI above its "Back" MainMenuButton.
using UnityEngine;

public static class CreditsScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        CreditsScreen credits = new GameObject("CreditsScreen").AddComponent<CreditsScreen>();
        credits.m_Dimensions = new Vector2(600, 25);
        credits.m_BoxOffset = new Vector2(0, -217.5f);    // the text fills the top 400 pixels
        credits.m_GUIStyle_Header = Style(20);
        credits.m_GUIStyle_Version = Style(14);
        credits.m_GUIStyle_URL = Style(14);
        credits.m_GUIStyle_URL.fixedWidth = 260;
        credits.m_GUIStyle_URL.fixedHeight = 24;
        credits.m_GUIStyle_CreditHeader = Style(16);
        credits.m_GUIStyle_CreditText = Style(14);
        credits.m_AudioClip_LinkPress = SceneKit.BlankClip("LinkPress");
        credits.m_MenuButton = SceneKit.MenuButton(null, "Back", new Vector3(0, -2.0f, 0));
        SceneKit.AddAppGlobal();
    }

    private static GUIStyle Style(int fontSize)
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = fontSize;
        return style;
    }
}
