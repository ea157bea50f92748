/*
 * Draws a credits panel with immediate-mode GUI, centred on screen and shifted by m_BoxOffset.
 * Link buttons play a press sound and open a web page. A menu button whose caption is "Back" loads
 * the GameOptions scene. ExecuteInEditMode makes OnGUI draw in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CreditsScreen : MonoBehaviour
{
	/// <summary>
	/// Pixel offset of the panel centre from the screen centre.
	/// </summary>
	public Vector2 m_BoxOffset = new Vector2();

	public MainMenuButton m_MenuButton;

	// GUI Variables
	public Vector2 m_Dimensions;
	public GUIStyle m_GUIStyle_Header;
	public GUIStyle m_GUIStyle_Version;
	public GUIStyle m_GUIStyle_URL;
	public GUIStyle m_GUIStyle_CreditHeader;
	public GUIStyle m_GUIStyle_CreditText;
	
	public AudioClip m_AudioClip_LinkPress;

	/// <summary>
	/// Subscribes once in Start; captions other than "Back" are ignored by the handler.
	/// </summary>
	private void Start() 
	{
		// Menu Button
		m_MenuButton.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_MenuButton_ButtonClicked);
	}
	
	private void m_MenuButton_ButtonClicked(object sender, string caption)
	{
		switch(caption)
		{
			case "Back":
				Application.LoadLevel("GameOptions");
				break;
		}
	}
	
	private void Audio_PlayPress()
	{
		if (m_AudioClip_LinkPress != null)
		{
			// Gated by SoundOptionsScreen.mSoundEnabled, and the clip plays at default volume at
			// this object's position.
			if (SoundOptionsScreen.mSoundEnabled)
			{
				AudioSource.PlayClipAtPoint(m_AudioClip_LinkPress, transform.position);
			}
		}
	}
	
	private void Update() 
	{

	}
	
	private void OnGUI()
	{
		AppGlobal.AdjustGUI();
		
		// For example, on a 1024x768 screen with an offset of (0, -20) and dimensions of 400x300,
		// the centre is (512, 364) and the rect starts at (312, 214).
		float centerX = Screen.width*0.5f + m_BoxOffset.x;
		float centerY = Screen.height*0.5f + m_BoxOffset.y;

		Rect boxPosition = new Rect(centerX - (m_Dimensions.x*0.5f), centerY - (m_Dimensions.y*0.5f), m_Dimensions.x, m_Dimensions.y);
		
		// The header box is drawn 60 pixels taller than m_Dimensions to leave room below the last
		// line.
		GUI.Box(new Rect(boxPosition.x, boxPosition.y, boxPosition.width, boxPosition.height + 60f), "Nuke Your Neighbor ver " + AppGlobal.mVersion, m_GUIStyle_Header);
		
		// Each label moves the same rect down by a fixed step. The steps add up to 360 pixels, so
		// the final label sits 360 pixels below the box top.
		boxPosition.y += 70f;
		// The year is read from the clock on every OnGUI call.
		GUI.Label(boxPosition, "Copyright ï¿½ 2008-" + System.DateTime.Now.Year + " Brightfield Interactive,  All rights reserved.", m_GUIStyle_CreditText);

		boxPosition.y += 35f;
		GUI.Label(boxPosition, "PROGRAMMING, DESIGN, SOUND AND GRAPHICS", m_GUIStyle_CreditHeader);

		boxPosition.y += 25f;
		GUI.Label(boxPosition, "Morgan Reed", m_GUIStyle_CreditText);
		
		boxPosition.y += 25f;
		// Centres the button in the row using the URL style's fixed size. With a width of 400 and
		// a fixedWidth of 200, the button starts 100 pixels in.
		if (GUI.Button(new Rect(boxPosition.x + (boxPosition.width * 0.5f) - (m_GUIStyle_URL.fixedWidth * 0.5f), boxPosition.y, m_GUIStyle_URL.fixedWidth, m_GUIStyle_URL.fixedHeight), "www.Brightfield.example", m_GUIStyle_URL))
		{
			Audio_PlayPress();
			// GUI.Button returns true only on the click event, so the sound and page open once per
			// click.
			Application.OpenURL("http://www.brightfield.example");
		}
		
		boxPosition.y += 40f;
		GUI.Label(boxPosition, "MUSIC AND SOUND", m_GUIStyle_CreditHeader);

		boxPosition.y += 25f;
		GUI.Label(boxPosition, "Alex Rowan", m_GUIStyle_CreditText);
		
		boxPosition.y += 25f;
		if (GUI.Button(new Rect(boxPosition.x + (boxPosition.width * 0.5f) - (m_GUIStyle_URL.fixedWidth * 0.5f), boxPosition.y, m_GUIStyle_URL.fixedWidth, m_GUIStyle_URL.fixedHeight), "www.AlexRowanMusic.example", m_GUIStyle_URL))
		{
			Audio_PlayPress();
			Application.OpenURL("http://www.AlexRowanMusic.example");
		}
		
		boxPosition.y += 40f;
		GUI.Label(boxPosition, "GRAPHICS", m_GUIStyle_CreditHeader);

		boxPosition.y += 25f;
		// A two-line label, so the next step is 50 pixels instead of 25.
		GUI.Label(boxPosition, "Sam Porter\nJamie Ellis", m_GUIStyle_CreditText);

		boxPosition.y += 50f;
		GUI.Label(boxPosition, "For the latest Games, Developer Tools, News and Support\nfrom Brightfield Interactive visit www.Brightfield.example", m_GUIStyle_CreditText);
	}
}
