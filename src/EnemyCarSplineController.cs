using UnityEngine;

/// <summary>
/// The spline car of an enemy: the object whose CurvePosition drives the enemy along the track.
/// </summary>
public class EnemyCarSplineController : MonoBehaviour
{
	private CurvePosition m_curvePosition;

	public float GetCarPercent()
	{
		if (m_curvePosition == null)
			m_curvePosition = GetComponent<CurvePosition>();
		return m_curvePosition.CurrentPercent;
	}
}
