/*
 * Flies a dropped box to the player's car along a sideways arc with a spin, pausing the box's
 * PropAutoMover meanwhile. Each OnPropActivate event resets it to Check; the next Update picks the
 * arc, tilts _rotateAnchor and hides _disableWhenAttracted, Move interpolates over _duraction
 * seconds, and Finish gives control back to the mover.
 */
using System;
using UnityEngine;


public class DropedBoxAttractedMover : MonoBehaviour
{
	public enum Phase
	{
		Check,
		Move,
		Finish
	}


	Phase _phase;
	Transform _transform;
	Transform _playerCarTransform;
	PropAutoMover _mover;

	[SerializeField]
	float _duraction = 1f;

	[SerializeField]
	Transform _rotateAnchor;

	[SerializeField]
	GameObject[] _disableWhenAttracted;

	[SerializeField]
	float _directionFactor = 5f;

	[SerializeField]
	float _rotateFactor = 5f;

	Vector3 _homePosition;
	Vector3 _randomDirection;
	float _time;
	float _rotateSpeed;

	/// <summary>
	/// Shared by all instances; its parity alternates successive boxes between a leftward (negative
	/// x) and a rightward arc.
	/// </summary>
	static int creteaNum = 0;

	private void Awake()
	{
		_mover = GetComponent<PropAutoMover>();
		_playerCarTransform = RRApplication.Instance.Game.PlayerCar.View.CarTransform;
		_transform = transform;
		_mover.OnPropActivate += _HandlePropActivation;
	}

	/// <summary>
	/// The flag is ignored, so activation and return to pool both reset the phase and re-show the
	/// hidden objects.
	/// </summary>
	private void _HandlePropActivation(bool obj)
	{
		_phase = Phase.Check;
		_time = 0f;
		for (int i = 0; i < _disableWhenAttracted.Length; i++)
		{
			if (_disableWhenAttracted[i] != null)
			{
				_disableWhenAttracted[i].SetActive(true);
			}
		}
	}

	private void Update()
	{
		switch (_phase)
		{
			case Phase.Check:
				_phase = Phase.Move;
				_mover.enabled = false;
				_homePosition = _transform.position;

				if (creteaNum++ % 2 == 0)
				{
					_randomDirection = new Vector3(UnityEngine.Random.Range(-1f, 0f), UnityEngine.Random.Range(1f, 2f), UnityEngine.Random.Range(1f, 3f));
				}
				else
				{
					_randomDirection = new Vector3(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(1f, 2f), UnityEngine.Random.Range(1f, 3f));
				}

				// Vector3.Angle is unsigned, so it is negated for a leftward arc to tilt the
				// anchor toward that side.
				var angle = Vector3.Angle(Vector3.up, _randomDirection);
				if (_randomDirection.x < 0)
				{
					angle = -angle;
				}
				_rotateAnchor.Rotate(Vector3.back, angle, Space.Self);
				_rotateSpeed = _rotateFactor * UnityEngine.Random.Range(180f, 360f);

				for (int i = 0; i < _disableWhenAttracted.Length; i++)
				{
					if (_disableWhenAttracted[i] != null)
					{
						_disableWhenAttracted[i].SetActive(false);
					}
				}
				break;
			case Phase.Move:
				_Move();
				break;
			case Phase.Finish:
				break;
		}
	}

	private void _Move()
	{
		_time += TimeManager.deltaTime;

		if (_time <= _duraction)
		{
			var lerpPosition = Vector3.Lerp(_homePosition, _playerCarTransform.position, _time / _duraction);
			// The sine goes 0 to 1 at half the duration and back to 0, so the arc peaks
			// mid-flight; with _duraction 1, at 0.5 s the box is halfway plus _randomDirection ×
			// 5.
			lerpPosition += _randomDirection *
			                Mathf.Lerp(0f, _directionFactor, Mathf.Sin(_time * Mathf.PI / _duraction));

			_rotateAnchor.Rotate(Vector3.left, _rotateSpeed * TimeManager.deltaTime, Space.Self);
			_transform.position = lerpPosition;
		}
		else
		{
			_rotateAnchor.localRotation = Quaternion.identity;
			_phase = Phase.Finish;
			_mover.enabled = true;
		}
	}
}
