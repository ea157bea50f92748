using UnityEngine;

public class RedArrow : MonoBehaviour {

	[HideInInspector]
	public Transform m_Transform;
	
	[HideInInspector]
	public GameObject m_GameObj;
	
	/// <summary>
	/// These are cached in Awake, so they are set before any other script's Start reads them.
	/// </summary>
	void Awake () {
		m_Transform = transform;
		m_GameObj = gameObject;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
