/*
 * Wraps one Photon RPC call: an operation whose name is sent as the RPC method name, the target
 * set, and a parameter list that always starts with a per-process sequence number. Send transmits
 * only while in a room, appends a log entry when running in the editor, and marks the message as
 * sent. Callers report replies with IncrementClientResponded, and IsCompleted compares that count
 * with the number of other players in the room.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class NetworkMessage
{
    public enum Operation
    {
        SyncCards,
        FullGameSync,
        SyncLastCardPattern,
        SyncLastCardWinner,
        CardPlayed,
        AIDrawCard,
        CardPlayedAI,
    }

    /// <summary>
    /// Shared by all instances. Each constructor takes the current value and then advances it, so
    /// identities run 1, 2, 3 in creation order.
    /// </summary>
    private static int mNextIdentity = 1;

    private Operation m_Operation;
    public Operation MsgOperation
    {
        get { return m_Operation; }
    }

    private PhotonTargets m_PhotonTargets;

    private List<object> m_Params = new List<object>();

    private bool m_Sent;
    public bool Sent
    {
        get { return m_Sent; }
    }

    private int m_Identity;
    public int Identity { get { return m_Identity; } }

    private int m_ClientResponded = 0;
    /// <summary>
    /// Done once every player except this one has responded. For example, with 3 players in the
    /// room it needs 2 responses. It reads PhotonNetwork.room, so it is only meaningful while in a
    /// room.
    /// </summary>
    public bool IsCompleted { get { return m_ClientResponded >= (PhotonNetwork.room.playerCount - 1); } }

    public NetworkMessage(Operation operation, PhotonTargets photonTargets, params object[] args)
    {
        m_Identity = mNextIdentity++;

        m_Operation = operation;
        m_PhotonTargets = photonTargets;
        // The identity is always the first RPC argument, and the caller's args follow it in order.
        m_Params.Add(m_Identity);
        if (args != null)
        {
            m_Params.AddRange(args);
        }
    }

    public void Send(PhotonView view)
    {
        if (PhotonNetwork.inRoom)
        {
            // The enum member's name is the RPC method name, so renaming an Operation changes
            // which remote method is called.
            view.RPC(m_Operation.ToString(), m_PhotonTargets, m_Params.ToArray());
        }

        if (Application.isEditor)
            LogEvent();

        // Set even when not in a room and nothing was transmitted.
        m_Sent = true;
    }

    public void IncrementClientResponded()
    {
        ++m_ClientResponded;
    }

    private string ParamsString
    {
        get
        {
            string paramString = string.Empty;
            foreach (object O in m_Params)
            {
                // Each parameter is followed by a bar. For example, identity 5 and "x" give
                // "5|x|".
                paramString += O.ToString() + "|";
            }
            return paramString;
        }
    }

    public void LogEvent()
    {
        try
        {
            // Appends to a file under the data folder. Any IO exception is logged and swallowed,
            // so sending never fails because of logging.
            File.AppendAllText(Application.dataPath + "\\NetworkMessageLog.txt",
            "Time: " + DateTime.Now.ToString() + "\n" +
            " Operation: " + m_Operation.ToString() + "\n" +
            " IsHost: " + PhotonNetwork.isMasterClient.ToString() + "\n" +
            " Params: " + ParamsString);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
