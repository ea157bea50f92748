/*
 * A clickable GUITexture button whose action is picked by m_ButtonType in the inspector; it reacts
 * on mouse-down, and the Restart type resets the match through Globals.ResetMatch.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class MenuButton : MonoBehaviour
{
    public enum ButtonType
    {
        Restart,
        PageLeft,
        PageRight
    }
    public ButtonType m_ButtonType;

	// Use this for initialization
	void Start ()
    {
	}

    private void Update()
    {
        
    }

    private void OnMouseUp()
    {
		   
    }

	private void OnMouseDown()
	{
      HandleClick();
	}

    private void HandleClick()
    {
        switch(m_ButtonType)
        {
            case ButtonType.Restart:
                Globals.ResetMatch();
                break;
        }
    }
}
