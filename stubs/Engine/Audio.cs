// Stand-in for the Unity engine: audio clips and sources. Plain: nothing is played, a source
// only counts what it was asked to play.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f, m_Pitch = 1f;
        bool m_Mute, m_Loop, m_IsPlaying;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = value < 0f ? 0f : value > 1f ? 1f : value; } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        /// <summary>True from Play until Stop (nothing ever finishes playing).</summary>
        public bool isPlaying { get { return m_IsPlaying; } }

        /// <summary>How many times Play was called, so a host can see a sound was asked for.</summary>
        public int playCount;

        public void Play() { playCount++; m_IsPlaying = true; }
        public void Stop() { m_IsPlaying = false; }
    }
}
