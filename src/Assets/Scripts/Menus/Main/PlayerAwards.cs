/*
 * Shows the current profile's awards one at a time, with an index that the previous and next
 * buttons move from 0 up to MaxAward. Start counts the completed awards, builds the heading, hooks
 * up the three button handlers and then shows award 0. Each time the index changes,
 * LoadSelectedAward hides whichever arrow would leave the range and fills in the title, number,
 * check mark and word-wrapped description. The records button loads the PlayerRecords scene
 * instead.
 */
using System;
using UnityEngine;

public class PlayerAwards : MonoBehaviour
{
    public TextMesh m_Heading;

    public TextMesh m_AwardTitle;
    public TextMesh m_AwardDescription;
    public TextMesh m_AwardNumber;
    public MeshRenderer m_GreenCheck;
   
    public MainMenuButton m_Records;
    public MainMenuButton m_Next;
    public MainMenuButton m_Last;

    private int m_AwardsCompleted;
    private int m_AwardSelectedIndex;

    // Use this for initialization
    void Start()
    {
        ProfileScreen.ClearCachedValues();
        m_AwardsCompleted = ProfileScreen.CountAwardsCompleted(ProfileScreen.CurrentProfile);
        
        m_Records.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_Records_ButtonClicked);
        m_Next.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_Next_ButtonClicked);
        m_Last.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_Last_ButtonClicked);

        // Award indices run from 0 to MaxAward inclusive, so the total is MaxAward + 1; for
        // example, a MaxAward of 9 shows "of 10".
        m_Heading.text = ProfileScreen.mGameType.ToString() + " - " + ProfileScreen.mDifficulty.ToString() + " - Awards: " + ProfileScreen.CurrentProfile + "   ( " + m_AwardsCompleted + " of " + (((int)ProfileScreen.MaxAward) + 1) + " )";

        m_AwardSelectedIndex = 0;
        LoadSelectedAward();
    }

    void m_Last_ButtonClicked(object sender, string caption)
    {
        if(m_AwardSelectedIndex > 0)
        {
            m_AwardSelectedIndex--;
            LoadSelectedAward();
        }
    }

    void m_Next_ButtonClicked(object sender, string caption)
    {
        // The upper bound is inclusive, which matches the last valid award index.
        if(m_AwardSelectedIndex < ((int)ProfileScreen.MaxAward))
        {
            m_AwardSelectedIndex++;
            LoadSelectedAward();
        }
    }

    void m_Records_ButtonClicked(object sender, string caption)
    {
        Application.LoadLevel("PlayerRecords");
    }

    private void LoadSelectedAward()
    {
        // Hiding the arrows at the ends backs up the bounds checks in the click handlers.
        if (m_AwardSelectedIndex == ((int)ProfileScreen.MaxAward))
        {
            m_Next.gameObject.SetActive(false);
        }
        else if (!m_Next.gameObject.active)
        {
            m_Next.gameObject.SetActive(true);
        }

        if (m_AwardSelectedIndex == 0)
        {
            m_Last.gameObject.SetActive(false);
        }
        else if (!m_Last.gameObject.active)
        {
            m_Last.gameObject.SetActive(true);
        }

        m_AwardTitle.text = ProfileScreen.GetAwardsCaption((ProfileScreen.Awards)m_AwardSelectedIndex);
        // The index is 0-based, so the number shown is one higher.
        m_AwardNumber.text = (m_AwardSelectedIndex + 1).ToString();
        m_GreenCheck.enabled = ProfileScreen.GetAwardCompleted(ProfileScreen.CurrentProfile, (ProfileScreen.Awards)m_AwardSelectedIndex);

        // Splitting on single spaces turns each extra space into an empty word, and empty words
        // still count toward the line length.
        string[] words = (ProfileScreen.GetAwardsDescription((ProfileScreen.Awards)m_AwardSelectedIndex).Split(new string[] { " " }, StringSplitOptions.None));
        String PushSentence = string.Empty;
        int pushlength = 0;
        foreach (var item in words)
        {
            PushSentence = PushSentence + item;
            // The length is checked before it is incremented, so the 9th word ends the first line;
            // after the reset, each later line holds 8 words (words 10 to 17, and so on). The text
            // always ends in a trailing space or newline.
            if (pushlength >= 8)
            {
                PushSentence = PushSentence + "\n";
                pushlength = 0;
            }
            else { PushSentence = PushSentence + " "; }
            pushlength++;
        }
        m_AwardDescription.text = PushSentence;
    }
        

    // Update is called once per frame
    void Update()
    {
    }
}
