/*
 * Offers the same display modes and timing as the GUI-based scrolling text, but draws the caption
 * with a TextMesh and a separate background object. Visibility is the text renderer's enabled flag
 * plus the background's active state, switched together. Caption also resizes the background for
 * multi-line text. Start caches the background's initial scale, and every caption change uses it
 * as the base.
 */
using UnityEngine;

public class ScrollingText3D : MonoBehaviour {
    public enum Behavior {
		Stopped,
        Scrolling,
        FlashingTimed,
        FlashingStatic,
        Bouncing,
    }

    private Vector2 m_Velocity;
    private float m_SecondsPerSwitch;

    public TextMesh m_TextMesh;
	private Renderer m_Background;
	public Transform m_BackgroundTransform;
	
    private Transform m_LocalTransform;
    private float m_LastBounce;
    private Behavior m_Behavior;
	/// <summary>
	/// Background scale recorded at Start; captions always scale from this value, so repeated
	/// changes never compound.
	/// </summary>
	private Vector3 m_originalSize;
	
    void Start() {
        m_LocalTransform = transform;
		m_Background = m_BackgroundTransform.GetComponent<Renderer>();
		m_originalSize = m_BackgroundTransform.localScale;
        Hide();
    }

	public string
	Caption {
		get { return m_TextMesh.text; }
		set { 
			m_TextMesh.text = value;
			
			Vector3 min = m_TextMesh.GetComponent<Renderer>().bounds.min;
			Vector3 max = m_TextMesh.GetComponent<Renderer>().bounds.max;
 			m_Background.bounds.SetMinMax(min,max);
 			
			// A caption containing any line break doubles the background's z scale, so (1,1,0.5)
			// becomes (1,1,1); single-line text restores the cached scale.
			if (value.Contains("\n"))
				m_BackgroundTransform.localScale = new Vector3(m_originalSize.x, m_originalSize.y, m_originalSize.z*2f);
			else
				m_BackgroundTransform.localScale = m_originalSize;
		}
	}
	
	public float
	SecondsPerSwitch {
		get { return m_SecondsPerSwitch; }
	}
	
	public Color
	Color {
		// Tints only the text's material; Hide resets it to white.
		set { m_TextMesh.GetComponent<Renderer>().material.color = value; }
	}

	public bool
	IsActive {
		get { return m_Behavior != Behavior.Stopped; }
	}

    void FixedUpdate() {
        if (PauseButton .GamePaused)
            return;

        switch (m_Behavior) {
            case Behavior.Stopped:
                break;

            default:
                // Velocity is applied per fixed step, so 0.01 on x moves 0.5 units per second at
                // the default 50 steps per second.
                m_LocalTransform.position += new Vector3(m_Velocity.x, m_Velocity.y, 0.0f);

                if (m_Behavior == Behavior.Bouncing)
                    SwitchDirectionAndInvoke();
                break;
        }
    }

    public void ShowScrolling(string caption, Vector3 origin, Vector2 velocity, float lifeTimeInSeconds) {
        CancelInvoke();
        SwitchVisibility(true);
		// Setting through the property rather than the TextMesh keeps the background scale in step
		// with the text.
		Caption = caption;
        m_LocalTransform.position = origin;
        m_Behavior = Behavior.Scrolling;
        m_Velocity = velocity;
        Invoke("Hide", lifeTimeInSeconds);
    }

    public void ShowFlashingTimed(string caption, Vector3 position, int totalFlashes, float lifeTimeInSeconds) {
        CancelInvoke();
        m_Behavior = Behavior.FlashingTimed;
        SwitchVisibility(true);
		Caption = caption;
        m_LocalTransform.position = position;
        // Example: 2 seconds and 4 flashes give 0.5 s, so toggles land at 0.5, 1.0, 1.5 and 2.0 s.
        // The Hide at 2.0 s cancels what remains and hides both parts.
        float secondsPerSwitch = lifeTimeInSeconds / totalFlashes;
        for (int i = 0; i < totalFlashes; ++i) {
            Invoke("SwitchVisibility", (i + 1) * secondsPerSwitch);
        }

        Invoke("Hide", lifeTimeInSeconds);
    }

    public void ShowFlashingStatic(string caption, Vector3 position, float secondsPerSwitch) {
        CancelInvoke();
        m_Behavior = Behavior.FlashingStatic;
        SwitchVisibility(true);
		Caption = caption;
        m_LocalTransform.position = position;
        m_SecondsPerSwitch = secondsPerSwitch;

        Invoke("SwitchVisibilityAndInvoke", m_SecondsPerSwitch);
    }

    public void ShowBouncingStatic(string caption, Vector3 position, Vector2 velocity, float secondsPerSwitch) {
        CancelInvoke();
        m_Behavior = Behavior.Bouncing;
        SwitchVisibility(true);
		Caption = caption;
        m_LocalTransform.position = position;
        m_Velocity = velocity;
        m_SecondsPerSwitch = secondsPerSwitch;
        m_LastBounce = Time.time;

        Invoke("SwitchDirectionAndInvoke", m_SecondsPerSwitch);
    }

    private void SwitchVisibility() {
        // The text renderer's enabled flag decides the new state; the background follows it.
        SwitchVisibility(!m_TextMesh.GetComponent<Renderer>().enabled);
    }
	
	private void SwitchVisibility(bool enabled) {
        m_TextMesh.GetComponent<Renderer>().enabled = enabled;
		m_Background.gameObject.SetActive(enabled);
    }

    private void SwitchVisibilityAndInvoke() {
        // A zero or negative period hides the text at the first tick instead of looping.
        if (m_SecondsPerSwitch > 0f) {
            SwitchVisibility();
            Invoke("SwitchVisibilityAndInvoke", m_SecondsPerSwitch);
        }
        else {
            Hide();
        }
    }

    private void SwitchDirection() {
        m_Velocity = -m_Velocity;
    }

    private void SwitchDirectionAndInvoke() {
        if (m_SecondsPerSwitch > 0f) {
            // Reversal happens at most once per period; between reversals the text keeps moving in
            // one direction.
            if (m_LastBounce + m_SecondsPerSwitch < Time.time) {
                SwitchDirection();
                m_LastBounce = Time.time;
            }
        }
        else {
            Hide();
        }
    }

    public void Hide() {
        // Cancelling first stops a queued toggle from making the text visible again after it is
        // hidden.
        CancelInvoke();
        SwitchVisibility(false);
		m_Behavior = Behavior.Stopped;
        m_SecondsPerSwitch = 0.0f;

        m_TextMesh.GetComponent<Renderer>().material.color = Color.white;
        m_Velocity = new Vector2(0.0f, 0.0f);
    }
}
