using UnityEngine;

/// <summary>
/// Collidable on a car model. SpeedBoost is the gain when hit from behind; LateralForce and
/// LateralSpeedLoss apply on side hits; SpeedLoss and SpeedDifferenceFactor on front hits.
/// </summary>
public class CarCollidable : Collidable
{
	public float SpeedLoss;
	public float SpeedDifferenceFactor;
	public float LateralSpeedLoss;

	public ICarTrackView View { get; private set; }

	public override Type type
	{
		get { return Type.Car; }
	}

	public void Initialize(ICarTrackView p_view)
	{
		View = p_view;
	}

	public float GetCurrentSpeed()
	{
		return View.Controller.CurrentSpeed;
	}

	public float GetCurrentSpeedInKPH()
	{
		return View.Controller.CurrentSpeedKPH;
	}

	public void SetColliderState(bool p_enabled)
	{
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = p_enabled;
		}
	}
}
