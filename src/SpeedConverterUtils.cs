/// <summary>
/// Converts a speed between km/h and mph; equal units return it unchanged.
/// </summary>
public class SpeedConverterUtils
{
	public enum SpeedUnity
	{
		KilometersPerHour,
		MilesPerHour
	}

	private const float KILOMETERS_PER_MILE = 1.609344f;

	public static float ConvertSpeed(SpeedUnity p_from, SpeedUnity p_to, float p_speed)
	{
		if (p_from == p_to)
			return p_speed;
		// 100 km/h divided by 1.609344 gives about 62.14 mph.
		if (p_from == SpeedUnity.KilometersPerHour)
			return p_speed / KILOMETERS_PER_MILE;
		return p_speed * KILOMETERS_PER_MILE;
	}
}
