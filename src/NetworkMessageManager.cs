using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Queues outgoing match messages and sends them one at a time.
/// </summary>
public class NetworkMessageManager : MonoBehaviour
{
	/// <summary>
	/// One flag per SyncOperations value. The array is sized from the enum, so a new value gets its
	/// own flag.
	/// </summary>
	private bool[] m_SyncOperations = new bool[Enum.GetValues(typeof(SyncOperations)).Length];
	public enum SyncOperations
	{
		OpenDoorsShuffle,
		HiCardShuffle,
		DealCardShuffle,
		PileShuffle,
		SyncNewPlayer,
	}
	
	List<NetworkMessage> m_NetworkMessages = new List<NetworkMessage>();

	private PhotonView			m_PhotonView = null;

	public static bool			mPlayerJoiningRoom = false;

	void Awake()
	{
		// The last instance to wake becomes mSelf.
		mSelf = this;

		m_PhotonView = GetComponent<PhotonView>();
	}
	
	public static NetworkMessageManager mSelf = null;

	public string	m_LastMessageSent = string.Empty;
	public string	m_LastMessageCompleted = string.Empty;
	
	void OnDestroy()
	{
		mSelf = null;
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		ProcessQueue();
	}

	/// <summary>
	/// The head message is sent once, then held until it reports completion. Everything behind it
	/// waits.
	/// </summary>
	void ProcessQueue()
	{
		if(m_NetworkMessages.Count > 0)
		{
			if(!m_NetworkMessages[0].Sent)
			{
				m_NetworkMessages[0].Send(m_PhotonView);
				m_LastMessageSent = m_NetworkMessages[0].Identity + " - " + m_NetworkMessages[0].MsgOperation;
			}
			else if(m_NetworkMessages[0].IsCompleted)
			{
				m_LastMessageCompleted = m_NetworkMessages[0].Identity + " - " + m_NetworkMessages[0].MsgOperation;
				if(m_NetworkMessages[0].MsgOperation == NetworkMessage.Operation.FullGameSync)
				{
					// A full sync that completes ends the joining state set when the player
					// connected.
					mPlayerJoiningRoom = false;
				}

				m_NetworkMessages.RemoveAt(0);
			}
		}
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
	}

	public void OnJoinedRoom()
	{
		// Get the rooms current settings and applies them to this device
		RoomLobby.InitFromProperties();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Causes a disconnect in a match
		if(pauseStatus)
		{
			GamePlayScreen.ExitToMenu();
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		GameChatLog.AddLine(newPlayer.name + " has joined the match");

		// Transfer the first open AI's control to the newly connected player
		bool tConnectedPlayerOwnsAI = false;
		// A newcomer who already owns a Player is not given a second one.
		foreach(Player tPlayer in Globals.mPlayers)
		{
			if(tPlayer.m_PhotonView.owner != null && tPlayer.m_PhotonView.owner.ID == newPlayer.ID)
			{
				// This player already owns an AI, don't transfer control to them
				tConnectedPlayerOwnsAI = true;
				break;
			}
		}

		if(!tConnectedPlayerOwnsAI)
		{
			foreach(Player tPlayer in Globals.mPlayers)
			{
				// The newcomer takes the first AI seat found.
				if(tPlayer.IsPlayerAI() == true)
				{
					// According to the photon documentation, you cannot transfer control to inactive objects, to we will instead replace dormant AIs when players return
					tPlayer.m_PhotonView.TransferOwnership(newPlayer);
					tPlayer.m_IsAI = false;

					tPlayer.ApplyScreenName();

					break;
				}
			}
		}

		mPlayerJoiningRoom = true;

		// Fully sync the game, cards, players, last card status, everything
		SendFullGameSync(newPlayer.ID);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		GameChatLog.AddLine(otherPlayer.name + " has left the match");

		if(Globals.mPlayers != null)
		{
			for(int i = 0; i < Globals.mPlayers.Length; i++)
			{
				// A player has left the room, find them and transfer control to the masterClient
				// Compare actual names. If we reconnected and lost our PhotonID, we still need to transfer if both players have the same name.
				if(IconFrame.GetScreenName(Globals.mPlayers[i].m_CardPosition) == otherPlayer.name)
				{
					// The master client takes the seat over as an AI, and it gets a free CPU name.
					Globals.mPlayers[i].m_PhotonView.TransferOwnership(PhotonNetwork.masterClient.ID);
					Globals.mPlayers[i].m_IsAI = true;
					Globals.mPlayers[i].SendPlayerIsAI();

					// Replace their screen name with an AI name
					IconFrame.SetScreenName(Globals.mPlayers[i].m_CardPosition, IconFrame.GetNextAvailableCPUName());
					break;
				}
			}
		}
	}

	public void SendNetworkMessageConfirmation(int messageIdentity)
	{
		if(!PhotonNetwork.inRoom)
			return;

		// Confirmations go only to the master client, whose queue counts them.
		m_PhotonView.RPC("ReceiveNetworkMessageConfirmation", PhotonTargets.MasterClient, messageIdentity);
	}

	[PunRPC]
	private void ReceiveNetworkMessageConfirmation(int messageIdentity)
	{
		for(int i = 0; i < m_NetworkMessages.Count; i++)
		{
			// An unknown identity is ignored. Only the first matching message is counted.
			if(m_NetworkMessages[i].Identity == messageIdentity)
			{
				m_NetworkMessages[i].IncrementClientResponded();
				break;
			}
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

	public void SendSyncCards(SyncOperations operation)
	{
		// OpenDoorsShuffle is never sent. Every other operation, including SyncNewPlayer, falls
		// through to the send.
		switch(operation)
		{
			case SyncOperations.PileShuffle:
			case SyncOperations.HiCardShuffle:
			case SyncOperations.DealCardShuffle:

				break;
			case SyncOperations.OpenDoorsShuffle:
				return;
		}

		if(!PhotonNetwork.inRoom)
			return;

		m_NetworkMessages.Add(new NetworkMessage(NetworkMessage.Operation.SyncCards, PhotonTargets.Others, Deck.mSelf.DeckIdentities(), (int)operation));
	}

	[PunRPC]
	public void SyncCards(int messageID, string cardList, int operation)
	{
		// A messageID of 0 marks a local replay from FullGameSync, and no confirmation is sent for
		// it.
		if(messageID > 0 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// Send a confirmation for the masterclient, letting it know we got it
			SendNetworkMessageConfirmation(messageID);
		}

		// Create a copy of the cards
		PlayingCard[] tDeckCopy = Deck.mCards.ToArray();
		Deck.mCards.Clear();

		// Splits the cards into unique sections
		string[] tCards = cardList.Split(new Char[] { '|' });

		for(int i = 0; i < tCards.Length; i++)
		{
			if(tCards[i] != string.Empty)
			{
				// Each unique section gets split into one unique identifier and the rest of the info (number, suit, destination, position, order)
				string[] tCardInfo = tCards[i].Split(new Char[] { ',' });
					
				for(int j = 0; j < tDeckCopy.Length; j++)
				{
                    // The first field is the card identity, compared as text.
                    if(tDeckCopy[j].m_Identity.ToString() == tCardInfo[0])
                    { 
                        // Assign the card it's new values and add it to the deck for processing
                        tDeckCopy[j].ApplySyncData(tCardInfo);
                        Deck.mCards.Add(tDeckCopy[j]);
                        break;
                    }
                }
			}
		}

		// Put all our sorted cards in their proper place
		for(int i = 0; i < Deck.mCards.Count; i++)
		{
			Deck.mCards[i].m_Transform.position = Deck.mCards[i].GetAdjustedPosition();
		}

		switch((SyncOperations)(operation))
        {
            case SyncOperations.HiCardShuffle:

                Deck.mSelf.DealHiCard();
                break;

            case SyncOperations.DealCardShuffle:

                Deck.mSelf.DealCards();
                break;

			case SyncOperations.OpenDoorsShuffle:

				break;

            case SyncOperations.PileShuffle:

                foreach (Player tPlayer in Globals.mPlayers)
                {
                    // Mark all the players as not waiting for the pile shuffle and send a confirmation for the waiting player...
                    tPlayer.SetOperationStatus(Player.SyncOperations.WaitingforPileShuffle, false);

					// Only the owner of the player announces the status to the others.
					if(tPlayer.m_PhotonView.owner != null && tPlayer.m_PhotonView.owner.isLocal)
                    {
                        tPlayer.SendOperationStatus(Player.SyncOperations.WaitingforPileShuffle, false);
                    }
                }

                break;

            case SyncOperations.SyncNewPlayer:

                break;
        }
	}

	public void SendFullGameSync(int playerID)
	{
		if(!PhotonNetwork.inRoom)
			return;

		// Let all the players know this player is now syncronizing
		foreach(Player tPlayer in Globals.mPlayers)
		{
			// Marks the joiner's seat as synchronizing. The joining client clears the mark at the
			// end of FullGameSync.
			if(tPlayer.m_PhotonView.owner != null && tPlayer.m_PhotonView.owner.ID == playerID)
			{
				tPlayer.SetOperationStatus(Player.SyncOperations.SynchronizingPlayer, true);
			}
		}

		m_NetworkMessages.Add(new NetworkMessage(NetworkMessage.Operation.FullGameSync, PhotonTargets.Others, playerID, Deck.mSelf.DeckIdentities(), Player.GetSyncDataForAllPlayers(), (int)Globals.mCurrentPlayerPosition, (int)Globals.mCurrentPlayDirection, Globals.mRound, (int)Globals.CurrentGameState));
	}

	[PunRPC]
	private void FullGameSync(int messageID, int playerID, string cardList, string playerList, int currentPositionMaster, int playDirection, int round, int gameState)
	{
		if(messageID > 0 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// Send a confirmation for the masterclient, letting it know we got it
			SendNetworkMessageConfirmation(messageID);
		}

		// This will receive the message even if it is not the intended receiver
		if(PhotonNetwork.player.ID == playerID)
		{
			// This client is joining late, so let's get them caught up
			Globals.ResetMatch();

			// Resetting first lets the master's state below overwrite a fresh match.
			Globals.CurrentGameState = (Globals.GameState)gameState;

			// Apply the masterclients player data (Identities, Names, Scores, Positions)
			Player.ApplySyncDataForAllPlayers(playerList);

			// Local positions are assigned before the current position is translated below.
			Player.AssignLocalPositionForPlayer_RemoteClient();
			
			Deck.mSelf.m_CardPositionsHaveBeenAssigned = true;
			Globals.mCurrentPlayDirection = (Globals.PlayDirection)playDirection;
			Globals.mRound = round;

			Deck.mSelf.m_MatchStarted = true;

			// Since the masterclient knows the playerPosition based on itself being position 1, we need to translate it down to our own position
			Globals.mCurrentPlayerPosition = Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)currentPositionMaster);

			// States with cards in play replay the card sync locally with messageID 0. This
			// redeals the hi card or the hand where the state calls for it.
			switch(Globals.CurrentGameState)
			{
				case Globals.GameState.Pregame:
				{
					// Let the virtual world know it's time to card
					Deck.mSelf.ShowRound();
					break;
				}
				case Globals.GameState.ReadyToHiCard:
				{
					// Let the virtual world know it's time to card
					DoorAnimater.mSelf.ForceDoorState(DoorAnimater.DoorState.Opened);
					break;
				}
				case Globals.GameState.HiCardInvoked:
				{
					DoorAnimater.mSelf.ForceDoorState(DoorAnimater.DoorState.Opened);
					SyncCards(0, cardList, (int)SyncOperations.HiCardShuffle);

					break;
				}
				case Globals.GameState.HiCarding:
				{
					// Let the virtual world know it's time to card
					DoorAnimater.mSelf.ForceDoorState(DoorAnimater.DoorState.Opened);
					break;
				}
				case Globals.GameState.DealingInvoked:
				{
					Player.SetOperationStatusAllPlayers(Player.SyncOperations.LocalHiCardComplete, true);
					DoorAnimater.mSelf.ForceDoorState(DoorAnimater.DoorState.Opened);
					SyncCards(0, cardList, (int)SyncOperations.DealCardShuffle);

					break;
				}
				case Globals.GameState.Dealing:
				{
					Player.SetOperationStatusAllPlayers(Player.SyncOperations.LocalHiCardComplete, true);
					DoorAnimater.mSelf.ForceDoorState(DoorAnimater.DoorState.Opened);
					break;
				}
				case Globals.GameState.Playing:
				{
					Player.SetOperationStatusAllPlayers(Player.SyncOperations.LocalHiCardComplete, true);
					Player.SetOperationStatusAllPlayers(Player.SyncOperations.LocalDealComplete, true);
					DoorAnimater.mSelf.ForceDoorState(DoorAnimater.DoorState.Opened);
					SyncCards(0, cardList, (int)SyncOperations.SyncNewPlayer);
					break;
				}
				default:
				{
					DoorAnimater.mSelf.ForceDoorState(DoorAnimater.DoorState.Closed);
					break;
				}
			}

			// Let all the players know they are done syncing
			foreach(Player tPlayer in Globals.mPlayers)
			{
				if(tPlayer.m_PhotonView.owner != null && tPlayer.m_PhotonView.owner.ID == playerID)
				{
					tPlayer.SendOperationStatus(Player.SyncOperations.SynchronizingPlayer, false);
				}
			}
		}
	}

	public void SendSyncLastCardPattern()
	{
		if(!PhotonNetwork.inRoom)
			return;
		
		m_NetworkMessages.Add(new NetworkMessage(NetworkMessage.Operation.SyncLastCardPattern, PhotonTargets.Others, LastCardDialog.mSelf.GetButtonPatternColorString()));
	}

	[PunRPC]
	public void SyncLastCardPattern(int messageID, string patternIDs)
	{
		if(messageID > 0 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// Send a confirmation for the masterclient, letting it know we got it
			SendNetworkMessageConfirmation(messageID);
		}
		
		LastCardDialog.mSelf.ApplyPatternFromString(patternIDs);
		LastCardDialog.mSelf.ShowPattern(true);
	}

	public void SendSyncLastCardWinner()
	{
		if(!PhotonNetwork.inRoom)
			return;

		m_NetworkMessages.Add(new NetworkMessage(NetworkMessage.Operation.SyncLastCardWinner, PhotonTargets.Others, LastCardDialog.GetWinnerPositionID()));
	}

	[PunRPC]
	public void SyncLastCardWinner(int messageID, int lastCardWinnerMasterPosition)
	{
		if(messageID > 0 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// Send a confirmation for the masterclient, letting it know we got it
			SendNetworkMessageConfirmation(messageID);
		}

		LastCardDialog.ApplyWinnerFromPosition(lastCardWinnerMasterPosition);
		LastCardDialog.mSelf.ProcessWinner(true);
	}

	// Sent to the masterclient to alleviate synchornization concerns, which then broadcasts down to the clients
	public void SendCardPlayAttemptedToMaster(int cardIdentity, Globals.CardPosition clickedByPosition)
	{
		if(!PhotonNetwork.inRoom)
			return;

		// Positions travel in the master's frame, and each receiver translates them to its own.
		m_PhotonView.RPC("ReceiveCardPlayAttempted", PhotonTargets.MasterClient, cardIdentity, (int)Player.TranslateLocalPositionToRemotePosition(clickedByPosition));
	}

	// Called only by masterclient to alleviate synchornization concerns, which then broadcasts down to the clients
	[PunRPC]
	private void ReceiveCardPlayAttempted(int cardIdentity, int masterPosition)
	{
		int tPlayableCardIndex = 0;
		if(Deck.GetPlayableCardIndexForIdentity(cardIdentity, out tPlayableCardIndex))
		{
			// Handle the card click for the masterClient, translating down the masterClients suggested card position to this clients
			Deck.mCards[tPlayableCardIndex].HandleCardClicked(false, Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)(masterPosition)));
		}
	}

	// Sent by masterClient to all other devices after an operation has been cleared on the masterClient
	public void SendCardPlayed(int cardIdentity, Globals.CardPosition clickedByPosition)
	{
		if(!PhotonNetwork.inRoom)
			return;

		// Sent to All, so the master applies the play through the same RPC as everyone else.
		m_NetworkMessages.Add(new NetworkMessage(NetworkMessage.Operation.CardPlayed, PhotonTargets.All, cardIdentity, (int)Player.TranslateLocalPositionToRemotePosition(clickedByPosition)));
	}

	// Called by all devices to apply a valid card being played (by the masterClient)
	[PunRPC]
	private void CardPlayed(int messageID, int cardIdentity, int masterPosition)
	{
		if(messageID > 0 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// Send a confirmation for the masterclient, letting it know we got it
			SendNetworkMessageConfirmation(messageID);
		}

		int tPlayableCardIndex = 0;
		if(Deck.GetPlayableCardIndexForIdentity(cardIdentity, out tPlayableCardIndex))
		{
			// Handle the card click for the masterClient, translating down the masterClients suggested card position to this clients
			Deck.mCards[tPlayableCardIndex].HandleCardClicked(true, Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)(masterPosition)));
		}
	}
	
	// Sent by a clients AI to all devices
	public void SendCardPlayedAI(int cardIdentity, Globals.CardPosition clickedByPosition)
	{
		if(!PhotonNetwork.inRoom)
			return;

		// AI plays carry no position.
		m_NetworkMessages.Add(new NetworkMessage(NetworkMessage.Operation.CardPlayedAI, PhotonTargets.All, cardIdentity));
	}

	[PunRPC]
	private void CardPlayedAI(int messageID, int cardIdentity)
	{
		if(messageID > 0 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// Send a confirmation for the masterclient, letting it know we got it
			SendNetworkMessageConfirmation(messageID);
		}

		int tPlayableCardIndex = 0;
		if(Deck.GetPlayableCardIndexForIdentity(cardIdentity, out tPlayableCardIndex))
		{
			Deck.mCards[tPlayableCardIndex].HandleCardClickedAI();
		}
	}
	
	// Sent by a clients AI to all devices
	public void SendAIDrawCard(int cardIdentity, Globals.CardPosition clickedByPosition)
	{
		if(!PhotonNetwork.inRoom)
			return;

		m_NetworkMessages.Add(new NetworkMessage(NetworkMessage.Operation.AIDrawCard, PhotonTargets.All, cardIdentity, (int)Player.TranslateLocalPositionToRemotePosition(clickedByPosition)));
	}

	[PunRPC]
	private void AIDrawCard(int messageID, int cardIdentity, int masterPosition)
	{
		if(messageID > 0 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// Send a confirmation for the masterclient, letting it know we got it
			SendNetworkMessageConfirmation(messageID);
		}

		int tPlayableCardIndex = 0;
		if(Deck.GetPlayableCardIndexForIdentity(cardIdentity, out tPlayableCardIndex))
		{
			Deck.mCards[tPlayableCardIndex].DrawCard(Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)(masterPosition)));
		}
	}
	
	public void SendLastCardTimes(Globals.CardPosition localPosition, float patternShown, float patternCompleted)
	{
		// Sent to All, so the sender records its own times the same way as the others.
		m_PhotonView.RPC("ReceiveLastCardTimes", PhotonTargets.All, (int)Player.TranslateLocalPositionToRemotePosition(localPosition), patternShown, patternCompleted);
	}

	[PunRPC]
	private void ReceiveLastCardTimes(int masterPosition, float patternShown, float patternCompleted)
	{
		int tPlayerIndex = 0;
		if(Player.GetPlayerIndexForCardPosition(Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)masterPosition), out tPlayerIndex))
		{
			Globals.mPlayers[tPlayerIndex].m_Time_Pattern_Shown = patternShown;
			Globals.mPlayers[tPlayerIndex].m_Time_Pattern_Completed = patternCompleted;
			Globals.mPlayers[tPlayerIndex].m_LastCardCallStatus = Player.LastCardCallStatus.Complete;
		}
	}
	
	public void SendSuitChosen(PlayingCard.Suit suit)
	{
		if(!PhotonNetwork.inRoom)
			return;

		m_PhotonView.RPC("ReceiveSuitChosen", PhotonTargets.All, (int)suit);
	}

	[PunRPC]
	private void ReceiveSuitChosen(int suit)
	{
		SuitChooseDialog.ApplyChosenSuit((PlayingCard.Suit)suit, true);
	}
	
	// Last card pressed, from this device to all others
	public void SendLastCardButtonPressed(LastCardButton.ButtonColor color, Globals.CardPosition clickedByPosition)
	{
		if(!PhotonNetwork.inRoom)
			return;

		// Sent to the others only.
		m_PhotonView.RPC("ReceiveLastCardButtonPressed", PhotonTargets.Others, (int)(color), (int)Player.TranslateLocalPositionToRemotePosition(clickedByPosition));
	}

	[PunRPC]
	private void ReceiveLastCardButtonPressed(int color, int masterPosition)
	{
		int tPlayerIndex = 0;
		if(Player.GetPlayerIndexForCardPosition(Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)masterPosition), out tPlayerIndex))
		{
			Globals.mPlayers[tPlayerIndex].AddButtonColor((LastCardButton.ButtonColor)color, true);
		}
	}
	
	public void SendApplyTimeoutPenalty(Globals.CardPosition localPosition, bool suitChoose)
	{
		if(!PhotonNetwork.inRoom)
			return;

		// Sent to All, so every device, the sender included, applies the penalty once.
		m_PhotonView.RPC("ReceiveApplyTimeoutPenalty", PhotonTargets.All, (int)Player.TranslateLocalPositionToRemotePosition(localPosition), suitChoose);
	}

	[PunRPC]
	private void ReceiveApplyTimeoutPenalty(int masterPosition, bool suitChoose)
	{
		IconFrameMeter.ApplyTimeoutPenalty(Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)masterPosition), suitChoose);
	}

	public void SendContinueNextRound()
	{
		if(!PhotonNetwork.inRoom)
			return;

		m_PhotonView.RPC("ReceiveContinueNextRound", PhotonTargets.All);
	}

	[PunRPC]
	private void ReceiveContinueNextRound()
	{
		GamePlayScreen.ContinueNextRound();
	}
}
