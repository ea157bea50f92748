// Stand-in for Photon PUN's PhotonPlayer: a player (actor) in the current room, or the local player outside one.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        ID = id;
        this.name = name;
        customProperties = new Hashtable();
    }

    public int ID { get; internal set; }                // actor number in the room, -1 outside one
    public string name { get; internal set; }
    public bool isLocal { get; private set; }
    public Hashtable customProperties { get; internal set; }

    public bool isMasterClient
    {
        get { return PhotonNetwork.masterClient == this; }
    }

    // Merged here at once and sent to the relay, which passes it to the room.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonNetwork.networkingPeer.SetPlayerProperties(this, propertiesToSet);
    }
}
