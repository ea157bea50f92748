/*
 * Shows the caption of the selected card, or else the highlighted card, in the required
 * GUIMessageBox while the hint is enabled. Update polls the shared Globals card fields every
 * frame. ToggleEnabled shows or hides the box and clears the text when turning it off.
 */
using UnityEngine;

[RequireComponent(typeof(GUIMessageBox))]
public class CardHintBox : MonoBehaviour 
{	
	private GUIMessageBox m_GUIMessageBox;
	
	private bool m_Enabled = false;
	
	void Start() 
	{
		// GetComponentInChildren checks this object before its children, so the required box on
		// this object is found.
		m_GUIMessageBox = GetComponentInChildren<GUIMessageBox>();
		m_GUIMessageBox.Caption = string.Empty;
		m_GUIMessageBox.m_Visible = m_Enabled;
	}
	
	private void Update() 
	{
		// If neither card is set, the box keeps the last caption it showed.
		if (m_Enabled)	
		{
			if (Globals.mSelectedCard != null)
			{
				m_GUIMessageBox.Caption = Globals.mSelectedCard.Caption;
			}
			else
			if (Globals.mHighlightedCard != null)
			{
				m_GUIMessageBox.Caption = Globals.mHighlightedCard.Caption;		
			}
		}
    }
    
    public void ToggleEnabled(bool bEnabled)
    {
		// Visibility is written only when the state actually changes.
		if (m_Enabled != bEnabled)
		{
			m_GUIMessageBox.m_Visible = bEnabled;
		}
	
		if (!bEnabled)
		{
			m_GUIMessageBox.Caption = string.Empty;
		}

		m_Enabled = bEnabled;
	}
}
