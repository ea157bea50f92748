/*
 * Plays a small explosion at a target transform: a sound, then five fireball particles, then five
 * smoke particles 0.15 seconds later. The emitter copies are made in Start with automatic emission
 * off, so only the explicit Emit calls produce particles. While busy, FixedUpdate keeps this
 * object on the owner and the emitters next to it.
 */
using UnityEngine;

public class CardBlastEffect : MonoBehaviour
{
    public ParticleEmitter  m_FireBallPrefab;
    private ParticleEmitter m_FireBall;

    public ParticleEmitter  m_SmokeBallPrefab;
    private ParticleEmitter m_SmokeBall;

    public AudioClip        m_SmallExplosionClip;

    private bool            m_IsBusy = false;
    /// <summary>
    /// Stays true from Show until about 1.15 seconds later: the 0.15 s smoke delay plus the 1 s
    /// wait before HideSmokeBall.
    /// </summary>
    public  bool            IsBusy   { get { return m_IsBusy; } }

    private Transform m_ParentTransform;
    private Transform m_LocalTransform;

    private void Start ()
    {
        m_LocalTransform = transform;
        if (m_FireBallPrefab != null)
        {
            m_FireBall = Object.Instantiate(m_FireBallPrefab) as ParticleEmitter;
            m_FireBall.emit = false;
        }

        if (m_SmokeBallPrefab != null)
        {
            m_SmokeBall = Object.Instantiate(m_SmokeBallPrefab) as ParticleEmitter;
            m_SmokeBall.emit = false;
        }
    }

    private void FixedUpdate ()
    {
        if (m_ParentTransform != null)
        {
            m_LocalTransform.position = m_ParentTransform.position;
        }

        if (m_IsBusy)
        {
            UpdateEmitterPositions();
        }
    }

    public void Show (Transform owner)
    {
		m_IsBusy = true;
        m_ParentTransform = owner;
        AudioPlaySmallExplode (ref m_ParentTransform);
        ShowFireBall ();
    }

    public void AudioPlaySmallExplode (ref Transform owner)
    {
        if (m_SmallExplosionClip != null && SoundOptionsScreen.mSoundEnabled)
        {
            AudioSource.PlayClipAtPoint (m_SmallExplosionClip, owner.position);
        }
    }

    private void ShowFireBall ()
    {
        UpdateEmitterPositions();
        m_FireBall.Emit (5);
        Invoke ("ShowSmokeBall", 0.15f);
    }

    private void ShowSmokeBall ()
    {
        m_SmokeBall.Emit (5);
        Invoke ("HideSmokeBall", 1f);
    }

    private void HideSmokeBall ()
    {
		m_IsBusy = false;
        m_ParentTransform = null;
    }

    private void UpdateEmitterPositions ()
    {
        // The fireball sits 1 unit toward negative z from this object. The smoke sits 0.1 higher
        // and 1.1 toward negative z.
        m_FireBall.transform.position = new Vector3(m_LocalTransform.position.x, m_LocalTransform.position.y, m_LocalTransform.position.z - 1.0f);
        m_SmokeBall.transform.position = new Vector3(m_LocalTransform.position.x, m_LocalTransform.position.y + 0.1f, m_LocalTransform.position.z - 1.1f);
    }
}
