using UnityEngine;

/// <summary>
/// Driver behaviour of one enemy, built per car from its SplineEnemyInfo.
/// </summary>
public class EnemyDriverData : ScriptableObject
{
	public bool HoverOverTrack;
	public float FactorWhenHovering;
	public bool TryToBlockPlayer;
	public float FactorWhenBlocking;
	public int NumberOfLaneBlocks;
	public bool AvoidCollisionWhenPassing;
	public int NumberOfNitros;
	public bool ActivateTrackBalance;
	public float TrackBalanceBuffFactor;
	public float TrackBalanceBuffFactor2;
	public float TrackBalanceDistance;
	public float TrackBalanceDistance2;
	public bool ActivateLapBalance;
	public int BalancedLapCount;
	public float LapBalanceBuffFactor;
}
