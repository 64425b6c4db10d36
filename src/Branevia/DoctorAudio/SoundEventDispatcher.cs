/*
 * Lets animation events trigger sound groups by name, either in 2D or at this object's current
 * position. Unknown group names are ignored without logging.
 */
using UnityEngine;

namespace Branevia.DoctorAudio
{
    /// <summary>
    /// To be used with animation events
    /// </summary>
    public class SoundEventDispatcher : MonoBehaviour
    {
        public void PlaySound2D(string p_groupName)
        {
            DoctorAudio.Play(p_groupName, true);
        }

        public void PlaySound3D(string p_groupName)
        {
            DoctorAudio.Play(p_groupName, transform.position, false, true);
        }
    }
}
