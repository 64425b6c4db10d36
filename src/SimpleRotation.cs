using UnityEngine;

/// <summary>
/// Spins its transform at a constant speed (degrees per second on each axis) while enabled.
/// </summary>
public class SimpleRotation : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_degreesPerSecond = new Vector3(0f, 0f, -180f);

    void Update()
    {
        transform.Rotate(m_degreesPerSecond.x * Time.deltaTime, m_degreesPerSecond.y * Time.deltaTime, m_degreesPerSecond.z * Time.deltaTime);
    }
}
