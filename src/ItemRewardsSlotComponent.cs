using System;
using UnityEngine;

/// <summary>
/// One reward slot: a sprite or an award name with a count, or a car.
/// </summary>
public class ItemRewardsSlotComponent : MonoBehaviour
{
    public void SetData(Sprite sprite, int count, int extra)
    {
        throw new NotImplementedException();
    }

    public void SetData(string awardName, int count, int extra)
    {
        throw new NotImplementedException();
    }

    public void SetData(int carId)
    {
        throw new NotImplementedException();
    }
}
