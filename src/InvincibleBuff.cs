using UnityEngine;

/// <summary>
/// Makes the car invincible for a time; a new Init restarts the time.
/// </summary>
public class InvincibleBuff : MonoBehaviour
{
    private float m_remainingTime;

    public bool Effective { get; private set; }

    public void Init(float p_duration)
    {
        m_remainingTime = p_duration;
        Effective = p_duration > 0f;
    }

    private void Update()
    {
        if (!Effective)
            return;
        m_remainingTime -= TimeManager.deltaTime;
        if (m_remainingTime <= 0f)
            Effective = false;
    }
}
