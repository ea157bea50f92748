/*
 * Drives one door animation clip, playing it forward to open the doors and backward to close them.
 * A request is queued in m_DoorAction, and Update starts it once the clip has stopped playing.
 * Animation events added in Start call DoorsOpened at the clip's end and DoorsClosed at its start.
 * Each handler checks the sign of the playback speed before it updates m_DoorState, the global
 * game state and the summary overlay. Start and OnDestroy also manage ads: the cameras zoom out
 * while ads are not removed, and an interstitial or banner is shown.
 */
using UnityEngine;

public class DoorAnimater : MonoBehaviour
{
    public enum DoorState
    {
        NotSet,
        Opened,
        Closed,
    }

    public enum Action
    {
        OpenDoors,
        CloseDoors,
        None,
    }

    public string m_DoorsAnimation = "SlideDoors";
    /// <summary>
    /// Left uninitialised, so it reads NotSet until an event handler, ForceDoorState or the
    /// inspector sets it.
    /// </summary>
    public DoorState m_DoorState;
    /// <summary>
    /// Pending request. Update resets it to None as it starts the animation, so each request plays
    /// once.
    /// </summary>
    public Action m_DoorAction = Action.None;
    public AudioClip m_DoorsSound;

    /// <summary>
    /// Magnitude of the playback speed: opening uses +value and closing uses -value. The event
    /// handlers compare against it exactly, so a playback at any other speed is not treated as
    /// finished.
    /// </summary>
    public float m_AnimationSpeed = 0.9f;
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static DoorAnimater mSelf;
    Animation m_Animation;

    void Awake()
    {
        mSelf = this;

        m_Animation = GetComponent<Animation>();
    }

    void Start()
    {
        AnimationEvent doorsOpenedEvent = new AnimationEvent();
        doorsOpenedEvent.functionName = "DoorsOpened";
        // Placed at the clip's full length, so forward playback fires it when the doors are fully
        // open.
        doorsOpenedEvent.time = m_Animation[m_DoorsAnimation].length;
        m_Animation[m_DoorsAnimation].clip.AddEvent(doorsOpenedEvent);

        AnimationEvent doorsClosedEvent = new AnimationEvent();
        doorsClosedEvent.functionName = "DoorsClosed";
        // Placed at time 0, so reversed playback, which counts down to 0, fires it when the doors
        // have closed.
        doorsClosedEvent.time = 0.0f;
        m_Animation[m_DoorsAnimation].clip.AddEvent(doorsClosedEvent);

        // Nothing plays until an action is requested or ForceDoorState is called.
        m_Animation.Stop();

        //zoom out cameras if no ads
        if ( !AdBannerManager.KillIfPurchased() )
        {
            // Each camera's orthographicSize grows by 0.2, e.g. 5.0 becomes 5.2, so slightly more
            // of the scene is visible. CameraHelper is then reinitialised with the new sizes.
            float fZoomOffset = 0.2f;
            foreach( Camera curCam in Camera.allCameras )
            {
                curCam.orthographicSize += fZoomOffset;
            }

            if( CameraHelper.mSelf != null)
            {
                CameraHelper.mSelf.Initialize();
            }
        }

        //start preparing and eventually show ads on game doors anim page
        ShowBanner();
    }

    void OnDestroy()
    {
        AdBannerManager.HideBanner();
    }

    /// <summary>
    /// Plays only when a clip is assigned and global sound is enabled; the clip plays at the doors'
    /// position.
    /// </summary>
    void AudioClip_PlayDoorsMoving()
    {
        if (m_DoorsSound != null && SoundOptionsScreen.mSoundEnabled == true)
            AudioSource.PlayClipAtPoint(m_DoorsSound, this.transform.position);
    }

    void DoorsOpened()
    {
        // Acts only on forward playback at exactly m_AnimationSpeed, so this end-of-clip event is
        // ignored when it fires during any other playback.
        if (m_Animation[m_DoorsAnimation].speed == m_AnimationSpeed)
        {
            m_Animation.Stop();

            m_DoorState = DoorState.Opened;
            // Fully opened doors move the game into ReadyToHiCard and then request an interstitial
            // ad.
            Globals.CurrentGameState = Globals.GameState.ReadyToHiCard;

            RequestAdBanner();
        }
    }

    public void RequestAdBanner()
    {
        // Requests an ad only when ads are not removed, the manager instance exists and it
        // supports interstitials; otherwise it does nothing.
        if (!AdBannerManager.KillIfPurchased())
        {
            //request to show ads
            if (AdBannerManager.mSelf != null)
            {
                //if it's intersistial, invoke interstal manager
                if (AdBannerManager.mSelf.IntersistialSupported)
                {
                    AdBannerManager.RequestAd();
                }
            }
        }
    }

    public void ShowBanner()
    {
        // Returns early when ads are removed. Otherwise it shows an interstitial if the manager
        // supports one, or a banner if not.
        if (AdBannerManager.KillIfPurchased())
            return;

        //simple check for intersistial usage
        if (AdBannerManager.mSelf != null && AdBannerManager.mSelf.IntersistialSupported)
        {
            AdBannerManager.ShowIntersistial(10);
        }
        else
        {
            AdBannerManager.ShowBanner();
        }
    }

    void DoorsClosed()
    {
        // Mirror of the DoorsOpened check: only reversed playback at exactly -m_AnimationSpeed
        // counts as closed.
        if (m_Animation[m_DoorsAnimation].speed == -m_AnimationSpeed)
        {
            m_Animation.Stop();

            m_DoorState = DoorState.Closed;

            // MatchOver and RoundOver choose the matching summary overlay; any other game state
            // leaves Overlay unchanged.
            if (Globals.CurrentGameState == Globals.GameState.MatchOver)
            {
                GamePlayScreen.Overlay = GamePlayScreen.GUIOverlay.MatchSummary;
            }
            else if (Globals.CurrentGameState == Globals.GameState.RoundOver)
            {
                GamePlayScreen.Overlay = GamePlayScreen.GUIOverlay.RoundSummary;
            }

            // Progress blocks are cleared for all four player positions once the doors close.
            IconFrame.ClearProgressBlocks(Globals.CardPosition.Player_Bottom, false);
            IconFrame.ClearProgressBlocks(Globals.CardPosition.Player_Left, false);
            IconFrame.ClearProgressBlocks(Globals.CardPosition.Player_Top, false);
            IconFrame.ClearProgressBlocks(Globals.CardPosition.Player_Right, false);
        }
    }

    /// <summary>
    /// Jumps the clip straight to its start (Closed) or its end (Opened) and plays it at whatever
    /// speed it last had. Any queued action is cancelled. NotSet only records the state.
    /// </summary>
    public void ForceDoorState(DoorState state)
    {
        m_DoorAction = Action.None;

        m_DoorState = state;

        switch (m_DoorState)
        {
            case DoorState.Closed:
                {
                    m_Animation[m_DoorsAnimation].time = 0.0f;
                    m_Animation.Play(m_DoorsAnimation);
                    break;
                }
            case DoorState.Opened:
                {
                    m_Animation[m_DoorsAnimation].time = m_Animation[m_DoorsAnimation].length;
                    m_Animation.Play(m_DoorsAnimation);
                    break;
                }
        }
    }

    void Update()
    {
        // A request waits while the clip plays, so asking to open during a close takes effect only
        // after the close finishes.
        if (m_Animation.IsPlaying(m_DoorsAnimation) == false)
        {
            switch (m_DoorAction)
            {
                case Action.OpenDoors:
                    {
                        m_DoorAction = Action.None;

                        // Opening runs forward from time 0 towards the end-of-clip event.
                        m_Animation[m_DoorsAnimation].speed = m_AnimationSpeed;
                        m_Animation[m_DoorsAnimation].time = 0.0f;
                        m_Animation.Play(m_DoorsAnimation);

                        AudioClip_PlayDoorsMoving();
                        break;
                    }
                case Action.CloseDoors:
                    {
                        m_DoorAction = Action.None;

                        // Closing starts at the clip's length with negative speed, so time runs
                        // down to 0 and fires DoorsClosed.
                        m_Animation[m_DoorsAnimation].speed = -m_AnimationSpeed;
                        m_Animation[m_DoorsAnimation].time = m_Animation[m_DoorsAnimation].length;
                        m_Animation.Play(m_DoorsAnimation);

                        AudioClip_PlayDoorsMoving();
                        break;
                    }
            }
        }
    }
}
