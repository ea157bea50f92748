/*
 * Bobs an object up and down: it rises from its starting height to m_HoverDistance above it at
 * m_HoverSpeed units per second, then sinks back down to the start.
 */
using UnityEngine;

public class AnimateHover : MonoBehaviour { 

    public float m_HoverDistance;
    public float m_HoverSpeed;

    Vector3 m_InitPosition;
    Transform m_Transform;
    bool m_Rising = true;

    void Awake()
    {
        m_Transform = transform;
        Initialize();
    }

    /// <summary>
    /// Takes the current position as the base height; call it again after moving the object.
    /// </summary>
    public void Initialize()
    {
        m_InitPosition = m_Transform.position;
    }

    void Update()
    {
        if (m_Rising)
        {
            // Movement is checked only after each step, so the object can overshoot either bound
            // by at most one frame's step.
            if (m_Transform.position.y < m_InitPosition.y + m_HoverDistance)
            {
                m_Transform.Translate(new Vector3(0, m_HoverSpeed * Time.deltaTime, 0));
            }
            else
            {
                m_Rising = false;
            }
        }
        else
        {
            if (m_Transform.position.y > m_InitPosition.y)
            {
                m_Transform.Translate(new Vector3(0, -m_HoverSpeed * Time.deltaTime, 0));
            }
            else
            {
                m_Rising = true;
            }
        }
    }
}
