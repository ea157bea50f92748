// Stand-in for UnityEngine.ParticleEmitter and ParticleSystem: no particles are drawn; the emitters keep their
// emission flags and count what they were asked to emit.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool emit = true;

        [System.NonSerialized]
        int m_Count;

        public int particleCount
        {
            get { return m_Count; }
        }

        public void Emit(int count)
        {
            m_Count += count;
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;

        [System.NonSerialized]
        int m_Count;

        public int particleCount
        {
            get { return m_Count; }
        }

        public void Emit(int count)
        {
            m_Count += count;
        }
    }
}
