using UnityEngine;

public class IconFrameMeter : MonoBehaviour
{

    /// <summary>
    /// A turn lasts 15 seconds.
    /// </summary>
    private const float		mTurnTimeLimit = 15.0f;
    private GameObject		m_GameObj = null;
    private Material		m_Material = null;
    private float			m_TurnTimeStarted = 0;
    private IconFrame		m_Parent = null;

	private static bool		mBypassMeters = false;

    void Awake()
	{
        m_GameObj = gameObject;
        m_Material = GetComponent<MeshRenderer>().material;
        m_Parent = GetComponentInParent<IconFrame>();
	}

    public float TurnTimeRemaining
    {
        get
        {
            // The fraction of the turn left, from 1 down to 0. For example, 6 s in gives 1 - 6/15
            // = 0.6. After 15 s it stays at 0.
            return 1 - Mathf.Clamp01((Time.time - m_TurnTimeStarted) / mTurnTimeLimit);
        }
    }

    void Start()
    {
        Hide();
    }

    void Update()
    {
        // The turn clock stands still while the game is paused
        if(PauseButton.GamePaused)
        {
            // Moving the start forward by each paused frame keeps the elapsed time unchanged.
            m_TurnTimeStarted += Time.deltaTime;
            return;
        }

        float tTimeLeft = TurnTimeRemaining;

        if(m_Material != null)
        {
            // The fill is updated before the state check.
            m_Material.SetFloat("_FilledAmount", tTimeLeft);
        }

        if(Globals.CurrentGameState != Globals.GameState.Playing)
        {
            Hide();
            return;
        }

        // Hide deactivates the meter so Update stops, which means the penalty fires once per Show.
        if(tTimeLeft <= 0)
        {
            // If we are in a room, only the bottom (local) position sends the penalty to everyone
            // Otherwise the penalty is applied locally
            bool suitChooseDialogVisible = SuitChooseDialog.mSelf.m_IsVisible;

            if(PhotonNetwork.inRoom)
            {
                // We are the only ones allowed to apply the penalty, send it
                if(m_Parent.m_CardPosition == Globals.CardPosition.Player_Bottom)
                {
                    // In a room, only the local bottom seat sends the penalty. Other seats' meters
                    // just hide, and the RPC reaches every device, the sender included.
                    NetworkMessageManager.mSelf.SendApplyTimeoutPenalty(Globals.CardPosition.Player_Bottom, suitChooseDialogVisible);
                }
            }
            else
            {
                // Not a server client, apply locally
                IconFrameMeter.ApplyTimeoutPenalty(m_Parent.m_CardPosition, suitChooseDialogVisible);
            }

            Hide();
        }
    }

    // This is a static function because sometimes the meter doesn't exist
    public static void ApplyTimeoutPenalty(Globals.CardPosition position, bool suitChoose)
    {
        // The checks run in order: active twos, active fours, an open suit choice, then the normal
        // case.
        int tActiveTwos = Deck.CountActiveTwos();
        int tActiveFours = Deck.CountActiveFours();

        // If they are holding a playable card, auto-play the best card and continue
        if(tActiveTwos > 0)
        {
            int tPlayerIndex = 0;
            if(Globals.GetPlayerIndexForPosition(position, out tPlayerIndex))
            {
                if(position == Globals.CardPosition.Player_Bottom)
                {
                    // Only the local seat auto-plays, and it is still dealt a timeout card. This
                    // branch does not advance the turn.
                    Globals.mPlayers[tPlayerIndex].AutoPlayBestCard();
                }

                Deck.DealPenaltyCards(1, position, PlayingCard.PenaltyCardType.Timeout);
            }
        }
        else if(tActiveFours > 0)
        {
            // If they are holding a four card, deal a card and advance the round
            Deck.DealPenaltyCards(1, position, PlayingCard.PenaltyCardType.Timeout);
            Globals.AdvanceNextPlayerPosition(1);
        }
        else if(suitChoose)
        {
            // If they never chose a suit, just apply a card and close the suit choose dialog
            Deck.DealPenaltyCards(1, position, PlayingCard.PenaltyCardType.Timeout);
            if(position == Globals.CardPosition.Player_Bottom)
            {
                SuitChooseDialog.mSelf.AutoChooseSuit();
                SuitChooseDialog.mSelf.ToggleVisibility(false);
            }
        }
        else
        {
            // Else deal two cards if they have no playable cards
            if(!Deck.HasAnyPlayableCards(position))
            {
                Deck.DealPenaltyCards(2, position, PlayingCard.PenaltyCardType.Timeout);
                Globals.AdvanceNextPlayerPosition(1);
            }
            else
            {
                // If they missed the playable card, penalize them
                Deck.DealPenaltyCards(1, position, PlayingCard.PenaltyCardType.Timeout);
                Globals.AdvanceNextPlayerPosition(1);
            }
        }
    }

    public void Hide()
    {
        m_GameObj.SetActive(false);
    }

    public void Show()
    {
		if(mBypassMeters == true)
			return;

        // Each Show restarts the full 15 seconds.
        m_TurnTimeStarted = Time.time;

        if(m_Material != null)
        {
            m_Material.SetFloat("_FilledAmount", 1f);
        }

        m_GameObj.SetActive(true);
    }
}
