/*
 * Makes a car prop react when the player's car hits it from the front, back or side, through
 * animations and calls into its PropCarAutoMover. Each entry point does nothing while the mover's
 * HasHidingBuff is true. Awake caches the first child as the car model and adds a
 * CarAnimationController to it if none exists.
 */
using UnityEngine;
using Branevia.DoctorAudio;

public class PropCarCollidable : PropCollidable
{
	Collider _collider;
	Transform _carTransform;
	PropCarAutoMover _mover;
	Animation _animation;
	CarAnimationController _animController;

	protected override void Awake()
	{
		base.Awake();
		_mover = GetComponent<PropCarAutoMover>();
		_collider = GetComponent<Collider>();
		_carTransform = Transform.GetChild(0);
		_animation = _carTransform.GetComponent<Animation>();
		_animController = _carTransform.GetComponent<CarAnimationController>();

		if (_animController == null)
		{
			_animController = _carTransform.gameObject.AddComponent<CarAnimationController>();
		}
	}
	
	public override Type type
	{
		get
		{
			return Type.PropCar;
		}
	}

	public Bounds Bounds
	{
		get { return _collider.bounds; }
	}

	public float Length
	{
		get { return _collider.bounds.size.z; }
	}

	public Transform carTransform
	{
		get { return _carTransform; }
	}

	public PropCarAutoMover mover { get{ return _mover; } }

	public void DoCollisionByCarFront(BaseCar car, float p_speedDiff)
	{
		if (mover.HasHidingBuff)
			return;

		if(mover.isBackward)
		{
			// The spin side follows which side of the player's car this car was on last frame,
			// mirrored for backward cars; the speed difference goes to LoseSpeed with the sign
			// that slows a backward car's approach and pushes a forward car away.
			float dir = mover.LastFramePosition.x - car.View.LastFramePosition.x;
			_animController.OverridePlay(dir >= 0? ECarAnimation.SpinRight : ECarAnimation.SpinLeft);
			mover.LoseSpeed(p_speedDiff);
			Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_coming_car_crash", false);
		}
		else
		{
			float dir = mover.LastFramePosition.x - car.View.LastFramePosition.x;
			_animController.OverridePlay(dir >= 0 ? ECarAnimation.SpinLeft : ECarAnimation.SpinRight);
			mover.LoseSpeed(-p_speedDiff);
		}
		mover.DoCollision();
	}

	public void DoCollisionByCarBack(BaseCar car)
	{
		if (mover.HasHidingBuff)
			return;
		if(mover.isBackward)
		{
		}
		else
		{
			_animController.OverridePlay(ECarAnimation.CollisionFront);
		}
	}

	public void DoLateralCollision(BaseCar car, float p_forceSign)
	{
		if (mover.HasHidingBuff)
			return;
		// Multiplying by DirectionFactor mirrors both the animation and the lateral shift for
		// backward cars.
		ECarAnimation animation = p_forceSign * mover.DirectionFactor >= 0 ? ECarAnimation.CollisionLeft : ECarAnimation.CollisionRight;
		_animController.OverridePlay(animation);
		mover.SetCurrentOffsetX(p_forceSign * mover.DirectionFactor);
		mover.DoCollision();
	}
}
