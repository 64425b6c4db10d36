using System;
using UnityEngine;

/// <summary>
/// One upgrade button of the upgrade view.
/// </summary>
public class UpgradeButtonComponent : MonoBehaviour
{
    public void SetUpgrade(bool p_refresh)
    {
        throw new NotImplementedException();
    }
}
