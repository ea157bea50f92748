/*
 * Shows a full-screen loading overlay while a level loads and keeps it up for at least
 * m_MinimumDuration seconds. The static Load methods show the overlay through the single instance,
 * request the level and mark the load complete. Update hides the overlay once the load is marked
 * and the minimum time has passed, then fades out the music. OnGUI draws the caption with an
 * animated row of dots while the overlay is visible.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class LoadScreen : MonoBehaviour
{
    public static LoadScreen instance = null;

    public float m_MinimumDuration = 3.0f;
    public string m_Caption = "Loading";
    public GUIStyle m_GUIStyle_Caption;
    private float m_LastAnimation = 0;
    private int m_AnimationIteration = 0;

    private static float mStartTime;
    private static bool mLoadComplete;
    public static bool mIsVisible = false;

    void Awake()
    {
        // A newer LoadScreen replaces the older one: the previous instance's object is destroyed
        // and this one becomes the static instance.
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }

        instance = this;

        instance.GetComponent<GUITexture>().enabled = false;
        // GUITexture positions are in viewport space, so this centres the texture on screen.
        transform.position = new Vector3(0.5f, 0.5f, 0);

        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(instance);
    }

    public static void Load(int index)
    {
        if (instance != null)
        {
            instance.Show();
        }

        Application.LoadLevel(index);
        mLoadComplete = true;
    }
    public static void Load(string name)
    {
        if (instance != null)
        {
            instance.Show();
        }

		Application.LoadLevel(name);
        mLoadComplete = true;
    }

    private void Show()
    {
        GetComponent<GUITexture>().enabled = true;
        m_AnimationIteration = 0;
        m_LastAnimation = 0;
        mIsVisible = true;
        mLoadComplete = false;
        // Start time for the minimum-duration check in Update.
        mStartTime = Time.time;
    }

    void Update()
    {
        if (mIsVisible && mLoadComplete && Time.time >= mStartTime + m_MinimumDuration)
        {
            instance.GetComponent<GUITexture>().enabled = false;
            mIsVisible = false;
			MusicController.StartFadeOut(0.1f);
        }
    }

    void OnGUI()
    {
        AppGlobal.AdjustGUI();

        if (mIsVisible)
        {
            int max = 3;
            string caption = m_Caption;

            // Every half second the dot count steps 0, 1, 2, 3 and wraps to 0, and the loop below
            // pads with spaces to three characters, so iteration 2 gives "Loading.. " and the
            // caption width stays fixed.
            if (Time.time > m_LastAnimation + 0.5f)
            {
                if (m_AnimationIteration < max)
                {
                    m_AnimationIteration++;
                }
                else
                {
                    m_AnimationIteration = 0;
                }

                m_LastAnimation = Time.time;
            }

            for (int i = 0; i < max; i++)
            {
                if (i < m_AnimationIteration)
                {
                    caption += ".";
                }
                else
                {
                    caption += " ";
                }
            }

            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), caption, m_GUIStyle_Caption);
        }
    }
}
