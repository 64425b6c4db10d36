/*
 * Describes one playable clip. The required AudioSource on this object acts as a settings
 * template, which is copied onto a pooled source at each play. Volume and pitch are drawn from
 * their min–max ranges, and a per-frame cap can reject plays. The pooled instances started here
 * are remembered so that Stop can silence them. SoundGroup chooses between variations by
 * SelectionWeight and calls Play or Stop on them.
 */
using System.Collections.Generic;
using UnityEngine;

using Branevia.DoctorAudio.Pool;
using Branevia.Logging;

namespace Branevia.DoctorAudio.View
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundVariation : MonoBehaviour
    {
        #region PUBLIC_VARIABLES

        /// <summary>
        /// Read once by the parent group's Awake, so later changes are not seen by the group.
        /// </summary>
        public float SelectionWeight = 1f;
		/// <summary>
		/// MinVolume 0.7 and MaxVolume 1 give a random volume in the range 0.7 to 1.
		/// </summary>
		public float MinVolume = 0.7f;
        public float MaxVolume = 1f;
        public float MinPitch = 1f;
        public float MaxPitch = 1f;
        /// <summary>
        /// Same rule as the group's cap, counted per variation: zero or less means unlimited.
        /// </summary>
        public int MaxCountPerFrame;

        #endregion

        #region PRIVATE

        /// <summary>
        /// Its settings are copied to each pooled instance, except volume, pitch and loop, which
        /// are passed in separately.
        /// </summary>
        AudioSource m_audio;

	    int m_lastFramePlayed;
	    int m_framePlayCount;

        // The pooled instances this variation started; one may since play another variation's clip.
        HashSet<DoctorAudioInstance> m_instances = new HashSet<DoctorAudioInstance>();

        #endregion

        #region UNITY_CALLS

        //Awake is used to initialize any variables or game state before the game starts.
        //Awake is called only once during the lifetime of the script instance
        void Awake()
        {
            m_audio = GetComponent<AudioSource>();

            if (m_audio == null)
            {
                m_logger.LogWarning("Variation " + name + " has no AudioSource. Removing...");
                // Removes only this component, not the GameObject.
                Destroy(this);
                return;
            }
        }

        #endregion

        #region PRIVATE_METHODS

        bool CheckPlayCount()
        {
            if (MaxCountPerFrame <= 0)
                return true;

            //Are we still in the same frame?
            if (m_lastFramePlayed != Time.frameCount)
            {
                m_lastFramePlayed = Time.frameCount;
                m_framePlayCount = 0;
            }

            //Check if we have played this sound MaxCountPerFrame times
            if (m_framePlayCount < MaxCountPerFrame)
            {
                m_framePlayCount++;
                return true;
            }
            return false;
        }

        float GetPlayVolume()
        {
            float playVolume = MinVolume;

            // Equal or inverted bounds fall back to MinVolume, so bounds of 1 and 1, or 1 and 0.5,
            // both give 1.
            if (MinVolume != MaxVolume && MinVolume < MaxVolume)
            {
                playVolume = Random.Range(MinVolume, MaxVolume);
            }
            return playVolume;
        }

        float GetPlayPitch()
        {
            float playPitch = MinPitch;

            // Same fallback as volume: inverted or equal bounds yield MinPitch.
            if (MinPitch != MaxPitch && MinPitch < MaxPitch)
            {
                playPitch = Random.Range(MinPitch, MaxPitch);
            }
            return playPitch;
        }

        #endregion

        #region INTERNAL_PUBLIC_METHODS

        public AudioSource Play(Vector3 p_position, bool p_looped = false)
		{
			if (CheckPlayCount() == false)
				return null;

			// This per-frame check runs after the group's, so both limits must allow the play.
			return Play3D(GetPlayVolume(), GetPlayPitch(), p_position, p_looped);
		}

        public AudioSource Play(Transform p_parent, bool p_looped = false)
		{
			if (CheckPlayCount() == false)
				return null;

			return Play3D(GetPlayVolume(), GetPlayPitch(), p_parent, p_looped);
		}

		public AudioSource Play()
		{
			if (CheckPlayCount() == false)
				return null;

			// 2D plays are never looped, whatever the template's loop setting is.
			return Play2D(GetPlayVolume(), GetPlayPitch());
		}

        /// <summary>
        /// Stops the template source and every pooled copy still playing this variation's clip.
        /// </summary>
        public void Stop()
        {
            m_audio.Stop();
            foreach (DoctorAudioInstance instance in m_instances)
            {
                // A tracked instance may have been returned to the pool and reused by another
                // variation. Only instances whose clip still matches this template are stopped,
                // and null ones are skipped.
                if (instance != null && instance.Source.clip == m_audio.clip)
                    instance.Source.Stop();
            }
            // Stop is the only place that removes tracked instances.
            m_instances.Clear();
        }

		AudioSource Play2D(float p_volume, float p_pitch)
		{
			DoctorAudioInstance instance = DoctorAudio.Instance.AudioPool.GetInstance();
			// Tracked before playing, so Stop can reach this instance later.
			m_instances.Add(instance);

			//Initialize the instance
			instance.PlaySound(m_audio, p_volume, p_pitch, false);

		    return instance.Source;
		}

        AudioSource Play3D(float p_volume, float p_pitch, Vector3 p_position, bool p_looped)
        {
            //Get an AudioSource instance
            var instance = DoctorAudio.Instance.AudioPool.GetInstance();
            m_instances.Add(instance);

            //Initialize the instance
            instance.PlaySound(m_audio, p_volume, p_pitch, p_looped, p_position);

            return instance.Source;
        }

        AudioSource Play3D(float p_volume, float p_pitch, Transform p_parent, bool p_looped)
        {
            //Get an AudioSource instance
            var instance = DoctorAudio.Instance.AudioPool.GetInstance();
            m_instances.Add(instance);

            //Initialize the instance
            instance.PlaySound(m_audio, p_volume, p_pitch, p_looped, p_parent);

            return instance.Source;
        }

        #endregion

        private static Branevia.Logging.ILogger m_logger = LoggerFactory.GetLogger("DoctorAudio::SoundVariation");
    }
}
