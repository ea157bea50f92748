/*
 * Fills the records screen with one line per profile field for the current profile, game type and
 * difficulty, and sends its two buttons to the PlayerAwards or ProfileOptions level.
 */
using UnityEngine;

public class PlayerRecords : MonoBehaviour
{
    public TextMesh m_Heading;

    public TextMesh[] m_Records;

    public MainMenuButton m_Awards;
    public MainMenuButton m_Back;

    void Start()
    {
        ProfileScreen.ClearCachedValues();

        m_Awards.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_Awards_ButtonClicked);
        m_Back.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_Back_ButtonClicked);

        m_Heading.text = ProfileScreen.mGameType.ToString() + " - " + ProfileScreen.mDifficulty.ToString() + " - Records: " + ProfileScreen.CurrentProfile;

        // Stops at the shorter of the field enum and the text slots, so field i fills slot i,
        // extra slots keep their scene text and extra fields are not shown.
        for (int i = 0; i < (int)ProfileScreen.ProfileFields.LastEnum && i < m_Records.Length; i++)
        {
            m_Records[i].text = ProfileScreen.GetProfileFieldDescription((ProfileScreen.ProfileFields)i) + ": " + ProfileScreen.GetRecordsValue(ProfileScreen.CurrentProfile, (ProfileScreen.ProfileFields)i);
        }
    }

    void m_Awards_ButtonClicked(object sender, string caption)
    {
        Application.LoadLevel("PlayerAwards");
    }

    void m_Back_ButtonClicked(object sender, string caption)
    {
        Application.LoadLevel("ProfileOptions");
    }
}
