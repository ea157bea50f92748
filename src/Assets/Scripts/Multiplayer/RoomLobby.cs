/*
 * Drives the pre-match room screen. Awake builds a fixed column of player rows below the header,
 * each hidden until a Photon player is assigned to it. UpdateUserListRows matches those rows to
 * PhotonNetwork.playerList and refreshes the player count, the status text and the host-only Start
 * Match button; it runs on Start, on joining or leaving, and from Update. On joining,
 * InitFromProperties copies the room's custom properties into game type, difficulty and game
 * state. The menu buttons either leave the room or, for the master client, close the room and load
 * the gameplay level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomLobby : MonoBehaviour
{
    /// <summary>
    /// Seconds that must pass after m_LastFresh before Update rebuilds the rows.
    /// </summary>
    private const float mRefreshInterval = 1f;
    /// <summary>
    /// Number of row objects created, so at most this many players are shown.
    /// </summary>
    private const int MAX_USERS = 4;
    /// <summary>
    /// Vertical world-unit gap between rows.
    /// </summary>
    private const float ROW_SPACING = 0.17f;

    public static RoomLobby mSelf = null;
    private List<HostData> m_HostList = new List<HostData>();
    public TextMesh m_StatusCaption;
    private float m_LastFresh;
    public Transform m_LobbyHeaderBG;
    public GameMenu3D m_GameMenu3D_Lobby;
    public TextMesh m_TextMesh_HeadingCaptionRight;
    public RoomPlayer m_RoomPlayerPrefab;
    private RoomPlayer[] m_RoomPlayers;

    private bool isRefreshingHostList = false;
    private bool connectFailed = false;
    private Vector2 scrollPos = Vector2.zero;

    private void Awake()
    {
        // Static handle to the most recently awakened lobby.
        mSelf = this;
        m_GameMenu3D_Lobby.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_Lobby_ButtonClicked);

        Vector3 rowPosition = m_LobbyHeaderBG.position;

        m_RoomPlayers = new RoomPlayer[MAX_USERS];
        for (int i = 0; i < m_RoomPlayers.Length; i++)
        {
            // Lowered before placing, so row i sits (i+1) steps below the header: row 0 at -0.17
            // and row 3 at -0.68.
            rowPosition.y -= ROW_SPACING;
            m_RoomPlayers[i] = Instantiate(m_RoomPlayerPrefab) as RoomPlayer;
            m_RoomPlayers[i].m_Transform.position = rowPosition;
            // Rows start hidden; UpdateUserListRows activates them as players are assigned.
            m_RoomPlayers[i].gameObject.SetActive(false);
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        Debug.Log("Disconnected from Photon.");
    }

    public void OnFailedToConnectToPhoton(object parameters)
    {
        connectFailed = true;

        Debug.Log(string.Concat("OnFailedToConnectToPhoton. StatusCode: ", parameters, " ServerAddress: ", PhotonNetwork.networkingPeer.ServerAddress));
    }

    public void OnJoinedRoom()
    {
        // Rows are refreshed before the properties are read, so the list shows even if reading the
        // properties fails.
        UpdateCustomProperties();
        UpdateUserListRows();
        InitFromProperties();
    }

    public static void InitFromProperties()
    {
        Globals.mRound = 0;

        ExitGames.Client.Photon.Hashtable Properties = PhotonNetwork.room.customProperties;

        int intValue = 0;
        // Each value is parsed from its string form; a value that doesn't parse leaves 0, so the
        // enum takes its zero member.
        int.TryParse(Properties["mt"].ToString(), out intValue);
        ProfileScreen.mGameType = (ProfileScreen.GameType)intValue;

        intValue = 0;
        int.TryParse(Properties["dc"].ToString(), out intValue);
        ProfileScreen.mDifficulty = (ProfileScreen.Difficulty)intValue;

        intValue = 0;
        int.TryParse(Properties["gs"].ToString(), out intValue);
        Globals.CurrentGameState = (Globals.GameState)intValue;        
    }

    public void OnLeftRoom()
    {
        UpdateCustomProperties();
        UpdateUserListRows();
    }

    private void UpdateCustomProperties()
    {

    }

    void OnDestroy()
    {
        // A new delegate for the same instance method compares equal, so this removes the handler
        // added in Awake.
        m_GameMenu3D_Lobby.ButtonClicked -= new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_Lobby_ButtonClicked);
    }

    private void m_GameMenu3D_Lobby_ButtonClicked(object sender, string caption)
    {
        switch (caption)
        {
            case "Back":
                PhotonNetwork.LeaveRoom();
                Application.LoadLevel("GameLobby");
                break;

            case "Start Match":
                if (PhotonNetwork.isMasterClient)
                {
                    UpdateCustomProperties();
                    // Only the master client gets here; other clients' clicks do nothing. Closing
                    // the room stops new joins before the level loads.
                    PhotonNetwork.room.open = false;
                    PhotonNetwork.LoadLevel("GamePlay");
                }
                break;
        }
    }

    private void Start()
    {
        UpdateUserListRows();
    }

    private void Update()
    {
        // Outside a room, builds go back to the GameLobby scene, while in the editor the screen
        // stays and only stops updating.
        if (PhotonNetwork.room == null)
        {
            if(!Application.isEditor)
                Application.LoadLevel("GameLobby");
            return;
        }

        if (m_LastFresh + mRefreshInterval < Time.time)
        {
            UpdateUserListRows();
        }
    }

    private bool IsPhotonPlayerAssigned(PhotonPlayer p)
    {
        foreach (RoomPlayer rp in m_RoomPlayers)
        {
            // Matches by player ID rather than by reference.
            if (rp.m_PhotonPlayer != null && rp.m_PhotonPlayer.ID == p.ID)
                return true;
        }

        return false;
    }

    private void UpdateUserListRows()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < m_RoomPlayers.Length; i++)
        {
            if (players != null && PhotonNetwork.inRoom)
            {
                // A player who left the room gives up the row (its OnDisable forgets the player)
                if (m_RoomPlayers[i].m_PhotonPlayer != null && System.Array.IndexOf(players, m_RoomPlayers[i].m_PhotonPlayer) < 0)
                {
                    // Deactivating clears m_PhotonPlayer, so the check below can refill this same
                    // row in the same pass.
                    m_RoomPlayers[i].gameObject.SetActive(false);
                }

                // An empty row takes the first listed player that no row holds. For example, with
                // A in row 0 and B unassigned, row 1 gets B.
                if (m_RoomPlayers[i].m_PhotonPlayer == null)
                {
                    PhotonPlayer nextPlayer = null;
                    for (int j = 0; j < players.Length; j++)
                    {
                        if (!IsPhotonPlayerAssigned(players[j]))
                        {
                            nextPlayer = players[j];
                            break;
                        }
                    }

                    // With no unassigned player left, the row stays hidden.
                    if (nextPlayer != null)
                    {
                        m_RoomPlayers[i].gameObject.SetActive(true);
                        m_RoomPlayers[i].SetPlayer(nextPlayer);
                    }
                }
            }
            else
            {
                // Out of a room or with no player list, every row is hidden, and each OnDisable
                // clears its player.
                m_RoomPlayers[i].gameObject.SetActive(false);
            }
        }

        // Only show the Start Match button to the host and if it's more than 1 player
        m_GameMenu3D_Lobby.ToggleButtonByCaption("Start Match", PhotonNetwork.isMasterClient && PhotonNetwork.room != null && PhotonNetwork.room.playerCount > 1);

        // For example "2 / 4".
        if (PhotonNetwork.room != null)
            m_TextMesh_HeadingCaptionRight.text = PhotonNetwork.room.playerCount + " / " + PhotonNetwork.room.maxPlayers;

        // Checked in order: fewer than two players first, then host versus guest. With no room, it
        // falls through to the host check.
        if (PhotonNetwork.room != null &&  PhotonNetwork.room.playerCount < 2)
            m_StatusCaption.text = "Waiting for atleast 1 more player";
        else if (PhotonNetwork.isMasterClient)
            m_StatusCaption.text = "Waiting for you to start the match.";
        else
            m_StatusCaption.text = "Waiting for the host to start the match.";
    }
}
