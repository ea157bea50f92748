/*
 * Holds one card's rank, suit, seat and state flags, and runs its per-frame drawing, input,
 * animated movement and the game rules that fire when it lands on the pile. A click, an AI play or
 * a draw calls SetPosition, which records the new position and order index and flags the card as
 * awaiting a move. FixedUpdate then slides the card to its slot via UpdatePosition, calling
 * CardMoveStarted as it leaves and CardMoveStopped on arrival. Arrival on the pile runs
 * HandleCardPlayed_Begin and HandleCardPlayed_End, which apply the rank's effect, advance the turn
 * and check for game over. Turn, selection and pile state is shared through the static Globals and
 * Deck, and SyncData/ApplySyncData carry a card's flags between networked clients.
 */
using UnityEngine;

public partial class PlayingCard : MonoBehaviour, System.IComparable<PlayingCard>
{
	/*	Types	*/
	public enum Rank : int
	{
		/// <summary>
		/// Joker is stored above King, but GetRankValue ranks Ace above King and Joker above Ace.
		/// Ace is 1, so GetCardPoints' default branch returns the face value for Two through Ten.
		/// </summary>
		Joker 	= 14,
		King 	= 13,
		Queen 	= 12,
		Jack 	= 11,
		Ten 	= 10,
		Nine	= 9,
		Eight 	= 8,
		Seven 	= 7,
		Six		= 6,
		Five 	= 5,
		Four 	= 4,
		Three	= 3,
		Two 	= 2,
		Ace		= 1,		
	}
	
	/// <summary>
	/// Only the first four values are suits a card is printed with. The _Center values are placed
	/// in m_overrideSuit on a pile card; IsCardPlayable maps them back to a plain suit, and
	/// GetSourceRectIndex gives each its own texture cell.
	/// </summary>
	public enum Suit : int
	{
		Hearts    	= 0,
		Diamonds	= 1,
		Spades  	= 2,
		Clubs    	= 3,
		
		Hearts_Center,
		Diamonds_Center,
		Spades_Center,
		Clubs_Center,
		
		/// <summary>
		/// Marker for "no suit": m_suit of a Joker after Reset, an unset m_overrideSuit, and a
		/// cleared Deck.mChosenSuit.
		/// </summary>
		NoSuit,
	}
	
	public enum Location : int
	{
		Pile,
		Player1,
		Player2,
		Player3,
		Player4,
		Player5,
		Player6,
		Player7,
		Player8,
		Shuffle_1,
		Shuffle_2,
		Shuffle_3,
		Shuffle_4, 
		Shuffle_5,
		Shuffle_6, 
	}
	
	public enum Direction : int
	{
		Up,
		Down,
		Left,
		Right,
		Maximum,
		Minimum,
	}

	/// <summary>
	/// Set on cards dealt as penalties. CardMoveStopped reads it on arrival to show an explosion
	/// (and, for Joker, possibly open the suit chooser), then sets it back to None.
	/// </summary>
	public enum PenaltyCardType : int
	{
		None,
		Joker,
		Two,
		LastCard,
		Timeout,
	}
	
	/*	Const	*/
	private const int mMaxPileCardsToDisplay = 10;

	/*	Members	*/
	public int m_OrderIndex = -1;
	/// <summary>
	/// Matched against Globals.mSelectedCard, Globals.mHighlightedCard and the head of
	/// Deck.mDealCardIdentities, and sent in network messages as the card's key.
	/// </summary>
	[HideInInspector]
	public int m_Identity = 0;												//var to identify each card in the array
	/// <summary>
	/// SetPosition sets this for every Two, Four and Joker it moves. An active Two on top of the
	/// pile limits IsCardPlayable to Twos, makes the card flash red and keeps it drawn past the
	/// pile display limit.
	/// </summary>
	[HideInInspector]
	public bool m_IsActive = false;
	/// <summary>
	/// A deal card moves at 2.5 times m_MoveSpeed; the flag is cleared when its move stops.
	/// </summary>
	[HideInInspector]
	public bool m_IsDealCard = false;
	/// <summary>
	/// A hi card is always turned face up by HandlePositionChanged. When it lands with at most one
	/// card still awaiting a move, Deck.CheckHiCard is scheduled one second later.
	/// </summary>
	[HideInInspector]
	public bool m_IsHiCard = false;
	/// <summary>
	/// True only while UpdatePosition is stepping this card toward its slot; cleared on arrival, by
	/// SetPosition and by Reset.
	/// </summary>
	[HideInInspector]
	public bool m_CardIsMoving = false;
	/// <summary>
	/// Set by a non-forced SetPosition. UpdatePosition animates only cards with this flag and
	/// clears it once the card is within 0.25 units of its slot.
	/// </summary>
	[HideInInspector]
	public bool m_AwaitingMove = false;
	[HideInInspector]
	public PenaltyCardType m_PenaltyCardType = PenaltyCardType.None;
	/// <summary>
	/// Only reset here and carried in SyncData.
	/// </summary>
	[HideInInspector]
	public bool m_IsHighestHiCard = false;
	public Globals.CardPosition m_CardPosition = Globals.CardPosition.None;					//var to establish position of the cards
	/// <summary>
	/// The position before the last SetPosition. Arrival code uses it to tell a card drawn from the
	/// deck, which plays the draw sound and travels at deck depth.
	/// </summary>
	public Globals.CardPosition m_LastPosition = Globals.CardPosition.None;
	public bool m_faceUp = false;											//is the card face up?
	public Suit m_suit = Suit.NoSuit;
	/// <summary>
	/// When a pile card carries a _Center suit, IsCardPlayable accepts only that suit, and
	/// SetSourceRect shows Deck.mPlayingCardSuitOnly over the card instead of its face.
	/// </summary>
	public Suit m_overrideSuit = Suit.NoSuit;
	public Rank m_rank = Rank.Joker;
	/// <summary>
	/// Set when a hand card's click is routed over the network rather than applied, so
	/// UpdatePosition leaves it where it was dropped. The next HandleCardClicked call that is not
	/// routed clears it.
	/// </summary>
	[HideInInspector]
	public bool m_FreezePositionUntilMoved = false;

	private Color m_originalColor = new Color();
	private Color m_DisabledColor = new Color(0.4f, 0.4f, 0.4f);
	/// <summary>
	/// Last colour written to the material, so SetRendererColor skips repeat writes and ToggleFlash
	/// can tell which flash phase it is in.
	/// </summary>
	private Color m_CurrentMaterialColor = new Color();
	/// <summary>
	/// m_HasBeenTallied records that points were added; m_TallyStarted stops TallyCard_Start from
	/// adding them twice. Reset clears both.
	/// </summary>
	[HideInInspector]
	public bool m_HasBeenTallied = false;
	private bool m_TallyStarted = false;

	public AudioClip m_Audio_DealClip;
	public AudioClip m_Audio_PlayClip;
	public AudioClip m_Audio_DrawClip;
	public AudioClip m_Audio_TallyClip;

	public Vector2 m_tiling = new Vector2(0.09f, 0.2f);						// select how fractional amount of the textures the player wants to apply to each plane	
	public Vector2 m_offset = new Vector2(0f, -0.01f);						// select position of UV offset from bottom-left corner
	/// <summary>
	/// 2D distance to the slot, measured on each UpdatePosition step while the card awaits a move.
	/// </summary>
	[HideInInspector]
	public float m_DistanceFromTarget;

	/// <summary>
	/// Both speeds apply once per FixedUpdate step. The spin is in degrees about the z axis. The
	/// move speed is the largest step in world units per tick.
	/// </summary>
	public float m_SpinSpeed = 10f;
	public float m_MoveSpeed = 0.2f;
	/// <summary>
	/// True while a ToggleFlash chain is scheduled; clearing it makes the next tick restore the
	/// colour and stop.
	/// </summary>
	private bool m_IsFlashing = false;
	/// <summary>
	/// Captured in Awake; ToggleScale and Reset scale relative to it.
	/// </summary>
	private Vector3 m_OriginalScale = Vector3.zero;

	/// <summary>
	/// Cached in Awake. SetPosition fetches it again if it is still null.
	/// </summary>
	[HideInInspector]
	public Transform m_Transform = null;
	/// <summary>
	/// Child emitters that run while the card is held under the mouse button.
	/// </summary>
	private ParticleEmitter[] m_ChildEmitters = null;
	/// <summary>
	/// Built lazily by Caption and then returned unchanged.
	/// </summary>
	private string m_caption = null;
	
	private MeshRenderer m_MeshRenderer;		//used to change the position of the UV's to cut out the part of the image we want
	/// <summary>
	/// This renderer's first material. Colour, texture offset and texture scale are written to it.
	/// </summary>
	private Material m_RendererMaterial;

	/// <summary>
	/// Optional. ToggleOutline does nothing when it is null.
	/// </summary>
	public GameObject m_CardOutline = null;

	/// <summary>
	/// Child back faces. ToggleCardBackByIndex enables only those whose m_cardIndex matches the
	/// index it is given.
	/// </summary>
	private PlayingCardBack[] m_CardBacks = null;

	public string m_CameraTag;
	/// <summary>
	/// Used for all mouse hit tests; chosen by SetCameraForTag.
	/// </summary>
	private Camera m_Camera = null;

	/// <summary>
	/// Raised only for cards in the HUD position when they are clicked during play.
	/// </summary>
	public delegate void CardClicked_EventHandler(PlayingCard sender);
	public event CardClicked_EventHandler CardClicked;

	/// <summary>
	/// Shared by all cards: the player who started the current chain of Twos. It is set by the
	/// first Two and cleared when the chain's penalty is dealt.
	/// </summary>
	public static Player mPlayerOfTheFirstTwo = null;
	private static Vector2 mTextureDrawablePercentage = new Vector2(0.9517383f, 0.80800784f);
	private static float uvAnimationTileX = 10f; //Here you can place the number of columns of your sheet.
	private static float uvAnimationTileY = 6f; //Here you can place the number of rows of your sheet.
	
	/// <summary>
	/// Order matters here: the material and its colour are cached before any colour call, and the
	/// emitters and backs are collected before ToggleParticleEmitter and later toggles walk them.
	/// </summary>
	void Awake()
	{
		useGUILayout = false;
		m_Transform = transform;
		m_OriginalScale = m_Transform.localScale;
		m_MeshRenderer = GetComponent<MeshRenderer>();
		// Renderer.materials hands back this renderer's own material instances, so colour and
		// texture changes affect this card alone.
		m_RendererMaterial = m_MeshRenderer.materials[0];
		// Kept so highlight, disabled and flash colours can always be undone.
		m_originalColor = m_RendererMaterial.color;
		m_CurrentMaterialColor = m_originalColor;
		ToggleOutline(false);
		m_ChildEmitters = GetComponentsInChildren<ParticleEmitter>();
		m_CardBacks = GetComponentsInChildren<PlayingCardBack>();
		// Turns any child emitters off at start, unless the mouse is already held on this selected
		// card.
		ToggleParticleEmitter();
		SetCameraForTag(m_CameraTag);
	}

	/// <summary>
	/// The camera comes from the first object carrying the tag. An empty tag, or a tag with no
	/// matching object, falls back to the first entry of Camera.allCameras.
	/// </summary>
	public void SetCameraForTag(string camerTag)
	{
		m_CameraTag = camerTag;
		GameObject cameraObj = m_CameraTag != string.Empty ? GameObject.FindGameObjectWithTag(m_CameraTag) : null;
		if(cameraObj == null)
		{
			m_Camera = Camera.allCameras[0];
		}
		else
		{
			m_Camera = cameraObj.GetComponent<Camera>();
		}
	}

	/// <summary>
	/// Eleven comma-joined fields in a fixed order. Bools are written as "True"/"False", which
	/// bool.Parse accepts, and enums as their int values. ApplySyncData reads the same order.
	/// </summary>
	public string SyncData
	{
		get
		{ 	
			string[] dataCollection = {
										m_Identity.ToString(),
										m_OrderIndex.ToString(),
										m_IsActive.ToString(),
										m_IsDealCard.ToString(),
										m_IsHiCard.ToString(),
										m_CardIsMoving.ToString(),
										m_AwaitingMove.ToString(),
										((int)m_PenaltyCardType).ToString(),
										m_IsHighestHiCard.ToString(),
										((int)m_CardPosition).ToString(),
										((int)m_LastPosition).ToString()
									 };
			return string.Join(",", dataCollection);
		}
	}

	/// <summary>
	/// Reset runs first, so rank-independent state such as the override suit, scale and rotation is
	/// cleared before fields 1 to 10 are applied. Field 0 is not read here.
	/// </summary>
	public void ApplySyncData(string[] values)
	{		
		Reset();
		m_OrderIndex = int.Parse(values[1]);
		m_IsActive = bool.Parse(values[2]);
		m_IsDealCard = bool.Parse(values[3]);
		m_IsHiCard = bool.Parse(values[4]);
		m_CardIsMoving = bool.Parse(values[5]);
		m_AwaitingMove = bool.Parse(values[6]);
		m_PenaltyCardType = (PenaltyCardType)int.Parse(values[7]);
		m_IsHighestHiCard = bool.Parse(values[8]);
		// Positions pass through Player.TranslateRemotePositionToLocalPosition before use, so the
		// card lands in this client's seat layout.
		m_CardPosition = Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)int.Parse(values[9]));
		m_LastPosition = Player.TranslateRemotePositionToLocalPosition((Globals.CardPosition)int.Parse(values[10]));
		// Only pile cards and the bottom hand are shown face up. FaceUp ignores a false value
		// while Globals.mShowCardTally is set.
		FaceUp = m_CardPosition == Globals.CardPosition.Pile || m_CardPosition == Globals.CardPosition.Player_Bottom;
		ToggleScale();
	}

	/// <summary>
	/// Writes to the material only on a change, so calling it every frame costs a compare.
	/// </summary>
	private void SetRendererColor(Color color)
	{
		if(m_CurrentMaterialColor != color)
		{
			m_RendererMaterial.color = color;
			m_CurrentMaterialColor = color;
		}
	}

	/// <summary>
	/// A request to hide always goes through. A request to show is turned into a hide unless the
	/// game is Playing, neither dialog is visible and no card awaits a move.
	/// </summary>
	public void ToggleOutline(bool visible)
	{
		if(m_CardOutline != null)
		{
			if(visible) 
			{
				if(	(Globals.CurrentGameState != Globals.GameState.Playing ||
					LastCardDialog.mSelf.m_IsVisible ||
					SuitChooseDialog.mSelf.m_IsVisible ||
					Deck.CountCardsAwaitingMove() > 0)
				  )
				{
					visible = false;
				}
			}
			m_CardOutline.GetComponent<Renderer>().enabled = visible;
		}

	}

	/// <summary>
	/// Orders first by the position's enum value, then by order index within the position. For
	/// example, two cards in the same hand with order indices 2 and 5 compare as -1.
	/// </summary>
	public int CompareTo(PlayingCard other)
	{
		if (m_CardPosition.CompareTo(other.m_CardPosition) != 0)
		    return m_CardPosition.CompareTo(other.m_CardPosition);
		return m_OrderIndex.CompareTo(other.m_OrderIndex);
	}

	public void SetPosition(Globals.CardPosition cardPosition)
	{
		SetPosition(cardPosition, false);
	}

	/// <summary>
	/// Every call hides the outline, stops any current move and records the old position in
	/// m_LastPosition.
	/// </summary>
	public void SetPosition(Globals.CardPosition cardPosition, bool forcePosition)
	{
		m_CardIsMoving = false;
		m_LastPosition = m_CardPosition;

		ToggleOutline(false);

		// HUD and None cards leave the table layout: their order index is -1 and nothing animates
		// them.
		if(cardPosition == Globals.CardPosition.HUD || cardPosition == Globals.CardPosition.None)
		{
			m_CardPosition = cardPosition;
			m_OrderIndex = -1;
			m_AwaitingMove = false;
			return;
		}

		//set cards played in players hands to active - since those cards can't get back into the deck until there is enough momentum in the pile to trigger a restock
		if(m_rank == Rank.Two || m_rank == Rank.Four || m_rank == Rank.Joker)
		{
			// This happens on every move, not only onto the pile. DrawCard and the payout code
			// deactivate the pile afterwards.
			m_IsActive = true;
		}
		m_CardPosition = cardPosition;
		// The position's card count becomes the order index, so it is read after m_CardPosition
		// changes. Callers such as HandleCardClicked then call Deck.SortAndReorderPositions.
		m_OrderIndex = Deck.CountCardsInPosition(cardPosition);
		// A forced move snaps to the position's centre, keeping the current z, and rescales at
		// once. Otherwise UpdatePosition animates the card later.
		if(forcePosition)
		{
			Vector2 centerPosition = Globals.GetCardCenterPosition2D(m_CardPosition);
			if(m_Transform == null)
			{
				m_Transform = this.transform;
			}
			m_Transform.position = new Vector3(centerPosition.x, centerPosition.y, m_Transform.position.z);
			ToggleScale();
		}
		else
		{
			m_AwaitingMove = true;
		}
	}

	/// <summary>
	/// Called from CardMoveStarted, so the face is chosen as the card sets off. Deck cards show
	/// back 0, and face-down cards in other hands show back 45.
	/// </summary>
	private void HandlePositionChanged()
	{
		//DETERMINE IF WE SHOULD FLIP THE CARD	
		if(m_IsHiCard)
		{
			FaceUp = true;
		}
		else
		{
			switch(m_CardPosition)
			{
				case Globals.CardPosition.Pile:
					FaceUp = true;
				break;

				case Globals.CardPosition.Deck:
					ToggleCardBackByIndex(0);
				break;

				case Globals.CardPosition.Player_Bottom:
					FaceUp = true;
				break;

				case Globals.CardPosition.HUD:
					//do nothing...
				break;

				default:
					if(!m_faceUp)
					{
						ToggleCardBackByIndex(45);
					}
				break;
			}
		}
	}

	/// <summary>
	/// Write-only. A HUD card only stores the flag. Other cards show the front mesh when face up
	/// and hide it when face down; in both cases only back 0 is enabled.
	/// </summary>
	public bool FaceUp
	{
		set
		{
			if(Globals.mShowCardTally && !value)
				return;

			m_faceUp = value;
			if(m_CardPosition != Globals.CardPosition.HUD)
			{
				if(m_faceUp)
				{
					m_MeshRenderer.enabled = true;
					ToggleCardBackByIndex(0);
				}
				else
				{
					m_MeshRenderer.enabled = false;
					ToggleCardBackByIndex(0);
				}
			}
		}
	}

	/// <summary>
	/// Enables exactly the backs whose m_cardIndex equals index. Index 55 also asks for the
	/// outline, which ToggleOutline may still refuse; any other index hides the outline.
	/// </summary>
	public void ToggleCardBackByIndex(int index)
	{
		for(int i=0; i < m_CardBacks.Length; i++)
		{
			m_CardBacks[i].m_MeshRenderer.enabled = (m_CardBacks[i].m_cardIndex == index);
		}
		ToggleOutline(index == 55);
	}
	
	/// <summary>
	/// Counts Ace high: Ace gives 14 and Joker 15, above King's 13. Every other rank gives its enum
	/// value.
	/// </summary>
	public int GetRankValue()
	{
		switch(m_rank)
		{
			case Rank.Joker:
				return (int)Rank.King + 2;
			case Rank.Ace:
				return (int)Rank.King + 1;
			default:
				return (int)m_rank;
		}
	}
	
	public bool CardIsMoving
	{
		get{return m_CardIsMoving;}
	}
	
	/// <summary>
	/// Scans all Deck.mCards. The card is topmost unless another card in the same position has a
	/// higher order index, so equal indices still count as topmost.
	/// </summary>
	public bool IsTopmostCardInPosition()
	{
		for(int i=0; i < Deck.mTotalCardsInDeck; i++)
		{
			if((Deck.mCards[i].m_CardPosition == m_CardPosition) && (Deck.mCards[i].m_OrderIndex > m_OrderIndex))
			{
				return false;
			}
		}
		return true;
	}
	
	public bool IsTopmostDeckCard()
	{
		return m_CardPosition == Globals.CardPosition.Deck && IsTopmostCardInPosition() ? true : false;
	}
	
	/// <summary>
	/// Called from Update while not paused. It picks the card's colour and handles clicks according
	/// to where the card sits.
	/// </summary>
	void UpdateCard()
	{
		if(Globals.CurrentGameState == Globals.GameState.Playing)
		{
			ToggleParticleEmitter();
	
			//if the card position is a player or the deck...
			if(m_CardPosition == Globals.CardPosition.Deck || m_CardPosition == Globals.CardPosition.Player_Bottom)
			{
				//if the card position is the deck...
				if(m_CardPosition == Globals.CardPosition.Deck)
				{
					//check to see if the player is under the mouse
					if(Globals.mCurrentPlayerPosition == Globals.CardPosition.Player_Bottom && !Deck.DoesPositionHavePlayableCard(Globals.mCurrentPlayerPosition) && IsTopmostDeckCard() && IsMouseInBounds())
					{
						// Hovering the top deck card when it may be drawn drops any selected card.
						// A left press then draws it for the bottom player.
						Globals.mSelectedCard = null;
						if(Input.GetMouseButtonDown(0))
						{
							HandleCardClicked();
						}
					}
					SetRendererColor(m_originalColor);
				}
				else if((Globals.mSelectedCard != null && Globals.mSelectedCard.m_Identity == m_Identity) || (Globals.mHighlightedCard != null && Globals.mHighlightedCard.m_Identity == m_Identity))
				{
					// Yellow marks the card being dragged or highlighted. The branches below show
					// a normal colour for a playable card with no move pending and no suit dialog,
					// and grey otherwise.
					SetRendererColor(Color.yellow);
				}
				else if((m_CardPosition != Globals.CardPosition.Player_Bottom || (IsCardPlayable() && Deck.CountCardsAwaitingMove() <= 0)) && !SuitChooseDialog.mSelf.m_IsVisible)
				{
					SetRendererColor(m_originalColor);
				}
				else
				{
					SetRendererColor(m_DisabledColor);
				}
			}
			else if(m_CardPosition == Globals.CardPosition.HUD)
			{
				if(IsMouseInBounds() && Input.GetMouseButtonDown(0) && CardClicked != null)
				{
					CardClicked(this);
				}
			}
			else
			{
				// Pile and other-hand cards run the Two flash. A selected card that has left the
				// hand is deselected, which ends its drag in UpdatePosition.
				UpdateFlash();
				if(Globals.mSelectedCard != null && Globals.mSelectedCard.m_Identity == m_Identity)
				{
					Globals.mSelectedCard = null;
				}
			}
		}
		else
		{
			SetRendererColor(m_originalColor);
		}
	}
	
	/// <summary>
	/// An active Two on the pile starts a single flash chain 0.5 s later. Leaving that state clears
	/// the flag so the chain stops at its next tick.
	/// </summary>
	void UpdateFlash()
	{
		if(m_CardPosition == Globals.CardPosition.Pile && m_IsActive && m_rank == Rank.Two)
		{
			if(!m_IsFlashing)
			{
				m_IsFlashing = true;
				Invoke("ToggleFlash", 0.5f);
			}
		}
		else
		{
			if(m_IsFlashing)
			{
				m_IsFlashing = false;
			}
			SetRendererColor(m_originalColor);
		}
	}
	
	/// <summary>
	/// Alternates red and the original colour every 0.25 s while the flag and the Two conditions
	/// hold. If the flag is cleared or play stops, the original colour comes back and no further
	/// tick is scheduled.
	/// </summary>
	void ToggleFlash()
	{
		if(m_IsFlashing && Globals.CurrentGameState == Globals.GameState.Playing)
		{
			if(m_CurrentMaterialColor == m_originalColor)
			{
				SetRendererColor(Color.red);
			}
			else
			{
				SetRendererColor(m_originalColor);
			}
			
			if(m_CardPosition == Globals.CardPosition.Pile && m_IsActive && m_rank == Rank.Two)
			{
				Invoke("ToggleFlash", 0.25f);
			}
		}
		else
		{
			SetRendererColor(m_originalColor);
		}
	}
	
	public bool IntersectsWithPile()
	{
		return IntersectsWithPile(1f);
	}
	
	/// <summary>
	/// The radius is the renderer's bounds extents magnitude times percentageToCheck. For example,
	/// extents of (0.5, 0.7, 0) give about 0.86, or 0.43 at 0.5. The distance is measured in x and
	/// y only.
	/// </summary>
	public bool IntersectsWithPile(float percentageToCheck)
	{
		Vector2 pilePosition = Globals.GetCardCenterPosition2D(Globals.CardPosition.Pile);
		Vector2 cardCenterPosition = new Vector2(m_Transform.position.x, m_Transform.position.y);
		
		return Vector2.Distance(pilePosition, cardCenterPosition) < (m_MeshRenderer.bounds.extents.magnitude * percentageToCheck);
	}
	
	/// <summary>
	/// The mouse world point is converted to a Vector2 for the distance, so z is ignored. The hit
	/// radius is the same as IntersectsWithPile at full size.
	/// </summary>
	public bool IsMouseInPile()
	{
		Vector2 pilePosition = Globals.GetCardCenterPosition2D(Globals.CardPosition.Pile);
		Vector3 mouseScreen = m_Camera.ScreenToWorldPoint(Input.mousePosition);
		
		return Vector2.Distance(pilePosition, mouseScreen) < m_MeshRenderer.bounds.extents.magnitude;
	}
	
	/// <summary>
	/// Tests the mouse ray against the renderer's axis-aligned world bounds, not the mesh outline.
	/// </summary>
	public bool IsMouseInBounds()
	{
		Ray ray = m_Camera.ScreenPointToRay( Input.mousePosition );
		
		return m_MeshRenderer.bounds.IntersectRay(ray);
	}
	
	/// <summary>
	/// True only for points above the bounds centre that also hit the bounds.
	/// </summary>
	public bool IsMouseInUpperPercentage()
	{
		return m_Camera.ScreenToWorldPoint(Input.mousePosition).y > m_MeshRenderer.bounds.center.y && IsMouseInBounds();
	}
	
	/// <summary>
	/// Emitters run only while the left button is held on this selected or highlighted card; that
	/// case also shows the deck's hint box. Each emitter is written only when its state differs.
	/// </summary>
	public void ToggleParticleEmitter()
	{
		if(Input.GetMouseButton(0) && ((Globals.mSelectedCard != null && Globals.mSelectedCard.m_Identity == m_Identity) || (Globals.mHighlightedCard != null && Globals.mHighlightedCard.m_Identity == m_Identity)))
		{
			for(int i=0; i < m_ChildEmitters.Length; i++)
			{
				if(!m_ChildEmitters[i].emit)
				{
					m_ChildEmitters[i].emit = true;
				}
			}
			Deck.mSelf.ToggleCardHintBox(true);
		}
		else
		{
			for(int i=0; i < m_ChildEmitters.Length; i++)
			{
				if(m_ChildEmitters[i].emit)
				{
					m_ChildEmitters[i].emit = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Only a card in the current player's hand can be playable, and only when the pile has a top
	/// card: a top index of -1 returns false.
	/// </summary>
	public bool IsCardPlayable()
	{
		if(m_CardPosition == Globals.mCurrentPlayerPosition)
		{
			int lastPositionCardIndex = 0;
			Deck.GetTopPileCardIndex(out lastPositionCardIndex);
			
			if(lastPositionCardIndex > -1)
			{
				// An active Two on top allows only Twos, even Jacks and Jokers are refused.
				if(Deck.mCards[lastPositionCardIndex].m_IsActive && Deck.mCards[lastPositionCardIndex].m_rank == PlayingCard.Rank.Two)
				{
					return (m_rank == PlayingCard.Rank.Two);
				}
				else if(m_rank == PlayingCard.Rank.Jack || m_rank == PlayingCard.Rank.Joker)
				{
					return true;
				}
				else
				{
					// When IconFrame reports exactly 3 active progress blocks for this hand, any
					// card is allowed.
					if(IconFrame.CountActiveProgressBlocks(m_CardPosition) == 3)
						return true;
					
					// An override suit on the top card allows only that suit; rank matches do not
					// count in this case.
					switch(Deck.mCards[lastPositionCardIndex].m_overrideSuit)
					{
						case Suit.Clubs_Center:
							return m_suit == Suit.Clubs;
						case Suit.Diamonds_Center:
							return m_suit == Suit.Diamonds;
						case Suit.Hearts_Center:
							return m_suit == Suit.Hearts;
						case Suit.Spades_Center:
							return m_suit == Suit.Spades; 
					}
					
					// Otherwise the card needs the top card's suit or rank. For example, on a Nine
					// of Hearts the Nine of Clubs and the Five of Hearts are allowed, but the Five
					// of Clubs is not.
					if(lastPositionCardIndex < 0 || m_rank == Rank.Jack || m_rank == Rank.Joker || m_suit == Deck.mCards[lastPositionCardIndex].m_suit || m_rank == Deck.mCards[lastPositionCardIndex].m_rank)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// False if a playable card in the same position has a higher order index. A card that is not
	/// playable itself can still return true.
	/// </summary>
	public bool IsBestPlayableCardInPosition()
	{
		for(int i=0; i < Deck.mTotalCardsInDeck; i++)
		{
			if((Deck.mCards[i].m_CardPosition == m_CardPosition) && Deck.mCards[i].IsCardPlayable() && (Deck.mCards[i].m_OrderIndex > m_OrderIndex))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Each audio method plays only when its clip is assigned and sound is enabled, as a one-shot
	/// at the card's position.
	/// </summary>
	public void AudioPlayDeal()
	{
		if(m_Audio_DealClip != null && SoundOptionsScreen.mSoundEnabled)
 		{
			AudioSource.PlayClipAtPoint(m_Audio_DealClip, this.transform.position);
 		}
	}

	public void AudioPlayDraw()
	{
		if(m_Audio_DrawClip != null && SoundOptionsScreen.mSoundEnabled)
 		{
			AudioSource.PlayClipAtPoint(m_Audio_DrawClip, this.transform.position);
 		}
	}

	public void AudioPlayPlayed()
	{
		if(m_Audio_PlayClip != null && SoundOptionsScreen.mSoundEnabled)
 		{
			AudioSource.PlayClipAtPoint(m_Audio_PlayClip, this.transform.position);
 		}
	}

	public void AudioPlayTally()
	{
		if(m_Audio_TallyClip != null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint(m_Audio_TallyClip, this.transform.position);
		}
	}
	
	/// <summary>
	/// A click by the local player, seated at the bottom, that has not yet gone through the
	/// network.
	/// </summary>
	public void HandleCardClicked()
	{
		HandleCardClicked(false, Globals.CardPosition.Player_Bottom);
	}

	/// <summary>
	/// Deck cards are drawn; hand cards of any seat go to the pile. A fromRPC call skips routing
	/// and applies the click here.
	/// </summary>
	public void HandleCardClicked(bool fromRPC, Globals.CardPosition clickedByPosition)
	{
		switch(m_CardPosition)
		{
			case Globals.CardPosition.Deck:
			{
				// A draw needs the clicker's turn, as judged by IsPlayersTurn, and no playable
				// card in that hand.
				if(IsPlayersTurn(clickedByPosition) && !Deck.DoesPositionHavePlayableCard(clickedByPosition)) 
				{
					if(!fromRPC && RouteCardClickAttempt(clickedByPosition))
					{
						return;
					}

					if(HandLocation.mDeck_HandLocation != null)
					{
						HandLocation.mDeck_HandLocation.ToggleCardBack(false);
					}
					DrawCard(clickedByPosition);
					if(clickedByPosition == Globals.CardPosition.Player_Bottom)
					{
						Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Round]++;
						Player.mAwardStats[(int)Player.AwardStats.CardsDrawn_Match]++;
					}
					// A drawn card is shown only to the bottom player.
					FaceUp = (clickedByPosition == Globals.CardPosition.Player_Bottom);
				}
			} 
			break;
			
			case Globals.CardPosition.Player_Left:
			case Globals.CardPosition.Player_Top:
			case Globals.CardPosition.Player_Right:
			case Globals.CardPosition.Player_Bottom:
				// A routed hand card stays frozen where it was dropped instead of sliding back
				// into the hand.
				if(!fromRPC && RouteCardClickAttempt(clickedByPosition))
				{
					m_FreezePositionUntilMoved = true;
					return;
				}

				// No playability check is made here.
				SetPosition(Globals.CardPosition.Pile);
				Deck.SortAndReorderPositions();
			break;
			
			default:
				//NO ACTION...
			break;
		}
		m_FreezePositionUntilMoved = false;
	}

	/// <summary>
	/// In a network room, the master client broadcasts the play and any other client sends the
	/// attempt to the master. Returning true tells the caller to change nothing locally. Offline it
	/// returns false.
	/// </summary>
	private bool RouteCardClickAttempt(Globals.CardPosition clickedByPosition)
	{
		if(PhotonNetwork.inRoom)
		{
			if(PhotonNetwork.isMasterClient)
			{
				NetworkMessageManager.mSelf.SendCardPlayed(m_Identity, clickedByPosition);
			}
			else
			{
				NetworkMessageManager.mSelf.SendCardPlayAttemptedToMaster(m_Identity, clickedByPosition);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the card to the pile from any position except the bottom hand, the deck or the pile
	/// itself.
	/// </summary>
	public void HandleCardClickedAI()
	{
		switch(m_CardPosition)
		{
			case Globals.CardPosition.Player_Bottom:
			case Globals.CardPosition.Deck:
			case Globals.CardPosition.Pile:
			break;
			
			default:
				SetPosition(Globals.CardPosition.Pile);
				Deck.SortAndReorderPositions();
			break;
		}
	}
	
	/// <summary>
	/// The log line and the round stat are always recorded. The move and the turn logic run only
	/// when the drawer is the current player during play.
	/// </summary>
	public void DrawCard(Globals.CardPosition newPosition)
	{
		GameChatLog.AddLine(IconFrame.GetScreenName(newPosition) + " draws 1 card");
		Player.InrementRoundStat(Player.RoundStats.CardsDrawn, newPosition);

		if(newPosition == Globals.mCurrentPlayerPosition && Globals.CurrentGameState == Globals.GameState.Playing)
		{
			EffectManager.HideActiveScrollingTextForCaption("DRAW");
			ProfileScreen.IncrementRecordsValue(newPosition, ProfileScreen.ProfileFields.Cards_Dealt, 1f);
			// Drawing anything but a Four ends the current run of active Fours and records its
			// length.
			if(m_rank != PlayingCard.Rank.Four)
			{
				FinalizeActiveFours(newPosition);
			}
			
			SetPosition(newPosition);
			Deck.SortAndReorderPositions();
			// The pile is deactivated after the move, so IsCardPlayable below no longer applies
			// the active-Two rule.
			Deck.DeactivateAllPileCards();
			
			// A playable drawn card keeps the turn and shows the timer; otherwise the turn passes.
			if(IsCardPlayable())
			{
				if(m_CardPosition != Globals.CardPosition.Player_Bottom)
				{
					Player drawingPlayer;
					Globals.GetPlayerForPosition(newPosition, out drawingPlayer);
					if(drawingPlayer != null)
					{
						Globals.mWaitingOnPlayer = Globals.mCurrentPlayerPosition;
					}
				}
				IconFrame.PlayerTimer_Show(Globals.mCurrentPlayerPosition);
			}
			else
			{
				Globals.AdvanceNextPlayerPosition();
			}
		}
	}
	
	/// <summary>
	/// Only when some Fours are active: their count for this player is added to Fours_In_A_Row,
	/// then all are deactivated.
	/// </summary>
	public void FinalizeActiveFours(Globals.CardPosition playerOfCard)
	{
		int activeFours = Deck.CountActiveFours();
		
		if(activeFours > 0)
		{
			activeFours = Deck.CountActiveFoursForLastPosition(playerOfCard);
			ProfileScreen.IncrementRecordsValue(playerOfCard, ProfileScreen.ProfileFields.Fours_In_A_Row, activeFours);
			Deck.DeactivateActiveFours();
		}
	}

	/// <summary>
	/// Runs when a played card reaches the pile. It returns without calling HandleCardPlayed_End
	/// while the last-card dialog is up.
	/// </summary>
	public void HandleCardPlayed_Begin()
	{
		IconFrame.PlayerTimer_HideAll();
		Globals.CardPosition playerPosition = Globals.mCurrentPlayerPosition;

		if(Deck.mChosenSuit != Suit.NoSuit)
		{
			Deck.mChosenSuit = Suit.NoSuit;
		}

		if(LastCardDialog.mSelf.m_IsVisible)
			return;
		
		//CHECK FOR LAST CARD...
		if(Deck.CountCardsInPosition(playerPosition) == 1)
		{
			// One card left in hand: after a Four, since the player goes again, only the "LAST
			// CARD" text shows, at most one at a time. Any other rank opens the dialog, and if it
			// appears the end step is left undone here.
			if(m_rank == Rank.Four)
			{
				Vector3 vect = Globals.GetCardCenterPosition(m_CardPosition);
				vect.z = -5f;
				
				ScrollingText3D scrollingText;
				if(EffectManager.GetAvailableScrollingText(out scrollingText) && EffectManager.CountActiveScrollingTextForCaption("LAST CARD") <= 0)
				{
					scrollingText.ShowScrolling("LAST CARD", vect, new Vector2(0f, 0.015f), 1f);
				}
			}
			else
			{
				LastCardDialog.mSelf.ShowPattern();
				if(LastCardDialog.mSelf.m_IsVisible)
					return;
			}
		}
		HandleCardPlayed_End();
	}
	
	/// <summary>
	/// Counts of active Twos and Fours are taken before any effect runs. The Fours count is also
	/// passed to EndGame.
	/// </summary>
	public void HandleCardPlayed_End()
	{
		Globals.CardPosition playerPosition = Globals.mCurrentPlayerPosition;
		ScrollingText3D scrollingText;
		Vector3 centerVector;
		int activeTwos = Deck.CountActiveTwos();
		int activeFours = Deck.CountActiveFours();
		
		// Any rank other than a Four ends a run of Fours, and any rank other than a Two ends a
		// chain of Twos.
		if(activeFours > 0 && m_rank != Rank.Four)
		{
			FinalizeActiveFours(playerPosition);
		}
		
		if(activeTwos > 0 && m_rank != Rank.Two)
		{
			Deck.DeactivateActiveTwos();
		}

		// "an" goes before Ace and Eight, and Jokers carry no suit. Examples: "played an Eight of
		// Clubs", "played a Joker".
		string article = "a";
		switch(m_rank)
		{
			case Rank.Ace:
			case Rank.Eight:
				article = "an";
				break;
		}
		string suitString = (m_rank == Rank.Joker) ? string.Empty : " of " + m_suit.ToString();
		GameChatLog.AddLine(IconFrame.GetScreenName(playerPosition) + " played " + article + " " + m_rank.ToString() + suitString);
		ProfileScreen.IncrementRecordsValue(playerPosition, ProfileScreen.ProfileFields.Cards_Played, 1f);
		Player.InrementRoundStat(Player.RoundStats.CardsPlayed, playerPosition);
		
		//DO SPECIAL CHECKS
		switch(m_rank)
		{
			// Direction is reversed before advancing, so the turn goes to the neighbour on the
			// other side.
			case Rank.Ace:
				//reverse direction
				if(EffectManager.GetAvailableScrollingText(out scrollingText))
				{
					centerVector = Globals.GetCardCenterPosition(playerPosition);
					centerVector.z -= 5f;
					scrollingText.ShowScrolling("REVERSE", centerVector, new Vector2(0f, 0.015f), 1f);						
				}
				Deck.mSelf.Audio_Reversed();
				Globals.ReversePlayDirection(); 
				Globals.AdvanceNextPlayerPosition();
				ProfileScreen.IncrementRecordsValue(playerPosition, ProfileScreen.ProfileFields.Aces_Played, 1f);
				Player.InrementRoundStat(Player.RoundStats.AcesPlayed, playerPosition);
			break;
				
			// No advance here. The five penalty cards for the next player are dealt one second
			// later by DealNukePenaltyCards. Nuke awards are counted only when the bottom player
			// played it.
			case Rank.Joker:
				//next player draws 5	
				if(EffectManager.mNukeEffect != null)
				{
					EffectManager.mNukeEffect.ShowNukeEmitters();
				}
				IconFrame.AddProgressBlock(playerPosition);
				Deck.mSelf.Audio_NukeDrop();
				
				if(playerPosition == Globals.CardPosition.Player_Bottom)
				{
					Player.SetPlayersNuked(Globals.GetNextPlayerPosition(1));
					CheckAwardStatus_Ruthless();
					if(ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
					{
						Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Round]++;	
						Player.mAwardStats[(int)Player.AwardStats.EliminationsByJoker]++;	
						Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Match]++;	
						SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Players_Eliminated, 1f);
					}
					Player.mAwardStats[(int)Player.AwardStats.JokersPlayedInRound]++;
					if(Player.mAwardStats[(int)Player.AwardStats.JokersPlayedInRound] >= 5)
					{
						ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Lucky_Joker);
					}
				}
						
				//PERFORM ACTION AFTER DELAY
				Invoke("DealNukePenaltyCards", 1f);
				ProfileScreen.IncrementRecordsValue(playerPosition, ProfileScreen.ProfileFields.Jokers_Played, 1f);
				Player.InrementRoundStat(Player.RoundStats.JokersPlayed, playerPosition);
			break;
			
			case Rank.Jack:
				ProfileScreen.IncrementRecordsValue(playerPosition, ProfileScreen.ProfileFields.Jacks_Played, 1f);
				Player.InrementRoundStat(Player.RoundStats.JacksPlayed, playerPosition);
				Globals.AdvanceNextPlayerPosition();
				AudioPlayPlayed();
			break;
			
			// Advancing by 2 passes over the next player, who is the one the skip is recorded
			// against.
			case Rank.Seven: 
				//SKIP NEXT PLAYER
				if(EffectManager.GetAvailableScrollingText(out scrollingText))
				{
					centerVector = Globals.GetCardCenterPosition(Globals.GetNextPlayerPosition(1));
					centerVector.z -= 5f;
					scrollingText.ShowScrolling("SKIPPED", centerVector, new Vector2(0f, 0.015f), 1f);
				}
				Player.InrementRoundStat(Player.RoundStats.TimesSkipped, Globals.GetNextPlayerPosition(1));
				Deck.mSelf.Audio_Skipped();
				Globals.AdvanceNextPlayerPosition(2);
				ProfileScreen.IncrementRecordsValue(playerPosition, ProfileScreen.ProfileFields.Sevens_Played, 1f);
				Player.InrementRoundStat(Player.RoundStats.SevensPlayed, playerPosition);
			break;
			
			case Rank.Four:
				//TAKE ANOTHER TURN
				if(EffectManager.GetAvailableScrollingText(out scrollingText))
				{
					centerVector = Globals.GetCardCenterPosition(playerPosition);
					centerVector.z -= 5f;
					scrollingText.ShowScrolling("PLAY AGAIN", centerVector, new Vector2(0f, 0.015f), 1f);						
				}
				// An advance of 0 keeps the turn with the same player.
				Globals.AdvanceNextPlayerPosition(0);
				ProfileScreen.IncrementRecordsValue(playerPosition, ProfileScreen.ProfileFields.Fours_Played, 1f);
				Player.InrementRoundStat(Player.RoundStats.FoursPlayed, playerPosition);
				AudioPlayPlayed();
			break;
			
			case Rank.Two:
				//store this player reference
				if(mPlayerOfTheFirstTwo == null)
				{
					// Only the first Two of a chain records its player; later Twos leave it.
					Globals.GetPlayerForPosition(playerPosition, out mPlayerOfTheFirstTwo);
				}

				AudioPlayPlayed();
				// If the next player holds a Two, the chain carries on and the turn simply passes.
				if(Deck.CountCardsInPositionForRank(Globals.GetNextPlayerPosition(1), PlayingCard.Rank.Two)  > 0)
				{
					//NEXT PLAYER HAS AT LEAST 1 TWO - DON'T DEAL
					Globals.AdvanceNextPlayerPosition();
				}
				else
				{
					// The penalty is two cards per active Two counted at the start of this method.
					// For example, 3 active Twos give 6 cards.
					int penaltyCardCount = activeTwos * 2;
					if(activeTwos == 8)
					{
						ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.TwoTimer);
						ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.TwoImpossible);
					}
					else if(activeTwos > 3 && Deck.CountActivePileCardsForPreviousPosition(Globals.CardPosition.Player_Bottom) > 1)
					{
						ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.TwoTimer);
					}

					// Elimination credit goes to the bottom player only when that player started
					// the chain.
					if(mPlayerOfTheFirstTwo.m_CardPosition == Globals.CardPosition.Player_Bottom)
					{
						Player.SetPlayersNuked(Globals.GetNextPlayerPosition(1));
						CheckAwardStatus_Ruthless();

						if(ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
						{
							Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Round]++;	
							Player.mAwardStats[(int)Player.AwardStats.EliminationsByTwo]++;	
							Player.mAwardStats[(int)Player.AwardStats.PlayersEliminated_Match]++;	
							SharedCode.LeaderBoardStats.IncrementValue(SharedCode.LeaderBoardStats.StatsType.Players_Eliminated, 1f);
						}
					}
					//check that the person who possibly just nuked them, is the same person who originally queued up the two's
					else if(Globals.GetNextPlayerPosition(1) == mPlayerOfTheFirstTwo.m_CardPosition && playerPosition == Globals.CardPosition.Player_Bottom)
					{
						ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.What_Goes_Around_Comes_Around);
					}

					//PENALIZE THE NEXT PLAYER
					Globals.CardPosition penaltyPosition = Globals.GetNextPlayerPosition(1);
					// The penalized player is also skipped by the advance of 2 below, and the pile
					// is deactivated so the chain ends.
					IconFrame.AddProgressBlock(playerPosition);
					Player.InrementRoundStat(Player.RoundStats.TimesNuked, penaltyPosition);
					Player.InrementRoundStat(Player.RoundStats.CardsDrawn, penaltyPosition, penaltyCardCount);
					Deck.DealPenaltyCards(penaltyCardCount, penaltyPosition, PlayingCard.PenaltyCardType.Two);
					Deck.mSelf.Audio_Alarm(false);
					
					//INCREMENT THE LAST HIGHEST TWO CHAIN REACTED AND SET ALL ACTIVE TWO CARDS TO INACTIVE
					ProfileScreen.IncrementRecordsValue(mPlayerOfTheFirstTwo.m_CardPosition, ProfileScreen.ProfileFields.Largest_Two_Chain, activeTwos);
					Deck.DeactivateAllPileCards();
					Globals.AdvanceNextPlayerPosition(2);
					
					//SHOW THE R.I.P. STATUS IF APPLICABLE
					if(ProfileScreen.mGameType == ProfileScreen.GameType.Elimination)
					{
						IconFrame.SetEliminated(penaltyPosition, true);
					}
					// Cleared so the next Two starts a new chain.
					mPlayerOfTheFirstTwo = null;
				}
				ProfileScreen.IncrementRecordsValue(playerPosition, ProfileScreen.ProfileFields.Twos_Played, 1f);
				Player.InrementRoundStat(Player.RoundStats.TwosPlayed, playerPosition);
			break;
			
			default:
				//NONE OF THE ABOVE, ADVANCE THE PLAYER
				Globals.AdvanceNextPlayerPosition();
				AudioPlayPlayed();
				break;
		}

		Globals.CardPosition winnerPosition;
		// Checked after every play, whatever the rank.
		if(Deck.IsGameOver(out winnerPosition, false))
		{
			//GAME IS OVER, SHOW THE RESULTS
			EndGame(winnerPosition, activeFours);
		}
	}

	/// <summary>
	/// Awards depend on this final card's rank and on whether Fours were active, and they go to the
	/// bottom player only. HandleRoundOver runs for any winner.
	/// </summary>
	public void EndGame(Globals.CardPosition winnerPosition, int activeFours)
	{
		if(winnerPosition == Globals.CardPosition.Player_Bottom)
		{
			if(activeFours > 0)
			{
				ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Easy_Out);
			}
			if(m_rank == PlayingCard.Rank.Two && ProfileScreen.mGameType == ProfileScreen.GameType.Classic)
			{
				ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Parting_Gift);
			}
			if(m_rank == PlayingCard.Rank.Joker)
			{
				if(ProfileScreen.mGameType == ProfileScreen.GameType.Classic)
				{
					ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Salt_In_The_Wound);
				}

				if(activeFours > 0)
				{
					ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Smooth_Move);
				}
			}
		}

		Globals.HandleRoundOver(winnerPosition);
	}

	void CheckAwardStatus_Ruthless()
	{
		// Awarded only when every entry in Player.mPlayersNuked is true, which includes an empty
		// array.
		bool awardRuthless = true;
		for(int i=0; i < Player.mPlayersNuked.Length; i++)
		{
			if(!Player.mPlayersNuked[i])
			{
				awardRuthless = false;
				break;
			}
		}

		if(awardRuthless)
		{
			ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Ruthless);
		}
	}
	
	/// <summary>
	/// The next player is worked out when this runs, one second after the Joker, not when the Joker
	/// was played.
	/// </summary>
	void DealNukePenaltyCards()
	{
		//deal penalty cards to the next player
		Globals.CardPosition penaltyPosition = Globals.GetNextPlayerPosition(1);

		Player.InrementRoundStat(Player.RoundStats.TimesNuked, penaltyPosition);
		Player.InrementRoundStat(Player.RoundStats.CardsDrawn, penaltyPosition, 5);
		Deck.DealPenaltyCards(5, penaltyPosition, PlayingCard.PenaltyCardType.Joker);
		
		//deactivate all the cards in the pile, because otherwise they get in the way 
		//of the current player playing (two's and four's) in a later card move. to be re-activated eventually.
		Deck.DeactivateAllPileCards();
	}

	public void CardMoveStarted()
	{
		HandlePositionChanged();

		// Sounds the alarm when a Two heads for the pile and the next player holds a Two.
		if(m_CardPosition == Globals.CardPosition.Pile && m_rank == PlayingCard.Rank.Two && Deck.CountCardsInPositionForRank(Globals.GetNextPlayerPosition(1), PlayingCard.Rank.Two) > 0)
		{
			Deck.mSelf.Audio_Alarm(true);
		};
	}

	/// <summary>
	/// UpdatePosition calls this before clearing m_AwaitingMove, so awaiting-move counts taken here
	/// can still include this card.
	/// </summary>
	public void CardMoveStopped()
	{
		if(m_PenaltyCardType != PenaltyCardType.None)
		{
			EffectManager.ShowSmallExplosion(transform);

			if(m_PenaltyCardType == PenaltyCardType.Joker)
			{
				//SuitChooseDialog
				int lastPositionCardIndex = 0;
				Deck.GetTopPileCardIndex(out lastPositionCardIndex);
				// The suit chooser is considered only when this is the last card awaiting a move
				// and a Joker tops the pile. A game over found at that point ends the game
				// instead.
				if(Deck.CountCardsAwaitingMove() == 1 && lastPositionCardIndex > -1 && Deck.mCards[lastPositionCardIndex].m_rank == PlayingCard.Rank.Joker && !Deck.IsGameOver() && SuitChooseDialog.mSelf != null)
				{
					Globals.CardPosition winnerPosition;
					if(Deck.IsGameOver(out winnerPosition, true))
					{
						EndGame(winnerPosition, 0);
					}
					else
					{
						SuitChooseDialog.mSelf.ToggleVisibility(true);
						IconFrame.PlayerTimer_Show(Globals.mCurrentPlayerPosition);
					}
				}
			}
		}
		m_PenaltyCardType = PenaltyCardType.None;

		if(m_IsDealCard)
		{
			m_IsDealCard = false; 
		}
		
		// Removing this card from the head of the deal queue lets UpdatePosition start the next
		// queued card.
		if(Deck.mDealCardIdentities.Count > 0 && m_Identity == Deck.mDealCardIdentities[0])
		{
			Deck.mDealCardIdentities.RemoveAt(0);
		}

		// The hi-card check waits one second after the last awaiting card lands.
		if(m_IsHiCard && Deck.CountCardsAwaitingMove() <= 1)
		{
			Invoke("CallCheckHiCard", 1.0f);
		}
		
		if(m_CardPosition == Globals.CardPosition.Pile)
		{
			// Keeps only the top mMaxPileCardsToDisplay pile cards drawn, plus any active Twos.
			// For example, 25 pile cards with a limit of 10 leave order indices 15 to 24 visible.
			int totalInPile = Deck.CountCardsInPosition(Globals.CardPosition.Pile);
			for(int i=0; i < Deck.mTotalCardsInDeck; i++)
			{
				if(Deck.mCards[i].m_CardPosition == Globals.CardPosition.Pile)
				{
					Deck.mCards[i].m_MeshRenderer.enabled = ((Deck.mCards[i].m_OrderIndex >= totalInPile - mMaxPileCardsToDisplay) || (Deck.mCards[i].m_rank == Rank.Two && Deck.mCards[i].m_IsActive));

				}
			}
			// Landing on the pile counts as the play, so the rank's effect runs now.
			HandleCardPlayed_Begin();
		}
		else if(m_LastPosition == Globals.CardPosition.Deck)
		{
			AudioPlayDraw();
		}

		//reset the waiting on player var, and start the timer if it's not already running
		if(Globals.CurrentGameState == Globals.GameState.Playing && Deck.CountCardsAwaitingMove() <= 0)
		{
			// Once nothing awaits a move, the game waits on the current player and the timer is
			// shown.
			Globals.mWaitingOnPlayer = Globals.mCurrentPlayerPosition;
			IconFrame.PlayerTimer_Show(Globals.mCurrentPlayerPosition);
		}

		ToggleScale();
	}

	/// <summary>
	/// Invoke needs a method on this component, so this wraps the deck call.
	/// </summary>
	private void CallCheckHiCard()
	{
		Deck.mSelf.CheckHiCard();
	}

	/// <summary>
	/// Texture and movement run at the fixed step, which is why the move and spin speeds are per
	/// tick.
	/// </summary>
	void FixedUpdate()
	{
		if(PauseButton.GamePaused)
			return;

		SetSourceRect();
		UpdatePosition();
	}
	
	/// <summary>
	/// Input and colour are handled per rendered frame.
	/// </summary>
	void Update()
	{
		if(PauseButton.GamePaused)
			return;

		UpdateCard();
	}

	void UpdatePosition()
	{
		// HUD cards and frozen cards are never repositioned here.
		if(m_CardPosition == Globals.CardPosition.HUD || m_FreezePositionUntilMoved)
		{
			return;
		}

		//update the position as we drag it around
		if(Globals.mSelectedCard != null && Globals.mSelectedCard.m_Identity == m_Identity)
		{	

			// A dragged card follows the mouse, shifted left and up by half the bounds extents
			// magnitude. Its z is 3 less than the pile's.
			Vector3 mousePosition = m_Camera.ScreenToWorldPoint(Input.mousePosition);
			float cardWidth = m_MeshRenderer.bounds.extents.magnitude * 0.5f;
			m_Transform.position = new Vector3(mousePosition.x - cardWidth, mousePosition.y + cardWidth, Globals.GetCardCenterPosition(Globals.CardPosition.Pile).z-3.0f);
		}
		else if(m_AwaitingMove)
		{
			// Only one move runs at a time: the head of the deal queue when there is one, and only
			// while no other card is moving.
			if(Deck.mDealCardIdentities.Count <= 0 || Deck.mDealCardIdentities[0] == m_Identity)
			{
				Vector3 adjustedPosition = GetAdjustedPosition();
				Vector2 destinationPosition = new Vector2(adjustedPosition.x, adjustedPosition.y);
				Vector2 currentPosition = m_Transform.position;
				m_DistanceFromTarget = Vector2.Distance(destinationPosition, currentPosition);
				// Beyond 0.25 units the card steps closer; within that it snaps to its slot and
				// its arrival is handled.
				if(m_DistanceFromTarget > 0.25f)
				{
					if(!m_CardIsMoving && Deck.CountCardsMoving() <= 0)
					{
						CardMoveStarted();
						m_CardIsMoving = true;
					}

					if(m_CardIsMoving)
					{
						if(m_LastPosition == Globals.CardPosition.Deck || m_CardPosition == Globals.CardPosition.Pile)
						{
							// A card drawn from the deck, or bound for the pile, travels at the
							// deck's depth plus 1.
							adjustedPosition.z = Globals.GetCardCenterPosition(Globals.CardPosition.Deck).z + 1f;
						}

						// MoveTowards never overshoots. For example, a speed of 0.2 gives a deal
						// card steps of 0.5.
						destinationPosition = Vector2.MoveTowards(currentPosition, destinationPosition, m_IsDealCard ? m_MoveSpeed * 2.5f : m_MoveSpeed);
						m_Transform.position = new Vector3(destinationPosition.x, destinationPosition.y, adjustedPosition.z);
						m_Transform.Rotate(Vector3.forward, m_SpinSpeed);
					}
				}
				else
				{
					CardMoveStopped();
					m_AwaitingMove = false;
					m_CardIsMoving = false;
					// Snaps to the slot, including its stacked z.
					m_Transform.position = new Vector3(destinationPosition.x, destinationPosition.y, adjustedPosition.z);
				}
			}
		}
	}

	/// <summary>
	/// The bottom hand is drawn at full size; every other position is shrunk to 90% in x and y.
	/// </summary>
	public void ToggleScale()
	{
		switch(m_CardPosition)
		{
			case Globals.CardPosition.Player_Bottom:
				m_Transform.localScale = m_OriginalScale;
			break;
			
			default:
				m_Transform.localScale = new Vector3(m_OriginalScale.x * 0.9f, m_OriginalScale.y * 0.9f, m_OriginalScale.z);
			break;
		}
	}
	
	/// <summary>
	/// Puts the card back to its undealt state. A Joker also loses its suit.
	/// </summary>
	public void Reset()
	{
		if(m_rank == Rank.Joker)
		{
			m_suit = Suit.NoSuit;
		}
		m_overrideSuit = Suit.NoSuit;
		m_CardIsMoving = false;
		m_OrderIndex = -1;
		m_PenaltyCardType = PenaltyCardType.None;
		m_IsDealCard = false; 
		m_IsHiCard = false;
		m_IsActive = false;
		// Runs while the old position is still set, and is ignored while the tally is shown.
		FaceUp = false;
		m_AwaitingMove = false;
		m_CardPosition = Globals.CardPosition.None;
		m_LastPosition = Globals.CardPosition.None;
		m_HasBeenTallied = false;
		m_TallyStarted = false;
		m_IsHighestHiCard = false;
		m_Transform.localScale = m_OriginalScale;
		m_Transform.rotation = Quaternion.identity;
		m_FreezePositionUntilMoved = false;
	}

	/// <summary>
	/// Turns the card face up on every call. It adds points only on the first call after Reset and
	/// returns true only then.
	/// </summary>
	public bool TallyCard_Start()
	{
		FaceUp = true;

		if(!m_TallyStarted)
		{
			m_TallyStarted = true;

			TallyCard_End();
			return true;
		}

		return false;
	}
	
	public void TallyCard_End()
	{
		m_HasBeenTallied = true;
		Player player = null;
		// Points go to the card's owner only once a round winner is set. In Classic every hand
		// scores; in other modes the winner's hand does not.
		if(Globals.GetPlayerForPosition(m_CardPosition, out player) && Globals.mRoundWinner != Globals.CardPosition.None && (ProfileScreen.mGameType == ProfileScreen.GameType.Classic || Globals.mRoundWinner != m_CardPosition))
		{
			player.AddPoints(GetCardPoints());//do the player's deal tally work...
		}
	}
	
	/// <summary>
	/// 3D distance from the card to its position's centre.
	/// </summary>
	float DistanceFromTarget()
	{
		Vector3 centerPosition = Globals.GetCardCenterPosition(m_CardPosition);
		return DistanceFromTarget(centerPosition);		
	}
	
	float DistanceFromTarget(Vector3 centerPosition)
	{
		return Vector3.Distance(m_Transform.position, centerPosition);
	}
	
	/// <summary>
	/// Always chooses the face-up cell for the card's own suit and rank and writes its offset and
	/// scale to the material.
	/// </summary>
	public void InitSourceRect()
	{
		//the position in array is translated
		int sourceRect = GetSourceRectIndex(m_suit, m_rank, true);
		m_RendererMaterial = m_MeshRenderer.materials[0];
		Vector2 tiling, offset;
		GetSourceRectForIndex(sourceRect, out tiling, out offset);
		m_RendererMaterial.SetTextureOffset("_MainTex", offset);
		m_RendererMaterial.SetTextureScale("_MainTex", tiling);
	}

	void SetSourceRect()
	{
		if (m_CardPosition == Globals.CardPosition.Deck)
			return;

		// An override suit on the pile first shows the suit-only card over this one and hides the
		// face. Once this card is covered and nothing is moving or awaiting a move, the override
		// is dropped. A card off the pile drops it at once.
		if(m_overrideSuit != Suit.NoSuit)
		{
			if(m_CardPosition == Globals.CardPosition.Pile)
			{
				if(!Deck.mPlayingCardSuitOnly.gameObject.activeInHierarchy)
				{
					Deck.mPlayingCardSuitOnly.Show(m_overrideSuit);
					Deck.mPlayingCardSuitOnly.transform.rotation = m_Transform.rotation;
					Deck.mPlayingCardSuitOnly.transform.position = m_Transform.position;
					Deck.mPlayingCardSuitOnly.transform.localScale = m_Transform.localScale;
					m_MeshRenderer.enabled = false;
				}
				else if(!IsTopmostCardInPosition() && Deck.CountCardsMoving() <= 0 && Deck.CountCardsAwaitingMove() <= 0)
				{
					m_overrideSuit = Suit.NoSuit;
					Deck.mPlayingCardSuitOnly.Hide();
					m_MeshRenderer.enabled = true;
				}
			}
			else
			{
				m_overrideSuit = Suit.NoSuit;
				Deck.mPlayingCardSuitOnly.Hide();
				m_MeshRenderer.enabled = true;;
			}
		}
		// The index here only chooses which back to show; the front texture is set by
		// InitSourceRect.
		int sourceRect = GetSourceRectIndex(m_suit, m_rank, m_faceUp);
		
		if(Globals.CurrentGameState == Globals.GameState.Playing)
		{
			if(sourceRect == 45 && !m_faceUp)
			{
				// A face-down card in the current hand of a seat other than the bottom, with no
				// dialog open and nothing pending, alternates to back 55, which also asks for the
				// outline.
				if(!LastCardDialog.mSelf.m_IsVisible && !SuitChooseDialog.mSelf.m_IsVisible && Globals.mCurrentPlayerPosition != Globals.CardPosition.Player_Bottom && 
				   m_CardPosition == Globals.mCurrentPlayerPosition && Globals.GetPlayerExistsForPosition(m_CardPosition) && Deck.CountCardsAwaitingMove() <= 0)
				{ 
					Player player;
					Globals.GetPlayerForPosition(Globals.mCurrentPlayerPosition, out player);
					player.UpdateCardBackAlternating();
					if(player.ShowAlternateCardBack)
					{
						sourceRect = 55;
					}
				}
				
				//only update the sourcerect when the card is face down and showing
				if(!m_faceUp)
				{
					ToggleCardBackByIndex(sourceRect);
				}
			}
			else if(m_CardPosition == Globals.CardPosition.Player_Bottom && Globals.mCurrentPlayerPosition == Globals.CardPosition.Player_Bottom && m_faceUp && IsPlayersTurn(Globals.CardPosition.Player_Bottom))
			{
				// On the bottom player's turn the outlines of playable cards blink with the
				// player's alternation. With no playable card, the deck's back blinks instead.
				if(IsCardPlayable())
				{
					Player player;
					Globals.GetPlayerForPosition(Globals.mCurrentPlayerPosition, out player);
					player.UpdateCardBackAlternating();
					ToggleOutline(player.ShowAlternateCardBack);
				}
				else if(!Deck.DoesPositionHavePlayableCard(Globals.mCurrentPlayerPosition))
				{
					Player player;
					Globals.GetPlayerForPosition(Globals.mCurrentPlayerPosition, out player);
					player.UpdateCardBackAlternating();
					if(HandLocation.mDeck_HandLocation != null)
					{
						HandLocation.mDeck_HandLocation.ToggleCardBack(player.ShowAlternateCardBack);
					}
				}
			}
			
			// The deck's back stays off during other players' turns.
			if(Globals.mCurrentPlayerPosition != Globals.CardPosition.Player_Bottom && HandLocation.mDeck_HandLocation != null)
			{
				HandLocation.mDeck_HandLocation.ToggleCardBack(false);
			}
		}
	}

	/// <summary>
	/// A turn counts only when no dialog is open, no card is moving or awaiting a move, and no Two
	/// or Joker on the pile is active.
	/// </summary>
	public bool IsPlayersTurn(Globals.CardPosition position)
	{
		return Globals.mCurrentPlayerPosition == position && !LastCardDialog.mSelf.m_IsVisible && !SuitChooseDialog.mSelf.m_IsVisible &&
			Deck.CountCardsAwaitingMove() <= 0 && Deck.CountCardsMoving() <= 0 && Deck.CountActiveTwos() <= 0 && Deck.CountActiveJokers() <= 0;
	}
	
	public static int GetSourceRectIndex(Suit suit, Rank rank, bool faceUp)
	{
		// Centre suits return their own cells whatever faceUp is. Face up, a Joker returns 44 and
		// each real suit maps each rank to its cell. Face down, or with no match, the result is
		// 45.
		switch(suit)
		{
			case Suit.Clubs_Center:
				return 46;
			case Suit.Diamonds_Center:
				return 48;
			case Suit.Hearts_Center:
				return 47;
			case Suit.Spades_Center:
				return 49;
			default:
				if(faceUp)
				{
					if(rank == Rank.Joker)
						return 44;
					
					switch(suit)
					{
						case Suit.Hearts:
						switch(rank)
						{
							case Rank.Ace:
								return 22;
							case Rank.Eight:
								return 23;
							case Rank.Five:
								return 24;
							case Rank.Four:
								return 25;
							case Rank.Jack:
								return 26;
							case Rank.King:
								return 27;
							case Rank.Nine:
								return 28;
							case Rank.Queen:
								return 29;
							case Rank.Seven:
								return 57;
							case Rank.Six:
								return 53;
							case Rank.Ten:
								return 30;
							case Rank.Three:
								return 31;
							case Rank.Two:
								return 32;
						}
						break;
						case Suit.Diamonds:
						switch(rank)
						{
							case Rank.Ace:
								return 11;
							case Rank.Eight:
								return 12;
							case Rank.Five:
								return 13;
							case Rank.Four:
								return 14;
							case Rank.Jack:
								return 15;
							case Rank.King:
								return 16;
							case Rank.Nine:
								return 17;
							case Rank.Queen:
								return 18;
							case Rank.Seven:
								return 19;
							case Rank.Six:
								return 59;
							case Rank.Ten:
								return 51;
							case Rank.Three:
								return 20;
							case Rank.Two:
								return 21;
						}
						break;
					case Suit.Spades:
						switch(rank)
						{
							case Rank.Ace:
								return 33;
							case Rank.Eight:
								return 34;
							case Rank.Five:
								return 35;
							case Rank.Four:
								return 36;
							case Rank.Jack:
								return 37;
							case Rank.King:
								return 38;
							case Rank.Nine:
								return 39;
							case Rank.Queen:
								return 56;
							case Rank.Seven:
								return 50;
							case Rank.Six:
								return 40;
							case Rank.Ten:
								return 41;
							case Rank.Three:
								return 42;
							case Rank.Two:
								return 43;
						}
						break;
					case Suit.Clubs:
						switch(rank)
						{
							case Rank.Ace:
								return 0;
							case Rank.Eight:
								return 1;
							case Rank.Five:
								return 2;
							case Rank.Four:
								return 3;
							case Rank.Jack:
								return 4;
							case Rank.King:
								return 5;
							case Rank.Nine:
								return 6;
							case Rank.Queen:
								return 7;
							case Rank.Seven:
								return 8;
							case Rank.Six:
								return 9;
							case Rank.Ten:
								return 58;
							case Rank.Three:
								return 52;
							case Rank.Two:
								return 10;
							}
						break;
					}
				}
				return 45;
		}
	}
	
	public Vector3 GetAdjustedPosition()
	{
		return GetAdjustedPosition(m_CardPosition, m_OrderIndex);
	}

	/// <summary>
	/// Deck and pile cards sit at the position's centre, and Deck.SortCards runs on every call for
	/// them. Hand cards fan along one axis and drop z by 0.05 for each order index.
	/// </summary>
	static Vector3 GetAdjustedPosition(Globals.CardPosition cardPosition, int orderIndex)
	{
		Vector3 centerPosition;
		
		int totalInPosition = Deck.CountCardsInPosition(cardPosition);
		float cardSpacing = 0.2f;
		float zSpacing = 0.05f;
		float fixedPosition = 0;
		// The fan is centred with origin = total × 0.2 × 0.5. For example, a bottom hand of 5
		// gives 0.5, so order 0 sits at centre.x − 0.5 and order 4 at centre.x + 0.3.
		float origin = (totalInPosition) * cardSpacing * 0.5f;
		
		centerPosition = Globals.GetCardCenterPosition(cardPosition);
		
		switch(cardPosition)
		{
		case Globals.CardPosition.Deck:
		case Globals.CardPosition.Pile:
			Deck.SortCards(cardPosition);
			break;
		default:
			centerPosition.z -= (orderIndex * zSpacing);
			break;
		}
		
		//set the position (dynamic)
		switch(cardPosition)
		{
		// Left and top hands run the opposite way to right and bottom hands.
		case Globals.CardPosition.Player_Left:
			fixedPosition = centerPosition.y;
			fixedPosition += origin;
			break;
			
		case Globals.CardPosition.Player_Right:
			fixedPosition = centerPosition.y;
			fixedPosition -= origin;
			break;
			
		case Globals.CardPosition.Player_Top:
			fixedPosition = centerPosition.x;
			fixedPosition += origin;
			break;
			
		case Globals.CardPosition.Player_Bottom:
			fixedPosition = centerPosition.x;
			fixedPosition -= origin;
			break;
		}
		
		switch(cardPosition)
		{
		case Globals.CardPosition.Player_Left:
			fixedPosition -= cardSpacing * orderIndex;
			break;
		case Globals.CardPosition.Player_Right:
			fixedPosition += cardSpacing * orderIndex;
			break;
		case Globals.CardPosition.Player_Top:
			fixedPosition -= cardSpacing * orderIndex;
			break;
		case Globals.CardPosition.Player_Bottom:
			fixedPosition += cardSpacing * orderIndex;
			break;
		default:
			break;
		}
		switch(cardPosition)
		{
		case Globals.CardPosition.Deck:
		case Globals.CardPosition.Pile:
			break;
		default:
			switch(cardPosition)
			{
			case Globals.CardPosition.Player_Left:
				centerPosition.y = fixedPosition;
				break;
			case Globals.CardPosition.Player_Right:
				centerPosition.y = fixedPosition;
				break;
			case Globals.CardPosition.Player_Top:
				centerPosition.x = fixedPosition;
				break;
			case Globals.CardPosition.Player_Bottom:
				centerPosition.x = fixedPosition;
				break;
			}
			break;
		}

		return centerPosition;
	}
	
	/// <summary>
	/// Built on first use and not rebuilt later. Example: "Nine of Hearts\nPoints:  9\nActions:  No
	/// special actions".
	/// </summary>
	public string Caption
	{
		get
		{
			if(string.IsNullOrEmpty(m_caption))
			{
				m_caption = m_rank.ToString();
				if(m_rank != Rank.Joker)
				{
					m_caption += " of " + m_suit;
				}
				m_caption += "\nPoints:  " + GetCardPoints();
				m_caption += "\nActions:  " + GetCardActions();
			}
			return m_caption;
		}
	}
	
	/// <summary>
	/// Help text matching the effects HandleCardPlayed_End applies for each rank.
	/// </summary>
	public string GetCardActions()
	{
		switch(m_rank)
		{
			case Rank.Joker:
				return "Wild except on active Two's \n -Next player draws 5 cards";
				
			case Rank.Ace:
				return "Reverses the direction of play";
				
			case Rank.Jack:
				return "Wild except on active Two's";
				
			case Rank.Seven:
				return "Skips the next player";
				
			case Rank.Four:
				return "Take another turn";
				
			case Rank.Two:
				return "Next player must play a Two or\ndraw two cards for every active Two in the pile";
				
			default:
				return "No special actions";
		}
	}
	
	/// <summary>
	/// Joker 50, Ace 20, Jack, Queen and King 10; the rest give the enum value, so a Seven is 7.
	/// </summary>
	public int GetCardPoints()
	{
		switch(m_rank)
		{
			case Rank.Joker:
				return 50;
				
			case Rank.Ace:
				return 20;
				
			case Rank.Jack:
			case Rank.Queen:
			case Rank.King:
				return 10;
				
			default:
				return (int)m_rank;
		}
	}
}
