/*
 * Creates and owns the shared card list for a card game in which players try to empty their hands,
 * and runs a match from a state machine that ticks with physics updates. Start builds every card
 * once. FixedUpdate seats the players, then moves through the round display, choosing a dealer by
 * high card, dealing, play and the end-of-round tally. Timed steps are chained through Unity
 * Invoke by method name. Shuffles reorder the static mCards list, and SortAndReorderPositions
 * renumbers each card's m_OrderIndex per position; the static queries treat the highest order
 * index as the top of a stack. In a Photon room the master client shuffles and broadcasts the card
 * order, and the other clients wait on synchronisation flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Deck : MonoBehaviour
{
	/// <summary>
	/// Number of full packs CreateCards builds. Each pack adds 52 ranked cards and two jokers, so 3
	/// packs give 162 cards.
	/// </summary>
	private const int mDecks = 3;
	/// <summary>
	/// Seat count used for dealing and for hi-card ordering. Awake sets it to the room maximum when
	/// online, CreatePlayers sets it offline, and OnDestroy resets it to 0.
	/// </summary>
	public static int mTotalPlayersInRoom = 0;
	public static int mMaxOfflinePlayers = 4;
	private int m_cardsPerPlayer = 5;
	/// <summary>
	/// Scene singleton, set in Awake and cleared in OnDestroy. FixedUpdate's ReadyToHiCard case
	/// reaches instance methods through it.
	/// </summary>
	public static Deck mSelf;
	public static PlayingCard.Suit mChosenSuit = PlayingCard.Suit.NoSuit;
	/// <summary>
	/// Identities of cards handed out by the hi-card deal, the main deal and penalty draws.
	/// DealCards measures this list against its card limit, so entries already present lower how
	/// many cards it deals.
	/// </summary>
	public static List<int> mDealCardIdentities;
	/// <summary>
	/// Every card in the match, created once by CreateCards. The shuffles replace this list object,
	/// so a reference held to the old list goes stale. The Get…Index methods return positions in
	/// this list.
	/// </summary>
	public static List<PlayingCard> mCards = new List<PlayingCard>();
	public static PlayingCardSuitOnly mPlayingCardSuitOnly;
	public GameObject m_HandLocationsParent;
	/// <summary>
	/// Filled in Awake from the hand-location parent's children. CreatePlayers and
	/// GetHandLocationByCardPosition search it.
	/// </summary>
	[HideInInspector]
	public HandLocation[]	m_HandLocations;
	public PlayingCard 		m_cardPrefab;
	public PlayingCardSuitOnly 	m_PlayingCardSuitOnlyPrefab;
	public GUIText		m_GUIText_Debug;
	/// <summary>
	/// Fixed once CreateCards finishes. Every scan in this class loops up to this value.
	/// </summary>
	public static int mTotalCardsInDeck = 0;
	private CardHintBox3D m_CardHintBox;
	public TargetCircle	m_TargetCircle;
	public RedArrow		m_RedArrowPrefab;
	/// <summary>
	/// Four arrows. InitializeRedArrows rotates them 0, 90, 180 and 270 degrees about z, so each
	/// one slides along a different axis.
	/// </summary>
	private RedArrow[]	m_RedArrows = new RedArrow[4];
	/// <summary>
	/// Oscillation state. UpdateRedArrows flips the direction every quarter second of real time.
	/// </summary>
	private bool m_RedArrowDirectionSwitch = false;
	private float m_RedArrowLastDirectionChanged = 0;
	/// <summary>
	/// Starts true so that the ToggleRedArrows(false) call in Start sees a change and actually
	/// hides the newly created arrows.
	/// </summary>
	private bool	m_RedArrowsShowing = true;
	public float	m_RedArrowTranslationOffset = 0.5f;
	
	public AudioClip m_Audio_CardSwitch;
	public AudioClip m_Audio_Reversed;
	public AudioClip m_Audio_Skipped;
	public AudioClip m_Audio_NukeDrop;
	public AudioClip m_Audio_Victory;
	public AudioClip m_Audio_Defeat;
	[HideInInspector]
	public bool		m_MatchStarted = false;
	public Player 		m_PlayerPrefab;
	private AudioSource m_AudioSource;
	
	[HideInInspector]
	public bool m_CardPositionsHaveBeenAssigned = false;
	/// <summary>
	/// Set while the synchronising message is shown, so the next unblocked tick hides that message
	/// exactly once.
	/// </summary>
	private bool m_CallHideMessageNextUpdate = false;

	/// <summary>
	/// Sequential player UIDs handed out by AddPlayer. OnDestroy resets it, so each scene load
	/// starts again at 0.
	/// </summary>
	private static int mNextUID = 0;
	
	/// <summary>
	/// Running counters per position for SortAndReorderPositions, indexed by the integer value of
	/// CardPosition. Every position value used must therefore be below 8.
	/// </summary>
	private static int[] orderID = new int[8];
	public float m_DelayAfterHiCarding = 5.0f;
	public float m_DelayAfterCardTallyComplete = 5.0f;
	/// <summary>
	/// Reused buffer for IsGameOver, indexed by seat value. The four player seats must map to 0–3.
	/// </summary>
	private static int[] playerCardCounts = new int[4];
	
	
	private void Awake()
    {
        mSelf = this;
        // Collects every HandLocation under the parent object. These are read before any player is
        // created.
        m_HandLocations = m_HandLocationsParent.GetComponentsInChildren<HandLocation>();
		
		if (PhotonNetwork.inRoom)
		{
			mTotalPlayersInRoom = PhotonNetwork.room.maxPlayers;
		}
		
		m_AudioSource = GetComponent<AudioSource>();
		
    }
	
	/// <summary>
	/// Static fields outlive the scene. Clearing them here, along with the shared Globals
	/// references, keeps old cards and players out of the next load. mCards is cleared in place,
	/// not replaced.
	/// </summary>
	void OnDestroy()
	{
		Globals.mPlayers = null;
		Globals.mSelectedCard = null;
		Globals.mHighlightedCard = null;
		Globals.mWaitingOnPlayer = null;
		mSelf = null;
		mCards.Clear();
		mDealCardIdentities = null;
		mTotalPlayersInRoom = 0;
		mChosenSuit = PlayingCard.Suit.NoSuit;
		mPlayingCardSuitOnly = null;
		mTotalCardsInDeck = 0;
    	mNextUID = 0;
	}
	
	// Use this for initialization
	void Start()
	{
		// The alarm source is set to loop but kept silent until Audio_Alarm starts it.
		if (m_AudioSource != null)
		{
			m_AudioSource.loop = true;
			m_AudioSource.Stop();
		}
		
		// Cards must exist before anything else runs, because every later tick scans mCards up to
		// mTotalCardsInDeck.
		CreateCards();
		
		
		// Replaces the inspector prefab reference with a scene instance, which stays hidden until
		// it is needed.
		m_TargetCircle = (TargetCircle)GameObject.Instantiate(m_TargetCircle);
		m_TargetCircle.GetComponent<Renderer>().enabled = false;
		
		mPlayingCardSuitOnly = (PlayingCardSuitOnly)GameObject.Instantiate(m_PlayingCardSuitOnlyPrefab);
		mPlayingCardSuitOnly.Hide();
		InitializeRedArrows();
		ToggleRedArrows(false);
		m_CardHintBox = GetComponentInChildren<CardHintBox3D>();
		ToggleCardHintBox(false);
		
		m_MatchStarted = false;
		
	}
	
	
	/// <summary>
	/// The play flag lets callers pass a condition straight in. Nothing plays when that flag or the
	/// sound option is false.
	/// </summary>
	public void Audio_CardSwitch(bool play)
	{
		if (m_Audio_CardSwitch != null && SoundOptionsScreen.mSoundEnabled && play)
		{
			AudioSource.PlayClipAtPoint(m_Audio_CardSwitch, transform.position);
		}
	}
	/// <summary>
	/// While the loop is already sounding, each call with play true raises the pitch by 0.15. After
	/// a stop resets pitch to 0.75, successive calls start the sound at 0.75, then give 0.90, then
	/// 1.05. The sound option gates both starting and stopping.
	/// </summary>
	public void Audio_Alarm(bool play)
	{
		if (m_AudioSource != null && SoundOptionsScreen.mSoundEnabled)
		{
			if (play)
			{
				if (!m_AudioSource.isPlaying)
				{
					m_AudioSource.Play();
				}
				else
				{
					// gradually increase pitch to simulate an alarm
					m_AudioSource.pitch += 0.15f;
				}
			}
			else
			{
				m_AudioSource.Stop();
				m_AudioSource.pitch = 0.75f;
			}
		}
	}
	
	public void Audio_NukeDrop()
	{
		if (m_Audio_NukeDrop != null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint(m_Audio_NukeDrop, transform.position);
		}
	}
	public void Audio_Reversed()
	{
		if (m_Audio_Reversed != null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint(m_Audio_Reversed, transform.position);
		}
	}
	public void Audio_Skipped()
	{
		if (m_Audio_Skipped != null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint(m_Audio_Skipped, transform.position);
		}
	}
	public void Audio_Victory()
	{
		if (m_Audio_Victory != null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint(m_Audio_Victory, transform.position);
		}
	}
	public void Audio_Defeat()
	{
		if (m_Audio_Defeat != null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint(m_Audio_Defeat, transform.position);
		}
	}
	/// <summary>
	/// Invoke finds the method by its name string, so renaming Audio_Victory breaks this call
	/// without a compile error. The same holds for every Invoke string in this class.
	/// </summary>
	public void Audio_CallVictory(float timeout)
	{
		// Play the victory audio slightly delayed for hold on.
		Invoke("Audio_Victory", timeout);
	}
	public void Audio_CallDefeat(float timeout)
	{
		// Play the defeat audio slightly delayed for hold on.
		Invoke("Audio_Defeat", timeout);
	}
	
	/// <summary>
	/// Called once from Start, before ToggleRedArrows(false) hides the arrows.
	/// </summary>
	void InitializeRedArrows()
	{
		for (int i = 0; i < m_RedArrows.Length; i ++)
		{
			m_RedArrows[i] = (RedArrow)Instantiate(m_RedArrowPrefab);
			m_RedArrows[i].m_Transform.Rotate(0, 0, (float)(i * 90));
		}
	}
	
	/// <summary>
	/// Work happens only when the state changes, so calling this every tick from FixedUpdate costs
	/// little. Turning the arrows on restarts the oscillation at the pile centre, 2 units lower in
	/// z. Each arrow is then pushed m_RedArrowTranslationOffset along its own rotated x axis,
	/// because Translate uses local space, so the four start spread around the pile.
	/// </summary>
	public void ToggleRedArrows(bool Show)
	{
		if (m_RedArrowsShowing != Show)
		{
			m_RedArrowsShowing = Show;
			m_RedArrowDirectionSwitch = false;
			m_RedArrowLastDirectionChanged = 0;
			if (Show)
			{
				// reset positions each time it is turned on, since it is a translation over time
				Vector3 pos = Globals.GetCardCenterPosition(Globals.CardPosition.Pile);
				pos.z -= 2;
				for (int i = 0; i < m_RedArrows.Length; i++)
				{
					m_RedArrows[i].m_Transform.position = pos;
					m_RedArrows[i].m_Transform.Translate(new Vector3(m_RedArrowTranslationOffset, 0, 0));
				}
			}
			for (int i = 0; i < m_RedArrows.Length; i ++)
			{
				 m_RedArrows[i].m_GameObj.SetActive(Show);
			}
		}
		
	}
	
	/// <summary>
	/// Moves each arrow at m_RedArrowTranslationOffset units per second along its local x axis and
	/// reverses every 0.25 s of real time. With the default of 0.5, each arrow travels about 0.125
	/// units out and back.
	/// </summary>
	void UpdateRedArrows()
	{
		if (m_RedArrowLastDirectionChanged + 0.25f < Time.realtimeSinceStartup)
		{
			m_RedArrowLastDirectionChanged = Time.realtimeSinceStartup;
			m_RedArrowDirectionSwitch = !m_RedArrowDirectionSwitch;
		}
		for (int i = 0; i < m_RedArrows.Length; i ++)
		{
			if (m_RedArrowDirectionSwitch)
			{
				m_RedArrows[i].m_Transform.Translate(new Vector3(-m_RedArrowTranslationOffset * Time.deltaTime, 0, 0));
			}
			else
			{
				m_RedArrows[i].m_Transform.Translate(new Vector3(m_RedArrowTranslationOffset * Time.deltaTime, 0, 0));
			}
		}
	}
	
	
	/// <summary>
	/// True only on the master client in a room, once every seat has a Player and at least one
	/// player still carries the SynchronizingPlayer flag. While it holds, FixedUpdate halts all
	/// game logic.
	/// </summary>
	public static bool SynchronizingClients
	{
		get
		{
			if (PhotonNetwork.inRoom 
				&& Globals.mPlayers != null
				&& Globals.mPlayers.Length == PhotonNetwork.room.maxPlayers
				&& PhotonNetwork.isMasterClient
				&& Player.GetOperationStatusAnyPlayers(Player.SyncOperations.SynchronizingPlayer))
			{
				return true;	
			}
			
			return false;
		}
	}
	
	
	void FixedUpdate()
	{
		
		// Built every tick while the debug text is enabled. Nothing here changes game state.
		if (m_GUIText_Debug.enabled)
		{
			m_GUIText_Debug.text = "" +
				"CountCardsAwaitingMove: " + CountCardsAwaitingMove() + 
				"\nDeck.mDealCardIdentities: " + mDealCardIdentities.Count + 
				"\nDeck.CardsInDeck: " + CountCardsInPosition(Globals.CardPosition.Deck) +
				"\nLastCardDialog.LastCardAIButtonSpeed: " + LastCardDialog.LastCardAIButtonSpeed + 
				"\nmChosenSuit: " + mChosenSuit.ToString() +
				"\nm_MatchStarted: " + m_MatchStarted +
				"\nmCardPositionsHaveBeenAssigned: " + m_CardPositionsHaveBeenAssigned.ToString() +
				"\nLastMessageSent: " + (NetworkMessageManager.mSelf != null ? NetworkMessageManager.mSelf.m_LastMessageSent : string.Empty) +
				"\nLastMessageCompleted: " + (NetworkMessageManager.mSelf != null ? NetworkMessageManager.mSelf.m_LastMessageCompleted : string.Empty) + 
				"\nmPlayerJoiningRoom: " + NetworkMessageManager.mPlayerJoiningRoom.ToString() +
				"\nmWaitingOnPlayer: " + (Globals.mWaitingOnPlayer != null ? Globals.mWaitingOnPlayer.ToString() : "null") +
				"\nGameState: " + Globals.CurrentGameState.ToString() +
				"\nDirection: " + Globals.mCurrentPlayDirection.ToString() +
				"\nTurn: " + IconFrame.GetScreenName(Globals.mCurrentPlayerPosition) + "(" + Globals.mCurrentPlayerPosition.ToString() + ")";

		}
		
		// While the game is paused nothing below runs, including the red-arrow toggling at the
		// end.
		if (PauseButton.GamePaused)
		{
			return;
		}
		
		// Returning here holds the state machine back on every tick while the master
		// resynchronises players.
		if (SynchronizingClients)
		{
			MessageBox.ShowMessage("Synchronizing players");
			m_CallHideMessageNextUpdate = true;
			return;
		}
		else if (m_CallHideMessageNextUpdate)
		{
			MessageBox.HideMessage();
			m_CallHideMessageNextUpdate = false;
		}
	
		// The states with empty cases are advanced elsewhere. This switch only starts the hi-card
		// or dealer display and the master's deal.
		switch(Globals.CurrentGameState)
		{
			case Globals.GameState.Pregame:
			break;
			
			case Globals.GameState.ReadyToHiCard:
			
				// Round 1 chooses the dealer by high card. Later rounds go straight to announcing
				// the seat already in mCurrentPlayerPosition. Both methods change the state, so
				// this case fires only once.
				if (Globals.mRound <= 1)
				{
					mSelf.ShowGameTypeMessage();	
				}
				else
				{
					mSelf.ShowDealer();		
				}
				
			break;
			
			case Globals.GameState.HiCardInvoked:
			break;
			
			case Globals.GameState.HiCarding:
			break;
			
			case Globals.GameState.DealingInvoked:
			
				// In a room only the master deals. In round 1 it first waits until every player
				// has reported LocalHiCardComplete from CheckHiCard. DealCards moves the state on
				// to Dealing, so the deal runs once.
				if (PhotonNetwork.isMasterClient)
				{
					if (Globals.mRound > 1 || Player.GetOperationStatusAllPlayers(Player.SyncOperations.LocalHiCardComplete))
					{
						DealCards();
					}
				}
			
			break;
			
			case Globals.GameState.Dealing:
			break;
		}
		
		// Match setup. The return at the end of this branch keeps the in-match logic and the arrow
		// toggling from running until the match starts.
		if (!m_MatchStarted)
		{
			if (!LoadScreen.mIsVisible)
			{
				
				if (PhotonNetwork.inRoom)
				{
					// Only the master fills seats. Other clients in a room do nothing in this
					// branch.
					if (PhotonNetwork.isMasterClient)
					{
						MessageBox.ShowMessage("Synchronizing players");
						// The first pass seats everyone. On a later tick, once mPlayers has
						// reached maxPlayers, the else branch starts the match.
						if (Globals.mPlayers == null || Globals.mPlayers.Length < PhotonNetwork.room.maxPlayers)
						{
							// sort all players by id to ensure clients receive in order
							List<PhotonPlayer> sortedPlayerList = new List<PhotonPlayer>();
							sortedPlayerList.AddRange(PhotonNetwork.playerList);
							// Example: with mNextUID at 0, players with Photon IDs 3, 1 and 2 are
							// added in the order 1, 2, 3 and receive UIDs 0, 1 and 2.
							sortedPlayerList.Sort(delegate(PhotonPlayer a, PhotonPlayer b){return a.ID.CompareTo(b.ID);});
							
							foreach (PhotonPlayer pp in sortedPlayerList)
							{
								AddPlayer(pp);
							}
							
						
							// fill with AI 
							if (Globals.mPlayers != null && Globals.mPlayers.Length < PhotonNetwork.room.maxPlayers)
							{
								// Re-reads mPlayers after the human seats have been added. With
								// maxPlayers 4 and 2 humans, two AI players are added.
								int total = PhotonNetwork.room.maxPlayers - Globals.mPlayers.Length;
								for (int i = 0; i < total; i++)
								{
									AddPlayer(null);
								}
							}
							
							// Marked before the full game sync goes to each non-master client.
							m_CardPositionsHaveBeenAssigned = true;
								
							
							foreach (PhotonPlayer pp in PhotonNetwork.playerList)
							{
								if (!pp.isMasterClient)
								{
									NetworkMessageManager.mSelf.SendFullGameSync(pp.ID);
								}
							}
							
						}
						else
						{
							MessageBox.HideMessage();
							
							Globals.ResetMatch();
							m_MatchStarted = true;
							ShowRound();
						}
					}
				}
				else
				{
					// Offline: seats mMaxOfflinePlayers local players and starts the match in the
					// same tick.
					CreatePlayers(mMaxOfflinePlayers);
					Globals.ResetMatch();
					m_MatchStarted = true;
					ShowRound();
				}
			}
			return;
		}
		else
		{
			
			if (m_RedArrowsShowing)
			{
				UpdateRedArrows();
			}
						
			// Dealing ends once no card is still queued to move, and play begins from there.
			if (Globals.CurrentGameState == Globals.GameState.Dealing && CountCardsAwaitingMove() <= 0)
			{
				Globals.CurrentGameState = Globals.GameState.Playing;
			}
			
			// Runs every tick while the flag is set; UpdateCardTally clears the flag when the
			// tally finishes.
			if (Globals.mShowCardTally)
			{
				UpdateCardTally();	
			}
			
			// The pile is reshuffled only between moves. That means the game is in play, the deck
			// has at most 35 counted cards, the pile has more than 10, no dialog is open, and no
			// card is moving or queued. These counts exclude cards whose order index is -1.
			if (Globals.CurrentGameState == Globals.GameState.Playing
				&& CountCardsInPosition(Globals.CardPosition.Deck) <= 35
				&& CountCardsInPosition(Globals.CardPosition.Pile) > 10
				&& !SuitChooseDialog.mSelf.m_IsVisible 
				&& !LastCardDialog.mSelf.m_IsVisible
				&& CountCardsMoving() <= 0
				&& CountCardsAwaitingMove() <= 0)
			{
			
				if (!PhotonNetwork.inRoom)
				{
					ShufflePileCards();
				}
				else 
				if (!Player.GetOperationStatusAnyPlayers(Player.SyncOperations.WaitingforPileShuffle))
				{
					// Online, the reshuffle starts only when no player is already waiting for one.
					// Every non-master player is flagged as waiting. Only the master then shuffles
					// and broadcasts the new order tagged PileShuffle.
					foreach (Player p in Globals.mPlayers)
					{
						if (p.m_PhotonView.owner != null && !p.m_PhotonView.owner.isMasterClient)
						{
							p.SetOperationStatus(Player.SyncOperations.WaitingforPileShuffle, true);
						}
					}
					if (PhotonNetwork.isMasterClient)
					{
						ShufflePileCards();
						NetworkMessageManager.mSelf.SendSyncCards(NetworkMessageManager.SyncOperations.PileShuffle);
					}
				}
			}
		}
		
		// Turn off red arrows when cards are not selected
		if (Globals.mSelectedCard != null || Globals.mHighlightedCard != null)
		{
			ToggleRedArrows(true);
		}
		else
		{
			ToggleRedArrows(false);
		}
	}
	
	
	// mTotalPlayersInRoom - Current capacity of room (set to max offline when not in room)
	private void CreatePlayers(int totalPlayers)
	{
		// Offline seat total is the requested count plus any existing players. For example, no
		// players and 4 requested gives 4.
		mTotalPlayersInRoom = totalPlayers + (Globals.mPlayers != null ? Globals.mPlayers.Length : 0);
		
		foreach (HandLocation hl in m_HandLocations)
		{
			// Fills free seats in HandLocation order. Non-seat locations fall through the switch,
			// and the mPlayers length check stops creation once the seat total is reached.
			if (!IsCardPositionOccupied(hl.m_CardPosition))
			{
				switch(hl.m_CardPosition)
				{
					case Globals.CardPosition.Player_Left:
					case Globals.CardPosition.Player_Top:
					case Globals.CardPosition.Player_Right:
					case Globals.CardPosition.Player_Bottom:
						if (Globals.mPlayers == null || Globals.mPlayers.Length < mTotalPlayersInRoom)
						{
							Player player = (Player)GameObject.Instantiate(m_PlayerPrefab);
							player.SetLocation(hl.m_CardPosition);
							IconFrame.ToggleVisibility(hl.m_CardPosition, true);
						}
					break;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Scans the seated players one by one, and returns false when mPlayers is null.
	/// </summary>
	bool IsCardPositionOccupied(Globals.CardPosition position)
	{
		if (Globals.mPlayers != null)
		{
			foreach (Player p in Globals.mPlayers)
			{
				if (p.m_CardPosition == position)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// Master only. Network-instantiates a Player, gives it the next UID, and marks it as AI when
	/// pp is null. A human who is not the master receives ownership of their own object. The
	/// master's own player and all AI players stay with the master. The Send calls then pass the AI
	/// flag and UID on before the master assigns the seat.
	/// </summary>
	void AddPlayer(PhotonPlayer pp)
	{
		Player player = PhotonNetwork.Instantiate("PF_Player", Vector3.zero, Quaternion.identity, 0).GetComponent<Player>();
		player.m_PlayerUID = mNextUID++;
		player.m_IsAI = pp == null;
		if (pp != null && !pp.isMasterClient)
		{
			player.m_PhotonView.TransferOwnership(pp);
		}
		player.SendPlayerIsAI();
		player.SendPlayerUID();
		player.AssignLocalPositionForPlayer_MasterClient();
	}
	
	
	/// <summary>
	/// Returns the first HandLocation for the given position, or null when none matches.
	/// </summary>
	public HandLocation GetHandLocationByCardPosition(Globals.CardPosition cardPosition)
	{
		foreach (HandLocation hl in m_HandLocations)
		{
			if (hl.m_CardPosition == cardPosition)
			{
				return hl;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Builds mDecks packs in order. Each pack holds suits 0–3, each with ranks 1–13, followed by
	/// two jokers with NoSuit. That makes 54 cards per pack, so the second pack (p = 1) starts at
	/// index 54.
	/// </summary>
	private void CreateCards()
	{
		mDealCardIdentities = new List<int>(20);
		int index = 0;
		for (int p = 0; p < mDecks; p++)
		{
			for (int j = 0; j < 4; j++)
			{
				for (int i = 1; i < 14; i++)
				{
					mCards.Add((PlayingCard)GameObject.Instantiate(m_cardPrefab));
					mCards[index].m_rank = (PlayingCard.Rank)i;
					mCards[index].m_suit = (PlayingCard.Suit)j;
					index ++;
				}
			}
			mCards.Add((PlayingCard)GameObject.Instantiate(m_cardPrefab));
			mCards[index].m_rank = PlayingCard.Rank.Joker;
			mCards[index].m_suit = PlayingCard.Suit.NoSuit;
			
			index ++;
			mCards.Add((PlayingCard)GameObject.Instantiate(m_cardPrefab));
			mCards[index].m_rank = PlayingCard.Rank.Joker;
			mCards[index].m_suit = PlayingCard.Suit.NoSuit;
			index ++;
		}
		mTotalCardsInDeck = mCards.Count;
		
		// Identity is the list index plus one, fixed at creation: 1 to 162 for three packs. It
		// survives later shuffles, which is why the deal lists and sync data refer to cards by it.
		for(index = 0; index < mCards.Count; index ++)
		{
			mCards[index].m_Identity = index + 1;
			mCards[index].InitSourceRect();
		}
	}
	
	/// <summary>
	/// Steps the end-of-round tally one player at a time, and only when no card is queued and no
	/// pile card is active. When the current player's UpdateCardTally returns false, that player is
	/// done and the turn moves to the next seat. If that seat is already complete, the tally ends
	/// and the next round or match summary is scheduled after m_DelayAfterCardTallyComplete
	/// seconds.
	/// </summary>
	public void UpdateCardTally()
	{
		if (Deck.CountCardsAwaitingMove() <= 0 && Deck.CountActivePileCards() <= 0)
		{
			Player p;
			
			Globals.GetPlayerForPosition(Globals.mCurrentPlayerPosition, out p);
			
			if (p != null && !p.UpdateCardTally())
			{
				// done with this players cards, show next players cards
				Globals.mCurrentPlayerPosition = Globals.GetNextPlayerPosition();
				
				p = null;
			
				Globals.GetPlayerForPosition(Globals.mCurrentPlayerPosition, out p);
			
				if (p.m_CardTallyComplete)
				{
					Globals.mShowCardTally = false;
					
					if (Globals.CurrentGameState != Globals.GameState.MatchOver)
					{
						Invoke("CallDealCards_NewRound", m_DelayAfterCardTallyComplete);
					}
					else
					{
						Invoke("QueueMatchSummary", m_DelayAfterCardTallyComplete);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Invoked by name after the tally. Sets the round's starting seat to the last winner, then
	/// closes the doors.
	/// </summary>
	public void CallDealCards_NewRound()
	{
		Globals.mCurrentPlayerPosition = Globals.mLastWinner;
		EffectManager.HideActiveScrollingText();
		CloseDoors();
	}
	
	public void QueueMatchSummary()
    {
		EffectManager.HideActiveScrollingText();
		mSelf.CloseDoors();
    }
	
	/// <summary>
	/// Turns every card held by any of the four seats face up or face down. Deck and pile cards are
	/// left unchanged.
	/// </summary>
	public void FlipAllPlayerCards(bool faceUp)
	{
		for(int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Player_Bottom ||
				mCards[i].m_CardPosition == Globals.CardPosition.Player_Left ||
				mCards[i].m_CardPosition == Globals.CardPosition.Player_Right ||
				mCards[i].m_CardPosition == Globals.CardPosition.Player_Top)
			{
				mCards[i].FaceUp = faceUp;
			}
		}
	}
	
	/// <summary>
	/// Moves a randomly chosen remaining card into a new list until none are left, which gives a
	/// uniform random order. Each card is Reset as it moves. Only the master broadcasts the result,
	/// tagged with the operation so clients know which step it belongs to.
	/// </summary>
	public void ShuffleCards(NetworkMessageManager.SyncOperations operation)
	{
		List<PlayingCard> deck = new List<PlayingCard>(mCards);
		List<PlayingCard> newDeck = new List<PlayingCard>();
		// remove random card and add to new list until old deck is empty
		while (deck.Count > 0)
		{
			int r = UnityEngine.Random.Range(0, deck.Count);
			deck[r].Reset();
			newDeck.Add(deck[r]);
			deck.RemoveAt(r);
		}
		// reassign to current deck
		mCards = newDeck;
		if (PhotonNetwork.isMasterClient)
		{
			NetworkMessageManager.mSelf.SendSyncCards(operation);
		}
	}
	
	/// <summary>
	/// Returns hidden pile cards to the deck. Every non-pile card stays in place, as does each pile
	/// card that is still rendered or is the topmost one. Those kept pile cards are renumbered 0,
	/// 1, 2 in list order. Hidden pile cards are Reset and appended in random order after the kept
	/// cards.
	/// </summary>
	public void ShufflePileCards()
	{
		GameChatLog.AddLine("Shuffling pile cards");
		List<PlayingCard> pile = new List<PlayingCard>();
		List<PlayingCard> deck = new List<PlayingCard>();
		int topmostCardIndex;
		
		// Read before the list is rebuilt, so the index refers to the old mCards. The top card is
		// matched by identity. A value of -1 means the pile is empty and no card is protected.
		Deck.GetTopPileCardIndex(out topmostCardIndex);
		
		int indexValue = 0;
		
		// remove random card and add to new list until pile is empty
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile && !mCards[i].GetComponent<Renderer>().enabled && (topmostCardIndex == -1 || mCards[i].m_Identity != mCards[topmostCardIndex].m_Identity))
			{
				mCards[i].Reset();
				pile.Add(mCards[i]);
			}
			else 
			{
				if (mCards[i].m_CardPosition == Globals.CardPosition.Pile)
				{
					mCards[i].m_OrderIndex = indexValue;
					indexValue ++;
				}
				deck.Add(mCards[i]);
			}
		}
		
		while (pile.Count > 0)
		{
			int r = UnityEngine.Random.Range(0, pile.Count);
			deck.Add(pile[r]);
			pile.RemoveAt(r);
		}
		// reassign to current deck
		mCards = deck;
		
		// lastly assign all positions
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			// Runs over the new list. Any card whose position reads None is placed on the Deck.
			if (mCards[i].m_CardPosition == Globals.CardPosition.None)
			{
				mCards[i].SetPosition(Globals.CardPosition.Deck, true);
			}
		}
	}
	
	/// <summary>
	/// Called from FixedUpdate while the state is ReadyToHiCard; setting HiCardInvoked makes it run
	/// only once. Non-master clients in a room stop after the message and wait for the master's
	/// shuffle sync. Otherwise the deck is shuffled and DealHiCard follows after 3 seconds.
	/// </summary>
	public void ShowGameTypeMessage()
	{
		switch (ProfileScreen.mGameType)
		{
			case ProfileScreen.GameType.Classic:
				MessageBox.ShowMessage("Empty your hand first to win!", 2.0f);
				break;
			case ProfileScreen.GameType.Elimination:
				MessageBox.ShowMessage("Eliminate all other players to win!", 2.0f);
				break;
		}
		
		
		Globals.CurrentGameState = Globals.GameState.HiCardInvoked;
            
         if (PhotonNetwork.isNonMasterClientInRoom)
         {
         	return;
  		}
  		
		ShuffleCards(NetworkMessageManager.SyncOperations.HiCardShuffle);
		Invoke("DealHiCard", 3.0f);
	}
	
	/// <summary>
	/// Deals one card to each seated player from the front of the freshly shuffled list. Every card
	/// first goes back to the Deck with order index -1. The seat advances before each card, so the
	/// first card goes to the seat clockwise of the starting seat.
	/// </summary>
	public void DealHiCard()
	{
		MessageBox.ShowMessage("High Carding For Dealer", 1.5f);
		Globals.CurrentGameState = Globals.GameState.HiCarding;
		Globals.CardPosition playerPosition = Globals.mCurrentPlayerPosition;
		
		if (PhotonNetwork.inRoom)
		{
			// Always start with local player
			playerPosition = Player.TranslateRemotePositionToLocalPosition(Globals.CardPosition.Player_Bottom);
		}
		
		// Clear all identities for each player in Hi Card
		for (int i = 0; i < mTotalCardsInDeck; i ++)
		{
			mCards[i].m_OrderIndex = -1;
			mCards[i].SetPosition(Globals.CardPosition.Deck, true);
		}	
		// start at the starting player and move clockwise
		for (int i = 0; i < Globals.mPlayers.Length; i ++)
		{
			// go to next player
			playerPosition = Globals.GetNextPlayerPosition(1, Globals.PlayDirection.Clockwise, playerPosition);
			
			mCards[i].m_IsHiCard = true;
			mDealCardIdentities.Add(mCards[i].m_Identity);
			mCards[i].SetPosition(playerPosition);
		}
		SortAndReorderPositions();
	}
	
	/// <summary>
	/// Sorts mCards with PlayingCard's own comparison, then numbers the cards within each position
	/// in list order. For example, positions Deck, Deck, Pile, Deck in sorted order get order
	/// indexes 0, 1, 0, 2. The top-card queries depend on these numbers.
	/// </summary>
	public static void SortAndReorderPositions()
	{
		mCards.Sort();
		for (int i = 0; i < orderID.Length; i ++)
		{
			orderID[i] = 0;
		}
		for (int i = 0; i < Deck.mTotalCardsInDeck; i++)
		{
			mCards[i].m_OrderIndex = orderID[(int)mCards[i].m_CardPosition];
			orderID[(int)mCards[i].m_CardPosition]++;
		}
	}
	
	/// <summary>
	/// Serialises each card's SyncData in current list order, joined with '|'.
	/// </summary>
	public string DeckIdentities()
	{
		List<string> data = new List<string>(mCards.Count);
		
		for(int i = 0; i < mCards.Count; i ++)
		{
			data.Add(mCards[i].SyncData);
		}
		
		return String.Join("|", data.ToArray());
	}
	
	/// <summary>
	/// Finds the highest and lowest hi card by walking four seat steps from the local player's
	/// seat. The seat holding the highest card becomes dealer and current player. The clockwise
	/// seat distance from the low card to the high card sets the play direction.
	/// </summary>
	public void CheckHiCard()
	{
		PlayingCard high = null;
		PlayingCard low = null;
		Globals.CardPosition positionTracker = Globals.CardPosition.Player_Bottom;
		
		if (PhotonNetwork.inRoom)
		{
			positionTracker = Player.TranslateRemotePositionToLocalPosition(positionTracker);
		}
		
		// Online the seat order is cut to the room's player count. Offline it keeps every entry of
		// mPostionsInOrder.
		List<Globals.CardPosition> orderList = new List<Globals.CardPosition>();
		
		if (PhotonNetwork.inRoom)
		{
			for (int i = 0; i < Player.mPostionsInOrder.Length && i < Deck.mTotalPlayersInRoom; i ++)
			{
				orderList.Add(Player.mPostionsInOrder[i]);
			}
		}
		else
		{
			orderList.AddRange(Player.mPostionsInOrder);
		}
		
		// At each step, entries 0–3 of mCards are tested for a hi card at the tracked seat, then
		// the tracker moves to the next seat in orderList.
		for (int i = 0; i < 4; i ++)
		{
			// find the highest card for the 4 card positions
			for (int j = 0; j < 4; j++)
			{
				if (mCards[j].m_IsHiCard && mCards[j].m_CardPosition == positionTracker)
				{
					if (high == null || high.GetRankValue() < mCards[j].GetRankValue())
					{
						high = mCards[j];
					}
					if (low == null || low.GetRankValue() > mCards[j].GetRankValue())
					{
						low = mCards[j];
					}
				}
			}
			positionTracker = Player.GetNextPositionFromSorted(orderList, positionTracker, 1);
		}
		
		high.m_IsHighestHiCard = true;
		int distance = Player.GetSeatClockwiseDistance(low.m_CardPosition, high.m_CardPosition);
		
		// Two players always play clockwise. With three players, a distance of 0 or 1 means
		// clockwise. Otherwise a distance up to 2 means clockwise, so a distance of 3 in a
		// four-player game gives counterclockwise.
		switch (Globals.mPlayers.Length)
		{
			case 2:
				
					Globals.mCurrentPlayDirection = Globals.PlayDirection.Clockwise;
					
				break;
				
			case 3:
				
					Globals.mCurrentPlayDirection = distance <= 1 ? Globals.PlayDirection.Clockwise : Globals.PlayDirection.CounterClockwise;
					
				break;
			
			default:
				
					Globals.mCurrentPlayDirection = distance <= 2 ? Globals.PlayDirection.Clockwise : Globals.PlayDirection.CounterClockwise;
				
				break;
		}
		
		if (high != null)
		{
			ScrollingText3D st;
			
			if (EffectManager.GetAvailableScrollingText(out st))
			{
				Vector3 loc = high.m_Transform.position;
	            loc.z-= 5;
	            st.Color = Color.yellow;
	            st.ShowBouncingStatic("DEALER", loc, new Vector2(0, 0.015f), 0.2f);
			}
			
			Globals.mCurrentPlayerPosition = high.m_CardPosition;
		}
		// Each client reports completion for the players it owns. In round 1 the master's
		// DealingInvoked case waits for all of these reports.
		if (PhotonNetwork.inRoom)
		{
			foreach (Player p in Globals.mPlayers)
			{
				if (p.m_PhotonView.owner != null && p.m_PhotonView.owner.isLocal)
				{
					p.SendOperationStatus(Player.SyncOperations.LocalHiCardComplete, true);	
				}
			}
		}
		
		// Card Fanfare
		Invoke("ShowDealer", 1.5f);
	}
	
	/// <summary>
	/// Announces the dealer and direction, then sets DealingInvoked. Offline, DealCards follows
	/// after 3 seconds. Online, the master's FixedUpdate deals once every player is ready.
	/// </summary>
	public void ShowDealer()
	{
		EffectManager.HideActiveScrollingText();
		MessageBox.ShowMessage(IconFrame.GetScreenName(Globals.mCurrentPlayerPosition) + " Deals " + (Globals.mCurrentPlayDirection == Globals.PlayDirection.Clockwise ? "Clockwise" : "Counterclockwise"), 2.0f);
   		Globals.CurrentGameState = Globals.GameState.DealingInvoked;
		// single player doesnt require a wait, so go right into dealing cards
		if (!PhotonNetwork.inRoom)
		{
			Invoke("DealCards", 3.0f);
		}
	}
	
	/// <summary>
	/// Resets round state before the round number is shown. OpenDoors follows by name after 3
	/// seconds.
	/// </summary>
	public void ShowRound()
	{
		Globals.ResetRound();
		
		MessageBox.ShowMessage("ROUND " + Globals.mRound, 2.0f);

		// Open the doors to reveal that we are dealing
		
    	Invoke("OpenDoors", 3.0f);
	}
	
	/// <summary>
	/// The shuffle runs before the door animation is set, so the master's sync goes out as the
	/// doors open.
	/// </summary>
	public void OpenDoors()
	{
		ShuffleCards(NetworkMessageManager.SyncOperations.OpenDoorsShuffle);
    	DoorAnimater.mSelf.m_DoorAction = DoorAnimater.Action.OpenDoors;
	}
	
	public void CloseDoors()
	{
		DoorAnimater.mSelf.m_DoorAction = DoorAnimater.Action.CloseDoors;
	}
	
	
	/// <summary>
	/// Deals m_cardsPerPlayer cards to each seat in turn, then one card to the pile. Only the
	/// master or an offline game shuffles first. Other clients deal from the order already in
	/// mCards.
	/// </summary>
	public void DealCards()
	{
	
		if (PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom)
		{
			ShuffleCards(NetworkMessageManager.SyncOperations.DealCardShuffle);
		}
       
		Globals.CurrentGameState = Globals.GameState.Dealing;
		
		Globals.CardPosition playerPosition = Globals.mCurrentPlayerPosition;
		// Example: 5 cards and 4 seats give 20. With an empty mDealCardIdentities, list entries
		// 0–19 go to players and entry 20 goes to the pile. After that the list holds 21
		// identities and the remaining cards are skipped. Identities already in the list count
		// toward the 20.
		int totalCards = m_cardsPerPlayer * mTotalPlayersInRoom;
    	GameChatLog.AddLine(IconFrame.GetScreenName(playerPosition) + " deals " + Globals.mCurrentPlayDirection.ToString());
        
		// Clear all identities for each player for Dealing
		for (int i = 0; i < mTotalCardsInDeck; i ++)
		{
			// Order index of -1 excludes from being counted in active cards
			mCards[i].m_OrderIndex = -1;
			
			// reset position
			mCards[i].SetPosition(Globals.CardPosition.Deck, true);
		}	
		for (int i = 0; i <= mTotalCardsInDeck; i ++)
		{
			if (mDealCardIdentities.Count <= totalCards)
			{	
				mCards[i].m_IsDealCard = true;
				mDealCardIdentities.Add(mCards[i].m_Identity);
				
				// don't deal last card, just move it to the pile
				if (mDealCardIdentities.Count <= totalCards)
				{
					// Dealing starts with the seat after the dealer, in the current direction.
					playerPosition = GetNextPlayerInDirection(playerPosition);
					
					mCards[i].SetPosition(playerPosition);
				}
				else // move last card to pile
				{
					// first assign player card position so we know the starting player
					mCards[i].m_CardPosition = playerPosition;
					
					mCards[i].SetPosition(Globals.CardPosition.Pile);
				}
			}
		}
		
		
		// Update local player with records
		ProfileScreen.IncrementRecordsValue(Globals.CardPosition.Player_Bottom, ProfileScreen.ProfileFields.Cards_Dealt, m_cardsPerPlayer);
		
		SortAndReorderPositions();

		if (PhotonNetwork.inRoom)
		{
			foreach (Player p in Globals.mPlayers)
			{
				if (p.m_PhotonView.owner != null && p.m_PhotonView.owner.isLocal)
				{
					p.SendOperationStatus(Player.SyncOperations.LocalDealComplete, true);
					break;
				}
			}
		}	
	}
	
	/// <summary>
	/// Depends on the seat enum values running contiguously from Player_Left to Player_Bottom.
	/// Clockwise steps up and wraps from Bottom to Left; counterclockwise steps down and wraps from
	/// Left to Bottom. Empty seats are skipped, and the loop ends only on an occupied seat.
	/// </summary>
	Globals.CardPosition GetNextPlayerInDirection(Globals.CardPosition playerPosition)
	{
		// move to next player, skipping positions without a player
		do
		{
			if (Globals.mCurrentPlayDirection == Globals.PlayDirection.Clockwise)
			{
				if (playerPosition < Globals.CardPosition.Player_Bottom)
				{
					playerPosition = playerPosition + 1;
				}
				else
				{
					playerPosition = Globals.CardPosition.Player_Left;
				}
			}
			else
			{
				if (playerPosition > Globals.CardPosition.Player_Left)
				{
					playerPosition = playerPosition - 1;
				}
				else
				{
					playerPosition = Globals.CardPosition.Player_Bottom;
				}
			}
		} while(!Globals.GetPlayerExistsForPosition(playerPosition));
		
		
		return playerPosition;
	}
	
	/// <summary>
	/// Gives cardsToDeal cards from the top of the deck to one seat, each tagged with the penalty
	/// type. Records are updated first, and the award stats count only for the local seat. Each
	/// draw takes the deck card with the highest order index. With an empty deck a step draws
	/// nothing, yet the chat line still reports the full count. The renumbering at the end restores
	/// order indexes.
	/// </summary>
	public static void DealPenaltyCards(int cardsToDeal, Globals.CardPosition cardPosition, PlayingCard.PenaltyCardType penaltyType)
	{
		IconFrame.ClearProgressBlocks(cardPosition, true);
		
		ProfileScreen.IncrementRecordsValue(cardPosition, ProfileScreen.ProfileFields.Cards_Dealt, cardsToDeal);
		
		if (cardPosition == Globals.CardPosition.Player_Bottom)
		{
			Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Round] += cardsToDeal;
			Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Match] += cardsToDeal;
		}
		for (int i = 0; i < cardsToDeal; i ++)
		{
			
			PlayingCard card;
			
			GetTopDeckCard(out card);
			
			if (card != null)
			{
				mDealCardIdentities.Add(card.m_Identity);
				card.SetPosition(cardPosition);
				card.m_IsDealCard = true;
				
				card.m_PenaltyCardType = penaltyType;
			}
		}
		
		GameChatLog.AddLine(IconFrame.GetScreenName(cardPosition) + " draws " + cardsToDeal + " cards");
		
		
		SortAndReorderPositions();
	}
	
	/// <summary>
	/// Counts only cards with an order index above -1. Cards just reset by a deal are ignored until
	/// SortAndReorderPositions renumbers them.
	/// </summary>
	public static int CountCardsInPosition(Globals.CardPosition cardPosition)
	{
		int tally = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_OrderIndex > -1)
			{
				tally ++;
			}
		}	
		return tally;
	}
	
	/// <summary>
	/// Starts from Bottom's count and takes the smallest non-zero count among Left, Right and Top.
	/// For example, Bottom 5, Left 0, Right 3, Top 7 gives 3. When Bottom holds 0 cards, the result
	/// is 0.
	/// </summary>
	public static int GetLowestCardCountInAllPositions()
	{
		int[] counts = new int[4];
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_OrderIndex > -1)
			{
				switch (mCards[i].m_CardPosition)
				{
					case Globals.CardPosition.Player_Bottom:
						counts[0]++;
						break;
					case Globals.CardPosition.Player_Left:
						counts[1]++;
						break;
					case Globals.CardPosition.Player_Right:
						counts[2]++;
						break;
					case Globals.CardPosition.Player_Top:
						counts[3]++;
						break;
				}
			}
		}
		
		int lowestCount = counts[0];
		
		for (int i = 1; i < counts.Length; i ++)
		{
			if (counts[i] > 0 && counts[i] < lowestCount)
			{
				lowestCount = counts[i];
			}
		}
		
		return lowestCount;
	}
	
	
	/// <summary>
	/// The topmost pile card is the one with the highest order index. Returns false, with -1, when
	/// the pile is empty.
	/// </summary>
	public static bool GetTopPileCardIndex(out int cardIndex)
	{
		cardIndex = -1;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile)
			{
				if (cardIndex == -1 || mCards[i].m_OrderIndex > mCards[cardIndex].m_OrderIndex)
				{
					cardIndex = i;
				}
			}
		}
		
		return cardIndex > -1;
	}
	
	/// <summary>
	/// Applies the same rule to the deck but returns the card itself, or null when the deck is
	/// empty.
	/// </summary>
	public static void GetTopDeckCard(out PlayingCard card)
	{
		card = null;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Deck)
			{
				if (card == null || mCards[i].m_OrderIndex > card.m_OrderIndex)
				{
					card = mCards[i];
				}
			}
		}
	}
	
	public static bool GetTopDeckCardIndex(out int cardIndex)
	{
		cardIndex = -1;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Deck)
			{
				if (cardIndex == -1 || mCards[i].m_OrderIndex > mCards[cardIndex].m_OrderIndex)
				{
					cardIndex = i;
				}
			}
		}
		
		return cardIndex > -1;
	}
	
	/// <summary>
	/// True when no card in the same position has a higher order index. The ref card is never
	/// reassigned.
	/// </summary>
	public static bool IsTopmostCardInPosition(ref PlayingCard card)
	{
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == card.m_CardPosition && mCards[i].m_OrderIndex > card.m_OrderIndex)
			{
				return false;
			}
		}
		return true;
	}
	
	public static bool DoesPositionHavePlayableCard(Globals.CardPosition cardPosition)
	{
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].IsCardPlayable())
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Lays out one position's cards from their order indexes. Seat hands spread along an axis
	/// centred on the seat, while the deck and pile only stack in z. Example for Player_Bottom with
	/// 10 counted cards: spacing is 0.25 and the offset 1.25, so order 0 sits 1.25 left of centre
	/// and order 9 sits 1.0 right of it. z is the centre plus (10 − order) × 0.1.
	/// </summary>
	public static void SortCards(Globals.CardPosition cardPosition)
	{
		float zOffset = 0.1f;
		float angleOffset = 0.0f;
		int cardsInPosition = CountCardsInPosition(cardPosition);
		
		// The hand fans while the local player holds the mouse button during their own turn in
		// play, has a playable card, and no dialog is open. During that time the icon frames are
		// pushed back in z.
		bool fan = Globals.CurrentGameState == Globals.GameState.Playing && Globals.mCurrentPlayerPosition == Globals.CardPosition.Player_Bottom && UnityEngine.Input.GetMouseButton(0) == true
						&& !LastCardDialog.mSelf.m_IsVisible
						&& !SuitChooseDialog.mSelf.m_IsVisible
						&& DoesPositionHavePlayableCard(Globals.CardPosition.Player_Bottom);
		
		if (fan)
		{
			IconFrame.SetZPosition(Globals.CardPosition.Player_Bottom, 250);
			IconFrame.SetZPosition(Globals.CardPosition.Player_Left, 250);
		}
		else
		{
			IconFrame.ResetPosition(Globals.CardPosition.Player_Bottom);
			IconFrame.ResetPosition(Globals.CardPosition.Player_Left);
		}
		
		if (cardsInPosition > 1)
		{
			angleOffset = cardsInPosition * 0.5f;
		}
		
		float cardSpacing = 0.1f;
		// The bottom hand tightens as it grows: spacing is 0.25 below 15 cards, 0.2 from 15, and
		// 0.15 from 25.
		if (cardPosition == Globals.CardPosition.Player_Bottom)
		{
			cardSpacing = 0.25f;
			// make spread closer for larger collections
			if (cardsInPosition >= 15) 
			{
				cardSpacing =  0.2f;
			}
			if (cardsInPosition >= 25) 
			{
				cardSpacing =  0.15f;
			}
		}
		float fromCenter = 0;
		float offsetFromCenter = cardsInPosition > 1 ? cardsInPosition * cardSpacing * 0.5f : 0;
		Vector3 cardCenter = Globals.GetCardCenterPosition(cardPosition);
		
		
		switch(cardPosition)
		{
		case Globals.CardPosition.Player_Left:
			fromCenter = cardCenter.y;
			fromCenter += offsetFromCenter;
			break;
		case Globals.CardPosition.Player_Right:
			fromCenter = cardCenter.y;
			fromCenter -= offsetFromCenter;
			break;
		case Globals.CardPosition.Player_Top:
			fromCenter = cardCenter.x;
			fromCenter += offsetFromCenter;
			break;
		case Globals.CardPosition.Player_Bottom:
			fromCenter = cardCenter.x;
			fromCenter -= offsetFromCenter;
			break;
		}
		
		for (int i = 0; i < mTotalCardsInDeck; i ++)
		{
			// Cards that are queued to move or frozen keep their transform, so an animation in
			// progress is not overwritten.
			if (mCards[i].m_CardPosition == cardPosition && !mCards[i].m_AwaitingMove && !mCards[i].m_FreezePositionUntilMoved)
			{
				Vector3 newPos = mCards[i].m_Transform.position;
				
				switch (mCards[i].m_CardPosition)
				{
					case Globals.CardPosition.Deck:
					case Globals.CardPosition.Pile:
						
						newPos.z = cardCenter.z + ((cardsInPosition - mCards[i].m_OrderIndex) * zOffset);
						
						mCards[i].m_Transform.position = newPos;
						
						// deck and pile are done
						break;
					default:
						
						newPos.z = cardCenter.z + ((cardsInPosition - mCards[i].m_OrderIndex) * zOffset);
					
						if (mCards[i].m_CardPosition == cardPosition)
						{
							switch (mCards[i].m_CardPosition)
							{
								case Globals.CardPosition.Player_Left:
									newPos.y = fromCenter - (cardSpacing * mCards[i].m_OrderIndex);
									newPos.x = cardCenter.x;
								break;
								case Globals.CardPosition.Player_Right:
									newPos.y = fromCenter + (cardSpacing * mCards[i].m_OrderIndex);
									newPos.x = cardCenter.x;
								break;
								case Globals.CardPosition.Player_Top:
									newPos.x = fromCenter - (cardSpacing * mCards[i].m_OrderIndex);
									newPos.y = cardCenter.y;
								break;
								case Globals.CardPosition.Player_Bottom:
									newPos.x = fromCenter + (cardSpacing * mCards[i].m_OrderIndex);
									newPos.y = cardCenter.y;
								break;
							}
							
							if (mCards[i].m_CardPosition == Globals.CardPosition.Player_Bottom)
							{
								mCards[i].FaceUp = true;
							}
							
							// The selected bottom card is skipped, so it keeps its own position
							// and rotation.
							if (mCards[i].m_CardPosition != Globals.CardPosition.Player_Bottom || Globals.mSelectedCard == null || Globals.mSelectedCard != mCards[i])
							{
								if (!mCards[i].m_AwaitingMove || mCards[i].m_CardIsMoving)
								{
									Quaternion newRot = Globals.GetCardCenterRotation(mCards[i].m_CardPosition);
									float perCards = 0.05f;
									
									// this set needs to be reversed for the left position
									if (cardPosition == Globals.CardPosition.Player_Left)
									{
										perCards *= -1.0f;
									}
									// The tilt shifts the quaternion's z component by the order
									// index minus half the count. With 10 cards angleOffset is 5,
									// so order 0 gets +0.25 and order 9 gets −0.2. The left seat
									// reverses the sign.
									newRot.z -= (mCards[i].m_OrderIndex - (int)angleOffset) * perCards;
									
									// While the hand is fanned, bottom cards lie unrotated.
									if (fan && mCards[i].m_CardPosition == Globals.CardPosition.Player_Bottom)
									{
										mCards[i].m_Transform.rotation = Quaternion.identity;
									}
									else
									{
										mCards[i].m_Transform.rotation = newRot;
									}
									mCards[i].m_Transform.position = newPos;
								}
							}
						}
						break;
				}
			}
		}
	}
	
	public static bool HasAnyPlayableCards(Globals.CardPosition cardPosition)
	{
		int bestPlayableCard = 0;
		return GetBestPlayableCardIndex(cardPosition, out bestPlayableCard);
	}
	
	/// <summary>
	/// AI card choice. First, when the lowest counted hand holds two cards or fewer, or in
	/// Elimination, it looks for a playable Joker, then a Two, then a Seven. Each lookup overwrites
	/// cardIndex, so a failed one leaves -1. Next it prefers a playable Four of the chosen card's
	/// suit, or any Four when the choice is a Joker. With nothing chosen, it takes a Four whose
	/// suit has another playable card. Otherwise it plays the card with the most GetCardPoints.
	/// </summary>
	static public bool GetBestPlayableCardIndex(Globals.CardPosition cardPosition, out int cardIndex)
	{
		cardIndex = -1;
		
		if ((GetLowestCardCountInAllPositions() <= 2 || ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
			&& !GetPlayableCardIndexForRank(cardPosition, PlayingCard.Rank.Joker, out cardIndex) 
			&& !GetPlayableCardIndexForRank(cardPosition, PlayingCard.Rank.Two, out cardIndex))
		{
			GetPlayableCardIndexForRank(cardPosition, PlayingCard.Rank.Seven, out cardIndex);
		}
		
		// try for 4 to use it now if possible
        if (CountPlayableCardsInPositionForRank(cardPosition, PlayingCard.Rank.Four) > 0)
        {
			if (cardIndex != -1)
			{
				int four;
                    	
				if (mCards[cardIndex].m_rank == PlayingCard.Rank.Joker)
				{
					GetPlayableCardIndexForRank(cardPosition, PlayingCard.Rank.Four, out four);
				}
				else
				{
					GetPlayableCardIndexForRankAndSuit(cardPosition, PlayingCard.Rank.Four, mCards[cardIndex].m_suit, out four);
				}
                    			
				if (four != -1)
				{
					cardIndex = four;
				}
			}
			else
			{
				PlayingCard[] cards = null;
					
				// skip this step if we can find a suit that matches
				if (GetAllPlayableCardForRank(cardPosition, PlayingCard.Rank.Four, out cards))
				{
					PlayingCard bestPlay = null;
                                
					for (int i = 0; i < cards.Length; i ++)
					{
						// The count includes the Four itself, so more than 1 means at least one
						// other playable card of that suit.
						if (CountPlayableCardsInPositionForSuit(cardPosition, cards[i].m_suit) > 1)
						{
							bestPlay = cards[i];
							break;
						}
					}
                            
					if (bestPlay != null)
					{
						// Maps the chosen card back to its list index by identity, because the
						// array holds cards rather than indexes.
						for (int i = 0; i < mTotalCardsInDeck; i++)
						{
							if (mCards[i].m_Identity == bestPlay.m_Identity)
							{
								cardIndex = i;
							}
						}
					}
				}
			}
		}
		
		// play highest card
        if (cardIndex == -1)
        {
            // The fallback considers every playable card at the seat; the first card with the
            // highest points is kept.
            for (int i = 0; i < mTotalCardsInDeck; i++)
            {
                if (mCards[i].m_CardPosition == cardPosition && mCards[i].IsCardPlayable())
                {
                    if (cardIndex == -1 || mCards[i].GetCardPoints() > mCards[cardIndex].GetCardPoints())
                    {
                        cardIndex = i;
                    }
                }
            }
        }
		
		return cardIndex > -1;
    }
	
	/// <summary>
	/// Matches on identity only; no position or playability test is made.
	/// </summary>
	static public bool GetPlayableCardIndexForIdentity(int identity, out int cardIndex)
	{
		cardIndex = -1;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_Identity == identity)
			{
				cardIndex = i;
				return true;
			}
		}
		return false;
	}
	
	static public bool GetPlayableCardIndexForRank(Globals.CardPosition cardPosition, PlayingCard.Rank rank, out int cardIndex)
	{
		cardIndex = -1;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_rank == rank && mCards[i].IsCardPlayable())
			{
				cardIndex = i;
				break;
			}
		}
		return cardIndex > -1;
	}
	
	/// <summary>
	/// When nothing matches, cards is an empty array rather than null.
	/// </summary>
	static public bool GetAllPlayableCardForRank(Globals.CardPosition cardPosition, PlayingCard.Rank rank, out PlayingCard[] cards)
	{
		List<PlayingCard> foundCards = new List<PlayingCard>();
		
		cards = null;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_rank == rank && mCards[i].IsCardPlayable())
			{
				foundCards.Add(mCards[i]);
			}
		}
		
		cards = foundCards.ToArray();
		
		return foundCards.Count > 0;
	}
	
	static public bool GetPlayableCardIndexForRankAndSuit(Globals.CardPosition cardPosition, PlayingCard.Rank rank, PlayingCard.Suit suit, out int cardIndex)
	{
		cardIndex = -1;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_rank == rank && mCards[i].m_suit == suit && mCards[i].IsCardPlayable())
			{
				cardIndex = i;
				break;
			}
		}
		return cardIndex > -1;
	}
	
	
	static public int CountCardsInPositionForRank(Globals.CardPosition cardPosition, PlayingCard.Rank rank)
	{
		int qty = 0;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_rank == rank)
			{
				qty ++;
			}
		}
		return qty;
	}
	
	static public int CountCardsInPositionForSuit(Globals.CardPosition cardPosition, PlayingCard.Suit suit)
	{
		int qty = 0;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_suit == suit)
			{
				qty ++;
			}
		}
		return qty;
	}
	
	static public int CountPlayableCardsInPositionForRank(Globals.CardPosition cardPosition, PlayingCard.Rank rank)
	{
		int qty = 0;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_rank == rank && mCards[i].IsCardPlayable())
			{
				qty ++;
			}
		}
		return qty;
	}
	
	static public int CountPlayableCardsInPositionForSuit(Globals.CardPosition cardPosition, PlayingCard.Suit suit)
	{
		int qty = 0;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == cardPosition && mCards[i].m_suit == suit && mCards[i].IsCardPlayable())
			{
				qty ++;
			}
		}
		return qty;
	}
	
	/// <summary>
	/// These helpers count active pile cards by rank, using the m_IsActive flag; the Deactivate
	/// methods below clear that flag.
	/// </summary>
	public static int CountActiveTwos()
	{
		int counter = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile
				&& mCards[i].m_rank == PlayingCard.Rank.Two && mCards[i].m_IsActive)
			{
				counter ++;
			}
		}
		return counter;
	}
	public static int CountActiveJokers()
	{
		int counter = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile
				&& mCards[i].m_rank == PlayingCard.Rank.Joker && mCards[i].m_IsActive)
			{
				counter ++;
			}
		}
		return counter;
	}
	
	
	public static void DeactivateActiveTwos()
	{
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile
				&& mCards[i].m_rank == PlayingCard.Rank.Two && mCards[i].m_IsActive)
			{
				mCards[i].m_IsActive = false;
			}
		}
	}
	
	public static int CountActiveFours()
	{
		int counter = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile
				&& mCards[i].m_rank == PlayingCard.Rank.Four && mCards[i].m_IsActive)
			{
				counter ++;
			}
		}
		return counter;
	}
	
	/// <summary>
	/// Counts only the active Fours that were played from the given seat, using each card's
	/// m_LastPosition.
	/// </summary>
	public static int CountActiveFoursForLastPosition(Globals.CardPosition lastPosition)
	{
		int counter = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile
				&& mCards[i].m_LastPosition == lastPosition 
				&& mCards[i].m_rank == PlayingCard.Rank.Four && mCards[i].m_IsActive)
			{
				counter ++;
			}
		}
		return counter;
	}
	
	public static void DeactivateActiveFours()
	{
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile
				&& mCards[i].m_rank == PlayingCard.Rank.Four && mCards[i].m_IsActive)
			{
				mCards[i].m_IsActive = false;
			}
		}
	}
	
	public static void DeactivateAllPileCards()
	{
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile && mCards[i].m_IsActive)
			{
				mCards[i].m_IsActive = false;
			}
		}
	}
	
	public static int CountActivePileCards()
	{
		int counter = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile && mCards[i].m_IsActive)
			{
				counter ++;
			}
		}
		return counter;
	}
	
	public static int CountActivePileCardsForPreviousPosition(Globals.CardPosition previousPosition)
	{
		int counter = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile && mCards[i].m_LastPosition == previousPosition && mCards[i].m_IsActive)
			{
				counter ++;
			}
		}
		return counter;
	}
	
	
	/// <summary>
	/// Counts queued moves across all cards. Dealing, the tally and the pile reshuffle wait for
	/// this to reach 0.
	/// </summary>
	public static int CountCardsAwaitingMove()
	{
		int counter = 0;
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_AwaitingMove)
			{
				counter ++;
			}
		}
		
		return counter;
	}
	
	public static int CountCardsMoving()
	{
		int counter = 0;
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardIsMoving)
			{
				counter ++;
			}
		}
		return counter;
	}
	
	public static bool IsAnyActiveTwosAndFours()
	{
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			if (mCards[i].m_CardPosition == Globals.CardPosition.Pile && mCards[i].m_IsActive && (mCards[i].m_rank == PlayingCard.Rank.Two || mCards[i].m_rank == PlayingCard.Rank.Four))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static bool IsGameOver()
	{
		Globals.CardPosition onlyUse;
		return IsGameOver(out onlyUse, false);
		
	}
	
	/// <summary>
	/// There is no winner while any Two or Four is active on the pile. Otherwise card counts are
	/// tallied for the four seats. A joker flag with the current player's hand empty makes that
	/// player win outright.
	/// </summary>
	public static bool IsGameOver(out Globals.CardPosition winnerPosition, bool bIsCurrentDeckCardAJoker)
	{
		winnerPosition = Globals.CardPosition.None;

		if (IsAnyActiveTwosAndFours())
		{
			return false;
		}
		
		for (int index = 0; index < playerCardCounts.Length; index ++)
		{
			playerCardCounts[index] = 0;
		}
		
		for (int i = 0; i < mTotalCardsInDeck; i++)
		{
			switch (mCards[i].m_CardPosition)
			{
				case Globals.CardPosition.Player_Left:
				case Globals.CardPosition.Player_Top:
				case Globals.CardPosition.Player_Right:
				case Globals.CardPosition.Player_Bottom:
					playerCardCounts[(int)mCards[i].m_CardPosition]++;
					break;
			}
		}
		
		int lowestCardCount = playerCardCounts[0];
		
		for (int index = 0; index < playerCardCounts.Length; index ++)
		{
			if (lowestCardCount > playerCardCounts[index])
			{
				lowestCardCount = playerCardCounts[index];
			}
		}
		
		// Seats with no player also count 0 here.
		if (lowestCardCount <= 0)
		{
			// Look at positions in reverse play order starting from the current player
			Globals.CardPosition winnerOpponent = Globals.mCurrentPlayerPosition;
			// The walk runs against the play direction, starting from the current player. Later
			// matches overwrite earlier ones, so the current player's own empty hand wins only if
			// no other seat visited is empty.
			Globals.PlayDirection requiredOpponentDirection = Globals.mCurrentPlayDirection == Globals.PlayDirection.Clockwise ? Globals.PlayDirection.CounterClockwise : Globals.PlayDirection.Clockwise;
			
			do
			{
				if (playerCardCounts[(int)winnerOpponent] <= 0)
				{
					winnerPosition = winnerOpponent;
				}
				winnerOpponent = Globals.GetNextPlayerPosition(1, requiredOpponentDirection, winnerOpponent);
			}
			while (winnerOpponent != Globals.mCurrentPlayerPosition);
		}
		
		if (bIsCurrentDeckCardAJoker && playerCardCounts[(int)Globals.mCurrentPlayerPosition] == 0)
		{
			winnerPosition = Globals.mCurrentPlayerPosition;			
			return true;
		}
		else if (winnerPosition == Globals.CardPosition.None && ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
		{
			// Elimination with no winner yet. With two players left, a joker flag gives the
			// current player the win. With one left, that player wins by default. With none left,
			// it returns true with no winner.
			int totalPlayersInMatch = 0;
			for (int i = 0; i < Globals.mPlayers.Length; i ++)
			{
				if (!Globals.mPlayers[i].m_Eliminated)
				{
					totalPlayersInMatch ++;
				}
			}
			
			switch (totalPlayersInMatch)
			{
				case 2:
					
					if (bIsCurrentDeckCardAJoker)
					{
						winnerPosition = Globals.mCurrentPlayerPosition;
					}
					
					break;
					
				case 1:
					
					for (int i = 0; i < Globals.mPlayers.Length; i ++)
					{
						if (!Globals.mPlayers[i].m_Eliminated)
						{
							winnerPosition = Globals.mPlayers[i].m_CardPosition;
						}
					}
					
					break;
					
				default:
					
					if (totalPlayersInMatch <= 0)
					{
						winnerPosition = Globals.CardPosition.None; // single player ends game here
						return true;
					}
					
					break;
			}
		}
		
		return winnerPosition != Globals.CardPosition.None;
	}	
	
	/// <summary>
	/// m_CardHintBox is looked up in Start and may be absent, so the call is guarded.
	/// </summary>
	public void ToggleCardHintBox(bool Show)
	{
		if (m_CardHintBox != null)
		{
			m_CardHintBox.ToggleEnabled(Show);
		}
	}

}
