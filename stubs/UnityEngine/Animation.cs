// Part of the Unity engine stand-in: the legacy Animation component, its states and clips (no curves are sampled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TrackedReference
    {
        internal TrackedReference() { }
    }

    public class AnimationClip : Object
    {
        public AnimationClip() { }

        // Placeholder clips carry no curves, so their length is 0 unless whoever loads them sets it.
        public float length { get; internal set; }
    }

    public sealed class AnimationState : TrackedReference
    {
        private readonly Animation m_owner;
        private float m_time;          // time at m_since (game time) while playing; the time itself while stopped
        private float m_since;
        private float m_speed = 1f;
        internal bool m_playing;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_owner = owner;
            this.clip = clip;
            this.name = name;
        }

        internal AnimationClip clip { get; }
        public string name { get; }
        public int layer { get; set; }
        public float weight { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;

        public float time
        {
            get { Refresh(); return m_playing ? m_time + m_speed * (Time.time - m_since) : m_time; }
            set { Refresh(); m_time = value; m_since = Time.time; }
        }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return m_speed; }
            set { float t = time; m_speed = value; m_time = t; m_since = Time.time; }
        }

        internal bool playing { get { Refresh(); return m_playing; } }

        internal void Start()
        {
            Refresh();
            if (m_playing) return;
            m_since = Time.time;
            m_playing = true;
            weight = 1f;
            // With a clip whose length is still 0 and a wrap mode other than Loop, PingPong or
            // ClampForever, this second Refresh stops the state at once (t = 0 reaches length 0),
            // so isPlaying is false straight after Play; in Unity a clip with curves plays through
            // its length.
            Refresh();
        }

        internal void Stop()
        {
            m_playing = false;
            m_time = 0f;
        }

        // A state that is not looping stops when its time leaves [0, length]; the time then goes back to 0 as in Unity.
        private void Refresh()
        {
            if (!m_playing) return;
            // Every state here takes its wrap mode from the component; Unity's AnimationState has
            // a wrapMode of its own that can differ from the component's, which this stub has no
            // field for.
            WrapMode mode = m_owner.wrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return;
            float t = m_time + m_speed * (Time.time - m_since);
            if ((m_speed >= 0f && t >= length) || (m_speed < 0f && t <= 0f)) Stop();
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private AnimationClip[] m_Animations;
        [SerializeField] private WrapMode m_WrapMode;
        [SerializeField] private bool m_PlayAutomatically = true;
        [SerializeField] private bool m_AnimatePhysics;
        [SerializeField] private AnimationCullingType m_CullingType;

        [NonSerialized] private List<AnimationState> m_states;

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public bool animatePhysics { get { return m_AnimatePhysics; } set { m_AnimatePhysics = value; } }
        public AnimationCullingType cullingType { get { return m_CullingType; } set { m_CullingType = value; } }

        // States are built from the serialized clip list on first use, after a prefab's fields are filled.
        private List<AnimationState> States
        {
            get
            {
                if (m_states == null)
                {
                    m_states = new List<AnimationState>();
                    if (m_Animations != null)
                        foreach (AnimationClip c in m_Animations)
                            if (c != null && Find(c.name) == null) m_states.Add(new AnimationState(this, c, c.name));
                    if (m_Animation != null && Find(m_Animation.name) == null)
                        m_states.Add(new AnimationState(this, m_Animation, m_Animation.name));
                }
                return m_states;
            }
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState s in States)
                if (s.name == name) return s;
            return null;
        }

        public AnimationState this[string name] => Find(name);

        // Unity plays the default clip when the component is enabled; named OnEnable so the core's message dispatch can call it.
        private void OnEnable()
        {
            if (m_PlayAutomatically && m_Animation != null) Play();
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States)
                    if (s.playing) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.playing;
        }

        public bool Play()
        {
            if (m_Animation == null) return false;
            if (this[m_Animation.name] == null) AddClip(m_Animation, m_Animation.name);
            return PlayState(m_Animation.name, false);
        }

        public bool Play(string animation) => PlayState(animation, false);

        public bool Play(string animation, PlayMode mode) => PlayState(animation, mode == PlayMode.StopAll);

        private bool PlayState(string animation, bool stopAll)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States)
                if (s != state && (stopAll || s.layer == state.layer)) s.Stop();
            state.Start();
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States) s.Stop();
        }

        public void Stop(string name)
        {
            this[name]?.Stop();
        }

        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.time = 0f;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException();
            AnimationState old = this[newName];
            if (old != null) States.Remove(old);
            States.Add(new AnimationState(this, clip, newName));
            List<AnimationClip> list = new List<AnimationClip>(m_Animations ?? new AnimationClip[0]);
            if (!list.Contains(clip)) list.Add(clip);
            m_Animations = list.ToArray();
        }

        public void RemoveClip(AnimationClip clip)
        {
            if (clip == null) throw new NullReferenceException();
            States.RemoveAll(s => s.clip == clip);
            if (m_Animations != null) m_Animations = Array.FindAll(m_Animations, c => c != clip);
        }

        public AnimationClip GetClip(string name) => this[name]?.clip;
    }
}
