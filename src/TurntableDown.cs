using System;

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

    public bool IsAvaiable()
    {
        throw new NotImplementedException();
    }

    public void ChangeCarIndex()
    {
        throw new NotImplementedException();
    }

    public int GetCarIndex()
    {
        throw new NotImplementedException();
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
