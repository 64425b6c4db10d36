/*
 * Holds one profile's session telemetry: start and stop times as ticks, a running flag and a race
 * count.
 */
using System;

[Serializable]
public class ProfileTelemetryData
{
	public long SessionStartedTicks;

	public long SessionStoppedTicks;

	public bool SessionRunning;

	public int SessionRaceCount;

	public ProfileTelemetryData()
	{
	}

	/// <summary>
	/// Copy constructor; a null source leaves every field at its default.
	/// </summary>
	public ProfileTelemetryData(ProfileTelemetryData p_other)
	{
		if (p_other != null)
		{
			SessionStartedTicks = p_other.SessionStartedTicks;
			SessionStoppedTicks = p_other.SessionStoppedTicks;
			SessionRunning = p_other.SessionRunning;
			SessionRaceCount = p_other.SessionRaceCount;
		}
	}
}
