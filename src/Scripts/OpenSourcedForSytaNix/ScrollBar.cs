/*
 * Moves a child ScrollBarButton thumb along the bar's rendered bounds, vertically or horizontally,
 * and reports its place as a fraction through OnScroll. Initialize must run first to set the
 * travel limits. After that, Update drags the thumb while the left mouse button is held, but a
 * drag starts only from a press inside the bar. SetPositionForPercentage moves the thumb from
 * code. Fractions run from 0 at the top or left to 1 at the bottom or right. Awake creates a pool
 * of hidden notch markers, and InitNotches lays them out.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour {

	public enum ScrollDirection
	{
		Vertical,Horizontal,
	}

	public delegate void OnScroll_EventHandler( ScrollBar sender, ScrollBarButton button, float scrollPercentage );
	public event OnScroll_EventHandler OnScroll;

	public ScrollDirection m_ScrollDirection = ScrollDirection.Vertical;

	private ScrollBarButton m_ScrollBarButton;
	private Transform m_LocalTransform;
	/// <summary>
	/// Travel length between the limits on whichever axis is in use. Every reported fraction
	/// divides by it.
	/// </summary>
	private float m_scrollHeight;
	private bool m_InitCalled = false;
	/// <summary>
	/// Keeps a drag going after the pointer leaves the bar, until the button is released.
	/// </summary>
	private bool m_Dragging = false;

	public MeshRenderer m_NotchPrefab;
	public int m_MaxNotches;
	private MeshRenderer[] m_Notches;
	private float m_PegGap;

	private float m_Top;
	private float m_Bottom;
	private float m_Left;
	private float m_Right;
	
	void Awake () 
	{
		m_LocalTransform = transform;
		
		m_ScrollBarButton = GetComponentInChildren<ScrollBarButton>();
		
		if( m_MaxNotches > 0 && m_NotchPrefab != null )
		{
			m_Notches = new MeshRenderer[ m_MaxNotches ];
			for( int x = 0;x < m_MaxNotches;x++ )
			{
				m_Notches[x] = (MeshRenderer)Instantiate( m_NotchPrefab );
				m_Notches[x].gameObject.SetActive( false );
			}
		}
	}

	void OnDisable()
	{
		if( m_Notches != null && m_Notches.Length > 0 )
		{
			for( int x = 0;x < m_Notches.Length;x++ )
			{
				if( m_Notches[x] != null )
				{
					m_Notches[x].gameObject.SetActive( false );
				}
			}
		}
		m_Dragging = false;
	}

	public void Initialize()
	{
		m_InitCalled = true;
		switch( m_ScrollDirection )
		{
			case ScrollDirection.Vertical:
				// The thumb's centre stops 0.6 of its own size inside each end of the bar.
				// Example: a bar from y 1 to 5 with a thumb of height 1 gives limits 4.4 and 1.6,
				// a travel of 2.8.
				SetYBounds( GetComponent<Renderer>().bounds.max.y - m_ScrollBarButton.GetComponent<Renderer>().bounds.size.y * 0.6f,GetComponent<Renderer>().bounds.min.y + m_ScrollBarButton.GetComponent<Renderer>().bounds.size.y * 0.6f );
				break;
			case ScrollDirection.Horizontal:
				SetXBounds( GetComponent<Renderer>().bounds.min.x + m_ScrollBarButton.GetComponent<Renderer>().bounds.size.x * 0.6f,GetComponent<Renderer>().bounds.max.x - m_ScrollBarButton.GetComponent<Renderer>().bounds.size.x * 0.6f );
				break;
		}

		m_Dragging = false;
	}

	/// <summary>
	/// Spaces totalNotches evenly across the bar's width, starting one thumb width right of the
	/// left limit. totalNotches must not exceed the pooled count. Example: width 10 and 5 notches
	/// give a gap of 2. Vertical bars get no notches.
	/// </summary>
	public void InitNotches( int totalNotches )
	{
		switch( m_ScrollDirection )
		{
			case ScrollDirection.Vertical:
				break;
			case ScrollDirection.Horizontal:
				float barSize = GetComponent<Renderer>().bounds.size.x;
				m_PegGap = barSize / totalNotches;

				Vector3 position = GetComponent<Renderer>().bounds.min;
				// Shifted slightly on z so the notch does not share the bar's depth.
				position.z -= 0.01f;
				position.x = m_Left + m_ScrollBarButton.GetComponent<Renderer>().bounds.size.x;
				position.y = transform.position.y;
				for( int x = 0;x < totalNotches;x++ )
				{
					m_Notches[x].gameObject.SetActive( true );
					m_Notches[x].transform.position = position;
					position.x += m_PegGap;
				}
				break;
		}
	}


	void Update () 
	{
		if( Input.GetMouseButton(0) )
		{
			if( m_Dragging || IsMouseInBounds() )
			{
				m_Dragging = true;
				PositionToMouse();
				if( !m_InitCalled )
				{
					Debug.Log("intiailize must be called first");
				}
			}
		}
		else
		{
			m_Dragging = false;	
		}
	}

	public bool IsMouseInBounds()
	{
		Ray ray = Camera.allCameras[0].ScreenPointToRay(Input.mousePosition);
		Bounds bounds = GetComponent<Renderer>().bounds;
		bool hit = bounds.IntersectRay(ray);
		return hit;
	}

	void PositionToMouse()
	{
		if( m_LocalTransform != null )
		{

			Vector3 pos = m_ScrollBarButton.m_LocalTransform.position;
			// Keeps the bar's screen depth so that the converted mouse point lies at the bar's
			// distance from the first camera.
			Vector3 screenPos = Camera.allCameras[0].WorldToScreenPoint(m_LocalTransform.position);
			screenPos.x = Input.mousePosition.x;
			screenPos.y = Input.mousePosition.y;
			screenPos = Camera.allCameras[0].ScreenToWorldPoint(screenPos);
			switch( m_ScrollDirection )
			{
				case ScrollDirection.Vertical:
					pos.y = screenPos.y;
					if( pos.y > m_Top )
					{
						pos.y = m_Top;
					}
					else
					if( pos.y < m_Bottom )
					{
						pos.y = m_Bottom;
					}
					m_ScrollBarButton.m_LocalTransform.position = pos;
					if( OnScroll != null )
					{
						// Example, using the limits above: a thumb at y 3 reports (4.4 - 3) / 2.8
						// = 0.5.
						float percentage = (m_Top - pos.y);
						OnScroll( this, m_ScrollBarButton,percentage / m_scrollHeight );
					}
				break;
				case ScrollDirection.Horizontal:
					pos.x = screenPos.x;
					if( pos.x < m_Left )
					{
						pos.x = m_Left;
					}
					else
					if( pos.x > m_Right )
					{
						pos.x = m_Right;
					}
					m_ScrollBarButton.m_LocalTransform.position = pos;
					if( OnScroll != null )
					{
						float percentage = (pos.x - m_Left);
						OnScroll( this, m_ScrollBarButton,percentage / m_scrollHeight );
					}
				break;
			}

		}	
	}

	public void SetPositionForCount( float amount,float max )
	{
		// Example: amount 3 of max 12 moves the thumb to 0.25. max must be non-zero.
		SetPositionForPercentage( amount / max );
	}
	public void SetPositionForPercentage( float percentage )
	{
		if( m_LocalTransform != null )
		{	

			float offset = 0.001f;
			Vector3 pos = m_ScrollBarButton.m_LocalTransform.position;
			switch( m_ScrollDirection )
			{
				case ScrollDirection.Vertical:
					// The reported fraction is recomputed from the clamped position, so input past
					// 1 reports 1. The 0.001 offset moves the thumb further along, so input 0
					// reports slightly above 0.
					pos.y = m_Top - ( m_scrollHeight * percentage ) - offset;
					if( pos.y > m_Top )
					{
						pos.y = m_Top;
					}
					else
					if( pos.y < m_Bottom )
					{
						pos.y = m_Bottom;
					}
					m_ScrollBarButton.m_LocalTransform.position = pos;
					if( OnScroll != null )
					{
						float screenPercent = (m_Top - pos.y);
						OnScroll( this, m_ScrollBarButton,screenPercent / m_scrollHeight );
					}
					break;
				case ScrollDirection.Horizontal:
					pos.x = m_Left + ( m_scrollHeight * percentage ) + offset;
					if( pos.x < m_Left )
					{
						pos.x = m_Left;
					}
					else
					if( pos.x > m_Right )
					{
						pos.x = m_Right;
					}
					m_ScrollBarButton.m_LocalTransform.position = pos;
					if( OnScroll != null )
					{
						float screenPercent = (pos.x - m_Left);
						OnScroll( this, m_ScrollBarButton,screenPercent / m_scrollHeight );
					}
					break;
			}
		}	
	}

	public void SetYBounds( float top, float bottom )
	{
		m_Top = top;
		m_Bottom = bottom;

		// Places the thumb at the top limit without raising OnScroll.
		Vector3 pos = m_ScrollBarButton.m_LocalTransform.position;
		pos.y = top;
		m_ScrollBarButton.m_LocalTransform.position = pos;
		m_scrollHeight = m_Top - m_Bottom;
	}
	
	public void SetXBounds( float left, float right )
	{
		m_Left = left;
		m_Right = right;
		
		Vector3 pos = m_ScrollBarButton.m_LocalTransform.position;
		pos.x = m_Left;
		m_ScrollBarButton.m_LocalTransform.position = pos;
		m_scrollHeight = m_Right - m_Left;
	}

	public void ResetScrollButton()
	{
		// Returns the thumb to the top or left limit without raising OnScroll, so listeners keep
		// their last fraction.
		switch( m_ScrollDirection )
		{
			case ScrollDirection.Vertical:
				Vector3 pos = m_ScrollBarButton.m_LocalTransform.position;
				pos.y = m_Top;
				m_ScrollBarButton.m_LocalTransform.position = pos;
				break;
			case ScrollDirection.Horizontal:
				pos = m_ScrollBarButton.m_LocalTransform.position;
				pos.x = m_Left;
				m_ScrollBarButton.m_LocalTransform.position = pos;
				break;
		}
	}
}
