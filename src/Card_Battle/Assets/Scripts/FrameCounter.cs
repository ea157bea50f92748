/*
 * Counts frames in each elapsed second and draws the most recent full-second count as an FPS label
 * near the top-left corner.
 */
using UnityEngine;

public class FrameCounter : MonoBehaviour
{
	int m_FrameCount;
	float m_ElapsedTimeInMilliseconds;
		
	int m_FramesPerSecond;

	void Start()
	{
	}

	void Update()
	{
		m_ElapsedTimeInMilliseconds += Time.deltaTime * 1000.0f;
		 
		m_FrameCount++;
		
		if(m_ElapsedTimeInMilliseconds >= 1000.0f)
		{
			// Subtracting 1000 instead of zeroing keeps the overshoot, e.g. 1016 ms leaves 16 ms
			// counted toward the next second.
			m_ElapsedTimeInMilliseconds -= 1000.0f;
			
			m_FramesPerSecond = m_FrameCount;
			m_FrameCount = 0;
		}
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(20,20,50,50), new GUIContent("FPS: " + m_FramesPerSecond));
	}
}
