using System;
using UnityEngine;

/// <summary>
/// Plays the shake, drift, spin and collision animations on a car model. Play and Stop handle the
/// looping shakes; OverridePlay interrupts with a one-shot.
/// </summary>
public class CarAnimationController : MonoBehaviour
{
	public void Play(ECarAnimation p_animation)
	{
		throw new NotImplementedException();
	}

	public void Stop(ECarAnimation p_animation)
	{
		throw new NotImplementedException();
	}

	public bool IsPlaying(ECarAnimation p_animation)
	{
		throw new NotImplementedException();
	}

	public void OverridePlay(ECarAnimation p_animation)
	{
		throw new NotImplementedException();
	}

	public void Enable(bool p_enable)
	{
		throw new NotImplementedException();
	}

	public void Disable()
	{
		throw new NotImplementedException();
	}
}
