using System;
using System.Collections.Generic;

/// <summary>
/// Rubber band settings of a race: expected player positions at key race points, and the factors
/// that turn the player's position and average speed into enemy speed changes.
/// </summary>
[Serializable]
public class RubberBandingData
{
	public bool ActivatePositionRubberBand;
	public bool ActivateAverageSpeedRubberBand;
	public List<KeyRacePositionPoint> RubberBandPositions;
	public float BuffFactorByPosition;
	public float MinSpeedFactor;
	public float MaxSpeedFactor;
	public float MinEnemySpeedFactor;
	public float MinPlayerSpeedFactor;
	public float ReferenceSpeedFactor;
	public float ActualSpeedFactor;
}
