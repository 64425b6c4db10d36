using System;

/// <summary>
/// A road texture that starts at SplinePosition. A struct: RaceDataManager hands out copies and
/// returns it as a nullable.
/// </summary>
[Serializable]
public struct SplineTextureInfo
{
    public float SplinePosition;
    public TrackInfo TrackInfo;
    public float TrackPosition;
}
