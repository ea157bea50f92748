/*
 * Shows a downloaded leaderboard as rows drawn with immediate-mode GUI over a 3D screen, with
 * buttons to sign in or out, join and go back. Awake wires the buttons and the scroll bar and
 * reads the signed-in user. Start measures the on-screen value area, subscribes to the download
 * event and only then calls Initialize, which requests the data, so the handler is attached before
 * a response can arrive. The response is parsed into the static mDocStatistics. OnGUI reads it
 * every frame and draws one page of rows, starting at the index the scroll bar sets.
 */
using UnityEngine;
using System;
using System.Xml;

public class ScreenLeaderboard : MonoBehaviour {

	/// <summary>
	/// Parsed leaderboard response. Each child of the root element is one player row whose
	/// attributes OnGUI reads. It is static, so Awake clears it for each new screen.
	/// </summary>
	public static XmlDocument mDocStatistics;
	public Clickable3DObject m_Button_SignIn;
	public Clickable3DObject m_Button_Join;
	public Clickable3DObject m_Button_Back;

	public TextMesh m_SignInStatusText;
	public TextMesh m_DownloadStatusText;

	public TextMesh m_Value_Rank;
	public TextMesh m_Value_Name;
	public TextMesh m_Value_Rounds;
	public TextMesh m_Value_Matches;
	public TextMesh m_Value_Points;
	public ScrollBar m_ScrollBar;
	public MeshRenderer m_TopBorder;
	public MeshRenderer m_BottomBorder;
	private float m_TextHeight;
	public Transform m_ValuesRoot;
	private Vector3 m_ValuesRootInitialPos;
	public MeshRenderer m_ValueAreaGuide;
	public GUIStyle m_StatStyle;
	private Rect m_ValueAreaBounds;
	/// <summary>
	/// Column anchors in the order rank, name, matches, rounds, points. OnGUI takes each column's x
	/// from its index and the first row's y from index 0.
	/// </summary>
	private Vector3[] m_ValueScreenPositions = new Vector3[5];

	public LeaderBoardSignIn m_SignInDialogPrefab;
	private int m_userID = 0;
	private string m_userName;

	public static ScreenLeaderboard mSelf = null;

	/// <summary>
	/// Number of rows that fit in the value area, taken from the first frame that draws any row.
	/// Until then it stays 0, and the scroll range covers every row.
	/// </summary>
	private int m_MaxRowsPerPage;
	private int m_startingIndex = 0;

	/// <summary>
	/// Sums the character codes of data, then walks the decimal digits of that sum from last to
	/// first, appending each digit's character code and then the digit itself. Example: "AB" sums
	/// 65+66=131, which gives 49 and 1, then 51 and 3, then 49 and 1, so the result is "491513491".
	/// </summary>
	public static string CreateSerial( string data ) {
		var serial = string.Empty;
		char[] digits = data.ToCharArray();
		int dataTotal = 0;
		foreach(char digit in digits){
			dataTotal += digit;
		}
		char[] total = dataTotal.ToString().ToCharArray();
		for(int i = total.Length - 1; i>=0; i--){
			serial += (int)total[i];
			serial += total[i];
		}
		
		return serial;
	}

	void OnDestroy(){
		mSelf = null;
		// Detaches from the shared download event so that a response arriving after this screen is
		// gone is not delivered to it.
		WebInterface.mSelf.OnDownloadLeaderBoard -= new WebInterface.OnDownloadLeaderBoardComplete_EventHandler(mSelf_OnDownloadLeaderBoard);
	}

	void Awake () {
		mSelf = this;
		mDocStatistics = null;
		if( m_SignInDialogPrefab != null )
		{
			m_SignInDialogPrefab = (LeaderBoardSignIn)Instantiate(m_SignInDialogPrefab );
		}

		m_Button_SignIn.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_SignIn_OnMouseUp);
		m_Button_Join.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Join_OnMouseUp);
		m_Button_Back.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Back_OnMouseUp);
		m_ScrollBar.OnScroll += new ScrollBar.OnScroll_EventHandler(m_ScrollBar_OnScroll);
		
		m_ValuesRootInitialPos = m_ValuesRoot.position;
		m_ScrollBar.Initialize();

		UpdateSignedInUser();
		UpdateHeading();
	}

	void m_Button_Back_OnMouseUp (object sender, int fingerID)
	{
		mSelf.enabled = false;
		Application.LoadLevel("Splash");
	}

	void m_Button_Join_OnMouseUp (object sender, int fingerID)
	{
		Application.OpenURL("https://www.daldatec.com/Registration.aspx");
	}

	void m_Button_SignIn_OnMouseUp (object sender, int fingerID)
	{
		// The button's own label holds the sign-in state: UpdateHeading sets it to "Sign Out" only
		// when a user name is present.
		if( m_Button_SignIn.m_Text.text == "Sign Out" )
		{
			ProfileScreen.SignOutUser();
			UpdateSignedInUser();
			UpdateHeading();
		}
		else
		{
			m_SignInDialogPrefab.Show( gameObject );
		}
	}
	void UpdateSignedInUser()
	{
		ProfileScreen.GetUserIDs( out m_userID, out m_userName );
		SharedCode.LeaderBoardStats.Initialize();
	}

	void m_ScrollBar_OnScroll (ScrollBar sender, ScrollBarButton button, float scrollPercentage)
	{
		if( mDocStatistics != null && mDocStatistics.DocumentElement.ChildNodes.Count > 0 )
		{
			// Maps the scroll fraction onto the first visible row. Example: with 50 rows and 10
			// per page, fraction 0.5 gives index 20 and fraction 1 gives 40, so the last page is
			// full. With fewer rows than a page the product is negative and is raised to 0.
			m_startingIndex = (int)(scrollPercentage * ((float)mDocStatistics.DocumentElement.ChildNodes.Count - (float)m_MaxRowsPerPage));
			if( m_startingIndex < 0 )
			{
				m_startingIndex = 0;
			}
		}
	}

	public void UpdateHeading()
	{
		if( !string.IsNullOrEmpty( m_userName ))
		{
			m_SignInStatusText.text = "Signed in as " + m_userName + " ";
			m_SignInStatusText.GetComponent<Renderer>().material.color = Color.yellow;
			m_Button_SignIn.m_Text.text = "Sign Out";
		}
		else
		{
			m_SignInStatusText.text = "(not signed in)";
			m_SignInStatusText.GetComponent<Renderer>().material.color = Color.red;
			m_Button_SignIn.m_Text.text = "Sign In";
		}
	}

	void Start () {
		Vector3 screenLeft = Camera.main.WorldToScreenPoint(  m_ValueAreaGuide.bounds.min );
		Vector3 screenRight = Camera.main.WorldToScreenPoint(  m_ValueAreaGuide.bounds.max );

		// Converts the guide's projected corners into GUI coordinates, where y grows downward from
		// the top, so the rect's top is Screen.height minus the projected maximum y.
		m_ValueAreaBounds = new Rect( screenLeft.x, Screen.height - screenRight.y, screenRight.x - screenLeft.x,screenRight.y - screenLeft.y );

		m_SignInDialogPrefab.OnSignInComplete += new LeaderBoardSignIn.OnSignInComplete_EventHandler(mSelf_OnSignInComplete);
		
		WebInterface.mSelf.OnDownloadLeaderBoard += new WebInterface.OnDownloadLeaderBoardComplete_EventHandler(mSelf_OnDownloadLeaderBoard);
		Initialize();
	}

	void mSelf_OnDownloadLeaderBoard (string response)
	{
		LoadLeaderBoardResult(response);
	}

	void mSelf_OnSignInComplete (LeaderBoardSignIn sender, bool complete)
	{
		UpdateSignedInUser();
		UpdateHeading();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Initialize()
	{
		m_Value_Rank.text = string.Empty;
		m_Value_Name.text = string.Empty;
		m_Value_Rounds.text = string.Empty;
		m_Value_Matches.text = string.Empty;
		m_Value_Points.text = string.Empty;
		m_ValueScreenPositions[0] = Camera.main.WorldToScreenPoint(  m_Value_Rank.transform.position );
		m_ValueScreenPositions[1] = Camera.main.WorldToScreenPoint(  m_Value_Name.transform.position );
		m_ValueScreenPositions[2] = Camera.main.WorldToScreenPoint(  m_Value_Matches.transform.position );
		m_ValueScreenPositions[3] = Camera.main.WorldToScreenPoint(  m_Value_Rounds.transform.position );
		m_ValueScreenPositions[4] = Camera.main.WorldToScreenPoint(  m_Value_Points.transform.position );
		m_DownloadStatusText.text = string.Empty;

		LoadLeaderBoard();
	}

	public void LoadLeaderBoard()
	{
		m_DownloadStatusText.text = "Downloading leaderboard statistics...";
		WebInterface.mSelf.StartDownloadLeaderBoard(0);
	}

	void LoadLeaderBoardResult( string xml )
	{
		try
		{
			mDocStatistics = new XmlDocument();
			// With no resolver, the parser fetches no external DTDs or entities named in the
			// response.
			mDocStatistics.XmlResolver = null;
			mDocStatistics.LoadXml( xml );
			if( mDocStatistics.DocumentElement.ChildNodes.Count > 0 )
			{
				// clear
				m_DownloadStatusText.text = string.Empty;
			}
			else
			{
				m_DownloadStatusText.text = "No leaderboard data available!";
			}
		}
		catch( Exception )
		{
			m_DownloadStatusText.text = "Failed to download leaderboard statistics.\nMake sure you have an active internet connection!";
		}
	}

	void OnGUI()
	{
		// Any exception, such as a missing attribute or a Points value that int.Parse rejects, is
		// swallowed and ends drawing for that frame.
		try
		{
			// Rows are drawn only once data exists and while the sign-in dialog is absent or
			// hidden, so the GUI boxes do not cover it.
			if( mDocStatistics != null && ( LeaderBoardSignIn.mSelf == null || !LeaderBoardSignIn.mSelf.gameObject.active ))
			{
				int currentUserId = m_userID;
				int valWidth = 100;
				// Starts at the rank anchor's height converted to GUI y. Each box is 20 pixels
				// high and rows are 22 pixels apart.
				Rect drawRect = new Rect(0,Screen.height - m_ValueScreenPositions[0].y,valWidth,20);
				int rows = 0;
				m_StatStyle.normal.textColor = Color.white;
				for( int x = m_startingIndex;x < mDocStatistics.DocumentElement.ChildNodes.Count;x++ )
				{
					// Highlighting applies only when a user is signed in (id above 0). The row
					// whose UserAccountID matches is yellow and the rest are white.
					if( currentUserId > 0 )
					{
						if( mDocStatistics.DocumentElement.ChildNodes[x].Attributes["UserAccountID"].InnerText == currentUserId.ToString() )
						{
							m_StatStyle.normal.textColor = Color.yellow;
						}
						else
						{
							m_StatStyle.normal.textColor = Color.white;
						}
					}
					// Rows above the area's top are not drawn, but they still advance y and count
					// toward rows.
					bool show = drawRect.y > m_ValueAreaBounds.top;

					drawRect.x = m_ValueScreenPositions[0].x;
					if( show )
					{
						GUI.Box(drawRect,(x+1).ToString("n0"),m_StatStyle);
					}
					drawRect.x = m_ValueScreenPositions[1].x;
					if( show )
					{
						GUI.Box(drawRect,mDocStatistics.DocumentElement.ChildNodes[x].Attributes["UserName"].InnerText,m_StatStyle);
					}
					drawRect.x = m_ValueScreenPositions[2].x;
					if( show )
					{
						GUI.Box(drawRect,mDocStatistics.DocumentElement.ChildNodes[x].Attributes["MatchesWon"].InnerText + " / " + mDocStatistics.DocumentElement.ChildNodes[x].Attributes["MatchesPlayed"].InnerText + "  " + GetRatio(mDocStatistics.DocumentElement.ChildNodes[x].Attributes["MatchesWon"].InnerText,mDocStatistics.DocumentElement.ChildNodes[x].Attributes["MatchesPlayed"].InnerText),m_StatStyle);
					}
					drawRect.x = m_ValueScreenPositions[3].x;
					if( show )
					{
						GUI.Box(drawRect,mDocStatistics.DocumentElement.ChildNodes[x].Attributes["RoundsWon"].InnerText + " / " + mDocStatistics.DocumentElement.ChildNodes[x].Attributes["RoundsPlayed"].InnerText + "  " + GetRatio(mDocStatistics.DocumentElement.ChildNodes[x].Attributes["RoundsWon"].InnerText,mDocStatistics.DocumentElement.ChildNodes[x].Attributes["RoundsPlayed"].InnerText),m_StatStyle);
					}
					drawRect.x = m_ValueScreenPositions[4].x;
					if( show )
					{
						GUI.Box(drawRect,int.Parse( mDocStatistics.DocumentElement.ChildNodes[x].Attributes["Points"].InnerText ).ToString("n0"),m_StatStyle);
					}
					drawRect.y += 22;
					rows++;
					// Stops at the first row whose next position reaches the area's bottom, and
					// that row is included in rows.
					if( drawRect.y >= m_ValueAreaBounds.bottom )
					{
						break;
					}
				}
				if( m_MaxRowsPerPage <= 0 && rows > 0 )
				{
					m_MaxRowsPerPage = rows;
				}
			}
		}
		catch( Exception )
		{
		}
	}

	/// <summary>
	/// Returns numerator as a whole-number percentage of denom. Example: "3" and "4" give "75%". A
	/// zero or negative denom gives "0.00%", and text that float.Parse rejects gives an empty
	/// string.
	/// </summary>
	string GetRatio( string numerator , string denom )
	{
		try
		{
			if( float.Parse( denom ) <= 0 )
				return "0.00%";

			return ( float.Parse(numerator) / float.Parse(denom) * 100 ).ToString("n0") + "%";
		}
		catch( Exception )
		{

		}
		return string.Empty;
	}
}
