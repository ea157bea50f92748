/*
 * Fades a quad's material alpha each frame. A fade in goes from opaque to clear, revealing the
 * scene. A fade out goes from clear to opaque, then raises OnFadeComplete and loads the requested
 * scene if one was given. Optional text and tip meshes show only while alpha is above 0.75 and
 * their flags allow it. The tip text is held in a static field, so the tip picked for a fade out
 * also appears during the next scene's fade in. Start begins a fade in at speed 0.5.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A simple Screen Fade script that operates on a Quad.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class ScreenFade : MonoBehaviour
{
		/// <summary>
		/// Set by each instance as it wakes, so it refers to the most recently awakened one.
		/// </summary>
		public static ScreenFade mSelf;
	public enum FadeState //Enumerated variable for the current state
	{
		None,
		FadeIn,
		FadeOut,
	}

	public delegate void OnFadeComplete_EventHandler( ScreenFade.FadeState fadeState );
	public event OnFadeComplete_EventHandler OnFadeComplete;

	private FadeState m_FadeState; //Current state
	/// <summary>
	/// Alpha change per second. At 0.5, a full fade takes 2 seconds.
	/// </summary>
	private float m_FadeSpeed = 5.0f; //Fade transition speed
	//Level to load when end state is reached.
	private string m_SceneToLoad = string.Empty; 
	private MeshRenderer m_MeshRenderer;

	public TextMesh m_Text;
	public TextMesh m_TipText;
	public bool m_ShowText_OnFadeIn;
	public bool m_ShowText_OnFadeOut;
	public bool m_ShowTips = false;

	private string[] m_Tips;
	private static string mCurrentTip = string.Empty;

	void Awake()
	{
				mSelf = this;
		//get mesh renderer on init
		m_MeshRenderer = GetComponent<MeshRenderer>();
		// Starts opaque, and the text meshes start hidden, until a fade sets them.
		SetAlpha(1);
		if( m_Text != null )
		{
			m_Text.GetComponent<Renderer>().enabled = false;
		}
		if( m_TipText != null )
		{
			m_TipText.GetComponent<Renderer>().enabled = false;
		}
		// Tips are built only when m_ShowTips is set at Awake. The two-argument StartFadeOut picks
		// a tip only if they exist.
		if( m_ShowTips )
		{
			CreateTips();
		}
	}

	void CreateTips()
	{
		m_Tips = new string[]
		{
			"Enter the Ship Configuration menu to upgrade your weapons and attributes.",
			"The speed of your ship can be adjusted in the controls\nsection of the pause menu.",
			"Gold, weapons, attributes, purchases and sales are saved permanently\nwhen you see the \"Saving Profile..\" message.",
			"Purchased Add-Ins can be applied to any Saved Game and\nProfile on the device.",
			"Use Shields to help get you through tough missions.",
			"Unlocked missions can be played repeatedly to build up your gold,\nexperience and weapons.",
			"Invincibilty Shields protect against everything except\ncollision with Boss Ships.",
			"The duration of Shields and Turrets can be increased by improving\nyour Shield and Turret attributes.",
			"Stack Homing Enhancers to increase a weapons' ability to seek enemies.",
			"Stack Speed Enhancers to increase the rate of fire and velocity of a weapon.",
			"Stack Damage Enhancers to increase a weapons' damage.",
			"Stack Cannon Upgrades to increase the number of\nsimultaneous shots fired.",
			"Stack Missile Upgrades to increase the number of\nsimultaneous missiles fired.",
			"Boss Ships sometimes drop item crates when defeated,which could\ncontain any non-binder enahancer or single use item in the shop\ndepending on the mission level.", 
			"If a mission is too hard try replaying easier missions\nto build up your character.",
			"If the damage requirement is too hard to achieve\ntry increasing your Armor attribute or using Shields.",
			"Enemies that circle you will eventually leave\nso be sure to kill them quickly.",
			"Score is increased each time you unlock new stars,\nearn experience, damage enemies and collect pickups.",
			"The leaderboard is free to join.\nClick the \"Leaderboard\" button from mission map screen to view it."

		};
	}

	string GetTip()
	{
		// The integer Random.Range excludes its maximum, so any index from 0 to Length - 1 can be
		// chosen.
		return m_Tips[Random.Range( 0, m_Tips.Length )];
	}
	
	public FadeState CurrentState
	{
		get{ return m_FadeState; }
	}
	
	void Start()
	{
		//Begin (Remove) the Fade In on start
		StartFadeIn (0.5f);
	}
	
	void SetAlpha(float a)
	{
		Color newColor = m_MeshRenderer.material.color;
		newColor.a = a;
		m_MeshRenderer.material.color = newColor;
	}
	
	public void StartFadeIn(float speed)
	{
		//Mark the quad's full opacity
		SetAlpha(1);
		m_FadeSpeed = speed;
		m_FadeState = FadeState.FadeIn;

		if( m_Text != null )
		{
			m_Text.GetComponent<Renderer>().enabled = false;
		}
		if( m_TipText != null )
		{
			m_TipText.GetComponent<Renderer>().enabled = false;
			m_TipText.text = mCurrentTip;
		}
	}

	public void StartFadeOut(string levelToLoad,float speed)
	{
		StartFadeOut(levelToLoad,speed,m_ShowTips && m_Tips != null ? GetTip() : string.Empty);
	}
	public void StartFadeOut(string levelToLoad,float speed,string forceTip)
	{
		// A non-empty tip turns m_ShowTips on for this instance from then on. An empty one clears
		// the shared tip, so the next fade in shows none.
		if( !string.IsNullOrEmpty( forceTip ))
		{
			m_ShowTips = true;
			mCurrentTip = forceTip;
		}
		else
		{
			mCurrentTip = string.Empty;
		}

		SetAlpha(0);
		m_FadeSpeed = speed;
		m_SceneToLoad = levelToLoad;
		m_FadeState = FadeState.FadeOut;

		if( m_Text != null )
		{
			m_Text.GetComponent<Renderer>().enabled = false;
		}
		if( m_TipText != null )
		{
			m_TipText.GetComponent<Renderer>().enabled = false;
			m_TipText.text = mCurrentTip;
		}
	}
	
	void Update()
	{
		switch( m_FadeState )
		{
		case FadeState.FadeIn:
			Color col = m_MeshRenderer.material.color;
			if( col.a > 0 )
			{
				// Each frame's step is clamped to at most 1, so alpha can end slightly below 0.
				// Completion is detected on the following frame.
				col.a -= Mathf.Clamp( m_FadeSpeed * Time.deltaTime, 0.0f, 1.0f );
				m_MeshRenderer.material.color = col;
				if( m_Text != null )
				{
					m_Text.GetComponent<Renderer>().enabled = m_ShowText_OnFadeIn && col.a > 0.75f;
				}
				if( m_TipText != null )
				{
					m_TipText.GetComponent<Renderer>().enabled = m_ShowText_OnFadeIn && m_ShowTips && col.a > 0.75f;
				}
			}
			else
			{
				m_FadeState = FadeState.None;
				if( OnFadeComplete != null )
				{
					OnFadeComplete.Invoke(FadeState.FadeIn);
				}
			}
			break;
		case FadeState.FadeOut:
			Color col2 = m_MeshRenderer.material.color;
			if( col2.a < 1 )
			{
				col2.a += Mathf.Clamp( m_FadeSpeed * Time.deltaTime, 0.0f, 1.0f );
				m_MeshRenderer.material.color = col2;
				if( m_Text != null )
				{
					m_Text.GetComponent<Renderer>().enabled = m_ShowText_OnFadeOut && col2.a > 0.75f;
				}
				if( m_TipText != null )
				{
					m_TipText.GetComponent<Renderer>().enabled = m_ShowText_OnFadeOut && m_ShowTips && col2.a > 0.75f;
				}
			}
			else
			{
				m_FadeState = FadeState.None;
				if( OnFadeComplete != null )
				{
					OnFadeComplete.Invoke(FadeState.FadeOut);
				}
				// The event runs before the scene load, so handlers still see the old scene.
				// Unused assets are released after the load is requested.
				if( m_SceneToLoad != string.Empty )
				{
					Application.LoadLevel( m_SceneToLoad );
					Resources.UnloadUnusedAssets();
				}
			}
			break;
		}
	}

}
