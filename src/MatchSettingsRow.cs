/*
 * One selectable line in the match settings dialog. Initialize fills a fixed list of strings for
 * its SettingType, sets the caption and picks a default; the Prev and Next buttons then step
 * through the list without wrapping. ApplySelectedValueToCaption keeps the shown value and the
 * enabled state of both buttons in step with m_SelectedIndex, and GetSelectedValue returns the
 * chosen string for the dialog to parse. Initialize must run before any button press or read,
 * because m_Values is null until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MatchSettingsRow : MonoBehaviour
{
	/// <summary>
	/// Length is not a setting; it counts the entries above it and sizes the dialog's row array.
	/// </summary>
	public enum SettingType
	{
		MatchType,
		Difficulty,
		GameType,
		MaxPlayers,
		Length
	}

	private SettingType m_SettingType = SettingType.MatchType;

	public TextMesh		m_TextMesh_Caption = null;
	public TextMesh		m_TextMesh_Value = null;
	public Clickable3DObject	m_Button_Prev = null;
	public Clickable3DObject	m_Button_Next = null;

	[HideInInspector]
	public Transform			m_Transform = null;

	private string[]	m_Values = null;
	private int			m_SelectedIndex = 0;

	void Awake()
	{
		m_Button_Prev.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Prev_OnMouseUp);
		m_Button_Next.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Button_Next_OnMouseUp);

		m_Transform = transform;
	}

	void m_Button_Next_OnMouseUp (object sender, int fingerID)
	{
		IncrementIndex(true);
	}

	void m_Button_Prev_OnMouseUp (object sender, int fingerID)
	{
		IncrementIndex(false);
	}

	/// <summary>
	/// Stops at either end instead of wrapping; for example, with three values, pressing Next at
	/// index 2 leaves the index at 2.
	/// </summary>
	private void IncrementIndex(bool up)
	{
		if(up)
		{
			if(m_SelectedIndex < m_Values.Length - 1)
			{
				m_SelectedIndex++;
			}
		}
		else
		{
			if(m_SelectedIndex > 0)
			{
				m_SelectedIndex--;
			}
		}

		ApplySelectedValueToCaption();
	}

	public void ApplySelectedValueToCaption()
	{
		m_TextMesh_Value.text = m_Values[m_SelectedIndex];

		// At the first value Prev is disabled and at the last Next is disabled; with a single
		// value both are.
		m_Button_Next.enabled = m_SelectedIndex < m_Values.Length - 1;
		m_Button_Prev.enabled = m_SelectedIndex > 0;
	}

	public string GetSelectedValue()
	{
		return m_Values[m_SelectedIndex];
	}

	public void Initialize(SettingType type)
	{
		m_SettingType = type;
		
		List<string> tItems = new List<string>();

		// Add any values here you want to appear in your dropdown box
		switch(m_SettingType)
		{
			case SettingType.MatchType:
			{
				m_TextMesh_Caption.text = "Match Type";
				tItems.AddRange(Enum.GetNames(typeof(ProfileScreen.MatchType)));
				m_Values = tItems.ToArray();
				SetSelectedValue(ProfileScreen.MatchType.Online.ToString());
				break;
			}
			case SettingType.MaxPlayers:
			{
				m_TextMesh_Caption.text = "Total Players";
				tItems.AddRange(new string[]{"2", "3", "4"});
				m_Values = tItems.ToArray();
				// The default "4" is found at index 2, so this row opens at its last value with
				// Next disabled.
				SetSelectedValue("4");
				break;
			}
			case SettingType.Difficulty:
			{
				m_TextMesh_Caption.text = "Difficulty";
				tItems.AddRange(Enum.GetNames(typeof(ProfileScreen.Difficulty)));
				// Drops the LastEnum entry so it is never offered as a choice.
				tItems.RemoveAll((value) => { return value == "LastEnum"; });
				m_Values = tItems.ToArray();
				SetSelectedValue(ProfileScreen.mDifficulty.ToString());
				break;
			}
			case SettingType.GameType:
			{
				m_TextMesh_Caption.text = "Game Type";
				tItems.AddRange(Enum.GetNames(typeof(ProfileScreen.GameType)));
				tItems.RemoveAll((value) => { return value == "LastEnum"; });
				m_Values = tItems.ToArray();
				SetSelectedValue(ProfileScreen.mGameType.ToString());
				break;
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
	}

	/// <summary>
	/// If no value matches, m_SelectedIndex keeps its current value (0 on first use), so an unknown
	/// default falls back to the first entry.
	/// </summary>
	public void SetSelectedValue(string value)
	{
		for(int i = 0; i < m_Values.Length; i++)
		{
			if(m_Values[i] == value)
			{
				m_SelectedIndex = i;
				break;
			}
		}

		ApplySelectedValueToCaption();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
