/*
 * Shows a caption only while the player is signed in and leaderboard stats are waiting to upload,
 * then runs a timed sequence. The caption fades in, a half-second pause passes, the leaderboard
 * upload starts, and the message fades out, after which the object is deactivated. The single
 * instance is reached through mSelf.
 */
using UnityEngine;

public class SavingMessage : MonoBehaviour {

	public static SavingMessage	mSelf;
	
	private MeshFadeRecursive	m_MeshFadeRecursive;	
	
	public TextMesh				m_Caption;
	
	private bool	m_MissionComplete = false;
	
	private float		m_WaitStarted;
	/// <summary>
	/// Seconds to hold after the fade-in completes; an m_WaitStarted of zero means no hold is
	/// running.
	/// </summary>
	private float		m_WaitDuration = 0.5f;	
	
	void Awake () {
		mSelf = this;
		
		m_MeshFadeRecursive = GetComponent<MeshFadeRecursive>();
		m_MeshFadeRecursive.OnFadeComplete += new MeshFadeRecursive.OnFadeComplete_EventHandler(m_MeshFadeRecursive_OnFadeComplete);
	}
	
	void m_MeshFadeRecursive_OnFadeComplete (MeshFadeRecursive.FadeState fadeState) {
		switch (fadeState) {
		case MeshFadeRecursive.FadeState.FadeIn:
			{
				m_WaitStarted = Time.time;
				break;
			}
		case MeshFadeRecursive.FadeState.FadeOut:
			{
				Hide();
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		Hide ();
	}

	/// <summary>
	/// Update runs only while the object is active, so this timer can fire only between Show and
	/// Hide.
	/// </summary>
	void Update() {
		if (m_WaitStarted > 0.0f) {
			if (m_WaitStarted + m_WaitDuration < Time.time) {
				m_WaitStarted = 0.0f;
				WebInterface.mSelf.StartUploadLeaderboardScores();
				
				BeginFadeOut();
			}
		}
	}
	
	public void
	BeginFadeOut() {
		CancelInvoke();
		if (m_MeshFadeRecursive.CurrentState != MeshFadeRecursive.FadeState.FadeOut) {
			m_MeshFadeRecursive.StartFadeOut (2.0f);
		}
	}
	
	public void
	Show(string caption) {
		if (!PlayGameServices.isSignedIn()) {
			Hide ();
		}
		else if (SharedCode.LeaderBoardStats.WaitingToUpload) {
			gameObject.SetActive(true);
			m_MeshFadeRecursive.StartFadeIn (2.0f);
			m_Caption.text = caption;
		}
	}
	
	public void
	Hide() {
		gameObject.SetActive (false);
	}
}
