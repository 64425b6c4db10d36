/*
 * Positions a pooled prop along the track and handles its reuse. ReactivateProp loads new
 * PropData, resets the grow-in scale, redoes node setup, raises OnPropActivate(true), turns the
 * collider off and calls the virtual _Init last. Each LateUpdate scales the prop by its z, stores
 * the overridable _GetFrameOffset in m_lastOffset and runs the base update; SetPosition turns an
 * offset into a new z and lateral x. ObjectGoneOffscreen leads to ReturnToPool, which parks and
 * recycles the prop and raises OnPropActivate(false).
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class PropAutoMover : TrackObjectPositioner
{
	public System.Action<bool> OnPropActivate;

	enum RotationWise
	{
		Static,
		SideDependent,
		Random,
		FrontBackRandom,
	}

	[SerializeField]
	RotationWise m_rotationTreatment;

	float m_originalRotationOffsetY;
	PropPosition m_propPosition;
	float m_originalOffsetX;
	PropCollidable m_collider;
	Vector3 m_propScale = Vector3.one;
	bool m_inUse;
	float m_scale;

	PropData m_data;
	public PropData Data
	{
		get
		{
			return m_data;
		}
	}

	/// <summary>
	/// Props whose data is not OtherPropData report an empty group name.
	/// </summary>
	public string GroupName
	{
		get
		{
			var otherData = m_data as OtherPropData;
			if (otherData == null)
			{
				return string.Empty;
			}

			return (m_data as OtherPropData).groupName;
		}
	}

	public int PropIndex
	{
		get
		{
			var otherData = m_data as OtherPropData;
			if (otherData == null)
			{
				return 0;
			}
			return otherData.propIndex;
		}
	}

	public Vector3 PropScale
	{
		get
		{
			return m_propScale;
		}

		set
		{
			// A zero scale is replaced by Vector3.one, so this setter never collapses the prop to
			// nothing.
			if (value == Vector3.zero)
			{
				m_propScale = Vector3.one;
			}
			else
			{
				m_propScale = value;
			}
		}
	}

	private void Awake()
	{
		if (PropScale == Vector3.zero) PropScale = Vector3.one; // in case robots forget it

		m_transform = transform;
		m_collider = gameObject.GetComponent<PropCollidable>();
	}

	protected override void Setup()
	{
		m_transform = transform;
		StartNodeIndexes();
	}

	PropProperty _property;
	public void ReactivateProp( PropData p_data, PropProperty property )
	{
		// A prop already in use ignores reactivation until ReturnToPool clears m_inUse.
		if (m_inUse) return;

		m_data = p_data;
		_property = property;

		m_propScale = new Vector3(p_data.Scale, p_data.Scale, p_data.Scale);

		// m_scale at 0 makes LateUpdate grow the prop in again from its spawn distance.
		m_scale = 0f;
		m_inUse = true;

		enabled = true;

		StartNodeIndexes();
		UpdateNodePositions();
		OnPropActivate.SafeCall(true);
		gameObject.BroadcastMessage("PropReactivated", SendMessageOptions.DontRequireReceiver);

		if (m_collider != null)
		{
			m_collider.SetCollider(false);
		}

		// _Init runs last, so subclasses see the new Data and fresh node positions.
		_Init();
	}

	protected virtual void _Init()
	{}

	protected override void LateUpdate()
	{
		if (m_data == null) return;

		if (m_scale < 1f)
        {
            float max = 1.3f;
            float min = m_data.FastSpawnScale ? 0.85f : 0.3f;

            // z × 0.004 is mapped from 1.3 down to min onto 0..1; e.g. z 200 gives 0.8, so (1.3 -
            // 0.8) / (1.3 - 0.3) = 0.5 of PropScale. Once 1 is reached, the prop is held at
            // PropScale.
            m_scale = Mathf.InverseLerp(max, min, m_transform.position.z * 0.004f);
            m_transform.localScale = m_scale * PropScale;
		}
		else
        {
			if (m_transform.localScale != PropScale)
				m_transform.localScale = PropScale;
		}

        m_lastOffset = _GetFrameOffset();

		base.LateUpdate();
    }

    protected virtual float _GetFrameOffset()
	{
		return RRApplication.Instance.Track.ThisFrameOffset;
	}

	protected override void SetPosition(float p_offset, bool p_shouldLerp = true)
	{
		// A positive offset lowers z by 9.240741 per unit of offset.
		var newZ = m_transform.position.z - (p_offset * 9.240741f);

		Vector3 newPosition = GetObjectPosition(newZ);

		// A prop no longer in use keeps its parked position.
		if (m_inUse == false) return;

		var newX = _GetCurrentOffsetX() + newPosition.x;

		if (p_shouldLerp && RRApplication.Instance.Configuration.ShouldLerpProps)
		{
			// Props at z 250 or beyond keep their current x; nearer ones move toward the target x
			// as the curve value rises toward z 0.
			var lerpPoint = Mathf.InverseLerp(250f, 0, newZ);
			var newLerpPoint = RRApplication.Instance.Configuration.PropLerpCurve.Evaluate(lerpPoint);

			newX = Mathf.Lerp(m_transform.position.x, newX, newLerpPoint);
		}

		newPosition = new Vector3(newX, newPosition.y, newZ);
		// The collider stays off after reactivation until the prop comes nearer than
		// ZToStartColliding.
		if (newPosition.z < RRApplication.Instance.Track.ZToStartColliding && m_collider != null)
		{
			m_collider.SetCollider(true);
		}

		m_transform.position = newPosition;
	}

	protected virtual float _GetCurrentOffsetX()
	{
		return m_originalOffsetX;
	}

	protected override void SetRotation(float p_offset)
	{
		base.SetRotation(p_offset);
		Vector3 newRot = new Vector3(m_transform.localEulerAngles.x, m_originalRotationOffsetY, m_transform.localEulerAngles.z);
		m_transform.localEulerAngles = newRot;
		
	}

	protected override void ObjectGoneOffscreen()
	{
		base.ObjectGoneOffscreen();
		ReturnToPool();
	}

	void ReturnToPool()
	{
		if (m_inUse)
		{
            m_inUse = false;
			enabled = false;

			if (m_collider != null)
			{
				m_collider.ObjectReturnedToPool();
			}


			m_transform.position = new Vector3(1000f, 1000f, 1000f);

			this.Recycle();
			_OnRecycle();
			// _OnRecycle runs before m_data is cleared because it hands that data back to
			// HRaceDataManager.
			m_data = null;
			OnPropActivate.SafeCall(false);
		}
	}

	void _OnRecycle()
	{
		if (StaticData.RaceType == RaceType.Endless)
		{
			if (_property == PropProperty.TriggerGroupFinishProp)
			{
				RRApplication.Instance.Game.PlayerCar.FinishSuperNitro();
			}

			HRaceDataManager.instance.RecyclePropData(m_data);
		}
	}

	public void SetOffsetX(PropPosition p_position, float p_offsetX)
	{
		m_propPosition = p_position;
		SetOriginalOffset(p_offsetX, CheckOriginalOffsetSign());

		TurnRotationToTrack();

		SetPosition(0, false);
	}

	private void TurnRotationToTrack()
	{
		m_originalRotationOffsetY = 0f;

		switch (m_rotationTreatment)
		{
			case RotationWise.Random:
				m_originalRotationOffsetY = UnityEngine.Random.value * 360f;
				break;

			case RotationWise.SideDependent:

				if (m_propPosition.Equals(PropPosition.Left))
				{
					m_originalRotationOffsetY = 180f;
				}

				break;

			case RotationWise.FrontBackRandom:
				if (m_propPosition.Equals(PropPosition.Left))
				{
					m_originalRotationOffsetY = Mathf.RoundToInt(UnityEngine.Random.value) * 180f;
				}

				break;
		}

		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, m_originalRotationOffsetY, transform.localEulerAngles.z);
	}

	private int CheckOriginalOffsetSign()
	{
		switch (m_propPosition)
		{
			case PropPosition.Left:
				return -1;
			case PropPosition.Right:
				return 1;
			case PropPosition.Center:
				return 0;
			case PropPosition.Both:
				// Both picks a side at random on each call; Center returns 0, which zeroes the
				// whole offset.
				return (UnityEngine.Random.value < 0.5f) ? 1 : -1;
		}

		HDebug.LogWarning("CheckOriginalOffsetSign not implemented for RandomLane. Returning zero.");
		return 0;
	}

	private void SetOriginalOffset(float p_offsetX, int p_multiplier)
	{
		m_originalOffsetX = RRApplication.Instance.Track.GetPropModuleDistanceFromTrack();
		// E.g. a module distance of 3, p_offsetX 1 and Left give -(3 + 1.527) = -4.527.
		m_originalOffsetX += p_offsetX * 1.527f;
		m_originalOffsetX *= p_multiplier;
	}

	internal void SetCollectedFlag(bool p_collected)
	{
		// A collected prop is marked not to spawn again from this data.
		m_data.ShouldSpawn = !p_collected;
	}
}
