/*
 * Displays a caption through a child GUIMessageBox and animates it in one of four ways: drifting
 * for a fixed lifetime, blinking a set number of times, blinking until hidden, or moving back and
 * forth. Each Show method cancels pending timers, resets the position and caption, and schedules
 * Invoke callbacks. FixedUpdate applies the movement, and Hide returns every field to its
 * defaults.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollingText : MonoBehaviour {
    public enum Behavior {
		Stopped,
        Scrolling,
        FlashingTimed,
        FlashingStatic,
        Bouncing,
    }

    /// <summary>
    /// Offset added to the position on each fixed step, not per second.
    /// </summary>
    private Vector2 m_Velocity;
    private float m_SecondsPerSwitch;

    private Transform m_LocalTransform;
    /// <summary>
    /// Time of the last direction reversal, used by the bouncing mode.
    /// </summary>
    private float m_LastBounce;
    private Behavior m_Behavior;
    private GUIMessageBox m_GUIMessageBox;

    void Start() {
		m_GUIMessageBox = GetComponentInChildren<GUIMessageBox>();
        m_LocalTransform = transform;
        Hide();
    }

	public string
	Caption {
		get { return m_GUIMessageBox.Caption; }
	}
	
	public float
	SecondsPerSwitch {
		get { return m_SecondsPerSwitch; }
	}
	
	public Color
	Color {
		set { m_GUIMessageBox.Color = value; }
	}

	public bool
	IsActive {
		get { return m_Behavior != Behavior.Stopped; }
	}

    void FixedUpdate() {
        // Movement stops while the game is paused; this check does not affect calls already
        // scheduled with Invoke.
        if (PauseButton .GamePaused)
            return;

        switch (m_Behavior) {
            case Behavior.Stopped:
                break;

            default:
                m_LocalTransform.position += new Vector3(m_Velocity.x, m_Velocity.y, 0.0f);

                if (m_Behavior == Behavior.Bouncing)
                    SwitchDirectionAndInvoke();
                break;
        }
    }

    public void ShowScrolling(string caption, Vector3 origin, Vector2 velocity, float lifeTimeInSeconds) {
        // Dropping earlier timers keeps a pending Hide or toggle from a previous message from
        // cutting this one short.
        CancelInvoke();
        SwitchVisibility(true);
		m_GUIMessageBox.Caption = caption;
        m_LocalTransform.position = origin;
        m_Behavior = Behavior.Scrolling;
        m_Velocity = velocity;
        Invoke("Hide", lifeTimeInSeconds);
    }

    public void ShowFlashingTimed(string caption, Vector3 position, int totalFlashes, float lifeTimeInSeconds) {
        CancelInvoke();
        m_Behavior = Behavior.FlashingTimed;
        SwitchVisibility(true);
		m_GUIMessageBox.Caption = caption;
        m_LocalTransform.position = position;
        // For 3 seconds and 6 flashes this is 0.5, so visibility flips at 0.5, 1.0 ... 3.0 s, and
        // the Hide at 3.0 s cancels anything left and hides the caption. With 0 flashes nothing
        // flips and only Hide runs.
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
		m_GUIMessageBox.Caption = caption;
        m_LocalTransform.position = position;
        m_SecondsPerSwitch = secondsPerSwitch;

        // The callback reschedules itself each period until Hide zeroes m_SecondsPerSwitch or
        // cancels it.
        Invoke("SwitchVisibilityAndInvoke", m_SecondsPerSwitch);
    }

    public void ShowBouncingStatic(string caption, Vector3 position, Vector2 velocity, float secondsPerSwitch) {
        CancelInvoke();
        m_Behavior = Behavior.Bouncing;
        SwitchVisibility(true);
		m_GUIMessageBox.Caption = caption;
        m_LocalTransform.position = position;
        m_Velocity = velocity;
        m_SecondsPerSwitch = secondsPerSwitch;
        m_LastBounce = Time.time;

        // This delayed call checks only once; after that, FixedUpdate runs the same check every
        // step.
        Invoke("SwitchDirectionAndInvoke", m_SecondsPerSwitch);
    }

    private void SwitchVisibility() {
        SwitchVisibility(!m_GUIMessageBox.m_Visible);
    }
	
	private void SwitchVisibility(bool enabled) {
		m_GUIMessageBox.m_Visible = enabled;
    }

    private void SwitchVisibilityAndInvoke() {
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
            // With a period of 1 s and a last bounce at 10.0 s, the first fixed step after 11.0 s
            // reverses the velocity.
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
        CancelInvoke();
		m_Behavior = Behavior.Stopped;
        m_SecondsPerSwitch = 0.0f;
        SwitchVisibility(false);

		m_GUIMessageBox.Color = Color.white;
        m_Velocity = new Vector2(0.0f, 0.0f);
    }
}
