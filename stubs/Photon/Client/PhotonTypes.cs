// Stand-in for Photon PUN's small types: PunRPC, PhotonTargets, PeerState, PhotonStream, PhotonMessageInfo, ExitGames Hashtable.
using System;
using System.Collections.Generic;

// Marks a method that PhotonView.RPC may call by name.
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

// Who gets an RPC (numbers as on the relay's wire).
public enum PhotonTargets
{
    All,                    // sent to the others, run here at once
    Others,
    MasterClient,           // run here if this client is the master
    AllBufferedViaServer,   // every one, this client too, through the relay; joiners get it later
}

// PhotonNetwork.connectionStateDetailed. PeerCreated: not connected (also after a disconnect).
public enum PeerState
{
    PeerCreated,
    Connecting,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
}

// The scripts' OnPhotonSerializeView handlers take it; this stand-in syncs no observed views (the scripts' handlers are empty).
public class PhotonStream
{
    public bool isWriting { get; private set; }
}

public struct PhotonMessageInfo
{
}

namespace ExitGames.Client.Photon
{
    // Photon's Hashtable: a missing key reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}
