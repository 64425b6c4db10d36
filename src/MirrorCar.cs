using UnityEngine;
using JsonFx.Json;

public class MirrorCar : BaseCar
{
	/// <summary>
	/// Set by ForceLateralOffset once the game has started; while true, Update blends the lateral
	/// offset toward m_targetLateralOffset.
	/// </summary>
	private bool m_updateLateralOffset = false;
	private float m_lastTargetOffset;
	float m_targetLateralOffset;
	public MirrorCar(CurvePosition p_evaluator) : base(p_evaluator)
	{
	}
	
	public MirrorCar(CurvePosition p_evaluator, CarData p_data) : base(p_evaluator, p_data)
	{
	}

	public CarLateralController LateralController
	{
		get {return m_lateralController;}
	}

	public override bool IsInSight 
	{
		get {return MirrorView.IsInSight;}
	}

	public MirrorCarTrackView MirrorView
	{
		get{return View as MirrorCarTrackView;}
	}


	protected override void OnActivation ()
	{
		base.OnActivation ();
		// Subscribes RegainControl to the end of a lateral impulse, which pairs with
		// ApplyLateralImpact setting m_lostControl.
		m_lateralController.OnImpulseFinish += RegainControl;
		m_engine.IsAccelerating = true;
	}

	protected override void Init()
	{
		base.Init();
		// Runs after base.Init so this enemy tolerance value replaces whatever the base set.
		m_curveTolerance = RRApplication.Instance.Configuration.EnemyCurveTolerance;
	}

	public override void InitializeEngine ()
	{
		base.InitializeEngine();
	}

	protected override CarEngine CreateEngine()
	{
		return new MirrorCarEngine(m_propertyManager.GetCarMaxSpeedKPH (),
		                                  m_propertyManager.GetCarZeroToMax (),
		                                  m_propertyManager.GetGearCurve (),
		                                  m_propertyManager.GetBrakingForce ());
	}

	protected override void OnSetView (ICarTrackView p_view)
	{
		base.OnSetView (p_view);
	}

	protected override void OnTireChanged (bool p_insideCurb, bool p_insideDirt)
	{
	}

	public override void Update ()
	{
		if (m_updateLateralOffset)
		{
			// The step is measured from the offset recorded when the target was set, not from the
			// current offset.
			var diff = m_targetLateralOffset - m_lastTargetOffset;
			if (Mathf.Abs (diff)>0.1f)
			{
				// The frame time as a fraction of the server frame interval, capped at 0.3; e.g.
				// 0.016 / 0.1 gives 0.16, so a diff of 2 moves the car 0.32 this frame.
				var percent = Mathf.Min (Time.deltaTime/HNetGameManager.Instance.ServerFrameDelta, 0.3f);
				base.ForceLateralOffset (LateralOffset + diff * percent);
			}
		}
	}

	public override void ApplyLateralImpact (float p_force, float p_forceSign = 0)
	{
		m_lostControl = true;
		base.ApplyLateralImpact (p_force, p_forceSign);
	}

	public override void ForceLateralOffset (float p_offset)
	{
		// Before the game starts the offset is applied at once; afterwards it is stored as a
		// target that Update approaches over later frames.
		if (!RRApplication.Instance.Game.HasGameStarted)
		{
			base.ForceLateralOffset (p_offset);
		}
		else
		{
			m_lastTargetOffset = LateralOffset;
			m_updateLateralOffset = true;
			m_targetLateralOffset = p_offset;
		}
	}

	protected override void RegainControl ()
	{
		base.RegainControl ();
	}

	public override float GetCarWidth ()
	{
		return View.Width;
	}
	
	protected override ICarPropertyManager CreatePropertyManager ()
	{
		return new MirrorCarPropertyManager();
	}

	public override void DoNitro ()
	{
		base.DoNitro ();
	}
}
