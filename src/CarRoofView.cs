/*
 * Places rank labels over cars visible ahead of the player during a race. Init labels the rank
 * slots, finds the player's camera and delays checks by ten seconds; the view stays disabled in
 * PVP. Each Update after that tracks the leading cars by position (except in Endless). It also
 * tracks the nearby car from NearbyView, whose label scales and shifts with distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarRoofView : BaseView
{
	[SerializeField] Camera m_uiCamera;
	[SerializeField] Transform[] m_roofs;
	[SerializeField] Text[] m_txtRanks;
	[SerializeField] NearbyView m_nearby;
	[SerializeField] Transform m_nearbyRoof;
	[SerializeField] float m_nearbyMinScale;
    [SerializeField] private float m_nearbyMaxOffsetY = -150;

	const float INSIGHT_PERCENT = 0.5f;
	const float INSIGHT_CAR_ROOF_PERCENT = 0.3f;
	const float DELAY_CHECK_TIME = 10;
	Camera m_camera;
	float m_startCheckTime;
		
	protected new CarRoofController m_controller
	{
		get	{ return base.m_controller as CarRoofController; }
	}

	public void Init()
	{
		for (int i = 0; i < m_txtRanks.Length; i++) {
			m_txtRanks[i].text = string.Format(TextLocalization.Localize("game_car_rank"),i+1);
			// m_roofs needs at least as many entries as m_txtRanks, since both share this index.
			m_roofs[i].gameObject.SetActive(false);
		}

		m_nearbyRoof.gameObject.SetActive(false);
		m_camera = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponentInChildren<Camera>();
		m_startCheckTime = TimeManager.time + DELAY_CHECK_TIME;
		gameObject.SetActive(StaticData.RaceType != RaceType.PVP);
	}

	void Update()
	{
		// Before Init, m_startCheckTime is 0, which is below DELAY_CHECK_TIME, so nothing runs
		// until Init sets it.
		if (TimeManager.time < m_startCheckTime || m_startCheckTime < DELAY_CHECK_TIME)
			return;

		if (StaticData.RaceType != RaceType.Endless)
		{
			for (int i = 0; i < Mathf.Min(RRApplication.Instance.Game.CarCount, m_roofs.Length); i++)
			{
				ShowRoof(RRApplication.Instance.Game.GetCarAtPosition(i), m_roofs[i], INSIGHT_PERCENT);
			}
		}

		if (ShowRoof(m_nearby.NearCar, m_nearbyRoof, INSIGHT_CAR_ROOF_PERCENT))
		{
			// The cast holds because a true ShowRoof means IsInSight found an EnemyCar with
			// distance below 0.3, so percent runs from 0 toward 1. With m_nearbyMinScale 0.5 and
			// percent 0.6, the scale is 1 - 0.5 * 0.6 = 0.7. The offset adds to a position
			// ShowRoof just reset this frame, so it does not build up.
			float percent = (m_nearby.NearCar as EnemyCar).EnemyView.DistanceToPlayer / INSIGHT_CAR_ROOF_PERCENT;
            if (percent > 0.05f)
			{
				m_nearbyRoof.localScale = (1 - (1 - m_nearbyMinScale) * percent) * Vector3.one;
                m_nearbyRoof.localPosition += (Vector3.up * m_nearbyMaxOffsetY) * percent;
			}
			else
			{
				m_nearbyRoof.localScale = Vector3.one;
			}
		}
	}

	bool ShowRoof(BaseCar car, Transform roof, float insightPercent)
	{
		if (car == null)
			return false;
		bool inSight = IsInSight(car, insightPercent);
		if (inSight && !roof.gameObject.activeSelf)
		{
			roof.gameObject.SetActive(true);
		}
		else if (!inSight && roof.gameObject.activeSelf)
		{
			roof.gameObject.SetActive(false);
		}
        
        if(inSight)
			roof.position = MainCameraToUICameraPosition(car);
		return inSight;
	}

	bool IsInSight(BaseCar car, float insightPercent)
	{
		EnemyCar ec = car as EnemyCar;
		// A car counts only if it is an EnemyCar flagged in sight, closer than insightPercent and
		// ahead of the player (lower RacePosition). When it is on a later lap, its travelled
		// fraction minus the player's is wrapped to at most 1 and must be under 0.5.
		bool isInsight = ec != null && car.IsInSight && ec.EnemyView.DistanceToPlayer < insightPercent && car.RacePosition < RRApplication.Instance.Game.PlayerCar.RacePosition;
		if (isInsight && car.Evaluator.CurrentLap > RRApplication.Instance.Game.PlayerCar.Evaluator.CurrentLap)
		{
			float precent = car.Evaluator.TravelledPercentage - RRApplication.Instance.Game.PlayerCar.CurrentTravelled;
			while (precent > 1) precent--;
			return precent < 0.5f;
		}
		return isInsight;
	}

	bool IsMirrorInSight(BaseCar car)
	{
		MirrorCar mc = car as MirrorCar;
		bool isInsight = mc != null && car.IsInSight && mc.MirrorView.DistanceToPlayer < 0.5f && car.RacePosition < RRApplication.Instance.Game.PlayerCar.RacePosition;
		if (isInsight && car.Evaluator.CurrentLap > RRApplication.Instance.Game.PlayerCar.Evaluator.CurrentLap)
		{
			float precent = car.Evaluator.TravelledPercentage - RRApplication.Instance.Game.PlayerCar.CurrentTravelled;
			while (precent > 1) precent--;
			return precent < 0.5f;
		}
		return isInsight;
	}

	Vector3 MainCameraToUICameraPosition(BaseCar car)
	{
		Vector3 v3 = m_camera.WorldToScreenPoint(car.View.CarTransform.position);
		// Depth is dropped so that only screen x and y carry over to the UI camera.
		v3 = new Vector3(v3.x, v3.y, 0);
		v3 = m_uiCamera.ScreenToWorldPoint(v3);
		return v3;
	}
}
