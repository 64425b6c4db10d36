/*
 * Serializable per-track settings, stored in a RaceDataHolder asset: textures, spline, props,
 * enemies, music, curve force and rubber banding. Transition textures between lane counts are
 * looked up through a two-level dictionary. That dictionary is built from TransitionList on first
 * access. Endless races bypass it and ask HRaceDataManager instead.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class RaceData
{
	//Public Variables
	public Texture DayTexture;
    public Texture NightTexture;
	public Texture AlphaTexture;
    public GameObject Spline;

	public List<TrackTransitionInfo> TransitionList;
	public List<SplineTextureInfo> TextureInfos;
	public List<PropData> PropData;
	/// <summary>
	/// The outer key is the original lane count and the inner key is the new lane count. It is
	/// built once, so later edits to TransitionList are not reflected.
	/// </summary>
	Dictionary<int, Dictionary<int, Texture>> m_dictionary;

    public float FinishLinePercentage;
    public int NumberOfLaps;
	public List<SplineEnemyInfo> EnemyInfos;
	public AudioClip Music;

	public Vector2 OffsetMultiplier;

	public float CurveForceFactor = 1f;
	public float ReferencePlayerSpeed;

	public AnimationClip EnvironmentAnimation;

	public RubberBandingData RubberBanding;
	
	//Functions
	public Dictionary<int, Dictionary<int, Texture>> TransitionDictionary
	{
		get
		{
			if (m_dictionary == null)
			{
				CreateDictionary();
			}
			return m_dictionary;
		}
	}

	private void CreateDictionary()
	{
		m_dictionary = new Dictionary<int, Dictionary<int, Texture>>();

		for (int i = 0; i < TransitionList.Count; ++i)
		{
			int originalLanesNumber = TransitionList[i].OriginalNumberOfLanes;
			int newLanesNumber = TransitionList[i].NewNumberOfLanes;

			if (!m_dictionary.ContainsKey(originalLanesNumber))
			{
				m_dictionary.Add(originalLanesNumber, new Dictionary<int, Texture>());
			}

			// When the same lane pair appears more than once, the first entry in TransitionList
			// wins.
			if (!m_dictionary[originalLanesNumber].ContainsKey(newLanesNumber))
			{
				m_dictionary[originalLanesNumber].Add(newLanesNumber, TransitionList[i].TransitionTexture);
			}
		}
	}

	public Texture GetTransitionTexture(int p_from, int p_to)
	{
		if (StaticData.RaceType == RaceType.Endless)
		{
			return HRaceDataManager.instance.GetTransitionTexture(p_from, p_to);
		}

		// Lookups ignore direction: going from 2 to 4 or from 4 to 2 both read [4][2]. Entries are
		// therefore found only when stored with the larger count as OriginalNumberOfLanes.
		int maxValue = Mathf.Max(p_from, p_to);
		int minValue = Mathf.Min(p_from, p_to);

		if (!TransitionDictionary.ContainsKey(maxValue))
		{
			HDebug.LogWarning(string.Format("Couldn't find transition textures with values {0} and {1}.", maxValue, minValue));
			return null;
		}
		
		if (!TransitionDictionary[maxValue].ContainsKey(minValue))
		{
			HDebug.LogWarning(string.Format("Couldn't find transition textures with values {0} and {1}.", maxValue, minValue));
			return null;
		}
		
		return TransitionDictionary[maxValue][minValue];
	}
}

public class RaceDataHolder : ScriptableObject
{
	public RaceData Data;
}
