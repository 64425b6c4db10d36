/// <summary>
/// The turntable activity: its slots, the spin cost (costType 1 or 85 coins, 2 diamonds) and the
/// daily spin limit.
/// </summary>
public class TurntableDown
{
    public int actId;

    public TurntableAward[] award;

    public int costType;

    public int costNumber;

    public int dayMaxNum;

    private int m_carIndex = -1;

    /// <summary>   Open while it has slots to spin for.   **/
    public bool IsAvaiable()
    {
        return award != null && award.Length > 0;
    }

    /// <summary>   Finds the slot that holds a car (the wheel's highlighted prize), -1 without one.   **/
    public void ChangeCarIndex()
    {
        m_carIndex = award == null ? -1 : System.Array.FindIndex(award, it => it.goodsType == (int)CommodityType.Car);
    }

    public int GetCarIndex()
    {
        return m_carIndex;
    }
}

/// <summary>
/// One slot of the turntable, matched against StartTurntableDown by TurntableSlotComponent.
/// </summary>
public class TurntableAward
{
    public int goodsId;

    public string goodsName;

    public int goodsNum;

    public int goodsType;
}
