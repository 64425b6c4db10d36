/*
 * Holds one race car's driving logic apart from its scene view, and routes each frame's updates
 * and collisions into an engine, a lateral controller, a lap timer, a track curve position and a
 * property manager. A car is built in order: the constructor runs Init, which creates the helpers
 * and subscribes to the results screen, and SetBaseData replaces the property manager. Assigning
 * View then wires the view back to this car, InitializeEngine builds the engine from property
 * manager values, and setting IsActive to true starts lap timing and event listening. Each frame
 * Update handles nitro, engine, position swaps and drift timing, and LateUpdate clears the lateral
 * delta. Collision callbacks classify a contact once, record the kind in _collisionMap, reapply it
 * while contact stays and drop it on exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseCar : IComparable<BaseCar>
{
	public Action<int> OnLapChange;
	public Action<int> OnPositionChange;

	/// <summary>
	/// These codes are the values stored in _collisionMap. TreatCollisionStay acts on front, left
	/// and right, while back and unknown get no per-frame handling.
	/// </summary>
	protected const int _leftCollision = 0;
	protected const int _rightCollision = 1;
	protected const int _frontCollision = 2;
	protected const int _backCollision = 3;
	protected const int _unknownCollision = 4;
	
	/// <summary>
	/// Seconds of the current frontal contact, used as the exponent of the debuff factor.
	/// DoFrontCollision resets it to 0 and each ApplyFrontCollisionDebuff call adds a frame's time.
	/// </summary>
	protected float _frontalCollisionDuration;
	/// <summary>
	/// One entry per colliding car or prop car, written on enter or on a first stay and removed in
	/// TreatCollisionExit.
	/// </summary>
	protected Dictionary<Collidable, int> _collisionMap = new Dictionary<Collidable, int>();
	protected CarLateralController m_lateralController;
	protected LapTimeCounter m_lapTimeCounter;
	protected ICarTrackView m_trackView;
	protected CurvePosition m_curvePosition;
	protected CarFeedback m_carFeedback;
	protected CarEngine m_engine;
	protected CarData m_data;
	/// <summary>
	/// Counts down from GetNitroDuration in UpdateNitro; nitro ends once it reaches 0 or less.
	/// </summary>
	protected float m_nitroTimer;
	protected float m_lastNitroDuration;
	private bool m_isActive;
	protected bool m_lostControl;
	/// <summary>
	/// Starts true; HandleGameFinish clears it so IsAccelerating reports false whatever the engine
	/// does.
	/// </summary>
	protected bool m_accelOverride = true;
	protected float m_lastLateralImpactSign;
	protected float m_curveTolerance;
	protected float m_driftTimer;
	protected bool m_driftTimerRunning;
	protected bool m_isDriftingFromTimer;
	protected bool m_isDriftingFromHardTurn;
	protected ICarPropertyManager m_propertyManager;
	protected int m_racePosition;
	/// <summary>
	/// Set on every collision enter and cleared on any exit. While it is false, Update keeps
	/// recording the last world position and lateral offset.
	/// </summary>
	protected bool m_isColliding;

	public Action<int> OnNitro;
	public Action<int> OnNitroEnd;
	public Action OnNitroFail;
	public string UserID;
	public bool HasHidingBuff;

	public int RacePosition
	{
		get { return m_racePosition; }
		set { m_racePosition = value; }
	}

	public virtual bool IsInSight
	{
		get { return true; }
	}

	public float DriftSpeedTolerance { get; set; }
	public float DriftTimeCurveTolerance { get; set; }
	public float DriftTimeStraightTolerance { get; set; }
	/// <summary>
	/// Update compares the drift timer against this value; subclasses may return another tolerance,
	/// for example the straight one.
	/// </summary>
	public virtual float DriftTimeTolerance
	{
		get { return DriftTimeCurveTolerance; }
	}

	public bool IsDrifting
	{
		get { return m_isDriftingFromTimer || m_isDriftingFromHardTurn || m_lostControl; }
	}

	public bool IsColliding
	{
		get
		{
			return m_isColliding;
		}
	}

	public bool LostControl
	{
		get { return m_lostControl; }
	}

	/// <summary>
	/// Needs the engine unless m_accelOverride is false, in which case it returns false without
	/// touching the engine.
	/// </summary>
	public bool IsAccelerating { get { return m_accelOverride ? m_engine.IsAccelerating : false; } }
	public CurvePosition Evaluator { get { return m_curvePosition; } }
	public LapTimeCounter LapTimes { get { return m_lapTimeCounter; } }
	public float LateralOffset { get { return m_lateralController.CurrentOffset; } }
	public float LateralOffsetDelta { get { return m_lateralController.CurrentOffsetDelta; } }

	public virtual float CurrentTravelled
	{
		get { return m_curvePosition.TravelledPercentage; }
	}

	public CarEngine CarEngine
	{
		get { return m_engine; }
	}

	/// <summary>
	/// The setter also switches the view's nitro effect, so View must be assigned before nitro is
	/// toggled.
	/// </summary>
	public bool IsNitroOn
	{
		get { return m_engine.IsNitroOn; }
		set 
		{ 
			m_engine.IsNitroOn = value;
			View.SetNitroOn(value);
		}
	}

	public bool IsSuperNitroOn
	{
		get;
		protected set;
	}

	public virtual bool IsPlayer
	{
		get { return false; }
	}

	public Vector3 CollisionLastWorldPosition { get; private set; }
	public float CollisionLastLateralOffset { get; private set; }
	public float ZeroToMaxInSeconds { get { return m_propertyManager.GetCarZeroToMax(); } }
	/// <summary>
	/// These speed values read 0 until both the property manager and the engine exist, for example
	/// before InitializeEngine runs.
	/// </summary>
	public float CurrentSpeed { get { return m_propertyManager == null || m_engine == null ? 0f : m_propertyManager.GetCurrentSpeed(m_engine); } }
	public float CurrentSpeedKPH { get { return m_propertyManager == null || m_engine == null ? 0f : m_propertyManager.GetCurrentSpeedKPH(m_engine); } }
	public float NormalizedSpeed { get { return m_propertyManager == null || m_engine == null ? 0f : m_propertyManager.GetNormalizedSpeed(m_engine); } }
	public float CurrentSpeedKPHMasked { get { return m_propertyManager == null || m_engine == null ? 0f : m_propertyManager.GetCurrentSpeedKPHMasked(m_engine); } }
	public float MaxSpeedKPH { get { return m_propertyManager == null || m_engine == null ? 0f : m_propertyManager.GetCarMaxSpeedKPH(); } }
	public float MaxSpeed { get { return m_propertyManager == null || m_engine == null ? 0f : m_propertyManager.GetCarMaxSpeed(); } }
	public float MaxTurningStrength { get { return m_propertyManager == null || m_engine == null ? 0f : m_propertyManager.GetMaxTurningStrength(); } }
	/// <summary>
	/// True only while the view has an invincibility buff that reports itself effective.
	/// </summary>
	public bool IsInvincible { get { return m_trackView != null && m_trackView.InvincibleBuff != null && m_trackView.InvincibleBuff.Effective; } }

	/// <summary>
	/// Creates the manager through CreatePropertyManager if none is held yet; otherwise returns the
	/// current one.
	/// </summary>
	public ICarPropertyManager PropertyManager
	{
		get 
		{ 
			if (m_propertyManager == null) { m_propertyManager = CreatePropertyManager(); }
			return m_propertyManager; 
		}
	}

	public virtual ICarTrackView View
	{
		get
		{
			return m_trackView;
		}
		set
		{
			m_trackView = value;
			OnSetView(m_trackView);
		}
	}

	/// <summary>
	/// Each assignment of true runs OnActivation again, including its event subscriptions;
	/// assigning false only clears the flag.
	/// </summary>
	public bool IsActive
	{
		set
		{
			m_isActive = value;
			if (m_isActive) { OnActivation(); }
		}

		get
		{
			return m_isActive;
		}
	}

//--------------------------------------------------------------

	public BaseCar(CurvePosition p_evaluator)
	{
		m_curvePosition = p_evaluator;
		Init();
	}

	/// <summary>
	/// Init runs first, then SetBaseData replaces the manager Init created with one from
	/// CreatePropertyManager that holds p_data.
	/// </summary>
	public BaseCar(CurvePosition p_evaluator, CarData p_data)
	{
		m_curvePosition = p_evaluator;
		Init();
		SetBaseData(p_data);
	}

	/// <summary>
	/// Because the constructors call this virtual method, an override runs before a derived class's
	/// constructor body.
	/// </summary>
	protected virtual void Init()
	{
		m_lateralController = new CarLateralController();
		m_lapTimeCounter = new LapTimeCounter();
		// Built directly rather than through CreatePropertyManager, so subclasses get their own
		// manager only once SetBaseData or the lazy getter runs.
		m_propertyManager = new BaseCarPropertyManager();
		if (m_curvePosition != null) { m_curvePosition.ReferenceCar = this; }
		m_curveTolerance = RRApplication.Instance.Configuration.CurveTolerance;
		DriftSpeedTolerance = RRApplication.Instance.Configuration.DriftSpeedToleranceKPH;
		RRApplication.Instance.Game.onResultsShown += HandleGameFinish;
	}

	/// <summary>
	/// Runs when results are shown: stops activity and acceleration reporting, disables the view
	/// component and the curve evaluator.
	/// </summary>
	void HandleGameFinish()
	{
		IsActive = false;
		m_accelOverride = false;
		(View as MonoBehaviour).enabled = false;
		Evaluator.enabled = false;
	}
	
	/// <summary>
	/// Needs View set first; the brake light starts on.
	/// </summary>
	public virtual void InitializeModel(GameObject p_modelPrefab)
	{
		View.InitializeModel(p_modelPrefab);
		View.SetBrakeLightOn(true);
	}

	/// <summary>
	/// Only a MonoBehaviour view gets a CarFeedback lookup in its children and a link back to this
	/// car as its controller.
	/// </summary>
	protected virtual void OnSetView(ICarTrackView p_view)
	{
		if (p_view is MonoBehaviour)
		{
			m_carFeedback = (p_view as MonoBehaviour).GetComponentInChildren<CarFeedback>();
			p_view.Controller = this;
		}
	}

	public void SetTutorialMaxOffset()
	{
		m_lateralController.ForceMinimumMaxOffset();		
	}

	public virtual void SetBaseData(CarData p_data)
	{
		m_propertyManager = CreatePropertyManager();
		m_propertyManager.BaseCarData = p_data;
	}

	/// <summary>
	/// Applies to whichever manager is current, so calling it before SetBaseData sets the model on
	/// a manager that will later be replaced.
	/// </summary>
	public virtual void SetCarModel(CarModel p_carModel)
	{
		m_propertyManager.SetCarModel(this, p_carModel);
	}

	/// <summary>
	/// The engine copies top speed, acceleration time, gear curve and braking force from the
	/// current manager, so base data and model must be set first. Calling it again replaces the
	/// engine.
	/// </summary>
	public virtual void InitializeEngine()
	{
		m_engine = CreateEngine();
		m_engine.SetController(this);
	}

	protected virtual CarEngine CreateEngine()
	{
		return new CarEngine(
			m_propertyManager.GetCarMaxSpeedKPH(),
			m_propertyManager.GetCarZeroToMax(),
			m_propertyManager.GetGearCurve(),
			m_propertyManager.GetBrakingForce()
		);
	}

	/// <summary>
	/// Requires View and its TireListener to exist, since tire events are subscribed here.
	/// </summary>
	protected virtual void OnActivation()
	{
		m_lapTimeCounter.StartTimer();
		m_curvePosition.onLapChange += HandleLapChange;
		InitNotifierListeners();
	}

	public void InitNotifierListeners()
	{
		View.TireListener.onTireChanged += OnTireChanged;
	}

	/// <summary>
	/// Lap time is recorded only up to the race's lap count; with 3 laps, a change to lap 4 skips
	/// LapTimer but still raises OnLapChange(4).
	/// </summary>
	protected virtual void HandleLapChange(int p_newLap)
	{
		if (p_newLap <= RRApplication.Instance.Game.TotalLaps)
		{
			m_lapTimeCounter.LapTimer();
		}
		OnLapChange.SafeCall(p_newLap);
	}

	/// <summary>
	/// Dirt engages the reverse engine's acceleration; leaving dirt turns it off and refreshes the
	/// gears.
	/// </summary>
	protected virtual void OnTireChanged(bool p_insideCurb, bool p_insideDirt)
	{
		if (p_insideDirt)
		{
			m_engine.ReverseEngine.IsAccelerating = true;
		}
		else
		{
			m_engine.ReverseEngine.IsAccelerating = false;
			m_engine.RefreshGears();
		}
	}

	public virtual void Update()
	{
		// Nitro state is updated before UpdateEngine, so the engine sees a nitro ending in the
		// same frame.
		if (IsNitroOn) { UpdateNitro(); }
		m_lateralController.Update();
		m_engine.UpdateEngine();
		if (m_carFeedback != null) { m_carFeedback.Speed = m_engine.CurrentSpeed; }
		View.SetBrakeLightOn(m_engine.IsBrakeLightOn);

		//Update last lateral offset if not in AABB
		if (!m_isColliding)
		{
			CollisionLastWorldPosition = View.CarTransform.position;
			CollisionLastLateralOffset = m_lateralController.CurrentOffset;
		}

		VerifyTrackPosition();

		// Drift timing runs only when the configuration enables it. With a 0.5 s tolerance and 0.2
		// s frames, the third frame reaches 0.6 and sets drifting; stopping the timer resets both
		// values.
		if (RRApplication.Instance.Configuration.DriftOnTolerance)
		{
			if (m_driftTimerRunning)
			{
				m_driftTimer += TimeManager.deltaTime;
				if (m_driftTimer >= DriftTimeTolerance)
				{
					m_isDriftingFromTimer = true;
				}
			}
			else
			{
				m_isDriftingFromTimer = false;
				m_driftTimer = 0f;
			}
		}
	}

	/// <summary>
	/// Clearing the delta here makes LateralOffsetDelta cover only one frame's changes.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (m_lateralController != null)
		{
			m_lateralController.CurrentOffsetDelta = 0f;
		}
	}

	/// <summary>
	/// Compares only with the car one place ahead. If this car is 3rd at 0.42 travelled and the 2nd
	/// car is at 0.40, the two are swapped. Nothing happens before the race starts or while
	/// RacePosition is 0.
	/// </summary>
	protected virtual void VerifyTrackPosition()
	{
		if (!RRApplication.Instance.Game.HasGameStarted || RacePosition == 0) { return; }

		BaseCar other = RRApplication.Instance.Game.GetCarAtPosition(RacePosition - 1);
		if (other != null && other.RacePosition < RacePosition && CurrentTravelled > other.CurrentTravelled)
		{
			RRApplication.Instance.Game.SwitchCarPosition(this, other);
		}
	}

	protected virtual bool CanUseNitro()
	{
		return m_propertyManager.RemainingNitroUses > 0 && RRApplication.Instance.Game.HasGameStarted;
	}

	/// <summary>
	/// Ignored while nitro is already on. Otherwise a use is consumed, for example 2 becomes 1 and
	/// OnNitro(1) fires, and the timer is set; with no uses left or before the start, OnNitroFail
	/// fires.
	/// </summary>
	public virtual void DoNitro()
	{
		if (!IsNitroOn)
		{
			if (CanUseNitro())
			{
				IsNitroOn = true;
				m_propertyManager.RemainingNitroUses--;
				OnNitro.SafeCall(m_propertyManager.RemainingNitroUses);
				m_nitroTimer = m_lastNitroDuration = m_propertyManager.GetNitroDuration();
			}
			else
			{
				OnNitroFail.SafeCall();
			}
		}
	}

	/// <summary>
	/// While super nitro is on, the timer keeps falling below zero but nitro stays on; it ends on
	/// the first frame after super nitro is off.
	/// </summary>
	protected virtual void UpdateNitro()
	{
		m_nitroTimer -= TimeManager.deltaTime;
		if (m_nitroTimer <= 0f && !IsSuperNitroOn)
		{
			IsNitroOn = false;
			OnNitroEnd.SafeCall(m_propertyManager.RemainingNitroUses);
		}
	}

	public virtual void ForceLateralOffset(float p_offset)
	{
		m_lateralController.SetCurrentOffset(p_offset);
	}

	protected float GetCurrentTurningStrength()
	{
		if (m_propertyManager == null) { return 0f; }
		return m_propertyManager.GetTurningStrength(m_engine);
	}

	/// <summary>
	/// Base value is 0; TreatCollisionStay subtracts it from the pushed-away offset.
	/// </summary>
	protected virtual float GetCurrentCurveLateralForce()
	{
		return 0f;
	}

	/// <summary>
	/// On a second contact while already colliding, the reference position is refreshed here,
	/// because Update has stopped recording it.
	/// </summary>
	public virtual void Collided(Collider p_other)
	{
		if (m_isColliding)
		{
			CollisionLastWorldPosition = View.CarTransform.position;
			CollisionLastLateralOffset = m_lateralController.CurrentOffset;
		}
		m_isColliding = true;
		if (p_other.gameObject.GetComponent<Collidable>() != null)
		{
			Collidable co = p_other.gameObject.GetComponent<Collidable>();
			co.Collided();
			TreatCollision(co);
		}
	}

	public void CollidedStay(Collider p_other)
	{
		if (p_other.gameObject.GetComponent<Collidable>() != null)
		{
			Collidable co = p_other.gameObject.GetComponent<Collidable>();
			co.Collided();
			TreatCollisionStay(co);
		}
	}

	/// <summary>
	/// Clears the colliding flag on any exit, even if another contact is still open.
	/// </summary>
	public void CollidedExit(Collider p_other)
	{
		m_isColliding = false;
		if (p_other.gameObject.GetComponent<Collidable>() != null)
		{
			Collidable co = p_other.gameObject.GetComponent<Collidable>();
			
			co.Collided();

			TreatCollisionExit(co);
		}
	}

	protected virtual void RegainControl()
	{
		m_lostControl = false;
	}

	/// <summary>
	/// With p_override the speed is set to p_force KPH; otherwise p_force is added, and a negative
	/// value slows the car.
	/// </summary>
	public virtual void ApplySpeedBoost(float p_force, bool p_override = false)
	{
		if (p_override)
		{
			m_engine.OverrideSpeedKPH(p_force);
		}
		else
		{
			m_engine.ApplySpeedBostKPH(p_force);
		}
	}

	/// <summary>
	/// A sign of 0 pushes toward the centre: offset 1.5 gives sign -1, offset -0.8 gives +1, and
	/// offset 0 gives +1 because Mathf.Sign(0) is 1.
	/// </summary>
	public virtual void ApplyLateralImpact(float p_force, float p_forceSign = 0f)
	{
		float sign = p_forceSign;
		if (sign == 0f) { sign = Mathf.Sign(-m_lateralController.CurrentOffset); }
		m_lateralController.ApplyForce(p_force * sign);
		m_lastLateralImpactSign = sign;
	}

	public virtual float GetCarWidth()
	{
		return 2f;
	}

	/// <summary>
	/// Works only for car or prop car contacts outside PVP and without the hiding buff. It picks
	/// lateral, front, back or unknown from last-frame positions and lengths, applies the matching
	/// reaction and stores the kind for the stay handler.
	/// </summary>
	protected virtual void TreatCollision(Collidable p_collidable)
	{
		if (StaticData.RaceType == RaceType.PVP) { return; } // Cars can't collide with each other in PVP
		if (p_collidable.type != Collidable.Type.Car && p_collidable.type != Collidable.Type.PropCar) { return; } // Continue only for car or prop car collisions
		if (HasHidingBuff) { return; }

		Vector3 otherPosition = Vector3.zero;
		Vector3 positionDiff = Vector3.zero;
		float theirLen = 0f;
		float otherSpeed = 0f;

		if (p_collidable.type == Collidable.Type.Car)
		{
			CarCollidable cc = (CarCollidable)p_collidable;
			if (cc == null || cc.View == null || cc.View.Controller == null) { return; }
			otherPosition = cc.View.LastFramePosition; // position left as this one was before moving this frame
			positionDiff = cc.View.LastFramePosition - View.LastFramePosition;
			theirLen = cc.View.Length * RRApplication.Instance.Resources.CarModelList.CarLengthOffsetForBackCollision;
			otherSpeed = cc.GetCurrentSpeed();
		}
		else if (p_collidable.type == Collidable.Type.PropCar)
		{
			PropCarCollidable pc = (PropCarCollidable)p_collidable;
			if (pc == null) { return; }
			otherPosition = pc.mover.LastFramePosition; // position left as this one was before moving this frame
			positionDiff = pc.mover.LastFramePosition - View.LastFramePosition;
			theirLen = pc.Length * 0f; // This is aiding in collision when it should not
			otherSpeed = pc.mover.CurrentSpeed * pc.mover.DirectionFactor;
		}

		// world space direction from this car to the other one 
		Vector3 diff = p_collidable.Transform.position - CollisionLastWorldPosition;
		Vector3 ourPosition = View.LastFramePosition;
		float ourLen = View.Length * RRApplication.Instance.Resources.CarModelList.CarLengthOffsetForBackCollision;
		float combinedLengths = ourLen + theirLen;
		// Front means this car's rear edge is not ahead of the other's, so the other car is ahead.
		// When the edges are equal, both flags are true and front wins because it is checked
		// first.
		bool isFront = ourPosition.z - ourLen * 0.5f <= otherPosition.z - theirLen * 0.5f;
		bool isBack = otherPosition.z - theirLen * 0.5f <= ourPosition.z - ourLen * 0.5f;
		// With both lengths 4, a z gap of 6 gives 6 - 8 <= 0, so the contact counts as close
		// enough for a lateral hit.
		bool closeEnough = Mathf.Abs(positionDiff.z) - combinedLengths * 1f <= 0f;
		// If prop car is colliding with this one and this one has nitro, it can only collide from the front or from the sides
		if (p_collidable.type == Collidable.Type.PropCar && IsNitroOn && IsInvincible) { closeEnough = true; }

		// When the other car is to the right (diff.x > 0), the force sign is -1 and the contact is
		// mapped as right.
		if (p_collidable.LateralImpact && closeEnough)
		{
			DoLateralCollision(p_collidable, -Mathf.Sign(diff.x));
			_collisionMap[p_collidable] = diff.x < 0f ? _leftCollision : _rightCollision;
		}
		else if (isFront)
		{
			DoFrontCollision(p_collidable, Mathf.Abs(otherSpeed - CurrentSpeed));			
			_collisionMap[p_collidable] = _frontCollision;
		}
		else if (isBack)
		{
			DoBackCollision(p_collidable);
			_collisionMap[p_collidable] = _backCollision;
		}
		else if (p_collidable.LateralImpact && closeEnough)
		{
			DoLateralCollision(p_collidable, -Mathf.Sign(diff.x));
			_collisionMap[p_collidable] = diff.x < 0f ? _leftCollision : _rightCollision;
		}
		else
		{
			_collisionMap[p_collidable] = _unknownCollision;
		}
	}
	
	/// <summary>
	/// Reapplies the stored collision kind on every frame of contact, skipping a hiding-buffed
	/// partner.
	/// </summary>
	protected virtual void TreatCollisionStay(Collidable p_collidable)
	{
		if (StaticData.RaceType == RaceType.PVP) { return; } // Cars can't collide with each other in PVP
		if (p_collidable.type != Collidable.Type.Car && p_collidable.type != Collidable.Type.PropCar) { return; } // Stop if it is neither a car/prop collision
		if (HasHidingBuff) { return; }

		float otherSpeed = 0f;

		if (p_collidable.type == Collidable.Type.Car)
		{
			CarCollidable cc = (CarCollidable)p_collidable;
			if (cc == null || cc.View == null || cc.View.Controller == null) { return; }
			if (cc.View.Controller.HasHidingBuff) { return; }
			otherSpeed = cc.GetCurrentSpeed();
		}
		else if (p_collidable.type == Collidable.Type.PropCar)
		{
			PropCarCollidable pc = (PropCarCollidable)p_collidable;
			if (pc == null) { return; }
			if (pc.mover.HasHidingBuff) { return; }
			otherSpeed = pc.mover.CurrentSpeed;
		}

		if (!_collisionMap.ContainsKey(p_collidable))
		{
			// A contact first seen here is mapped by x only: another car at a lower x than the
			// reference point becomes _rightCollision, which lowers the offset below.
			int key =  p_collidable.Transform.position.x < CollisionLastWorldPosition.x ? _rightCollision : _leftCollision;
			_collisionMap[p_collidable] = key;
		}
		switch (_collisionMap[p_collidable])
		{
			case _frontCollision:
				// Repeats the front debuff with the speed gap scaled by 1.15 each stay frame.
				ApplyFrontCollisionDebuff(otherSpeed, Mathf.Abs(otherSpeed - CurrentSpeed) * 1.15f);
				break;
			case _leftCollision:
				// Each stay frame moves the offset by 0.108 away from the partner before
				// subtracting the curve force.
				const float lateralOffsetAwayDelta = 0.108f;
				float leftDesiredLateralOffset = m_lateralController.CurrentOffset + lateralOffsetAwayDelta;
				ForceLateralOffset(leftDesiredLateralOffset - GetCurrentCurveLateralForce());
				break;
			case _rightCollision:
				const float rightLateralOffsetAwayDelta = 0.108f;
				float rightDesiredLateralOffset = m_lateralController.CurrentOffset - rightLateralOffsetAwayDelta;
				ForceLateralOffset(rightDesiredLateralOffset - GetCurrentCurveLateralForce());
				break;
		}
	}

	/// <summary>
	/// Car entries are removed only outside PVP and prop car entries in any race type, matching
	/// where TreatCollision can add them.
	/// </summary>
	protected virtual void TreatCollisionExit(Collidable p_collidable)
	{
		if (p_collidable.type == Collidable.Type.Car && StaticData.RaceType != RaceType.PVP)
		{
			if (_collisionMap.ContainsKey(p_collidable))
			{
				_collisionMap.Remove(p_collidable);
			}
		}
		else if (p_collidable.type == Collidable.Type.PropCar)
		{
			if (_collisionMap.ContainsKey(p_collidable))
			{
				_collisionMap.Remove(p_collidable);
			}
		}
	}

	/// <summary>
	/// Spawns particles midway between the cars and resets the contact duration, so the first
	/// debuff uses a factor of power 0, that is 1.
	/// </summary>
	protected virtual void DoFrontCollision(Collidable p_otherCollidable, float p_speedDiff)
	{
		Vector3 particlesPosition = (p_otherCollidable.Transform.position + CollisionLastWorldPosition) / 2;
		GameObject particle = ResourceMapper.Instance.Particles.FrontalCollisionParticle.Spawn(RRApplication.Instance.Track.transform, particlesPosition);
		particle.SetActive(true);
		_frontalCollisionDuration = 0f;
		if (p_otherCollidable.type == Collidable.Type.Car)
		{
			ApplyFrontCollisionDebuff((p_otherCollidable as CarCollidable).View.Controller.CurrentSpeed, p_speedDiff);
			View.AnimController.OverridePlay(ECarAnimation.CollisionFront);
		}
		else if (p_otherCollidable.type == Collidable.Type.PropCar)
		{
			ApplyFrontCollisionDebuff((p_otherCollidable as PropCarCollidable).mover.CurrentSpeed, p_speedDiff);
			PropCarCollidable pcc = (p_otherCollidable as PropCarCollidable);
			pcc.DoCollisionByCarFront(this, p_speedDiff);
			if (pcc.mover.isBackward) // if prop is controlling this car animation, will spin the car
			{
				float posDiff = pcc.mover.LastFramePosition.x - View.LastFramePosition.x;
				View.AnimController.OverridePlay(posDiff < 0f ? ECarAnimation.SpinLeft : ECarAnimation.SpinRight);
			}
			else
			{
				View.AnimController.OverridePlay(ECarAnimation.CollisionFront);
			}
		}
	}

	/// <summary>
	/// The engine first takes the other car's speed, then loses SpeedLoss + diff ×
	/// SpeedDifferenceFactor, scaled by factor^duration. With SpeedLoss 10, diff 20 and a factor of
	/// 0.5, the loss is 20 at first and 10 after one second of contact.
	/// </summary>
	protected void ApplyFrontCollisionDebuff(float speed, float p_speedDiff)
	{
		float debuffFactor = Mathf.Pow(RRApplication.Instance.Configuration.CollisionDebuffFactor, _frontalCollisionDuration);
		_frontalCollisionDuration += Time.deltaTime;
		m_engine.OverrideSpeed(speed);
		m_engine.ApplySpeedBostKPH(-(View.ModelCollidable.SpeedLoss + p_speedDiff * View.ModelCollidable.SpeedDifferenceFactor) * debuffFactor);
	}
	
	/// <summary>
	/// The other car is behind, so this car gains the model's SpeedBoost and a prop car is told it
	/// hit from behind.
	/// </summary>
	protected virtual void DoBackCollision(Collidable p_otherCollidable)
	{
		View.AnimController.OverridePlay(ECarAnimation.CollisionBack);
		m_engine.ApplySpeedBostKPH(View.ModelCollidable.SpeedBoost);
		if (p_otherCollidable.type == Collidable.Type.PropCar)
		{
			(p_otherCollidable as PropCarCollidable).DoCollisionByCarBack(this);
		}
	}

	/// <summary>
	/// A positive sign plays the left animation. Particles spawn for left hits or any prop car hit,
	/// and the prop car receives the opposite sign.
	/// </summary>
	public virtual void DoLateralCollision(Collidable p_otherCollidable, float p_forceSign)
	{
		ECarAnimation anim = p_forceSign >= 0f ? ECarAnimation.CollisionLeft : ECarAnimation.CollisionRight;
		View.AnimController.OverridePlay(anim);
		if (anim == ECarAnimation.CollisionLeft || p_otherCollidable.type == Collidable.Type.PropCar)
		{
			Vector3 particlesPosition = (p_otherCollidable.Transform.position + CollisionLastWorldPosition) / 2;
			GameObject particle = ResourceMapper.Instance.Particles.LateralCollisionParticle.Spawn(RRApplication.Instance.Track.transform, particlesPosition);
			particle.SetActive(true);
		}
		ApplyLateralImpact(View.ModelCollidable.LateralForce, p_forceSign);
		m_engine.ApplySpeedBostKPH(-View.ModelCollidable.LateralSpeedLoss);
		if (p_otherCollidable.type == Collidable.Type.PropCar)
		{
			(p_otherCollidable as PropCarCollidable).DoLateralCollision(this, -p_forceSign);
		}
	}

	public virtual float GetTrackSlopeAngle()
	{
		return 0f;
	}

	/// <summary>
	/// Factory used by SetBaseData and the lazy PropertyManager getter; subclasses override it to
	/// supply their own manager.
	/// </summary>
	protected virtual ICarPropertyManager CreatePropertyManager()
	{
		return new BaseCarPropertyManager();
	}

	// Sorting method:
	public int CompareTo(BaseCar other)
	{
		// A null car sorts before this one; otherwise lower race positions sort first.
		if (other == null) { return 1; }
		return this.RacePosition.CompareTo(other.RacePosition);
	}
}
