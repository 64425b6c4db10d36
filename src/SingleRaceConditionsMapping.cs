using System;
using UnityEngine;

/// <summary>
/// The race conditions (time of day, weather) that an environment animation clip stands for;
/// loaded from Resources by the clip's name.
/// </summary>
public class SingleRaceConditionsMapping : ScriptableObject
{
    public ClipConditionsPair pair;

    [Serializable]
    public class ClipConditionsPair
    {
        public AnimationClip clip;
        public ETimeOfDay timeOfDay;
        public EWeather weather;

        public RaceConditions conditions
        {
            get { return new RaceConditions(timeOfDay, weather); }
        }
    }
}
