/*
 * Steps a material's main texture through a grid of frames so that one sprite sheet image plays as
 * an animation. Start takes the renderer's shared material. Update keeps calling SetDimensions: on
 * one frame it adopts the material's texture as the sheet, and on a later frame it works out the
 * frame size and shows the current frame. UpdateFrame advances m_CurrentFrame by the chosen
 * AnimationBehavior at m_FramesPerSecond, and ApplySourceRectForFrame turns that index into a
 * texture scale and offset. A loop delay pauses animation through Invoke and EndWait before the
 * loop restarts.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteSheetAnimator : MonoBehaviour
{	    
	/// <summary>
	/// Filled from the material's main texture in SetDimensions; it has no inspector slot of its
	/// own.
	/// </summary>
	private Texture m_SpriteSheet;
	public int m_TotalFrames;
	public int m_Rows;
	public int m_Columns;
    public float m_FramesPerSecond = 30;
	public AnimationBehavior m_AnimationBehavior;
	public bool m_Animate = true;
	private bool m_DimensionsSet = false;
    private float m_LastFrameChange = 0;
	private int m_CurrentFrame = 0;
	private Vector2 m_FrameDimensions = new Vector2();
	private bool m_AlternateSwitch = false;
	/// <summary>
	/// A shared material, so the offset and scale written here show on every renderer that uses the
	/// same material.
	/// </summary>
	private Material m_Material = null;
	public float m_LoopDelay = 0;
	/// <summary>
	/// The frame that EndWait jumps to once the loop delay has passed: 0 for forward loops and the
	/// last frame for reverse loops.
	/// </summary>
	private int m_SetFrameAfterWait = 0;
		
	public enum AnimationBehavior
	{
		ForwardLoop,
		ForwardOnce,
		ReverseLoop,
		ReverseOnce,
		Alernate
	}
    
    void Start()
	{
	    if(GetComponent<Renderer>() != null)
	    {
	        m_Material = GetComponent<Renderer>().sharedMaterial;
	    }
	    SetDimensions();
		
		m_Animate = true;
	}
	
	void SetDimensions()
	{
		// Runs to completion only once the sheet is known; while no texture has been found it is
		// retried on every Update.
		if(!m_DimensionsSet)
		{
		    //if the user has a mat/tex assigned we can auto determine some of the variables
            if(m_SpriteSheet != null)
    		{
            // A zero or negative count treats the sheet as a single column or row.
            if(m_Columns > 0)
                m_FrameDimensions.x = m_SpriteSheet.width / m_Columns;
            else
                m_FrameDimensions.x = m_SpriteSheet.width;
            if(m_Rows > 0)
                m_FrameDimensions.y = m_SpriteSheet.height / m_Rows;
            else
                m_FrameDimensions.y = m_SpriteSheet.height;          

            m_DimensionsSet = true;

			ApplySourceRectForFrame();
			}
			else if(m_Material != null && m_Material.mainTexture != null)
			{
				m_SpriteSheet = m_Material.mainTexture;
			}
		}
	}
	
	/// <summary>
	/// Frames are numbered left to right, then top to bottom. Example with 4 columns, 2 rows and
	/// frame 5: col 1, row 1, scale (0.25, 0.5), offset (0.25, 0). Frame 0 gets offset (0, 0.5),
	/// the top row, because texture V runs upward from the bottom.
	/// </summary>
	public void ApplySourceRectForFrame()
	{
		int columns = Mathf.Max(m_Columns, 1);
		int col = m_CurrentFrame % columns;
		int row = m_CurrentFrame / columns;
       
        Vector2 scale = new Vector2(1.0f / columns,1.0f / Mathf.Max(m_Rows, 1));
		Vector2 offset = new Vector2(col * scale.x,1.0f - scale.y - (row * scale.y));
				
		if(m_Material != null)
		{
			m_Material.SetTextureOffset("_MainTex",offset);
			m_Material.SetTextureScale("_MainTex",scale);
		}
	}
	
	void Update()
	{
		SetDimensions();
		
		//if animate is on...
		if(m_Animate)
			UpdateFrame();
	}
	
	void EndWait()
	{
		m_CurrentFrame = m_SetFrameAfterWait;
		m_Animate = true;
		// Zeroing restarts timing, so the first frame after the wait is held for a full interval.
		m_LastFrameChange = 0;
		
		ApplySourceRectForFrame();
	}
	
	void UpdateFrame()
    {
        // Zero means timing has not started, so the first call only records the time. A frame
        // moves only once more than 1/m_FramesPerSecond seconds have passed, 0.033 s at 30. With
        // no frames set, or a rate of zero, the frame never moves.
        if(m_LastFrameChange == 0)
            m_LastFrameChange = Time.time;
        else if(m_TotalFrames > 0 && m_LastFrameChange + (1f / m_FramesPerSecond) < Time.time)
        {
             m_LastFrameChange = Time.time;
                   
            switch(m_AnimationBehavior)
            {
                case AnimationBehavior.ForwardLoop:
                    if(m_CurrentFrame < m_TotalFrames - 1)
                        m_CurrentFrame++;
					else if(m_LoopDelay > 0)
					{
						// At the end of a forward loop with a delay, the last frame stays on
						// screen, animation stops, and EndWait restarts at frame 0 after
						// m_LoopDelay seconds.
						m_SetFrameAfterWait = 0;
						m_Animate = false;
						Invoke("EndWait",m_LoopDelay);
					}
                    else
                        m_CurrentFrame = 0;
                break;
                // The Once variants stop on the last frame, or the first for reverse, while the
                // timer keeps running.
                case AnimationBehavior.ForwardOnce:
                    if(m_CurrentFrame < m_TotalFrames - 1)
                        m_CurrentFrame++;          
                break;
                case AnimationBehavior.ReverseLoop:
                    if(m_CurrentFrame > 0)
                        m_CurrentFrame--;
					else if(m_LoopDelay > 0)
					{
						m_SetFrameAfterWait = m_TotalFrames - 1;
						m_Animate = false;
						Invoke("EndWait",m_LoopDelay);
					}
                    else                  
                        m_CurrentFrame = m_TotalFrames - 1;
                break;
                case AnimationBehavior.ReverseOnce:
                    if(m_CurrentFrame > 0)
                        m_CurrentFrame--;
                break;
                // Ping-pong: with 3 frames the order is 0,1,2,1,0,1... At either end the direction
                // flag flips and the frame steps inward at once, so end frames are not shown
                // twice. Min and Max keep a one-frame sheet on 0.
                case AnimationBehavior.Alernate:
                    if(m_AlternateSwitch)
                    {
                        if(m_CurrentFrame > 0)
                            m_CurrentFrame--;
                        else
                        {
                            m_AlternateSwitch = false;
                            m_CurrentFrame = Mathf.Min(m_CurrentFrame + 1, m_TotalFrames - 1);
                        }
                    }
                    else
                    {
                        if(m_CurrentFrame < m_TotalFrames - 1)
                            m_CurrentFrame++;
                        else
                        {
                            m_AlternateSwitch = true;
                            m_CurrentFrame = Mathf.Max(m_CurrentFrame - 1, 0);
                        }
                    } 
                break;
            }
			
			ApplySourceRectForFrame();
        }
    }
}
