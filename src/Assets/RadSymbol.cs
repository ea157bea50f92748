/*
 * Swaps this object's renderer between an active and a disabled material and remembers which one
 * is set. Start puts it in the disabled state, so it stays disabled until something calls
 * SetActive.
 */
using UnityEngine;

public class RadSymbol : MonoBehaviour {
	
	public Material m_Material_Active;
	public Material m_Material_Disabled;
	
	private bool m_IsDisabled;
	
	void Start () {
		SetDisabled ();
	}
	
	public void
	SetActive () {
		GetComponent<Renderer>().material = m_Material_Active;
		m_IsDisabled = false;
	}
	
	public void
	SetDisabled () {
		GetComponent<Renderer>().material = m_Material_Disabled;
		m_IsDisabled = true;
	}
	
	public bool
	IsDisabled {
		get{ return m_IsDisabled; }
	}
}
