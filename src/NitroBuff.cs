using UnityEngine;

/// <summary>
/// Super nitro for a time, put on the player car view after PlayerCar.DoSuperNitro; when the time
/// is up the player car's super nitro finishes. A new Init restarts the time.
/// </summary>
public class NitroBuff : MonoBehaviour
{
	private float m_remainingTime;
	private bool m_running;

	public void Init(float p_duration)
	{
		m_remainingTime = p_duration;
		m_running = true;
	}

	private void Update()
	{
		if (!m_running)
			return;
		m_remainingTime -= TimeManager.deltaTime;
		if (m_remainingTime <= 0f)
		{
			m_running = false;
			RRApplication.Instance.Game.PlayerCar.FinishSuperNitro();
		}
	}
}
