using UnityEngine;

/// <summary>
/// Fades the scene light between endless-mode laps as the car travels through the lap: from the
/// lap's fade point the environment's materials go from the old light (0) to the new one (1) over
/// a tenth of a lap.
/// </summary>
public class EndlessLapLightFadeController : MonoBehaviour
{
    private const string LIGHT_FADE = "_LightFade";
    private const float FADE_LENGTH = 0.1f;

    private EndlessLap m_lap;
    private float m_startPercentage;

    public void StartFade(EndlessLap p_lap, float p_travelledPercentage)
    {
        m_lap = p_lap;
        m_startPercentage = p_travelledPercentage;
        DoFadeLight(p_travelledPercentage);
    }

    public void DoFadeLight(float p_travelledPercentage)
    {
        if (m_lap == null)
        {
            return;
        }
        float fade = Mathf.Clamp01((p_travelledPercentage - m_startPercentage) / FADE_LENGTH);
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            if (renderer.sharedMaterial != null)
            {
                renderer.sharedMaterial.SetFloat(LIGHT_FADE, fade);
            }
        }
        // Once faded in, the new lap's light stays until the next lap starts a fade.
        if (fade >= 1f)
        {
            m_lap = null;
        }
    }
}
