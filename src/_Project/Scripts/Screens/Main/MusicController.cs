/*
 * Plays background music and one-shot sound effects through one persistent instance reached by
 * static calls. Awake keeps the object across scene loads and starts the menu clip. Play switches
 * the looping clip at mInitialVolume unless that clip is already playing. StartFadeIn and
 * StartFadeOut set a state that FixedUpdate follows, stepping volume toward mInitialVolume or
 * zero, and a finished fade-out stops the music and can start a queued clip. Playing, fading and
 * effects do nothing when sound is off in the game options.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour
{
    public enum EffectClip
    {
        None,
		MenuButtonPress,
        AddInPurchaseFailed
    }

    public enum Clip
    {
        Menu,
        Postgame
    }

    public enum State
    {
        None = 0,
        FadingOut,
        FadingIn,
    }

    public AudioClip[] m_AudioClips;
    public AudioClip[] m_EffectClips;

    private State m_State;
    private float m_FadeSpeed;
    /// <summary>
    /// Clip to start when the current fade-out ends; null means stop without a replacement.
    /// </summary>
    private Clip? m_NextClip;

    private AudioSource m_AudioSource;
    public static MusicController mSelf;

    /// <summary>
    /// Volume cap for music: Play starts clips at it and fade-in stops at it.
    /// </summary>
    private static float mInitialVolume = 0.25f;

    private void Awake()
    {
        mSelf = this;
        m_AudioSource = GetComponent<AudioSource>();

		// Keep the music playing between main menu and game scene
        DontDestroyOnLoad(mSelf.gameObject);
		Play(Clip.Menu);
	}

    public void SetZPosition(float z)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, z);
    }

    public static void SetInitialVolume(float volume)
    {
        mInitialVolume = volume;

        // This only lowers a louder source to the new cap; a higher cap takes effect at the next
        // Play or fade.
        if(mSelf != null && mSelf.m_AudioSource.volume > mInitialVolume)
        {
            mSelf.m_AudioSource.volume = mInitialVolume;
        }
    }

    public static void PlayEffect(EffectClip clip, float volume)
    {
        PlayEffect(clip, volume, Vector3.zero);
    }

    public static void PlayEffect(EffectClip clip, float volume, Vector3 position)
    {
        if (mSelf != null && clip != EffectClip.None && SharedCode.GameOptions.mSoundOn)
        {
            // The enum value indexes m_EffectClips, so slot 0 stands for None and is never played,
            // and MenuButtonPress uses slot 1.
            AudioSource.PlayClipAtPoint(mSelf.m_EffectClips[(int)clip], position, volume * SharedCode.GameOptions.SoundVolume);
        }
    }

    public static void Play(Clip clip)
    {
        Play(clip, true);
    }

    public static void Play(Clip clip, bool loop)
    {
        if (mSelf == null || SharedCode.GameOptions.mSoundOn == false)
        {
            return;
        }

        if (mSelf.m_AudioClips.Length > (int)clip)
        {
            if (mSelf.m_AudioSource != null && mSelf.m_AudioSource.isPlaying)
            {
                // A request for the clip already playing is ignored, so that clip keeps its
                // position and volume.
                if (mSelf.m_AudioSource.clip == mSelf.m_AudioClips[(int)clip])
                {
                    return;
                }

                mSelf.m_AudioSource.Stop();
            }

            mSelf.m_AudioSource.volume = mInitialVolume;
            mSelf.m_AudioSource.clip = mSelf.m_AudioClips[(int)clip];
            mSelf.m_AudioSource.loop = loop;
            mSelf.m_AudioSource.Play();
        }
    }

    public static void Stop()
    {
        if (mSelf != null && mSelf.m_AudioSource != null)
        {
            // Only looping is turned off, so the current clip plays to its end and then stops.
            mSelf.m_AudioSource.loop = false;
        }
    }

    public static void StopImmediately()
    {
        if (mSelf != null && mSelf.m_AudioSource != null)
        {
            mSelf.m_AudioSource.Stop();
        }
    }

    public static void StartFadeIn(Clip clip, float fadeSpeed)
    {
        if (mSelf == null || SharedCode.GameOptions.mSoundOn == false)
        {
            return;
        }

        Play(clip, true);

        // Volume drops to zero first only when no fade is running; otherwise the fade-in starts
        // from the volume Play left.
        if (mSelf.m_State == State.None)
        {
			mSelf.m_AudioSource.volume = 0;
        }

        mSelf.m_State = State.FadingIn;
        mSelf.m_FadeSpeed = fadeSpeed;
    }

    public static void StartFadeOut(float fadeSpeed)
    {
        StartFadeOut(fadeSpeed, null);
    }

    public static void StartFadeOut(float fadeSpeed, Clip? nextClip)
    {
        if (mSelf == null || SharedCode.GameOptions.mSoundOn == false)
        {
            return;
        }

        mSelf.m_NextClip = nextClip;

        if (mSelf.m_State == State.None)
        {
            // With no fade running, the fade-out starts from the cap.
            mSelf.m_AudioSource.volume = mInitialVolume;
        }

        mSelf.m_State = State.FadingOut;
        mSelf.m_FadeSpeed = fadeSpeed;
    }

    private void FixedUpdate()
    {
        switch(m_State)
        {
            case State.FadingIn:
                if (m_AudioSource.volume < mInitialVolume)
                {
                    // Each fixed step adds deltaTime times the speed: at 0.02-second steps and a
                    // speed of 0.1 that is 0.002, so going from zero to the 0.25 default takes 125
                    // steps, about 2.5 seconds.
                    m_AudioSource.volume = Mathf.Clamp(m_AudioSource.volume + (Time.deltaTime * m_FadeSpeed), m_AudioSource.volume, mInitialVolume);
                }
                else
                {
                    // Reaching the target ends the fade on the following fixed step.
                    FadeEnded();
                }
                break;
            case State.FadingOut:
                if (m_AudioSource.volume > 0)
                {
                    m_AudioSource.volume = Mathf.Clamp(m_AudioSource.volume - (Time.deltaTime * m_FadeSpeed), 0, mInitialVolume);
                }
                else
                {
                    FadeEnded();
                }
                break;
        }
    }

    private void FadeEnded()
    {
        switch (m_State)
        {
            case State.FadingIn:
                break;
            case State.FadingOut:
                m_AudioSource.Stop();
                m_AudioSource.loop = false;

                if(mSelf.m_NextClip != null)
                {
                    // Play sets volume back to the cap, so the queued clip starts at full music
                    // volume.
                    Play(mSelf.m_NextClip.Value, true);
                    mSelf.m_NextClip = null;
                }

                break;
        }

        m_State = State.None;
    }
}
