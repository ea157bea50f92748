// "RoomLobby": the room's players in RoomLobby's RoomPlayer rows (icon and name, "(Host)" for the master),
// "players / max" at the top right, the status line, and Start Match (shown to the host only) / Back.
using UnityEngine;

public static class RoomLobbyScene
{
    public static void Build()
    {
        SceneKit.MakeCamera();
        SceneKit.Caption("Heading", "Room Lobby", null, new Vector3(0, 2.15f, 0));

        RoomLobby lobby = new GameObject("RoomLobby").AddComponent<RoomLobby>();
        lobby.m_TextMesh_HeadingCaptionRight = SceneKit.Caption("Players", string.Empty, null, new Vector3(3.2f, 2.15f, 0));
        lobby.m_LobbyHeaderBG = GameLobbyScene.Header(new Vector3(-1.4f, 1.8f, 0), string.Empty, "Players");
        lobby.m_RoomPlayerPrefab = RoomPlayerRow();
        lobby.m_StatusCaption = SceneKit.Caption("Status", string.Empty, null, new Vector3(0, 0.6f, 0));
        lobby.m_GameMenu3D_Lobby = SceneKit.GameMenu("LobbyMenu", new Vector3(0, -0.4f, 0), "Start Match", "Back");

        SceneKit.AddAppGlobal();
    }

    private static RoomPlayer RoomPlayerRow()
    {
        GameObject go = new GameObject("RoomPlayer");
        RoomPlayer row = go.AddComponent<RoomPlayer>();
        row.m_Icon = SceneKit.Quad("Icon", go.transform, new Vector3(-1.6f, 0, 0), 0.15f, 0.15f, SceneKit.BlankMaterial(Color.white));
        row.m_UserName = GameLobbyScene.SmallCaption("UserName", string.Empty, go.transform, new Vector3(0.2f, 0, 0));
        return SceneKit.MakePrefab<RoomPlayer>(go);
    }
}
