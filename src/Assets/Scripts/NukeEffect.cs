/*
 * Plays an explosion effect over the card pile. Start instantiates each assigned prefab, which are
 * a fire particle system, a shockwave and three legacy emitters, all with emission off.
 * ShowNukeEmitters moves them to the pile, plays the sound, bursts the fire, starts the shockwave
 * and schedules the smoke plume through Invoke. IsVisible stays true from the show until the smoke
 * is hidden. HideEmitters stops the three legacy emitters together.
 */
using UnityEngine;

public class NukeEffect : MonoBehaviour
{
    public ParticleEmitter m_FirePlumePrefab;
    private ParticleEmitter m_FirePlume;

    public ParticleEmitter m_SmokePlumePrefab;
    private ParticleEmitter m_SmokePlume;

    public ParticleEmitter m_FireRingPrefab;
    private ParticleEmitter m_FireRing;

    /// <summary>
    /// True from ShowNukeEmitters until HideSmokePlume runs, or while ToggleEmitters sets it.
    /// </summary>
    private bool m_IsVisible;
    public bool IsVisible
    {
        get { return m_IsVisible; }
    }

    public ParticleSystem m_NukeFirePrefab;
    private ParticleSystem m_NukeFire;

    public NukeShockwave m_NukeShockwavePrefab;
    private NukeShockwave m_NukeShockwave;

    public AudioClip m_NukeExplosionClip;

    void Start()
    {
        m_IsVisible = false;

        if (m_NukeFirePrefab != null)
        {
            m_NukeFire = Instantiate(m_NukeFirePrefab) as ParticleSystem;
            m_NukeFire.enableEmission = false;
        }

        if (m_NukeShockwavePrefab != null)
        {
            m_NukeShockwave = Instantiate(m_NukeShockwavePrefab) as NukeShockwave;
        }

        if (m_FirePlumePrefab != null)
        {
            m_FirePlume = Instantiate(m_FirePlumePrefab) as ParticleEmitter;
            m_FirePlume.emit = false;
        }

        if (m_SmokePlumePrefab != null)
        {
            m_SmokePlume = Instantiate(m_SmokePlumePrefab) as ParticleEmitter;
            m_SmokePlume.emit = false;
        }

        if (m_FireRingPrefab != null)
        {
            m_FireRing = Instantiate(m_FireRingPrefab) as ParticleEmitter;
            m_FireRing.emit = false;
        }
    }

    void Update()
    {

    }

    private void SetPositions(Vector3 position)
    {
        position.z = -2; // small Z bump to get it in front of the cards.

        // Uses all five instances, which exist only for the prefabs assigned in the inspector.
        m_NukeFire.transform.position = position;
        m_NukeShockwave.transform.position = position;
        m_FirePlume.transform.position = position;
        m_SmokePlume.transform.position = position;
        m_FireRing.transform.position = position;
    }

    public void ShowNukeEmitters()
    {
        SetPositions(Globals.GetCardCenterPosition(Globals.CardPosition.Pile));
        AudioPlayExplosion();

        // Emits a one-off burst of 100 particles even though continuous emission was turned off in
        // Start.
        m_NukeFire.Emit(100);
        m_NukeShockwave.Show();

        m_IsVisible = true;
        // Timeline: at 0 s the fire and shockwave start, at 0.5 s the smoke turns on, and at 1.5 s
        // the smoke turns off and IsVisible goes false. Invoke finds the method by name, so
        // renaming it breaks the schedule.
        Invoke("ShowSmokePlume", 0.5f);
    }

    private void ShowSmokePlume()
    {
        m_SmokePlume.emit = true;
        Invoke("HideSmokePlume", 1f);        
    }

    private void ShowFireRing()
    {
        m_FireRing.emit = true;
        Invoke("HideFireRing", 0.5f);

    }

    private void HideSmokePlume()
    {
        m_SmokePlume.emit = false;
        m_IsVisible = false;
    }

    private void HideFireRing()
    {
        m_FireRing.emit = false;
    }

    private void HideFirePlume()
    {
        m_FirePlume.emit = false;
    }

    public void HideEmitters()
    {
        ToggleEmitters(false);
    }

    private void ToggleEmitters(bool bEmit)
    {
        m_FirePlume.emit = bEmit;
        m_SmokePlume.emit = bEmit;
        m_FireRing.emit = bEmit;
        // Leaves the fire particle system and the shockwave unchanged.
        m_IsVisible = bEmit;
    }

    public void AudioPlayExplosion()
    {
        // Plays only when a clip is assigned and sound is enabled; PlayClipAtPoint plays it from a
        // temporary source at the pile.
        if (m_NukeExplosionClip != null && SoundOptionsScreen.mSoundEnabled)
            AudioSource.PlayClipAtPoint(m_NukeExplosionClip, Globals.GetCardCenterPosition(Globals.CardPosition.Pile));
    }
}
