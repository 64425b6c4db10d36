/*
 * Holds one race enemy's settings as serializable fields; they match SceneAIData's row fields,
 * except that the group colour, custom model and model range lists here are typed values, not
 * strings.
 */
using System;
using UnityEngine;

/// <summary>
/// One enemy of a race: speed range, acceleration, model choice, group, and driver behaviour.
/// </summary>
[Serializable]
public class SplineEnemyInfo
{
	public int CarId;
	public string GroupName;
	public Color GroupColor;
	public GameObject CustomModel;
	/// <summary>
	/// These two arrays have the types that SceneAIData.RealCustomModelRange and
	/// RealCustomModelRangeWeight return: trimmed names and integer weights.
	/// </summary>
	public string[] CustomModelRange;
	public int[] CustomModelRangeWeight;
	public float Speed;
	public float Speed2;
	public float Acceleration;
	public float HoverFactor;
	public float ObstructPassage;
	public bool AvoidFrontalCollision;
	public int NumberOfLaneOccupations;
	public int NumberOfNitros;
	public bool ActivateTrackBalance;
	public float TrackBalanceDistance;
	public float TrackBalanceDistance2;
	public float TrackBalanceBuffFactor;
	public float TrackBalanceBuffFactor2;
	public bool ActivateLapBalance;
	public int BalancedLapCount;
	public float LapBalanceBuffFactor;
}
