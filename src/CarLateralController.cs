using System;
using UnityEngine;

/// <summary>
/// Lateral position of a car across the track. CurrentOffsetDelta holds only the current frame's
/// change; BaseCar clears it in LateUpdate.
/// </summary>
public class CarLateralController
{
	private float m_currentOffset;

	public Action OnImpulseFinish;

	// Half the road width, in meters from its middle.
	private const float MAX_OFFSET = 4f;
	// The tutorial keeps the car nearer the middle.
	private const float MINIMUM_MAX_OFFSET = 3f;
	// Seconds a lateral impulse lasts.
	private const float IMPULSE_DURATION = 0.5f;

	private float m_maxOffset = MAX_OFFSET;
	private float m_impulse;
	private float m_impulseTimer;

	public CarLateralController()
	{
	}

	public float CurrentOffset { get { return m_currentOffset; } }

	public float CurrentOffsetDelta { get; set; }

	public void SetCurrentOffset(float p_offset)
	{
		IncrementOffset(p_offset - m_currentOffset);
	}

	/// <summary>   Moves the car across the road, never past its edges.   **/
	public void IncrementOffset(float p_amount)
	{
		float offset = Mathf.Clamp(m_currentOffset + p_amount, -m_maxOffset, m_maxOffset);
		CurrentOffsetDelta += offset - m_currentOffset;
		m_currentOffset = offset;
	}

	/// <summary>   A push of p_force meters, spread over the impulse time.   **/
	public void ApplyForce(float p_force)
	{
		m_impulse = p_force;
		m_impulseTimer = IMPULSE_DURATION;
	}

	public void ForceMinimumMaxOffset()
	{
		m_maxOffset = MINIMUM_MAX_OFFSET;
		IncrementOffset(0f);
	}

	public void Update()
	{
		if (m_impulseTimer <= 0f)
			return;
		float step = Mathf.Min(TimeManager.deltaTime, m_impulseTimer);
		m_impulseTimer -= step;
		IncrementOffset(m_impulse * step / IMPULSE_DURATION);
		if (m_impulseTimer <= 0f)
			OnImpulseFinish.SafeCall();
	}
}
