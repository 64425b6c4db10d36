/*
 * Keeps one persistent audio manager that owns a pool of reusable audio sources and a registry of
 * sound groups keyed by GameObject name. SoundGroup components register themselves when they start
 * and unregister when destroyed. The static Play, Stop and StopAllSounds calls look a group up by
 * name and forward the call to it. Each play returns a PlayingSound that wraps the pooled
 * AudioSource, or null when the name is unknown or the group declined to play. Apart from
 * UnregisterSoundGroup, every static entry point goes through Instance, so a manager must have
 * woken before they are used.
 */
using System.Collections.Generic;
using Branevia.DoctorAudio.Pool;
using Branevia.DoctorAudio.View;
using Branevia.Logging;
using UnityEngine;

namespace Branevia.DoctorAudio
{
    // Entry point for the library
    public class DoctorAudio : MonoBehaviour
    {
        #region PRIVATE_STATICS

        /// <summary>
        /// Set by the first manager to run Awake. It is cleared in OnDestroy only by that same
        /// object.
        /// </summary>
        static DoctorAudio m_instance;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Null until a DoctorAudio object has woken, and null again after it is destroyed.
        /// </summary>
        public static DoctorAudio Instance
        {
            get
            {
                return m_instance;
            }
        }

        #endregion

        #region UNITY_CALLS

        /// <summary>
        /// A second manager destroys its own GameObject, so the first one stays the only registry
        /// and pool.
        /// </summary>
        void Awake()
        {
            //Only allow one copy of this script
            if (m_instance != null && m_instance != this)
            {
                //Autodestroy
                Destroy(gameObject);
                return;
            }

            m_instance = this;

            //Make this the root
            transform.SetParent(null);

            // The pool becomes a child of this root object, so it survives scene loads together
            // with it.
            SetupAudioPool();

            //Make sure the instance is kept between scenes
            DontDestroyOnLoad(transform.gameObject);
        }

        /// <summary>
        /// A duplicate destroyed during its own Awake fails this check and leaves the live instance
        /// reference in place.
        /// </summary>
        void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Assigned once in Awake by SetupAudioPool. Sound variations fetch their pooled instances
        /// through it.
        /// </summary>
        public DoctorAudioPool AudioPool
        {
            get;
            private set;
        }

        #endregion

        #region PRIVATE_METHODS

        //Creates an AudioSourcePool
        void SetupAudioPool()
        {
            GameObject newAudioPool = new GameObject("AudioSourcePool");

            //Let this manager parent the pool
            newAudioPool.transform.SetParent(transform);
            newAudioPool.transform.localPosition = Vector3.zero;
            newAudioPool.transform.localRotation = Quaternion.identity;
            newAudioPool.transform.localScale = Vector3.one;

            // AddComponent runs the pool's Awake at once, so its free stack and in-use list exist
            // before any play.
            AudioPool = newAudioPool.AddComponent<DoctorAudioPool>();
        }

        #endregion

        #region INTERNAL_SOUND_HANDLING

        //Called by an AudioSounds script at the time it's started
        internal static bool RegisterSoundGroup(SoundGroup p_group)
        {
            // Returns false when the name is already taken. The group stores that result and skips
            // unregistering when it is destroyed.
            return Instance.InternalRegisterSoundGroup(p_group);
        }

        //Called by an AudioSounds script at the time it's destroyed
        internal static void UnregisterSoundGroup(SoundGroup p_group)
        {
            // Returns quietly when no manager exists, so a group destroyed after the manager does
            // not touch it.
            if (Instance == null)
                return;

            Instance.InternalUnregisterSoundGroup(p_group);
        }

        #endregion

        #region PUBLIC_SOUND_HANDLING

        /// <summary>
        /// Performs a 2D play of one weighted variation. p_allowFail only silences the error log
        /// for an unknown name; null is still returned.
        /// </summary>
        public static PlayingSound Play(string p_name, bool p_allowFail = false)
        {
            return Instance.InternalPlay(p_name, p_allowFail);
        }

        /// <summary>
        /// Plays at a world position, optionally looped. Returns null when the group or its chosen
        /// variation refused to play.
        /// </summary>
        public static PlayingSound Play(string p_name, Vector3 p_position, bool p_looped = false, bool p_allowFail = false)
        {
            return Instance.InternalPlay(p_name, p_position, p_looped, p_allowFail);
        }

        /// <summary>
        /// The pooled source is placed under p_parent at its local origin, so it follows that
        /// transform.
        /// </summary>
        public static PlayingSound Play(string p_name, Transform p_parent, bool p_looped = false, bool p_allowFail = false)
        {
            return Instance.InternalPlay(p_name, p_parent, p_looped, p_allowFail);
        }

		#endregion

        /// <summary>
        /// Uses the GameObject name, which is the same key used at registration.
        /// </summary>
        public static bool IsGroupRegistered(string p_name)
        {
            return Instance.m_groups.ContainsKey(p_name);
        }

        /// <summary>
        /// Unknown names are ignored without any log.
        /// </summary>
        public static void Stop(string p_name)
        {
            Instance.InternalStop(p_name);
        }

        public static void StopAllSounds()
        {
            Instance.InternalStopAllSounds();
        }

        #region INTERNAL_SOUND_HANDLING_IMPL

        /// <summary>
        /// Stops each group's variations, with the pooled instances that are playing their clips.
        /// </summary>
        void InternalStopAllSounds()
        {
            // Each group stops every variation's template source and the pooled copies that
            // variation still tracks.
            foreach (var group in m_groups.Values)
            {
                group.Stop();
            }
        }

		//Called by an AudioSounds script at the time it's started
		bool InternalRegisterSoundGroup(SoundGroup p_group)
		{
            //Check if we're registering a shared instance
            if (m_groups.ContainsKey(p_group.name))
		    {
				// The first group registered with a name wins. Later groups with the same name are
				// never stored and cannot be played by name.
				m_logger.LogWarning("There's already a sound group registered with the name '" + p_group.name + "'. Ignoring...");
		        return false;   //Return and dont register this source
		    }

            //Add the source to the registry under a key
			m_groups.Add(p_group.name, p_group);

		    return true;
		}

		//Called by an AudioSounds script at the time it's destroyed
		void InternalUnregisterSoundGroup(SoundGroup p_group)
		{
		    SoundGroup registeredGroup;
		    if (m_groups.TryGetValue(p_group.name, out registeredGroup))
		    {
		        // Removes the entry only when it is this exact object, so another group with the
		        // same name cannot remove the registered one.
		        if (registeredGroup == p_group)
		        {
			        m_groups.Remove(p_group.name);
		        }
		        else
		        {
			        m_logger.LogError("Sound group was not pre-registered with name '" + p_group.name + "'!");
		        }
		    }
	        else
	        {
			    m_logger.LogError("No sound group registered with the name '" + p_group.name + "'!");
	        }
		}

		#endregion

		#region INTERNAL_HANDLING_PUBLIC_IMPL

		PlayingSound InternalPlay(string p_name, bool p_allowFail)
		{
            SoundGroup soundGroup;
		    if (m_groups.TryGetValue(p_name, out soundGroup))
		    {
                var source = soundGroup.Play();
                return new PlayingSound(source);
            }
		    if (!p_allowFail)
		    {
				m_logger.LogError("No sound group registered with the name '" + p_name + "'!");
			}
		    return null;
		}

		PlayingSound InternalPlay(string p_name, Vector3 p_position, bool p_looped, bool p_allowFail)
		{
            SoundGroup soundGroup;
            if (m_groups.TryGetValue(p_name, out soundGroup))
            {
                var source = soundGroup.Play(p_position, p_looped);
                // A null source from the group's or variation's per-frame limit is passed on as
                // null, not wrapped.
                if (source != null)
                {
                    return new PlayingSound(source);
                }
                return null;
            }
            if (!p_allowFail)
            {
                m_logger.LogError("No sound group registered with the name '" + p_name + "'!");
            }
            return null;
		}

		PlayingSound InternalPlay(string p_name, Transform p_parent, bool p_looped, bool p_allowFail)
		{
            SoundGroup soundGroup;
            if (m_groups.TryGetValue(p_name, out soundGroup))
            {
                var source = soundGroup.Play(p_parent, p_looped);
                if (source == null)
                    return null;
                return new PlayingSound(source);
            }
		    if (!p_allowFail)
		    {
				m_logger.LogError("No sound group registered with the name '" + p_name + "'!");
			}
		    return null;
		}

		void InternalStop(string p_name)
		{
			if (m_groups.ContainsKey(p_name))
		    {
		        m_groups[p_name].Stop();
		    }
		}

		#endregion

		#region PRIVATE

	    /// <summary>
	    /// Entries are added in InternalRegisterSoundGroup and removed only by the same group
	    /// object that added them.
	    /// </summary>
	    private Dictionary<string, SoundGroup> m_groups = new Dictionary<string, SoundGroup>();
        private static Branevia.Logging.ILogger m_logger = LoggerFactory.GetLogger("DoctorAudio");

	    #endregion
    }
}
