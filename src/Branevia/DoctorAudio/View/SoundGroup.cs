/*
 * Groups the SoundVariation children under one name and decides which of them play. Awake gathers
 * the variations and their selection weights. Start registers the group with DoctorAudio under its
 * GameObject name, and OnDestroy unregisters it if registration succeeded. Every play first passes
 * a per-frame limit. It then plays one variation chosen by weight, or, for the positional and
 * parented plays, all variations when PlayAllVariations is set.
 */
using UnityEngine;

using Branevia.Utilities;

namespace Branevia.DoctorAudio.View
{
    public class SoundGroup : MonoBehaviour
    {
        #region PUBLIC_VARIABLES

        /// <summary>
        /// Zero or negative means unlimited. Otherwise only this many group plays pass per frame;
        /// e.g. with 2, the first two calls in a frame play and the third returns null.
        /// </summary>
        public int MaxCountPerFrame;
        /// <summary>
        /// Honoured only by the positional and parented plays. The plain 2D play always picks a
        /// single variation.
        /// </summary>
        public bool PlayAllVariations;

        #endregion

        #region PRIVATE_VARIABLES

        SoundVariation[] m_variations;
        /// <summary>
        /// Parallel to m_variations: m_weights[i] is the SelectionWeight of variation i, captured
        /// once in Awake.
        /// </summary>
        float[] m_weights;

        int m_lastFramePlayed;
        int m_framePlayCount;

        /// <summary>
        /// Holds the registration result, so a rejected duplicate does not try to unregister when
        /// destroyed.
        /// </summary>
        bool m_registered;

        #endregion

        #region UNITY_CALLS

        //Awake is used to initialize any variables or game state before the game starts.
        //Awake is called only once during the lifetime of the script instance
        void Awake()
        {
            //Collect all sound variations that are children of this
            m_variations = GetComponentsInChildren<SoundVariation>();

            m_weights = new float[m_variations.Length];
            for (int i = 0; i < m_weights.Length; i++)
            {
                m_weights[i] = m_variations[i].SelectionWeight;
            }
        }

        //Start is called before the first frame update
        void Start()
        {
            // When DoctorAudio is in the same scene, its Awake has already run by the time Start
            // is called, so Instance is set.
            m_registered = DoctorAudio.RegisterSoundGroup(this);
        }

        bool CheckPlayCount()
        {
            if (MaxCountPerFrame <= 0)
                return true;

            //Are we still in the same frame?
            if (m_lastFramePlayed != Time.frameCount)
            {
                // First call in a new frame: the frame is remembered and counting starts again
                // from zero.
                m_lastFramePlayed = Time.frameCount;
                m_framePlayCount = 0;
            }

            //Check if we have played this sound MaxCountPerFrame times
            if (m_framePlayCount < MaxCountPerFrame)
            {
                m_framePlayCount++;
                return true;
            }
            // The limit for this frame is reached, and the counter is not advanced further.
            return false;
        }

        void OnDestroy()
        {
            if (m_registered)
            {
                DoctorAudio.UnregisterSoundGroup(this);
            }
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Weighted selection is delegated to RandomTools using the parallel arrays built in Awake.
        /// </summary>
        SoundVariation GetVariation()
        {
            //Get a sound according to weight
            var soundVariation = RandomTools.GetRandomItemFromWeightedList<SoundVariation>(m_variations, m_weights);

            return soundVariation;
        }

        #endregion

        #region INTERNAL_PUBLIC

        public AudioSource Play()
        {
            if (CheckPlayCount())
            {
                //Get a sound according to weight
                var soundVariation = GetVariation();

                if (soundVariation != null)
                {
                    // The variation's own per-frame limit can still make this return null.
                    return soundVariation.Play();
                }
            }
            else
            {
                HDebug.Log("Player count doesnt allow " + name );
            }
		    return null;
        }

        public AudioSource Play(Vector3 p_position, bool p_looped = false)
        {
            if (CheckPlayCount())
            {
                if (PlayAllVariations)
                {
                    AudioSource ret = null;
                    for (int i = 0; i < m_variations.Length; ++i)
                    {
                        var instance = m_variations[i].Play(p_position, p_looped);
                        // Only the first variation's source is returned. The others play, but the
                        // caller's PlayingSound controls just this one.
                        if (i == 0)
                        {
                            ret = instance;
                        }
                    }
                    return ret;
                }

                //Get a sound according to weight
                var soundVariation = GetVariation();

                // Plays the weighted pick. A null result from its own frame limit is passed
                // through.
                return soundVariation.Play(p_position, p_looped);
            }
		    return null;
        }

        public void Stop()
        {
            // Each variation stops its template source and the pooled copies it still tracks.
            for (int i = 0; i < m_variations.Length; ++i)
            {
                m_variations[i].Stop();
            }
        }

        public AudioSource Play(Transform p_parent, bool p_looped = false)
        {
            if (CheckPlayCount())
            {
                // Same rule as the positional play, except each copy is parented to p_parent.
                if (PlayAllVariations)
                {
                    AudioSource ret = null;
                    for (int i = 0; i < m_variations.Length; ++i)
                    {
                        var instance = m_variations[i].Play(p_parent, p_looped);
                        if (i == 0)
                        {
                            ret = instance;
                        }
                    }
                    return ret;
                }
                //Get a sound according to weight
                var soundVariation = GetVariation();

                return soundVariation.Play(p_parent, p_looped);
            }
		    return null;
        }

        #endregion
    }
}
