using UnityEngine;

public class CreditsScreen3D : MonoBehaviour 
{
	public MainMenuButton m_Back;
	public TextMesh m_Copyright;
	public TextMesh m_Title;
	
	// Links
	public Clickable3DObject m_TELLERENLink;
	public Clickable3DObject m_SSDLink;

	// Use this for initialization
	void Start () 
	{
		m_Back.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_Back_ButtonClicked);
		m_TELLERENLink.OnMousePressed += new Clickable3DObject.OnMousePressed_EventHandler(m_TELLERENLink_OnMousePressed);
		m_SSDLink.OnMousePressed += new Clickable3DObject.OnMousePressed_EventHandler(m_SSDLink_OnMousePressed);

		// The end year comes from the system clock each time the screen starts.
		m_Copyright.text = "Copyright © 2008-" + System.DateTime.Now.Year + " Northwind Studio,  All rights reserved.";
		// Appends to the title already set in the scene rather than replacing it.
		m_Title.text += ". " + AppGlobal.mVersion;
	}
	
	void m_TELLERENLink_OnMousePressed (object sender, int fingerID)
	{
		Application.OpenURL("http://www.studio.example");
	}
	
	void m_SSDLink_OnMousePressed (object sender, int fingerID)
	{
		Application.OpenURL("http://www.drummer.example");
	}
	
	void m_Back_ButtonClicked (object sender, string caption)
	{
		Application.LoadLevel("GameOptions");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
