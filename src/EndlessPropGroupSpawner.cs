using System;
using System.Collections.Generic;

/// <summary>
/// A place of an endless lap (SplinePercentage, in the lap) where one of its groups, drawn at
/// random, is streamed onto the track.
/// </summary>
[Serializable]
public class EndlessPropGroupSpawner
{
    public float SplinePercentage;
    public List<EndlessPropGroup> Groups;
}
