using UnityEngine;

[ExecuteInEditMode]
public class CustomCursor : MonoBehaviour 
{
 	public Texture m_Texture;
	// Use this for initialization
	void Start () 
	{
		Cursor.visible = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnGUI ()
	{
		if(m_Texture != null)
		{	
			// Flipped because mouse y counts from the bottom, GUI y from the top.
			GUI.Label(new Rect( Input.mousePosition.x, Screen.height - Input.mousePosition.y, 10, 10), m_Texture);
		}
	}
}
