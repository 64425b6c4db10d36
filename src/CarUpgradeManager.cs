/*
 * Holds the per-car, per-level upgrade table and derives car stats and displayed speeds from it.
 * The singleton is built eagerly by the static field initializer, whose constructor loads the
 * CarUpgradeConfig table. Lookups search that list by numeric car id and level, and the string-id
 * overloads convert through CarConfigManager first. UpgradeCar charges the row's cost, submits
 * task progress, logs, saves level+1 to the profile, runs the success callback and may broadcast
 * that the car reached its top level. The speed-masking helpers combine a car model's base km/h
 * speed with upgrade rows and a global masking factor taken from the application or map
 * configuration.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region SaveUserData
[System.Serializable]
public class CarUpgrade
{
    public int CarId;
    public int32_2 Level;
}

#endregion

#region configData
/// <summary>
/// One upgrade row for a car at one Level. Its stat fields are bonuses added to the CarModel base,
/// as GetRealMaxSpeed shows, and its Coin and Diamond are charged when upgrading away from this
/// Level. MaxLevel is read from the level 1 row.
/// </summary>
public class CarUpgradeConfig
{
    public int CarLevelId;
    public int CarId;
    public int Star;
    public int MaxLevel;
    public int Level;
    public int Coin;
    public int Diamond;
    public float MaxSpeed;
    public float CarAcceleration;
    public float Steering;
    public float NitroMaxSpeed;
    public float MaxFuel;
}
#endregion

public class CarUpgradeManager
{
    /// <summary>
    /// The static initializer calls the constructor while m_instance is still null, so the guard
    /// passes and the table loads. Any later new CarUpgradeManager() logs an error and skips
    /// loading.
    /// </summary>
    private static CarUpgradeManager m_instance = new CarUpgradeManager();
    public static CarUpgradeManager Instance { get { return m_instance; } }
    List<CarUpgradeConfig> m_configs;

    public CarUpgradeManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get CarUpgradeManager");
            return;
        }
        InitConfig();
    }

    /// 初始化升级配置
    private void InitConfig()
    {
        CarUpgradeConfig[] l_configs = Resourcer.LoadConfig<CarUpgradeConfig>("Data/CarUpgradeConfig");
        // A missing table leaves m_configs null.
        if (l_configs == null) { m_configs = null; return; }
        m_configs = new List<CarUpgradeConfig>(l_configs);
    }

    /// 获得car当前等级的基础升级属性
    public CarUpgradeConfig GetUpgradeConfig(int p_carId)
    {
        int l_level = UserProfilePersistence.Instance.GetCarCurLevel(p_carId);
        return GetUpgradeConfig(p_carId, l_level);
    }

    /// 获得car当前等级的基础升级属性
    public CarUpgradeConfig GetUpgradeConfig(string p_carStrId)
    {
        int l_carId = CarConfigManager.Instance.GetIntId(p_carStrId);
        return GetUpgradeConfig(l_carId);
    }

    /// 获得car某些基础升级属性
    public CarUpgradeConfig GetUpgradeConfig(int p_carId, int p_carLevel)
    {
        // Returns the first row with this car id and level, or null when no row matches.
        return m_configs.Find((p) => { return p.CarId == p_carId && p.Level == p_carLevel; });
    }

    /// 获得car某些基础升级属性
    public CarUpgradeConfig GetUpgradeConfig(string p_carStrId, int p_carLevel)
    {
        int l_carId = CarConfigManager.Instance.GetIntId(p_carStrId);
        return GetUpgradeConfig(l_carId, p_carLevel);
    }

    /// 升级
    public void UpgradeCar(CarUpgradeConfig p_upgradeConfig, Action p_upgradeSuccess)
    {
        // 写Dlog
        int l_cointype = 0;
        int l_coinexpended = 0;
        int l_restcoin = 0;
        string l_moneyflow_upgrade_car = "moneyflow_upgrade_car";
        string l_key = p_upgradeConfig.CarId.ToString();
        // The subkey is the level the car will have after this upgrade.
        string[] l_subkey = new string[1] { (p_upgradeConfig.Level + 1).ToString() };

        if (p_upgradeConfig.Coin > 0)
        {
            l_cointype = 2;
            l_coinexpended = p_upgradeConfig.Coin;
            CurrencyManager.Instance.AddCoin(-p_upgradeConfig.Coin, false, true);
            l_restcoin = CurrencyManager.Instance.GetCoin();
        }

        if (p_upgradeConfig.Diamond > 0)
        {
            // This runs after the coin branch, so when a row has both costs the log records the
            // diamond charge.
            l_cointype = 1;
            l_coinexpended = p_upgradeConfig.Diamond;
            CurrencyManager.Instance.AddDiamond(-p_upgradeConfig.Diamond, false, true);
            l_restcoin = CurrencyManager.Instance.GetDiamond();
        }


        // Each single upgrade adds one to the car upgrade task's progress.
        TaskManager.instance.SubmitTask(TaskSubType.UpgreadeCar, p_upgradeConfig.CarId.ToString(), string.Empty, 1, true, true);
        // Dlog
        HSDKManager.DlogCustomEventFlow(l_moneyflow_upgrade_car, l_key, l_subkey[0], string.Empty);

        HSDKManager.DlogMoneyFlow(ExpManager.Instance.GetPlayerLevel(),
            l_cointype,
            l_coinexpended,
            l_restcoin,
            1, 12, 0, string.Empty);

        // The new level is saved before the callback runs, so the callback sees the upgraded
        // level.
        UserProfilePersistence.Instance.UpdateCarUpgrade(p_upgradeConfig.CarId, p_upgradeConfig.Level + 1, true);
        p_upgradeSuccess.SafeCall();

        // Receives the pre-upgrade row, and its Level+1 == MaxLevel check detects that this step
        // reached the top level.
        BroadcastMaxUpgradeCar(p_upgradeConfig);
    }

    public void MaxUpgradeCar(CarUpgradeConfig p_upgradeConfig)
    {
        // Grants all remaining levels at once with no charge. For example, Level 3 with MaxLevel
        // 10 submits 7 task steps and saves level 10. The broadcast below fires only when the row
        // was one level below the top.
        TaskManager.instance.SubmitTask(TaskSubType.UpgreadeCar, p_upgradeConfig.CarId.ToString(), string.Empty, p_upgradeConfig.MaxLevel - p_upgradeConfig.Level, true, true);
        UserProfilePersistence.Instance.UpdateCarUpgrade(p_upgradeConfig.CarId, p_upgradeConfig.MaxLevel, true);
        BroadcastMaxUpgradeCar(p_upgradeConfig);
    }

    private void BroadcastMaxUpgradeCar(CarUpgradeConfig p_upgradeConfig)
    {
        if (p_upgradeConfig.Level + 1 == p_upgradeConfig.MaxLevel)
        {
            CarConfig l_config = CarConfigManager.Instance.GetCarConfig(p_upgradeConfig.CarId);
            Dictionary<string, string> l_dicValues = new Dictionary<string, string>();
            l_dicValues.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
            l_dicValues.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), p_upgradeConfig.Star.ToString());
            // The car name is localized from the car's StringID plus "_name".
            l_dicValues.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(l_config.StringID + "_name"));

            BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Car_MaxLevel, l_dicValues);
        }
    }

    /// 获取车在某个等级的属性
    /// 里面包含区别于CarConfig的属性和经升级影响的数值
    /// 例如：最大车速
    public List<float> GetCarUpgradeProperty(string p_carId, int p_carLevel)
    {
        List<float> result = new List<float>();

        // One zero slot per UpgradeType value, so a missing row gives all zeros.
        int values = Enum.GetValues(typeof(UpgradeType)).Length;
        for (int i = 0; i < values; ++i )
        {
            result.Add(0);
        }

        CarUpgradeConfig l_config = GetUpgradeConfig(p_carId, p_carLevel);
        if (l_config != null)
        {
            // Values are copied from the single row, not accumulated as the part totals are.
            result[(int)UpgradeType.MaxSpeed] = l_config.MaxSpeed;
            result[(int)UpgradeType.CarAcceleration] = l_config.CarAcceleration;
            result[(int)UpgradeType.Steering] = l_config.Steering;
            result[(int)UpgradeType.NitroMaxSpeed] = l_config.NitroMaxSpeed;
            result[(int)UpgradeType.MaxFuel] = l_config.MaxFuel;
        }
        return result;
    }

    /// 获取车当前等级的属性
    /// 里面包含区别于CarConfig的属性和经升级影响的数值
    /// 例如：最大车速
    public List<float> GetPlayerCarUpgradeProperty(string p_carId)
    {
        int l_carId = CarConfigManager.Instance.GetIntId(p_carId);
        int l_carLv = UserProfilePersistence.Instance.GetCarCurLevel(l_carId);
        // The int overload converts the id back to a string before the row lookup.
        return GetCarUpgradeProperty(l_carId, l_carLv);
    }

    /// 获取车当前等级
    public int GetPlayerCarLevel(string p_carStrId)
    {
        int l_carId = CarConfigManager.Instance.GetIntId(p_carStrId);
        return UserProfilePersistence.Instance.GetCarCurLevel(l_carId);
    }

    /// 获取车在p_carLevel级时性能提升
    public List<float> GetCarUpgradeProperty(int p_carId, int p_carLevel)
    {
        string l_carId = CarConfigManager.Instance.GetStrId(p_carId);
        return GetCarUpgradeProperty(l_carId, p_carLevel);
    }

    /// 获取最满级时的车辆性能提升
    public List<float> GetMaxLevelCarUpgradeProperty(string p_carId)
    {
        CarUpgradeConfig l_upgradeConfig = GetUpgradeConfig(p_carId, 1);
        // The top level is read from the car's level 1 row, so that row must exist.
        return GetCarUpgradeProperty(p_carId, l_upgradeConfig.MaxLevel);
    }

    /// 获取车当前级别时性能提升
    public List<float> GetPlayerCarUpgradeProperty(int p_carId)
    {        
        int l_carLv = UserProfilePersistence.Instance.GetCarCurLevel(p_carId);
        return GetCarUpgradeProperty(p_carId, l_carLv);
    }

    /// 获取4星车辆ID, 如果未找到返回0
    public int GetFourStarCarID()
    {
        if (m_configs != null)
        {
            for (int i = 0; i < m_configs.Count; ++i)
            {
                // Returns the car id of the first row in table order with Star 4, or 0 when there
                // is none.
                if (m_configs[i].Star == 4)
                {
                    return m_configs[i].CarId;
                }
            }
        }
        return 0;
    }

    /// 获得修正系数.
    public float GetSpeedMaskingFactor()
    {
        // The application configuration is checked first, then the map configuration, and 0.55 is
        // used when neither instance exists.
        if (RRApplication.Instance != null) { return RRApplication.Instance.Configuration.SpeedMaskingFactor; }
        if (RRMap.Instance != null) { return RRMap.Instance.Configuration.SpeedMaskingFactor; }
        return 0.55f;
    }

    /// 返回考虑车辆以及等级信息的性能修正系数.
    public float GetSpeedMaskingFactor(CarModel model, int level)
    {
        CarUpgradeConfig l_levelOne = GetUpgradeConfig(model.Name, 1);
        CarUpgradeConfig l_maxLevel = GetUpgradeConfig(model.Name, l_levelOne.MaxLevel);
        CarUpgradeConfig l_curLevel = GetUpgradeConfig(model.Name, level);

        // The masked speed is (base − 2·maxBonus + 3·curBonus)·factor. With base 200, max bonus
        // 20, current bonus 10 and factor 0.55, this is 190·0.55 = 104.5. The current top speed is
        // 210, so the result is about 0.498. At the top level the numerator becomes (base +
        // maxBonus)·factor, so the result equals the global factor.
        float l_maskSpeed = (model.MaxSpeedInKPH - 2 * l_maxLevel.MaxSpeed + l_curLevel.MaxSpeed * 3) * GetSpeedMaskingFactor();
        float l_curMaxSpeed = model.MaxSpeedInKPH + l_curLevel.MaxSpeed;

        float factor = l_maskSpeed / l_curMaxSpeed;
        return factor;
    }

    /// 返回最初级的遮罩后的最高速度.
    public int GetMaskedCarSpeed(CarModel model)
    {
        CarUpgradeConfig l_levelOne = GetUpgradeConfig(model.Name, 1);
        CarUpgradeConfig l_maxLevel = GetUpgradeConfig(model.Name, l_levelOne.MaxLevel);
        // This is the level 1 baseline with no current bonus. With base 200 and max bonus 20 it is
        // round(160·0.55) = 88.
        int l_maskSpeed = Mathf.RoundToInt((model.MaxSpeedInKPH - 2 * l_maxLevel.MaxSpeed) * GetSpeedMaskingFactor());
        return l_maskSpeed;
    }

    /// 返回车辆最高速度,遮罩且考虑等级信息.
    /// 注，该最高速度参考车辆升级预览处的最高速度.
    public int GetMaskedCarSpeed(CarModel model, int level)
    {
        CarUpgradeConfig l_curLevel = GetUpgradeConfig(model.Name, level);
        // Adds round(3·curBonus·factor) to the baseline. A bonus of 12 gives round(19.8) = 20, so
        // the result is 108, close to the unrounded 107.8 from the formula in the factor method
        // above.
        return GetMaskedCarSpeed(model) + Mathf.RoundToInt(l_curLevel.MaxSpeed * 3 * GetSpeedMaskingFactor());
    }

    /// 返回车辆最高速度,用于显示
    public float GetMaskedCarSpeed(CarModel model, int level, float speed)
    {
        if (level <= 0)
        {
            // A level of zero or less skips the per-level lookup and uses only the global factor.
            return speed * GetSpeedMaskingFactor();
        }
        return speed * GetSpeedMaskingFactor(model, level);
    }

    /// 获取车辆当前经过升级后的速度因数
    public float GetMaxSpeedFactor(string carId, int level)
    {
        // Uses slot 1 of the property lists for both the given level and the top level. The result
        // is (base + value)/(base + maxvalue), so base 200, value 10 and max 20 give 210/220 ≈
        // 0.955, and the result reaches 1 at the top level.
        float value = GetCarUpgradeProperty(carId, level)[1];
        float maxvalue = GetMaxLevelCarUpgradeProperty(carId)[1];
        CarModel model = GameItemContainer.Instance.GetGameItem<CarModel>(carId);
        float factor = (model.MaxSpeedInKPH + value) / (model.MaxSpeedInKPH + maxvalue);
        return factor;
    }

    /// 获取车辆当前经过升级后的真实最高速度
    public float GetRealMaxSpeed(string carId, int level)
    {
        float value = GetCarUpgradeProperty(carId, level)[(int)UpgradeType.MaxSpeed];
        CarModel model = GameItemContainer.Instance.GetGameItem<CarModel>(carId);
        // The real top speed is the unmasked base km/h plus the level's MaxSpeed bonus.
        return model.MaxSpeedInKPH + value;
    }
}
