/*
 * Holds one seat's state in a Unity card game, along with static helpers that search the shared
 * Globals.mPlayers array by seat. On Awake each Player adds itself to that array. Seats are first
 * set in a master frame derived from each player's UID, then rotated so the local player sits at
 * Player_Bottom; the Translate methods convert between the two frames. FixedUpdate schedules AI
 * turns and AI Last Card presses, while Update handles mouse drag-to-play for the bottom seat.
 * Round results are tallied, synced as comma and pipe delimited strings or Photon RPCs, and
 * accumulated into per-round, per-match and shared award statistics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Minimum upward mouse travel, in screen pixels, before a highlighted card becomes the
    /// selected card in UpdateInput. It is measured from the lowest point reached during the
    /// current press.
    /// </summary>
    private const float mMinCardDragPixels = 25.0f;
    /// <summary>
    /// Returned from AddButtonColor. None means the press was not applied, because no call was
    /// running or every slot was already filled.
    /// </summary>
    public enum ButtonResult
    {
        Correct,
        Incorrect,
        None
    }
    /// <summary>
    /// StartLastCardCall sets Running. AddButtonColor moves it to Complete, RemoteClientCompleted
    /// or Failed, and ReceiveLastCardFailed sets Failed on the master. EndLastCardCall returns it
    /// to Waiting.
    /// </summary>
    public enum LastCardCallStatus
    {
        Waiting,
        Running,
        RemoteClientCompleted,
        Complete,
        Failed
    }
    /// <summary>
    /// Indexes m_RoundStats and m_MatchStats. LastEnum is only the count used to size those arrays,
    /// so it must stay last.
    /// </summary>
    public enum RoundStats
    {
        CardsDrawn,
        CardsPlayed,
        LastCardsWon,
        FastestLastCard,
        TimesOnFire,
        TimesSkipped,
        TimesNuked,
        JokersPlayed,
        AcesPlayed,
        JacksPlayed,
        SevensPlayed,
        FoursPlayed,
        TwosPlayed,
        PointsAdded,
        LastEnum
    }
    /// <summary>
    /// Indexes the static mAwardStats array, with LastEnum as its length. ResetRound zeroes only
    /// the round-scoped entries, while ResetMatch zeroes all of them.
    /// </summary>
    public enum AwardStats
    {
        LastCardFailures_Round,
        LastCardFailures_Match,
        LastCardModePlayed_Round,
        LastCardModePlayed_Match,
        UniquePlayersNuked,     // Once per round, must be segmented by round when used (each round must empty out list)
        RoundsLost,             // Used in after round recording
        CardsDrawn_Round,       // Once per Round
        CardsDrawn_Match,       // Once per Round
        PlayersEliminated_Round,
        PlayersEliminated_Round_FromTheGrave,
        PlayersEliminated_Match,
        RoundsAllPlayersEliminated,
        EliminationsByTwo,      // Most uses
        EliminationsByJoker,    // Best odds
        TurnsThisRound,           // Least uses
        JokersPlayedInRound,    // Most in a round
        RoundsWonWhileOnFire,   // Most in a round
        LastEnum
    }

    /// <summary>
    /// Static, so a single array is shared by every Player instance rather than kept per seat. For
    /// example, RoundsLost is incremented by whichever player's HandleRoundLost runs.
    /// </summary>
    public static int[] mAwardStats = new int[(int)AwardStats.LastEnum];
    /// <summary>
    /// Flags indexed by the integer value of a CardPosition. SetPlayersNuked ignores positions
    /// whose value falls outside 0..2, and ResetRound clears every flag.
    /// </summary>
    public static bool[] mPlayersNuked = new bool[3];

    /// <summary>
    /// Per-player counters indexed by RoundStats. They are filled through InrementRoundStat and
    /// folded into m_MatchStats by UpdateMatchStats.
    /// </summary>
    public float[] m_RoundStats = new float[(int)RoundStats.LastEnum];   // Not synced
    public float[] m_MatchStats = new float[(int)RoundStats.LastEnum];   // Not synced

    /// <summary>
    /// Per-player handshake flags. They are set locally or from ReceiveOperationStatus, polled with
    /// the static All/Any helpers, and cleared by ResetRound.
    /// </summary>
    public enum SyncOperations
    {
        LocalHiCardComplete,
        LocalDealComplete,
        WaitingforPileShuffle,
        SynchronizingPlayer,
    }

    // Used exclusively in photon networking mode
    [HideInInspector]
    public bool m_IsAI = true;

    /// <summary>
    /// Sized from the enum's value count, so a new SyncOperations member gets a slot automatically,
    /// provided members keep default consecutive values starting at 0.
    /// </summary>
    private bool[] m_SyncOperations = new bool[Enum.GetValues(typeof(SyncOperations)).Length];
    
    /// <summary>
    /// Stays -1 until assigned. SendPlayerUID spreads the value to other clients, and it drives
    /// seat ordering, sync record matching and the "CPU n" screen name.
    /// </summary>
    [HideInInspector]
    public int m_PlayerUID = -1;
    /// <summary>
    /// The seat where this player is drawn on this client. m_CardPosition_Master is the same seat
    /// in the master client's frame and can differ on remote clients.
    /// </summary>
    public Globals.CardPosition m_CardPosition;
    public Globals.CardPosition m_CardPosition_Master;
    private bool m_ShowAlternateCardBack = false;
    /// <summary>
    /// Time.realtimeSinceStartup of the last card back flip, read by UpdateCardBackAlternating.
    /// </summary>
    private float m_LastAlternate = 0.0f;    

    public LastCardCallStatus m_LastCardCallStatus = LastCardCallStatus.Waiting;
    /// <summary>
    /// One slot per Last Card button in the pattern, with ButtonColor.None marking a slot not yet
    /// pressed. Created in SetLocation and filled by AddButtonColor.
    /// </summary>
    private LastCardButton.ButtonColor[] m_ButtonColors;   // For AI use
    private float m_LastButtonAdded = 0f;    // For AI use
    /// <summary>
    /// Starts at 0, so the first UpdateAILastCard call only arms the timer and presses nothing.
    /// </summary>
    private float m_ButtonAddDelay = 0f;     // For AI use

    public bool m_CardTallyComplete;    // No need to sync, calculated on receipt of last card

    /// <summary>
    /// Points added during the current round. Shown in the round-lost text, sent in SyncData and
    /// reset by ResetRound.
    /// </summary>
    private int m_PointsAddedThisRound;

    public int m_FoursPlayInRow;       // Must be synched
    
    [HideInInspector]
    public bool m_Eliminated;

    [HideInInspector]
    public PhotonView m_PhotonView;

    /// <summary>
    /// Time.time values taken when the pattern is shown and when it is completed; their difference
    /// is LastCardCallSpeed.
    /// </summary>
    [HideInInspector]
    public float m_Time_Pattern_Shown;
    [HideInInspector]
    public float m_Time_Pattern_Completed;
    private bool mDebugging = false;

    public Globals.CardPosition CardPosition
    {
        get { return m_CardPosition; }
    }
    public bool ShowAlternateCardBack
    {
        get { return m_ShowAlternateCardBack; }
    }
        
    /// <summary>
    /// Appends this instance to Globals.mPlayers by copying the existing array into a list and
    /// writing back a new array. Each Player therefore registers itself once, in Awake order, and
    /// nothing here removes entries.
    /// </summary>
    private void Awake()
    {
        useGUILayout = false;

        // Only necessary for online play
        m_PhotonView = GetComponent<PhotonView>();

        List<Player> players = new List<Player>();

        if (Globals.mPlayers != null && Globals.mPlayers.Length > 0)
        {
            players.AddRange(Globals.mPlayers);
        }

        players.Add(this);

        Globals.mPlayers = players.ToArray();
    }

    private void OnGUI()
    {
        if (mDebugging)
        {
            // Debug labels are anchored at this seat's icon frame. The y value is flipped because
            // WorldToScreenPoint measures from the bottom of the screen, while GUI rectangles
            // measure from the top.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(Globals.GetIconFrameCenterPosition(this.m_CardPosition));
            screenPos.y = Screen.height - screenPos.y;

            float lineSpacing = 20.0f;
            float lineWidth = 500f;
            float lineHeight = 50f;

            // Display stuff that's important to see        
            GUI.color = Color.red;

            GUI.Label(new Rect(screenPos.x, screenPos.y, lineWidth, lineHeight), "Local Pos: " + m_CardPosition.ToString());
            screenPos.y += lineSpacing;
            GUI.Label(new Rect(screenPos.x, screenPos.y, lineWidth, lineHeight), "Mastr Pos: " + m_CardPosition_Master.ToString());
            screenPos.y += lineSpacing;
            GUI.Label(new Rect(screenPos.x, screenPos.y, lineWidth, lineHeight), "UID: " + m_PlayerUID.ToString());

            GUI.color = Color.white;
        }
    }

    // Assigns the 'm_CardPosition' value for all player objects
    public void AssignLocalPositionForPlayer_MasterClient()
    {
        // The seat cycle is clipped to the room's maxPlayers, so a 3-player room uses Bottom, Left
        // and Top.
        List<Globals.CardPosition> positions = new List<Globals.CardPosition>();
        for (int i = 0; i < mPostionsInOrder.Length && i < PhotonNetwork.room.maxPlayers; i++)
        {
            positions.Add(mPostionsInOrder[i]);
        }

        // The master seat is the UID-th step clockwise from Bottom. With 3 seats, UID 0 gives
        // Bottom (an increment of 0 returns the default Bottom), UID 1 gives Left, UID 2 gives Top
        // and UID 3 wraps back to Bottom. On the master this seat is used unrotated as the local
        // seat.
        m_CardPosition_Master = GetNextPositionFromSorted(positions, Globals.CardPosition.Player_Bottom, m_PlayerUID);
        m_CardPosition = m_CardPosition_Master;

        ApplyLocationAndName();
    }

    /// <summary>
    /// Clockwise seat order used by every seat helper. A seat's index in this array is its step
    /// count from Bottom.
    /// </summary>
    public static Globals.CardPosition[] mPostionsInOrder = new Globals.CardPosition[] { Globals.CardPosition.Player_Bottom, Globals.CardPosition.Player_Left, Globals.CardPosition.Player_Top, Globals.CardPosition.Player_Right };
    /// <summary>
    /// Runs on a remote client. It first rebuilds every player's master seat from its UID, exactly
    /// as the master does, then rotates all seats so the local player's master seat maps to
    /// Player_Bottom, and applies the result. Every player's UID must have arrived before this is
    /// called.
    /// </summary>
    public static void AssignLocalPositionForPlayer_RemoteClient()
    {
        List<Globals.CardPosition> positions = new List<Globals.CardPosition>();
        for (int i = 0; i < mPostionsInOrder.Length && i < PhotonNetwork.room.maxPlayers; i++)
        {
            positions.Add(mPostionsInOrder[i]);
        }

        // Sort out what the master card positions are with non-synched player uid's
        Globals.CardPosition localMasterPosition = Globals.CardPosition.Player_Bottom;
        foreach (Player thePlayer in Globals.mPlayers)
        {
            thePlayer.m_CardPosition_Master = GetNextPositionFromSorted(positions, Globals.CardPosition.Player_Bottom, thePlayer.m_PlayerUID);

            // The local player is the one whose Photon view owner is this client. If none is
            // found, the rotation origin stays Bottom and seats are not rotated.
            if (thePlayer.m_PhotonView.owner != null && thePlayer.m_PhotonView.owner.isLocal)
            {
                localMasterPosition = thePlayer.m_CardPosition_Master;
            }
        }

        // Now we can use the synched over 'm_CardPosition_Master' variable to get properly position the seats locally
        foreach (Player thePlayer in Globals.mPlayers)
        {
            // Example with 4 seats and a local master seat of Top: a player at master Right is 1
            // step clockwise, so it lands on Left locally. The local player is 0 steps away and
            // lands on Bottom.
            int relativeOffset = GetSeatClockwiseDistanceFromSorted(positions, localMasterPosition, thePlayer.m_CardPosition_Master);
            thePlayer.m_CardPosition = GetNextPositionFromSorted(positions, Globals.CardPosition.Player_Bottom, relativeOffset);
            thePlayer.ApplyLocationAndName();
        }
    }
    /// <summary>
    /// SetLocation runs first because the icon frame and screen name are addressed by the new
    /// m_CardPosition.
    /// </summary>
    public void ApplyLocationAndName()
    {
        SetLocation(m_CardPosition);
        IconFrame.ToggleVisibility(m_CardPosition, true);
        ApplyScreenName();
    }
    public void ApplyScreenName()
    {
        if (IsPlayerAI())
        {
            // UIDs start at 0, so UID 0 is shown as "CPU 1".
            IconFrame.SetScreenName(m_CardPosition, "CPU " + (m_PlayerUID + 1));
        }
        else
        {
            IconFrame.SetScreenName(m_CardPosition, m_PhotonView.owner.name);

            // Only human players get an avatar load.
            QueueLoadAvatar();
        }
    }
    /// <summary>
    /// Reads the owner's "avatarID" custom property and looks it up in PlayerAvatarList.mIconPaths.
    /// The download starts only when the id is non-empty and known; otherwise the icon stays as it
    /// was.
    /// </summary>
    private void QueueLoadAvatar()
    {
        if (m_PhotonView != null)
        {
            ExitGames.Client.Photon.Hashtable props = m_PhotonView.owner.customProperties;
            if (props.ContainsKey("avatarID") && SharedCode.ParseString(props["avatarID"]) != string.Empty)
            {
                string iconPath = string.Empty;
                if (PlayerAvatarList.mIconPaths.TryGetValue(SharedCode.ParseString(props["avatarID"]), out iconPath))
                {
                    StartCoroutine(LoadTextureFromPath(iconPath));
                }
            }       
        }
    }
    /// <summary>
    /// Coroutine that waits for the WWW request to finish, then loads the image into a new texture,
    /// replacing its initial 4x4 size, and assigns it to the icon frame. It reads m_CardPosition on
    /// completion, so the icon goes to whatever seat the player holds at that moment.
    /// </summary>
    private IEnumerator LoadTextureFromPath(string path)
    {
        WWW www = new WWW(path);
        yield return www;
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
        www.LoadImageIntoTexture(tex);
        IconFrame.SetAvatarIcon(m_CardPosition, tex);
    }

    // Translates a remote card position into the local position we've set up
    public static Globals.CardPosition TranslateRemotePositionToLocalPosition(Globals.CardPosition remotePosition)
    {
        // Only the four player seats are translated, by finding the player whose master seat
        // matches and returning that player's local seat. Any other position, or a seat no player
        // holds, is returned unchanged.
        switch (remotePosition)
        {
            case Globals.CardPosition.Player_Bottom:
            case Globals.CardPosition.Player_Left:
            case Globals.CardPosition.Player_Top:
            case Globals.CardPosition.Player_Right:
                if (Globals.mPlayers != null)
                {
                    for (int i = 0; i < Globals.mPlayers.Length; i++)
                    {
                        if (Globals.mPlayers[i].m_CardPosition_Master == remotePosition)
                        {
                            return Globals.mPlayers[i].m_CardPosition;
                        }
                    }
                }
                break;
        }
        
        return remotePosition;
    }
    /// <summary>
    /// Inverse of TranslateRemotePositionToLocalPosition. It finds the player whose local seat
    /// matches and returns that player's master seat, and passes through non-seat positions and
    /// unheld seats unchanged.
    /// </summary>
    public static Globals.CardPosition TranslateLocalPositionToRemotePosition(Globals.CardPosition localPosition)
    {
        switch (localPosition)
        {
            case Globals.CardPosition.Player_Bottom:
            case Globals.CardPosition.Player_Left:
            case Globals.CardPosition.Player_Top:
            case Globals.CardPosition.Player_Right:
                if (Globals.mPlayers != null)
                {
                    for (int i = 0; i < Globals.mPlayers.Length; i++)
                    {
                        if (Globals.mPlayers[i].m_CardPosition == localPosition)
                        {
                            return Globals.mPlayers[i].m_CardPosition_Master;
                        }
                    }
                }
                break;
        }

        return localPosition;
    }

    // Returns an available hand location boilerplate if not found in Globals.mPlayers
    public static bool GetNextAvailableHandLocation(out HandLocation availableLocation)
    {
        // Walks seats clockwise from Bottom and stops at the first seat that no player's
        // m_CardPosition occupies. It returns true only if Deck has a HandLocation for that seat;
        // a null location there ends the search without trying later seats.
        availableLocation = null;

        // Get a player object that is not in the list and is closest to the bottom card position
        foreach (Globals.CardPosition position in mPostionsInOrder)
        {
            bool containsThisPosition = false;

            if (Globals.mPlayers != null)
            {
                foreach (Player thePlayer in Globals.mPlayers)
                {
                    if (thePlayer.m_CardPosition == position)
                    {
                        containsThisPosition = true;
                        break;
                    }
                }
            }

            if (!containsThisPosition)
            {
                availableLocation = Deck.mSelf.GetHandLocationByCardPosition(position);
                return availableLocation != null;
            }
        }

        return false;
    }

    public static string GetSyncDataForAllPlayers()
    {
        // Builds one record per player in Globals.mPlayers order, each ending with '|'. The string
        // therefore ends with a separator, which produces an empty final element when split.
        string theSyncData = string.Empty;

        foreach (Player thePlayer in Globals.mPlayers)
        {
            // UID,ELIMINATED,POINTSADDED,RADSYMBOLS,PROGRESSBLOCKS,MASTERPOSITION,ISAI|
            theSyncData += thePlayer.SyncData + "|";
        }

        return theSyncData;
    }
    public static void ApplySyncDataForAllPlayers(string syncData)
    {
        // Each record is matched to a player by its leading "UID," prefix; the comma stops UID 1
        // from matching a record for UID 11. Records with no matching player, and the empty
        // trailing element, are skipped.
        string[] playerRecords = syncData.Split('|');
        
        foreach (Player thePlayer in Globals.mPlayers)
        {
            foreach (string playerData in playerRecords)
            {
                if (playerData.StartsWith(thePlayer.m_PlayerUID.ToString() + ","))
                {
                    thePlayer.ApplySyncData(playerData.Split(','));
                }
            }
        }
    }
    public string SyncData
    {
        get
        {
            // Field order must match the indexes read in ApplySyncData. Bools serialise as "True"
            // or "False", which bool.Parse accepts, and the master seat is sent as its integer
            // value.
            string[] syncDataArray = new string[7] 
            { 
                m_PlayerUID.ToString(),
                m_Eliminated.ToString(),
                m_PointsAddedThisRound.ToString(),
                IconFrame.CountActiveRadSymbols(m_CardPosition).ToString(),
                IconFrame.CountActiveProgressBlocks(m_CardPosition).ToString(),
                ((int)m_CardPosition_Master).ToString(),
                m_IsAI.ToString()
            };

            return String.Join(",", syncDataArray);
        }
    }
    public void ApplySyncData(string[] values)
    {
        // Index 0, the UID, is used only for matching and is not applied. A record with fewer than
        // seven fields, or with an unparsable value, throws.
        m_Eliminated = bool.Parse(values[1]);
        m_PointsAddedThisRound = int.Parse(values[2]);
        int activeRads = int.Parse(values[3]);
        int activeProgBlocks = int.Parse(values[4]);
        m_CardPosition_Master = (Globals.CardPosition)(int.Parse(values[5]));
        m_IsAI = bool.Parse(values[6]);

        // Set the local card position
        /** We can't do this yet because we need all players to update their 'm_CardPosition_Master' values first **/

        IconFrame.ClearProgressBlocks(m_CardPosition, false);

        // The icon frame is rebuilt from counts by clearing and re-adding at the current local
        // m_CardPosition, so repeated syncs do not stack progress blocks or rad symbols.
        for (int i = 0; i < activeProgBlocks; i++)
        {
            IconFrame.AddProgressBlock(m_CardPosition);
        }

        IconFrame.ClearRadSymbols(m_CardPosition);
        
        for (int i = 0; i < activeRads; i++)
        {
            IconFrame.AddRadSymbol(m_CardPosition);
        }
    }

    public static bool GetOperationStatusAllPlayers(SyncOperations operation)
    {
        // Only human players are polled. The result is true when every human has the flag set, and
        // also when there are no humans at all.
        foreach (Player thePlayer in Globals.mPlayers)
        {
            if (!thePlayer.IsPlayerAI())
            {
                if (!thePlayer.GetOperationStatus(operation))
                {
                    return false;
                }
            }
        }

        return true;
    }
    public static bool GetOperationStatusAnyPlayers(SyncOperations operation)
    {
        // True as soon as one human has the flag set. False when none has it, or when there are no
        // humans.
        foreach (Player thePlayer in Globals.mPlayers)
        {
            if (!thePlayer.IsPlayerAI())
            {
                if (thePlayer.GetOperationStatus(operation))
                {
                    return true;
                }
            }
        }

        return false;
    }
    public static void SetOperationStatusAllPlayers(SyncOperations operation, bool bStatus)
    {
        // Also sets the flag on AI players, and sends no RPC.
        foreach (Player thePlayer in Globals.mPlayers)
        {
            thePlayer.SetOperationStatus(operation, bStatus);
        }
    }
    public bool GetOperationStatus(SyncOperations operation)
    {
        return m_SyncOperations[(int)operation];
    }
    public void SetOperationStatus(SyncOperations operation, bool bStatus)
    {
        m_SyncOperations[(int)operation] = bStatus;
    }

    public static int GetSeatClockwiseDistance(Globals.CardPosition startPosition, Globals.CardPosition targetPosition)
    {
        // In a Photon room the seats are clipped to Deck.mTotalPlayersInRoom; otherwise all four
        // seats are used.
        List<Globals.CardPosition> positions = new List<Globals.CardPosition>();

        if (PhotonNetwork.inRoom)
        {
            for (int i = 0; i < mPostionsInOrder.Length && i < Deck.mTotalPlayersInRoom; i++)
            {
                positions.Add(mPostionsInOrder[i]);
            }
        }
        else
        {
            positions.AddRange(mPostionsInOrder);
        }

        return GetSeatClockwiseDistanceFromSorted(positions, startPosition, targetPosition);
    }
    /// <summary>
    /// Counts clockwise steps from startPosition to targetPosition, wrapping at the end of the
    /// list; both positions must be in the list. Example with [Bottom, Left, Top], start Left and
    /// target Bottom: Left to Top is 1 and the wrap to Bottom makes 2, so it returns 2. Equal
    /// positions return 0.
    /// </summary>
    private static int GetSeatClockwiseDistanceFromSorted(List<Globals.CardPosition> trimmedPositionsInOrder, Globals.CardPosition startPosition, Globals.CardPosition targetPosition)
    {
        int positionInList = 0;
        int deltaCount = 0;

        positionInList = 0;
        for (; positionInList < trimmedPositionsInOrder.Count; positionInList++)
        {
            if (trimmedPositionsInOrder[positionInList] == startPosition)
            {
                break;
            }
        }

        while (trimmedPositionsInOrder[positionInList] != targetPosition)
        {
            positionInList++;
            deltaCount++;

            if (positionInList >= trimmedPositionsInOrder.Count)
            {
                positionInList = 0;
            }
        }

        return deltaCount;
    }
    /// <summary>
    /// Steps increment places clockwise from startPosition, wrapping at the end. With [Bottom,
    /// Left, Top] and start Bottom, increment 2 gives Top and increment 4 gives Left. An increment
    /// of 0 or less skips the loop and returns Player_Bottom whatever the start, which matches the
    /// start in every call here.
    /// </summary>
    public static Globals.CardPosition GetNextPositionFromSorted(List<Globals.CardPosition> trimmedPositionsInOrder, Globals.CardPosition startPosition, int increment)
    {
        // Cycle to the start position
        int positionInList = 0;
        Globals.CardPosition theResult = Globals.CardPosition.Player_Bottom;

        positionInList = 0;
        for (; positionInList < trimmedPositionsInOrder.Count; positionInList++)
        {
            if (trimmedPositionsInOrder[positionInList] == startPosition)
            {
                break;
            }
        }

        for (; increment > 0; increment--)
        {
            positionInList++;

            if (positionInList >= trimmedPositionsInOrder.Count)
            {
                positionInList = 0;
            }

            theResult = trimmedPositionsInOrder[positionInList];
        }

        return theResult;
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if(stream.isWriting)
        {
        }
        else
        {
        }
    }
    
    public void SetLocation(Globals.CardPosition cardPosition)
    {
        m_CardPosition = cardPosition;
        // On the master, or offline, the local seat is also the master seat. A remote client keeps
        // the master seat it received through sync data.
        if (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient)
        {
            m_CardPosition_Master = m_CardPosition;
        }

        // Setup our buttons
        if (m_CardPosition == Globals.CardPosition.Player_Bottom || m_CardPosition == Globals.CardPosition.Player_Top || m_CardPosition == Globals.CardPosition.Player_Left || m_CardPosition == Globals.CardPosition.Player_Right)
        {
            // Only the four player seats get a Last Card button buffer. StartLastCardCall and
            // AddButtonColor index m_ButtonColors, so SetLocation with a player seat must run
            // before them.
            m_ButtonColors = new LastCardButton.ButtonColor[LastCardDialog.LastCardButtonCount];
            for (int i = 0; i < m_ButtonColors.Length; i++)
            {                            
                m_ButtonColors[i] = LastCardButton.ButtonColor.None;
            }
        }
    }
    
	void Start()
	{
	}

    public static bool GetPlayerForCardPosition(Globals.CardPosition position, out Player player)
    {
        // Linear search by local seat, where the first match wins. Unlike the stat helpers, this
        // does not check Globals.mPlayers for null.
        player = null;

        for (int i = 0; i < Globals.mPlayers.Length; i++)
        {
            if (Globals.mPlayers[i].m_CardPosition == position)
            {
                player = Globals.mPlayers[i];
                return true;
            }
        }

        return false;
    }
    public static bool GetPlayerIndexForCardPosition(Globals.CardPosition position, out int index)
    {
        index = -1;

        for (int i = 0; i < Globals.mPlayers.Length; i++)
        {
            if (Globals.mPlayers[i].m_CardPosition == position)
            {
                index = i;
                return true;
            }
        }

        return false;
    }
    public static bool IsPlayerPositionAI(Globals.CardPosition position)
    {
        // Returns false when no player holds the seat.
        for (int i = 0; i < Globals.mPlayers.Length; i++)
        {
            if (Globals.mPlayers[i].m_CardPosition == position)
            {
                return Globals.mPlayers[i].IsPlayerAI();
            }
        }

        return false;
    }

    public bool IsPlayerAI()
    {
        // Online, the synced m_IsAI flag decides. Offline, the bottom seat is the only human and
        // every other seat counts as AI.
        if (PhotonNetwork.inRoom)
        {
            return this.m_IsAI;
        }
        else
        {
            return m_CardPosition != Globals.CardPosition.Player_Bottom;
        }
    }

    public static int CountNonAIPlayers()
    {
        int total = 0;

        for (int i = 0; i < Globals.mPlayers.Length; i++)
        {
            if (!Globals.mPlayers[i].IsPlayerAI())
            {
                total++;
            }
        }

        return total;
    }

    private void UpdatePlayer()
    {
        // Let the AI go if we're waiting on them
        if (Globals.mWaitingOnPlayer.HasValue && Globals.mWaitingOnPlayer.HasValue && Globals.mWaitingOnPlayer.Value == m_CardPosition && IsPlayerAI() && Deck.CountCardsAwaitingMove() == 0)
        {
            // Clearing mWaitingOnPlayer before scheduling stops the next fixed step from
            // scheduling another AI move.
            Globals.mWaitingOnPlayer = null;
            if (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient)
            {
                // The integer Random.Range excludes its upper bound, so the AI waits 1 or 2 whole
                // seconds before UpdateAI runs. Remote clients clear the wait but schedule
                // nothing.
                StartAIWait(UnityEngine.Random.Range(1, 3));
            }
        }

        // Do some managing of data and formatting
        if (Globals.CurrentGameState != Globals.GameState.Dealing)
        {
            // Always refresh this player's card positions in case something is off
            Deck.SortCards(m_CardPosition);
        }

        // The DRAW hint only applies to the bottom seat during play.
        if (m_CardPosition == Globals.CardPosition.Player_Bottom && Globals.CurrentGameState == Globals.GameState.Playing)
        {
            int playableCardIndex = -1;
            ScrollingText3D availableScrollingText;

            if (Globals.mCurrentPlayerPosition == Globals.CardPosition.Player_Bottom)
            {
                Deck.GetBestPlayableCardIndex(Globals.CardPosition.Player_Bottom, out playableCardIndex);
            }

            // Shows DRAW over the deck when all of the following hold: it is the bottom player's
            // turn, no card is playable, no dialog, card move or nuke effect is showing, and a
            // scrolling text is free. The final caption-count check stops a new DRAW from starting
            // on every fixed step while one is still active.
            if (Globals.mCurrentPlayerPosition == Globals.CardPosition.Player_Bottom && playableCardIndex == -1 && SuitChooseDialog.mSelf != null && !SuitChooseDialog.mSelf.m_IsVisible && LastCardDialog.mSelf != null && !LastCardDialog.mSelf.m_IsVisible && Deck.CountCardsAwaitingMove() <= 0 && !EffectManager.mNukeEffect.IsVisible && EffectManager.GetAvailableScrollingText(out availableScrollingText) && EffectManager.CountActiveScrollingTextForCaption("DRAW") <= 0)
            {
                Vector3 showPosition = Globals.GetCardCenterPosition(Globals.CardPosition.Deck);
                showPosition.z -= 5f;
                showPosition.x -= 0.001f;
                availableScrollingText.Color = Color.white;
                availableScrollingText.ShowBouncingStatic("DRAW", showPosition, new Vector2(0f, 0.015f), 0.2f);
            }
        }
    }
    public static void SetPlayersNuked(Globals.CardPosition position)
    {
        if ((int)position < mPlayersNuked.Length && (int)position >= 0)
        {
            mPlayersNuked[(int)position] = true;
        }
    }

    /// <summary>
    /// Winning adds one rad symbol to this seat. LoadPlayersInPlaceOrder and SyncData later read
    /// the rad symbol count.
    /// </summary>
    public void HandleRoundWon()
    {
        IconFrame.AddRadSymbol(m_CardPosition);

        Vector3 showPosition = Globals.GetCardCenterPosition(m_CardPosition);
        ScrollingText3D availableScrollingText;
        if (EffectManager.GetAvailableScrollingText(out availableScrollingText))
        {
            showPosition.z -= 5f;
            availableScrollingText.Color = Color.yellow;
            availableScrollingText.ShowBouncingStatic("WINNER", showPosition, new Vector2(0f, 0.012f), 0.6f);
        }
    }
    private void HandleRoundLost()
    {
        Vector3 showPosition = Globals.GetCardCenterPosition(m_CardPosition);
        if(ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
        {
            IconFrame.SetEliminated(Globals.mCurrentPlayerPosition, false);
        }        
        
        ScrollingText3D availableScrollingText;
        if (EffectManager.GetAvailableScrollingText(out availableScrollingText))
        {
            showPosition.z -= 5f;
            availableScrollingText.Color = Color.red;
            availableScrollingText.ShowBouncingStatic("+" + m_PointsAddedThisRound + "  POINTS", showPosition, new Vector2(0f, 0.001f), 0.4f);
        }

        // Increments the shared static counter, so it totals the losses handled on this client
        // across all players.
        mAwardStats[(int)AwardStats.RoundsLost] += 1;
    }
    /// <summary>
    /// Same display as a loss, but shows +0 points and does not count toward RoundsLost.
    /// </summary>
    private void HandleRoundTied()
    {
        Vector3 showPosition = Globals.GetCardCenterPosition(m_CardPosition);
        if (ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
        {
            IconFrame.SetEliminated(Globals.mCurrentPlayerPosition, false);
        }

        ScrollingText3D availableScrollingText;
        if (EffectManager.GetAvailableScrollingText(out availableScrollingText))
        {
            showPosition.z -= 5f;
            availableScrollingText.Color = Color.yellow;
            availableScrollingText.ShowBouncingStatic("+0 POINTS", showPosition, new Vector2(0f, 0.001f), 0.4f);
        }
    }

    public void SendOperationStatus(SyncOperations operation, bool bStatus)
    {
        // PhotonTargets.All includes the sender, so the local flag is set through the same
        // ReceiveOperationStatus path as on other clients. Each RPC name string must match its
        // [PunRPC] method name.
        m_PhotonView.RPC("ReceiveOperationStatus", PhotonTargets.All, new object[] { (int)operation, bStatus  });
    }
    [PunRPC]
    private void ReceiveOperationStatus(int operation, bool bStatus)
    {
        SetOperationStatus((SyncOperations)operation, bStatus);
    }
    public void SendLastCardFailed()
    {
        // Sent only to the master, which marks this player's call Failed; other clients are not
        // told.
        m_PhotonView.RPC("ReceiveLastCardFailed", PhotonTargets.MasterClient, new object[] {});        
    }
    [PunRPC]
    private void ReceiveLastCardFailed()
    {
        m_LastCardCallStatus = LastCardCallStatus.Failed;
    }
    public void SendPlayerUID()
    {
        // AllBufferedViaServer keeps the call on the server, so clients that join later also
        // receive the UID, and the sender receives it back through the server as well.
        m_PhotonView.RPC("ReceivePlayerUID", PhotonTargets.AllBufferedViaServer, new object[] { m_PlayerUID });        
    }
    [PunRPC]
    private void ReceivePlayerUID(int uid)
    {
        m_PlayerUID = uid;
    }    
    public void SendPlayerIsAI()
    {
        m_PhotonView.RPC("ReceivePlayerIsAI", PhotonTargets.AllBufferedViaServer, new object[] { m_IsAI });
    }
    [PunRPC]
    private void ReceivePlayerIsAI(bool isAI)
    {
        m_IsAI = isAI;
    }

    public float LastCardCallSpeed
    {
        get
        {
            // Seconds of game time from pattern shown to pattern completed. Only meaningful after
            // a successful pattern has set m_Time_Pattern_Completed.
            return m_Time_Pattern_Completed - m_Time_Pattern_Shown;                
        }
    }
    public void ResetRound()
    {
        // Resets this player's round state plus the round-scoped entries of the shared award array
        // and the nuke flags. Because those are static, each player's call clears the same
        // entries. Match-scoped awards, rad symbols and points are left for ResetMatch.
        IconFrame.ClearProgressBlocks(m_CardPosition, false);

        m_CardTallyComplete = false;
        IconFrame.SetEliminated(m_CardPosition, false);
        m_PointsAddedThisRound = 0;

        mAwardStats[(int)AwardStats.CardsDrawn_Round] = 0;
        mAwardStats[(int)AwardStats.LastCardFailures_Round] = 0;
        mAwardStats[(int)AwardStats.LastCardModePlayed_Round] = 0;
        mAwardStats[(int)AwardStats.EliminationsByTwo] = 0;
        mAwardStats[(int)AwardStats.EliminationsByJoker] = 0;
        mAwardStats[(int)AwardStats.TurnsThisRound] = 0;
        mAwardStats[(int)AwardStats.PlayersEliminated_Round] = 0;
        mAwardStats[(int)AwardStats.PlayersEliminated_Round_FromTheGrave] = 0;
        mAwardStats[(int)AwardStats.JokersPlayedInRound] = 0;

        // Sync settings reset
        foreach (SyncOperations operation in Enum.GetValues(typeof(SyncOperations)))
        {
            SetOperationStatus(operation, false);
        }

        for (int i = 0; i < this.m_RoundStats.Length; i++)
        {
            m_RoundStats[i] = 0f;
        }

        for (int i = 0; i < Player.mPlayersNuked.Length; i++)
        {
            mPlayersNuked[i] = false;
        }
    }
    public void UpdateMatchStats()
    {
        // Every stat is added to the match total, except FastestLastCard, which keeps the smallest
        // non-zero time.
        for (int i = 0; i < this.m_RoundStats.Length; i++)
        {
            if (i == (int)RoundStats.FastestLastCard)
            {
                // Because | binds tighter than &&, this reads round > 0 && (match == 0 | match >
                // round). Example: a match value of 0 and a round of 3.2 gives 3.2, a later round
                // of 2.5 gives 2.5, and a round of 0 leaves the match value unchanged.
                if (m_RoundStats[i] > 0f && m_MatchStats[i] == 0f | m_MatchStats[i] > m_RoundStats[i])
                {
                    m_MatchStats[i] = m_RoundStats[i];
                }
            }
            else
            {
                m_MatchStats[i] += m_RoundStats[i];
            }
        }
    }
    public void ResetMatch()
    {
        // ResetRound runs first. This then also clears rad symbols, displayed points, match stats
        // and every award stat.
        ResetRound();
        IconFrame.ClearRadSymbols(m_CardPosition);
        IconFrame.ClearPoints(m_CardPosition);

        for (int i = 0; i < this.m_MatchStats.Length; i++)
        {
            m_MatchStats[i] = 0f;
        }

        for (int i = 0; i < Player.mAwardStats.Length; i++)
        {
            mAwardStats[i] = 0;
        }
    }

    public static void InrementRoundStat(RoundStats stat, Globals.CardPosition cardPosition)
    {
        // Shorthand that adds 1.
        InrementRoundStat(stat, cardPosition, 1f);
    }
    public static void InrementRoundStat(RoundStats stat, Globals.CardPosition cardPosition, float AmountToAdd)
    {
        // Updates the round stat of each player whose local seat matches; does nothing when there
        // are no players.
        if (Globals.mPlayers != null)
        {
            for (int i = 0; i < Globals.mPlayers.Length; i++)
            {
                if (Globals.mPlayers[i].m_CardPosition == cardPosition)
                {                   
                    if(stat == RoundStats.FastestLastCard)
                    {
                        // FastestLastCard keeps the smallest value and treats 0 as unset. With 4.1
                        // stored, 3.0 replaces it and 5.0 does not.
                        if (Globals.mPlayers[i].m_RoundStats[(int)stat] == 0 | AmountToAdd < Globals.mPlayers[i].m_RoundStats[(int)stat])
                        {
                            Globals.mPlayers[i].m_RoundStats[(int)stat] = AmountToAdd;
                        }
                    }
                    else
                    {
                        Globals.mPlayers[i].m_RoundStats[(int)stat] += AmountToAdd;
                    }
                }
            }

            // Record important stats
            if (cardPosition == Globals.CardPosition.Player_Bottom)
            {
                switch (stat)
                {
                    case RoundStats.CardsDrawn:
                        break;
                    case RoundStats.CardsPlayed:                        
                        break;
                    case RoundStats.LastCardsWon:
                        SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Last_Cards_Won, AmountToAdd);
                        break;
                    case RoundStats.FastestLastCard:
                        switch(ProfileScreen.mDifficulty)
                        {
                            case ProfileScreen.Difficulty.Easy:
                                SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Easy, AmountToAdd);
                                break;
                            case ProfileScreen.Difficulty.Normal:
                                SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Normal, AmountToAdd);
                                break;
                            case ProfileScreen.Difficulty.Hard:
                                SharedCode.LeaderBoardStats.SetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Hard, AmountToAdd);
                                break;
                        }
                        
                        break;
                    case RoundStats.TimesOnFire:
                        SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Times_On_Fire, AmountToAdd);
                        break;
                    case RoundStats.TimesSkipped:
                        break;
                    case RoundStats.TimesNuked:
                        break;
                    case RoundStats.JokersPlayed:
                        SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Jokers_Played, AmountToAdd);
                        break;
                    case RoundStats.AcesPlayed:
                        break;
                    case RoundStats.JacksPlayed:
                        break;
                    case RoundStats.SevensPlayed:
                        break;
                    case RoundStats.FoursPlayed:
                        break;
                    case RoundStats.TwosPlayed:
                        SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Twos_Played, AmountToAdd);
                        break;
                    case RoundStats.PointsAdded:
                        break;
                }
            }
        }
    }

    public static float GetRoundStatValue(RoundStats stat, Globals.CardPosition cardPosition)
    {
        // Returns 0 when there are no players or no player holds the seat, the same as an
        // unrecorded stat.
        if (Globals.mPlayers != null)
        {
            for (int i = 0; i < Globals.mPlayers.Length; i++)
            {
                if (Globals.mPlayers[i].m_CardPosition == cardPosition)
                {
                    return Globals.mPlayers[i].m_RoundStats[(int)stat];
                }
            }
        }

        return 0;
    }
    public static float GetMatchStatValue(RoundStats stat, Globals.CardPosition cardPosition)
    {
        if (Globals.mPlayers != null)
        {
            for (int i = 0; i < Globals.mPlayers.Length; i++)
            {
                if (Globals.mPlayers[i].m_CardPosition == cardPosition)
                {
                    return Globals.mPlayers[i].m_MatchStats[(int)stat];
                }
            }
        }

        return 0;
    }

    public static string GetRoundStatDescription(RoundStats stat)
    {
        // Display label for each stat. Anything not listed, such as LastEnum, reads "Undefined".
        switch (stat)
        {
            case RoundStats.CardsDrawn:
                return "Cards Drawn";
            case RoundStats.CardsPlayed:
                return "Cards Played";
            case RoundStats.JokersPlayed:
                return "Jokers Played";
            case RoundStats.AcesPlayed:
                return "Aces Played";
            case RoundStats.JacksPlayed:
                return "Jacks Played";
            case RoundStats.SevensPlayed:
                return "Sevens Played";
            case RoundStats.FoursPlayed:
                return "Fours Played";
            case RoundStats.TwosPlayed:
                return "Twos Played";
            case RoundStats.LastCardsWon:
                return "Last Card Calls";
            case RoundStats.FastestLastCard:
                return "Fastest Last Card";
            case RoundStats.TimesOnFire:
                return "Wild Mode";
            case RoundStats.TimesSkipped:
                return "Times Skipped";
            case RoundStats.TimesNuked:
                return "Times Nuked";
            case RoundStats.PointsAdded:
                return "Points Added";
        }

        return "Undefined";
    }

    void Update()
    {
        // Because && binds tighter than ||, input is skipped when the game is paused, or online
        // before this player's LocalDealComplete flag is set, or online while
        // WaitingforPileShuffle is set.
        if (PauseButton.GamePaused || PhotonNetwork.inRoom && !GetOperationStatus(SyncOperations.LocalDealComplete) ||
            PhotonNetwork.inRoom && GetOperationStatus(SyncOperations.WaitingforPileShuffle))
        {
            return;
        }

        UpdateInput();
	}
    void FixedUpdate()
    {
        // UpdatePlayer runs on every fixed step unless the game is paused or a player is joining
        // the room.
        if (PauseButton.GamePaused || NetworkMessageManager.mPlayerJoiningRoom)
        {
            return;
        }

        UpdatePlayer();

        // AI Last Card presses are driven only on the master or offline, while the dialog is
        // visible and this seat has a button buffer.
        if ((!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient) && LastCardDialog.mSelf != null && m_ButtonColors != null && LastCardDialog.mSelf.m_IsVisible)
        {
            UpdateAILastCard();
        }
    }

    public void UpdateCardBackAlternating()
    {
        // Flips the card back at most once per 0.15 seconds of real time, unaffected by time
        // scale, and only when called.
        if (m_LastAlternate + 0.15f < Time.realtimeSinceStartup)
        {
            m_LastAlternate = Time.realtimeSinceStartup;
            m_ShowAlternateCardBack = !m_ShowAlternateCardBack;
        }
    }
    /// <summary>
    /// Reached by name through StartAIWait. Plays the best playable card if there is one, otherwise
    /// draws the top deck card. Offline the action is applied directly; online only the master
    /// sends it. Nothing happens outside Playing, or when the deck index is -1.
    /// </summary>
    private void UpdateAI()
    {
        if (Globals.CurrentGameState == Globals.GameState.Playing)
        {
            int playableCardIndex;
            Deck.GetBestPlayableCardIndex(m_CardPosition, out playableCardIndex);

            if (playableCardIndex != -1)
            {
                if (!PhotonNetwork.inRoom)
                {
                    Deck.mCards[playableCardIndex].HandleCardClickedAI();
                }
                else if (PhotonNetwork.isMasterClient)
                {
                    NetworkMessageManager.mSelf.SendCardPlayedAI(Deck.mCards[playableCardIndex].m_Identity, m_CardPosition);
                }
            }
            else
            {
                // No matches, draw another card
                int topDeckIndex;
                Deck.GetTopDeckCardIndex(out topDeckIndex);

                if (topDeckIndex != -1)
                {
                    if (!PhotonNetwork.inRoom)
                    {
                        Deck.mCards[topDeckIndex].DrawCard(m_CardPosition);
                    }
                    else if (PhotonNetwork.isMasterClient)
                    {
                        NetworkMessageManager.mSelf.SendAIDrawCard(Deck.mCards[topDeckIndex].m_Identity, m_CardPosition);
                    }
                }
            }
        }
    }
    public void AutoPlayBestCard()
    {
        int playableCardIndex;
        // Plays through HandleCardClicked, the same path as a human drag, and does nothing when no
        // card is playable.
        Deck.GetBestPlayableCardIndex(m_CardPosition, out playableCardIndex);

        if (playableCardIndex != -1)
        {
            Deck.mCards[playableCardIndex].HandleCardClicked();
        }
    }
    private void UpdateInput()
    {
        // Handles the mouse for the local bottom seat on its own turn. Pressing highlights the
        // topmost playable card under the pointer, dragging upward by more than mMinCardDragPixels
        // selects it, and releasing plays it if it is over the pile.
        if (Globals.CurrentGameState == Globals.GameState.Playing && m_CardPosition == Globals.CardPosition.Player_Bottom && Globals.mCurrentPlayerPosition == Globals.CardPosition.Player_Bottom)
        {   
            // For this input game state and current player's position must be what we think they are

            if (!LastCardDialog.mSelf.m_IsVisible && !SuitChooseDialog.mSelf.m_IsVisible && Deck.CountCardsMoving() <= 0 && Deck.CountCardsAwaitingMove() <= 0 && Deck.CountActiveJokers() == 0)
            {
                if (Input.GetMouseButton(0))
                {
                    // While the button is held with a card already selected, nothing changes until
                    // release.
                    if (Globals.mSelectedCard == null)
                    {
                        PlayingCard theTopmostCard = null;

                        // Run some loops to detect if player highlighted a card
                        for (int i = 0; i < Deck.mTotalCardsInDeck; i++)
                        {
                            if (Deck.mCards[i].m_CardPosition == Globals.CardPosition.Player_Bottom && !Deck.mCards[i].m_AwaitingMove && Deck.mCards[i].IsCardPlayable() && Deck.mCards[i].IsMouseInBounds())
                            {
                                // Among overlapping cards under the pointer, the one with the
                                // smallest z is taken as topmost.
                                if (theTopmostCard == null || Deck.mCards[i].m_Transform.position.z < theTopmostCard.m_Transform.position.z)
                                {                                        
                                    theTopmostCard = Deck.mCards[i];
                                }
                            }
                        }

                        if (theTopmostCard != null)
                        {
                            if (Globals.mHighlightedCard == theTopmostCard)
                            {
                                // Example: the highlight starts at y 100, and at y 126 the card is
                                // selected because 126 > 125. Dragging down to 90 first moves the
                                // start to 90, after which y must exceed 115.
                                if (Globals.mHighlightStartPosition.y + mMinCardDragPixels < Input.mousePosition.y)
                                {
                                    // Was dragged far enough to consider it a move
                                    Globals.mSelectedCard = theTopmostCard;
                                    Globals.mHighlightedCard = null;
                                }
                                else if (Globals.mHighlightStartPosition.y > Input.mousePosition.y)
                                {
                                    Globals.mHighlightStartPosition = Input.mousePosition;
                                }
                            }
                            else
                            {
                                // Reached only when a different card becomes highlighted, so the
                                // switch sound marks each change of highlight.
                                if (Globals.mHighlightedCard != theTopmostCard)
                                {
                                    Deck.mSelf.Audio_CardSwitch(true);
                                }
                                Globals.mHighlightedCard = theTopmostCard;
                                Globals.mHighlightStartPosition = Input.mousePosition;
                            }
                        }
                        else
                        {
                            Globals.mHighlightedCard = null;
                            Deck.mSelf.ToggleCardHintBox(false);
                        }
                    }
                }
                else
                {
                    if (Globals.mSelectedCard != null)
                    {
                        // A selected card is played only if the pointer is inside the pile or the
                        // card overlaps it. Either way, the selection and highlight are then
                        // cleared.
                        if (Globals.mSelectedCard.IsMouseInPile() || Globals.mSelectedCard.IntersectsWithPile())
                        {
                            Globals.mSelectedCard.HandleCardClicked();
                        }
                        
                        Globals.mSelectedCard = null;
                    }

                    Globals.mHighlightedCard = null;
                    Deck.mSelf.ToggleCardHintBox(false);
                }
            }
            else
            {
                // Game not in appropriate state for performing an action on select
                Globals.mSelectedCard = null;
                Globals.mHighlightedCard = null;
                Deck.mSelf.ToggleCardHintBox(false);
            }        
        }
    }
    public bool UpdateCardTally()
    {
        // Advances this player's end-of-round tally by at most one card per call. It returns true
        // when it started tallying a card and false when it finished or was already complete. The
        // tie or loss result is shown once, when no untallied card remains.
        bool bStartedTally = false;

        // If all cards have been auto tallied, go ahead and update the winning player
        if (!m_CardTallyComplete)
        {
            // This counts the cards of Globals.mCurrentPlayerPosition. When that seat holds none,
            // the tally is marked complete and no result is shown.
            if (Deck.CountCardsInPosition(Globals.mCurrentPlayerPosition) <= 0)
            {
                m_CardTallyComplete = true;
                return bStartedTally;
            }

            PlayingCard nextTallyCard;
            GetNextCardToTally(out nextTallyCard);

            if (nextTallyCard != null)
            {
                nextTallyCard.TallyCard_Start();
                bStartedTally = true;
            }
            else
            {
                // A winner of None means a tie. In Classic every player, winner included, gets the
                // loss display; in other modes only the non-winners do.
                if (Globals.mRoundWinner == Globals.CardPosition.None)
                {
                    // Tie game
                    HandleRoundTied();
                }
                else if (ProfileScreen.mGameType == ProfileScreen.GameType.Classic || Globals.mRoundWinner != m_CardPosition)
                {
                    // Loser
                    HandleRoundLost();
                }
             
                m_CardTallyComplete = true;
            }
        }

        return bStartedTally;
    }
    public void GetNextCardToTally(out PlayingCard card)
    {
        // Returns the first card in deck order at this seat that has not been tallied, or null.
        card = null;
        
        for (int i = 0; i < Deck.mTotalCardsInDeck; i++)
        {
            if (Deck.mCards[i].m_CardPosition == m_CardPosition && !Deck.mCards[i].m_HasBeenTallied)
            {
                card = Deck.mCards[i];
                return;
            }
        }
    }

    public void StartAIWait(float seconds)
    {
        // Invoke finds the method by name, so renaming UpdateAI breaks scheduled AI moves.
        Invoke("UpdateAI", seconds);
    }
    public void StartLastCardCall()
    {
        // Needs m_ButtonColors, so SetLocation with a player seat must have run. Starts the timer,
        // clears earlier presses and icon results, and assigns a new pattern; the bottom seat also
        // records a Last Card played in its profile.
        m_LastCardCallStatus = LastCardCallStatus.Running;
        m_Time_Pattern_Shown = Time.time;

        // Reset our stored values
        for (int i = 0; i < m_ButtonColors.Length; i++)
        {            
            m_ButtonColors[i] = LastCardButton.ButtonColor.None;
        }
        IconFrame.ClearButtonResults(m_CardPosition);

        IconFrame.AssignButtonPattern(m_CardPosition);

        if (m_CardPosition == Globals.CardPosition.Player_Bottom)
        {
            ProfileScreen.IncrementRecordsValue(m_CardPosition, ProfileScreen.ProfileFields.Last_Cards_Played, 1f);
        }
    }
    public void EndLastCardCall()
    {
        m_LastCardCallStatus = LastCardCallStatus.Waiting;
        IconFrame.ClearButtonResults(m_CardPosition);
        IconFrame.HideButtons(m_CardPosition);
    }
    public ButtonResult AddButtonColor(LastCardButton.ButtonColor buttonColor)
    {
        // Entry point for a local press. Online, the press is sent to other clients first, then
        // applied here through the overload.
        if (PhotonNetwork.inRoom)
        {
            NetworkMessageManager.mSelf.SendLastCardButtonPressed(buttonColor, m_CardPosition);
        }

        return AddButtonColor(buttonColor, false);
    }
    public ButtonResult AddButtonColor(LastCardButton.ButtonColor buttonColor, bool fromRPC)
    {
        // Fills the first empty slot and checks it against the pattern with
        // LastCardDialog.ProcessButton. Returns None when no call is running or every slot is
        // filled; otherwise returns Correct or Incorrect. A wrong press ends the call as Failed at
        // once.
        if (m_LastCardCallStatus != LastCardCallStatus.Running)
        {
            return ButtonResult.None;
        }

        // Add to our array, decide when/if we're finished        
        for (int i = 0; i < m_ButtonColors.Length; i++)
        {
            if (m_ButtonColors[i] == LastCardButton.ButtonColor.None)
            {
                m_ButtonColors[i] = buttonColor;

                if (LastCardDialog.mSelf.ProcessButton(buttonColor, i))
                {
                    // Correct Result                    
                    if (m_CardPosition == Globals.CardPosition.Player_Bottom)
                    {
                        LastCardDialog.mSelf.MarkButtonResult(i, false);
                    }
                    IconFrame.MarkButtonResult(m_CardPosition, i, false);

                    // If last in sequence complete the pattern
                    if (i == m_ButtonColors.Length - 1)
                    {
                        m_Time_Pattern_Completed = Time.time;

                        // In online play the winner of the Last Card game will become master and calculate points
                        // If the master is winner, they know immediately that they won (but still wait)
                        // If the remote client is winner, then they wait until they receive a call from the 

                        if (PhotonNetwork.inRoom)
                        {
                            // Online, only the local human's seat or an AI seat reports times and
                            // changes state. A completed remote human seat stays Running here.
                            if (m_CardPosition == Globals.CardPosition.Player_Bottom || IsPlayerAI())
                            {
                                // If we're the winner we send others the pattern time
                                NetworkMessageManager.mSelf.SendLastCardTimes(m_CardPosition, m_Time_Pattern_Shown, m_Time_Pattern_Completed);

                                if (PhotonNetwork.isNonMasterClientInRoom)
                                {
                                    // Local Client is not the master
                                    m_LastCardCallStatus = LastCardCallStatus.RemoteClientCompleted;
                                }
                                else
                                {
                                    // The master doesn't have to worry about a delay
                                    m_LastCardCallStatus = LastCardCallStatus.Complete;
                                }
                            }
                        }
                        else
                        {
                            // If the last pattern was the winning one, the state will change to "Complete", and then "Waiting" next update
                            // "Complete" signals to other objects that calculations can be performed (logic must be here because it's reliant on networked updates)
                            m_LastCardCallStatus = LastCardCallStatus.Complete;
                            if (m_CardPosition == Globals.CardPosition.Player_Bottom)
                            {
                                LastCardDialog.mSelf.Audio_LastCardSuceeded(true);
                            }
                        }
                    }

                    return ButtonResult.Correct;                    
                }
                else
                {
                    if (m_CardPosition == Globals.CardPosition.Player_Bottom)
                    {
                        LastCardDialog.mSelf.MarkButtonResult(i, true);
                    }
                    IconFrame.MarkButtonResult(m_CardPosition, i, true);

                    // The last card sequence is over, whether you answered correctly or not
                    m_LastCardCallStatus = LastCardCallStatus.Failed;

                    // A local human's failure on a non-master client is reported, so the master
                    // also marks it Failed.
                    if (PhotonNetwork.inRoom && m_CardPosition == Globals.CardPosition.Player_Bottom && PhotonNetwork.isNonMasterClientInRoom)
                    {
                        SendLastCardFailed();                        
                    }               

                    return ButtonResult.Incorrect;
                }
            }
        }

        return ButtonResult.None;
    }
    public void AddPoints(int pointsToAdd)
    {
        // Updates the round total, the icon frame points and the PointsAdded round stat together.
        m_PointsAddedThisRound += pointsToAdd;
        IconFrame.AddPoints(m_CardPosition, pointsToAdd);

        InrementRoundStat(RoundStats.PointsAdded, m_CardPosition, pointsToAdd);
    }
    /// <summary>
    /// When no delay is armed, arms LastCardAIButtonSpeed and stamps the time; for the current
    /// player the delay is 2% shorter, so 1.0 becomes 0.98. Once the delay passes, it presses the
    /// next slot and re-arms at the full speed, so the 2% reduction only affects the first press.
    /// </summary>
    public void UpdateAILastCard()
    {
        if (!IsPlayerAI())
        {
            return;
        }

        if (m_ButtonAddDelay <= 0)
        {
            m_ButtonAddDelay = LastCardDialog.LastCardAIButtonSpeed;

            // Current position is slightly faster
            if (m_CardPosition == Globals.mCurrentPlayerPosition)
            {
                // Scrub off a smidge, don't change the LastCardAIButtonSpeed otherwise
                m_ButtonAddDelay -= m_ButtonAddDelay * 0.02f;
            }

            m_LastButtonAdded = Time.time;
        }
        else if (Time.time >= m_LastButtonAdded + m_ButtonAddDelay)
        {
            // Find next available button and add a random color
            // Default to no value, error code if not found
            LastCardButton.ButtonColor correctButton = LastCardButton.ButtonColor.None;
            for (int i = 0; i < m_ButtonColors.Length; i++)
            {
                if (m_ButtonColors[i] == LastCardButton.ButtonColor.None)
                {
                    correctButton = LastCardDialog.mSelf.GetButtonColorForIndex(i);
                    break;
                }
            }

            // Get chance of correct button press
            int ChanceForAIToPickRight = LastCardDialog.ChanceForAIToAddCorrectButton;

            // Current position is slightly better
            if (m_CardPosition == Globals.mCurrentPlayerPosition)
            {
                // Add a smack
                ChanceForAIToPickRight += (int)(ChanceForAIToPickRight * 0.02f);
            }

            // Random.Range(0, 100) returns 0..99, so a chance of 70 succeeds on 71 of the 100
            // outcomes. The current player's 2% bonus is truncated, so 70 becomes 71.
            if (UnityEngine.Random.Range(0, 100) <= ChanceForAIToPickRight)
            {
                AddButtonColor(correctButton);
            }
            else
            {
                // A miss picks one of the colours with underlying values 0, 1 or 2, and that pick
                // can still equal the correct colour.
                AddButtonColor((LastCardButton.ButtonColor)UnityEngine.Random.Range(0, 3));
            }

            m_ButtonAddDelay = LastCardDialog.LastCardAIButtonSpeed;
            m_LastButtonAdded = Time.time;
        }        
    }

    /// <summary>
    /// Sortable snapshot of a seat's standing. CompareTo compares only m_Points, ascending, so
    /// screen name and rounds won never break ties.
    /// </summary>
    public struct PointsPair : IComparable<PointsPair>
    {
        public Globals.CardPosition m_position;
        public int m_Points;
        public string m_ScreenName;
        public int m_RoundsWon;

        public PointsPair(Globals.CardPosition position, string screenName, int points, int roundsWon)
        {
            m_position = position;
            m_ScreenName = screenName;
            m_Points = points;
            m_RoundsWon = roundsWon;
        }

        public int CompareTo(PointsPair other)
        {
            return m_Points.CompareTo(other.m_Points);
        }
    }
    public static List<PointsPair> mSortedPlayers = null;
    public static void LoadPlayersInPlaceOrder()
    {
        // Rebuilds the list from icon frame values, using rad symbols as rounds won, and sorts
        // lowest points first; with no players the list is left empty. List.Sort is unstable, so
        // players with equal points may come out in any order.
        mSortedPlayers = new List<PointsPair>();

        if (Globals.mPlayers != null && Globals.mPlayers.Length > 0)
        {
            for (int i = 0; i < Globals.mPlayers.Length; i++)
            {
                mSortedPlayers.Add(new PointsPair(Globals.mPlayers[i].m_CardPosition, IconFrame.GetScreenName(Globals.mPlayers[i].m_CardPosition), IconFrame.GetPoints(Globals.mPlayers[i].m_CardPosition), IconFrame.CountActiveRadSymbols(Globals.mPlayers[i].m_CardPosition)));
            }
        }        
        
        mSortedPlayers.Sort();
    }
}
