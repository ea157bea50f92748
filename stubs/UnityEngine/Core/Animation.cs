// Stand-in for Unity's legacy animation (Animation, AnimationState, AnimationClip, AnimationEvent, WrapMode):
// clips have no curves here, only a length and events; playing a clip moves its time each frame and fires the
// events it passes, as messages to the Animation's GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public sealed class AnimationEvent
    {
        public string functionName = string.Empty;
        public float time;
        public string stringParameter = string.Empty;
        public int intParameter;
        public float floatParameter;
    }

    public sealed class AnimationClip : Object
    {
        [NonSerialized] readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // Set by whoever builds the clip (there are no curves to measure).
        public float length;
        public WrapMode wrapMode;

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
        }
    }

    /// <summary>
    /// Unity's AnimationState also has weight, layer and blend settings. Here nothing blends, and
    /// the enabled flag alone decides which state plays.
    /// </summary>
    public sealed class AnimationState
    {
        internal bool m_Fresh;

        public string name;
        public AnimationClip clip;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public WrapMode wrapMode;

        public float length
        {
            get { return clip.length; }
        }

        public float normalizedTime
        {
            get { return clip.length > 0f ? time / clip.length : 0f; }
            set { time = value * clip.length; }
        }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] bool m_AutoPlayChecked;

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState state = m_States.Find(s => s.name == newName);
            if (state == null)
            {
                state = new AnimationState();
                state.name = newName;
                m_States.Add(state);
            }
            state.clip = clip;
            state.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state == null ? null : state.clip;
        }

        public AnimationState this[string name]
        {
            get
            {
                if (clip != null && !m_States.Exists(s => s.clip == clip))
                {
                    AddClip(clip, clip.name);
                }
                return m_States.Find(s => s.name == name);
            }
        }

        public bool isPlaying
        {
            get { return m_States.Exists(s => s.enabled); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // Plays the state from its current time, stopping the others.
        public bool Play(string animation)
        {
            m_AutoPlayChecked = true;
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            // There are no layers here, so every other playing state stops; Unity's default Play
            // stops only the states on the same layer.
            foreach (AnimationState other in m_States)
            {
                if (other != state && other.enabled)
                {
                    other.enabled = false;
                    other.time = 0f;
                }
            }
            if (!state.enabled)
            {
                state.enabled = true;
                state.m_Fresh = true;
            }
            return true;
        }

        // Stops every state and rewinds it.
        public void Stop()
        {
            m_AutoPlayChecked = true;
            foreach (AnimationState state in m_States)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        internal override void OnCloned(Component source)
        {
            m_States = new List<AnimationState>();
            foreach (AnimationState s in ((Animation)source).m_States)
            {
                AddClip(s.clip, s.name);
                AnimationState copy = m_States[m_States.Count - 1];
                copy.speed = s.speed;
                copy.wrapMode = s.wrapMode;
            }
        }

        // One frame of playback (called by the frame loop for enabled Animations on active objects).
        internal void Advance(float dt)
        {
            if (!m_AutoPlayChecked)
            {
                m_AutoPlayChecked = true;
                if (playAutomatically && clip != null)
                {
                    Play();
                }
            }
            foreach (AnimationState state in m_States.ToArray())
            {
                if (state.enabled)
                {
                    AdvanceState(state, dt);
                }
            }
        }

        void AdvanceState(AnimationState state, float dt)
        {
            float len = state.clip.length;
            float t0 = state.time;
            float t1 = t0 + dt * state.speed;
            // PingPong wraps back to the start like Loop here and plays forward again. In Unity it
            // turns round at each end and plays backward.
            bool loop = state.wrapMode == WrapMode.Loop || state.wrapMode == WrapMode.PingPong;
            bool clamp = state.wrapMode == WrapMode.ClampForever;
            bool fresh = state.m_Fresh;
            bool ended = false;
            List<AnimationEvent> fire = new List<AnimationEvent>();
            AnimationEvent[] events = state.clip.events;
            if (state.speed >= 0f)
            {
                if (loop && len > 0f && t1 > len)
                {
                    Collect(events, fire, t0, len, fresh, true);
                    t1 = t1 % len;
                    Collect(events, fire, 0f, t1, true, true);
                }
                else
                {
                    if (t1 >= len)
                    {
                        t1 = len;
                        ended = !clamp;
                    }
                    Collect(events, fire, t0, t1, fresh, true);
                }
            }
            else
            {
                if (loop && len > 0f && t1 < 0f)
                {
                    Collect(events, fire, 0f, t0, fresh, false);
                    t1 = len + t1 % len;
                    Collect(events, fire, t1, len, true, false);
                }
                else
                {
                    if (t1 <= 0f)
                    {
                        t1 = 0f;
                        ended = !clamp;
                    }
                    Collect(events, fire, t1, t0, fresh, false);
                }
            }
            state.m_Fresh = false;
            state.time = ended ? 0f : t1;
            if (ended)
            {
                state.enabled = false;
            }
            foreach (AnimationEvent evt in fire)
            {
                EngineLoop.SendAnimationEvent(gameObject, evt);
            }
        }

        // Events in (from, to] going forward or [from, to) going backward; the start point too on a fresh play.
        static void Collect(AnimationEvent[] events, List<AnimationEvent> fire, float from, float to, bool includeStart, bool forward)
        {
            List<AnimationEvent> found = new List<AnimationEvent>();
            foreach (AnimationEvent evt in events)
            {
                bool inside = forward
                    ? (evt.time > from || (includeStart && evt.time == from)) && evt.time <= to
                    : evt.time >= from && (evt.time < to || (includeStart && evt.time == to));
                if (inside)
                {
                    found.Add(evt);
                }
            }
            found.Sort((a, b) => forward ? a.time.CompareTo(b.time) : b.time.CompareTo(a.time));
            fire.AddRange(found);
        }
    }
}
