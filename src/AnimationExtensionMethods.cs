using System.Collections;
using UnityEngine;

public static class AnimationExtensionMethods
{
	public enum PlayDirection
	{
		Forward,
		Backward
	}

	/// <summary>
	/// Plays the clip from its start (or, backward, from its end) and yields until it stops playing.
	/// </summary>
	public static IEnumerator RewindAndWaitPlayCR(this Animation self, string p_name, PlayDirection p_direction)
	{
		AnimationState state = self[p_name];
		if (state != null)
		{
			if (p_direction == PlayDirection.Forward)
			{
				state.speed = 1f;
				state.time = 0f;
			}
			else
			{
				state.speed = -1f;
				state.time = state.length;
			}
		}
		self.Play(p_name);
		while (self != null && self.IsPlaying(p_name))
		{
			yield return null;
		}
	}
}
