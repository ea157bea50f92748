// Stand-in for Photon PUN's PhotonView: a networked object's id, its owner, and RPCs to its components.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    // Scene views: the scene gives them viewID 1..999 (owner 0, none). Instantiated: creator actor * 1000 + n.
    [SerializeField]
    private int m_ViewID;
    [SerializeField]
    internal int ownerId;

    public int viewID
    {
        get { return m_ViewID; }
        set
        {
            m_ViewID = value;
            ownerId = value / 1000;
        }
    }

    // null for a scene view, outside a room, or when the owner has left
    public PhotonPlayer owner
    {
        get { return PhotonNetwork.networkingPeer.FindPlayer(ownerId); }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.networkingPeer.RPC(this, methodName, target, parameters);
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        TransferOwnership(newOwner.ID);
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
        PhotonNetwork.networkingPeer.TransferOwnership(viewID, newOwnerId);
    }

    // Runs the [PunRPC] methods of that name and parameter count on every script of this object.
    internal void ExecuteRPC(string methodName, object[] parameters)
    {
        int receivers = 0;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name == methodName && m.IsDefined(typeof(PunRPC), true) && m.GetParameters().Length == parameters.Length)
                {
                    m.Invoke(mb, parameters);
                    receivers++;
                }
            }
        }
        if (receivers == 0)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] property! Args: " + parameters.Length);
        }
    }

    internal static PhotonView Find(int viewID)
    {
        foreach (PhotonView view in Object.FindObjectsOfType<PhotonView>())
        {
            if (view.viewID == viewID)
            {
                return view;
            }
        }
        return null;
    }
}
