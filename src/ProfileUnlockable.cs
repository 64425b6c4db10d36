/*
 * Serializable pair of flags: unlocked, and whether that unlock was seen.
 */
using System;

[Serializable]
public class ProfileUnlockable
{
	public bool Unlocked;

	public bool SeenUnlock;
}
