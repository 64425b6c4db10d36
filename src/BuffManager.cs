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

    public bool GetBuffCar(out string p_carId, out int p_carLevel)
    {
        throw new NotImplementedException();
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
