/*
 * Drives the screen shown during play: assigning the static Overlay property reorders the players,
 * then shows or hides the two 3D summary objects and switches music. Static entry points continue
 * to the next round or match, or leave the game; the exit paths first clear shared state in Deck,
 * Globals and PauseButton. Every Overlay assignment goes through mSelf, so an instance must have
 * run Start before any of these calls. DrawSummaryScreen lays out an immediate-mode GUI table with
 * one column per sorted player. Auto-rotation is switched off for as long as this component
 * exists.
 */
using UnityEngine;
using static SharedCode;

/// <summary>
/// Because of this attribute, Awake and OnDestroy also run in the editor, so AutoRotate is toggled
/// there as well.
/// </summary>
[ExecuteInEditMode()]
public class GamePlayScreen : MonoBehaviour
{
	/// <summary>
	/// The overlay currently shown. DrawSummaryScreen reads it to choose between round and match
	/// rows and values.
	/// </summary>
	public static GUIOverlay mGUIOverlay;

	public Vector2 m_ButtonSize = new Vector2(100, 30);
	public Vector2 m_HeaderOffset;
	public GUIStyle m_GUIStyle_Header;
    public Vector2 m_ContentOffset;
    public GUIStyle m_GUIStyle_LeaderCaption;
    /// <summary>
    /// Flipped by ToggleLeaderSwitch each time m_SwitchDelay seconds pass; m_LastSwitch holds the
    /// Time.time of the last flip.
    /// </summary>
    private bool m_ShowLeaderSwitch = false;
    private float m_SwitchDelay = 1.0f;
    private float m_LastSwitch = 0.0f;
    /// <summary>
    /// Assigned in Start. The Overlay setter dereferences it, so it must be set before Overlay is
    /// assigned.
    /// </summary>
    public static GamePlayScreen mSelf;
	/// <summary>
	/// Screen name of the first sorted player, captured when the next round starts;
	/// Globals.ResetMatch clears it.
	/// </summary>
	public static string mLastMatchLeader = string.Empty;

    private void Awake()
    {
        // The null check covers scenes where AutoRotate has no instance; OnDestroy re-enables it
        // with the same guard.
        if (AutoRotate.mSelf != null)
            AutoRotate.mSelf.enabled = false;
    }

	private void OnDestroy()
	{
		if (AutoRotate.mSelf != null)
			AutoRotate.mSelf.enabled = true;
	}
	
	private void Start()
	{
		mSelf = this;
	}

    private void FixedUpdate()
    {
        ToggleLeaderSwitch();
    }

    private void ToggleLeaderSwitch()
    {
        // Flips only once the delay has passed, e.g. delay 1.0 and last flip at 3.0: no flip at
        // 3.98, a flip at the first fixed step after 4.0, which then becomes the new m_LastSwitch.
        if (m_LastSwitch + m_SwitchDelay < Time.time)
        {
            m_LastSwitch = Time.time;
            m_ShowLeaderSwitch = !m_ShowLeaderSwitch;
        }
    }

	/// <summary>
	/// Set-only, so callers cannot read the overlay back through this property.
	/// </summary>
	public static GUIOverlay Overlay
	{
		set
		{
			mGUIOverlay = value;

			// Runs before the switch, so every assignment reorders players, including None.
			Player.LoadPlayersInPlaceOrder();

			switch(value)
			{
			// Only the requested summary is activated here. The other summary keeps its current
			// active state; assigning None hides both.
			case GUIOverlay.MatchSummary:
				mSelf.m_MatchSummary.gameObject.SetActive(true);
				mSelf.m_MatchSummary.LoadValues();
				MusicController.Play(MusicController.Clip.Postgame);
				break;
			case GUIOverlay.RoundSummary:
				mSelf.m_RoundSummary.gameObject.SetActive(true);
				mSelf.m_RoundSummary.LoadValues();
				MusicController.Play(MusicController.Clip.Postgame);
				break;
			default:
				mSelf.m_MatchSummary.gameObject.SetActive(false);
				mSelf.m_RoundSummary.gameObject.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// None = 0, RoundSummary = 1, MatchSummary = 2.
	/// </summary>
	public enum GUIOverlay
	{
		None = 0,
		RoundSummary,
		MatchSummary,
	}

	public SummaryScreen3D m_RoundSummary;
	public SummaryScreen3D m_MatchSummary;

	public static void ContinueNextRound()
	{
		// Clearing the overlay reloads players through the setter, so the leader is read only
		// after that reload.
		Overlay = GUIOverlay.None;
		if(Player.mSortedPlayers != null && Player.mSortedPlayers.Count > 0)
			mLastMatchLeader = Player.mSortedPlayers[0].m_ScreenName;

		MusicController.StartFadeOut(0.02f);

		Deck.mSelf.ShowRound();
	}
	
	
	public static void ContinueNextMatch()
	{
		Overlay = GUIOverlay.None;

		MusicController.StartFadeOut(0.02f);

		// ResetMatch sets mRound to 0 and ResetRound then increments it, so the first round of a
		// new match is round 1. Reversing these calls would leave the round at 0.
		Globals.ResetMatch();
		Globals.ResetRound();
		
		Deck.mSelf.OpenDoors();
	}

    private static void ResetDataforExit()
    {
        // Each card is destroyed and then removed from the front, so the list shrinks by one each
        // pass until it is empty.
        while (Deck.mCards.Count > 0)
        {
            GameObject.DestroyImmediate(Deck.mCards[0].gameObject);
            Deck.mCards.RemoveAt(0);
        }

        Deck.mDealCardIdentities.Clear();
        // Once Deck.mSelf is null, GetCardCenterPosition falls back to the origin, and anything
        // that dereferences Deck.mSelf needs a new deck first.
        Deck.mSelf = null;
        Globals.CurrentGameState = Globals.GameState.Pregame;
        Globals.mHighlightedCard = null;
        Globals.mSelectedCard = null;
        Globals.mShowCardTally = false;
        Globals.mWaitingOnPlayer = null;

        PauseButton.GamePaused = false;

        // This still goes through mSelf, so a GamePlayScreen instance must exist when either exit
        // path runs.
        GamePlayScreen.Overlay = GamePlayScreen.GUIOverlay.None;
        MusicController.Play(MusicController.Clip.Menu);
    }
    
    public static void ExitToMenu()
    {
        ResetDataforExit();

        // The menu path drops the network connection before loading its scene. ExitToLobby keeps
        // the connection and loads through PhotonNetwork.
        PhotonNetwork.Disconnect();
        Application.LoadLevel("GameLobby");
	}

    public static void ExitToLobby()
    {
        ResetDataforExit();

        PhotonNetwork.LoadLevel("RoomLobby");
    }

    /// <summary>
    /// Rows are Place, Name, Points, Rounds Won (match only) and then the stats. Each cell sits
    /// columnSpace further right, e.g. a width of 500 gives 100 per column: the label at the
    /// offset, the first player at +100, and the second at +200.
    /// </summary>
    private void DrawSummaryScreen(Rect BGRect)
    {
        Rect contentRect = BGRect;
        contentRect.x += m_ContentOffset.x;
        contentRect.y += m_ContentOffset.y;

        float columnSpace = BGRect.width * 0.2f; ;

        // Place
        GUI.Label(contentRect, "Place");

        string strPlace = string.Empty;
        // Always draws four place headers, whatever the number of players.
        for (int ind = 0; ind < 4; ++ind)
        {
            contentRect.x += columnSpace;
            switch (ind)
            {
                case 0:
                    strPlace = "1ST";
                    break;
                case 1:
                    strPlace = "2ND";
                    break;
                case 2:
                    strPlace = "3RD";
                    break;
                case 3:
                    strPlace = "4TH";
                    break;
                default:
                    break;
            }
            GUI.Label(contentRect, strPlace);
        }

        // Vertical distance between successive rows.
        float posYModOffset = 16;
        // Players
        contentRect = BGRect;
        contentRect.x += m_ContentOffset.x;
        contentRect.y += m_ContentOffset.y + posYModOffset;
        GUI.Label(contentRect, "Name");
        for (int ind = 0; ind < Player.mSortedPlayers.Count; ++ind)
        {
            contentRect.x += columnSpace;
            GUI.Label(contentRect, Player.mSortedPlayers[ind].m_ScreenName);
        }

        // Points
        contentRect.x = BGRect.x + m_ContentOffset.x;
        contentRect.y += posYModOffset;
        GUI.Label(contentRect, "Points");
        for (int ind = 0; ind < Player.mSortedPlayers.Count; ++ind)
        {
            contentRect.x += columnSpace;
            GUI.Label(contentRect, Player.mSortedPlayers[ind].m_Points.ToString());
        }

        // Rounds Won
        contentRect.x = BGRect.x + m_ContentOffset.x;
        contentRect.y += posYModOffset;
        // Only the match summary shows this row. A player with zero rounds won gets a blank cell.
        if (mGUIOverlay == GUIOverlay.MatchSummary)
        {
            GUI.Label(contentRect, "Rounds Won");
            for (int ind = 0; ind < Player.mSortedPlayers.Count; ++ind)
            {
                contentRect.x += columnSpace;
                if (Player.mSortedPlayers[ind].m_RoundsWon > 0)
                    GUI.Label(contentRect, Player.mSortedPlayers[ind].m_RoundsWon.ToString());
            }

            contentRect.x = BGRect.x + m_ContentOffset.x;
            contentRect.y += posYModOffset;
        }

        // Stats
        for (int statsIndex = 0; statsIndex < (int)Player.RoundStats.LastEnum; statsIndex++)
        {
            if (mGUIOverlay == GUIOverlay.RoundSummary)
            {
                switch ((Player.RoundStats)statsIndex)
                {
                    case Player.RoundStats.CardsDrawn:
                    case Player.RoundStats.FastestLastCard:
                        break;
                    default:
                        continue;
                }
            }

            GUI.Label(contentRect, Player.GetRoundStatDescription((Player.RoundStats)statsIndex));
            for (int playerIndex = 0; playerIndex < Player.mSortedPlayers.Count; playerIndex++)
            {
                contentRect.x += columnSpace;
                float stat = 0.0f;
                // The value is looked up by each player's m_position, as a round or a match value
                // depending on the overlay.
                if (mGUIOverlay == GUIOverlay.RoundSummary)
                    stat = Player.GetRoundStatValue((Player.RoundStats)statsIndex, Player.mSortedPlayers[playerIndex].m_position);
                else
                    stat = Player.GetMatchStatValue((Player.RoundStats)statsIndex, Player.mSortedPlayers[playerIndex].m_position);
                // A value of zero or less shows "-". FastestLastCard shows two decimals, e.g.
                // 3.456 becomes "3.46s". Other stats are cast to int, so 7.9 shows "7".
                if (stat > 0)
                {
                    if ((Player.RoundStats)statsIndex == Player.RoundStats.FastestLastCard)
                        GUI.Label(contentRect, stat.ToString("f2") + "s");
                    else
                        GUI.Label(contentRect, ((int)stat).ToString());
                }
                else
                    GUI.Label(contentRect, "-");
            }
            contentRect.x = BGRect.x + m_ContentOffset.x;
            contentRect.y += posYModOffset;
        }
    }
}
