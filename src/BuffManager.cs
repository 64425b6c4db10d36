using System.Collections.Generic;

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

    private List<BuffConfig> m_configs;

    private BuffConfig m_currentBuff;

    private BuffManager()
    {
        BuffConfig[] l_configs = Resourcer.LoadConfig<BuffConfig>("Data/BuffConfig");
        m_configs = l_configs == null ? new List<BuffConfig>() : new List<BuffConfig>(l_configs);
    }

    /// <summary>
    /// Kept in the profile (BuffID) until the race that uses it starts, so a saved buff comes back
    /// after a restart.
    /// </summary>
    public BuffConfig CurrentBuff
    {
        get
        {
            if (m_currentBuff == null && UserProfilePersistence.Instance.UserProfile != null && UserProfilePersistence.Instance.UserProfile.BuffID != 0)
            {
                m_currentBuff = m_configs.Find((p) => { return p.BuffId == UserProfilePersistence.Instance.UserProfile.BuffID; });
            }
            return m_currentBuff;
        }
        set
        {
            m_currentBuff = value;
        }
    }

    /// <summary>
    /// One buff of Data/BuffConfig at random becomes the current one, in place of any other.
    /// </summary>
    public void SetRandomBuff()
    {
        if (m_configs.Count == 0)
        {
            return;
        }
        CurrentBuff = m_configs[UnityEngine.Random.Range(0, m_configs.Count)];
        UserProfilePersistence.Instance.UserProfile.BuffID = CurrentBuff.BuffId;
        UserProfilePersistence.Instance.CommitProfile();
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
