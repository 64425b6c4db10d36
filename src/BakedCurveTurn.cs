/*
 * Describes one turn as a 0..1 span of a curve with the sign of its curvature, plus optional
 * custom bounds shifted for anticipation; a custom bound left at -1 reads back as the plain turn
 * bound.
 */
using UnityEngine;

public class BakedCurveTurn
{
    private float m_customTurnStart = -1.0f;
    public float CustomTurnStart
    {
        get { return ((m_customTurnStart != -1.0f) ? m_customTurnStart : TurnStart);}
        set { m_customTurnStart = value; }
    }

    private float m_customTurnEnd = -1.0f;
    public float CustomTurnEnd
    {
        get { return ((m_customTurnEnd != -1.0f) ? m_customTurnEnd : TurnEnd); }
        set { m_customTurnEnd = value; }
    }

    /// <summary>
    /// The distance is never negative, so reversed custom bounds count as empty.
    /// </summary>
    public float TurnDistance
    {
        get { return Mathf.Max((CustomTurnEnd - CustomTurnStart), 0.0f); }
    }

    public float TurnStart { get; set; }

    public float TurnEnd { get; set; }

    public float Sign { get; set; }

    public override string ToString()
    {
        return string.Format("TurnStart: {0} TurnEnd: {1} Sign: {2} CustomTurnStart: {3} CustomTurnEnd: {4} TurnDistance {5}", TurnStart, TurnEnd, Sign, CustomTurnStart, CustomTurnEnd, TurnDistance);
    }
}
