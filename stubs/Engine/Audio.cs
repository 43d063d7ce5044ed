// Stand-in for the Unity engine: audio clips and sources. Plain: nothing is played, a source
// only counts what it was asked to play.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f, m_Pitch = 1f;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = value < 0f ? 0f : value > 1f ? 1f : value; } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

        /// <summary>How many times Play was called, so a host can see a sound was asked for.</summary>
        public int playCount;

        public void Play() { playCount++; }
    }
}
