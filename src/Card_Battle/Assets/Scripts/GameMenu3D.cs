/*
 * Collects the MainMenuButton children in Awake, sorts them, and relays each button's click as
 * this menu's ButtonClicked unless MatchSettingsDialog is visible. Every index-based method uses
 * that sorted order. Child mesh renderers and text meshes are cached at the same time so
 * visibility and audio bypass can be toggled as a group.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMenu3D : MonoBehaviour
{
	public delegate void ButtonClicked_EventHandler(object sender, string caption);
	public event ButtonClicked_EventHandler ButtonClicked;
	
	MainMenuButton[] m_MenuButtons;
	
	MeshRenderer[] m_RenderableObjects;
	TextMesh[] m_TextMeshes;
	
	public bool m_BypassAudio;
	
	void Awake()
	{
        //get all main menu buttons into a sorted list

        List<MainMenuButton> buttons = new List<MainMenuButton>();
		// Caches are filled once, and GetComponentsInChildren skips inactive children by default.
		// Children that are inactive or added after Awake are not affected by Visible or
		// TextVisible.
		m_RenderableObjects = GetComponentsInChildren<MeshRenderer>();
		m_TextMeshes = GetComponentsInChildren<TextMesh>();

        buttons.AddRange( GetComponentsInChildren<MainMenuButton>() );
        // Sort uses the default comparer, so MainMenuButton's own comparison fixes the index
        // order.
        buttons.Sort();

		m_MenuButtons = buttons.ToArray();
    }

	void Start()
	{
		if(m_MenuButtons != null)
		{
			for (int i = 0; i < m_MenuButtons.Length; i++)
			{
				// Subscribing in Start means every button's Awake has already run.
				m_MenuButtons[i].ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(GameMenu3D_ButtonClicked);
			}
		}
	}
	
	public int ButtonsLength
	{
		get
		{
			return m_MenuButtons.Length;
		}
	}
	
	public bool BypassAudio
	{
		set
		{
			if(m_MenuButtons != null)
			{
				for (int i = 0; i < m_MenuButtons.Length; i++)
				{
					m_MenuButtons[i].m_BypassAudio = value;
					
					// Every button must also carry a Clickable3DObject, or this line fails on a
					// null result.
					m_MenuButtons[i].GetComponent<Clickable3DObject>().m_BypassAudio = value;
				}
			}
		}
	}
	
	public void SetButtonCaption(int index, string caption)
	{
		m_MenuButtons[index].Caption = caption;
	}
	
	public string GetButtonCaption(int index)
	{
		return m_MenuButtons[index].Caption;
	}
	
	/// <summary>
	/// Finds the first button with an exactly equal caption. index is 0 when the method returns
	/// false, so check the return value.
	/// </summary>
	public bool GetButtonIndex(string caption, out int index)
	{
		index = 0;
		
		if(m_MenuButtons != null)
		{
			for (int i = 0; i < m_MenuButtons.Length; i++)
			{
				if(m_MenuButtons[i].Caption == caption)
				{
					index = i;
					return true;
				}
			}
		}
		
		return false;
	}
	
	void GameMenu3D_ButtonClicked(object sender, string caption)
	{
        //Only intercept input if the options dialog isn't showing
        if (MatchSettingsDialog.IsVisible)
            return;

        // Clicks are dropped entirely while the dialog is visible.
        if (ButtonClicked != null)
		{
			ButtonClicked(this, caption);
		}
	}
	
	public void ToggleButtonByCaption(string caption, bool Show)
	{
		int buttonIndex;
		if(GetButtonIndex(caption, out buttonIndex))
		{
			// Only the first button with a matching caption is toggled; an unknown caption is
			// ignored.
			m_MenuButtons[buttonIndex].gameObject.SetActive(Show);
		}
	}
	
	public void ToggleButton(int index, bool Show)
	{
			m_MenuButtons[index].gameObject.SetActive(Show);
	}
	
	public bool Visible
	{
		set
		{
			//Turn off the renderer AND the clickable object
			for (int i = 0; i < m_RenderableObjects.Length; i++)
			{
				// Deactivates each renderer's whole GameObject. The renderers stay cached, so
				// setting the property to true reactivates them.
				m_RenderableObjects[i].gameObject.SetActive(value);
			}
		}
	}
	
	public bool TextVisible
	{
		set
		{
			for (int i = 0; i < m_TextMeshes.Length; i++)
			{
				// Only the renderers are toggled here; the text objects stay active.
				m_TextMeshes[i].GetComponent<Renderer>().enabled = value;
			}
		}
	}
    void Update()
    {
    }
}
