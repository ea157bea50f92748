/*
 * Draws a full-screen immediate-mode dialog with a caption, one text field and a row of buttons,
 * and filters what the user types. Show clears the text and enables the component so that OnGUI
 * runs. Each button click raises InputComplete with that button's caption, and the typed text is
 * read back through Text.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class TextInputBox : MonoBehaviour 
{
	public GUIStyle m_GUIStyle_TextBox;
	public GUIContent m_GUIContent_Button;
	public GUIContent m_GUIContent_Background;
	public GUIStyle m_GUIStyle_Background;
	
	public Vector2 m_ControlOffset = new Vector2(0,0);
	public Rect m_TextBoxOffset = new Rect(0,0,100,20);
	public Rect m_ButtonOffset = new Rect(0,0,100,20);
	public float m_ButtonSpacing = 10;
	public string [] m_ButtonCaptions = new string [0];
	
	public string m_IgnoredChracters = "|,./;'[]\\<>?:\"{}!@#$%^&*()-=_+ \r\t\n";
	
	int m_MaxLength = 20;
	
	string textFieldString = "";

	public string Text
	{
		get
		{
			return textFieldString;
		}
	}
	
	public string Caption
	{
		set
		{
			m_GUIContent_Background.text = value;
		}
	}

	public void Show()
	{
		textFieldString = "";
		this.enabled = true;
	}

	public void Hide()
	{
		this.enabled = false;
	}
	
	public delegate void InputComplete_EventHandler(object sender, string caption);
	
	public event InputComplete_EventHandler InputComplete;
	
	void OnGUI()
	{
		AppGlobal.AdjustGUI();
		
		Vector2 center = new Vector2(Screen.width * 0.5f + m_ControlOffset.x,Screen.height * 0.5f + m_ControlOffset.y);
		
		GUI.Box(new Rect(0,0,Screen.width,Screen.height),"",m_GUIStyle_Background);
		// The second box is shifted by m_ControlOffset and carries the caption set through
		// Caption.
		GUI.Box(new Rect(m_ControlOffset.x,m_ControlOffset.y,Screen.width,Screen.height),m_GUIContent_Background,m_GUIStyle_Background);
		
		textFieldString = GUI.TextField(new Rect(center.x - m_TextBoxOffset.width * 0.5f + m_TextBoxOffset.x,
													center.y - m_TextBoxOffset.height * 0.5f + m_TextBoxOffset.y
													,m_TextBoxOffset.width,m_TextBoxOffset.height),
					textFieldString,m_MaxLength,m_GUIStyle_TextBox);
		// The text is rebuilt each frame. A backspace character (code 8) removes the last kept
		// character, characters listed in m_IgnoredChracters are dropped, and at most m_MaxLength
		// are kept. Example: "ab c!" becomes "abc", since space and '!' are both listed.
		char [] chars = textFieldString.ToCharArray();
		textFieldString = string.Empty;
		
		foreach(char c in chars)
		{
			if(c == 8)
			{
				if(textFieldString.Length > 0)
				{
					textFieldString = textFieldString.Substring(0,textFieldString.Length-1);
				}
			}
			else if(!IsCharIgnored(c))
			{
				if(textFieldString.Length < m_MaxLength)
				{
					textFieldString += c;
				}
			}
		}
		
		// The button row is centered. Two 100-wide buttons 10 apart span 210, so the first starts
		// 105 left of center, shifted by m_ButtonOffset.x.
		float width = (m_ButtonOffset.width * m_ButtonCaptions.Length) + ((m_ButtonCaptions.Length - 1) * m_ButtonSpacing);
		
		Vector2 buttonPos = new Vector2(center.x + m_ButtonOffset.x,center.y + m_ButtonOffset.y);
		
		buttonPos.x -= width * 0.5f;
		buttonPos.y -= m_ButtonOffset.height * 0.5f;
		
		for(int i = 0; i < m_ButtonCaptions.Length; i++)
		{
			if(GUI.Button(new Rect(buttonPos.x,buttonPos.y,m_ButtonOffset.width,m_ButtonOffset.height),m_ButtonCaptions[i]))
		    {
				if(InputComplete != null)
				{
					InputComplete(this,m_ButtonCaptions[i]);
				}
		    }
			
			buttonPos.x += m_ButtonOffset.width + m_ButtonSpacing;
		}
	}
	
	bool IsCharIgnored(char c)
	{
		return m_IgnoredChracters.Contains(c.ToString());
	}
}
