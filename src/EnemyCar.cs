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

	public float DesiredOffset
	{
		get { throw new NotImplementedException(); }
	}

	public bool IsTurning
	{
		get { throw new NotImplementedException(); }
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

	protected override void OnActivation()
	{
		throw new NotImplementedException();
	}

	public override void Update()
	{
		throw new NotImplementedException();
	}

	public void SetSteeringFactor(int p_factor)
	{
		throw new NotImplementedException();
	}

	public void CollidedWithPlayer()
	{
		throw new NotImplementedException();
	}

	public override float GetCarWidth()
	{
		return View.Width;
	}
}
