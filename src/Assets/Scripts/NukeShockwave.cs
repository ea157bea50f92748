/*
 * Grows the object from m_ScaleRange's minimum to its maximum at m_ExpansionSpeed per second, then
 * deactivates it. Show restarts the growth, and the object starts hidden.
 */
using UnityEngine;

public class NukeShockwave : MonoBehaviour
{
    private float m_CurrentScale = 0;
    public float m_ExpansionSpeed = 0.25f;
    public MinMaxF m_ScaleRange = new MinMaxF(0f, 5f);

    private Transform m_Transform;

    void Awake()
    {
        m_Transform = transform;
    }

    void Start()
    {
        Hide();
    }

    void Update()
    {
        if (m_CurrentScale < m_ScaleRange.m_Max)
        {
            // At 0.25 per second from 0, the scale reaches 5 after 20 seconds. Update runs only
            // while active, so Hide stops the growth.
            m_CurrentScale += m_ExpansionSpeed * Time.deltaTime;
            ApplyScale();
        }
        else
        {
            Hide();
        }
    }

    public void Show()
    {
        m_CurrentScale = m_ScaleRange.m_Min;
        ApplyScale();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void ApplyScale()
    {
        m_Transform.localScale = Vector3.one * m_CurrentScale;
    }
}
