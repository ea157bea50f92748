/*
 * A pressable 3D menu button: mouse-down swaps in the pressed material, and mouse-up restores the
 * original, plays the press sound and raises ButtonClicked with the button's caption. A positive
 * m_FlashInterval makes the button and its text blink, and CompareTo sorts buttons from top to
 * bottom.
 */
using System;
using UnityEngine;

public class MainMenuButton : MonoBehaviour, IComparable<MainMenuButton>
{
    public event ButtonClicked_EventHandler ButtonClicked;

    public delegate void ButtonClicked_EventHandler(object sender, string caption);

    public float m_FlashInterval;

    private float m_LastFlash;
    private TextMesh m_TextMesh;
    public Material m_Material_Pressed;
    private Material m_Material_Released;
    public AudioClip m_AudioClip_Pressed;
    public bool m_BypassAudio;

    public int CompareTo(MainMenuButton other)
    {
        // The arguments are reversed so the higher button sorts first: a button at y 2 comes
        // before one at y 1.
        return other.transform.position.y.CompareTo(transform.position.y);
    }

    void Awake ()
    {
        m_TextMesh = GetComponentInChildren<TextMesh>();
        // Kept so OnMouseUp can put the released look back after the pressed material was shown.
        m_Material_Released = GetComponent<Renderer>().material;
    }

    public void AudioPlayPress()
    {
        if (m_BypassAudio == false && m_AudioClip_Pressed != null && SoundOptionsScreen.mSoundEnabled)
        {
            AudioSource.PlayClipAtPoint(m_AudioClip_Pressed, transform.position);
        }
    }

    public string Caption
    {
        set
        {
            if (m_TextMesh != null)
            {
                m_TextMesh.text = value;
            }
        }
        get
        {
            return m_TextMesh == null ? string.Empty : m_TextMesh.text; 
        }
    }

    private void FixedUpdate()
    {
        if (m_FlashInterval > 0 && Time.time > m_LastFlash + m_FlashInterval)
        {
            GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;

            if (m_TextMesh != null)
            {
                // The text follows the button's new visibility so both blink together.
                m_TextMesh.GetComponent<Renderer>().enabled = GetComponent<Renderer>().enabled;
            }

            m_LastFlash = Time.time;
        }
    }

    private void OnMouseUp()
    {
        GetComponent<Renderer>().material = m_Material_Released;

        AudioPlayPress();

        // Broadcast the event to all subscribers
        if (ButtonClicked != null)
        {
            // The caption is what listeners switch on, so renaming the text changes which action
            // runs.
            ButtonClicked(this, Caption);
        }
    }

    private void OnMouseDown()
    {
        if (m_Material_Pressed != null)
        {
            GetComponent<Renderer>().material = m_Material_Pressed;
        }
    }
}
