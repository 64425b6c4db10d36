using System;

/// <summary>
/// A prop of an endless group; SplinePercentage is relative to the start of the group.
/// </summary>
[Serializable]
public class EndlessPropData
{
    public float SplinePercentage;
}
