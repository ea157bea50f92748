using UnityEngine;
using System;

/// <summary>
/// Polls input every frame against its own screen-space bounds. Each press, hold, over and release
/// is reported both through SendMessage and through the C# events.
/// </summary>
public class Clickable3DObject : MonoBehaviour
{
	[HideInInspector]
	public bool m_BypassClick = false;
	
	public bool m_UpOnBoundsExit = true;

	/// <summary>
	/// The m_ click method.
	/// </summary>
	public ClickMethod m_ClickMethod = ClickMethod.MeshBounds;
	
	/// <summary>
	/// The m_ circle radius.
	/// </summary>
	public float m_CircleRadius = 1.0f;
	
	/// <summary>
	/// The m_ offset scale.
	/// This is for mesh bounds method only
	/// </summary>
	public float m_OffsetScale = 1.0f;
	
	/// <summary>
	/// The m_ pressed.
	/// </summary>
	[HideInInspector]
	public  bool m_Pressed = false;
	
	/// <summary>
	/// The material to use when pressed.
	/// </summary>
	public Material m_PressedMaterial;
	
	/// <summary>
	/// The material to use when up.
	/// </summary>
	private Material m_UpMaterial;
	
	/// <summary>
	/// The material to use when disabled.
	/// </summary>
	public Material m_DisabledMaterial;
	
	public bool m_MultiTouch = false;
	
	public bool m_BypassAudio = false;

	/// <summary>
	/// The m_ alpha test threshhold.
	/// </summary>
	public float m_AlphaTestThreshhold = 0.0f;
	
	/// <summary>
	/// The m_ create pressed material.
	/// </summary>
	public bool m_CreatePressedMaterial = false;
	public Color m_CreatedPressedColor = Color.gray;
	
	public bool m_CreateDisabledMaterial = false;
	public Color m_CreatedDisabledColor = Color.gray;
	
	public bool m_ReceivesBackEvent = false;
	
	[HideInInspector]
	public TextMesh m_Text;
	private Material[] m_TextMaterials;
	private Color[] m_DefaultTextColors;
	
	// Audio
	public MusicController.EffectClip m_PressClip;
	public AudioClip m_PressAudioClip;
	public AudioClip m_DownAudioClip;
	
	private Transform m_Transform;

	/// <summary>
	/// The m_ main texture.
	/// </summary>
	private Texture2D m_MainTexture;
	
	/// <summary>
	/// The m_ mesh renderer.
	/// </summary>
	private MeshRenderer m_MeshRenderer;
	
	private int m_LastFingerID = -1;

	[HideInInspector]
	public GameObject m_GameObj;
	
	private Vector3 m_LastDownPosition = Vector3.zero;

	/// <summary>
	/// Defines clicking method
	/// </summary>
	public enum ClickMethod
	{
		MeshBounds,
		Circle,
		TestAlpha   
	}

	/// <summary>
	/// Defines the event handler for OnMouseDown
	/// </summary>
	public delegate void OnMouseDown_EventHandler(object sender, int fingerID);

	/// <summary>
	/// Event that fires while the object is held down
	/// </summary>
	public event OnMouseDown_EventHandler OnMouseDown;
	
	/// <summary>
	/// Defines the event handler for when mouse is over
	/// </summary>
	public delegate void OnMouseOver_EventHandler(object sender);

	/// <summary>
	/// Event that fires while the mouse is over the object
	/// </summary>
	public event OnMouseOver_EventHandler OnMouseOver;

	/// <summary>
	/// Defines the event handler for pressed down
	/// </summary>
	public delegate void OnMousePressed_EventHandler(object sender, int fingerID);

	/// <summary>
	/// Event that fires when the object is first pressed
	/// </summary>
	public event OnMousePressed_EventHandler OnMousePressed;

	/// <summary>
	/// Defines the event handler for mouse up
	/// </summary>
	public delegate void OnMouseUp_EventHandler(object sender, int fingerID);

	/// <summary>
	/// Event that fires when the object is released
	/// </summary>
	public event OnMouseUp_EventHandler OnMouseUp;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Override incase user set in inspector
		if (Application.isEditor)
		{
			// In the editor, multi-touch is forced off so that the mouse path below is always
			// used.
			m_MultiTouch = false;
		}
		
		m_Text = GetComponentInChildren<TextMesh>();
		m_Transform = transform;
		m_MeshRenderer = GetComponent<MeshRenderer>();
		
		// Look for MeshRenderer in immediate children
		if (m_MeshRenderer == null)
		{
 			m_MeshRenderer = GetComponentInChildren<MeshRenderer>();
 		}
		
		m_GameObj = gameObject;
		
		TextMesh[] textMeshes = GetComponentsInChildren<TextMesh>();
		if (textMeshes != null && textMeshes.Length > 0)
		{
			m_TextMaterials = new Material[textMeshes.Length];
			m_DefaultTextColors = new Color[textMeshes.Length];
			
			for (int i = 0; i < textMeshes.Length; ++i)
			{
				// Reading .material gives each text renderer its own material instance, so the
				// disabled recolouring does not leak to other objects.
				m_TextMaterials[i] = textMeshes[i].GetComponent<MeshRenderer>().material;
				m_DefaultTextColors[i] = m_TextMaterials[i].color;
			}
		}
		textMeshes = null;
		
		// This requires a MeshRenderer on this object or a child. Without one, Awake throws here.
		// The up material is captured before any generated materials exist.
		m_UpMaterial = m_MeshRenderer.sharedMaterial;
		
		// Setup Pressed
		if (m_CreatePressedMaterial && m_PressedMaterial == null)
		{
			// This copies the up material so that its texture and settings carry over and only the
			// tint differs.
			m_PressedMaterial = new Material(m_UpMaterial);
			
			m_PressedMaterial.shader = m_UpMaterial.shader;
			m_PressedMaterial.color = m_CreatedPressedColor;
		}
		
		// Setup Disabled
		if (m_CreateDisabledMaterial && m_DisabledMaterial == null)
		{
			m_DisabledMaterial = new Material(m_UpMaterial);
			
			m_DisabledMaterial.shader = m_UpMaterial.shader;
			m_DisabledMaterial.color = m_CreatedDisabledColor;
		}
				
		if (m_ClickMethod == ClickMethod.TestAlpha)
		{
			// TestAlpha needs the main texture to be a Texture2D that can be read with
			// GetPixelBilinear. Any other texture type makes this cast throw.
			m_MainTexture = (Texture2D)m_MeshRenderer.sharedMaterial.mainTexture;
		}
		
		// The camera is resolved only here, so later tag changes must go through SetCameraForTag.
		SetCameraForTag(m_CameraTag);
	}
	
	void AudioClip_PlayPress()
	{
		if (m_PressAudioClip != null)
		{
			if (SharedCode.GameOptions.mSoundOn && !m_BypassAudio)
			{
				AudioSource.PlayClipAtPoint(m_PressAudioClip, m_Transform.position, SharedCode.GameOptions.SoundVolume);
			}
		}
	}
	
	void AudioClip_PlayDown()
	{
		if (m_DownAudioClip != null)
		{
			if (SharedCode.GameOptions.mSoundOn && !m_BypassAudio)
			{
				AudioSource.PlayClipAtPoint(m_DownAudioClip, m_Transform.position, SharedCode.GameOptions.SoundVolume);
			}
		}
	}
	
	public string m_CameraTag;
	private Camera m_Camera;
	
	public void SetCameraForTag(string camerTag)
	{
		m_CameraTag = camerTag;
	
		// An empty tag, or a tag with no matching object, falls back to the first entry of
		// Camera.allCameras.
		GameObject go = (m_CameraTag != string.Empty ? GameObject.FindGameObjectWithTag(m_CameraTag) : null);
		
		if (go == null)
		{
			m_Camera = Camera.allCameras[0];
		}
		else
		{
			m_Camera = go.GetComponent<Camera>();
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if (!m_BypassClick &&
			enabled &&
            m_MeshRenderer != null)
        {
			// All input is ignored while a screen fade is running.
			if (ScreenFade.mSelf == null || ScreenFade.mSelf.CurrentState == ScreenFade.FadeState.None)
			{
				// The back key arrives as Escape. It produces a release with finger ID 0 even if
				// the object was never pressed.
				if (m_ReceivesBackEvent && Input.GetKeyUp(KeyCode.Escape))
				{
					gameObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);

					m_Pressed = false;
					SetMaterial(m_Pressed);

					if (OnMouseUp != null)
					{
						OnMouseUp(this, 0);
					}
				}

				// -----------------------------------------------------------------------
				// Multi-Touch For iPhone Only
				// -----------------------------------------------------------------------
				// Use this if block for Multitouch platforms.
				// Since iphone can have many touches we need to check if this object has 
				// been pressed before sending up signal... otherwise it will send the up 
				// signal to all clickable objects
				else if (m_MultiTouch && Input.multiTouchEnabled)
				{
					bool bMouseDownOverObject = false;
					
					for (int i = 0; i < Input.touchCount; ++i)
					{
						Touch touch = Input.GetTouch(i);
						
						// While no finger is tracked, any touch can claim the object. Once
						// claimed, only that finger ID is considered.
						if (m_LastFingerID == -1 ||
						    m_LastFingerID == touch.fingerId)
						{
							if (IsTouchInBounds(ref touch))
							{
								m_LastDownPosition = touch.position;
								
								if (!m_Pressed)
								{
									m_Pressed = true;
									SetMaterial(m_Pressed);
								
									gameObject.SendMessage("OnMousePressed", SendMessageOptions.DontRequireReceiver);
							
									if (OnMousePressed != null)
									{
										OnMousePressed(this, touch.fingerId);
									}
									
									// Press Audio
									MusicController.PlayEffect( m_PressClip, 0.25f );
									AudioClip_PlayPress();
								}
						
								gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
							
								if (OnMouseDown != null)
								{
									OnMouseDown(this, touch.fingerId);
								}
								
								// Down Audio
								AudioClip_PlayDown();
								
								bMouseDownOverObject = true;
								m_LastFingerID = touch.fingerId;
								// Only the first matching touch in a frame is processed.
								break;
							}
							else if (m_LastFingerID == touch.fingerId)
							{
								// The tracked finger has left the bounds, but its position is
								// still recorded so that the release test below uses where it was
								// last seen.
								m_LastDownPosition = touch.position;
							}
						}
					}
			 		
			 		if (!bMouseDownOverObject)
			 		{
						if (m_Pressed)
						{
							// If m_UpOnBoundsExit is false, the up callbacks fire only when the
							// last recorded position is inside the bounds. The material resets
							// either way.
							bool bProcessMouseUpEvent = m_UpOnBoundsExit || IsScreenPositionInBounds(m_LastDownPosition);
							
							if (bProcessMouseUpEvent)
							{
								gameObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
							}
							
							m_Pressed = false;
							SetMaterial(m_Pressed);
					
							if (OnMouseUp != null && bProcessMouseUpEvent)
							{
								OnMouseUp(this, m_LastFingerID);
							}
							// We don't reset the AudioClip because if the mouse comes back into the object don't repress it
						}
						
						// We need to make sure that up events over this object caused buy another 
						// object flag this object to go up as well... this is eleminates those calls
						m_LastFingerID = -1;
					}
				}
				// -----------------------------------------------------------------------------
				// Just Mouse... Only works in Debug mode or web/standalone game
				// -----------------------------------------------------------------------------
				else if (IsMouseInBounds())
				{
					gameObject.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);

					// Mouse Over Event
					if (OnMouseOver != null)
					{
						OnMouseOver(this);
					}
	
					// On the frame the button goes down, both blocks run, so OnMouseDown fires
					// before OnMousePressed.
					if (Input.GetMouseButton(0) && !IsCovered())
					{
						m_LastDownPosition = Input.mousePosition;
						
						m_Pressed = true;
						SetMaterial(m_Pressed);
					
						gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
				
						if (OnMouseDown != null)
						{
							OnMouseDown(this, 0);
						}
						
						// Audio
						AudioClip_PlayDown();
					}
			
					if (Input.GetMouseButtonDown(0) && !IsCovered())
					{
						m_LastDownPosition = Input.mousePosition;
						
						m_Pressed = true;
						SetMaterial(m_Pressed);
	
						gameObject.SendMessage("OnMousePressed", SendMessageOptions.DontRequireReceiver);
				
						if (OnMousePressed != null)
						{
							OnMousePressed(this, 0);
						}

						// Audio
						MusicController.PlayEffect( m_PressClip, 0.25f );
						AudioClip_PlayPress();
					}
	
					if (m_Pressed && !Input.GetMouseButton(0))
					{
						bool bProcessMouseUpEvent = m_UpOnBoundsExit || IsScreenPositionInBounds(m_LastDownPosition);
						
						if (bProcessMouseUpEvent)
						{
							gameObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
						}
						
						m_Pressed = false;
						SetMaterial(m_Pressed);
		
						if (OnMouseUp != null && bProcessMouseUpEvent)
						{
							OnMouseUp(this, 0);
						}
					}
				}
				else if (m_Pressed)
				{
					if (m_UpOnBoundsExit)
					{
						gameObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
					}

					m_Pressed = false;
					SetMaterial(m_Pressed);

					if (OnMouseUp != null && m_UpOnBoundsExit)
					{
						OnMouseUp(this, 0);
					}
				}
			}
        }
    }
	
	public bool IsCovered()
	{
		return false;
	}
	
	public void SetMaterial(bool pressed)
	{
		// Without a pressed material, pressing shows no visual change.
		if (m_PressedMaterial != null)
		{
			if (pressed)
			{
				m_MeshRenderer.sharedMaterial = m_PressedMaterial;
			}
			else
			{
				m_MeshRenderer.sharedMaterial = m_UpMaterial;
			}
		}
	}

	/// <summary>
	/// Determines whether the ray hits a non-transparent pixel of this object.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the hit pixel's alpha is above the threshhold; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='ray'>
	/// The ray to test.
	/// </param>
	private bool IsValidPixel(Ray ray)
	{
		// Only the first hit on this object is tested. textureCoord needs a MeshCollider to be
		// meaningful.
		RaycastHit[] hits = Physics.RaycastAll(ray);
		if (hits != null && hits.Length > 0)
		{
			foreach (RaycastHit hit in hits)
			{
				if (hit.collider.gameObject.Equals(m_GameObj))
				{
					float alpha = m_MainTexture.GetPixelBilinear(hit.textureCoord.x, hit.textureCoord.y).a;
			
					// found one nice good ray, doing one last applicable test
					return (alpha > m_AlphaTestThreshhold);
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Raises the draw gizmos event.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (m_ClickMethod == ClickMethod.Circle)
		{
			Color col = Gizmos.color;
			
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.position, m_CircleRadius);
			
			Gizmos.color = col;
		}
	}

	/// <summary>
	/// Determines whether the mouse is in bounds of this instance
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is mouse in bounds; otherwise, <c>false</c>.
	/// </returns>
	public bool IsMouseInBounds()
	{
		return IsScreenPositionInBounds(Input.mousePosition);
	}
	
	/// <summary>
	/// Determines whether [is screen position in bounds] [the specified screen position].
	/// </summary>
	/// <returns>
	/// <c>true</c> if [is screen position in bounds] [the specified screen position]; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='screenPosition'>
	/// The screen position to test.
	/// </param>
	public bool IsScreenPositionInBounds(Vector3 screenPosition)
	{
		switch (m_ClickMethod)
		{
	        case ClickMethod.TestAlpha:
	        {
				Ray ray = m_Camera.ScreenPointToRay(screenPosition);

	            Bounds bounds = m_MeshRenderer.bounds;

				// The raycast runs only when the ray hits the renderer bounds.
				return (bounds.IntersectRay(ray) && IsValidPixel(ray));
	        }
			case ClickMethod.Circle:
			{
				// Only world x and y are compared. The Vector2 casts drop z, so this suits a
				// camera looking along z.
				screenPosition = m_Camera.ScreenToWorldPoint(screenPosition);

			    float dist = Mathf.Abs(Vector2.Distance((Vector2)screenPosition, (Vector2)m_Transform.position));

				return dist <= m_CircleRadius;
			}
			case ClickMethod.MeshBounds:
			{
				Ray ray = m_Camera.ScreenPointToRay(screenPosition);

	            Bounds totalBounds = m_MeshRenderer.bounds;

				// Scaling keeps the centre. For example, 2x1x1 bounds with a scale of 1.5 become
				// 3x1.5x1.5. Zero or negative values leave the bounds unscaled.
				if (m_OffsetScale != 1.0f && m_OffsetScale > 0.0f)
				{
					Vector3 size = totalBounds.size;
					totalBounds.size = new Vector3(size.x * m_OffsetScale, size.y * m_OffsetScale, size.z * m_OffsetScale);
				}

				return totalBounds.IntersectRay(ray);
			}
            default:
            {
				Debug.LogError("Missing implementation for m_ClickMethod = " + m_ClickMethod.ToString());
				return false;
			}
		}
	}

	/// <summary>
	/// Determines whether [is touch in bounds] [the specified touch].
	/// </summary>
	/// <returns>
	/// <c>true</c> if [is touch in bounds] [the specified touch]; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='touch'>
	/// The touch to test.
	/// </param>
	public bool IsTouchInBounds(ref Touch touch)
	{
		// Touch.position is a Vector2, so the tested position has z = 0.
		return IsScreenPositionInBounds(new Vector2(touch.position.x, touch.position.y));
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		// The disabled look is applied only when a disabled material exists. The text meshes then
		// take its colour.
		if (m_DisabledMaterial != null)
		{
        	m_MeshRenderer.sharedMaterial = m_DisabledMaterial;
		
			if (m_TextMaterials != null)
			{
				for (int i = 0; i < m_TextMaterials.Length; ++i)
				{
					m_TextMaterials[i].color = m_DisabledMaterial.color;
				}
			}
		}
		
		// Clearing these means re-enabling never starts pressed or bound to a stale finger, and no
		// release fires for the earlier press.
		m_Pressed = false;
		m_LastFingerID = -1;
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		if (m_DisabledMaterial != null)
		{
			// The up material is restored even if the object was disabled while pressed.
			m_MeshRenderer.sharedMaterial = m_UpMaterial;
			
			if (m_TextMaterials != null)
			{
				for (int i = 0; i < m_TextMaterials.Length; ++i)
				{
					// m_DefaultTextColors is allocated together with m_TextMaterials, so both have
					// the same length.
					m_TextMaterials[i].color = m_DefaultTextColors[i];
				}
			}
		}
		
		m_Pressed = false;
		m_LastFingerID = -1;
	}
}
