using UnityEngine;
using com.branevia.retroracers.model.item.game;

/// <summary>
/// A car as game data: its model prefab and base stats. ItemId is the car's string id.
/// </summary>
public class CarModel : GameItem
{
    public GameObject ModelPrefab;
    public MotorType MotorType;
    public float MaxSpeedInKPH;
    public float ZeroToMaxSpeedInSeconds;
    public float TurningStrength;
    public float TankCapacity;
    public NitroEngineData NitroData;

    /// <summary>
    /// The car's string id: callers pass it where a car id is expected (CarUpgradeManager,
    /// CarModelDataList.GetNamedModel with the AI car ids).
    /// </summary>
    public string Name
    {
        get { return ItemId; }
    }
}
