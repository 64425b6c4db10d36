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

    public void GetFirstLap(EndlessLapMaintainer p_maintainer)
    {
        throw new NotImplementedException();
    }

    public void GetNextLap(EndlessLapMaintainer p_maintainer)
    {
        throw new NotImplementedException();
    }

    public Texture GetTransitionTexture(int p_from, int p_to)
    {
        throw new NotImplementedException();
    }

    public EndlessGroupSpawnerMaintainer BuildGroupSpawnerMaintainer(EndlessPropGroupSpawner p_spawner, float p_percentage)
    {
        throw new NotImplementedException();
    }

    public PropData BuildEndlessPropDataToPropData(EndlessPropData p_prop, float p_groupPercentage, string p_groupName, int p_propIndex)
    {
        throw new NotImplementedException();
    }

    public PropData GetDynamicPropRaceData(float p_endPercentage)
    {
        throw new NotImplementedException();
    }

    public void RecyclePropData(PropData p_prop)
    {
        throw new NotImplementedException();
    }

    public void SetTriggerGroup(EndlessPropGroup p_group)
    {
        throw new NotImplementedException();
    }

    public void SetBossCar(OtherPropData p_bossCar)
    {
        throw new NotImplementedException();
    }

    public void SetDropBox(List<PropData> p_boxes)
    {
        dropedBoxes = p_boxes;
    }
}
