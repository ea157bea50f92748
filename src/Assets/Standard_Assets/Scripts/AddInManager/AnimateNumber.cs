/*
 * Counts a TextMesh number up over time instead of jumping to the total, and raises
 * OnAnimationComplete when the whole amount has been added.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class AnimateNumber : MonoBehaviour
{
	[HideInInspector]
    public TextMesh m_TextMesh;

    public delegate void OnAnimationComplete_EventHandler(AnimateNumber sender);
    public event OnAnimationComplete_EventHandler OnAnimationComplete;

    int m_MaxIncrement;
    int m_CurrentValue;
    int m_AmountToAdd;
    float m_LastIncrement;
    float m_IncrementSpeed;

    void Awake()
    {
        m_TextMesh = GetComponent<TextMesh>();
    }

    void Start()
    {
    }

    #region Public Methods
    /// <summary>
    /// Shows the starting value at once. The incrementSpeed argument is the delay in seconds
    /// between steps, and maxIncrement caps the size of each step.
    /// </summary>
    public void Initialize(int currentValue, int maxIncrement, float incrementSpeed)
    {
        m_MaxIncrement = maxIncrement;
        m_AmountToAdd = 0;
        m_CurrentValue = currentValue;
        m_TextMesh.text = m_CurrentValue.ToString();
        m_IncrementSpeed = incrementSpeed;
        m_LastIncrement = 0;
    }

    /// <summary>
    /// An amount of 0 completes at once. A negative amount never animates and never raises the
    /// event.
    /// </summary>
    public void StartAnimation(int amount)
    {
        m_AmountToAdd = amount;
        if (amount == 0 && OnAnimationComplete != null)
        {
            OnAnimationComplete(this);
        }
    }
    #endregion

    void Update()
    {
        // Each step adds between 1 and m_MaxIncrement. Initialize(100, 25, 0.05) followed by
        // StartAnimation(60) shows 125, 150 and then 160, and the event fires after the third
        // step.
        if (m_AmountToAdd > 0 && m_LastIncrement + m_IncrementSpeed < Time.time)
        {
            int inc = Mathf.Clamp(m_AmountToAdd, 1, m_MaxIncrement);
            m_AmountToAdd-= inc;
            m_CurrentValue += inc;
            m_LastIncrement = Time.time;

            m_TextMesh.text = m_CurrentValue.ToString();

            if (m_AmountToAdd == 0 && OnAnimationComplete != null)
            {
                OnAnimationComplete(this);
            }
        }
    }
}
