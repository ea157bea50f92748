/*
 * Shows queued awards one at a time in a box that widens open, blinks its header, then narrows
 * shut, and the game is paused while it is up. Update takes the next award from a static queue
 * only while the box is hidden. The state runs Hidden, Opening, Showing, Closing and back to
 * Hidden through SwitchState. SwitchState is called when each scale animation finishes and once by
 * a three-second Invoke.
 */
using System.Collections.Generic;
using UnityEngine;


public class AwardsBox : MonoBehaviour
{
	enum DisplayState
	{
		Hidden,
        Opening,
        Showing,
		Closing
	}

	public TextMesh		m_TextMesh_Header;
	public TextMesh		m_TextMesh_Body;

	public TextMesh		m_TextMesh_Description;

	public AudioClip	m_AudioClip_Show;

	private float m_SwitchDelay = 0.15f;
	private float m_LastSwitch;

    private Transform m_LocalTransform;
    private Vector3 m_OriginalScale;

    private float xScale;

	/// <summary>
	/// The queue is static, so QueueAward on any instance feeds the same list. Start clears it,
	/// dropping any awards queued before then.
	/// </summary>
	private static List<ProfileScreen.Awards> mQueue = new List<ProfileScreen.Awards> ();

    public static AwardsBox mAwardsBox;

	DisplayState m_DisplayState;

    private void Start ()
	{
        mAwardsBox = this;
        m_TextMesh_Body.text = string.Empty;
        m_TextMesh_Description.text = string.Empty;
        m_LocalTransform = transform;
        m_OriginalScale = m_LocalTransform.localScale;
        Toggle(false);
		mQueue.Clear ();
    }

    private void Update ()
    {
		switch (m_DisplayState)
        {
            case DisplayState.Hidden:
                if (mQueue.Count > 0)
                {
                    // Show moves the state to Opening, so the next queued award waits until the
                    // box is hidden again.
                    Show(ProfileScreen.GetAwardsCaption(mQueue[0]), ProfileScreen.GetAwardsDescription(mQueue[0]));
                    mQueue.RemoveAt(0);
                }
                break;
            case DisplayState.Opening:
                AnimateScale();
                break;
            case DisplayState.Closing:
                AnimateScale();
                break;
            case DisplayState.Showing:
                if (m_LastSwitch + m_SwitchDelay < Time.time)
                {
                    m_LastSwitch = Time.time;
                    // Flips the header renderer every 0.15 seconds, so it blinks while showing.
                    m_TextMesh_Header.GetComponent<Renderer>().enabled = !m_TextMesh_Header.GetComponent<Renderer>().enabled;
                }
                break;
        }
        
    }

 	private void Audio_PlayShow ()
	{
		if (m_AudioClip_Show != null && SoundOptionsScreen.mSoundEnabled)
		{
			AudioSource.PlayClipAtPoint (m_AudioClip_Show, transform.position);
		}
	}

    public void QueueAward (ProfileScreen.Awards award)
    {
        mQueue.Add(award);
    }
	
    private void SwitchState ()
    {
		switch (m_DisplayState)
        {
			case DisplayState.Hidden:
				m_DisplayState = DisplayState.Opening;
				break;
            case DisplayState.Opening:
                // Schedules the move from Showing to Closing three seconds later.
                Invoke("SwitchState", 3f);
				m_DisplayState = DisplayState.Showing;
				break;
            case DisplayState.Closing:
				m_DisplayState = DisplayState.Hidden;
                // Hide runs Toggle(false), which also resets the width to 0 and the state to
                // Hidden.
                Hide();
				break;
            case DisplayState.Showing:
				m_DisplayState = DisplayState.Closing;
				break;
        }
    }

    private void AnimateScale()
    {
        if (m_DisplayState == DisplayState.Opening)
        {
            if (m_LocalTransform.localScale.x < m_OriginalScale.x)
            {
                // Steps are 5% of the original width per frame and are not scaled by frame time.
                // An original width of 2 grows by 0.1 per frame and opens in about 20 frames.
                xScale += m_OriginalScale.x * 0.05f;
                ApplyScale();
            }
            else
            {
                SwitchState();
            }
        }
        else if (m_DisplayState == DisplayState.Closing)
        {
            if (m_LocalTransform.localScale.x > 0)
            {
                xScale -= m_OriginalScale.x * 0.05f;
                ApplyScale();
            }
            else
            {
                SwitchState();                
            }
        }
    }

    private void Show (string caption, string description)
    {
		Audio_PlayShow ();

		m_TextMesh_Body.text = caption;
        m_TextMesh_Description.text = description;
        PauseButton.GamePaused = true;
        m_LastSwitch = 0f;
        m_LastSwitch = Time.time;
        Toggle(true);
        // Toggle(true) left the state Hidden and the width 0, so this SwitchState moves to Opening
        // and the box widens from nothing.
        SwitchState ();
    }

    private void Hide ()
    {
        Toggle(false);
        PauseButton.GamePaused = false;
    }

    private void ApplyScale ()
    {
        m_LocalTransform.localScale = new Vector3(xScale, m_LocalTransform.localScale.y, m_LocalTransform.localScale.z);
    }

    private void Toggle (bool show)
    {
        GetComponent<Renderer>().enabled = show;
        m_TextMesh_Header.GetComponent<Renderer>().enabled = show;
        m_TextMesh_Body.GetComponent<Renderer>().enabled = show;
        m_TextMesh_Description.GetComponent<Renderer>().enabled = show;
        
        xScale = 0;
        m_TextMesh_Body.GetComponent<Renderer>().material.color = show ? Color.red : Color.white;
        ApplyScale();
		m_DisplayState = DisplayState.Hidden;
    }
}
