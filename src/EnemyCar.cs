using System;
using UnityEngine;

/// <summary>
/// Computer-driven rival. Its EnemyDriver steers it; its property manager adds the driver's speed
/// multiplier and the rubber band bonus to the engine speed.
/// </summary>
public class EnemyCar : BaseCar
{
	public EnemyCar(CurvePosition p_evaluator) : base(p_evaluator)
	{
	}

	public EnemyCar(CurvePosition p_evaluator, CarData p_data) : base(p_evaluator, p_data)
	{
	}

	public int DebugId { get; set; }
	public EnemyDriverData DriverData { get; set; }
	public EnemyCarSplineController SplineController { get; set; }
	public bool ShouldSteer { get; set; }

	/// <summary>
	/// Top speed of the car data given in SetBaseData, before any change during the race.
	/// </summary>
	public float OrgMaxSpeedKPH { get; private set; }

	public EnemyCarTrackView EnemyView
	{
		get { return View as EnemyCarTrackView; }
	}

	public override bool IsInSight
	{
		get { return EnemyView.IsInSight; }
	}

	// Meters a second the car moves across the road when it steers at full factor.
	private const float STEERING_SPEED = 3f;
	// Seconds the car holds its line after bumping into the player.
	private const float COLLISION_STEERING_PAUSE = 1f;

	private int m_steeringFactor = 1;
	private float m_steeringPause;

	/// <summary>   The lateral offset the driver aims for.   **/
	public float DesiredOffset
	{
		get { return EnemyView.Driver.DesiredOffset; }
	}

	public bool IsTurning
	{
		get { return ShouldSteer && Mathf.Abs(DesiredOffset - LateralOffset) > 0.1f; }
	}

	protected override void Init()
	{
		base.Init();
		m_curveTolerance = RRApplication.Instance.Configuration.EnemyCurveTolerance;
	}

	public override void SetBaseData(CarData p_data)
	{
		base.SetBaseData(p_data);
		OrgMaxSpeedKPH = p_data.MaxSpeedInKPH;
	}

	protected override ICarPropertyManager CreatePropertyManager()
	{
		return new EnemyCarPropertyManager();
	}

	/// <summary>
	/// At the start the car accelerates; its collisions and driver wake up after its delay.
	/// </summary>
	protected override void OnActivation()
	{
		base.OnActivation();
		m_engine.IsAccelerating = true;
		EnemyView.ActivateCollisionsAfterDelay();
	}

	/// <summary>
	/// Drives on (it never stops accelerating during the race) and steers towards the driver's
	/// line; after the results it coasts on.
	/// </summary>
	public override void Update()
	{
		if (!IsActive)
			return;
		m_engine.IsAccelerating = true;
		if (m_steeringPause > 0f)
			m_steeringPause -= TimeManager.deltaTime;
		else if (IsTurning)
		{
			float step = STEERING_SPEED * m_steeringFactor * TimeManager.deltaTime;
			m_lateralController.IncrementOffset(Mathf.Clamp(DesiredOffset - LateralOffset, -step, step));
		}
		base.Update();
	}

	public void SetSteeringFactor(int p_factor)
	{
		m_steeringFactor = p_factor;
	}

	/// <summary>   A side hit from the player: the car holds its line for a moment.   **/
	public void CollidedWithPlayer()
	{
		m_steeringPause = COLLISION_STEERING_PAUSE;
	}

	public override float GetCarWidth()
	{
		return View.Width;
	}
}
