// Stand-in for Photon PUN's PhotonNetwork: the static API the scripts call. Connects to the relay at PHOTON_SERVER (default 127.0.0.1:5055).
using ExitGames.Client.Photon;
using PhotonWire;
using UnityEngine;

public static class PhotonNetwork
{
    internal const string CurrentSceneProperty = "curScn";  // room property: the level the master loaded

    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    // The master's PhotonNetwork.LoadLevel is followed by the others in the room.
    public static bool automaticallySyncScene;

    // The scripts set it false; the relay never removes a leaving player's objects or buffered RPCs (that behaviour).
    public static bool autoCleanUpPlayerObjects = true;

    public static PeerState connectionStateDetailed
    {
        get { return networkingPeer.State; }
    }

    public static bool insideLobby
    {
        get { return networkingPeer.State == PeerState.JoinedLobby; }
    }

    public static bool inRoom
    {
        get { return networkingPeer.State == PeerState.Joined; }
    }

    public static Room room
    {
        get { return inRoom ? networkingPeer.Room : null; }
    }

    public static PhotonPlayer player
    {
        get { return networkingPeer.LocalPlayer; }
    }

    public static PhotonPlayer masterClient
    {
        get { return inRoom ? networkingPeer.Master : null; }
    }

    public static bool isMasterClient
    {
        get { return inRoom && networkingPeer.Master == player; }
    }

    public static bool isNonMasterClientInRoom
    {
        get { return inRoom && networkingPeer.Master != player; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return inRoom ? networkingPeer.Players.ToArray() : new PhotonPlayer[0]; }
    }

    public static string playerName
    {
        get { return player.name; }
        set { networkingPeer.SetName(value); }
    }

    public static void ConnectUsingSettings(string gameVersion)
    {
        networkingPeer.Connect();
    }

    public static void Disconnect()
    {
        networkingPeer.Disconnect();
    }

    // The lobby's list: visible rooms, with the properties their creator listed for the lobby.
    public static RoomInfo[] GetRoomList()
    {
        return networkingPeer.RoomList;
    }

    public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
    {
        Msg m = new Msg(Op.Create);
        m.Write(roomName ?? string.Empty);
        m.Write(isVisible);
        m.Write(isOpen);
        m.Write(maxPlayers);
        Wire.WriteProps(m, Protocol.ToWire(customRoomProperties ?? new Hashtable()));
        string[] keys = propsToListInLobby ?? new string[0];
        m.Write(keys.Length);
        foreach (string key in keys)
        {
            m.Write(key);
        }
        return networkingPeer.OpJoin(m);
    }

    public static bool JoinRoom(string roomName)
    {
        Msg m = new Msg(Op.Join);
        m.Write(roomName);
        return networkingPeer.OpJoin(m);
    }

    public static bool JoinRandomRoom()
    {
        return networkingPeer.OpJoin(new Msg(Op.JoinRandom));
    }

    public static bool LeaveRoom()
    {
        return networkingPeer.LeaveRoom();
    }

    public static bool LeaveLobby()
    {
        return networkingPeer.LeaveLobby();
    }

    // Loads here; the master also records it in the room so the others follow. Network messages wait for the load.
    public static void LoadLevel(string levelName)
    {
        if (automaticallySyncScene && isMasterClient && levelName != room.customProperties[CurrentSceneProperty] as string)
        {
            Hashtable props = new Hashtable();
            props[CurrentSceneProperty] = levelName;
            room.SetCustomProperties(props);
        }
        networkingPeer.Paused = true;
        Application.LoadLevel(levelName);
    }

    // group: PUN's interest group, used only for serialized views, which this stand-in does not sync.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return networkingPeer.Instantiate(prefabName, position, rotation);
    }
}
