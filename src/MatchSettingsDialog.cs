/*
 * Collects the settings for a new hosted match. On Awake it builds one MatchSettingsRow per
 * SettingType, stacked under a placeholder. On OK it reads each row's selected string, parses it
 * back into the ProfileScreen enums and a player count, and passes them to
 * GameLobby.mSelf.StartServer; Cancel only hides the dialog. The rows are spawned without a
 * parent, so OnEnable and OnDisable switch them on and off together with the dialog.
 */
using UnityEngine;
using System;

public class MatchSettingsDialog : MonoBehaviour
{
	public static MatchSettingsDialog mSelf = null;

	public MatchSettingsRow		m_MatchSettingsRowPrefab = null;
	private MatchSettingsRow[]	m_MatchSettingsRows = null;
	public Transform			m_SettingRowPlaceholder = null;
	public Clickable3DObject	m_Button_Ok = null;
	
	public Clickable3DObject	m_Button_Cancel = null;

	void Awake()
	{
		mSelf = this;

		// SettingType.Length is a trailing count entry, so the array gets exactly one slot per
		// real setting (4). Each row's slot equals its SettingType value, which is how the OK
		// handler finds each row.
		m_MatchSettingsRows = new MatchSettingsRow[(int)(MatchSettingsRow.SettingType.Length)];

		m_Button_Ok.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Ok_OnMouseUp);
		m_Button_Cancel.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Cancel_OnMouseUp);

		Vector3 tSpawnLoc = m_SettingRowPlaceholder.position;
		for(int i = 0; i < m_MatchSettingsRows.Length; i++)
		{
			// Unity runs the row's Awake inside Instantiate, so m_Transform is already set when it
			// is used two lines below.
			m_MatchSettingsRows[i] = Instantiate(m_MatchSettingsRowPrefab);
			m_MatchSettingsRows[i].Initialize((MatchSettingsRow.SettingType)i);
			m_MatchSettingsRows[i].m_Transform.position = tSpawnLoc;

			// Each row sits 0.2 units below the one before, so MatchType ends up on top and
			// MaxPlayers at the bottom.
			tSpawnLoc.y -= 0.2f;
		}
	}

	void m_Button_Cancel_OnMouseUp (object sender, int fingerID)
	{
		Hide();
	}

	void m_Button_Ok_OnMouseUp (object sender, int fingerID)
	{
		Hide();

		// Create a server
		ProfileScreen.MatchType tMatchType = (ProfileScreen.MatchType)(Enum.Parse(typeof(ProfileScreen.MatchType), m_MatchSettingsRows[(int)(MatchSettingsRow.SettingType.MatchType)].GetSelectedValue()));

		// The strings come from Enum.GetNames or the fixed "2" to "4" list in MatchSettingsRow, so
		// these parses succeed only while those lists stay in step with the enums.
		int tMaxPlayers = int.Parse(m_MatchSettingsRows[(int)MatchSettingsRow.SettingType.MaxPlayers].GetSelectedValue());
		ProfileScreen.GameType tGameType = (ProfileScreen.GameType)(Enum.Parse(typeof(ProfileScreen.GameType), m_MatchSettingsRows[(int)MatchSettingsRow.SettingType.GameType].GetSelectedValue()));
		ProfileScreen.Difficulty tDifficulty = (ProfileScreen.Difficulty)(Enum.Parse(typeof(ProfileScreen.Difficulty), m_MatchSettingsRows[(int)MatchSettingsRow.SettingType.Difficulty].GetSelectedValue()));
		GameLobby.mSelf.StartServer(tMaxPlayers, tMatchType, tGameType, tDifficulty);
	}

	public static bool IsVisible
	{
		get
		{
			// False both before Awake has set the singleton and while the dialog is hidden.
			return mSelf != null && mSelf.gameObject.activeInHierarchy;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	void OnEnable()
	{
		// Must re-enable the Matchsettingsrow on demand as this dialog is being preloaded and disabled
		if(m_MatchSettingsRows != null && m_MatchSettingsRows.Length > 0)
		{
			for(int i = 0; i < m_MatchSettingsRows.Length; i++)
			{
				if(m_MatchSettingsRows[i] != null)
				{
					m_MatchSettingsRows[i].gameObject.SetActive(true);
				}
			}
		}
	}

	void OnDisable()
	{
		if(m_MatchSettingsRows != null && m_MatchSettingsRows.Length > 0)
		{
			for(int i = 0; i < m_MatchSettingsRows.Length; i++)
			{
				if(m_MatchSettingsRows[i] != null)
				{
					m_MatchSettingsRows[i].gameObject.SetActive(false);
				}
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Hiding here also runs OnDisable, which switches off the rows created in Awake, so the
		// dialog starts closed.
		Hide();
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
}
