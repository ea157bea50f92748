/*
 * Drives one player's on-screen badge. It shows the name and points text, the avatar texture, a
 * row of Last Card result buttons, progress blocks with a wild-mode particle effect, radioactive
 * symbols, a turn meter and an eliminated overlay. Each instance writes itself into a shared
 * four-slot static table in Awake, using its seat as the index. In Start it also takes the first
 * slot still null. The static methods scan that table for the frame whose m_CardPosition matches
 * and forward the call to it. Awake must run before Start, because Start fills m_Buttons, whose
 * length Awake sets from LastCardDialog.LastCardButtonCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class IconFrame : MonoBehaviour
{
	#region Public Members:

	public	Globals.CardPosition	m_CardPosition;
	
	public	TextMesh				m_TextMesh_Name;
	public	TextMesh				m_TextMesh_Points;
	public string 					m_ScreenName;
	public  int						m_Points;

	public	LastCardButton			m_LastCardButtonPrefab;
	public	AudioClip				m_AudioClip_WildMode;
	public	AudioClip				m_AudioClip_Extinguish;

	public  GameObject				m_EliminatedBoxPrefab;

	public	MeshRenderer			m_Background;
	public	MeshRenderer			m_IconAvatar_MeshRenderer;

	#endregion

	#region Private Members:

	/// <summary>
	/// Shared table of frames, indexed by CardPosition cast to int; every static lookup below scans
	/// it and reads each entry's m_CardPosition.
	/// </summary>
	static IconFrame[] mIconFrames = new IconFrame[4];
	/// <summary>
	/// Counter behind the default CPU names: each non-bottom frame's Start pre-increments it, so
	/// the first gets "CPU 1" and the next "CPU 2". It goes back to zero whenever any frame is
	/// destroyed.
	/// </summary>
	static int mCpuNameIndex = 0;

	Transform				m_Transform;						//Our reference to the transform component.

	ParticleEmitter			m_ParticleEmitter_WildMode;			//The emitter object to show that we're in wild mode.
	/// <summary>
	/// Replaced in Start by the children found there, so its length then follows the child count
	/// rather than this initial size.
	/// </summary>
	ProgressBlock[]			m_ProgressBlocks = new ProgressBlock[3];	//Our reference to the progress blocks.
	RadSymbol[]				m_RadSymbols = new RadSymbol[3];	//Our reference to the radioactive symbols.
	LastCardButton[]		m_Buttons;							//The buttons that represent the Last Card pattern.
	Vector3 				m_InitialPosition;					//Our starting position.

	IconFrameMeter			m_IconFrameMeter;
	Material				m_IconAvatar_Material;
	GameObject 				m_EliminatedBox;

	#endregion

	#region Awake

	void Awake()
	{
		m_Transform = transform;
		useGUILayout = false;


		m_TextMesh_Name.text = m_ScreenName;
		// Sized here so Start can fill it, one button per entry of the Last Card pattern.
		m_Buttons = new LastCardButton[LastCardDialog.LastCardButtonCount];
		m_InitialPosition = transform.position;
		// The overlay is created once per frame and stays hidden until SetEliminated(true) moves
		// and shows it.
		m_EliminatedBox = (GameObject)Instantiate (m_EliminatedBoxPrefab);
		m_EliminatedBox.SetActive (false);
		m_IconFrameMeter = GetComponentInChildren<IconFrameMeter> ();


		// Places the frame from the inspector-set seat and records it in the static table at that
		// slot before any Start runs.
		InitializePosition (m_CardPosition);
		// Reading .material gives this renderer its own material instance, so SetAvatarIcon
		// changes only this frame's avatar.
		m_IconAvatar_Material = m_IconAvatar_MeshRenderer.material;
	}

	/// <summary>
	/// Sets the seat, recomputes the home position and writes this frame into the static slot for
	/// that seat; ResetPosition and SetZPosition later build on the stored home position.
	/// </summary>
	public void InitializePosition(Globals.CardPosition cardPosition)
	{
		m_CardPosition = cardPosition;

		m_InitialPosition = GetInitialPosition ();
		m_Transform.position = m_InitialPosition;
		mIconFrames [(int)cardPosition] = this;
	}


	/// <summary>
	/// Each seat has a fixed spot: Bottom and Right at x = 2, Left and Top at x = -2, Bottom and
	/// Left low, Top and Right high. When KillIfPurchased returns false, all four move down by 0.2.
	/// For example, Bottom y becomes -(0.5239904 + 0.2) = -0.7239904 and Top y becomes 2.30362 -
	/// 0.2 = 2.10362. An unknown seat gets the origin.
	/// </summary>
	Vector3 GetInitialPosition() {
		float adjustment = 0;

		if(!AdBannerManager.KillIfPurchased())  {
			adjustment = .2f;
		}
		switch(m_CardPosition) {
		case Globals.CardPosition.Player_Bottom:
			return new Vector3 (2f, -(0.5239904f + adjustment), 1f);

		case Globals.CardPosition.Player_Left:
			return new Vector3 (-2f, -(0.5239904f + adjustment), 1f);

		case Globals.CardPosition.Player_Top:
			return new Vector3 (-2f, 2.30362f - adjustment, 1f);

		case Globals.CardPosition.Player_Right:
			return new Vector3 (2f, 2.30362f - adjustment, 1f);

		default:
			return Vector3.zero;

		}

	}

	public void ResetPosition() {
		transform.position = m_InitialPosition;
	}

	/// <summary>
	/// Keeps the home x and y and changes only depth; ResetPosition later restores the home z as
	/// well.
	/// </summary>
	public void SetZPosition(float Z)
	{
		transform.position = new Vector3(m_InitialPosition.x, m_InitialPosition.y, Z);
	}

	#endregion


	#region Start

	void Start ()
	{
		//Get our references to our child elements:
		List <ProgressBlock> b = new List<ProgressBlock>(GetComponentsInChildren<ProgressBlock>());
		// Sort uses ProgressBlock's default comparison, so this order decides which block
		// AddProgressBlock fills first.
		b.Sort ();
		m_ProgressBlocks = b.ToArray ();
		m_RadSymbols = GetComponentsInChildren<RadSymbol>();
		m_ParticleEmitter_WildMode = GetComponentInChildren<ParticleEmitter>();
		// Starts with the effect off; CountActiveProgressBlocks switches it on only on reaching
		// three active blocks.
		m_ParticleEmitter_WildMode.emit = false;

		// Also stores this frame in the first slot that is still null when this Start runs, if
		// there is one.
		for (int i=0; i<mIconFrames.Length; ++i) {
			if(mIconFrames[i] == null) {
				mIconFrames[i] = this;
				break;
			}
		}



		//Clear Everything:
		m_TextMesh_Points.text = "0";

		//Create the buttons:
		for(int i=0; i<m_Buttons.Length; i++) {
			m_Buttons[i] = (LastCardButton)Instantiate (m_LastCardButtonPrefab);
		}
		// Positions can only be set once the buttons exist; they then stay hidden until
		// MarkButtonResult shows one.
		SetButtonPositions ();
		HideButtons ();

		// Only the bottom seat shows the current profile name and stays visible; every other seat
		// is hidden and given the next counter name.
		if (m_CardPosition == Globals.CardPosition.Player_Bottom) {
			SetScreenName(ProfileScreen.CurrentProfile);
		} else {
			ToggleVisibility(m_CardPosition, false);
			// Pre-increment, so the first CPU frame is named "CPU 1" rather than "CPU 0".
			SetScreenName("CPU " + ++mCpuNameIndex);
		}
	}

	void OnDestroy()
	{
		mCpuNameIndex = 0;
	}

	public void SetScreenName(string screenName) {
		m_ScreenName = screenName;
		m_TextMesh_Name.text = screenName;
	}

	public void SetAvatarIcon(Texture2D tex)
	{
		// "_MainTex" is the standard main texture property of Unity shaders.
		m_IconAvatar_Material.SetTexture( "_MainTex", tex );
	}
	public void Audio_PlayExtinguish()
	{
		if (m_AudioClip_Extinguish!=null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint (m_AudioClip_Extinguish, transform.position);
		}
	}
	
	public void Audio_PlayWildMode()
	{
		if (m_AudioClip_WildMode!=null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint (m_AudioClip_WildMode, transform.position);
		}
	}

	/// <summary>
	/// Lays the buttons left to right along the top edge of the background, starting at its left
	/// bound, 0.15 units apart, at z = -6. Scaling multiplies the current scale by 0.25. A button
	/// at scale 1 becomes 0.25, and a second call would make it 0.0625.
	/// </summary>
	public void SetButtonPositions()
	{
		float scale = 0.25f;
		float distApart = 0.15f;

		for(int i=0; i<m_Buttons.Length; i++) {
			m_Buttons[i].transform.position = 
				new Vector3 (
					m_Background.bounds.min.x + (i * distApart), 
					m_Background.bounds.max.y, 
					-6);

			m_Buttons[i].transform.localScale = 
				new Vector3 (
					m_Buttons[i].transform.localScale.x * scale, 
					m_Buttons[i].transform.localScale.y * scale, 
					1);
		}
	}
	/// <summary>
	/// Only the button renderers are turned off; the check and X child objects keep their state
	/// until ClearButtonResults.
	/// </summary>
	public void HideButtons ()
	{
		for(int i=0; i<m_Buttons.Length; i++) {
			m_Buttons[i].GetComponent<Renderer>().enabled = false;
		}
	}
	public void AssignButtonPattern()
	{
		for(int i=0; i<m_Buttons.Length; i++) {
			// Colors come from LastCardDialog.mSelf, which must exist before this is called.
			m_Buttons[i].SetColor( LastCardDialog.mSelf.GetButtonColorForIndex (i) );
		}
	}
	/// <summary>
	/// Covers every renderer under this frame, but not the Last Card buttons, which are
	/// instantiated as separate objects without a parent.
	/// </summary>
	public void ToggleVisibility(bool Show)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer> ();
		for(int i=0; i<renderers.Length; i++) {
			renderers[i].enabled = Show;
		}
	}

	/// <summary>
	/// index must be within m_Buttons. The button is made visible here because HideButtons turns
	/// its renderer off.
	/// </summary>
	public void MarkButtonResult(int index, bool failed)
	{
		if (failed) {
			m_Buttons[index].ToggleRedX(true);
		} else {
			m_Buttons[index].ToggleGreenCheck(true);
		}
		m_Buttons[index].GetComponent<Renderer>().enabled = true;
	}

	/// <summary>
	/// Hides both icons on each button but leaves the button renderers as they are.
	/// </summary>
	public void ClearButtonResults()
	{
		foreach (LastCardButton b in m_Buttons) {
			b.ToggleGreenCheck(false);
			b.ToggleRedX(false);
		}
	}

	#endregion

	#region Progress Block	

	//Add a filled progress block
	public void AddProgressBlock()
	{
		// Fills the first disabled block in sorted order and stops; when every block is already
		// filled nothing changes. Recounting right away is what lets the third fill switch on wild
		// mode.
		if ( m_ProgressBlocks != null ) {
			for(int i=0; i< m_ProgressBlocks.Length; i++)
			{
				if( m_ProgressBlocks[i].IsDisabled) {
					m_ProgressBlocks[i].SetActive();
					CountActiveProgressBlocks();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Counting also drives wild mode. The first count that reaches three turns the emitter on,
	/// plays the sound and records one TimesOnFire stat. Later counts at three do nothing more,
	/// because emit is already true. Any other count turns the emitter off. Example: active,
	/// active, disabled returns 2 and leaves the emitter off.
	/// </summary>
	public int CountActiveProgressBlocks ()
	{
		int activeCount = 0;


		if( m_ProgressBlocks != null ) {
			for (int i=0; i<m_ProgressBlocks.Length; i++) {
				if(!m_ProgressBlocks[i].IsDisabled) {
					activeCount++;
				}
			}
		}

		if (activeCount == 3)
		{
			if(!m_ParticleEmitter_WildMode.emit) {
				m_ParticleEmitter_WildMode.emit = true;
				Audio_PlayWildMode();

				Player.InrementRoundStat(Player.RoundStats.TimesOnFire, m_CardPosition);
			}
		} else if (m_ParticleEmitter_WildMode.emit) {
			m_ParticleEmitter_WildMode.emit = false;
		}

		return activeCount;
	}

	public void ClearProgressBlocks(bool forPenalty)
	{
		if (m_ProgressBlocks!=null)
		{
			// The count runs before the blocks are disabled, so the extinguish sound plays only
			// when all three were active; a clear that is not a penalty stays silent.
			if (forPenalty) {
				if(CountActiveProgressBlocks() == 3) {
					Audio_PlayExtinguish();
				}
			}

			for(int i=0; i<m_ProgressBlocks.Length; i++)
			{
				m_ProgressBlocks[i].SetDisabled();
			}
		}
		// Turned off whatever the blocks were, even when m_ProgressBlocks is null.
		m_ParticleEmitter_WildMode.emit = false;
	}

	#endregion

	#region Radiation Symbols

	//Add a filled radioactive symbol
	public void AddRadSymbol()
	{
		if (m_RadSymbols!=null)
		{
			// Fills the first disabled symbol and stops; unlike progress blocks, no effect or
			// sound follows.
			for(int i=0; i< m_RadSymbols.Length; i++) {
				if(m_RadSymbols[i].IsDisabled) {
					m_RadSymbols[i].SetActive();
					break;
				}
			}
		}
	}

	public int CountActiveRadSymbols ()
	{
		int activeCount = 0;
		if (m_RadSymbols!=null) {
			for(int i=0; i<m_RadSymbols.Length; i++) {
				if(!m_RadSymbols[i].IsDisabled) {
					activeCount++;
				}
			}
		}
		return activeCount;
	}

	public void ClearRadSymbols()
	{
		if (m_RadSymbols!=null)
		{
			for(int i=0; i<m_RadSymbols.Length; i++)
			{
				m_RadSymbols[i].SetDisabled();
			}
		}
	}
	#endregion

	#region Points

	public void AddPoints(int pointsToAdd)
	{
		m_Points += pointsToAdd;
		// Concatenating with string.Empty turns the int into text; a negative amount lowers the
		// total.
		m_TextMesh_Points.text = string.Empty + m_Points;
	}
	public void ClearPoints()
	{
		m_Points = 0;
		m_TextMesh_Points.text = "0";
	}

	#endregion

	public void SetEliminated(bool eliminated) {
		// The overlay sits at the seat's card center, one unit lower in z, and is shown or hidden
		// with the flag.
		Vector3 position = Globals.GetCardCenterPosition (m_CardPosition);
		position.z -= 1f;
		m_EliminatedBox.transform.position = position;
		m_EliminatedBox.SetActive (eliminated);

		Player p;
		// The player's flag is set only when a player exists for this seat; the overlay changes
		// either way.
		if (Globals.GetPlayerForPosition (m_CardPosition, out p)) {
			p.m_Eliminated = eliminated;
		}
		p = null;
	}
	/// <summary>
	/// Only in the Playing state does this show the meter on the matching seat and hide it on every
	/// other one; in any other state all meters are hidden.
	/// </summary>
	public static void PlayerTimer_Show(Globals.CardPosition cardPosition) {
		if (Globals.CurrentGameState == Globals.GameState.Playing) {
			if (mIconFrames != null) {
				for (int i=0; i <mIconFrames.Length; ++i) {
					if(mIconFrames[i].m_CardPosition == cardPosition) {
						mIconFrames[i].m_IconFrameMeter.Show ();
					} else {
						mIconFrames[i].m_IconFrameMeter.Hide ();
					}
				}
			}
		} else
			PlayerTimer_HideAll ();
	}

	public static void PlayerTimer_HideAll() {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				mIconFrames[i].m_IconFrameMeter.Hide ();
			}
		}
	}

	/// <summary>
	/// Returns an empty string when no frame has that seat.
	/// </summary>
	public static string GetScreenName(Globals.CardPosition cardPosition) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					return(mIconFrames[i].m_ScreenName);
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Falls back to the zero vector when no frame has that seat.
	/// </summary>
	public static Vector3 GetCenterPosition(Globals.CardPosition cardPosition) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					return mIconFrames[i].transform.position;
				}
			}
		}
		return default(Vector3);
	}

	#region Static Methods

	/// <summary>
	/// This and the static helpers that follow find the first frame whose seat matches and forward
	/// the call to it; with no match they do nothing.
	/// </summary>
	public static void MarkButtonResult(Globals.CardPosition cardPosition, int index, bool failed) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].MarkButtonResult (index, failed);
					break;
				}
			}
		}
	}

	public static void ClearButtonResults(Globals.CardPosition cardPosition) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].ClearButtonResults ();
					break;
				}
			}
		}
	}

	public static void HideButtons(Globals.CardPosition cardPosition) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].HideButtons ();
					break;
				}
			}
		}
	}

	public static void AssignButtonPattern(Globals.CardPosition cardPosition) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].AssignButtonPattern ();
					break;
				}
			}
		}
	}

	public static void ToggleVisibility(Globals.CardPosition cardPosition, bool Show) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].ToggleVisibility (Show);
					break;
				}
			}
		}
	}

	#region Progress Blocks

	public static void AddProgressBlock(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].AddProgressBlock ();
					break;
				}
			}
		}
	}
	/// <summary>
	/// Returns 0 when no frame matches; counting on a matched frame may also switch its wild mode,
	/// as the instance method does.
	/// </summary>
	public static int CountActiveProgressBlocks(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					return mIconFrames [i].CountActiveProgressBlocks ();
				}
			}
		}
		return 0;
	}
	public static void ClearProgressBlocks(Globals.CardPosition cardPosition, bool forPenalty)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].ClearProgressBlocks (forPenalty);
					break;
				}
			}
		}

	}

	#endregion

	#region Rad Symbols

	public static void AddRadSymbol(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].AddRadSymbol ();
					break;
				}
			}
		}
	}
	public static int CountActiveRadSymbols(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					return mIconFrames [i].CountActiveRadSymbols ();
				}
			}
		}
		return 0;
	}

	public static void ClearRadSymbols(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].ClearRadSymbols ();
					break;
				}
			}
		}
	}
	#endregion

	#region Point Methods

	public static void ClearPoints(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].ClearPoints ();
					break;
				}
			}
		}
	}
	public static void AddPoints(Globals.CardPosition cardPosition, int pointsToAdd)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].AddPoints (pointsToAdd);
					break;
				}
			}
		}
	}
	/// <summary>
	/// Reads the stored total directly, or 0 for an unmatched seat.
	/// </summary>
	public static int GetPoints(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					return mIconFrames[i].m_Points;
				}
			}
		}
		return 0;
	}

	public static void SetZPosition(Globals.CardPosition cardPosition, float Z) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].SetZPosition(Z);
					break;
				}
			}
		}
	}
	#endregion

	public static void ResetPosition(Globals.CardPosition cardPosition)
	{
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].ResetPosition ();
					break;
				}
			}
		}
	}

	public static void SetEliminated(Globals.CardPosition cardPosition, bool eliminated) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].SetEliminated(eliminated);
					break;
				}
			}
		}
	}

	public static void SetScreenName(Globals.CardPosition cardPosition, string screenName) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].SetScreenName(screenName);
					break;
				}
			}
		}
	}

	public static void SetAvatarIcon(Globals.CardPosition cardPosition, Texture2D tex) {
		if (mIconFrames != null) {
			for (int i=0; i <mIconFrames.Length; ++i) {
				if(mIconFrames[i].m_CardPosition == cardPosition) {
					mIconFrames[i].SetAvatarIcon(tex);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Uses exact string comparison to return the lowest "CPU n", for n from 1 to 4, that no frame
	/// has as its screen name. When all four are taken it returns "CPU 5". Example: frames named
	/// "CPU 1", "CPU 3", "CPU 4" and a profile name give "CPU 2".
	/// </summary>
	public static string GetNextAvailableCPUName() {		
		for (int i=1; i<=4; ++i) {
			bool found = false;
			if (mIconFrames != null) {
				for (int j=0; j <mIconFrames.Length; ++j) {
					if(mIconFrames[j].m_ScreenName == ("CPU " +i)) {
						found = true;
						break;
					}
				}
			}
			if(!found) {
				return "CPU "+i;
			}
		}
		return "CPU "+5;
	}
	#endregion
}
