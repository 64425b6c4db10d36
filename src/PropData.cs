using System;
using UnityEngine;

[Serializable]
public class PropData
{
    public GameObject Prefab;
    public float SplinePercentage;
    public float TrackPercentage;
    public PropPosition Position;
    public float TrackOffset;
    public float Scale = 1f;
    public bool FastSpawnScale;
    // Cleared when a collected prop must not come back on the next lap.
    public bool ShouldSpawn = true;
    public int PropIndex;
}
