/*
 * Spins the object by m_rotationSpeed degrees per second around its local axes. On every enable it
 * restores the rotation and speed captured in Awake, then may flip or randomize that speed.
 */
using UnityEngine;

public class AnimateRotation : MonoBehaviour
{
	#region variables

	public Vector3 m_rotationSpeed;
    private Vector3 m_InitialRotationSpeed;

	public bool m_Alternate;
	public bool m_Randomize;
	private Quaternion m_DefaultRotation;

    private Transform m_Transform;

	#endregion

	#region private methods

	private void Awake ()
	{
        m_Transform = transform;
        m_DefaultRotation = m_Transform.localRotation;
        m_InitialRotationSpeed = m_rotationSpeed;
	}
    
    private void Start ()
	{
	}

    private void Update()
    {
        m_Transform.localRotation *= Quaternion.Euler(m_rotationSpeed * Time.deltaTime);
    }
	
	private void OnEnable ()
	{
        m_Transform.localRotation = m_DefaultRotation;
        m_rotationSpeed = m_InitialRotationSpeed;

		if (m_Alternate)
		{
			if (Random.Range (0, 2) == 0)
			{
				// Random.Range(0, 2) yields 0 or 1, so with m_Alternate the direction is reversed
				// on about half of the enables.
				m_rotationSpeed = -m_InitialRotationSpeed;
			}
		}
		else
		{
			m_rotationSpeed = m_InitialRotationSpeed;
		}

		if (m_Randomize)
		{
			// Each axis gets a value between minus and plus its current speed. A y speed of 90
			// becomes anything from -90 to 90.
			m_rotationSpeed = new Vector3(
				Random.Range (-m_rotationSpeed.x, m_rotationSpeed.x),
				Random.Range (-m_rotationSpeed.y, m_rotationSpeed.y),
				Random.Range (-m_rotationSpeed.z, m_rotationSpeed.z));
		}
	}

	#endregion

}
