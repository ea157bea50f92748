/*
 * Spins its object about the z axis by m_RotationSpeed degrees each physics step, but only while
 * its renderer is visible.
 */
using UnityEngine;

public class TargetCircle : MonoBehaviour 
{
	Transform m_LocalTransform = null;
	
	public float m_RotationSpeed = 0.1f;

	void Awake()
	{
		m_LocalTransform = this.transform;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate()
	{
		if(this.GetComponent<Renderer>().enabled)
			m_LocalTransform.Rotate(0,0,m_RotationSpeed);		
	}
}
