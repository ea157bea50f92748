/*
 * Routes clicks from the linked 3D menu to scene loads by button caption; any caption other than
 * the four handled here does nothing.
 */
using UnityEngine;

public class GameOptionsScreen : MonoBehaviour 
{	
	public GameMenu3D m_GameMenu3D;
	
	void Start () 
	{
		// m_GameMenu3D must be assigned in the inspector, because the handler is attached here in
		// Start.
		m_GameMenu3D.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_ButtonClicked);
    }
	
	void m_GameMenu3D_ButtonClicked(object sender, string caption)
	{
		switch(caption)
		{
			case "How To Play":
			{
				Application.LoadLevel("Help");
				break;
			}
			case "Credits":
			{
				Application.LoadLevel("Credits");
				break;
			}
			case "Audio":
			{
				Application.LoadLevel("SoundOptions");
				break;
			}
			case "Back":
			{
				Application.LoadLevel("Splash");
				break;
			}
		}
	}
}
