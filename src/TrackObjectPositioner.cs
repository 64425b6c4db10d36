/*
 * Places an object on the track by interpolating between two consecutive path nodes that bracket
 * its z. On enable it jumps to the last path node and selects the final node pair. Each
 * LateUpdate, until results show, it moves z back by m_lastOffset times a fixed factor. It then
 * slides the node pair to bracket the new z and lerps x and y between the two nodes. A z below 0
 * calls the overridable ObjectGoneOffscreen.
 */
using UnityEngine;

public class TrackObjectPositioner : MonoBehaviour
{
	protected float m_lastOffset;
    /// <summary>
    /// These defaults are replaced by StartNodeIndexes on enable.
    /// </summary>
    protected int m_node1index = 48;
    protected int m_node2index = 49;
    protected Transform m_node1Transform;
    protected Transform m_node2Transform;
    protected Transform m_transform;

    #region properties

    public float OffsetToPlayer
    {
        get
        {
			return m_lastOffset;
        }
    }

    #endregion

    protected virtual void OnEnable()
    {
        Setup();
    }

    protected virtual void Setup()
    {
        m_transform = transform;
        m_transform.position = RRApplication.Instance.Track.GetLastPathNodeTransform().position;
        StartNodeIndexes();
    }

    protected virtual void LateUpdate()
    {
		if(!RRApplication.Instance.Game.HasResultShown)
			SetPosition(m_lastOffset, true);
    }
    
    protected virtual void SetRotation(float p_offset)
    {
        float z = m_transform.position.z - p_offset * 9.240741f;
        Vector3 rotation = GetObjectRotation(z);
        m_transform.localEulerAngles = rotation;
    }

    private Vector3 GetObjectRotation(float p_z)
    {
        Vector3 rotation;

        // Fraction of the way from node 1 to node 2 along z; the nodes' euler angles are slerped
        // by it.
        float percentagePassed = (p_z - m_node1Transform.position.z) / (m_node2Transform.position.z - m_node1Transform.position.z);

        rotation = Vector3.Slerp(m_node1Transform.localEulerAngles, m_node2Transform.localEulerAngles, percentagePassed);

        return rotation;
    }

	protected virtual void SetPosition(float p_offset, bool p_shouldLerp = true)
	{
		float z = m_transform.position.z - p_offset * 9.240741f;
		Vector3 position = GetObjectPosition(z);
		position.z = z;
		m_transform.position = position;
	}
	
    internal Vector3 GetObjectPosition(float p_z)
    {
        // Returned unchanged when z is negative, so an object past the start lands at this far
        // point.
        Vector3 position = new Vector3(1000, 1000, 1000);

        if (CheckNodeConsistency(p_z))
        {
			// Nodes at z 100 and 120 with z 105 give 0.25, a quarter of the way between their
			// positions.
			float percentagePassed = (p_z - m_node1Transform.position.z) / (m_node2Transform.position.z - m_node1Transform.position.z);
			position = Vector3.Lerp(m_node1Transform.position, m_node2Transform.position, percentagePassed);
        }
        return position;
    }

    protected virtual void UpdateNodePositions()
    {
        m_node1Transform = RRApplication.Instance.Track.GetPathNodeTransform(m_node1index);
        m_node2Transform = RRApplication.Instance.Track.GetPathNodeTransform(m_node2index);
    }

    protected void StartNodeIndexes()
    {
        m_node2index = RRApplication.Instance.Track.GetPathNodeCount() - 1;
        m_node1index = m_node2index - 1;
        UpdateNodePositions();
    }

    protected void DecreaseNodeIndexes()
    {
        m_node1index--;
        m_node2index--;
        UpdateNodePositions();
    }

    protected void IncreaseNodeIndexes()
    {
        m_node1index++;
        m_node2index++;
        UpdateNodePositions();
    }

    protected virtual bool CheckNodeConsistency(float p_z)
    {
        if (p_z < 0f)
        {
            ObjectGoneOffscreen();
            return false;
        }

        CheckNodeConsistencyInternal(p_z);
		return true;
    }

	protected void CheckNodeConsistencyInternal(float p_z)
	{
		// Walks the pair backward while z is before node 1 and forward while z is past node 2,
		// going forward only while z is at most 250.
		while (p_z < m_node1Transform.position.z)
        {
            DecreaseNodeIndexes();
        }

        while (p_z > m_node2Transform.position.z && p_z <= 250f)
        {
            IncreaseNodeIndexes();
        }
	}
	
    protected virtual void ObjectGoneOffscreen()
    {
    }
}
