/*
 * Holds the game's shared static state: play direction, players, selected card, whose turn it is,
 * game state, round counters and the last winners. The game state is mirrored to room properties
 * when this client is the master. Turns move around a fixed seat cycle that skips empty seats and,
 * in elimination play, eliminated players. HandleRoundOver records stats, awards, records and
 * leaderboard values, then ends either the round or the match. ResetMatch and ResetRound prepare
 * the next match or round.
 */
using UnityEngine;
using System.Collections;
using static SharedCode;

public class Globals : MonoBehaviour
{
	/// <summary>
	/// Only the four Player_ values are seats that GetNextPlayerPosition steps between; the other
	/// values mark card locations.
	/// </summary>
	public enum CardPosition
	{
		// The Indexes of these must be kept in this order!
		Player_Left = 0,
		Player_Top,
		Player_Right,
		Player_Bottom,
		Deck,
		Pile,
		HUD,
		None,
	}

	public enum GameState
	{
		Pregame = 0,
		ReadyToHiCard,
		HiCardInvoked,
		HiCarding,
		DealingInvoked,
		Dealing,
		Playing,
		RoundOver,
		MatchOver,
	}

	public enum PlayDirection
	{
		Clockwise = 0,
		CounterClockwise,
	}
	
	public enum PlayMode
	{
		Playing = 0,
		LastCard,
		SuitChoose,
	}

	public static PlayDirection mCurrentPlayDirection = PlayDirection.Clockwise;

	public static Player[] mPlayers = null;

	public static PlayingCard mSelectedCard = null;
	public static PlayingCard mHighlightedCard = null;
	public static Vector2 mHighlightStartPosition;

	public static CardPosition mCurrentPlayerPosition = CardPosition.Player_Bottom;
	/// <summary>
	/// Null when no seat is awaited. Turning to Left, Top or Right stores that seat, and turning to
	/// Bottom leaves the value unchanged.
	/// </summary>
	public static CardPosition? mWaitingOnPlayer = null;

	private static GameState mGameState = GameState.Pregame;
	public static GameState CurrentGameState
	{
		get
		{
			return mGameState;
		}
		// Every client stores the state locally, but only the master client publishes it.
		set
		{
			mGameState = value;

			if(PhotonNetwork.isMasterClient)
				UpdateNetworkedGameState();
		}
	}

	/// <summary>
	/// Writes the state as an int under "gs" and the round under "rnd". The round is published only
	/// together with a state change, so ResetRound alone does not send it.
	/// </summary>
	private static void UpdateNetworkedGameState()
	{
		// The room's existing property table is modified and sent back whole.
		ExitGames.Client.Photon.Hashtable t = PhotonNetwork.room.customProperties;

        t["gs"] = (int)mGameState;
        t["rnd"] = mRound;

		PhotonNetwork.room.SetCustomProperties(t);
	}

    public static bool mShowCardTally = false;

	/// <summary>
	/// ResetRound increments this and ResetMatch sets it to 0.
	/// </summary>
	public static int mRound = 0;
    public static CardPosition mLastWinner = CardPosition.Player_Bottom;
    /// <summary>
    /// Stays None until HandleRoundOver records who went out.
    /// </summary>
    public static CardPosition mRoundWinner = CardPosition.None;

	public static void ReversePlayDirection()
	{
		if(mCurrentPlayDirection == PlayDirection.Clockwise)
			mCurrentPlayDirection = PlayDirection.CounterClockwise;
		else
			mCurrentPlayDirection = PlayDirection.Clockwise;
	}

	public static void AdvanceNextPlayerPosition()
	{
		AdvanceNextPlayerPosition(1);
	}
	public static void AdvanceNextPlayerPosition(int positionToAdvance)
	{
		AdvanceNextPlayerPosition(positionToAdvance, false);
	}
	public static void AdvanceNextPlayerPosition(int positionToAdvance, bool fromRPC)
	{
		mCurrentPlayerPosition = GetNextPlayerPosition(positionToAdvance);

		// Deck, Pile and Bottom leave mWaitingOnPlayer unchanged.
		switch(mCurrentPlayerPosition)
		{
		case CardPosition.Deck:
			break;
		case CardPosition.Pile:
			break;
		case CardPosition.Player_Left:
		case CardPosition.Player_Top:
		case CardPosition.Player_Right:
			mWaitingOnPlayer = mCurrentPlayerPosition;
			break;
		}

        // Counts only the local bottom player's turns, and only while playing. HandleRoundOver
        // uses the count for Triple_Kill.
        if (CurrentGameState == GameState.Playing && mCurrentPlayerPosition == CardPosition.Player_Bottom)
            Player.mAwardStats[(int)Player.AwardStats.TurnsThisRound]++;

        IconFrame.PlayerTimer_Show(mCurrentPlayerPosition);
	}
	public static CardPosition GetNextPlayerPosition()
	{
		return GetNextPlayerPosition(1);
	}
	public static CardPosition GetNextPlayerPosition(int positionToAdvance)
	{
		return GetNextPlayerPosition(positionToAdvance, mCurrentPlayDirection);
	}
	public static CardPosition GetNextPlayerPosition(int positionToAdvance, PlayDirection playerDirection)
	{
		return GetNextPlayerPosition(positionToAdvance, playerDirection, mCurrentPlayerPosition);
	}
	/// <summary>
	/// Each step moves at least one seat, then keeps moving past empty seats, and, during
	/// elimination play, past eliminated seats other than the starting one. For example, clockwise
	/// from Bottom with 2 steps and Left empty: Bottom, Left (skipped), Top, then Right. A step
	/// count of 0 or less returns the current position unchanged.
	/// </summary>
	public static CardPosition GetNextPlayerPosition(int positionToAdvance, PlayDirection playerDirection, CardPosition currentPosition)
	{
		CardPosition startPosition = currentPosition;

		for(int ind = 0; ind < positionToAdvance; ++ind)
		{
			do
			{
				switch(currentPosition)
				{
				case CardPosition.Player_Bottom:
					if(playerDirection == PlayDirection.Clockwise)
						currentPosition = CardPosition.Player_Left;
					else
						currentPosition = CardPosition.Player_Right;
					break;
				case CardPosition.Player_Left:
					if(playerDirection == PlayDirection.Clockwise)
						currentPosition = CardPosition.Player_Top;
					else
						currentPosition = CardPosition.Player_Bottom;
					break;
				case CardPosition.Player_Top:
					if(playerDirection == PlayDirection.Clockwise)
						currentPosition = CardPosition.Player_Right;
					else
						currentPosition = CardPosition.Player_Left;
					break;
				case CardPosition.Player_Right:
					if(playerDirection == PlayDirection.Clockwise)
						currentPosition = CardPosition.Player_Bottom;
					else
						currentPosition = CardPosition.Player_Top;
					break;
				}
			}
			while(!GetPlayerExistsForPosition(currentPosition) || 
                    (CurrentGameState == GameState.Playing && 
                    ProfileScreen.mGameType == ProfileScreen.GameType.Elimination && 
                    GetPlayerEliminatedForPosition(currentPosition) && currentPosition != startPosition));
		}

		return currentPosition;
	}

	/// <summary>
	/// The first matching non-null player wins. The method returns false with a null output when
	/// mPlayers is null or no player matches.
	/// </summary>
	public static bool GetPlayerForPosition(CardPosition position, out Player playerOut)
	{
		playerOut = null;
		if(mPlayers != null)
		{
			for(int ind = 0; ind < mPlayers.Length; ++ind)
			{
				if(mPlayers[ind] != null && mPlayers[ind].m_CardPosition == position)
				{
					playerOut = mPlayers[ind];
					break;
				}
			}
		}

		return playerOut != null;
	}
	public static bool GetPlayerExistsForPosition(CardPosition position)
	{
		if(mPlayers != null)
		{
			for(int ind = 0; ind < mPlayers.Length; ++ind)
			{
				if(mPlayers[ind] != null && mPlayers[ind].m_CardPosition == position)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	/// <summary>
	/// A seat with no player counts as not eliminated.
	/// </summary>
	public static bool GetPlayerEliminatedForPosition(CardPosition position)
	{
		if (mPlayers != null)
		{
			for (int ind = 0; ind < mPlayers.Length; ++ind)
			{
				if (mPlayers[ind] != null && mPlayers[ind].m_CardPosition == position)
					return mPlayers[ind].m_Eliminated;
			}
		}

		return false;
	}
	public static bool GetPlayerIndexForPosition(CardPosition position, out int playerIndex)
	{
		// Stays -1 when no player matches, which makes the method return false.
		playerIndex = -1;
		if(mPlayers != null)
		{
			for(int ind = 0; ind < mPlayers.Length; ++ind)
			{
				if(mPlayers[ind] != null && mPlayers[ind].m_CardPosition == position)
				{
					playerIndex = ind;
					break;
				}
			}
		}

		return playerIndex > -1;
	}

	/// <summary>
	/// Returns the matching hand location's world position moved 0.05 lower on z. Returns the
	/// origin when there is no deck, no hand locations or no match.
	/// </summary>
	public static Vector3 GetCardCenterPosition(CardPosition cardPosition)
	{
        if (Deck.mSelf != null)
        {
            if (Deck.mSelf.m_HandLocations != null)
            {
                foreach (HandLocation thisHandLoc in Deck.mSelf.m_HandLocations)
                {
                    if (thisHandLoc.m_CardPosition == cardPosition)
                    {
                        return new Vector3(thisHandLoc.m_LocalTransform.position.x,
                                        thisHandLoc.m_LocalTransform.position.y,
                                        thisHandLoc.m_LocalTransform.position.z - 0.05f);
                    }
                }
            }
        }

        return new Vector3(0, 0, 0);
	}

    /// <summary>
    /// Same lookup as GetCardCenterPosition, with z dropped.
    /// </summary>
    public static Vector2 GetCardCenterPosition2D(CardPosition cardPosition)
    {
        Vector3 pos = GetCardCenterPosition(cardPosition);
        return new Vector2(pos.x, pos.y);
    }

    public static Vector3 GetIconFrameCenterPosition(CardPosition cardPosition)
    {
        return IconFrame.GetCenterPosition(cardPosition);
    }

    /// <summary>
    /// Unlike the position lookup, this needs Deck.mSelf and its hand locations to exist. It
    /// returns the identity rotation when no location matches.
    /// </summary>
    public static Quaternion GetCardCenterRotation(CardPosition cardPosition)
	{
		Quaternion retQuat = Quaternion.identity;

		foreach(HandLocation thisHandLoc in Deck.mSelf.m_HandLocations)
		{
			if(thisHandLoc.m_CardPosition == cardPosition)
			{
				retQuat = thisHandLoc.m_LocalTransform.rotation;
				break;
			}
		}

		return retQuat;
	
	}
    
	/// <summary>
	/// Order: record the winner, update every player's match stats, grant awards only when the
	/// local bottom player won, play audio, update records and leaderboards, call HandleRoundWon,
	/// then end the match or the round.
	/// </summary>
	public static void HandleRoundOver(CardPosition playerWhoWentOut)
	{
        mRoundWinner = playerWhoWentOut;

		Player playerWon = null;
		GetPlayerForPosition(playerWhoWentOut, out playerWon);

        // Every entry of mPlayers must be non-null here, unlike in the lookup helpers, which skip
        // nulls.
        for (int playerIndex = 0; playerIndex < mPlayers.Length; playerIndex++ )
        {
            mPlayers[playerIndex].UpdateMatchStats();
        }

        if (playerWon != null)
        {
            if (playerWon.m_CardPosition == CardPosition.Player_Bottom)
            {
                if (ProfileScreen.mGameType == ProfileScreen.GameType.Classic)
                {
                    // Thresholds in classic play: 0 cards drawn gives Drawless_Round, 15 or more
                    // gives Comeback, and 25 or more also gives Vengeance, so 30 drawn earns both
                    // of the last two.
                    if (Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Round] == 0)
                        ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Drawless_Round);
                }
                
                // Three active progress blocks award Out_With_A_Bang and count towards Wild_Child
                // in HandleMatchOver.
                if (IconFrame.CountActiveProgressBlocks(CardPosition.Player_Bottom) == 3)
                {
                    ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Out_With_A_Bang);
                    Player.mAwardStats[(int)Player.AwardStats.RoundsWonWhileOnFire]++;
                }

                if (ProfileScreen.mGameType == ProfileScreen.GameType.Classic)
                {
                    if (Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Round] >= 15)
                    {
                        ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Comeback);
                    }

                    if (Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Round] >= 25)
                        ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Vengeance);
                }

                if (ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
                {
                    if (Deck.CountCardsInPosition(playerWon.m_CardPosition) <= 0)
                        ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Classic_Style);

                    // All three opponents eliminated this round. Triple_Kill is added when the
                    // bottom player took 3 turns or fewer.
                    if (Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Round] == 3)
                    {
                        ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Eliminator);
                        Player.mAwardStats[(int)Player.AwardStats.RoundsAllPlayersEliminated]++;
                        
                        if(Player.mAwardStats[(int)Player.AwardStats.TurnsThisRound] <= 3)
                            ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Triple_Kill);
                    }

                    if (Player.mAwardStats[(int)Player.AwardStats.EliminationsByTwo] == 3)
                        ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Twos_For_Everyone);

                    if (Player.mAwardStats[(int)Player.AwardStats.EliminationsByJoker] == 3)
                        ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Jokers_For_Everyone);

                }
                
                Deck.mSelf.Audio_CallVictory(0.5f);
            }
            else
            {
                Deck.mSelf.Audio_CallDefeat(0.5f);
            }

            // Records are incremented for whichever seat went out; leaderboards count only the
            // local player's wins.
            ProfileScreen.IncrementRecordsValue(playerWhoWentOut, ProfileScreen.ProfileFields.Rounds_Won, 1f);

            if (playerWhoWentOut == CardPosition.Player_Bottom)
            {
                switch (ProfileScreen.mGameType)
                {
                    case ProfileScreen.GameType.Classic:
                        LeaderBoardStats.IncrementValue(LeaderBoardStats.StatsType.Rounds_Won_Classic, 1);
                        break;

                    case ProfileScreen.GameType.Elimination:
                        LeaderBoardStats.IncrementValue(LeaderBoardStats.StatsType.Rounds_Won_Elimination, 1);
                        break;
                }
            }
            playerWon.HandleRoundWon();

            mLastWinner = playerWon.m_CardPosition;
        }
        else
        {
            // With no player at that seat the round is a draw, so no round records are written.
            MessageBox.ShowMessage("It's a Draw!", 2f);
        }

		// The match ends once the seat has at least 3 rad symbols, and this is checked even on a
		// draw. Match-won records are written only when there is a winner.
		if(IconFrame.CountActiveRadSymbols(playerWhoWentOut) >= 3)
		{
			if(playerWon != null)
			{
                ProfileScreen.IncrementRecordsValue(playerWhoWentOut, ProfileScreen.ProfileFields.Matches_Won, 1f);

                if (playerWhoWentOut == CardPosition.Player_Bottom)
                {
                    switch (ProfileScreen.mGameType)
                    {
                        case ProfileScreen.GameType.Classic:
                            LeaderBoardStats.IncrementValue(LeaderBoardStats.StatsType.Matches_Won_Classic, 1);
                            break;

                            case ProfileScreen.GameType.Elimination:
                            LeaderBoardStats.IncrementValue(LeaderBoardStats.StatsType.Matches_Won_Elimination, 1);
                            break;
                    }
                }
            }


            HandleMatchOver(playerWhoWentOut);
		}
		else
		{
			CurrentGameState = GameState.RoundOver;
		}

        // Set after the state change, whether the round or the match ended.
        mShowCardTally = true;
	}

	/// <summary>
	/// Winner awards apply only to the local bottom player. Wild_Child requires every round of the
	/// match to have been won while on fire, e.g. mRound 3 with 3 such rounds. Social and
	/// Full_House depend only on the count of non-AI players, whoever won.
	/// </summary>
	public static void HandleMatchOver(CardPosition playerWhoWentOut)
	{
		CurrentGameState = GameState.MatchOver;

		if(playerWhoWentOut == CardPosition.Player_Bottom)
		{
            if (ProfileScreen.mGameType == ProfileScreen.GameType.Classic)
            {
                if (Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Match] == 0)
                    ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Drawless_Match);
            }

            if (Player.mAwardStats[(int)Player.AwardStats.LastCardFailures_Match] == 0 && Player.mAwardStats[(int)Player.AwardStats.LastCardModePlayed_Match] > 0)
                ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Speed_Dial);

            if (Player.mAwardStats[(int)Player.AwardStats.RoundsLost] == 0)
                ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Domination);

            if (Player.mAwardStats[(int)Player.AwardStats.RoundsWonWhileOnFire] == mRound)
                ProfileScreen.SetAwardsCompleted(playerWhoWentOut, ProfileScreen.Awards.Wild_Child);
            
			if(Player.mAwardStats[(int)Player.AwardStats.RoundsAllPlayersEliminated] == mRound)
				ProfileScreen.SetAwardsCompleted(playerWhoWentOut, ProfileScreen.Awards.Master_Eliminator);
		}

        int numPlayers = Player.CountNonAIPlayers();

        if (numPlayers >= 2)
            ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Social);

        if (numPlayers == 4)
            ProfileScreen.SetAwardsCompleted(CardPosition.Player_Bottom, ProfileScreen.Awards.Full_House);
    }

    /// <summary>
    /// Increments the round and adds a Rounds_Played record before resetting each player, so every
    /// mPlayers entry must be non-null.
    /// </summary>
    public static void ResetRound()
    {
		Deck.mChosenSuit = PlayingCard.Suit.NoSuit;

        mRound++;

		if(Deck.mPlayingCardSuitOnly != null)
			Deck.mPlayingCardSuitOnly.Hide();

		ProfileScreen.IncrementRecordsValue(CardPosition.Player_Bottom, ProfileScreen.ProfileFields.Rounds_Played, 1f);

        EffectManager.HideActiveScrollingText();

        for(int ind = 0; ind < mPlayers.Length; ++ind)
		{
			mPlayers[ind].ResetRound();
		}
	}

	public static void ResetMatch()
	{
		Deck.mChosenSuit = PlayingCard.Suit.NoSuit;
		GamePlayScreen.mLastMatchLeader = string.Empty;

        mRound = 0;
		// Cancels every pending Invoke on the Deck component, so Deck.mSelf must exist here.
		Deck.mSelf.CancelInvoke();

        EffectManager.HideActiveScrollingText();

        ProfileScreen.IncrementRecordsValue(CardPosition.Player_Bottom, ProfileScreen.ProfileFields.Matches_Played, 1f);

		if(Deck.mPlayingCardSuitOnly != null)
			Deck.mPlayingCardSuitOnly.Hide();

		for(int ind = 0; ind < mPlayers.Length; ++ind)
		{
			mPlayers[ind].ResetMatch();
		}
	}
}
