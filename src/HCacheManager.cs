/*
 * Caches two resource loads: race UI data keyed by race id, and race conditions keyed by animation
 * clip. Each getter calls Resources.Load the first time a key is asked for, stores the result and
 * returns the stored entry afterwards. The single instance is created by the static field
 * initializer.
 */
using System.Collections.Generic;
using UnityEngine;

public class HCacheManager
{
    private static HCacheManager _instance = new HCacheManager();

    private Dictionary<string, com.branevia.retroracers.model.item.game.race.ui.RaceUIData> _raceUIDataMap = 
		new Dictionary<string, com.branevia.retroracers.model.item.game.race.ui.RaceUIData>();
	private Dictionary<AnimationClip, RaceConditions> _animationConditionMap = new Dictionary<AnimationClip, RaceConditions>();

    public HCacheManager()
    {
        if (_instance != null)
        {
            HDebug.LogError("Please Use HCacheManager.Instance to get HCacheManager.");
            return;
        }
    }

    public static HCacheManager Instance
    {
        get { return _instance; }
    }

	public com.branevia.retroracers.model.item.game.race.ui.RaceUIData GetCachedUIData(string p_raceId)
	{
		if (!_raceUIDataMap.ContainsKey(p_raceId))
		{
			// The asset path is built from the id; race id "r7" loads "UIData/r7_ui".
			com.branevia.retroracers.model.item.game.race.ui.RaceUIData _data = 
				Resources.Load<com.branevia.retroracers.model.item.game.race.ui.RaceUIData>(string.Format("UIData/{0}_ui", p_raceId));
			// The result is stored even when the load returns null, so a missing asset is not
			// loaded again on later calls.
			_raceUIDataMap.Add(p_raceId, _data);
		}

		return _raceUIDataMap[p_raceId];
	}

	public RaceConditions GetWeather(AnimationClip clip)
	{
        // A null clip cannot be a dictionary key, so it gets a new day-and-rain value each call,
        // and that value is not cached.
        if (null == clip)
        {
			return new RaceConditions(ETimeOfDay.Day, EWeather.Rain);
        }

		if (!_animationConditionMap.ContainsKey(clip))
		{
			// The mapping asset is found by the clip's name, but the cache is keyed by the clip
			// object. Two different clips with the same name therefore each load once.
			SingleRaceConditionsMapping _mapping = Resources.Load<SingleRaceConditionsMapping>(clip.name);
			_animationConditionMap.Add(clip, _mapping.pair.conditions);
		}

		return _animationConditionMap[clip];
	}
}
