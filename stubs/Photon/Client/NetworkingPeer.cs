// Stand-in for Photon PUN's NetworkingPeer: the connection to the relay (stubs/Photon/Relay) and the room state it reports.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using PhotonWire;
using UnityEngine;

public class NetworkingPeer
{
    public string ServerAddress { get; private set; }

    internal PeerState State = PeerState.PeerCreated;
    internal readonly PhotonPlayer LocalPlayer = new PhotonPlayer(true, -1, string.Empty);
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    internal Room Room;
    internal PhotonPlayer Master;
    internal RoomInfo[] RoomList = new RoomInfo[0];
    internal bool Paused;                       // a level load is pending: hold messages until it is done

    private TcpClient m_Tcp;
    private Stream m_Stream;
    private readonly ConcurrentQueue<Action> m_Queue = new ConcurrentQueue<Action>();   // filled by the reader thread
    private GameObject m_Handler;
    private PeerState m_StateBeforeJoin;
    private int m_LastViewSub;

    internal void Connect()
    {
        if (State != PeerState.PeerCreated)
        {
            Debug.LogError("ConnectUsingSettings() failed. Can only connect while disconnected. Current state: " + State);
            return;
        }
        if (m_Handler == null)
        {
            m_Handler = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(m_Handler);
            m_Handler.AddComponent<PhotonHandler>();
        }

        ServerAddress = Environment.GetEnvironmentVariable("PHOTON_SERVER");
        if (string.IsNullOrEmpty(ServerAddress))
        {
            ServerAddress = "127.0.0.1:5055";
        }
        int colon = ServerAddress.LastIndexOf(':');
        // In this stub the server is the PHOTON_SERVER address split at its last colon, reached
        // over TCP, and the game version goes unused. PUN instead takes its server from its
        // PhotonServerSettings.
        TcpClient tcp = new TcpClient();
        try
        {
            tcp.NoDelay = true;
            tcp.Connect(ServerAddress.Substring(0, colon), int.Parse(ServerAddress.Substring(colon + 1)));
        }
        catch (Exception e)
        {
            Debug.LogWarning("Connect to " + ServerAddress + " failed: " + e.Message);
            tcp.Close();
            m_Queue.Enqueue(delegate
            {
                SendMonoMessage("OnFailedToConnectToPhoton", "ExceptionOnConnect");
                SendMonoMessage("OnDisconnectedFromPhoton");
            });
            return;
        }
        m_Tcp = tcp;
        m_Stream = tcp.GetStream();
        State = PeerState.Connecting;
        new Thread(() => ReadLoop(tcp)) { IsBackground = true }.Start();

        Msg m = new Msg(Op.Hello);
        m.Write(LocalPlayer.name);
        Wire.WriteProps(m, Protocol.ToWire(LocalPlayer.customProperties));
        Send(m);
    }

    private void ReadLoop(TcpClient tcp)
    {
        BinaryReader r = new BinaryReader(tcp.GetStream());
        try
        {
            while (true)
            {
                byte[] f = Wire.ReadFrame(r);
                m_Queue.Enqueue(delegate
                {
                    if (m_Tcp == tcp)
                    {
                        Handle(f);
                    }
                });
            }
        }
        catch (Exception)
        {
        }
        m_Queue.Enqueue(delegate
        {
            if (m_Tcp == tcp)
            {
                Disconnect();
            }
        });
    }

    // Run each frame by PhotonHandler.Update: the relay's messages and the callbacks, in order, on the main thread.
    internal void Dispatch()
    {
        if (Paused)
        {
            Paused = false;
            return;
        }
        Action a;
        while (!Paused && m_Queue.TryDequeue(out a))
        {
            a();
        }
    }

    internal void Disconnect()
    {
        if (m_Tcp == null)
        {
            return;
        }
        bool wasInRoom = State == PeerState.Joined;
        m_Tcp.Close();
        m_Tcp = null;
        m_Stream = null;
        State = PeerState.PeerCreated;
        ClearRoom();
        RoomList = new RoomInfo[0];
        m_Queue.Enqueue(delegate
        {
            if (wasInRoom)
            {
                SendMonoMessage("OnLeftRoom");
            }
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    private void ClearRoom()
    {
        Room = null;
        Master = null;
        Players.Clear();
        LocalPlayer.ID = -1;
    }

    private void Send(Msg m)
    {
        if (m_Stream == null)
        {
            return;
        }
        try
        {
            Wire.WriteFrame(m_Stream, m.Bytes);
        }
        catch (Exception)
        {
            // the reader thread reports the lost connection
        }
    }

    // Create, Join, JoinRandom: only from the master server (lobby), as PUN.
    internal bool OpJoin(Msg m)
    {
        if (State != PeerState.JoinedLobby && State != PeerState.ConnectedToMaster)
        {
            Debug.LogError("Join/Create failed. Client is not on Master Server or not yet ready to call operations. State: " + State);
            return false;
        }
        m_StateBeforeJoin = State;
        State = PeerState.Joining;
        Send(m);
        return true;
    }

    internal bool LeaveRoom()
    {
        if (State != PeerState.Joined)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
            return false;
        }
        State = PeerState.Leaving;
        ClearRoom();
        Send(new Msg(Op.Leave));
        return true;
    }

    internal bool LeaveLobby()
    {
        if (State != PeerState.JoinedLobby)
        {
            return false;
        }
        State = PeerState.ConnectedToMaster;
        RoomList = new RoomInfo[0];
        Send(new Msg(Op.LeaveLobby));
        return true;
    }

    internal void SetName(string name)
    {
        LocalPlayer.name = name;
        Msg m = new Msg(Op.Name);
        m.Write(name);
        Send(m);
    }

    internal void SetPlayerProperties(PhotonPlayer player, Hashtable props)
    {
        Protocol.Merge(player.customProperties, props);
        Msg m = new Msg(Op.PlayerProps);
        m.Write(player.ID);
        Wire.WriteProps(m, Protocol.ToWire(props));
        Send(m);
    }

    internal void SetRoomProperties(Room room, Hashtable props)
    {
        Protocol.Merge(room.customProperties, props);
        if (room == Room)
        {
            Msg m = new Msg(Op.RoomProps);
            Wire.WriteProps(m, Protocol.ToWire(props));
            Send(m);
        }
    }

    internal void SetRoomOpen(Room room, bool open)
    {
        if (room == Room)
        {
            Msg m = new Msg(Op.Open);
            m.Write(open);
            Send(m);
        }
    }

    internal PhotonPlayer FindPlayer(int id)
    {
        return Players.Find(p => p.ID == id);
    }

    internal void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (State != PeerState.Joined)
        {
            Debug.LogError("Cannot send RPCs in Lobby! RPC dropped: " + methodName);
            return;
        }
        if (target == PhotonTargets.MasterClient && Master == LocalPlayer)
        {
            view.ExecuteRPC(methodName, parameters);
            return;
        }
        Msg m = new Msg(Op.Rpc);
        m.Write(view.viewID);
        m.Write((byte)target);
        m.Write(methodName);
        Protocol.Write(m, parameters);
        Send(m);
        if (target == PhotonTargets.All)
        {
            view.ExecuteRPC(methodName, parameters);
        }
    }

    internal void TransferOwnership(int viewID, int newOwnerId)
    {
        if (State == PeerState.Joined)
        {
            Msg m = new Msg(Op.Transfer);
            m.Write(viewID);
            m.Write(newOwnerId);
            Send(m);
        }
    }

    internal GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
    {
        if (State != PeerState.Joined)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + State);
            return null;
        }
        // In this stub, view ids are the owner id times 1000 plus a running count, with no check
        // for reuse or for passing 999. PUN looks for a free id and reports when none is left.
        // Example: player 2's first prefab with two views gets 2001 and 2002, and the count
        // becomes 2.
        int firstViewID = LocalPlayer.ID * 1000 + m_LastViewSub + 1;
        GameObject go = DoInstantiate(prefabName, firstViewID, position, rotation);
        if (go != null)
        {
            m_LastViewSub += go.GetComponentsInChildren<PhotonView>().Length;
            Msg m = new Msg(Op.Instantiate);
            m.Write(prefabName);
            m.Write(firstViewID);
            m.Write(position.x);
            m.Write(position.y);
            m.Write(position.z);
            m.Write(rotation.x);
            m.Write(rotation.y);
            m.Write(rotation.z);
            m.Write(rotation.w);
            Send(m);
        }
        return go;
    }

    // The prefab is what the player registered for Resources.Load(prefabName); its views get consecutive ids.
    private GameObject DoInstantiate(string prefabName, int firstViewID, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.transform.position = position;
        go.transform.rotation = rotation;
        // In this stub the new object's scripts get no OnPhotonInstantiate call, which PUN sends
        // after it instantiates a networked prefab.
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>();
        for (int i = 0; i < views.Length; i++)
        {
            views[i].viewID = firstViewID + i;
        }
        return go;
    }

    internal void LoadLevelIfSynced()
    {
        if (!PhotonNetwork.automaticallySyncScene || PhotonNetwork.isMasterClient || Room == null)
        {
            return;
        }
        string scene = Room.customProperties[PhotonNetwork.CurrentSceneProperty] as string;
        if (scene != null && scene != Application.loadedLevelName)
        {
            PhotonNetwork.LoadLevel(scene);
        }
    }

    private void Handle(byte[] frame)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(frame));
        Op op = (Op)r.ReadByte();
        switch (op)
        {
            case Op.RoomList:
                RoomInfo[] list = new RoomInfo[r.ReadInt32()];
                for (int i = 0; i < list.Length; i++)
                {
                    list[i] = new RoomInfo(r.ReadString(), r.ReadBoolean(), r.ReadInt32(), r.ReadInt32(), ReadProps(r));
                }
                RoomList = list;
                // In this stub, reaching the lobby raises no OnConnectedToPhoton,
                // OnConnectedToMaster or OnJoinedLobby, and a new room list raises no
                // OnReceivedRoomListUpdate. PUN sends these callbacks at those points.
                if (State == PeerState.Connecting)
                {
                    State = PeerState.JoinedLobby;
                }
                else if (State == PeerState.Leaving)
                {
                    State = PeerState.JoinedLobby;
                    SendMonoMessage("OnLeftRoom");
                }
                return;

            case Op.Joined:
                bool created = r.ReadBoolean();
                Room = new Room(r.ReadString(), r.ReadBoolean(), r.ReadInt32(), ReadProps(r));
                LocalPlayer.ID = r.ReadInt32();
                int master = r.ReadInt32();
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    int id = r.ReadInt32();
                    string name = r.ReadString();
                    Hashtable props = ReadProps(r);
                    if (id == LocalPlayer.ID)
                    {
                        Players.Add(LocalPlayer);
                        continue;
                    }
                    PhotonPlayer p = new PhotonPlayer(false, id, name);
                    p.customProperties = props;
                    Players.Add(p);
                }
                Master = FindPlayer(master);
                Room.playerCount = Players.Count;
                State = PeerState.Joined;
                RoomList = new RoomInfo[0];
                m_LastViewSub = 0;
                LoadLevelIfSynced();
                if (created)
                {
                    SendMonoMessage("OnCreatedRoom");
                }
                SendMonoMessage("OnJoinedRoom");
                return;

            case Op.Failed:
                State = m_StateBeforeJoin;
                SendMonoMessage(r.ReadString());
                return;
        }

        if (State != PeerState.Joined)
        {
            return;     // left the room meanwhile
        }
        if (op == Op.PlayerJoined)
        {
            PhotonPlayer p = new PhotonPlayer(false, r.ReadInt32(), r.ReadString());
            p.customProperties = ReadProps(r);
            Players.Add(p);
            Room.playerCount = Players.Count;
            SendMonoMessage("OnPhotonPlayerConnected", p);
            return;
        }
        if (op == Op.PlayerLeft)
        {
            PhotonPlayer p = FindPlayer(r.ReadInt32());
            // In this stub the master is replaced from the message without the
            // OnMasterClientSwitched callback that PUN sends when the master client changes.
            Master = FindPlayer(r.ReadInt32());
            Players.Remove(p);
            Room.playerCount = Players.Count;
            SendMonoMessage("OnPhotonPlayerDisconnected", p);
            return;
        }

        int sender = r.ReadInt32();
        switch (op)
        {
            // In this stub, room and player property changes received here raise no
            // OnPhotonCustomRoomPropertiesChanged or OnPhotonPlayerPropertiesChanged, unlike PUN.
            case Op.RoomProps:
                Protocol.Merge(Room.customProperties, ReadProps(r));
                LoadLevelIfSynced();
                break;

            case Op.Open:
                Room.m_Open = r.ReadBoolean();
                break;

            case Op.PlayerProps:
                PhotonPlayer target = FindPlayer(r.ReadInt32());
                Hashtable changed = ReadProps(r);
                if (target != null)
                {
                    Protocol.Merge(target.customProperties, changed);
                }
                break;

            case Op.Name:
                PhotonPlayer named = FindPlayer(sender);
                if (named != null)
                {
                    named.name = r.ReadString();
                }
                break;

            case Op.Instantiate:
                string prefabName = r.ReadString();
                int firstViewID = r.ReadInt32();
                Vector3 position = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                DoInstantiate(prefabName, firstViewID, position, new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
                break;

            case Op.Transfer:
                PhotonView owned = PhotonView.Find(r.ReadInt32());
                int owner = r.ReadInt32();
                if (owned != null)
                {
                    owned.ownerId = owner;
                }
                break;

            case Op.Rpc:
                int viewID = r.ReadInt32();
                r.ReadByte();
                string method = r.ReadString();
                object[] parameters = (object[])Protocol.Read(r);
                PhotonView view = PhotonView.Find(viewID);
                if (view == null)
                {
                    Debug.LogError("Received RPC \"" + method + "\" for viewID " + viewID + " but this PhotonView does not exist!");
                }
                else
                {
                    view.ExecuteRPC(method, parameters);
                }
                break;
        }
    }

    private static Hashtable ReadProps(BinaryReader r)
    {
        return Protocol.FromWire(Wire.ReadProps(r));
    }

    // PUN's callbacks: by name to every live script that has the method (no parameter, or the one given).
    internal static void SendMonoMessage(string method, params object[] args)
    {
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
        }
    }
}

// The hidden object that pumps the network queue each frame (kept across level loads).
internal class PhotonHandler : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.networkingPeer.Dispatch();
    }
}
