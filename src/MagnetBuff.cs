using UnityEngine;

/// <summary>
/// Draws collectibles within a distance of the car for a time; a new Init restarts it.
/// </summary>
public class MagnetBuff : MonoBehaviour
{
    private float m_remainingTime;
    private float m_distance;

    public bool isActive { get; private set; }

    public void Init(float p_duration, float p_distance)
    {
        m_remainingTime = p_duration;
        m_distance = p_distance;
        isActive = p_duration > 0f;
    }

    public bool IsInMagnetScope(Transform p_target)
    {
        return isActive && Vector3.Distance(transform.position, p_target.position) <= m_distance;
    }

    private void Update()
    {
        if (!isActive)
            return;
        m_remainingTime -= TimeManager.deltaTime;
        if (m_remainingTime <= 0f)
            isActive = false;
    }
}
