/*
 * Declares a setter that receives all track node positions as one list.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ITrackNodeSetter
{
    void SetAllNodePositions(List<Vector3> p_nodePositions);
}
