/// <summary>
/// Profile options menu that shows a heading of the form profile, game type and difficulty, built
/// from ProfileScreen's static selections. It routes the menu's button captions to scenes. "Begin
/// Match" hides the menu and loads GamePlay through LoadScreen. The other known captions load their
/// scenes directly, and any other caption does nothing.
/// </summary>
public class ProfileOptions : UnityEngine.MonoBehaviour
{
    public GameMenu3D m_GameMenu3D;

    public UnityEngine.TextMesh m_Heading;

    void Start()
    {
        m_GameMenu3D.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_GameMenu3D_ButtonClicked);
        // CurrentProfile gives the network player name while connected through Photon, so the
        // heading may not match the local profile.
        m_Heading.text = ProfileScreen.CurrentProfile + " - " + ProfileScreen.mGameType.ToString() + " - " + ProfileScreen.mDifficulty.ToString();
    }

    void m_GameMenu3D_ButtonClicked(object sender, string caption)
    {
        switch (caption)
        {
            case "Begin Match":
                ToggleMenu(false);
                LoadScreen.Load("GamePlay");
                break;

            case "View Record":
                UnityEngine.Application.LoadLevel("PlayerRecords");
                break;

            case "Change Difficulty":
                UnityEngine.Application.LoadLevel("Difficulty");
                break;

            case "Back":
                UnityEngine.Application.LoadLevel("Profiles");
                break;
        }
    }

    void ShowMenu()
    {
        ToggleMenu(true);
    }

    void ToggleMenu(bool Show)
    {
        m_GameMenu3D.gameObject.SetActive(Show);
    }

}
