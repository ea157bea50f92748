/*
 * Scales the object as a multiple of the local scale it had in Awake, where a percentage of 1
 * means the original size. Update moves m_CurrentScalePercentage from m_MinScalePercentage toward
 * m_MaxScalePercentage by m_Increment per second. The mode then decides whether it stops, swaps
 * the two bounds to run back, or restarts from the minimum. The ScaleTo methods set the scale
 * directly without changing the current percentage.
 */
using UnityEngine;

public class AnimateScale : MonoBehaviour
{
	#region variables

    public enum AnimationType
    {
        AnimateAndStop,
        PingPong,
        Loop
    }

    private Transform m_LocalTransform;
    private Vector3 m_DefaultScale;
    public float m_MinScalePercentage;
    public float m_MaxScalePercentage;
    public float m_Increment;
    public AnimateScale.AnimationType m_AnimationType;
    private float m_CurrentScalePercentage;
    private Vector3 m_MinScale;
    private Vector3 m_MaxScale;


	#endregion 

	#region private methods
    private void Awake ()
    {
        m_LocalTransform = transform;
        m_DefaultScale = m_LocalTransform.localScale;
        // The animation starts from the minimum, and that size is applied here rather than waiting
        // for the first Update.
        m_CurrentScalePercentage = m_MinScalePercentage;
        m_LocalTransform.localScale = m_DefaultScale * m_CurrentScalePercentage;
    }

    /// <summary>
    /// While the percentage is still moving, Update overwrites this on the next frame. In PingPong
    /// mode the min and max fields may have been swapped by then.
    /// </summary>
    public void ScaleToMin ()
    {
        m_LocalTransform.localScale = m_DefaultScale * m_MinScalePercentage;
    }

    public void ScaleToMax ()
    {
        m_LocalTransform.localScale = m_DefaultScale * m_MaxScalePercentage;
    }

    public void ScaleToDefault ()
    {
        m_LocalTransform.localScale = m_DefaultScale;
    }

    private void Update ()
	{
        switch (m_AnimationType)
        {
            case AnimateScale.AnimationType.AnimateAndStop:
                // Growth runs while min is below max, and the last step can pass max by up to one
                // frame's increment because nothing clamps it. When min is above max the else
                // branch shrinks toward max instead.
                if (m_MinScalePercentage < m_MaxScalePercentage && m_CurrentScalePercentage < m_MaxScalePercentage)
                {
                    m_CurrentScalePercentage += m_Increment * Time.deltaTime;
                    m_LocalTransform.localScale = m_DefaultScale * m_CurrentScalePercentage;
                }
                else
                {
                    if (m_MinScalePercentage > m_MaxScalePercentage && m_CurrentScalePercentage > m_MaxScalePercentage)
                    {
                        m_CurrentScalePercentage -= m_Increment * Time.deltaTime;
                        m_LocalTransform.localScale = m_DefaultScale * m_CurrentScalePercentage;
                    }
                }
                break;
            case AnimateScale.AnimationType.PingPong:
                if (m_MinScalePercentage < m_MaxScalePercentage && m_CurrentScalePercentage < m_MaxScalePercentage)
                {
                    m_CurrentScalePercentage += m_Increment * Time.deltaTime;
                    m_LocalTransform.localScale = m_DefaultScale * m_CurrentScalePercentage;
                }
                else
                {
                    if (m_MinScalePercentage > m_MaxScalePercentage && m_CurrentScalePercentage > m_MaxScalePercentage)
                    {
                        m_CurrentScalePercentage -= m_Increment * Time.deltaTime;
                        m_LocalTransform.localScale = m_DefaultScale * m_CurrentScalePercentage;
                    }
                    else
                    {
                        // Swapping makes the old minimum the new target, so the other branch runs
                        // on the next frame. With min 1, max 2 and increment 0.5, the scale grows
                        // from 1 to 2 over about two seconds, then shrinks back to 1.
                        float tmpMaxScalePercentage = m_MaxScalePercentage;
                        m_MaxScalePercentage = m_MinScalePercentage;
                        m_MinScalePercentage = tmpMaxScalePercentage;
                    }
                }
                break;
            case AnimateScale.AnimationType.Loop:
                if (m_MinScalePercentage < m_MaxScalePercentage && m_CurrentScalePercentage < m_MaxScalePercentage)
                {
                    m_CurrentScalePercentage += m_Increment * Time.deltaTime;
                    m_LocalTransform.localScale = m_DefaultScale * m_CurrentScalePercentage;
                }
                else
                {
                    if (m_MinScalePercentage > m_MaxScalePercentage && m_CurrentScalePercentage > m_MaxScalePercentage)
                    {
                        m_CurrentScalePercentage -= m_Increment * Time.deltaTime;
                        m_LocalTransform.localScale = m_DefaultScale * m_CurrentScalePercentage;
                    }
                    else
                    {
                        // The scale is not reapplied here, so the object keeps its end size for
                        // this frame. On the next frame it restarts just above the minimum.
                        m_CurrentScalePercentage = m_MinScalePercentage;
                    }
                }
                break;
        }
	}
	#endregion
}
