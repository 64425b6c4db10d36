using System;
using UnityEngine;

/// <summary>
/// A prop of an endless group; SplinePercentage is relative to the start of the group.
/// </summary>
[Serializable]
public class EndlessPropData
{
    public GameObject Prefab;
    public float SplinePercentage;
    public PropPosition Position;
    public float TrackOffset;
}
