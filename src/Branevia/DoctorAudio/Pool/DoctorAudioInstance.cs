using UnityEngine;


namespace Branevia.DoctorAudio.Pool
{
	//This script holds a reference to a single audio source from the AudioSourcePool
	public class DoctorAudioInstance : MonoBehaviour
	{
		#region PRIVATE

		private Transform m_transform;
		private bool m_loop;
		private float m_currentAudioDuration;

		private string m_instanceName;

		#endregion

		#region PROPERTIES
	    
		public AudioSource Source
		{
		    get;
		    private set;
		}

		#endregion

		#region INTERNAL

		/// <summary>
		/// The active state of the GameObject is the busy flag, so a call on an already active
		/// instance is ignored and plays nothing.
		/// </summary>
		internal void PlaySound(AudioSource p_originalSource, float p_volume, float p_pitch, bool p_looped)
		{
			//Return if this is already playing a sound
			if (gameObject.activeSelf == true)
			    return;

			//Activate the gameobject so it's visible in the game
			gameObject.SetActive(true);

			//Set the source on the new instance to match the settings of the original
			SetSourceData(p_originalSource, p_volume, p_pitch, p_looped);

			//Start playing the instance
			Source.Play();

			//Only enable the component once we're  about to start using it
			enabled = true;
		}

		/// <summary>
		/// The position is set before the busy check in PlaySound, so it moves even when that call
		/// is ignored.
		/// </summary>
		internal void PlaySound(AudioSource p_originalSource, float p_volume, float p_pitch, bool p_looped, Vector3 p_position)
		{
			//Set the position on this instance
			m_transform.position = p_position;

			PlaySound(p_originalSource, p_volume, p_pitch, p_looped);
		}

		/// <summary>
		/// Parenting makes the sound follow the target; the local pose is reset so it sits exactly
		/// at the parent's origin.
		/// </summary>
		internal void PlaySound(AudioSource p_originalSource, float p_volume, float p_pitch, bool p_looped, Transform p_parent)
		{
			//Set the parent on this instance
			m_transform.SetParent(p_parent);

			//Reset its local transform values
			m_transform.localPosition = Vector3.zero;
			m_transform.localRotation = Quaternion.identity;

			PlaySound(p_originalSource, p_volume, p_pitch, p_looped);
		}

		/// <summary>
		/// Inactive instances are already reset, so this returns early. Scale is reset too, because
		/// a former parent may have changed it.
		/// </summary>
		internal void ResetInstance(Transform p_parent)
		{
			if (gameObject.activeSelf == false)
				return;

			//Reset the parent
			m_transform.SetParent(p_parent);

			//Reset its local transform values
			m_transform.localPosition = Vector3.zero;
			m_transform.localRotation = Quaternion.identity;
			m_transform.localScale = Vector3.one;

			//Stop the audio
			Source.Stop();

			//Reset its name
			gameObject.name = m_instanceName;

			//Disable the gameobject
			gameObject.SetActive(false);
		}

		internal void DestroyInstance()
		{
		    Destroy(gameObject);
		}

		#endregion

		#region UNITY_CALLS

		//Awake is used to initialize any variables or game state before the game starts.
		//Awake is called only once during the lifetime of the script instance
		void Awake()
		{
			// The name is captured here so ResetInstance can restore it.
			m_instanceName = name;

			//Cache the transform
			m_transform = transform;

			//Add an AudioSource to the gameobject that stores this script
			Source = gameObject.AddComponent<AudioSource>();
		}

		//Update is called every frame, if the MonoBehaviour is enabled.
		void Update()
		{
			// Once playback ends, the instance goes back to the pool and stops polling; a looped
			// source never ends on its own.
			if (Source.isPlaying == false)
			{
				DoctorAudio.Instance.AudioPool.ReturnInstanceToPool(this);
				enabled = false;
			}
		}

		#endregion

		#region PRIVATE_METHODS

		/// <summary>
		/// Volume, pitch and loop come from the caller; everything else mirrors the template
		/// source.
		/// </summary>
		void SetSourceData(AudioSource p_originalSource, float p_volume, float p_pitch, bool p_looped)
		{
			Source.bypassEffects = p_originalSource.bypassEffects;
			Source.bypassListenerEffects = p_originalSource.bypassListenerEffects;
			Source.bypassReverbZones = p_originalSource.bypassReverbZones;
			Source.clip = p_originalSource.clip;
			Source.dopplerLevel = p_originalSource.dopplerLevel;
			Source.ignoreListenerPause = p_originalSource.ignoreListenerPause;
			Source.loop = p_looped;
			Source.maxDistance = p_originalSource.maxDistance;
			Source.minDistance = p_originalSource.minDistance;
			Source.mute = p_originalSource.mute;
			Source.outputAudioMixerGroup = p_originalSource.outputAudioMixerGroup;
			Source.panStereo = p_originalSource.panStereo;
			Source.pitch = p_pitch;
			Source.priority = p_originalSource.priority;
			Source.reverbZoneMix = p_originalSource.reverbZoneMix;
			Source.rolloffMode = p_originalSource.rolloffMode;
			Source.spatialBlend = p_originalSource.spatialBlend;
			Source.spread = p_originalSource.spread;
			Source.velocityUpdateMode = p_originalSource.velocityUpdateMode;
			Source.volume = p_volume;
		}

		#endregion
	}
}
