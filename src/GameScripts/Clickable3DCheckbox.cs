/*
 * Turns the required Clickable3DObject into a checkbox. On mouse-up it flips m_Checked, swaps the
 * renderer's shared material and raises OnCheckChanged. With m_Siblings set, each other box in the
 * group first takes this box's pre-click state. For example, if this box is unchecked, the
 * siblings become unchecked and it becomes checked, which gives a radio-style group.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Clickable3DObject))]
public class Clickable3DCheckbox : MonoBehaviour 
{	
	public Material m_MaterialUnchecked;
	public Material m_MaterialChecked;
	
	[HideInInspector]
	public bool m_Checked = false;
	private Clickable3DObject m_Clickable3DObject;
	
	public Clickable3DCheckbox[] m_Siblings;
	
	public delegate void OnCheckChanged_EventHandler(object sender, bool checkedState);
	public event OnCheckChanged_EventHandler OnCheckChanged;

	void Awake() 
	{
		m_Clickable3DObject = GetComponent<Clickable3DObject>();
		m_Clickable3DObject.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_Clickable3DObject_OnMouseUp);
	}
    
    private void Start() 
    {
    }

    /// <summary>
    /// The fingerID from the click is not used here.
    /// </summary>
    private void m_Clickable3DObject_OnMouseUp(object sender, int fingerID)
    {
		// Siblings take this checkbox's current state, then this one toggles
		if (m_Siblings != null && m_Siblings.Length > 0)
		{
			for (int i = 0; i < m_Siblings.Length; ++i)
			{
				// Skips this box in case it is listed among its own siblings.
				if (!(m_Siblings[i].Equals(this)))
				{
					m_Siblings[i].SetChecked(m_Checked);
				}
			}
		
			// This runs after the sibling loop, so the siblings' OnCheckChanged events fire before
			// this box's event.
			SetChecked(!m_Checked);
		}
		else
		{
			SetChecked(!m_Checked);
		}
    }
    
    /// <summary>
    /// Applies the state even when it is unchanged, so the material is refreshed and the event
    /// fires every time.
    /// </summary>
    public void SetChecked(bool bChecked)
    {
		m_Checked = bChecked;
				
		if (m_Checked)
		{
 			GetComponent<Renderer>().sharedMaterial = m_MaterialChecked;
 		}
 		else
 		{
 			GetComponent<Renderer>().sharedMaterial = m_MaterialUnchecked;
 		}

		// Fire Event
		if (OnCheckChanged != null)
		{
			OnCheckChanged(this, m_Checked);
		}
	}

    private void Update() 
    {
        
    }
}
