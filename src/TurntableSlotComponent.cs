using System;
using UnityEngine;

/// <summary>
/// One slot of the turntable, showing its award.
/// </summary>
public class TurntableSlotComponent : MonoBehaviour
{
    public void Init(int slotIndex, int carIndex, TurntableAward award)
    {
        throw new NotImplementedException();
    }

    /// <summary>   Whether this slot holds the goods a spin returned.   **/
    public bool IsSelectedSlot(int goodsId, int goodsType, string goodsName)
    {
        throw new NotImplementedException();
    }
}
