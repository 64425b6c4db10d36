using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The visible road: its path nodes, the props placed on it and the offsets of this frame.
/// </summary>
public class TrackManager : MonoBehaviour
{
    // The road in view runs from the player (z 0) to z VIEW_LENGTH, over NODE_COUNT path nodes.
    private const int NODE_COUNT = 28;
    private const float VIEW_LENGTH = 250f;
    // Meters of road per unit of frame offset (props move by offset times this).
    private const float OFFSET_UNIT = 9.240741f;
    // Props become solid once nearer than this.
    private const float COLLIDING_Z = 20f;
    // Road of the lane transition texture, in meters.
    private const float TRANSITION_LENGTH = 50f;
    // Props stand this far from the middle of the road before their lane offset.
    private const float PROP_MODULE_DISTANCE = 0f;

    private readonly List<Transform> m_pathNodes = new List<Transform>();
    private float m_lastPlayerTravelled;

    // Distance the track moved this frame.
    public float ThisFrameOffset { get; private set; }
    // Percentage between the player car's curve position and the track's reference point.
    public float TrackPlayerOffset { get; private set; }
    public float TransitionOffsetLength { get { return TRANSITION_LENGTH; } }
    public float ZToStartColliding { get { return COLLIDING_Z; } }
    public CurveSampler ReferenceSampler { get; private set; }
    // Where in the view the lane transition texture starts, 0 to 1.
    public float TransitionOffsetPercentage { get; private set; }

    private void Awake()
    {
        ReferenceSampler = new CurveSampler();
        for (int i = 0; i < NODE_COUNT; i++)
        {
            Transform node = new GameObject(string.Format("node{0:00}", i)).transform;
            node.SetParent(transform, false);
            node.localPosition = new Vector3(0f, 0f, i * VIEW_LENGTH / (NODE_COUNT - 1));
            m_pathNodes.Add(node);
        }
    }

    /// <summary>
    /// Spawns the prop's prefab where it lies on the road in view (its TrackPercentage of the view),
    /// on its side of the road; its mover scrolls it towards the player. A collect-once prop picked up on an
    /// earlier lap (ShouldSpawn cleared by its mover) is not spawned again.
    /// </summary>
    public void ActivateProp(PropData p_prop, PropProperty p_property)
    {
        if (!p_prop.ShouldSpawn)
            return;
        GameObject prop = ObjectPool.Spawn(p_prop.Prefab, transform.position + new Vector3(0f, 0f, p_prop.TrackPercentage * VIEW_LENGTH), Quaternion.identity);
        prop.transform.SetParent(transform, true);
        PropAutoMover mover = prop.GetComponent<PropAutoMover>();
        if (mover != null)
        {
            mover.ReactivateProp(p_prop, p_property);
            mover.SetOffsetX(p_prop.Position, p_prop.TrackOffset);
        }
    }

    /// <summary>   The track offset of a prop at lateral position p_offsetX, in lane units of its side.   **/
    public float CalculateTrackPostionFromOffsetX(float p_offsetX, PropPosition p_position)
    {
        float offset = (Mathf.Abs(p_offsetX) - PROP_MODULE_DISTANCE) / 1.527f;
        return p_position == PropPosition.Center ? 0f : offset;
    }

    public void SetTransitionOffsetPercentage(float p_percentage)
    {
        TransitionOffsetPercentage = p_percentage;
    }

    public float GetPropModuleDistanceFromTrack()
    {
        return PROP_MODULE_DISTANCE;
    }

    public int GetPathNodeCount()
    {
        return m_pathNodes.Count;
    }

    public Transform GetPathNodeTransform(int p_index)
    {
        return m_pathNodes[Mathf.Clamp(p_index, 0, m_pathNodes.Count - 1)];
    }

    public Transform GetLastPathNodeTransform()
    {
        return m_pathNodes[m_pathNodes.Count - 1];
    }

    /// <summary>
    /// Follows the player: the road scrolls by the distance the player drove, bends with the
    /// curve ahead, shows the enemy cars within view and streams the race's props into it.
    /// </summary>
    private void Update()
    {
        GameManager game = RRApplication.Instance.Game;
        BakedCurve curve = RRApplication.Instance.Spline.LastBakedCurve;
        if (game.PlayerCar == null || curve == null)
            return;
        float length = curve.CalculateLinearLength();
        float travelled = game.PlayerCar.Evaluator.TravelledPercentage;
        ThisFrameOffset = (travelled - m_lastPlayerTravelled) * length / OFFSET_UNIT;
        m_lastPlayerTravelled = travelled;
        float playerPercent = game.PlayerCar.Evaluator.CurrentPercent;
        float x = 0f;
        float heading = 0f;
        for (int i = 1; i < m_pathNodes.Count; i++)
        {
            float step = VIEW_LENGTH / (m_pathNodes.Count - 1);
            heading += curve.GetCurvatureAt(playerPercent + i * step / length);
            x += Mathf.Sin(heading * Mathf.Deg2Rad) * step;
            m_pathNodes[i].localPosition = new Vector3(x, 0f, i * step);
        }
        float viewPercentage = VIEW_LENGTH / length;
        RRApplication.Instance.EnemyCars.GetCarsInSight(playerPercent, viewPercentage);
        // Endless percentages keep growing from lap to lap.
        if (StaticData.RaceType == RaceType.Endless)
            RRApplication.Instance.RaceDataManager.HandleTrackPositionChange(travelled, travelled + viewPercentage);
        else
            RRApplication.Instance.RaceDataManager.HandleTrackPositionChange(playerPercent, Mathf.Repeat(playerPercent + viewPercentage, 1f));
    }
}
