/*
 * Shows the selected or else the highlighted card's caption in a child TextMesh. Both this
 * object's renderer and the text's renderer are switched on and off by ToggleEnabled. Awake caches
 * the components, Start blanks the text and hides both renderers, and FixedUpdate refreshes the
 * text while enabled.
 */
using UnityEngine;

public class CardHintBox3D : MonoBehaviour 
{	
	private TextMesh m_Text;
	
	private bool m_Enabled = false;
	
	private Renderer m_ThisRenderer;
	private Renderer m_TextRenderer;
	
	void Awake() 
	{
		m_Text = GetComponentInChildren<TextMesh>();
		m_ThisRenderer = GetComponent<Renderer>();
	}
	
	void Start() 
	{
		m_Text.text = string.Empty;
	
		// Fetched in Start because m_Text is only assigned in Awake.
		m_TextRenderer = m_Text.GetComponent<Renderer>();
			
		// Starts hidden to match m_Enabled being false.
		m_ThisRenderer.enabled = false;
		m_TextRenderer.enabled = false;
	}
	
	void FixedUpdate() 
	{
		// Polls at the physics step rate rather than once per rendered frame; the text is left
		// unchanged when no card is set.
		if (m_Enabled)	
		{
			if (Globals.mSelectedCard != null)
			{
				m_Text.text = Globals.mSelectedCard.Caption;
			}
			else
			if (Globals.mHighlightedCard != null)
			{
				m_Text.text = Globals.mHighlightedCard.Caption;		
			}
		}
    }
    
    public void ToggleEnabled(bool bEnabled)
    {
		// Both renderers are toggled together so the background and the text never disagree.
		if (m_Enabled != bEnabled)
		{
			m_ThisRenderer.enabled = bEnabled;
			m_TextRenderer.enabled = bEnabled;
		}
		
		if (!bEnabled)
		{
			m_Text.text = string.Empty;
		}

		m_Enabled = bEnabled;
	}
}
