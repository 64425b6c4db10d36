using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every car model of the game, referenced from the scene's ResourceMapper.
/// </summary>
public class CarModelDataList : ScriptableObject
{
    public List<CarModel> CarModels;
    /// <summary>Share of a car's length used as the gap for collisions from behind.</summary>
    public float CarLengthOffsetForBackCollision;

    /// <summary>Returns the model whose Name matches, or null.</summary>
    public CarModel GetNamedModel(string p_name)
    {
        return CarModels.Find(p => p != null && p.Name == p_name);
    }
}
