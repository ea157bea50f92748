/*
 * Moves the object back and forth along m_HoverSpeed. Each Update translates it forward until it
 * is m_HoverDistance from its start, snaps it to the switch point, then translates it back until
 * it is that far from the switch point and snaps it home.
 */
using UnityEngine;

public class AnimatePosition : MonoBehaviour
{
	#region variables

	public	float	m_HoverDistance;
	public	Vector3	m_HoverSpeed;
	private	Vector3	m_InitPosition;
	private	Vector3	m_SwitchPosition;

	private	bool	m_Forward	=	true;
	private Transform m_Transform;

	#endregion

	#region private methods

	private void Awake ()
	{
		m_Transform = transform;
	}

	private void Start ()
	{
		m_InitPosition = m_Transform.position;                	
		// The switch point is the start plus speed times distance. With speed (0,1,0) and distance
		// 0.5 it is start + (0,0.5,0), so the snap lands exactly where the forward leg stopped.
		m_SwitchPosition = m_InitPosition + (m_HoverSpeed * m_HoverDistance);
	}

	public void Initialize ()
	{
		m_Forward = true;
		m_Transform.position = m_InitPosition;
		m_SwitchPosition = m_InitPosition + (m_HoverSpeed * m_HoverDistance);
	}

	private void OnEnabled ()
	{
		Initialize ();
	}
	
	private void Update ()
	{
		if (m_Forward)
		{
			if (Vector3.Distance (m_Transform.position, m_InitPosition) < m_HoverDistance)
			{
				// Translate moves along the object's local axes, scaled by frame time.
				m_Transform.Translate(m_HoverSpeed * Time.deltaTime);
			}
			else
			{
				m_Forward = false;
				m_Transform.position = m_SwitchPosition;
			}
		}
		else
		{
			if (Vector3.Distance (m_Transform.position, m_SwitchPosition) < m_HoverDistance)
			{
				m_Transform.Translate(-m_HoverSpeed * Time.deltaTime);
			}
			else
			{
				m_Forward = true;
				m_Transform.position = m_InitPosition;
			}
		}
	}

	#endregion	
}
