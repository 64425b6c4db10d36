using System;

/// <summary>
/// Lateral position of a car across the track. CurrentOffsetDelta holds only the current frame's
/// change; BaseCar clears it in LateUpdate.
/// </summary>
public class CarLateralController
{
	private float m_currentOffset;

	public Action OnImpulseFinish;

	public CarLateralController()
	{
	}

	public float CurrentOffset { get { return m_currentOffset; } }

	public float CurrentOffsetDelta { get; set; }

	public void SetCurrentOffset(float p_offset)
	{
		throw new NotImplementedException();
	}

	public void IncrementOffset(float p_amount)
	{
		throw new NotImplementedException();
	}

	public void ApplyForce(float p_force)
	{
		throw new NotImplementedException();
	}

	public void ForceMinimumMaxOffset()
	{
		throw new NotImplementedException();
	}

	public void Update()
	{
		throw new NotImplementedException();
	}
}
