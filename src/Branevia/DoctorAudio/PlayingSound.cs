/*
 * Wraps the pooled AudioSource returned by a play so the caller can stop it. Stopping is skipped
 * when the reference is null.
 */
using UnityEngine;


namespace Branevia.DoctorAudio
{
    //Class to control a playing sound
    public class PlayingSound
	{
		public AudioSource AudioSource;

		public PlayingSound(AudioSource p_audioSource)
		{
			AudioSource = p_audioSource;
		}

		public void Stop()
		{
			if (AudioSource != null)
			{
				AudioSource.Stop();
			}
		}
	}
}
