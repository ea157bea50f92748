/*
 * Draws a centred prompt in edit mode and play mode. It shows a background box, an extra content
 * box in the same rect, and a horizontal row of buttons from m_ButtonCaptions. A click plays the
 * press sound and raises ButtonClicked with the caption. An empty caption draws no button but
 * keeps its slot in the row.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIMessagePrompt : MonoBehaviour
{
	public Vector2 m_PromptOffset;

	public GUIContent m_GUIContent_Background;
	public GUIContent m_GUIContent_Additional;

	public GUIStyle m_GUIStyle_Background;
	public GUIStyle m_GUIStyle_Additional;
	public GUIStyle m_GUIStyle_Buttons;

	public string[] m_ButtonCaptions;

	public Vector2 m_BackgroundSize = new Vector2 (250, 450);

	public float m_ButtonSpacing = 20;
	public Vector2 m_ButtonOffset = new Vector2 (0, 0);
	public Vector2 m_ButtonSize = new Vector2 (200, 25);

	public AudioClip	m_AudioClip_Pressed;

	public bool m_Visible = true;
	public bool m_ShowButtonImagesOnly;
	public bool m_BypassAudio;
	
	/// <summary>
	/// Reads and writes the background content's text, so m_GUIContent_Background must be assigned.
	/// </summary>
	public string Caption
	{
		get
		{
			return m_GUIContent_Background.text;
		}
		set
		{
			m_GUIContent_Background.text = value;
		}
	}

	void OnGUI()
	{
		AppGlobal.AdjustGUI();
		
		if(m_ButtonCaptions != null && m_Visible)
		{
			// Prompt centre: the screen centre shifted by m_PromptOffset.
			Vector2 menuBackgroundPos = new Vector2(Screen.width * 0.5f + m_PromptOffset.x, Screen.height * 0.5f + m_PromptOffset.y);
			
			// Distance from the first button centre to the last. Three 200-wide buttons with
			// spacing 20 give 2 × 220 = 440, so the row spans from -220 to +220 around the centre.
			float totalButtonSpace = (m_ButtonCaptions.Length - 1) * (m_ButtonSize.x + m_ButtonSpacing);
			
			GUI.Box(new Rect(menuBackgroundPos.x - m_BackgroundSize.x * 0.5f, menuBackgroundPos.y - m_BackgroundSize.y * 0.5f, m_BackgroundSize.x, m_BackgroundSize.y), m_GUIContent_Background, m_GUIStyle_Background);
			
			GUI.Box(new Rect(menuBackgroundPos.x - m_BackgroundSize.x * 0.5f, menuBackgroundPos.y - m_BackgroundSize.y * 0.5f, m_BackgroundSize.x, m_BackgroundSize.y), m_GUIContent_Additional, m_GUIStyle_Additional);

			// Set the starting position for the buttons
			Vector2 menuButtonStartPos = new Vector2(menuBackgroundPos.x - totalButtonSpace * 0.5f + m_ButtonOffset.x, menuBackgroundPos.y + m_ButtonOffset.y);
			for (int i = 0; i < m_ButtonCaptions.Length; i++)
			{
				// A skipped caption still advances the position below, leaving a gap in the row.
				if(m_ButtonCaptions[i] != string.Empty)
				{
					// When m_ShowButtonImagesOnly is set, the text is blank and only the style's
					// images show.
					if(GUI.Button(new Rect(menuButtonStartPos.x - m_ButtonSize.x * 0.5f, menuButtonStartPos.y - m_ButtonSize.y * 0.5f, m_ButtonSize.x, m_ButtonSize.y), m_ShowButtonImagesOnly ? string.Empty : m_ButtonCaptions[i], m_GUIStyle_Buttons))
					{
						HandleButtonClick(m_ButtonCaptions[i]);
					}
				}
                //move buttons along the x axis
				menuButtonStartPos.x += m_ButtonSize.x + m_ButtonSpacing;
			}
		}
	}
	
	/// <summary>
	/// Unlike GameMenu there is no input-disable check. The sound always plays, and the event is
	/// raised only if something has subscribed.
	/// </summary>
	void HandleButtonClick(string caption)
	{
		AudioPlayPress();
		
		if(ButtonClicked != null)
		{
			ButtonClicked(this, caption);
		}
	}
	
	public delegate void ButtonClicked_EventHandler(object sender, string caption);
	public event ButtonClicked_EventHandler ButtonClicked;

	/// <summary>
	/// Needs a clip, global sound enabled and m_BypassAudio off.
	/// </summary>
	public void AudioPlayPress()
	{
		if(m_AudioClip_Pressed != null && SoundOptionsScreen.mSoundEnabled == true && m_BypassAudio == false)
			AudioSource.PlayClipAtPoint(m_AudioClip_Pressed, this.transform.position);
	}
}
