using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Endless race data: laps, prop groups, the boss car, dropped boxes and dynamic props.
/// </summary>
public class HRaceDataManager
{
    private static HRaceDataManager m_instance = new HRaceDataManager();

    public static HRaceDataManager instance
    {
        get { return m_instance; }
    }

    public MaxCurveBaker baker;
    public PropData bossCar;
    public int bossCarCreatedNum;
    public float lastBossCarEndPercentage;
    public List<PropData> dropedBoxes;
    // A group started by a pickup; while its group is set, other groups and props are held back.
    public EndlessGroupSpawnerMaintainer triggerGroupMaintainer = new EndlessGroupSpawnerMaintainer();

    // The laps of the endless race, raced in this order and then again from the first.
    private const string LAPS_PATH = "Endless/Laps";
    private EndlessLap[] m_laps;
    private int m_nextLapIndex;
    // The group props BuildEndlessPropDataToPropData made, and those back from the track for reuse.
    private HashSet<OtherPropData> m_builtProps = new HashSet<OtherPropData>();
    private List<OtherPropData> m_propPool = new List<OtherPropData>();

    /// <summary>
    /// Starts the race at the end of the first lap: the car drives into the second lap at
    /// percentage 0 (currentLapCount is where the current lap ends). The baker of the race's
    /// track measures a normal lap.
    /// </summary>
    public void GetFirstLap(EndlessLapMaintainer p_maintainer)
    {
        baker = UnityEngine.Object.FindObjectOfType<MaxCurveBaker>();
        if (baker.normalLapLen <= 0f)
        {
            baker.normalLapLen = RRApplication.Instance.Spline.LastBakedCurve.CalculateLinearLength();
        }
        m_laps = Resources.LoadAll<EndlessLap>(LAPS_PATH);
        bossCar = null;
        bossCarCreatedNum = 0;
        lastBossCarEndPercentage = 0f;
        dropedBoxes = null;
        triggerGroupMaintainer = new EndlessGroupSpawnerMaintainer();
        m_nextLapIndex = 0;
        p_maintainer.currentLap = TakeNextLap();
        p_maintainer.nextLap = TakeNextLap();
        p_maintainer.currentLapCount = 0f;
    }

    public void GetNextLap(EndlessLapMaintainer p_maintainer)
    {
        p_maintainer.currentLap = p_maintainer.nextLap;
        p_maintainer.nextLap = TakeNextLap();
        p_maintainer.currentLapCount += 1f;
    }

    private EndlessLap TakeNextLap()
    {
        EndlessLap lap = m_laps[m_nextLapIndex % m_laps.Length];
        m_nextLapIndex++;
        return lap;
    }

    /// <summary>   The lane transition texture of the race's own table (larger lane count first).   **/
    public Texture GetTransitionTexture(int p_from, int p_to)
    {
        Dictionary<int, Dictionary<int, Texture>> transitions = RRApplication.Instance.RaceDataManager.Data.TransitionDictionary;
        int maxValue = Mathf.Max(p_from, p_to);
        int minValue = Mathf.Min(p_from, p_to);
        if (!transitions.ContainsKey(maxValue) || !transitions[maxValue].ContainsKey(minValue))
        {
            return null;
        }
        return transitions[maxValue][minValue];
    }

    /// <summary>   A spawner starts one of its groups, drawn at random, at the spawner's percentage.   **/
    public EndlessGroupSpawnerMaintainer BuildGroupSpawnerMaintainer(EndlessPropGroupSpawner p_spawner, float p_percentage)
    {
        EndlessGroupSpawnerMaintainer maintainer = new EndlessGroupSpawnerMaintainer();
        maintainer.group = p_spawner.Groups[UnityEngine.Random.Range(0, p_spawner.Groups.Count)];
        maintainer.percentage = p_percentage;
        maintainer.propIndex = 0;
        return maintainer;
    }

    /// <summary>   The track prop of a group's prop: placed from the group's start, named after its group.   **/
    public PropData BuildEndlessPropDataToPropData(EndlessPropData p_prop, float p_groupPercentage, string p_groupName, int p_propIndex)
    {
        OtherPropData prop;
        if (m_propPool.Count > 0)
        {
            prop = m_propPool[m_propPool.Count - 1];
            m_propPool.RemoveAt(m_propPool.Count - 1);
        }
        else
        {
            prop = new OtherPropData();
            m_builtProps.Add(prop);
        }
        prop.Prefab = p_prop.Prefab;
        prop.SplinePercentage = p_groupPercentage + p_prop.SplinePercentage;
        prop.Position = p_prop.Position;
        prop.TrackOffset = p_prop.TrackOffset;
        prop.Scale = 1f;
        prop.ShouldSpawn = true;
        prop.groupName = p_groupName;
        prop.propIndex = p_propIndex;
        return prop;
    }

    /// <summary>
    /// A prop placed while racing rather than by the laps. Boss cars, dropped boxes and trigger
    /// groups have their own slots, and no caller places any other, so there is none to hand out.
    /// </summary>
    public PropData GetDynamicPropRaceData(float p_endPercentage)
    {
        return null;
    }

    /// <summary>   A group prop that left the track goes back to the pool.   **/
    public void RecyclePropData(PropData p_prop)
    {
        OtherPropData prop = p_prop as OtherPropData;
        if (prop != null && m_builtProps.Contains(prop) && !m_propPool.Contains(prop))
        {
            m_propPool.Add(prop);
        }
    }

    /// <summary>   A pickup's group starts at the player's place; null ends it.   **/
    public void SetTriggerGroup(EndlessPropGroup p_group)
    {
        triggerGroupMaintainer = new EndlessGroupSpawnerMaintainer();
        if (p_group != null)
        {
            triggerGroupMaintainer.group = p_group;
            triggerGroupMaintainer.percentage = RRApplication.Instance.Game.PlayerCar.Evaluator.TravelledPercentage;
        }
    }

    /// <summary>
    /// The boss car starts 0.7 track units (of 10 m, as the boss distances count) ahead of the
    /// player, inside the next window, and races one normal lap; the next boss may come once the
    /// player has passed its end.
    /// </summary>
    public void SetBossCar(OtherPropData p_bossCar)
    {
        bossCar = p_bossCar;
        if (p_bossCar == null)
        {
            return;
        }
        PlayerCar playerCar = RRApplication.Instance.Game.PlayerCar;
        float travelled = playerCar.Evaluator.TravelledPercentage + 0.7f / 0.1f / RRApplication.Instance.Spline.LastBakedCurve.CalculateLinearLength();
        p_bossCar.SplinePercentage = travelled;
        p_bossCar.Position = PropPosition.Center;
        p_bossCar.floats.Add(new FloatPair() { key = "playerCarMaxSpeed", value = playerCar.PropertyManager.GetCarMaxSpeed() });
        p_bossCar.floats.Add(new FloatPair() { key = "lapLen", value = baker.normalLapLen });
        p_bossCar.floats.Add(new FloatPair() { key = "startDistance", value = Mathf.Repeat(travelled, 1f) * baker.normalLapLen });
        bossCarCreatedNum++;
        lastBossCarEndPercentage = travelled + 1f;
    }

    public void SetDropBox(List<PropData> p_boxes)
    {
        dropedBoxes = p_boxes;
    }
}
