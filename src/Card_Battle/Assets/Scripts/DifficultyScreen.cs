/*
 * Turns a clicked caption into a difficulty choice. "Back" returns to the game-type scene, and a
 * caption naming a ProfileScreen.Difficulty member is stored in the static
 * ProfileScreen.mDifficulty before the profile options scene loads.
 */
using UnityEngine;

public class DifficultyScreen : MonoBehaviour
{	
	public GameMenu3D m_GameMenu3D;
	
	void Start()
	{
		m_GameMenu3D.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_ButtonClicked);
	}
	
	void m_GameMenu3D_ButtonClicked(object sender, string caption)
	{
		if (caption == "Back")
		{
			Application.LoadLevel("GameType");
		}
		else if (System.Enum.IsDefined(typeof(ProfileScreen.Difficulty), caption))
		{
			// IsDefined matches member names exactly and case-sensitively, so Parse here cannot
			// fail. Captions that match no member fall through without effect.
			ProfileScreen.mDifficulty = (ProfileScreen.Difficulty)System.Enum.Parse(typeof(ProfileScreen.Difficulty), caption);
			Application.LoadLevel("ProfileOptions");
		}
	}
}
