/*
 * A serializable track description that holds only its number of lanes.
 */
using System;

[Serializable]
public class TrackInfo
{
    public int NumberOfLanes;
}
