/*
 * Pulses a text object's scale around its starting scale. Each frame the factor moves by
 * m_ScaleIncrement per second in the current direction and is clamped between 1 and
 * m_MaxScalePercentage. The direction flips every m_SwitchDuration seconds.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class PulsingText : MonoBehaviour
{
    private Transform m_LocalTransform;
    private Vector3 m_InitalScale;

    private float m_LastSwitch;
    private bool m_Increase;

    public float m_ScaleIncrement = 0.1f;
    public float m_SwitchDuration = 1f;
    public float m_MaxScalePercentage = 2f;
    private float m_ScalePercentage = 1f;

    void Awake()
    {
        m_LocalTransform = this.transform;
        m_InitalScale = this.transform.localScale;
    }

    void Update()
    {
        // m_Increase starts false, so the first period only holds the factor clamped at 1. With
        // the defaults (0.1 per second for 1 second), it then grows to about 1.1 and shrinks back,
        // never reaching 2.
        if (m_Increase)
        {
            m_ScalePercentage += m_ScaleIncrement * Time.deltaTime;
        }
        else
        {
            m_ScalePercentage -= m_ScaleIncrement * Time.deltaTime;
        }

        m_ScalePercentage = Mathf.Clamp(m_ScalePercentage, 1, m_MaxScalePercentage);

        m_LocalTransform.localScale = m_InitalScale * m_ScalePercentage;

        // m_LastSwitch starts at 0, so the first flip happens once Time.time reaches
        // m_SwitchDuration.
        if (m_LastSwitch + m_SwitchDuration <= Time.time)
        {
            m_Increase = !m_Increase;
            m_LastSwitch = Time.time;
        }
    }
}
