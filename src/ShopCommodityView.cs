using System;
using UnityEngine;

/// <summary>
/// The coin and diamond shop ("shopCommodity" panel): its commodity slots and, for money items,
/// the payment channel tabs.
/// </summary>
public class ShopCommodityView : MonoBehaviour
{
    public enum ShopType
    {
        Gold,
        Diamond,
    }

    /// <summary>   Index of the selected payment channel tab.   **/
    public int ChannelPayIndex { get; private set; }

    public void SetShopType(ShopType type)
    {
        throw new NotImplementedException();
    }

    public void OpenDiamondShop()
    {
        throw new NotImplementedException();
    }

    public void OnClickChannelPaySlot(int index)
    {
        throw new NotImplementedException();
    }

    /// <summary>   The pay method id of the selected channel tab, for BuyShopCommodity.   **/
    public int GetCurrentMethodId()
    {
        throw new NotImplementedException();
    }
}
