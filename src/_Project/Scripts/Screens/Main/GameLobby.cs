/*
 * Runs the online lobby screen: it lists open Photon rooms in a fixed set of rows, refreshing them
 * about once a second, and handles the lobby menu buttons. Awake builds the rows under the header
 * and subscribes the button handlers. It also connects to Photon if the peer is new and gives the
 * player a guest name if none is set. StartServer either launches an offline game directly or
 * creates a Photon room whose custom properties feed the rows other players see, and OnCreatedRoom
 * then moves the creator into the room lobby scene. mSelf exposes the live instance to other
 * screens.
 */
using ExitGames.Client.Photon;
using static SharedCode.AddIns;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameLobby : MonoBehaviour
{
    /// <summary>
    /// Only this many rows are built, so at most five rooms are listed and further rooms are not
    /// shown.
    /// </summary>
    const int mMaxRows = 5;
    const int mMaxUsers = 4;
    const float mRowSpacing = 0.17f;
    const float mRefreshInterval = 1.0f;

    public static GameLobby mSelf;
    public Transform m_LobbyHeaderBG;
    public GameMenu3D m_GameMenu3D_Lobby;
    public TextMesh m_ButtonCaption_CreateMatch;
    public TextMesh m_ButtonCaption_FindMatch;
    public GameLobbyRow m_GameLobbyRowPrefab;
    
    private GameLobbyRow[] m_GameLobbyRows;
    
    private bool isRefreshingHostList = false;

    public Clickable3DObject m_Button_Help;
    private bool m_IsConnectedToMasterServer;
    private bool connectFailed;

    private Vector2 scrollPos;

    private List<HostData> m_HostList = new List<HostData>();

    public string ErrorDialog { get { return errorDialog; } 
        private set 
        { 
            errorDialog = value;
            if (!string.IsNullOrEmpty(value))
            {
                timeToClearDialog = Time.time + 4; //in 4 seconds, clear the errorDialog-string
            }
        } 
    }
    private string errorDialog;
    private double timeToClearDialog;

    private bool m_SpreadTheWord;

    // Use this for initialization
    void Awake()
    {
        mSelf = this;
        m_GameMenu3D_Lobby.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_Lobby_ButtonClicked);

        Vector3 v = m_LobbyHeaderBG.position;

        m_GameLobbyRows = new GameLobbyRow[mMaxRows];

        // The offset is applied before placing each row, so the first row sits one spacing below
        // the header: a header at y 1.0 gives rows at 0.83, 0.66, 0.49, 0.32 and 0.15.
        for (int i = 0; i < m_GameLobbyRows.Length; i++)
        {
            v.y -= mRowSpacing;

            m_GameLobbyRows[i] = (GameLobbyRow)GameObject.Instantiate(m_GameLobbyRowPrefab);
            // Every row's join button shares one handler, which finds the row again by comparing
            // the sender.
            m_GameLobbyRows[i].m_Button_Join.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Join_OnMouseUp);
            m_GameLobbyRows[i].m_Transform.position = v;
        }

        m_Button_Help.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Help_OnMouseUp);

        v = m_LobbyHeaderBG.position;



        // our networking must be adjusted by the levels we load. so make the PhotonNetwork trigger those loads 
        PhotonNetwork.automaticallySyncScene = true;

        // as this is our lobby, we don't want to do some random match-making. turn that off or we would be moving 
        // away to a random game server in any OnJoinedRoom callback
        if(!PhotonNetwork.inRoom)
        {
            PhotonNetwork.autoCleanUpPlayerObjects = false;
        }
        
        // Connecting only from the freshly created state keeps a return to this scene from
        // reconnecting an existing session.
        if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
        {
            // make sure to use the right game version when connecting.
            PhotonNetwork.ConnectUsingSettings(AppGlobal.mVersion);
        }

        // generate a guest name and assign it to the nickname
        if (String.IsNullOrEmpty(PhotonNetwork.playerName))
        {
            PhotonNetwork.playerName = GenerateGuestName();
        }
    }

    void m_Button_Help_OnMouseUp(object sender, int fingerID)
    {
        Application.OpenURL("http://www.studio.example/GameFAQs.aspx?game=5");
    }

    public static string GenerateGuestName()
    {
        // Random.Range with integers excludes the maximum, so names run from Guest10000 to
        // Guest99998.
        return "Guest" + UnityEngine.Random.Range(10000, 99999);
    }

    void m_Button_Join_OnMouseUp(object sender, int fingerID)
    {
        for (int i = 0; i < m_GameLobbyRows.Length; i++)
        {
            if (m_GameLobbyRows[i].m_Button_Join.Equals(sender))
            {
                // The row's stored room name is joined; the placeholder row hides its join button
                // and holds no room.
                PhotonNetwork.JoinRoom(m_GameLobbyRows[i].m_RoomInfo.name);
                break;
            }
        }
    }

    public void OnConnectedToMaster()
    {
        m_IsConnectedToMasterServer = true;
    }
    
    //We don't want to create a room randomly if no rooms are available first off...
    public void OnPhotonRandomJoinFailed()
    {
        Debug.Log("OnPhotonRandomJoinFailed got called. Happens if no room is available (or all full or invisible or closed). JoinrRandom filter-options can limit available rooms.");
    }
 
    public void OnPhotonJoinRoomFailed()
    {
        Debug.Log("OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");
    }
     
    public void OnDisconnectedFromPhoton()
    {
        Debug.Log("Disconnected from Photon.");
    }
     
    public void OnFailedToConnectToPhoton(object parameters)
    {
        this.connectFailed = true;
        Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
    }
    public void OnCreatedRoom()
    {
        // Loaded through PhotonNetwork so that, with automaticallySyncScene on, players who join
        // follow the master client into the same scene.
        PhotonNetwork.LoadLevel("RoomLobby");
    }
  
    private void OnDestroy()
    {
        m_GameMenu3D_Lobby.ButtonClicked -= new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_Lobby_ButtonClicked);
        m_Button_Help.OnMouseUp -= new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Help_OnMouseUp);
        mSelf = null;
    }

    /// <summary>
    /// Buttons are matched by their caption text, so a caption changed in the scene must be changed
    /// here too; unmatched captions do nothing.
    /// </summary>
    void m_GameMenu3D_Lobby_ButtonClicked(object sender, string caption)
    {
        switch (caption)
        {
            case "Back":
                Application.LoadLevel("Splash");
                break;
            case "Create Match":
                if (!MatchSettingsDialog.mSelf.gameObject.activeInHierarchy)
                {
                    MatchSettingsDialog.mSelf.Show();
                }
                break;
            case "Join Any Match":
                PhotonNetwork.JoinRandomRoom();
                break;
            case "Invite Friends":
                EtceteraAndroid.showSMSComposer("Lets play Nuke your Neighbor!\n" + GetShareURL());
                // The award is granted by Update on the next frame, not in this handler.
                m_SpreadTheWord = true;
                break;

        }
    }

    private static String GetShareURL()
    {
        // Only the Android billing method gets a store link; Amazon and any other method return an
        // empty string, so the invite text then carries no link.
        switch(AppGlobal.mBillingMethod)
        {
            case BillingMethod.Android:
                return "https://play.google.com/store/apps/details?id=com.example.NukeYourNeighborOnline";
            case BillingMethod.Amazon:
            default:
                return "";
        }
    }

    // Use this for initialization
    void Start()
    {
        UpdateHostListRows();
    }

    public void StartServer(int maxPlayers, ProfileScreen.MatchType matchType, ProfileScreen.GameType gameType, ProfileScreen.Difficulty difficulty)
    {
        // Offline play skips Photon: the settings go into static fields, the state is set to
        // Pregame and GamePlay loads straight away.
        if (matchType == ProfileScreen.MatchType.Offline)
        {
            Deck.mMaxOfflinePlayers = maxPlayers;
            ProfileScreen.mGameType = gameType;
            ProfileScreen.mDifficulty = difficulty;

            Globals.CurrentGameState = Globals.GameState.Pregame;
            Application.LoadLevel("GamePlay");
        }
        else
        {
            // Only the keys named here are sent with the room list, which is what
            // UpdateHostListRows reads: h for the host name, mt for the game type and rnd for the
            // round, which starts at 0 so the room first shows as In Lobby.
            string[] roomPropsInLobby = { "mt", "dc", "h", "pos", "gs", "rnd" };
            Hashtable props = new Hashtable();

            props.Add("mt", (int)gameType);
            props.Add("dc", (int)difficulty);
            props.Add("h", PhotonNetwork.playerName);
            props.Add("pos", string.Empty);
            props.Add("gs", (int)Globals.GameState.Pregame);
            props.Add("rnd", 0);

            PhotonNetwork.CreateRoom(null, true, true, maxPlayers, props, roomPropsInLobby);
        }
    }

    private float m_LastFresh;

    // Update is called once per frame
    void Update()
    {
        // Start fills the rows once; after that they are rebuilt whenever a full interval has
        // passed since the last rebuild.
        if (m_LastFresh + mRefreshInterval < Time.time)
        {
            UpdateHostListRows();
        }

        if(m_SpreadTheWord)
        {
            ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Spread_The_Word);
            m_SpreadTheWord = false;
        }
    }

    private void UpdateHostListRows()
    {
        // Copied into a new list so RemoveAll works on a list this method owns.
        List<RoomInfo> roomList = new List<RoomInfo>();
        roomList.AddRange(PhotonNetwork.GetRoomList());

        if (roomList.Count > 0)
        {
            // Closed rooms are dropped, and the remaining rooms fill rows in list order.
            roomList.RemoveAll(room => room.open == false);
        }
        
        for (int i = 0; i < m_GameLobbyRows.Length; i++)
        {
            // While the player is in a room this loop hides every row.
            if (roomList != null && i < roomList.Count && PhotonNetwork.inRoom == false)
            {
                m_GameLobbyRows[i].gameObject.SetActive(true);
                m_GameLobbyRows[i].m_RoomInfo = roomList[i];
                m_GameLobbyRows[i].m_Captions[0].text = roomList[i].customProperties["h"].ToString();
                // mt was stored as an int in StartServer and is cast back here to show the game
                // type name.
                m_GameLobbyRows[i].m_Captions[1].text = ((ProfileScreen.GameType)((int)roomList[i].customProperties["mt"])).ToString();
                // An rnd above 0 shows as, for example, "Round 2"; 0 shows "In Lobby".
                m_GameLobbyRows[i].m_Captions[2].text = (SharedCode.ParseInt(roomList[i].customProperties["rnd"]) > 0) ? "Round " + roomList[i].customProperties["rnd"] : "In Lobby";
                // Shown as current over maximum players, such as 2/4.
                m_GameLobbyRows[i].m_Captions[3].text = roomList[i].playerCount + "/" + roomList[i].maxPlayers;
                m_GameLobbyRows[i].m_Button_Join.gameObject.SetActive(true);
            }
            else
            {
                m_GameLobbyRows[i].gameObject.SetActive(false);
            }
        }

        // With no open rooms, row 0 becomes a message line with no room and no join button; this
        // happens even while in a room.
        if (roomList.Count == 0)
        {
            m_GameLobbyRows[0].gameObject.SetActive(true);
            m_GameLobbyRows[0].m_RoomInfo = null;
            m_GameLobbyRows[0].m_Captions[0].text = "No joinable matches found.";
            m_GameLobbyRows[0].m_Captions[1].text = string.Empty;
            m_GameLobbyRows[0].m_Captions[2].text = string.Empty;
            m_GameLobbyRows[0].m_Captions[3].text = string.Empty;
            m_GameLobbyRows[0].m_Button_Join.gameObject.SetActive(false);
        }

        m_LastFresh = Time.time;
    }
}
