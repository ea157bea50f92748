/*
 * An immediate-mode vertical menu that also runs in edit mode. It draws a background box at the
 * screen centre plus m_MenuOffset, then a column of buttons from m_ButtonCaptions placed according
 * to m_ButtonsAlignment. A click plays a sound and raises ButtonClicked unless m_DisableInput is
 * set. An empty caption keeps its slot in the column.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameMenu : MonoBehaviour
{
	public enum ButtonsAlignment
	{
		TopCenter,
		MiddleCenter,
		BottomCenter,
	}
	
	public Vector2 m_MenuOffset;

	public GUIContent m_GUIContent_Background;

	public GUIStyle m_GUIStyle_Background;
	public GUIStyle m_GUIStyle_Buttons;

	public string[] m_ButtonCaptions;

	public ButtonsAlignment m_ButtonsAlignment = ButtonsAlignment.MiddleCenter;
	public Vector2 m_BackgroundSize = new Vector2 (250, 450);

	public float m_ButtonSpacing = 20;
	public Vector2 m_ButtonOffset = new Vector2 (0, 0);
	public Vector2 m_ButtonSize = new Vector2 (210, 50);
	
	public AudioClip	m_AudioClip_Pressed;
	
	public bool m_Visible = true;
	
	public bool m_DisableInput;
	public bool m_ShowButtonImagesOnly;
	
	void OnGUI()
	{
		AppGlobal.AdjustGUI();
		
		if(m_ButtonCaptions != null && m_Visible)
		{
			Vector2 menuBackgroundPos = new Vector2(Screen.width * 0.5f + m_MenuOffset.x, Screen.height * 0.5f + m_MenuOffset.y);
			
			// Vertical span between the first and last button centres, e.g. 4 buttons 50 tall with
			// spacing 20 give 3 × 70 = 210.
			float totalButtonSpace = (m_ButtonCaptions.Length - 1) * (m_ButtonSize.y + m_ButtonSpacing);
			
			GUI.Box(new Rect(menuBackgroundPos.x - m_BackgroundSize.x * 0.5f, menuBackgroundPos.y - m_BackgroundSize.y * 0.5f, m_BackgroundSize.x, m_BackgroundSize.y), m_GUIContent_Background, m_GUIStyle_Background);
	
			Vector2 menuButtonStartPos = new Vector2(m_ButtonOffset.x + menuBackgroundPos.x, 0);
			
			switch(m_ButtonsAlignment)
			{
				case ButtonsAlignment.TopCenter:
				{
					// The first button is centred on the background centre, and the column extends
					// downward.
					menuButtonStartPos.y = menuBackgroundPos.y + m_ButtonOffset.y;
					break;
				}
				case ButtonsAlignment.MiddleCenter:
				{
					// The column is centred: with a span of 210, the first button sits 105 above
					// the background centre and the last 105 below.
					menuButtonStartPos.y = menuBackgroundPos.y - totalButtonSpace * 0.5f + m_ButtonOffset.y;
					break;
				}
				case ButtonsAlignment.BottomCenter:
				{
					// The last button lands on the background centre, and the column extends
					// upward.
					menuButtonStartPos.y = menuBackgroundPos.y - totalButtonSpace + m_ButtonOffset.y;
					break;
				}
			}
						
			for (int i = 0; i < m_ButtonCaptions.Length; i++)
			{
				if(m_ButtonCaptions[i] != string.Empty)
				{
					if(GUI.Button(new Rect(menuButtonStartPos.x - m_ButtonSize.x * 0.5f, menuButtonStartPos.y - m_ButtonSize.y * 0.5f, m_ButtonSize.x, m_ButtonSize.y), m_ShowButtonImagesOnly ? string.Empty : m_ButtonCaptions[i], m_GUIStyle_Buttons))
					{
						HandleButtonClick(m_ButtonCaptions[i]);
					}
				}
				
				// Advances even for skipped empty captions.
				menuButtonStartPos.y += m_ButtonSize.y + m_ButtonSpacing;
			}
		}
	}
	
	void HandleButtonClick(string caption)
	{
		// While input is disabled, buttons are still drawn but clicks are ignored, with no sound.
		if(m_DisableInput == false)
		{
			AudioPlayPress();
			
			if(ButtonClicked != null)
			{
				ButtonClicked(this, caption);
			}
		}
	}
	
	public delegate void ButtonClicked_EventHandler(object sender, string caption);
	public event ButtonClicked_EventHandler ButtonClicked;
	
	public void AudioPlayPress()
	{
		if(m_AudioClip_Pressed != null && SoundOptionsScreen.mSoundEnabled == true)
			AudioSource.PlayClipAtPoint(m_AudioClip_Pressed, this.transform.position);
	}
}
