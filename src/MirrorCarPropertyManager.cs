/*
 * Reads a mirror car's speed from its networked player data, else 0; its KPH reading is always 0.
 */
using UnityEngine;

public class MirrorCarPropertyManager : BaseCarPropertyManager
{
	public override float GetCurrentSpeed (CarEngine p_engine)
	{
		MirrorCar car = p_engine.Controller as MirrorCar;

		if(car != null)
		{
			HNetPlayerData _data = HNetGameManager.Instance.GetPlayerData(car.UserID);

			if(_data != null)
			{
				return _data.speed;
			}
		}
		return 0;
	}

    public override float GetCurrentSpeedKPH(CarEngine p_engine)
    {
        return 0f;
    }
}
