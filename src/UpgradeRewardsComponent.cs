using System;
using UnityEngine;

/// <summary>
/// Results panel part that shows the upgrades the race unlocked.
/// </summary>
public class UpgradeRewardsComponent : MonoBehaviour
{
    public void SetTitle(string title)
    {
        throw new NotImplementedException();
    }

    public void SetUpgrades(Animation animation)
    {
        throw new NotImplementedException();
    }

    public void SetShowRewards(bool showRewards)
    {
        throw new NotImplementedException();
    }
}
