/*
 * Maps button captions from the 3D menu to scenes: Back loads Profiles, while Classic and
 * Elimination store the chosen game type in ProfileScreen.mGameType and then load Difficulty.
 */
using UnityEngine;

public class GameTypeScreen : MonoBehaviour
{
	public GameMenu3D m_GameMenu3D;

    private void Awake()
    {
        // m_GameMenu3D must be assigned before Awake runs, or this subscription throws.
        m_GameMenu3D.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_ButtonClicked);
    }

    private void m_GameMenu3D_ButtonClicked(object sender, string caption)
    {
        // Captions are matched exactly; any other caption is ignored.
        switch (caption)
        {
            case "Back":
                {
                    Application.LoadLevel("Profiles");
                    break;
                }
            case "Classic":
                {
                    ProfileScreen.mGameType = ProfileScreen.GameType.Classic;
                    Application.LoadLevel("Difficulty");
                    break;
                }
            case "Elimination":
                {
                    ProfileScreen.mGameType = ProfileScreen.GameType.Elimination;
                    Application.LoadLevel("Difficulty");
                    break;
                }
        }
    }
}
