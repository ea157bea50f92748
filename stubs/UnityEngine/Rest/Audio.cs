// Stand-in for UnityEngine.AudioSource and AudioClip: there is no sound device, so a source keeps its state
// (clip, volume, pitch, loop) and plays for the clip's length of game time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency;

        public float length
        {
            get { return m_Frequency > 0 ? m_Samples / (float)m_Frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Frequency = frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        [NonSerialized]
        bool m_Playing;
        [NonSerialized]
        float m_StartTime;

        public bool isPlaying
        {
            get { return m_Playing && clip != null && (loop || (Time.time - m_StartTime) * Math.Abs(pitch) < clip.length); }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        // No sound device: a one-shot clip is not heard.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }
}
