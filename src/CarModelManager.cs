using UnityEngine;

/// <summary>
/// Picks car models for enemies that have none set in the race data.
/// </summary>
public class CarModelManager : MonoBehaviour
{
	public CarModel GetRandomModel()
	{
		var models = RRApplication.Instance.Resources.CarModelList.CarModels;
		return models[Random.Range(0, models.Count)];
	}
}
