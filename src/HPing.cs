/*
 * Sends a PingUp every five seconds while enabled. It starts disabled, and StartPing and StopPing
 * switch it on and off.
 */
using UnityEngine;
using Protocols;

public class HPing : MonoBehaviour
{
    private const float INTERVAL = 5;

    private float _time = 0;

    void Awake()
    {
        enabled = false;
    }

    public void StartPing()
    {
        enabled = true;
    }

    public void StopPing()
    {
        enabled = false;
        _time = 0;
    }

    void Update()
    {
        _time += Time.deltaTime;
        if (_time < INTERVAL)
        {
            return;
        }
        // Subtracting keeps the overshoot, so 5.3 becomes 0.3 and pings stay five seconds apart on
        // average.
        _time -= INTERVAL;
        
        HMessageManager.Instance.SendMessage(new PingUp());
    }
}
