using System;
using UnityEngine;

/// <summary>
/// One tire of a car view; knows whether the tire is on curb or dirt.
/// </summary>
public class TireNotifier : MonoBehaviour
{
	// Half the road width: a tire further out than this from the middle is on the dirt.
	public const float ROAD_HALF_WIDTH = 4.5f;

	/// <summary>   Lateral offset of this tire from the middle of the road, set by the car's view.   **/
	public float Offset { get; set; }

	public bool IsAtDirt
	{
		get { return Mathf.Abs(Offset) > ROAD_HALF_WIDTH; }
	}
}
