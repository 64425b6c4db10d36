/*
 * Moves a car prop under its own speed, drawn at random between minSpeed and maxSpeed, either with
 * the traffic or toward the player when isBackward is set. Each frame its own step is added to the
 * track scroll in _GetFrameOffset. LoseSpeed, called on front hits, adds a speed change that fades
 * over two seconds and opens a three-second window in which HasHidingBuff is true. Lateral hits
 * shift the car through SetCurrentOffsetX, and backward cars show a warning icon that grows with
 * distance.
 */
using UnityEngine;
using System;


public class PropCarAutoMover : PropAutoMover
{
	public bool isBoss;
	bool _isBackward;
	protected float _speed;
	float _minSpeed;
	float _maxSpeed;
	protected OtherPropData _carData;
	public new string GroupName { get { return _carData.groupName; } }
	public new int PropIndex { get { return _carData.propIndex; } }
	public float CurrentSpeedKPH { get { return _speed; } }
	public float CurrentSpeed { get { return _speed * 0.2777778f; } }

	public float DirectionFactor { get { return _isBackward ? -1 : 1; } }
	public Vector3 LastFramePosition { get; private set; }
	public bool HasHidingBuff { get { return _timeLoseSpeed < _durationLoseSpeedCD; } }
	public bool isBackward
	{
		get { return _isBackward; }
	}

	PropCarCollidable _collidable;
	public PropCarCollidable collidable { get { return _collidable; } }

	protected float _offsetX;
	protected float _homeLoseSpeed;
	protected float _currentLoseSpeed;
	protected const float _maxWarningScale = 10.0f;
	protected const float _minWarningScale = 0.5f;
	protected const float _maxWarningOffsetY = 5.0f;
	protected const float _minWarningOffsetY = 1.8f;
	protected Transform _warningTrans;
	protected Vector3 _warningLocalPosition;
	protected GameObject _warning_EF;
	protected float _durationLoseSpeed = 2.0f;
	protected float _timeLoseSpeed = 3.0f;
	protected float _durationLoseSpeedCD = 3.0f; 

	protected override void _Init()
	{
		_carData = Data as OtherPropData;

		_isBackward = _carData.GetIntByKey("isBackward")>0;
		_minSpeed = _carData.GetFloatByKey("minSpeed");
		_maxSpeed = _carData.GetFloatByKey("maxSpeed");
		_speed = UnityEngine.Random.Range(_minSpeed, _maxSpeed);
		_collidable = GetComponent<PropCarCollidable>();

		var scale = _collidable.carTransform.localScale;
		// A negative z scale mirrors the model so a backward car faces the player.
		scale.z = _isBackward ? -1 : 1;
		_collidable.carTransform.localScale = scale;

		_durationLoseSpeed = 2.0f;
		_timeLoseSpeed = 3.0f;
		_homeLoseSpeed = 0;
		_currentLoseSpeed = 0;
		_durationLoseSpeedCD = 3.0f;

		_offsetX = 0;

		// The warning icon and its effect are found and loaded only on this instance's first
		// _Init.
		if(_warningTrans == null)
		{
			_warningTrans = m_transform.Find("backwardIcon").transform;
			_warningLocalPosition = _warningTrans.localPosition;
			_warning_EF = Resourcer.LoadGameObject("Prefabs/Particles/backwardIcon_EF", _warningTrans);
			if (_warning_EF != null)
			{
				var position = _warning_EF.transform.localPosition;
				position.z += 0.1f;
				_warning_EF.transform.localPosition = position;
			}
		}

		_warningTrans.gameObject.SetActive(_isBackward);
	}

	protected override float _GetFrameOffset()
	{
		_timeLoseSpeed += TimeManager.deltaTime;

		if (_timeLoseSpeed <= _durationLoseSpeed)
		{
			// The lose speed fades linearly from _homeLoseSpeed to 0; e.g. at 1 s of a 2 s window
			// half remains. After the window, the last value set here stays.
			_currentLoseSpeed = Mathf.Lerp(_homeLoseSpeed, 0, _timeLoseSpeed / _durationLoseSpeed);
		}

		if (_isBackward)
		{
			var offset = (-_currentLoseSpeed + CurrentSpeed) * TimeManager.deltaTime * 0.108f;
			return offset + base._GetFrameOffset();
		}
		else
		{
			// A forward car's step is negative, so SetPosition raises its z; e.g. _speed 72
			// (CurrentSpeed 20) in a 0.05 s frame gives -20 × 0.05 × 0.108 = -0.108. A negative
			// lose speed, as front hits pass, makes it pull away faster.
			var offset = (_currentLoseSpeed - CurrentSpeed) * TimeManager.deltaTime * 0.108f;
			return offset + base._GetFrameOffset();
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		LastFramePosition = m_transform.position;

		// Points the car along the track from node 1 toward node 2.
		var quadLook = Quaternion.LookRotation(m_node2Transform.position - m_node1Transform.position);

		m_transform.localRotation = quadLook;

		if (TutorialManager.Instance.IsTutorialEnable() && !TutorialManager.Instance.IsTutorialPassed(HTutorialType.Endless_PropCar_Coming) && isBackward)
		{
			var deltaZ = m_transform.position.z - RRApplication.Instance.Game.PlayerCar.View.CarTransform.position.z;
			if (deltaZ > 0f)
			{
				double car_dis_meter = (deltaZ / 9.240741f)/0.1f;
				if(car_dis_meter < 100)
				{
					if(TutorialManager.Instance.Tutorial_Car_Coming == null)
					{
						TutorialManager.Instance.Tutorial_Car_Coming = this.gameObject;
					}
					TutorialManager.Instance.TryShowTutorial(HTutorialType.Endless_PropCar_Coming);
				}
			}
		}

		if (isBackward)
		{
			// The icon scales with z over 0..250, clamped by Lerp; e.g. z 125 gives scale 5.25 and
			// local y 3.4.
			var radio = m_transform.position.z / 250f;
			_warningTrans.localScale = Vector3.one * Mathf.Lerp(_minWarningScale, _maxWarningScale, radio);
			_warningLocalPosition.y = Mathf.Lerp(_minWarningOffsetY, _maxWarningOffsetY, radio);
			_warningTrans.localPosition = _warningLocalPosition;
		}
	}

	protected override bool CheckNodeConsistency(float p_z)
	{
		if (p_z > 500)
        {
            ObjectGoneOffscreen();
            return false;
		}

		// A backward car that was hit is removed while its lose-speed fade runs and its last frame
		// offset is positive.
		if (_isBackward && _homeLoseSpeed > 0 && _timeLoseSpeed < _durationLoseSpeed && m_lastOffset > 0)
		{
			ObjectGoneOffscreen();
			return false;
		}

		return base.CheckNodeConsistency(p_z);
	}

	protected override void ObjectGoneOffscreen()
	{
		base.ObjectGoneOffscreen();
	}

	public virtual void DoCollision()
    {
		if (isBackward && !TutorialManager.Instance.IsTutorialPassed(HTutorialType.Endless_PropCar_Coming))
		{
			TutorialManager.Instance.TriggerHideTutorial(HTutorialType.Endless_PropCar_Coming);
		}
    }

	public void LoseSpeed(float value)
	{
		_durationLoseSpeedCD = 3.0f;
		// Setting _timeLoseSpeed to 0 restarts both the two-second fade and the three-second
		// hiding window.
		_homeLoseSpeed = value;
		_durationLoseSpeed = 2.0f;
		_timeLoseSpeed = 0;
	}

	public void SetCurrentOffsetX(float value)
	{
		// Shifts add up across hits; only _Init sets _offsetX back to 0.
		_offsetX += value;
	}

	protected override float _GetCurrentOffsetX()
	{
		return _offsetX + base._GetCurrentOffsetX();
	}
}
