// Stand-in for the Photon server (master and game server): a loopback relay that keeps the lobby and rooms for the PUN client stand-in.
// Usage: PhotonRelay [--port N]   (default 5055). Prints one line per event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PhotonWire;

/// <summary>
/// Keeps the lobby and the rooms for every connected client, serving each connection on its own
/// thread and handling each message under one shared lock, so room and connection state change one
/// message at a time.
/// </summary>
internal class Conn
{
    public int Id;
    public Stream Stream;
    public string Name = string.Empty;
    public Dictionary<string, byte[]> Props = new Dictionary<string, byte[]>();
    public bool InLobby;
    public GameRoom Room;
    public int Actor = -1;
}

internal class GameRoom
{
    public string Name;
    public bool Visible;
    public bool Open;
    public int MaxPlayers;
    public Dictionary<string, byte[]> Props;
    public string[] LobbyKeys;
    public List<Conn> Players = new List<Conn>();
    public int NextActor = 1;
    public int Master;
    public List<byte[]> Cache = new List<byte[]>();     // instantiations, ownership transfers, buffered RPCs: replayed to joiners
}

internal static class Relay
{
    private static readonly object Gate = new object();
    private static readonly List<Conn> Conns = new List<Conn>();
    private static readonly List<GameRoom> Rooms = new List<GameRoom>();

    private static void Main(string[] args)
    {
        int port = 5055;
        int i = Array.IndexOf(args, "--port");
        if (i >= 0 && i + 1 < args.Length)
        {
            port = int.Parse(args[i + 1]);
        }
        // Accepts only TCP and only on the loopback address, unlike Photon's server, which by
        // default takes UDP on port 5055 and can be reached from other machines.
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("relay listening on 127.0.0.1:" + port);
        for (int id = 1; ; id++)
        {
            TcpClient tcp = listener.AcceptTcpClient();
            tcp.NoDelay = true;
            Conn c = new Conn { Id = id, Stream = tcp.GetStream() };
            new Thread(() => Serve(c, tcp)).Start();
        }
    }

    private static void Serve(Conn c, TcpClient tcp)
    {
        lock (Gate)
        {
            Conns.Add(c);
            Log(c, "connected");
        }
        BinaryReader r = new BinaryReader(c.Stream);
        try
        {
            while (true)
            {
                byte[] f = Wire.ReadFrame(r);
                lock (Gate)
                {
                    Handle(c, f);
                }
            }
        }
        catch (Exception e)
        {
            if (!(e is IOException))
            {
                Console.WriteLine(e);
            }
        }
        lock (Gate)
        {
            Leave(c);
            Conns.Remove(c);
            Log(c, "disconnected");
        }
        tcp.Close();
    }

    private static void Handle(Conn c, byte[] f)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(f));
        Op op = (Op)r.ReadByte();
        GameRoom room = c.Room;
        switch (op)
        {
            case Op.Hello:
                c.Name = r.ReadString();
                c.Props = Wire.ReadProps(r);
                c.InLobby = true;
                Log(c, "in lobby");
                SendList(c);
                return;

            case Op.Create:
                GameRoom created = new GameRoom { Name = r.ReadString(), Visible = r.ReadBoolean(), Open = r.ReadBoolean(), MaxPlayers = r.ReadInt32(), Props = Wire.ReadProps(r) };
                created.LobbyKeys = new string[r.ReadInt32()];
                for (int i = 0; i < created.LobbyKeys.Length; i++)
                {
                    created.LobbyKeys[i] = r.ReadString();
                }
                if (created.Name == string.Empty)
                {
                    created.Name = Guid.NewGuid().ToString();
                }
                if (Rooms.Exists(x => x.Name == created.Name))
                {
                    Fail(c, "OnPhotonCreateRoomFailed");
                    return;
                }
                Rooms.Add(created);
                Enter(c, created, true);
                return;

            case Op.Join:
                string name = r.ReadString();
                GameRoom named = Rooms.Find(x => x.Name == name);
                if (named == null || !CanJoin(named))
                {
                    Fail(c, "OnPhotonJoinRoomFailed");
                    return;
                }
                Enter(c, named, false);
                return;

            case Op.JoinRandom:
                GameRoom any = Rooms.Find(x => x.Visible && CanJoin(x));
                if (any == null)
                {
                    Fail(c, "OnPhotonRandomJoinFailed");
                    return;
                }
                Enter(c, any, false);
                return;

            case Op.Leave:
                Leave(c);
                c.InLobby = true;
                SendList(c);
                return;

            case Op.LeaveLobby:
                c.InLobby = false;
                Log(c, "left the lobby");
                return;

            case Op.Name:
                c.Name = r.ReadString();
                Log(c, "name " + c.Name);
                break;

            case Op.PlayerProps:
                int actor = r.ReadInt32();
                Conn target = actor == -1 ? c : room == null ? null : room.Players.Find(p => p.Actor == actor);
                if (target != null)
                {
                    Merge(target.Props, Wire.ReadProps(r));
                    Log(c, "properties of " + target.Name);
                }
                break;
        }
        if (room == null)
        {
            return;
        }

        // room messages: stamped with the sender's actor and passed on
        byte[] stamped = Stamp(c, f);
        switch (op)
        {
            case Op.Name:
            case Op.PlayerProps:
                ToOthers(c, stamped);
                break;

            case Op.RoomProps:
                Merge(room.Props, Wire.ReadProps(r));
                Log(c, "room properties");
                ToOthers(c, stamped);
                ListChanged();
                break;

            case Op.Open:
                room.Open = r.ReadBoolean();
                Log(c, "room " + (room.Open ? "open" : "closed"));
                ToOthers(c, stamped);
                ListChanged();
                break;

            case Op.Instantiate:
                Log(c, "instantiate " + r.ReadString() + " view " + r.ReadInt32());
                room.Cache.Add(stamped);
                ToOthers(c, stamped);
                break;

            case Op.Transfer:
                Log(c, "view " + r.ReadInt32() + " owner " + r.ReadInt32());
                room.Cache.Add(stamped);
                ToOthers(c, stamped);
                break;

            case Op.Rpc:
                int view = r.ReadInt32();
                byte to = r.ReadByte();
                Log(c, "rpc " + r.ReadString() + " view " + view + " to " + new[] { "All", "Others", "MasterClient", "AllBufferedViaServer" }[to]);
                if (to == 2)
                {
                    Conn master = room.Players.Find(p => p.Actor == room.Master);
                    Send(master, stamped);
                }
                else if (to == 3)
                {
                    room.Cache.Add(stamped);
                    foreach (Conn p in room.Players)
                    {
                        Send(p, stamped);
                    }
                }
                else
                {
                    ToOthers(c, stamped);
                }
                break;
        }
    }

    private static bool CanJoin(GameRoom room)
    {
        return room.Open && (room.MaxPlayers == 0 || room.Players.Count < room.MaxPlayers);
    }

    private static void Enter(Conn c, GameRoom room, bool created)
    {
        Leave(c);
        c.InLobby = false;
        c.Room = room;
        c.Actor = room.NextActor++;
        if (room.Players.Count == 0)
        {
            room.Master = c.Actor;
        }
        room.Players.Add(c);
        Log(c, (created ? "created room " : "joined room ") + room.Name);

        Msg m = new Msg(Op.Joined);
        m.Write(created);
        m.Write(room.Name);
        m.Write(room.Open);
        m.Write(room.MaxPlayers);
        Wire.WriteProps(m, room.Props);
        m.Write(c.Actor);
        m.Write(room.Master);
        m.Write(room.Players.Count);
        foreach (Conn p in room.Players)
        {
            m.Write(p.Actor);
            m.Write(p.Name);
            Wire.WriteProps(m, p.Props);
        }
        Send(c, m.Bytes);

        Msg joined = new Msg(Op.PlayerJoined);
        joined.Write(c.Actor);
        joined.Write(c.Name);
        Wire.WriteProps(joined, c.Props);
        ToOthers(c, joined.Bytes);

        foreach (byte[] e in room.Cache)
        {
            Send(c, e);
        }
        ListChanged();
    }

    // The master leaving passes the role to the lowest remaining actor; an empty room is gone.
    private static void Leave(Conn c)
    {
        GameRoom room = c.Room;
        if (room == null)
        {
            return;
        }
        // The room's event cache is left as it is when a player leaves, so that player's
        // instantiations and buffered RPCs still replay to later joiners; Photon's default room
        // option removes a leaving actor's cached events.
        room.Players.Remove(c);
        c.Room = null;
        Log(c, "left room " + room.Name);
        if (room.Players.Count == 0)
        {
            Rooms.Remove(room);
            Console.WriteLine("room " + room.Name + " closed");
        }
        else
        {
            if (room.Master == c.Actor)
            {
                room.Master = room.Players.Min(p => p.Actor);
                Console.WriteLine("room " + room.Name + ": master is now actor " + room.Master);
            }
            Msg m = new Msg(Op.PlayerLeft);
            m.Write(c.Actor);
            m.Write(room.Master);
            foreach (Conn p in room.Players)
            {
                Send(p, m.Bytes);
            }
        }
        ListChanged();
    }

    private static void Fail(Conn c, string callback)
    {
        Log(c, callback);
        Msg m = new Msg(Op.Failed);
        m.Write(callback);
        Send(c, m.Bytes);
    }

    private static void ListChanged()
    {
        foreach (Conn c in Conns)
        {
            if (c.InLobby)
            {
                SendList(c);
            }
        }
    }

    private static void SendList(Conn c)
    {
        List<GameRoom> visible = Rooms.FindAll(x => x.Visible);
        Msg m = new Msg(Op.RoomList);
        m.Write(visible.Count);
        foreach (GameRoom room in visible)
        {
            m.Write(room.Name);
            m.Write(room.Open);
            m.Write(room.Players.Count);
            m.Write(room.MaxPlayers);
            Wire.WriteProps(m, room.Props.Where(kv => room.LobbyKeys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value));
        }
        Send(c, m.Bytes);
    }

    private static void Merge(Dictionary<string, byte[]> target, Dictionary<string, byte[]> props)
    {
        foreach (KeyValuePair<string, byte[]> kv in props)
        {
            if (kv.Value.Length == 1 && kv.Value[0] == 0)
            {
                target.Remove(kv.Key);
            }
            else
            {
                target[kv.Key] = kv.Value;
            }
        }
    }

    private static byte[] Stamp(Conn c, byte[] f)
    {
        Msg m = new Msg((Op)f[0]);
        m.Write(c.Actor);
        m.Write(f, 1, f.Length - 1);
        return m.Bytes;
    }

    private static void ToOthers(Conn c, byte[] message)
    {
        foreach (Conn p in c.Room.Players)
        {
            if (p != c)
            {
                Send(p, message);
            }
        }
    }

    private static void Send(Conn c, byte[] message)
    {
        if (c == null)
        {
            return;
        }
        try
        {
            Wire.WriteFrame(c.Stream, message);
        }
        catch (Exception)
        {
            // its reader ends and removes it
        }
    }

    private static void Log(Conn c, string text)
    {
        Console.WriteLine("#" + c.Id + " " + (c.Name == string.Empty ? "?" : c.Name) + (c.Room != null ? " [" + c.Room.Name + " actor " + c.Actor + "]" : string.Empty) + ": " + text);
    }
}
