using UnityEngine;
using System.Collections.Generic;

namespace Branevia.DoctorAudio.Pool
{
	//This class keeps references to free and used AudioSources
	public class DoctorAudioPool : MonoBehaviour
	{
		#region PRIVATE

		/// <summary>
		/// Free instances are inactive; instances in use are active and tracked in the list.
		/// </summary>
		Stack<DoctorAudioInstance> m_instancesFree;
		List<DoctorAudioInstance> m_instancesInUse;

		Transform m_transform;

	    int m_instanceCount;

		#endregion

		#region UNITY_CALLS

		void Awake()
		{
			//Cache the transform
			m_transform = transform;

			m_instancesFree = new Stack<DoctorAudioInstance>();
			m_instancesInUse = new List<DoctorAudioInstance>();
		}

		#endregion

		#region INTERNAL

		/// <summary>
		/// The pool grows without limit: when the free stack is empty, a new instance is always
		/// created.
		/// </summary>
		public DoctorAudioInstance GetInstance()
		{
		    DoctorAudioInstance instance;

			//Check if there's any instance available in the free stack
			if (m_instancesFree.Count <= 0)
			{
				//If not, create a new instance
				instance = CreateAudioInstance();
			}
		    else
		    {
		        instance = m_instancesFree.Pop();
		    }

		    //Move the instance to the used list
		    m_instancesInUse.Add(instance);

		    //Return the instance
		    return instance;
		}

		/// <summary>
		/// The counter only increases, so names stay unique (DR-instance_00, DR-instance_01, ...);
		/// "D2" pads to two digits but allows more.
		/// </summary>
		DoctorAudioInstance CreateAudioInstance()
		{
		    //Create a new gameObject to contain the audio source
		    GameObject newInstance = new GameObject("DR-instance_" + m_instanceCount.ToString("D2"));
		    m_instanceCount++;

		    //Add the script DoctorAudioInstance to the new gameobject
		    DoctorAudioInstance instance = newInstance.AddComponent<DoctorAudioInstance>();

		    //This is where the instance becomes inactive
		    instance.ResetInstance(m_transform);

		    return instance;
		}

		//Takes an audio instance out of the usable list and moves it to the free stack
		public void ReturnInstanceToPool(DoctorAudioInstance p_instance)
		{
			// Resetting first stops the audio. The instance is pushed whether or not it was
			// tracked as in use.
			p_instance.ResetInstance(m_transform);

			if (m_instancesInUse.Contains(p_instance))
			{
				//If the list of used AudioSources contains this source, then remove it
				m_instancesInUse.Remove(p_instance);
			}

		    //Move the AudioSource to the free stack
		    m_instancesFree.Push(p_instance);
		}

		#endregion
	}
}
