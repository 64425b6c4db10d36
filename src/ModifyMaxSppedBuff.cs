using UnityEngine;

/// <summary>
/// Adds modifySpeed (KPH) to the car's top speed for a time; afterwards modifySpeed is 0.
/// </summary>
public class ModifyMaxSppedBuff : MonoBehaviour
{
    private float m_remainingTime;

    public float modifySpeed { get; private set; }

    public void Init(float p_duration, float p_speed)
    {
        m_remainingTime = p_duration;
        modifySpeed = p_duration > 0f ? p_speed : 0f;
    }

    private void Update()
    {
        if (modifySpeed == 0f)
            return;
        m_remainingTime -= TimeManager.deltaTime;
        if (m_remainingTime <= 0f)
            modifySpeed = 0f;
    }
}
