/*
 * Pools effect instances created in Start: ten card blasts, one nuke and five scrolling texts.
 * They are held in statics so other code can borrow idle ones through static methods. Idle means
 * IsBusy or IsActive is false; nothing else tracks ownership. When every pooled item is busy,
 * ShowSmallExplosion does nothing and GetAvailableScrollingText returns false. Choosing
 * m_DebugEffect in the inspector replays that effect every five seconds.
 */
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	public enum EffectType
    {
		None,
		CardBlast,
		Nuke
	}
	
	public EffectType m_DebugEffect;
	/// <summary>
	/// Time.time at which the debug effect fires next. It starts at 0, so the first trigger happens
	/// on the first Update after the effect is chosen.
	/// </summary>
	private float m_NextDebugTrigger;
	
	public CardBlastEffect	m_CardBlastEffectPrefab;
	/// <summary>
	/// Null until Start runs; the card-blast methods check for null before using it.
	/// </summary>
	private static CardBlastEffect[] m_CardBlastEffects;
	public NukeEffect		m_NukeEffectPrefab;

    public static NukeEffect mNukeEffect;

    public ScrollingText3D m_ScrollingTextPrefab;
    /// <summary>
    /// Sized at type initialisation but filled only in Start. The scrolling-text methods do not
    /// check entries for null, so they must not run before Start.
    /// </summary>
    static ScrollingText3D[] m_ScrollingText = new ScrollingText3D[5];

    public static EffectManager m_EffectManager;
	
	void Start()
	{
		// Each Start builds a new array, so a second EffectManager would replace the shared pool.
		m_CardBlastEffects = new CardBlastEffect[10];
		for (int i = 0; i < m_CardBlastEffects.Length; i++)
		{
			m_CardBlastEffects[i] = (CardBlastEffect)Instantiate(m_CardBlastEffectPrefab);
		}
		
		// No pooling for this because there is only one at a time
		mNukeEffect = (NukeEffect)Instantiate(m_NukeEffectPrefab);

        // scrolling text pool
        for (int i = 0; i < m_ScrollingText.Length; i++)
        {
            m_ScrollingText[i] = (ScrollingText3D)Instantiate(m_ScrollingTextPrefab);
        }

        m_EffectManager = this;
	}

	void Update()
	{
		switch (m_DebugEffect)
		{
			case EffectType.Nuke:
			{
				// Example: a trigger at Time.time 12.3 schedules the next one for 17.3.
				if (m_NextDebugTrigger < Time.time)
				{
					mNukeEffect.ShowNukeEmitters();

					m_NextDebugTrigger = Time.time + 5.0f;
				}
				break;
			}
			case EffectType.CardBlast:
			{
				if (m_NextDebugTrigger < Time.time)
				{
					ShowSmallExplosion(this.transform);

					m_NextDebugTrigger = Time.time + 5.0f;
				}
				break;
			}
		}
	}

    /// <summary>
    /// Returns the first inactive text in array order. The out value stays null when the method
    /// returns false.
    /// </summary>
    public static bool GetAvailableScrollingText(out ScrollingText3D scrollingText)
    {
        scrollingText = null;

        for (int i = 0; i < m_ScrollingText.Length; i++)
        {
            if (m_ScrollingText[i].IsActive == false)
            {
                scrollingText = m_ScrollingText[i];
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts only active texts whose Caption equals the given string exactly.
    /// </summary>
    public static int CountActiveScrollingTextForCaption(string caption)
    {
        int count = 0;
        for (int i = 0; i < m_ScrollingText.Length; i++)
        {
            if (m_ScrollingText[i].IsActive == true)
            {
                if (m_ScrollingText[i].Caption == caption)
                    count++;
            }
        }

        return count;
    }

    public static void HideActiveScrollingText()
    {
        for (int i = 0; i < m_ScrollingText.Length; i++)
        {
            if (m_ScrollingText[i].IsActive == true)
            {
                m_ScrollingText[i].Hide();
            }
        }
    }

    public static void HideActiveScrollingTextForCaption(string caption)
    {
        for (int i = 0; i < m_ScrollingText.Length; i++)
        {
            if (m_ScrollingText[i].IsActive == true)
            {
                if (m_ScrollingText[i].Caption == caption)
                    m_ScrollingText[i].Hide();
            }
        }
    }
	
	/// <summary>
	/// The first idle blast in array order takes the owner; the request is dropped if all ten are
	/// busy.
	/// </summary>
	public static void ShowSmallExplosion(Transform owner)
	{
		if(m_CardBlastEffects != null)
		{
			for (int i = 0; i < m_CardBlastEffects.Length; i++)
			{
				if(m_CardBlastEffects[i].IsBusy == false)
				{
					m_CardBlastEffects[i].Show(owner);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Picks the blast by the same first-idle rule as ShowSmallExplosion, then plays only its
	/// sound.
	/// </summary>
	public void AudioPlaySmallExplode(ref Transform owner)
	{
		if(m_CardBlastEffects != null)
		{
			for (int i = 0; i < m_CardBlastEffects.Length; i++)
			{
				if(m_CardBlastEffects[i].IsBusy == false)
				{
					m_CardBlastEffects[i].AudioPlaySmallExplode(ref owner);
					break;
				}
			}
		}
	}
}
