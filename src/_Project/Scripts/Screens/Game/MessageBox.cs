/*
 * Shows a single text popup through static calls on the one registered instance. ShowMessage sets
 * the text, start time and lifetime, activates the object and copies the text to GameChatLog.
 * FixedUpdate hides it once a positive lifetime has passed, and a click hides it at any time.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    private static MessageBox mSelf;
    private TextMesh m_TextMesh;
    public float m_Lifetime;
    public float m_TimeStarted;

    private void Awake()
    {
        mSelf = this;
        m_TextMesh = GetComponentInChildren<TextMesh>();
        HideMessage();
    }

    private void OnDestroy()
    {
        mSelf = null;
    }

    private void FixedUpdate()
    {
        if (m_Lifetime > 0 && Time.time > m_TimeStarted + m_Lifetime)
        {
            HideMessage();
        }
    }
    
    public static void ShowMessage(string message)
    {
        // A lifetime of 0 never expires, so the message stays until clicked or hidden.
        ShowMessage(message, 0);
    }

    public static void ShowMessage(string message, float totalSeconds)
    {
        mSelf.m_TimeStarted = Time.time;
        mSelf.m_Lifetime = totalSeconds;
        mSelf.m_TextMesh.text = message;
        mSelf.gameObject.SetActive(true);
        GameChatLog.AddLine(message);
    }

    public static void HideMessage()
    {
        mSelf.m_TextMesh.text = string.Empty;
        mSelf.m_Lifetime = 0;
        mSelf.gameObject.SetActive(false);
    }

    private void OnMouseUp()
    {
        HideMessage();
    }
}
