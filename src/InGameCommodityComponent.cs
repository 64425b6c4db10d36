using System;
using UnityEngine;

/// <summary>
/// One commodity offered in the endless race HUD.
/// </summary>
public class InGameCommodityComponent : MonoBehaviour
{
    public void Init(CommodityConfig config)
    {
        throw new NotImplementedException();
    }
}
