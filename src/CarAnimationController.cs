using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Plays the shake, drift, spin and collision animations on a car model. Play and Stop handle the
/// looping shakes; OverridePlay interrupts with a one-shot.
/// </summary>
public class CarAnimationController : MonoBehaviour
{
	// The car animations running now (looping shakes, and the one-shot override).
	private readonly HashSet<ECarAnimation> m_playing = new HashSet<ECarAnimation>();
	private bool m_enabled = true;

	public void Play(ECarAnimation p_animation)
	{
		if (m_enabled)
			m_playing.Add(p_animation);
	}

	public void Stop(ECarAnimation p_animation)
	{
		m_playing.Remove(p_animation);
	}

	public bool IsPlaying(ECarAnimation p_animation)
	{
		return m_playing.Contains(p_animation);
	}

	/// <summary>   A one-shot animation (hit, spin, drift start) replaces the one-shot before it.   **/
	public void OverridePlay(ECarAnimation p_animation)
	{
		m_playing.RemoveWhere(a => a != ECarAnimation.ShakeWeak && a != ECarAnimation.ShakeMedium && a != ECarAnimation.ShakeStrong);
		Play(p_animation);
	}

	public void Enable(bool p_enable)
	{
		m_enabled = p_enable;
		if (!p_enable)
			m_playing.Clear();
	}

	public void Disable()
	{
		Enable(false);
	}
}
