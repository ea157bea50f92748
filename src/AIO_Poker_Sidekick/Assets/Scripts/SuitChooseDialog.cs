/*
 * Lets the player whose turn it is pick a suit from four face-up cards, then applies that suit to
 * the game. Start builds the four cards from a prefab, hides them, and only then assigns mSelf.
 * ToggleVisibility either shows the cards on the bottom seat's turn or, for an AI seat when
 * offline or on the master client, picks a random suit after a short delay. ApplyChosenSuit
 * forwards a local choice over Photon when in a room. Otherwise it logs and displays the suit,
 * records it in Deck and on the top pile card, and moves play on.
 */
using UnityEngine;
using System.Collections;

public class SuitChooseDialog : MonoBehaviour 
{
	public PlayingCard m_cardPrefab = null;
	public static SuitChooseDialog mSelf = null;
	
	PlayingCard [] m_Suits = new PlayingCard[4];
	
	TextMesh m_TextMesh = null;
	
	public bool m_IsVisible = false;
	
	void Awake()
	{
		m_TextMesh = this.GetComponentInChildren<TextMesh>();
	}
	
	// Use this for initialization
	void Start() 
	{
		CreateCards();
		ToggleVisibility(false);
		
		mSelf = this;
	}
	
	public void ToggleVisibility(bool Show)
	{
		// Showing for another seat draws nothing. An AI seat gets an automatic pick, run only
		// offline or on the master client so that only one machine makes it, and any other seat is
		// left alone. Hiding and the bottom seat's turn both take the else branch.
		if(Show && (Globals.mCurrentPlayerPosition != Globals.CardPosition.Player_Bottom))
		{
			if(Player.IsPlayerPositionAI(Globals.mCurrentPlayerPosition))
			{
				if(!PhotonNetwork.inRoom || (PhotonNetwork.isMasterClient))
					StartCoroutine("CallApplyChosenSuit");
			}
		}
		else
		{
			foreach(PlayingCard card in m_Suits)
			{
				card.GetComponent<Renderer>().enabled = Show;
				card.enabled = Show;
			}
			
			this.GetComponent<Renderer>().enabled = Show;
			m_TextMesh.GetComponent<Renderer>().enabled = Show;
			
			m_IsVisible = Show;
		}
	}
	
	void CreateCards()
	{
		CreateCardForSuit(0,PlayingCard.Suit.Clubs_Center);
		CreateCardForSuit(1,PlayingCard.Suit.Diamonds_Center);
		CreateCardForSuit(2,PlayingCard.Suit.Spades_Center);
		CreateCardForSuit(3,PlayingCard.Suit.Hearts_Center);
	}
	
	void CreateCardForSuit(int index,PlayingCard.Suit suit)
	{
		m_Suits[index] = Object.Instantiate(m_cardPrefab) as PlayingCard;
		
		m_Suits[index].SetPosition(Globals.CardPosition.HUD);
		
		m_Suits[index].m_suit = suit;
		m_Suits[index].InitSourceRect();
		
		// Each card's identity is its index plus one, so 1 to 4.
		m_Suits[index].m_Identity = index + 1;
		m_Suits[index].CardClicked += new PlayingCard.CardClicked_EventHandler(SuitChooseDialog_CardClicked);
		
		m_Suits[index].m_IsActive = false;
		m_Suits[index].FaceUp = true;
		
		m_Suits[index].transform.rotation = Quaternion.identity;
		
		//adjust the scale
		Vector3 scale = m_Suits[index].transform.localScale;
		float scaleAdjust = 0.65f;
		scale *= scaleAdjust;
		m_Suits[index].transform.localScale = scale;
		
		//set the position
		float spaceBetweenCards = 0.15f;
		Vector2 cardSize = new Vector2(m_Suits[index].GetComponent<Renderer>().bounds.size.x,m_Suits[index].GetComponent<Renderer>().bounds.size.y);
		float newX = 0.0f;
		
		
		// The cards sit around world x = 0, one and three steps out, where a step is half a card
		// width plus 0.15. Example: a card width of 1.0 gives a step of 0.65 and x = -1.95, -0.65,
		// 0.65, 1.95, so centers are 1.3 apart with a 0.3 gap.
		float colSpan = cardSize.x * 0.5f;
		
		switch(suit)
		{
		case PlayingCard.Suit.Clubs_Center:
			newX -= (colSpan + spaceBetweenCards) * 3;
			break;
		case PlayingCard.Suit.Diamonds_Center:
			newX -= (colSpan + spaceBetweenCards) * 1;
			break;
		case PlayingCard.Suit.Spades_Center:
			newX += (colSpan + spaceBetweenCards) * 1;
			break;
		case PlayingCard.Suit.Hearts_Center:
			newX += (colSpan + spaceBetweenCards) * 3;
			break;
		}
		
		
		// Height is 15% of a card below the dialog's center, and z is one less than the dialog's.
		m_Suits[index].transform.position = new Vector3(newX, 
			this.GetComponent<Renderer>().bounds.center.y - (cardSize.y * 0.15f),
			this.transform.position.z - 1);
	}
	
	void SuitChooseDialog_CardClicked (PlayingCard sender)
	{
		ApplyChosenSuit(sender.m_suit);
		
		ToggleVisibility(false);
	}
	
	IEnumerator CallApplyChosenSuit()
	{
		// Waits a random 0.5 to 2 seconds before the AI pick.
		yield return new WaitForSeconds(Random.Range(0.5f,2.0f));
		
		AutoChooseSuit();
	}
	
	public void AutoChooseSuit()
	{
		// Random.Range with integers excludes the upper bound, so indices 0 to 3 are equally
		// likely.
		ApplyChosenSuit(m_Suits[Random.Range(0,m_Suits.Length)].m_suit);
	}
	
	public static void ApplyChosenSuit(PlayingCard.Suit suit)
	{
		ApplyChosenSuit(suit,false);
	}
	
	public static void ApplyChosenSuit(PlayingCard.Suit suit, bool fromRPC)
	{
		// In a room, a local pick is only sent through NetworkMessageManager and the method
		// returns. The effects below run when fromRPC is true or when not in a room.
		if (!fromRPC)
		{
			if (PhotonNetwork.inRoom)
			{
				NetworkMessageManager.mSelf.SendSuitChosen(suit);
				return;
			}
		}

		GameChatLog.AddLine(IconFrame.GetScreenName(Globals.mCurrentPlayerPosition) + " chooses " + GetStandardSuitName(suit).ToString());

		//show the suit named
		ScrollingText3D scrollText;
		if(EffectManager.GetAvailableScrollingText(out scrollText))
		{
			Vector3 sourcePos = Globals.GetCardCenterPosition(Globals.mCurrentPlayerPosition);
			sourcePos.z = -5.0f;
			scrollText.ShowScrolling(GetStandardSuitName(suit).ToString(),
				sourcePos,new Vector2(0f,0.015f),1.0f);
		}

		// The chosen suit is stored globally and is also set as the override on the top pile card,
		// when one exists.
		Deck.mChosenSuit = suit;
		
		int topCardIndex;
		if(Deck.GetTopPileCardIndex(out topCardIndex))
		{
			Deck.mCards[topCardIndex].m_overrideSuit = suit;
		}
		
		// In Elimination, play moves one seat, that seat is eliminated, play moves once more past
		// it, and the round is checked for a winner. In other game types, play moves two seats.
		if(ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
		{
			Globals.AdvanceNextPlayerPosition(1); //he looses and skips a turn
			IconFrame.SetEliminated(Globals.mCurrentPlayerPosition, true);
			Globals.AdvanceNextPlayerPosition(1); //skip the offending player
			
			CheckRoundOver();
		}
		else
		{
			Globals.AdvanceNextPlayerPosition(2); //advance 2
		}
	}
	
	static void CheckRoundOver()
	{
		Globals.CardPosition winner;
		if(Deck.IsGameOver(out winner,false))
		{
			Globals.HandleRoundOver(winner);
		}
	}

	/// <summary>
	/// Maps each *_Center suit to its plain suit for display; any other suit is returned unchanged.
	/// </summary>
	static PlayingCard.Suit GetStandardSuitName(PlayingCard.Suit suit)
	{
		switch(suit)
		{
			case PlayingCard.Suit.Clubs_Center:
				return PlayingCard.Suit.Clubs;
			case PlayingCard.Suit.Diamonds_Center:
				return PlayingCard.Suit.Diamonds;
			case PlayingCard.Suit.Hearts_Center:
				return PlayingCard.Suit.Hearts;
			case PlayingCard.Suit.Spades_Center:
				return PlayingCard.Suit.Spades;
		}
		return suit;
	}
}
