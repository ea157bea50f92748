/*
 * Runs the timed "last card" challenge. A row of colored buttons appears, every player races to
 * enter the pattern, and the fastest player to complete it wins. Awake creates the buttons and
 * plus signs from prefabs, sized by difficulty, and Start scales them, lays them out and hides
 * them. ShowPattern generates or receives the pattern and starts each Player's call. Update then
 * watches every player's call status until ProcessWinner picks the winner, applies penalties,
 * stats and effects, and hides the dialog through HidePattern. The static mLastCardWinner and
 * mSelf carry shared state to the Photon sync code in NetworkMessageManager.
 */
using UnityEngine;

public class LastCardDialog : MonoBehaviour
{
    /// <summary>
    /// Winner of the round in progress; null means no winner yet or that everyone failed.
    /// ProcessWinner and HidePattern reset it, and ApplyWinnerFromPosition sets it on receiving
    /// clients.
    /// </summary>
    public static Player mLastCardWinner;

    public LastCardButton m_LastCardButtonPrefab;
    /// <summary>
    /// One button per pattern step. The length comes from LastCardButtonCount once in Awake, so a
    /// later difficulty change does not resize it.
    /// </summary>
    private LastCardButton[] m_Buttons;

    public GameObject m_PlusSignPrefab;
    /// <summary>
    /// A plus sign sits between each pair of neighbouring buttons, so there is one fewer than
    /// buttons; it stays null when there are no buttons.
    /// </summary>
    private GameObject[] m_PlusSigns;

    public GameObject m_LastCardButtonsControl;

    /// <summary>
    /// Gates Update's end-of-round checks. ToggleButtons sets it, and so does ShowPattern on
    /// non-master clients before any pattern is shown.
    /// </summary>
    public bool m_IsVisible = false;
    
    private TextMesh m_TextMesh;
    private Transform m_Transform;

    public AudioClip m_Audio_LastCardSuceeded;

    /// <summary>
    /// When positive, it is divided by the button count in LastCardAIButtonSpeed to pace AI
    /// players; at zero, fixed ranges per difficulty are used instead.
    /// </summary>
    public static float mPlayersBestSpeed = 0;

    public static LastCardDialog mSelf = null;
    /// <summary>
    /// Pattern length per difficulty. Newbie and any unlisted value give 0, which leaves the dialog
    /// with no buttons.
    /// </summary>
    public static int LastCardButtonCount
    {
        get
        {
            switch (ProfileScreen.mDifficulty)
            {
                case ProfileScreen.Difficulty.Newbie:
                    return 0;
                case ProfileScreen.Difficulty.Easy:
                    return 3;
                case ProfileScreen.Difficulty.Normal:
                    return 5;
                case ProfileScreen.Difficulty.Hard:
                    return 7;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Per-button time for AI players, in seconds. It is scaled from mPlayersBestSpeed when both
    /// that and the button count are positive, and otherwise drawn from a fixed range per
    /// difficulty; Newbie matches no case and gets 0.
    /// </summary>
    public static float LastCardAIButtonSpeed
    {
        get
        {
            float retval = 0;
            if (mPlayersBestSpeed > 0 && LastCardButtonCount > 0)
            {
                // Example: a best speed of 3.5 on Normal (5 buttons) gives 0.7 per button, a
                // random 0.875 to 1.05 after scaling, and 1.025 to 1.2 after adding 0.15.
                retval = mPlayersBestSpeed / LastCardButtonCount;
                switch (ProfileScreen.mDifficulty)
                {
                    case ProfileScreen.Difficulty.Easy:
                        retval = Random.Range(retval * 1.5f, retval * 1.75f);
                        break;
                    case ProfileScreen.Difficulty.Normal:
                        retval = Random.Range(retval * 1.25f, retval * 1.5f);
                        break;
                    case ProfileScreen.Difficulty.Hard:
                        retval = Random.Range(retval * 1f, retval * 1.25f);
                        break;
                }
                retval = retval + .15f;
            }
            else
            {
                switch (ProfileScreen.mDifficulty)
                {
                    case ProfileScreen.Difficulty.Easy:
                        retval = Random.Range(.80f, 1.50f);
                        break;
                    case ProfileScreen.Difficulty.Normal:
                        retval = Random.Range(.65f, 1f);
                        break;
                    case ProfileScreen.Difficulty.Hard:
                        retval = Random.Range(.5f, .8f);
                        break;
                }
            }
            return retval;
        }
    }

    /// <summary>
    /// Chance value by difficulty, used for the AI adding the correct button. Newbie and any
    /// unlisted difficulty fall to the default of 85.
    /// </summary>
    public static int ChanceForAIToAddCorrectButton
    {
        get
        {
            switch (ProfileScreen.mDifficulty)
            {
                case ProfileScreen.Difficulty.Easy:
                    return 90;
                case ProfileScreen.Difficulty.Normal:
                    return 95;
                case ProfileScreen.Difficulty.Hard:
                    return 98;
                default:
                    return 85;
            }
        }
    }
    /// <summary>
    /// mSelf is assigned first so other scripts can reach this instance. With 0 buttons nothing is
    /// instantiated.
    /// </summary>
    void Awake()
    {
        mSelf = this;
        m_Transform = transform;
        m_Buttons = new LastCardButton[LastCardButtonCount];
        if (m_Buttons.Length > 0)
        {
            // For example, 5 buttons need 4 plus signs.
            m_PlusSigns = new GameObject[m_Buttons.Length - 1];

            for (int i = 0; i < m_Buttons.Length; i++)
            {
                m_Buttons[i] = Instantiate(m_LastCardButtonPrefab) as LastCardButton;
            }
            for (int i = 0; i < m_PlusSigns.Length; i++)
            {
                m_PlusSigns[i] = Instantiate(m_PlusSignPrefab) as GameObject;
            }
        }
    }

    /// <summary>
    /// When play is true, the success clip plays as a one-shot at the dialog's position; otherwise
    /// this object's AudioSource is stopped. Nothing happens when no clip is assigned or sound is
    /// disabled.
    /// </summary>
    public void Audio_LastCardSuceeded(bool play)
    {
        if (m_Audio_LastCardSuceeded != null && SoundOptionsScreen.mSoundEnabled)
        {
            if (play)
            {
                AudioSource.PlayClipAtPoint(m_Audio_LastCardSuceeded, transform.position);
            }
            else
                GetComponent<AudioSource>().Stop();
        }
    }
	void Start ()
    {
        m_TextMesh = GetComponentInChildren<TextMesh>();
        // Buttons shrink to 75% in x and y, and their z scale is forced to 1.
        float buttonSizeReductionFactor = 0.75f;
        if (m_Buttons != null)
        {
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                m_Buttons[i].transform.localScale = new Vector3(m_Buttons[i].transform.localScale.x * buttonSizeReductionFactor, m_Buttons[i].transform.localScale.y * buttonSizeReductionFactor, 1);
            }
            // The layout is placed first, then everything is hidden, so the dialog stays invisible
            // until ShowPattern.
            SetPositions();
            ToggleButtons(false);
		}
	}

    void Update()
    {
        if (m_IsVisible)
        {
            // Offline, or alone in a room, this client decides the end itself: the round ends as
            // soon as anyone completes or when all players have failed.
            if (!PhotonNetwork.inRoom || PhotonNetwork.room.playerCount == 1)
            {
                if (DidAnyPlayerComplete() || DidAllPlayersFail())
                {
                    ProcessWinner(false);
                    return;
                }
            }
            // In a shared room, only the master client ends the round, and only once every player
            // has either failed or completed; ProcessWinner then syncs the winner.
            if (PhotonNetwork.isMasterClient && DidAllPlayersFailOrComplete())
            {
                ProcessWinner(false);
                return;
            }

            int localPlayerIndex;
            if (PhotonNetwork.inRoom)
            {
                // When another player has already completed, the local bottom-seat player can no
                // longer win, so a still-running attempt is marked failed and the failure is sent
                // to the room.
                if (DidAnyOtherPlayersComplete() && Player.GetPlayerIndexForCardPosition(Globals.CardPosition.Player_Bottom, out localPlayerIndex))
                {
                    if (Globals.mPlayers[localPlayerIndex].m_LastCardCallStatus == Player.LastCardCallStatus.Running)
                    {
                        Globals.mPlayers[localPlayerIndex].m_LastCardCallStatus = Player.LastCardCallStatus.Failed;
                        Globals.mPlayers[localPlayerIndex].SendLastCardFailed();
                    }
                }
            }   
        }

    }
    #region Last Card Complete

    /// <summary>
    /// Encodes the winner as its master-side card position for the network, with -1 meaning no
    /// winner. ApplyWinnerFromPosition reverses this, translating the position to the receiver's
    /// seating.
    /// </summary>
    public static int GetWinnerPositionID()
    {
        if (mLastCardWinner == null)
            return -1;
        else
            return (int)mLastCardWinner.m_CardPosition_Master;
    }

    public static void ApplyWinnerFromPosition(int winnerMasterPositionValue)
    {
        if (winnerMasterPositionValue == -1)
        {
            mLastCardWinner = null;
        }
        else
        {
            Globals.CardPosition localPosition = Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)winnerMasterPositionValue);
            Player localPlayerWinner;
            Player.GetPlayerForCardPosition(localPosition, out localPlayerWinner);
            mLastCardWinner = localPlayerWinner;
        }
    }

    /// <summary>
    /// With fromRPC false, this client picks the winner and sends it to the room. With true, it
    /// uses the mLastCardWinner already applied from the network. Both paths then reward or
    /// penalize, clear state, hide the dialog and finish the top pile card.
    /// </summary>
    public void ProcessWinner(bool fromRPC)
    {
        if (!fromRPC)
        {
            Player currentPlayer;
            Player.GetPlayerForCardPosition(Globals.mCurrentPlayerPosition, out currentPlayer);
            float fastestTime = 0;
            // The current player wins if they completed. Another player replaces them only when
            // strictly faster: at 1.40 s against 1.40 s the current player keeps the win, while
            // 1.35 s takes it.
            if (currentPlayer.m_LastCardCallStatus == Player.LastCardCallStatus.Complete)
            {
                fastestTime = currentPlayer.LastCardCallSpeed;
                mLastCardWinner = currentPlayer;
            }

            foreach (Player player in Globals.mPlayers)
            {
                if (player.m_CardPosition != Globals.mCurrentPlayerPosition && 
                    player.m_LastCardCallStatus == Player.LastCardCallStatus.Complete)
                {
                    // The null test lets the first completer win when the current player did not
                    // complete. It depends on mLastCardWinner being null on entry, as
                    // ProcessWinner and HidePattern leave it.
                    if (mLastCardWinner == null || player.LastCardCallSpeed < fastestTime)
                    {
                        mLastCardWinner = player;
                        fastestTime = player.LastCardCallSpeed;
                    }
                }
            }
            // Sent after selection so the other clients apply the same winner through
            // ApplyWinnerFromPosition.
            NetworkMessageManager.mSelf.SendSyncLastCardWinner();
        }

        if (mLastCardWinner != null)
        {
            float speed = mLastCardWinner.LastCardCallSpeed;
            IconFrame.AddProgressBlock(mLastCardWinner.m_CardPosition);

            // Any winner other than the local seat counts as a last-card failure for the local
            // player.
            if (mLastCardWinner.m_CardPosition != Globals.CardPosition.Player_Bottom)
            {
                Player.mAwardStats[(int)Player.AwardStats.LastCardFailures_Round]++;
                Player.mAwardStats[(int)Player.AwardStats.LastCardFailures_Match]++;
            }

            GameChatLog.AddLine(IconFrame.GetScreenName(mLastCardWinner.m_CardPosition) + " called last card in " + speed.ToString("f2") + " seconds");

            // When someone other than the current player wins, the current player draws two
            // penalty cards and, in Elimination, is eliminated.
            if (mLastCardWinner.m_CardPosition != Globals.mCurrentPlayerPosition)
            {
                Deck.DealPenaltyCards(2, Globals.mCurrentPlayerPosition, PlayingCard.PenaltyCardType.LastCard);
                if (ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
                {
                    IconFrame.SetEliminated(Globals.mCurrentPlayerPosition, true);
                }
                if (ProfileScreen.mGameType == ProfileScreen.GameType.Elimination &&
                    mLastCardWinner.m_CardPosition == Globals.CardPosition.Player_Bottom &&
                    mLastCardWinner.m_Eliminated)
                {
                    ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.From_The_Grave);
                    Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Round_FromTheGrave]++;
                    // The comparison uses == 3, so Undead is granted only at the moment the round
                    // count reaches exactly three.
                    if (Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Round_FromTheGrave] == 3)
                    {
                        ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Undead);
                    }
                }
                // A local winner in Elimination is credited with eliminating the current player.
                if (ProfileScreen.mGameType == ProfileScreen.GameType.Elimination &&
                    mLastCardWinner.m_CardPosition == Globals.CardPosition.Player_Bottom)
                {
                    Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Round]++;
                    Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Match]++;

                    SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Players_Eliminated, 1);
                }
            }

            ProfileScreen.IncrementRecordsValue(mLastCardWinner.m_CardPosition, ProfileScreen.ProfileFields.Last_Cards_Won, 1);
            ProfileScreen.IncrementRecordsValue(mLastCardWinner.m_CardPosition, ProfileScreen.ProfileFields.Fastest_LastCard, speed);

            Player.InrementRoundStat(Player.RoundStats.LastCardsWon, mLastCardWinner.m_CardPosition);
            Player.InrementRoundStat(Player.RoundStats.FastestLastCard, mLastCardWinner.m_CardPosition, speed);

            Vector3 targetPos = Globals.GetCardCenterPosition(mLastCardWinner.m_CardPosition);
            targetPos.z = -5;
            ScrollingText3D txtScroller;
            if (EffectManager.GetAvailableScrollingText(out txtScroller))
            {
                // The caption appears only if no "LAST CARD" scroller is already active, so
                // captions never stack.
                if (EffectManager.CountActiveScrollingTextForCaption("LAST CARD") <= 0)
                {
                    txtScroller.ShowScrolling("LAST CARD\n" + speed.ToString("f2") + " seconds", targetPos, new Vector2(0.0f, .015f), 1);
                }
            }
        }
        else
        {
            GameChatLog.AddLine("Everyone failed to call last card");
            if (Globals.mCurrentPlayerPosition == Globals.CardPosition.Player_Bottom)
            {
                Player.mAwardStats[(int)Player.AwardStats.LastCardFailures_Round]++;
                Player.mAwardStats[(int)Player.AwardStats.LastCardFailures_Match]++;
            }
            // With no winner, each seat from GetNextPlayerPosition for offsets 1 through
            // mTotalPlayersInRoom draws two penalty cards.
            for (int i = 1; i <= Deck.mTotalPlayersInRoom; i++)
            {
                Deck.DealPenaltyCards(2, Globals.GetNextPlayerPosition(i), PlayingCard.PenaltyCardType.LastCard);
            }
        }

        mLastCardWinner = null;
        HidePattern();

        int topPileCardIndex;
        // An index of -1 means the pile is empty; otherwise the top card's played handling is
        // finished now that the challenge is resolved.
        Deck.GetTopPileCardIndex(out topPileCardIndex);
        if (topPileCardIndex != -1)
            Deck.mCards[topPileCardIndex].HandleCardPlayed_End();
    }

    /// <summary>
    /// True only when every player has Failed; an empty player list also returns true.
    /// </summary>
    public bool DidAllPlayersFail()
    {
        foreach (Player currentPlayer in Globals.mPlayers)
        {
            if (currentPlayer.m_LastCardCallStatus != Player.LastCardCallStatus.Failed)
                return false;
        }
        return true;
    }
    public bool DidAllPlayersFailOrComplete()
    {
        foreach (Player currentPlayer in Globals.mPlayers)
        {
            if (currentPlayer.m_LastCardCallStatus != Player.LastCardCallStatus.Failed && currentPlayer.m_LastCardCallStatus != Player.LastCardCallStatus.Complete)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Skips the bottom seat, which is the local player.
    /// </summary>
    public bool DidAnyOtherPlayersComplete()
    {
        foreach (Player currentPlayer in Globals.mPlayers)
        {
            if (currentPlayer.m_CardPosition == Globals.CardPosition.Player_Bottom)
                continue;
            if (currentPlayer.m_LastCardCallStatus == Player.LastCardCallStatus.Complete)
                return true;
        }
        return false;
    }

    public bool DidAnyPlayerComplete()
    {
        foreach (Player currentPlayer in Globals.mPlayers)
        {
            if (currentPlayer.m_LastCardCallStatus == Player.LastCardCallStatus.Complete)
                return true;
        }
        return false;
    } 
    #endregion

    #region Last Card Call Generation
    public void SetPositions()
    {
        float buttonDist = .65f;
        for (int i = 0; i < m_Buttons.Length; i++)
        {

            // Buttons are centred on the dialog 0.65 apart. With 5 buttons, the x offsets are
            // -1.3, -0.65, 0, 0.65 and 1.3.
            m_Buttons[i].transform.position = new Vector3(GetComponent<Renderer>().bounds.center.x + ((float)i - ((float)m_Buttons.Length - 1) * .5f) * buttonDist,
                                                          GetComponent<Renderer>().bounds.center.y,
                                                          m_Transform.position.z - .1f);
            if (i < m_PlusSigns.Length)
            {
                // Each plus sign sits halfway to the next button, at a z 0.1 further than the
                // buttons from the dialog.
                m_PlusSigns[i].transform.position = new Vector3(m_Buttons[i].transform.position.x + (buttonDist * .5f),
                                                                m_Buttons[i].transform.position.y,
                                                                m_Transform.position.z - .2f);
            }
        }
    }

    /// <summary>
    /// The check and X icons are hidden on both show and hide, so each round starts with clean
    /// buttons.
    /// </summary>
    public void ToggleButtons(bool Show)
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].GetComponent<Renderer>().enabled = Show;
            m_Buttons[i].HideIcons();
            if (i < m_PlusSigns.Length)
            {
                m_PlusSigns[i].GetComponent<Renderer>().enabled = Show;
            }
        }
        GetComponent<Renderer>().enabled = Show;
        m_TextMesh.GetComponent<Renderer>().enabled = Show;
        m_LastCardButtonsControl.SetActive(Show);
        m_IsVisible = Show;
    }

    private void GeneratePattern()
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            // The integer overload of Random.Range excludes 4, so colors are 0 to 3. Only the
            // master sends the pattern; offline play needs no sync.
            m_Buttons[i].SetColor((LastCardButton.ButtonColor)Random.Range(0,4));
        }
        if(PhotonNetwork.isMasterClient)
            NetworkMessageManager.mSelf.SendSyncLastCardPattern();
    }

    /// <summary>
    /// Reads the format produced by GetButtonPatternColorString, such as "2,0,3,". The trailing
    /// empty element is never reached because the loop stops at the button count, and int.Parse
    /// throws on a non-integer entry.
    /// </summary>
    public void ApplyPatternFromString(string strIDList)
    {
        string[] strStates = strIDList.Split(',');
        for(int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].SetColor((LastCardButton.ButtonColor)int.Parse(strStates[i]));
        }
    }
    #endregion

    #region Control States

    /// <summary>
    /// The played stats count even on Newbie, where the challenge itself is skipped.
    /// </summary>
    public void ShowPattern()
    {
        Player.mAwardStats[(int)Player.AwardStats.LastCardModePlayed_Round]++;
        Player.mAwardStats[(int)Player.AwardStats.LastCardModePlayed_Match]++;
        if (ProfileScreen.mDifficulty == ProfileScreen.Difficulty.Newbie)
        {
            return;
        }
        ShowPattern(false);
    }
    /// <summary>
    /// With fromRPC true, generation is skipped and the buttons show whatever colors
    /// ApplyPatternFromString last set.
    /// </summary>
    public void ShowPattern(bool fromRPC)
    {
        GameChatLog.AddLine(IconFrame.GetScreenName(Globals.mCurrentPlayerPosition) + " played their second last card card.");
        if (!fromRPC)
        {
            // Non-master clients do not generate a pattern; they only mark the dialog visible so
            // that Update's checks run.
            if (PhotonNetwork.isNonMasterClientInRoom)
            {
                m_IsVisible = true;
                return;
            }

            GeneratePattern();
        }

        ToggleButtons(true);

        foreach (Player currentPlayer in Globals.mPlayers)
        {
            currentPlayer.StartLastCardCall();
        }
    }

    public void HidePattern()
    {
        mLastCardWinner = null;
        ToggleButtons(false);
        foreach (Player currentPlayer in Globals.mPlayers)
        {
            currentPlayer.EndLastCardCall();
        }
    }
    #endregion

    #region Returns

    /// <summary>
    /// True when the color entered for step index matches the pattern.
    /// </summary>
    public bool ProcessButton(LastCardButton.ButtonColor buttonColor, int index)
    {
        return (m_Buttons[index].m_ButtonColor == buttonColor);
    }

    public void MarkButtonResult(int index, bool failed)
    {
        if (failed)
        {
            m_Buttons[index].ToggleRedX(true);
        }
        else
        {
            m_Buttons[index].ToggleGreenCheck(true);
        }
    }

    public LastCardButton.ButtonColor GetButtonColorForIndex(int index)
    {
        return m_Buttons[index].m_ButtonColor;
    }

    /// <summary>
    /// Builds a comma-terminated list of color numbers, for example "2,0,3," for three buttons.
    /// </summary>
    public string GetButtonPatternColorString()
    {
        string retval = string.Empty;
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            retval += ((int)m_Buttons[i].m_ButtonColor).ToString() + ",";
        }
        return retval;
    }
    #endregion
}
