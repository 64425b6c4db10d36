/*
 * Estimates a car's 0 to 100 km/h time by stepping along a normalized speed curve until the speed
 * reaches 100 km/h, then scaling that curve position by the model's time to top speed plus an
 * upgrade offset.
 */
using UnityEngine;
public static class CarModelUtils
{

    public static float GetZeroTo100(CarModel p_model, AnimationCurve p_gearCurve, float p_upgradeValue = 0.0f)
    {
		// With no curve given, the base player's gear curve is taken from the ResourceMapper found
		// in the scene.
		if(p_gearCurve == null)
		{
			ResourceMapper resourceMapper = Object.FindObjectOfType<ResourceMapper>();
			p_gearCurve = resourceMapper.BasePlayerData.GearCurve;
		}
        float zeroTo100 = -1.0f;
        // Samples t from 0 in steps of 0.01; e.g. if the curve first gives 100 km/h at t = 0.3 and
        // ZeroToMaxSpeedInSeconds is 10 with no upgrade, the result is 3 seconds. The result stays
        // -1 if 100 km/h is never reached.
        for (float t = 0.0f; t <= 1.0f; t += 0.01f)
        {
            float normalizedSpeed = p_gearCurve.Evaluate(t);
            float nowKPH = normalizedSpeed * p_model.MaxSpeedInKPH;
            if (nowKPH >= 100.0f)
            {
                zeroTo100 = t*(p_model.ZeroToMaxSpeedInSeconds + p_upgradeValue);
                break;
            }
        }
        return zeroTo100;
    }
}
