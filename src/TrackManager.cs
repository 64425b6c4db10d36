using System;
using UnityEngine;

/// <summary>
/// The visible road: its path nodes, the props placed on it and the offsets of this frame.
/// </summary>
public class TrackManager : MonoBehaviour
{
    // Distance the track moved this frame.
    public float ThisFrameOffset { get; private set; }
    // Percentage between the player car's curve position and the track's reference point.
    public float TrackPlayerOffset { get; private set; }
    public float TransitionOffsetLength { get; private set; }
    public float ZToStartColliding { get; private set; }
    public CurveSampler ReferenceSampler { get; private set; }

    public void ActivateProp(PropData p_prop, PropProperty p_property)
    {
        throw new NotImplementedException();
    }

    public float CalculateTrackPostionFromOffsetX(float p_offsetX, PropPosition p_position)
    {
        throw new NotImplementedException();
    }

    public void SetTransitionOffsetPercentage(float p_percentage)
    {
        throw new NotImplementedException();
    }

    public float GetPropModuleDistanceFromTrack()
    {
        throw new NotImplementedException();
    }

    public int GetPathNodeCount()
    {
        throw new NotImplementedException();
    }

    public Transform GetPathNodeTransform(int p_index)
    {
        throw new NotImplementedException();
    }

    public Transform GetLastPathNodeTransform()
    {
        throw new NotImplementedException();
    }
}
