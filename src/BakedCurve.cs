/*
 * Holds a sampled curve as an ordered list of points and answers queries by a fraction of the
 * curve from 0 to 1: position, tangent, curvature and slope are blended between the two
 * neighbouring samples, and turns are found where the signed curvature stays at or above a
 * tolerance. SetPoints must run before any query. It fills the position list, clears the cached
 * length and turns, and derives the per-point spacing that GetInterpolationIndices and the blend
 * factor share. The closed flag decides whether the last sample links back to the first. Length
 * and turn lists stay cached until the next SetPoints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BakedCurve
{
    /// <summary>
    /// This constructor leaves the curve closed, since the flag defaults to true.
    /// </summary>
    public BakedCurve(List<BakedCurvePoint> p_bakedPoints)
    {
        SetPoints(p_bakedPoints);
    }

    public BakedCurve(List<BakedCurvePoint> p_bakedPoints, bool isCircle)
    {
        // The flag has to be set before SetPoints, which reads it to choose the point spacing.
        _isCircle = isCircle;
        SetPoints(p_bakedPoints);
    }
    public List<BakedCurvePoint> Points { get; private set; }
    public List<Vector3> PointPositions { get; private set; }

    private bool _isCircle = true;
    
    /// <summary>
    /// This is the fraction of the curve between neighbouring samples; its inverse turns an offset
    /// within a segment into a 0..1 blend factor.
    /// </summary>
    private float m_pointToPointRatio;
    private float m_inversePointToPointRatio;

    private float m_cachedLinearLen;

    private List<BakedCurveTurn> m_cachedTurns;
    private float m_cachedTurnTolerance;

    public void SetPoints(List<BakedCurvePoint> p_bakedPoints)
    {
        Points = p_bakedPoints;
        m_cachedLinearLen = 0.0f;
        m_cachedTurns = null;

        PointPositions = new List<Vector3>(p_bakedPoints.Count);
        for (int i = 0; i < p_bakedPoints.Count; i++)
        {
            PointPositions.Add(p_bakedPoints[i].Point);
        }

		// A closed curve spreads 0..1 over Count - 1 gaps and an open one over Count, so 5 points
		// give 0.25 or 0.2 per step.
		if (_isCircle) {
			m_pointToPointRatio = 1.0f / (Points.Count - 1);
		} else {
			m_pointToPointRatio = 1.0f / Points.Count;
		}
 
        m_inversePointToPointRatio = 1.0f / m_pointToPointRatio;
    }
    
    public float CalculateLinearLength()
    {
        // Zero marks the cache as empty, so a curve whose length really is zero is walked again on
        // every call.
        if (m_cachedLinearLen > 0.0f)
        {
            return m_cachedLinearLen;
        }

        float linearLength = 0.0f;
        for (int i = 0; i < Points.Count; i++)
        {
            // Each sample adds the distance to the next one; the last sample adds the closing
            // segment back to the first only on a closed curve.
            if (i < Points.Count - 1)
            {
                linearLength += Vector3.Distance(Points[i].Point, Points[i + 1].Point);
            }
            else if (_isCircle)
            {
                linearLength += Vector3.Distance(Points[i].Point, Points[0].Point);
            }
        }
        m_cachedLinearLen = linearLength;
        return linearLength;
    }

    public List<BakedCurveTurn> CalculateTurns(float p_tolerance)
    {
        // The cache is reused only for exactly the same tolerance; any other value rebuilds it and
        // replaces the previous list.
        if (m_cachedTurns != null && m_cachedTurnTolerance == p_tolerance)
        {
            return m_cachedTurns;
        }

        m_cachedTurns = new List<BakedCurveTurn>();
        m_cachedTurnTolerance = p_tolerance;

        BakedCurveTurn cTurn = null;
        for (int i = 0; i < Points.Count; i++)
        {
            // Turn positions use i / Count whatever the closed flag is, so curve values 0, 2, 3, 0
            // with tolerance 1 give one turn from 0.25 to 0.75.
            float t = i/(float) Points.Count;
            BakedCurvePoint bakedPt = Points[i];

            if (cTurn == null)
                if (Mathf.Abs(bakedPt.CurveValue) >= p_tolerance)
                {
                    cTurn = new BakedCurveTurn();
                    cTurn.TurnStart = t;
                    cTurn.Sign = Mathf.Sign(bakedPt.CurveValue);
                }
                else
                    continue;
            else
            {
                if (Mathf.Abs(bakedPt.CurveValue) < p_tolerance)
                {
                    cTurn.TurnEnd = t;
                    m_cachedTurns.Add(cTurn);
                    cTurn = null;
                    continue;
                }

                // Crossing zero without dropping under the tolerance ends the current turn and
                // starts one of the opposite sign at the same t, so the two turns touch.
                if (Mathf.Sign(bakedPt.CurveValue) != cTurn.Sign)
                {
                    cTurn.TurnEnd = t;
                    m_cachedTurns.Add(cTurn);
                    cTurn = new BakedCurveTurn();
                    cTurn.TurnStart = t;
                    cTurn.Sign = Mathf.Sign(bakedPt.CurveValue);
                    continue;
                }
            }
        }

        // A turn still open at the last sample runs to the end of the curve.
        if (cTurn != null)
        {
            cTurn.TurnEnd = 1.0f;
            m_cachedTurns.Add(cTurn);
        }

        ClampTurnAnticipation(m_cachedTurns);
        
        return m_cachedTurns;
    }

    public List<BakedCurveTurn> CalculateTurnsWithAnticipation(float p_tolerance, float p_startAnticipation, float p_endAnticipation)
    {
        // For example, a turn from 0.25 to 0.75 with start anticipation 0.05 and end anticipation
        // 0.02 gets custom bounds 0.20 to 0.73 before the clamp against its predecessor.
        List<BakedCurveTurn> turns = new List<BakedCurveTurn>(CalculateTurns(p_tolerance));
        for (int i = 0; i < turns.Count; i++)
        {
            BakedCurveTurn bTurn = turns[i];
            // These writes alter the cached turn objects; the later removal works on a copy of the
            // list.
            bTurn.CustomTurnStart = bTurn.TurnStart - p_startAnticipation;
            bTurn.CustomTurnEnd = bTurn.TurnEnd - p_endAnticipation;
        }

        ClampTurnAnticipation(turns);

        RemoveZeroLengthTurns(turns);

        return turns;
    }

    public List<BakedCurveTurn> CalculateTurnsWithLength(float p_tolerance, float p_startAnticipation, float p_length)
    {
        List<BakedCurveTurn> turns = new List<BakedCurveTurn>(CalculateTurns(p_tolerance));
        for (int i = 0; i < turns.Count; i++)
        {
            BakedCurveTurn bTurn = turns[i];
            bTurn.CustomTurnStart = bTurn.TurnStart - p_startAnticipation;
            // The end sits a fixed length after the shifted start and is not clamped against
            // earlier turns, so a length of zero or less drops every turn.
            bTurn.CustomTurnEnd = bTurn.CustomTurnStart + p_length;
        }

        RemoveZeroLengthTurns(turns);
        
        return turns;
    }

    private void RemoveZeroLengthTurns(List<BakedCurveTurn> p_turns)
    {
        // The loop walks backwards so RemoveAt does not shift entries not yet checked;
        // TurnDistance is floored at 0, so turns whose custom end precedes their start are removed
        // too.
        for (int i = p_turns.Count - 1; i > -1; i--)
        {
            BakedCurveTurn turn = p_turns[i];

            if (turn.TurnDistance <= 0.0f)
            {
                p_turns.RemoveAt(i);
            }
        }
    }

    private void ClampTurnAnticipation(IList<BakedCurveTurn> p_turns)
    {
        for (int i = 0; i < p_turns.Count; i++)
        {
            BakedCurveTurn curTurn = p_turns[i];
            BakedCurveTurn prevTurn = ListUtils.GetPrevious(i, p_turns);

            // A turn whose custom start falls inside the previous turn is pushed to that turn's
            // end; the first turn has none (ListUtils.GetPrevious does not wrap).
            if (i > 0 && PercentageUtils.IsInBetween(curTurn.CustomTurnStart, prevTurn.TurnStart, prevTurn.TurnEnd))
            {
                curTurn.CustomTurnStart = prevTurn.TurnEnd;
            }
        }
    }

    public Vector3 GetPositionAt(float p_percent)
    {
        return Interpolate(Points, p_percent, false);
    }

    public Vector3 GetTangentAt(float p_percent)
    {
        return Interpolate(Points, p_percent, true);
    }

    public float GetCurvatureAt(float p_percent)
    {
        return InterpolateCurvature(Points, p_percent);
    }

    public float GetSlopeAt(float p_percent)
    {
        return InterpolateSlope(Points, p_percent);
    }

    private float InterpolateSlope(List<BakedCurvePoint> p_targetList, float p_ratio)
    {
        p_ratio = NormalizeRatio(p_ratio);
        int fromIdx, toIdx;
        GetInterpolationIndices(p_ratio, out fromIdx, out toIdx);
        float fromValue = p_targetList[fromIdx].VerticalCurveValue;
        float toValue = p_targetList[toIdx].VerticalCurveValue;
        // The blend factor is the offset past the from sample in units of spacing; on an open
        // curve of 5 points, 0.5 gives indices 2 and 3 and t = (0.5 - 0.4) * 5 = 0.5.
        float t = (p_ratio - (fromIdx * m_pointToPointRatio)) * m_inversePointToPointRatio;
        return Mathf.Lerp(fromValue, toValue, t);
    }

    private float InterpolateCurvature(List<BakedCurvePoint> p_targetList, float p_ratio)
    {
        p_ratio = NormalizeRatio(p_ratio);
        int fromIdx, toIdx;
        GetInterpolationIndices(p_ratio, out fromIdx, out toIdx);
        // LerpAngle treats the curvature values as degrees and blends along the shorter way round
        // 360.
        return Mathf.LerpAngle(p_targetList[fromIdx].CurveValue, p_targetList[toIdx].CurveValue, (p_ratio - (fromIdx * m_pointToPointRatio)) * m_inversePointToPointRatio);
    }

    private Vector3 Interpolate(List<BakedCurvePoint> p_targetList, float p_ratio, bool p_tangent)
    {
        p_ratio = NormalizeRatio(p_ratio);
        //get the points associated with the ratio
        int fromIdx, toIdx;
        GetInterpolationIndices(p_ratio, out fromIdx, out toIdx);

        if (p_tangent)
        {
            return Vector3.Slerp(p_targetList[fromIdx].TangentDirection, p_targetList[toIdx].TangentDirection, (p_ratio - (fromIdx * m_pointToPointRatio)) * m_inversePointToPointRatio); 
        }

        return Vector3.Slerp(p_targetList[fromIdx].Point, p_targetList[toIdx].Point, (p_ratio - (fromIdx * m_pointToPointRatio)) * m_inversePointToPointRatio);
    }

    private void GetInterpolationIndices(float p_ratio, out int p_fromIdx, out int p_toIdx)
    {
        if (_isCircle)
        {
            // On a closed curve the neighbour past the last sample wraps to index 0; on an open
            // one it is held at the last sample.
            float checkPt = (NormalizeRatio(p_ratio) * (Points.Count - 1));
            p_fromIdx = Mathf.FloorToInt(checkPt);
            p_toIdx = Mathf.CeilToInt(checkPt);
            if (p_toIdx >= Points.Count)
                p_toIdx = 0;
        }
        else
        {
            float checkPt = NormalizeRatio(p_ratio) * Points.Count;
            p_fromIdx = Mathf.FloorToInt(checkPt);
            p_toIdx = Mathf.CeilToInt(checkPt);
            if (p_toIdx >= Points.Count)
                p_toIdx = Points.Count - 1;
        }
    }

    private float NormalizeRatio(float p_ratio)
    {
        // Only the fractional part is kept, so 1.25 becomes 0.25, -0.25 becomes 0.75 and 1.0
        // becomes 0, the start of the curve.
        float wrapped = p_ratio - Mathf.FloorToInt(p_ratio);
        if (wrapped < 0)
            wrapped = 1 - Mathf.Abs(wrapped);

        return wrapped;
    }
}
