using System;
using UnityEngine;

/// <summary>
/// Starting grid: where on the spline and at which lateral offset the car at a grid position starts.
/// </summary>
public class GridPositioningCalulator
{
    // Meters between two rows of the grid, and the lateral offset of its two columns.
    private const float ROW_DISTANCE = 8f;
    private const float COLUMN_OFFSET = 2f;

    private float m_finishLine;
    private float m_rowPercentage;

    /// <summary>   Reads the finish line and the baked track length of the race.   **/
    public void Initialize()
    {
        m_finishLine = RRApplication.Instance.RaceDataManager.Data.FinishLinePercentage;
        m_rowPercentage = ROW_DISTANCE / RRApplication.Instance.Spline.LastBakedCurve.CalculateLinearLength();
    }

    /// <summary>
    /// Grid position 1 is at the front, one row behind the finish line; two cars share a row.
    /// </summary>
    public float GetSplinePercentageForPosition(int p_position)
    {
        return GetSplinePercentageForPosition(p_position, 0f);
    }

    public float GetSplinePercentageForPosition(int p_position, float p_extraPercentage)
    {
        int row = (p_position + 1) / 2;
        return Mathf.Repeat(m_finishLine - row * m_rowPercentage + p_extraPercentage, 1f);
    }

    /// <summary>   Odd positions take the left column, even ones the right.   **/
    public float GetLateralOffsetForPosition(int p_position)
    {
        return p_position % 2 == 1 ? -COLUMN_OFFSET : COLUMN_OFFSET;
    }
}
