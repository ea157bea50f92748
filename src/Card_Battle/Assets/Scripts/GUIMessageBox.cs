/*
 * Draws a caption box centred on this object's screen position, sized from the caption text
 * multiplied by m_BackgroundScale. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIMessageBox : MonoBehaviour
{
	public string m_DefaultCaption = "GUIMessageBox";
	string m_caption = string.Empty;
	public bool m_Visible = true;
    public float m_BackgroundScale = 1.4f;
	
	GUIContent m_GUIContent_Caption;

	public GUIStyle m_GUIStyle_Background;
	
	Transform m_LocalTransform;
	Vector2 m_CaptionSize;
	
	void Start()
	{
		m_LocalTransform = transform;
		// Goes through the property so the caption's drawn size is computed along with the text.
		Caption = m_DefaultCaption;
	}
	
	public string Caption
	{
		get
		{
			return m_caption;
		}
		set
		{
			m_caption = value;
			m_GUIContent_Caption = new GUIContent(m_caption);
			// The size is measured only when Caption is set, so later changes to the style's font
			// or padding are not reflected until the caption is set again.
			m_CaptionSize = m_GUIStyle_Background.CalcSize(m_GUIContent_Caption);
		}
	}
	
	public Color Color
	{
		set
		{
			m_GUIStyle_Background.normal.textColor = value;
		}
	}
	
	void OnGUI()
	{
		AppGlobal.AdjustGUI();
		
		if(m_Visible)
		{
			Vector3 screenPos = Camera.allCameras[0].WorldToScreenPoint(m_LocalTransform.position);
			
            Vector2 scaledSize = new Vector2(m_CaptionSize.x * m_BackgroundScale, m_CaptionSize.y * m_BackgroundScale);
            // WorldToScreenPoint counts y up from the bottom, while GUI rects count down from the
            // top. -(y - height) flips this, e.g. with height 480 and y 100 the box centres at
            // 380.
            GUI.Box(new Rect(screenPos.x - scaledSize.x * 0.5f, -(screenPos.y - Screen.height) - scaledSize.y * 0.5f, scaledSize.x, scaledSize.y), m_GUIContent_Caption, m_GUIStyle_Background);
		}
	}
}
