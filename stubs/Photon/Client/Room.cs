// Stand-in for Photon PUN's RoomInfo (a lobby list entry) and Room (the room this client is in).
using ExitGames.Client.Photon;

public class RoomInfo
{
    internal RoomInfo(string name, bool open, int playerCount, int maxPlayers, Hashtable customProperties)
    {
        this.name = name;
        m_Open = open;
        this.playerCount = playerCount;
        this.maxPlayers = maxPlayers;
        this.customProperties = customProperties;
    }

    internal bool m_Open;

    public string name { get; private set; }
    public int playerCount { get; internal set; }
    public int maxPlayers { get; private set; }         // 0: no limit
    public Hashtable customProperties { get; private set; }

    public bool open
    {
        get { return m_Open; }
    }
}

public class Room : RoomInfo
{
    /// <summary>
    /// playerCount stays 0 in this stub; PUN's Room reports PhotonNetwork.playerList's length
    /// instead.
    /// </summary>
    internal Room(string name, bool open, int maxPlayers, Hashtable customProperties)
        : base(name, open, 0, maxPlayers, customProperties)
    {
    }

    // Closing a room keeps it out of JoinRoom/JoinRandomRoom; the lobby still lists it, as closed.
    public new bool open
    {
        get { return m_Open; }
        set
        {
            m_Open = value;
            PhotonNetwork.networkingPeer.SetRoomOpen(this, value);
        }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonNetwork.networkingPeer.SetRoomProperties(this, propertiesToSet);
    }
}
