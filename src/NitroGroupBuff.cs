using UnityEngine;

/// <summary>
/// Super nitro that lasts through a triggered endless prop group, until the given track
/// percentage at the group's end.
/// </summary>
public class NitroGroupBuff : MonoBehaviour
{
	private float m_endPercentage;
	private bool m_running;

	public void Init(float p_endPercentage)
	{
		m_endPercentage = p_endPercentage;
		m_running = true;
	}

	private void Update()
	{
		if (!m_running)
			return;
		PlayerCar l_car = RRApplication.Instance.Game.PlayerCar;
		if (l_car.CurrentTravelled >= m_endPercentage)
		{
			m_running = false;
			l_car.FinishSuperNitro();
		}
	}
}
