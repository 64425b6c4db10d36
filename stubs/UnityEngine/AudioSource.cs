// Part of the Unity engine stand-in: an audio source plays nothing aloud; it keeps its settings and plays its clip's length in time.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

    public class AudioSource : Behaviour
    {
        // Audio runs on real time like Unity's, not on the scaled game time: the played seconds are
        // m_played plus the time since m_since while playing and not paused.
        private bool m_playing;
        private bool m_paused;
        private float m_played;
        private float m_since;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public bool ignoreListenerPause { get; set; }
        public bool loop { get; set; }
        public float maxDistance { get; set; } = 500f;
        public float minDistance { get; set; } = 1f;
        public bool mute { get; set; }
        public float panStereo { get; set; }
        public float pitch { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public float reverbZoneMix { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused) return false;
                if (loop) return true;
                float length = clip != null ? clip.length : 0f;
                float rate = Mathf.Abs(pitch);
                if (m_played + (Time.realtimeSinceStartup - m_since) * rate >= length) m_playing = false;
                return m_playing;
            }
        }

        public void Play()
        {
            if (clip == null) { m_playing = false; return; }
            m_playing = true;
            m_paused = false;
            m_played = 0f;
            m_since = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_played = 0f;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            m_played += (Time.realtimeSinceStartup - m_since) * Mathf.Abs(pitch);
            m_paused = true;
        }

        public void UnPause()
        {
            if (!m_paused) return;
            m_paused = false;
            m_since = Time.realtimeSinceStartup;
        }
    }
}
