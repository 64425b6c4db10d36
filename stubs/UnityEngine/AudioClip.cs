// Part of the Unity engine stand-in: an audio clip holds no samples, only its length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { }

        // Placeholder clips have no data, so their length is 0 unless whoever loads them sets it.
        public float length { get; internal set; }
    }
}
