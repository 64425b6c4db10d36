/// <summary>
/// Holds a race's time of day and weather, both set once by the constructor.
/// </summary>
public class RaceConditions
{
    public RaceConditions(ETimeOfDay p_timeOfDay, EWeather p_weather)
    {
        TimeOfDay = p_timeOfDay;
        Weather = p_weather;
    }

    public ETimeOfDay TimeOfDay { get; private set; }
    public EWeather Weather { get; private set; }
}
