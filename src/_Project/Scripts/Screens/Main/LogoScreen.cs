/*
 * Shows the logo background in white, starts darkening it after three seconds and loads the Splash
 * scene once the red channel reaches zero.
 */
using UnityEngine;

public class LogoScreen : MonoBehaviour
{
    public MeshRenderer m_Background;

    private Material m_bgMaterial;
    private bool m_fadingOut;
    private float m_FadeRate = 0.035f;

	// Use this for initialization
	private void Start ()
    {
        m_bgMaterial = m_Background.GetComponent<Renderer>().sharedMaterial;
        m_bgMaterial.color = Color.white;
        Invoke("StartFadeOut", 3f);
	}

    private void Update()
    {
        if (m_fadingOut)
        {
            Color currentColor = m_bgMaterial.color;
            if (currentColor.r > 0)
            {
                // Each frame removes 0.035 from every colour channel, so from white the fade takes
                // about 29 frames and its length depends on frame rate.
                m_bgMaterial.color = new Color(currentColor.r - m_FadeRate, currentColor.g - m_FadeRate, currentColor.b - m_FadeRate, 1);
            }
            else
            {
                Application.LoadLevel("Splash");
            }
        }
    }

    private void StartFadeOut()
    {
        m_fadingOut = true;
    }
}
