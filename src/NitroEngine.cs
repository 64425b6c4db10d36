/*
 * An engine bound to an owning car engine that counts as accelerating only while both it and its
 * owner are; switching it on refreshes the owner's gears.
 */
using UnityEngine;

public class NitroEngine : Engine 
{
	public NitroEngine(CarEngine p_owner)
	{
		Owner = p_owner;
	}

	public NitroEngine(CarEngine p_owner,float p_maxSpeed,float p_zeroToMax,AnimationCurve p_gearCurve,float p_brakeForce):
		base(p_maxSpeed,p_zeroToMax,p_gearCurve,p_brakeForce)
	{
		Owner = p_owner;
	}

	public CarEngine Owner{get;private set;}

	public bool IsAccelerating
	{
		get
		{
			return Owner.IsAccelerating && m_isAccelerating;
		}
		set
		{
			bool previous = m_isAccelerating;

			m_isAccelerating = value;

			// Only a false-to-true change refreshes gears and fires the start event, so repeated
			// true sets do nothing.
			if(!previous && value)
			{
				Owner.RefreshGears();
				OnStartAccelerating();
			}
		}
	}

	public void Reset()
	{
		OverrideSpeed(0);
		RefreshGears();
	}

	internal void Nitro(bool p_nitro)
	{
		IsAccelerating = p_nitro;
	}
}
