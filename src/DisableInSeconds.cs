using UnityEngine;

public class DisableInSeconds : MonoBehaviour
{

    public float Duration = 2.0f;
    private float m_time=0;

    // Use this for initialization
    void Start()
    {

    }
    /// <summary>
    /// Every enable restarts the countdown from Duration, so the object hides itself again each
    /// time it is shown.
    /// </summary>
    void OnEnable()
    {
        m_time = Duration;
    }
    void OnDisable()
    {
        m_time = 0;
    }

    // Update is called once per frame
    void Update()
    {
        m_time -= Time.deltaTime;
        if (m_time < 0)
        {
            gameObject.SetActive(false);
        }
    }
}
