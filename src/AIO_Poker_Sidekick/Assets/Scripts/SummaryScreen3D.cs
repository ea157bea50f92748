/*
 * Shows the standings table after a round or a match and lets the player continue, start the next
 * match or leave. LoadValues fills the title, a leader line and five text columns: one of labels
 * and four of players in place order. It then saves profiles and shows an upload message 1.5
 * seconds later. Each physics step blinks the leader line once a second. On the master client, it
 * also sends the next-round message five seconds after LoadValues. Start wires the buttons and
 * deactivates the object, so the screen stays hidden until something activates it.
 */
using UnityEngine;

public class SummaryScreen3D : MonoBehaviour 
{	
	public TextMesh m_Title;
	public TextMesh m_Descriptions;
	public TextMesh m_First;
	public TextMesh m_Second;
	public TextMesh m_Third;
	public TextMesh m_Fourth;
	public TextMesh m_Leader;
	public MainMenuButton m_Continue;
	public MainMenuButton m_NextMatch;
	public MainMenuButton m_MainMenu;
	
	private bool m_ShowLeaderSwitch = false;
	private float m_LastSwitch = 0;
	private float m_SwitchDelay = 1f;
	public SummaryType m_SummaryType = SummaryType.RoundSummary;
	
	/// <summary>
	/// The time at which LoadValues ran; the master client's automatic continue counts from here.
	/// </summary>
	float m_RoundSummaryShown = 0f;
	float m_RoundSummaryDuration = 5f;

	public enum SummaryType
	{
		RoundSummary,
		MatchSummary
	}
	
	// Use this for initialization
	void Start () 
	{
		if(m_Continue != null)
		{
			m_Continue.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_Continue_ButtonClicked);
		}
		if(m_NextMatch != null)
		{
			m_NextMatch.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_NextMatch_ButtonClicked);
		}
		if(m_MainMenu != null)
		{
			m_MainMenu.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_MainMenu_ButtonClicked);
		}
		
		gameObject.SetActive(false);
	}
	
	void m_RemoveAds_ButtonClicked (object sender, string caption)
	{
	}
	
	void m_MainMenu_ButtonClicked (object sender,string caption)
	{
		// In a Photon room, leaving goes back to the lobby; otherwise it goes to the main menu.
		if(PhotonNetwork.inRoom)
            GamePlayScreen.ExitToLobby();
        else
            GamePlayScreen.ExitToMenu();
	}
	
	void m_NextMatch_ButtonClicked (object sender, string caption)
	{
        GamePlayScreen.ContinueNextMatch();
	}
	
	void m_Continue_ButtonClicked (object sender, string caption)
	{
        GamePlayScreen.ContinueNextRound();
	}
	
	void FixedUpdate()
	{
		ToggleLeaderSwitch();
	}
	
	void ToggleLeaderSwitch()
	{
		// Every m_SwitchDelay seconds, 1 by default, the leader renderer flips on or off, which
		// makes it blink.
		if(m_LastSwitch + m_SwitchDelay < Time.time)
		{
			m_LastSwitch = Time.time;
			m_ShowLeaderSwitch = !m_ShowLeaderSwitch;
			m_Leader.GetComponent<Renderer>().enabled = m_ShowLeaderSwitch;
		}

		// Only the master client auto-continues, five seconds after LoadValues; it tells the
		// others through the network and hides itself. A screen without a Continue button only
		// resets the timer.
		if(PhotonNetwork.isMasterClient && m_RoundSummaryShown + m_RoundSummaryDuration < Time.time)
		{
			m_RoundSummaryShown = 0;
			if(m_Continue != null)
			{
				NetworkMessageManager.mSelf.SendContinueNextRound();
				gameObject.SetActive(false);
			}
		}
	}
	
	public void LoadValues()
	{
		m_RoundSummaryShown = Time.time;
		Player.LoadPlayersInPlaceOrder();
		switch(m_SummaryType)
		{
		case SummaryType.RoundSummary:
			{
			
			m_Title.text = "ROUND " + Globals.mRound + " SUMMARY";
			
			string leader = string.Empty;
			if((Player.mSortedPlayers != null) && (Player.mSortedPlayers.Count > 0))
				leader = Player.mSortedPlayers[0].m_ScreenName;
			
			// Compared with GamePlayScreen.mLastMatchLeader to choose between "still in the lead"
			// and "has taken the lead". With no players, the name is empty.
			if(leader == GamePlayScreen.mLastMatchLeader)
				leader += " is still in the lead!";
			else
				leader += " has taken the lead!";
			
			m_Leader.text = leader;
			
			// In a room the Continue button is hidden, and the master client moves everyone on
			// automatically instead.
			if(PhotonNetwork.inRoom) 
			{
				m_Continue.gameObject.SetActive(false);
			}
			}
			break;
		case SummaryType.MatchSummary:
			{
			m_Title.text = "MATCH SUMMARY";
			
			string leader = string.Empty;
			if((Player.mSortedPlayers != null) && (Player.mSortedPlayers.Count > 0))
				leader = Player.mSortedPlayers[0].m_ScreenName;
			
			m_Leader.text = leader + " wins the match!";
			}
			break;
		}
		
		// Column -1 holds the row labels, and 0 to 3 the players by place. All columns use the
		// same stat filter, so the rows line up.
		m_Descriptions.text = GetCaptionForColumn(-1);
		m_First.text = GetCaptionForColumn(0);
		m_Second.text = GetCaptionForColumn(1);
		m_Third.text = GetCaptionForColumn(2);
		m_Fourth.text = GetCaptionForColumn(3);
		
		ProfileScreen.SaveProfiles();
		// Profiles are saved now; the upload message appears 1.5 seconds later.
		Invoke("UploadStats",1.5f);
	}
	
	void UploadStats()
	{
		SavingMessage.mSelf.Show(m_SummaryType == SummaryType.MatchSummary ? "Uploading Stats..." : "Uploading Stats...");
	}
	
	/// <summary>
	/// Builds one column as newline-separated cells. Round summaries list only CardsDrawn and
	/// FastestLastCard. Match summaries list every stat below LastEnum, plus an extra Rounds Won
	/// row.
	/// </summary>
	string GetCaptionForColumn(int index)
	{
		string result = string.Empty;
		switch(index)
		{
		case -1:
			result += "Place\nName\nPoints\n";
			
			if(m_SummaryType == SummaryType.MatchSummary)
			{
				result += "Rounds Won\n";
			}
			
			for(int i = 0;i < (int)Player.RoundStats.LastEnum; i++)
			{
				switch(m_SummaryType)
				{
				case SummaryType.RoundSummary:
					switch((Player.RoundStats)i)
					{
					case Player.RoundStats.CardsDrawn:
					case Player.RoundStats.FastestLastCard:
						break;
					default:
						continue;
					}
					break;
				}
				
				result += Player.GetRoundStatDescription((Player.RoundStats)i) + "\n";
			}
			return result;
		case 0:
			result += "1ST\n";
			break;
		case 1:
			result += "2ND\n";
			break;
		case 2:
			result += "3RD\n";
			break;
		case 3:
			result += "4TH\n";
			break;
		}
		
		// A column beyond the number of sorted players is blank; for example, with three players
		// the 4TH column shows nothing, heading included.
		if(index >= Player.mSortedPlayers.Count)
			return string.Empty;
		
		result += Player.mSortedPlayers[index].m_ScreenName + "\n";
		result += Player.mSortedPlayers[index].m_Points + "\n";
		
		if(m_SummaryType == SummaryType.MatchSummary)
		{
			result += Player.mSortedPlayers[index].m_RoundsWon + "\n";
		}
		
		for(int i = 0;i < (int)Player.RoundStats.LastEnum; i++)
		{
			switch(m_SummaryType)
			{
			case SummaryType.RoundSummary:
				switch((Player.RoundStats)i)
				{
				case Player.RoundStats.CardsDrawn:
				case Player.RoundStats.FastestLastCard:
					break;
				default:
					continue;
				}
				break;
			}
			
			float val = 0;
			
			if(m_SummaryType == SummaryType.RoundSummary)
				val = Player.GetRoundStatValue((Player.RoundStats)i,Player.mSortedPlayers[index].m_position);
			else
				val = Player.GetMatchStatValue((Player.RoundStats)i,Player.mSortedPlayers[index].m_position);
			
			// Zero or negative values show "-". FastestLastCard shows seconds to two places, so
			// 3.456 becomes "3.46s". Other stats are cut to whole numbers, so 4.9 becomes "4".
			if(val > 0)
				if(i == (int)Player.RoundStats.FastestLastCard)
					result += val.ToString("f2") + "s\n";
				else
					result += ((int)val) + "\n";
			else
				result += "-\n";
		}
		
		return result;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
