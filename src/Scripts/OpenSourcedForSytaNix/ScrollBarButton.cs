/*
 * Caches its own transform on Awake so that ScrollBar can move it.
 */
using UnityEngine;

public class ScrollBarButton : MonoBehaviour {
	
	[HideInInspector]
	public Transform m_LocalTransform;

	void Awake () 
	{
		m_LocalTransform = transform;
	}
}
