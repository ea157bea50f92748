// "Leaderboard": ScreenLeaderboard draws the service's rows with IMGUI in the value area (rank, name, matches,
// rounds, points columns at the value anchors), a ScrollBar beside them, Sign In / Join / Back, and the
// LeaderBoardSignIn dialog prefab (the one Profiles builds) that it clones.
using UnityEngine;

public static class LeaderboardScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        // The buttons and the scroll bar wake before the screen (ScreenLeaderboard.Awake uses them), then become
        // its children, so the sign-in dialog can bypass the buttons while it shows.
        Clickable3DObject signIn = ProfilesScene.Button("Sign In", "Sign In", null, new Vector3(-2.5f, -1.9f, 0), 2f);
        Clickable3DObject join = ProfilesScene.Button("Join", "Join", null, new Vector3(0, -1.9f, 0), 2f);
        Clickable3DObject back = ProfilesScene.Button("Back", "Back", null, new Vector3(2.5f, -1.9f, 0), 2f);
        back.m_ReceivesBackEvent = true;
        signIn.m_Text = signIn.GetComponentInChildren<TextMesh>();
        MeshRenderer bar = SceneKit.Quad("ScrollBar", null, new Vector3(3.75f, 0.45f, 0), 0.3f, 1.3f, SceneKit.BlankMaterial(Color.gray, "scroll bar"));
        MeshRenderer knob = SceneKit.Quad("ScrollBarButton", bar.transform, new Vector3(0, 0, -0.1f), 1f, 0.3f / 1.3f, SceneKit.BlankMaterial(Color.white, "scroll button"));
        knob.gameObject.AddComponent<ScrollBarButton>();

        GameObject root = new GameObject("ScreenLeaderboard");
        signIn.transform.parent = join.transform.parent = back.transform.parent = bar.transform.parent = root.transform;
        SceneKit.Caption("Heading", "Leaderboard", root.transform, new Vector3(0, 2.1f, 0));
        ScreenLeaderboard screen = root.AddComponent<ScreenLeaderboard>();
        screen.m_ScrollBar = bar.gameObject.AddComponent<ScrollBar>();
        screen.m_Button_SignIn = signIn;
        screen.m_Button_Join = join;
        screen.m_Button_Back = back;
        screen.m_SignInStatusText = SceneKit.Caption("SignInStatus", string.Empty, root.transform, new Vector3(0, 1.7f, 0));
        screen.m_DownloadStatusText = SceneKit.Caption("DownloadStatus", string.Empty, root.transform, new Vector3(0, 0.45f, -0.1f));
        screen.m_DownloadStatusText.characterSize = 0.06f;

        // Column headings; each column's rows start at its value anchor (the box's left edge), 6 rows fit.
        string[] headings = { "Rank", "Name", "Matches", "Rounds", "Points" };
        float[] columns = { -3.7f, -2.7f, -0.9f, 0.6f, 2.1f };
        TextMesh[] anchors = new TextMesh[headings.Length];
        screen.m_ValuesRoot = SceneKit.MakeObject("Values", root.transform, Vector3.zero).transform;
        for (int i = 0; i < headings.Length; i++)
        {
            SceneKit.Caption(headings[i] + " Heading", headings[i], root.transform, new Vector3(columns[i] + 0.5f, 1.3f, 0)).characterSize = 0.07f;
            anchors[i] = SceneKit.Caption(headings[i] + " Value", string.Empty, screen.m_ValuesRoot, new Vector3(columns[i], 1f, 0));
        }
        screen.m_Value_Rank = anchors[0];
        screen.m_Value_Name = anchors[1];
        screen.m_Value_Matches = anchors[2];
        screen.m_Value_Rounds = anchors[3];
        screen.m_Value_Points = anchors[4];
        screen.m_ValueAreaGuide = SceneKit.Quad("ValueArea", root.transform, new Vector3(0, 0.45f, 1), 7.4f, 1.3f, SceneKit.BlankMaterial(Color.black));
        screen.m_StatStyle = new GUIStyle();
        screen.m_StatStyle.normal.textColor = Color.white;

        screen.m_SignInDialogPrefab = SceneKit.MakePrefab<LeaderBoardSignIn>(ProfilesScene.SignInDialog().gameObject);
        SceneKit.AddAppGlobal();
    }
}
