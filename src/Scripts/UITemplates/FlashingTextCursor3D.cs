/*
 * Blinks a "|" cursor in the attached TextMesh every m_FlashDelay seconds while enabled;
 * InputField switches it on and off.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]

public class FlashingTextCursor3D : MonoBehaviour
{
    private TextMesh m_TextMesh;

    public float m_FlashDelay = .2f;

    private float m_LastFlash = 0;

    void Awake()
    {
        m_TextMesh = GetComponent<TextMesh>();
    }

    void Update()
    {
        // Empty text gains "|", while any other text is trimmed and has every "|" removed. So ""
        // and "|" alternate, but "abc" stays "abc".
        if (m_LastFlash + m_FlashDelay <= Time.time)
        {
            string TextString = m_TextMesh.text;
            if (TextString == string.Empty)
            {
                TextString = TextString + "|";
            }
            else
                TextString = TextString.Trim().Replace("|", string.Empty);

            m_TextMesh.text = TextString;
            m_LastFlash = Time.time;
        }
    }
}
