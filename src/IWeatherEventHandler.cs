/*
 * Declares starting and stopping rain and snow, each over a transition duration.
 */
using UnityEngine;

public interface IWeatherEventHandler
{
    void StartRain(float p_transitionDuration);

    void StopRain(float p_transitionDuration);

    void StartSnow(float p_transitionDuration);

    void StopSnow(float p_transitionDuration);
}
