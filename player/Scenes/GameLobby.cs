// "GameLobby": the online lobby. GameLobby lists the relay's open rooms in its GameLobbyRows (host, game type,
// status, players, Join) under the header, with Create Match / Join Any Match / Invite Friends / Back and Help.
// Create Match shows the MatchSettingsDialog: its MatchSettingsRows (Match Type, Difficulty, Game Type, Total
// Players, each with < and >) and OK / Cancel, between the rows and the menu so no click lands on two buttons.
using UnityEngine;

public static class GameLobbyScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        SceneKit.Caption("Heading", "Game Lobby", null, new Vector3(0, 2.15f, 0));

        GameLobby lobby = new GameObject("GameLobby").AddComponent<GameLobby>();
        lobby.m_LobbyHeaderBG = Header(new Vector3(0, 1.8f, 0), "Host", "Game Type", "Status", "Players");
        lobby.m_GameLobbyRowPrefab = LobbyRow();
        lobby.m_Button_Help = Button("Help", "Help", null, new Vector3(3.4f, 2.15f, 0), 0.8f, 0.35f);
        lobby.m_GameMenu3D_Lobby = Menu("LobbyMenu", new Vector3(0, -2.1f, 0), "Create Match", "Join Any Match", "Invite Friends", "Back");

        GameObject dialog = SceneKit.MakeObject("MatchSettingsDialog", null, new Vector3(0, -0.5f, -1));
        SceneKit.Quad("Background", dialog.transform, new Vector3(0, 0, 0.1f), 5, 2.4f, SceneKit.BlankMaterial(new Color(0.1f, 0.1f, 0.2f)));
        SceneKit.Caption("Title", "Match Settings", dialog.transform, new Vector3(0, 1, 0));
        MatchSettingsDialog settings = dialog.AddComponent<MatchSettingsDialog>();
        settings.m_SettingRowPlaceholder = SceneKit.MakeObject("RowPlaceholder", dialog.transform, new Vector3(0, 0.75f, 0)).transform;
        settings.m_MatchSettingsRowPrefab = SettingsRow();
        settings.m_Button_Ok = Button("OK", "OK", dialog.transform, new Vector3(-0.8f, -0.9f, 0), 1.2f, 0.4f);
        settings.m_Button_Cancel = Button("Cancel", "Cancel", dialog.transform, new Vector3(0.8f, -0.9f, 0), 1.2f, 0.4f);

        SceneKit.AddAppGlobal();
    }

    // A GameMenu3D whose menu buttons (at 0.55 of their size) stand side by side, 2 apart.
    private static GameMenu3D Menu(string name, Vector3 position, params string[] captions)
    {
        GameObject go = SceneKit.MakeObject(name, null, position);
        GameMenu3D menu = go.AddComponent<GameMenu3D>();
        for (int i = 0; i < captions.Length; i++)
        {
            SceneKit.MenuButton(go.transform, captions[i], new Vector3((i - (captions.Length - 1) / 2f) * 2 / 0.55f, 0, 0));
        }
        go.transform.localScale = new Vector3(0.55f, 0.55f, 1);
        return menu;
    }

    // Column captions at x = -3, -1.4, 0.2, 1.6 over a thin bar; the rows follow 0.17 below each other.
    public static Transform Header(Vector3 position, params string[] columns)
    {
        GameObject header = SceneKit.MakeObject("LobbyHeader", null, position);
        SceneKit.Quad("HeaderBar", header.transform, new Vector3(0, 0, 0.1f), 7.6f, 0.16f, SceneKit.BlankMaterial(new Color(0.2f, 0.2f, 0.3f)));
        for (int i = 0; i < columns.Length; i++)
        {
            SmallCaption(columns[i], columns[i], header.transform, new Vector3(-3 + 1.6f * i, 0, -0.05f));
        }
        return header.transform;
    }

    public static TextMesh SmallCaption(string name, string text, Transform parent, Vector3 localPosition)
    {
        TextMesh caption = SceneKit.Caption(name, text, parent, localPosition);
        caption.characterSize = 0.04f;
        return caption;
    }

    // A flat width x height button (a Clickable3DObject) with its caption; with no caption it shows as its name.
    public static Clickable3DObject Button(string name, string caption, Transform parent, Vector3 localPosition, float width, float height)
    {
        MeshRenderer face = SceneKit.Quad(name, parent, localPosition, width, height, SceneKit.BlankMaterial(new Color(0.2f, 0.3f, 0.6f)));
        if (caption.Length > 0)
        {
            SmallCaption("Caption", caption, face.transform, new Vector3(0, 0, -0.05f));
        }
        Clickable3DObject clickable = face.gameObject.AddComponent<Clickable3DObject>();
        clickable.m_CameraTag = string.Empty;
        return clickable;
    }

    private static GameLobbyRow LobbyRow()
    {
        GameObject go = new GameObject("GameLobbyRow");
        GameLobbyRow row = go.AddComponent<GameLobbyRow>();
        row.m_Captions = new TextMesh[4];
        for (int i = 0; i < row.m_Captions.Length; i++)
        {
            row.m_Captions[i] = SmallCaption("Column " + i, string.Empty, go.transform, new Vector3(-3 + 1.6f * i, 0, 0));
        }
        row.m_Button_Join = Button("Join", "Join", go.transform, new Vector3(3, 0, 0), 0.6f, 0.15f);
        return SceneKit.MakePrefab<GameLobbyRow>(go);
    }

    private static MatchSettingsRow SettingsRow()
    {
        GameObject go = new GameObject("MatchSettingsRow");
        MatchSettingsRow row = go.AddComponent<MatchSettingsRow>();
        row.m_TextMesh_Caption = SmallCaption("Caption", string.Empty, go.transform, new Vector3(-1.2f, 0, 0));
        row.m_Button_Prev = Button("<", string.Empty, go.transform, new Vector3(0, 0, 0), 0.3f, 0.17f);
        row.m_TextMesh_Value = SmallCaption("Value", string.Empty, go.transform, new Vector3(0.6f, 0, 0));
        row.m_Button_Next = Button(">", string.Empty, go.transform, new Vector3(1.2f, 0, 0), 0.3f, 0.17f);
        go.AddComponent<SettingArrowNames>();
        return SceneKit.MakePrefab<MatchSettingsRow>(go);
    }
}

// Player-side: names a settings row's arrows after its setting ("Match Type <", "Match Type >") once the
// dialog has filled the row in, so `click` can tell the four rows' arrows apart.
public class SettingArrowNames : MonoBehaviour
{
    private void OnEnable()
    {
        MatchSettingsRow row = GetComponent<MatchSettingsRow>();
        row.m_Button_Prev.name = row.m_TextMesh_Caption.text + " <";
        row.m_Button_Next.name = row.m_TextMesh_Caption.text + " >";
    }
}
