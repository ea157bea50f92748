/*
 * Clicking this object flips a static pause flag and shows or hides the pause menu to match.
 * Resume clears the flag and hides the menu, and Quit exits to the menu. GamePaused reports false
 * while in a Photon room, whatever the stored flag.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {

    public static PauseButton mSelf = null;

    public GameMenu3D m_PauseMenu;
    private static bool mGamePaused = false;
    public static bool GamePaused
    {
        get
        {
            //Always return false if we're online
            if (PhotonNetwork.inRoom)
                return false;

            return mGamePaused;
        }
        set { mGamePaused = value; }
    }
	// Use this for initialization
	void Start () {
        // Static handle set in Start.
        mSelf = this;
        m_PauseMenu.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_PauseMenu_ButtonClicked);
        m_PauseMenu.Visible = false;
	}

    private void m_PauseMenu_ButtonClicked(object sender, string caption)
    {
        switch (caption)
        {
            case "Resume":
                mGamePaused = false;
                m_PauseMenu.Visible = mGamePaused;
                break;

            case "Quit":
                GamePlayScreen.ExitToMenu();
                break;
        }
    }

    void OnMouseUp()
    {
        // Needs a collider to receive clicks. It toggles the menu online too, while GamePaused
        // still reads false there.
        mGamePaused = !mGamePaused;
        m_PauseMenu.Visible = mGamePaused;
    }
}
