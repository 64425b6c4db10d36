using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The engine sounds of each motor type, as PlayerCar.SetMotorData takes them.
/// </summary>
public class CarMotorSoundsDataList : ScriptableObject
{
	[Serializable]
	public class MotorSoundData
	{
		public MotorType MotorType;
		public List<AudioClip> MotorSounds;
		public float MinMotorPitch;
		public float MaxMotorPitch;
		public AudioMixerGroup MixerGroup;
	}

	[SerializeField]
	private List<MotorSoundData> m_motorSoundsData;

	/// <summary>
	/// The first entry for the motor type, or null when the list has none.
	/// </summary>
	public MotorSoundData GetMotorSoundsForMotorType(MotorType p_motorType)
	{
		if (m_motorSoundsData == null)
			return null;
		for (int i = 0; i < m_motorSoundsData.Count; i++)
		{
			if (m_motorSoundsData[i] != null && m_motorSoundsData[i].MotorType == p_motorType)
				return m_motorSoundsData[i];
		}
		return null;
	}
}
