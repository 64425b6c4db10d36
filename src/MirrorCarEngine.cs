/*
 * Car engine that keeps only the gear curve and always reports zero speed.
 */
using UnityEngine;

public class MirrorCarEngine : CarEngine 
{
	public MirrorCarEngine(float p_maxSpeed,float p_zeroToMax,AnimationCurve p_gearCurve,float p_brakeForce):
		base(0,0,p_gearCurve,0)
	{
	}

	public override float CurrentSpeed
	{
		get
		{
			return 0;
		}
	}
}
