// Stand-in for Photon's wire protocol: the framing and message codes shared by the PUN client stand-in and the relay.
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotonWire
{
    // A frame is an int32 length, then the message: one Op byte and its fields (BinaryWriter encoding).
    // Room messages (RoomProps..Rpc) go client -> relay as op + fields; relay -> client as op + sender actor + the same fields.
    internal enum Op : byte
    {
        Hello,          // c: name, props                                   -> s: RoomList
        Create,         // c: name ("" = relay names it), visible, open, maxPlayers, props, int n + n lobby keys
        Join,           // c: room name
        JoinRandom,     // c: -
        Leave,          // c: -                                             -> s: RoomList (back in the lobby)
        LeaveLobby,     // c: -
        RoomList,       // s: int n, n x (name, open, playerCount, maxPlayers, lobby-listed props)
        Joined,         // s: created, name, open, maxPlayers, props, own actor, master actor, int n, n x (actor, name, props)
        Failed,         // s: name of the PUN callback to send (OnPhotonJoinRoomFailed, ...)
        PlayerJoined,   // s: actor, name, props
        PlayerLeft,     // s: actor, master actor
        RoomProps,      // props (a null value removes the key)
        Open,           // bool
        PlayerProps,    // actor (-1 outside a room = self), props
        Name,           // name
        Instantiate,    // prefab name, first view id, position x y z, rotation x y z w     (kept for joiners)
        Transfer,       // view id, new owner actor                                         (kept for joiners)
        Rpc,            // view id, target byte (0 All, 1 Others, 2 MasterClient, 3 AllBufferedViaServer), method, args
    }

    internal sealed class Msg : BinaryWriter
    {
        public Msg(Op op) : base(new MemoryStream())
        {
            Write((byte)op);
        }

        public byte[] Bytes
        {
            get { return ((MemoryStream)BaseStream).ToArray(); }
        }
    }

    internal static class Wire
    {
        public static void WriteFrame(Stream s, byte[] message)
        {
            byte[] b = new byte[message.Length + 4];
            BitConverter.GetBytes(message.Length).CopyTo(b, 0);
            message.CopyTo(b, 4);
            s.Write(b, 0, b.Length);
        }

        public static byte[] ReadFrame(BinaryReader r)
        {
            int n = r.ReadInt32();
            byte[] f = r.ReadBytes(n);
            if (f.Length < n)
            {
                throw new EndOfStreamException();
            }
            return f;
        }

        // Properties: string keys, values as opaque blobs (the client's serializer; a blob {0} is null)
        public static void WriteProps(BinaryWriter w, Dictionary<string, byte[]> props)
        {
            w.Write(props.Count);
            foreach (KeyValuePair<string, byte[]> kv in props)
            {
                w.Write(kv.Key);
                w.Write(kv.Value.Length);
                w.Write(kv.Value);
            }
        }

        public static Dictionary<string, byte[]> ReadProps(BinaryReader r)
        {
            Dictionary<string, byte[]> props = new Dictionary<string, byte[]>();
            for (int n = r.ReadInt32(); n > 0; n--)
            {
                string key = r.ReadString();
                props[key] = r.ReadBytes(r.ReadInt32());
            }
            return props;
        }
    }
}
