using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the baked track points (the minimap outline) with the LineRenderer on the same object.
/// </summary>
public class BakedTrackLineRenderer : MonoBehaviour
{
    private LineRenderer m_lineRenderer;

    public void SetPoints(List<Vector3> p_points)
    {
        if (m_lineRenderer == null)
            m_lineRenderer = GetComponent<LineRenderer>();
        if (m_lineRenderer == null)
            m_lineRenderer = gameObject.AddComponent<LineRenderer>();
        m_lineRenderer.SetVertexCount(p_points.Count);
        for (int i = 0; i < p_points.Count; i++)
            m_lineRenderer.SetPosition(i, p_points[i]);
    }
}
