using System;

/// <summary>
/// The race buff bought in the race shop (CurrentBuff) and what it gives the next race.
/// </summary>
public class BuffManager
{
    private static BuffManager m_instance = new BuffManager();

    public static BuffManager Instance
    {
        get { return m_instance; }
    }

    public BuffConfig CurrentBuff { get; set; }

    public void SetRandomBuff()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// With a car buff, the car it lends (its Value is the car's int id) at that car's top level.
    /// </summary>
    public bool GetBuffCar(out string p_carId, out int p_carLevel)
    {
        p_carId = null;
        p_carLevel = 0;
        BuffConfig l_buff = CurrentBuff;
        if (l_buff == null || l_buff.Type != BuffType.Car)
        {
            return false;
        }
        p_carId = CarConfigManager.Instance.GetStrId((int)l_buff.Value);
        CarUpgradeConfig l_levelOne = CarUpgradeManager.Instance.GetUpgradeConfig(p_carId, 1);
        p_carLevel = l_levelOne == null ? 1 : l_levelOne.MaxLevel;
        return !string.IsNullOrEmpty(p_carId);
    }

    public int GetBuffNitro(BuffConfig p_buff)
    {
        return p_buff != null && p_buff.Type == BuffType.Nitro ? (int)p_buff.Value : 0;
    }

    public int GetBuffFuel(BuffConfig p_buff)
    {
        return p_buff != null && p_buff.Type == BuffType.Fuel ? (int)p_buff.Value : 0;
    }
}
