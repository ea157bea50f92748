/*
 * A small error box: Show activates the object and sets the caption, and pressing OK deactivates
 * it again.
 */
using UnityEngine;

public class ErrorMessageDialog : MonoBehaviour
{
    public Clickable3DObject m_ButtonOk;
    public TextMesh m_Caption;

    void Awake()
    {
        m_ButtonOk.OnMousePressed += new Clickable3DObject.OnMousePressed_EventHandler(m_ButtonOk_OnMousePressed);
    }

    void m_ButtonOk_OnMousePressed(object sender, int fingerID)
    {
        gameObject.SetActive(false);
    }

    public void Show(string errorMessage)
    {
        gameObject.SetActive(true);
        m_Caption.text = errorMessage;
    }

	void Update ()
    {
	    
	}
}
