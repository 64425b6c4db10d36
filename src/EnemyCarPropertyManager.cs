/*
 * Adjusts enemy speed by the driver's speed multiplier plus a smoothed rubber-band bonus, and adds
 * that bonus to the KPH reading.
 */
using UnityEngine;

public class EnemyCarPropertyManager : BaseCarPropertyManager
{
	#region Player Property

	public EnemyDriver Driver { get; set; }
	
	#endregion

	float m_currentRubberBandBonus = 0f;
	public float CurrentRubberBandBonus { get { return m_currentRubberBandBonus; }}

	public override float GetCurrentSpeed(CarEngine p_engine)
	{
		// Without a driver, the base speed is returned and the bonus stays unchanged.
		if(Driver == null)
		{
			return base.GetCurrentSpeed(p_engine);
		}

		float rubberBanding = RRApplication.Instance.RubberBanding.
			GetRubberBandBonus(p_engine.Controller as EnemyCar);

		// The bonus eases toward the new target by deltaTime*0.5 per call, so jumps ramp in over
		// frames.
		m_currentRubberBandBonus = Mathf.Lerp(m_currentRubberBandBonus, rubberBanding, TimeManager.deltaTime * 0.5f);
		
		return base.GetCurrentSpeed(p_engine) * Driver.GetSpeedMultiplier() + m_currentRubberBandBonus;
	}

    public override float GetCurrentSpeedKPH(CarEngine p_engine)
    {
        // Divides by 0.2777778 to turn the m/s bonus into KPH.
        return base.GetCurrentSpeedKPH(p_engine) + m_currentRubberBandBonus / 0.2777778f;
    }
}
