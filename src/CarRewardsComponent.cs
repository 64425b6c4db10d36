using System;
using UnityEngine;

/// <summary>
/// Results panel part that shows a car unlocked by the race, or the bonus race reward.
/// </summary>
public class CarRewardsComponent : MonoBehaviour
{
    public void SetTitle(string title)
    {
        throw new NotImplementedException();
    }

    public void SetNextButton(bool hasUpgrade, bool hasRewards)
    {
        throw new NotImplementedException();
    }

    public void SetCar(string carId)
    {
        throw new NotImplementedException();
    }

    public void SetBonusRace(FreeGiftResource bonus)
    {
        throw new NotImplementedException();
    }
}
