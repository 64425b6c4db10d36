// Part of the Unity engine stand-in: audio mixers hold their exposed parameters and the snapshot last moved to (logged when it changes).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

        internal AudioMixerSnapshot currentSnapshot;

        public AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            m_values[name] = value;
            return true;
        }

        public bool ClearFloat(string name) => m_values.Remove(name);

        internal bool TryGetFloat(string name, out float value) => m_values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
    }

    public class AudioMixerSnapshot : Object
    {
        // The snapshot most recently transitioned to, whichever mixer it belongs to, and when.
        internal static AudioMixerSnapshot lastTransitioned;
        internal static float lastTransitionDuration;

        public AudioMixerSnapshot() { }

        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            if (lastTransitioned != this) Debug.Log("[AudioMixer] snapshot " + name);
            lastTransitioned = this;
            lastTransitionDuration = timeToReach;
            if (audioMixer != null) audioMixer.currentSnapshot = this;
        }
    }
}
