/*
 * Collects typed text into a target TextMesh, either from key input or, outside the editor, from
 * the on-screen keyboard. Show binds and clears the target. Update then handles backspace, Enter
 * and allowed characters, or reads the on-screen keyboard once it closes. SendComplete truncates
 * the text and raises InputComplete, and Hide unbinds the target. m_Value holds the real text,
 * while the display and the event text are masked when a password character is set.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(Clickable3DObject))]

public class InputField : MonoBehaviour
{
    [HideInInspector]
    public Clickable3DObject m_TextInput;
    /// <summary>
    /// Typed characters found in this string are dropped.
    /// </summary>
    public string m_IgnoredChracters = "|,./;'[]\\<>?:\"{}!@#$%^&*()-=_+ ";
    /// <summary>
    /// Only the first non-whitespace character is used as the mask; empty disables masking.
    /// </summary>
    public string m_PasswordChar = string.Empty;
    public int m_MaxLength = 10;

    [HideInInspector]
    public string m_Value = string.Empty;
    private TouchScreenKeyboard m_TouchScreenKeyboard;

    private bool m_KeyboardShown = false;

    [HideInInspector]
    public FlashingTextCursor3D m_FlashingCursor;
    private TextMesh m_InputTarget;
    private char[] m_PasswordChars;
    public delegate void InputComplete_EventHandler(InputField sender, string text);
    public event InputComplete_EventHandler InputComplete;

    void Awake()
    {
        m_TextInput = GetComponent<Clickable3DObject>();
        m_FlashingCursor = GetComponentInChildren<FlashingTextCursor3D>();
        m_PasswordChars = m_PasswordChar.Trim().ToCharArray();
    }
    public void Show(ref TextMesh target)
    {
        if (!Application.isEditor)
        {
            TouchScreenKeyboard.hideInput = false;
            // The on-screen keyboard is skipped in the editor, where only key input is used.
            m_TouchScreenKeyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.ASCIICapable);
            m_KeyboardShown = true;
        }
        m_InputTarget = target;
        target.text = string.Empty;
        if (m_FlashingCursor != null)
        {
            m_FlashingCursor.enabled = true;
        }
        m_Value = string.Empty;
    }

    public void Hide()
    {
        if (m_FlashingCursor != null)
        {
            m_FlashingCursor.enabled = false;
        }
        m_KeyboardShown = false;
        m_InputTarget = null;
    }

    void Update()
    {
        // Does nothing until Show binds a target.
        if (m_InputTarget == null)
        {
            return;
        }
        char[] inputChars = Input.inputString.ToCharArray();

        foreach (char ch in inputChars)
        {
            if (ch == '\b') // has backspace/delete been pressed?
            {
                // Backspace
                if (m_InputTarget.text.Length > 0)
                {
                    // Display and m_Value are shortened separately; each is left unchanged when
                    // already empty.
                    m_InputTarget.text = m_InputTarget.text.Substring(0, (m_InputTarget.text.Length - 1));
                }
                if (m_Value.Length > 0)
                {
                    m_Value = m_Value.Substring(0, (m_Value.Length - 1));
                }
            }
            else if ((ch == '\n') | (ch == '\r'))
            {
                // Enter/Return
                SendComplete(m_Value);
                // Enter sends m_Value rather than the masked display, then Hide unbinds the
                // target; the break drops any remaining characters from this frame.
                Hide();
                break;
            }
            else
            {
                // The limit checks the display length, which matches m_Value because masking
                // replaces one character with one.
                if (!IsCharIgnored(ch) && m_InputTarget.text.Length < m_MaxLength)
                {
                    m_InputTarget.text += ApplyPasswordChar(ch);
                    m_Value += ch;
                }
            }
        }
        // Runs once after the keyboard closes, because Hide clears m_KeyboardShown. The text is
        // copied even on cancel, but the event fires only when done.
        if (m_KeyboardShown && !m_TouchScreenKeyboard.active)
        {
            UpdateValue(m_TouchScreenKeyboard.text);
            if (m_TouchScreenKeyboard.done && InputComplete != null)
            {
                SendComplete(m_TouchScreenKeyboard.text);
            }
            Hide();
        }
    }

    private void UpdateValue(string text)
    {
        if (text.Length > m_MaxLength)
        {
            // For example, with m_MaxLength 10, a 12-character entry keeps its first 10
            // characters.
            text = text.Substring(0, m_MaxLength);
        }
        m_Value = text;
    }

    private void SendComplete(string text)
    {
        UpdateValue(text);
        if (InputComplete != null)
            InputComplete(this, ApplyPassword(m_Value));
    }

    private string ApplyPassword(string value)
    {
        if (m_PasswordChars != null && m_PasswordChars.Length > 0)
        {
            return new string(m_PasswordChars[0], value.Length);
        }
        return value;
    }

    private char ApplyPasswordChar(char value)
    {
        if (m_PasswordChars != null && m_PasswordChars.Length > 0)
        {
            return m_PasswordChars[0];
        }
        return value;
    }

    private bool IsCharIgnored(char c)
    {
        return m_IgnoredChracters.Contains(c.ToString());
    }
}
