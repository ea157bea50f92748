using UnityEngine;

public class TutorialMessageBox : MonoBehaviour {

	private TextMesh m_TextMesh;

	public string Caption{
		get{ return m_TextMesh.text;}
		set{m_TextMesh.text = value;}
	}

	void Awake(){
		// Resolved in Awake so Caption works when TutorialBox.Start calls Init.
		m_TextMesh = GetComponentInChildren<TextMesh>();
	}

	// Use this for initialization
	void Start () {
		Caption = string.Empty;

		if(TutorialBox.mTutorialBox != null){
			TutorialBox.mTutorialBox.Init();
		}
	}

	
	// Update is called once per frame
	void Update () {
	
	}
}
