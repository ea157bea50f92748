/*
 * Drives the main menu: on Start it subscribes to the 3D menu's clicks and loads the profiles,
 * then turns each clicked caption into a scene load or, for Quit, exits the application.
 */
using UnityEngine;

public class MainMenuScreen : MonoBehaviour
{
    public GameMenu3D m_GameMenu3D;

	// Use this for initialization
	void Start ()
    {
        m_GameMenu3D.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_ButtonClicked);
        ProfileScreen.LoadProfiles();
	}

    void m_GameMenu3D_ButtonClicked(object sender, string caption)
    {
        // Captions must match the button text exactly; any other caption does nothing.
        switch (caption)
        {
            case "Start Game":
                Application.LoadLevel("Profiles");
                break;
            case "Leaderboard":
                Application.LoadLevel("Leaderboard");
                break;
            case "Help & Options":
                Application.LoadLevel("GameOptions");
                break;
            case "Quit":
                Application.Quit();
                break;
        }
    }
}
