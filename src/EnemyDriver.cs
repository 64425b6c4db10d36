using System;
using UnityEngine;

/// <summary>
/// AI of an enemy car: hovers over the track, blocks the player, passes the car in front, and
/// balances its speed over track distance and laps. Enabled once the car's collision delay ends.
/// </summary>
public class EnemyDriver : MonoBehaviour
{
	public enum State
	{
		Driving,
		Hovering,
		Blocking,
		Passing,
	}

	// Lateral offset of the two lanes the drivers use.
	private const float LANE_OFFSET = 2f;
	// Meters ahead within which the car in front makes the driver pass it.
	private const float PASSING_DISTANCE = 15f;
	// Meters behind within which the player is blocked.
	private const float BLOCKING_DISTANCE = 20f;

	private EnemyCar m_controller;
	private EnemyDriverData m_data;
	private State m_state = State.Driving;
	private float m_hoverTimer;
	private float m_hoverOffset;
	private int m_laneBlocks;

	public BaseCar CarInFront { get; set; }

	public State CurrentState
	{
		get { return m_state; }
	}

	/// <summary>   The lateral offset this driver aims for in its current state.   **/
	public float DesiredOffset { get; private set; }

	public void SetController(EnemyCar p_car)
	{
		m_controller = p_car;
		DesiredOffset = p_car.LateralOffset;
	}

	public void SetData(EnemyDriverData p_data)
	{
		m_data = p_data;
	}

	/// <summary>
	/// Track balance: a car far behind the player (the first, then the second distance) drives
	/// faster by the balance factor. Lap balance: in the balanced laps the car gets its lap factor.
	/// </summary>
	public float GetSpeedMultiplier()
	{
		float multiplier = 1f;
		if (m_data == null || m_controller == null)
			return multiplier;
		PlayerCar player = RRApplication.Instance.Game.PlayerCar;
		if (m_data.ActivateTrackBalance && player != null)
		{
			float behind = m_controller.Evaluator.DistanceInMeters(player.CurrentTravelled - m_controller.CurrentTravelled);
			if (m_data.TrackBalanceDistance2 > 0f && behind > m_data.TrackBalanceDistance2)
				multiplier += m_data.TrackBalanceBuffFactor2;
			else if (m_data.TrackBalanceDistance > 0f && behind > m_data.TrackBalanceDistance)
				multiplier += m_data.TrackBalanceBuffFactor;
		}
		if (m_data.ActivateLapBalance && m_controller.Evaluator.CurrentLap < m_data.BalancedLapCount)
			multiplier += m_data.LapBalanceBuffFactor;
		return multiplier;
	}

	/// <summary>   The next change of line while hovering comes in two to five seconds.   **/
	public void RecalculateHoverTimer()
	{
		m_hoverTimer = UnityEngine.Random.Range(2f, 5f);
	}

	/// <summary>
	/// Picks the state: passing the car just ahead in its lane, blocking the player just behind
	/// (a limited number of times), hovering from lane to lane, or driving on in its lane.
	/// </summary>
	private void Update()
	{
		if (m_controller == null || m_data == null)
			return;
		PlayerCar player = RRApplication.Instance.Game.PlayerCar;
		float ahead = CarInFront == null ? float.MaxValue : m_controller.Evaluator.DistanceInMeters(CarInFront.CurrentTravelled - m_controller.CurrentTravelled);
		float playerBehind = player == null ? float.MaxValue : m_controller.Evaluator.DistanceInMeters(m_controller.CurrentTravelled - player.CurrentTravelled);
		if (ahead > 0f && ahead < PASSING_DISTANCE && Mathf.Abs(CarInFront.LateralOffset - m_controller.LateralOffset) < LANE_OFFSET)
		{
			m_state = State.Passing;
			DesiredOffset = CarInFront.LateralOffset > 0f ? -LANE_OFFSET : LANE_OFFSET;
		}
		else if (m_data.TryToBlockPlayer && playerBehind > 0f && playerBehind < BLOCKING_DISTANCE && (m_state == State.Blocking || m_laneBlocks < m_data.NumberOfLaneBlocks))
		{
			if (m_state != State.Blocking)
				m_laneBlocks++;
			m_state = State.Blocking;
			DesiredOffset = player.LateralOffset;
		}
		else if (m_data.HoverOverTrack)
		{
			m_state = State.Hovering;
			m_hoverTimer -= TimeManager.deltaTime;
			if (m_hoverTimer <= 0f)
			{
				RecalculateHoverTimer();
				m_hoverOffset = UnityEngine.Random.Range(-LANE_OFFSET, LANE_OFFSET) * Mathf.Clamp01(Mathf.Abs(m_data.FactorWhenHovering));
			}
			DesiredOffset = m_hoverOffset;
		}
		else
		{
			// Driving on holds the line the car is on.
			m_state = State.Driving;
			DesiredOffset = m_controller.LateralOffset;
		}
	}
}
