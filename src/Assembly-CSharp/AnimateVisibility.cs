/*
 * Blinks the object and the child mesh renderers found in Awake. It stays visible for
 * m_VisibleDuration seconds and hidden for m_HiddenDuration seconds, timed against Time.time.
 */
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
public class AnimateVisibility : MonoBehaviour
{
	#region variables

	public	float	m_VisibleDuration	=	1;
	public	float	m_HiddenDuration	=	1;
	
	private	float	m_LastSwitch;
	private	float	m_WaitDuration;

    private MeshRenderer m_MeshRenderer;
    private MeshRenderer[] m_ChildMeshRenderers;
    private bool m_Enabled;

	#endregion

	#region private methods

    private void Awake()
    {
        m_MeshRenderer = GetComponent<MeshRenderer>();
        // GetComponentsInChildren also returns this object's own renderer. The array is fixed
        // here, so children added later are not toggled.
        m_ChildMeshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    public void Initialize()
    {
        m_LastSwitch = 0;
        ToggleRenderers(true);
    }
    
    private void OnEnable ()
	{
		Initialize ();
	}

    public void ToggleRenderers(bool enabled)
    {
        if (m_MeshRenderer != null)
        {
            m_MeshRenderer.enabled = enabled;
        }

        if (m_ChildMeshRenderers != null)
        {
            for(int i = 0; i < m_ChildMeshRenderers.Length; i++)
            {
                m_ChildMeshRenderers[i].enabled = enabled;
            }
        }

        m_Enabled = enabled;
    }

	private void Update ()
	{
		// An m_LastSwitch of 0 marks a cycle not yet started, and Initialize sets that value on
		// every enable. The next frame then shows everything and starts the visible period.
		if (m_LastSwitch == 0)
		{
            ToggleRenderers(true);
			m_LastSwitch = Time.time;
			m_WaitDuration = m_VisibleDuration;
		}
		else if (m_LastSwitch + m_WaitDuration < Time.time)
		{
            bool enabled = !m_Enabled;
			ToggleRenderers (enabled);
			if (enabled)
			{
				m_WaitDuration = m_VisibleDuration;
			}
			else
			{
                m_WaitDuration = m_HiddenDuration;
			}

			m_LastSwitch = Time.time;
		}
	}

	#endregion
}
