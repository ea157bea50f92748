/*
 * Fades every MeshRenderer under this object in or out together, each up to the alpha its material
 * had on Awake. StartFadeIn and StartFadeOut snap all renderers to the start alpha, set the
 * direction and clear the per-renderer done flags. Update then steps alpha by m_FadeSpeed times
 * the frame time through IncrementAlpha. When every renderer has reached its end, the state
 * returns to None and OnFadeComplete is raised with the direction that finished.
 */
using UnityEngine;

public class MeshFadeRecursive : MonoBehaviour
{
    public enum FadeState
    {
        None,
        FadeIn,
        FadeOut
    }

    public delegate void OnFadeComplete_EventHandler(FadeState fadeState);
    public event OnFadeComplete_EventHandler OnFadeComplete;
    public float m_FadeSpeed = 5;

    private FadeState m_FadeState;
    private MeshRenderer[] m_MeshRenderers;
    private float[] m_MaxAlphas;
    private bool[] m_FadeComplete;

    void Awake()
    {
        m_MeshRenderers = GetComponentsInChildren<MeshRenderer>();
        // Parallel to m_MeshRenderers: index i of each array belongs to the same renderer.
        m_MaxAlphas = new float[m_MeshRenderers.Length];
        m_FadeComplete = new bool[m_MeshRenderers.Length];

        for (int i = 0; i < m_MeshRenderers.Length; i++)
        {
            // The alpha at Awake becomes that renderer's ceiling for all later fades.
            m_MaxAlphas[i] = m_MeshRenderers[i].material.color.a;
        }
    }

    public FadeState CurrentState { get { return m_FadeState; } }

    // Use this for initialization
    void Start () 
    {
	}

    private void ResetCompleteFlags()
    {
        for (int i = 0; i < m_FadeComplete.Length; i++)
        {
            m_FadeComplete[i] = false;
        }
    }

    /// <summary>
    /// True only when every renderer's flag is set; with no renderers it is true at once.
    /// </summary>
    private bool FadeComplete
    {
        get
        {
            for (int i = 0; i < m_FadeComplete.Length; i++)
            {
                if (m_FadeComplete[i] == false)
                {
                    return false;
                }
            }

            return true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch(m_FadeState)
        {
            case FadeState.FadeOut:
                if (IncrementAlpha(-m_FadeSpeed * Time.deltaTime))
                {
                    m_FadeState = FadeState.None;

                    if (OnFadeComplete != null)
                    {
                        OnFadeComplete(FadeState.FadeOut);
                    }
                }
                break;
            case FadeState.FadeIn:
                if (IncrementAlpha(m_FadeSpeed * Time.deltaTime))
                {
                    m_FadeState = FadeState.None;

                    if(OnFadeComplete != null)
                    {
                        OnFadeComplete(FadeState.FadeIn);
                    }
                }
                break;
        }
    }


    public void SetAlpha(float a)
    {
        for (int i = 0; i < m_MeshRenderers.Length; i++)
        {
            Color color = m_MeshRenderers[i].material.color;

            color.a = Mathf.Clamp(a, 0, m_MaxAlphas[i]);

            m_MeshRenderers[i].material.color = color;
        }
    }

    private bool IncrementAlpha(float alphaToAdd)
    {
        for (int i = 0; i < m_MeshRenderers.Length; i++)
        {
            Color color = m_MeshRenderers[i].material.color;

            // Clamp01 first, then the per-renderer ceiling: with a ceiling of 0.8, alpha 0.78 plus
            // a step of 0.05 gives 0.83, clamped to 0.8, which sets the done flag.
            float newAlpha = Mathf.Clamp01(color.a + alphaToAdd);

            color.a = Mathf.Clamp(newAlpha, 0, m_MaxAlphas[i]);

            // Flags are only ever set here, so a renderer that finished earlier stays done while
            // the others catch up.
            if(alphaToAdd < 0.0f && color.a == 0)
            {
                m_FadeComplete[i] = true;
            }
            else if(alphaToAdd > 0 && color.a == m_MaxAlphas[i])
            {
                m_FadeComplete[i] = true;
            }

            m_MeshRenderers[i].material.color = color;
        }

        return FadeComplete;
    }

    public void StartFadeIn(float speed)
    {
        SetAlpha(0.0f);
        m_FadeSpeed = speed;
        m_FadeState = FadeState.FadeIn;
        ResetCompleteFlags();
    }

    public void StartFadeOut(float speed)
    {
        // Asking for 1 lets SetAlpha clamp each renderer to its own ceiling, so the fade-out
        // starts from each one's full alpha.
        SetAlpha(1);
        m_FadeSpeed = speed;
        m_FadeState = FadeState.FadeOut;
        ResetCompleteFlags();
    }
}
