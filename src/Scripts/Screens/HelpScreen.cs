/*
 * Pressing the back button loads the GameOptions scene; the finger ID is ignored.
 */
using UnityEngine;

public class HelpScreen : MonoBehaviour
{
	public Clickable3DObject m_BackButton;

    void Start()
    {
        m_BackButton.OnMousePressed += new Clickable3DObject.OnMousePressed_EventHandler(m_BackButton_OnMousePressed);
    }

	void m_BackButton_OnMousePressed(object sender, int fingerID)
	{
        Application.LoadLevel("GameOptions");
	}

    // Update is called once per frame
    void Update()
    {
    }
}
