/*
 * Looks up per-level configuration for three car part kinds (engine, fuel tank, wheel), turns the
 * player's saved part levels into stat values, and spends currency and items to raise a part by
 * one level. A lazily created singleton loads the CarUnitConfig table the first time instance is
 * read, and lookups then scan that list by unit type and level. Current part levels come from
 * UserProfilePersistence, and an upgrade is written back there after the currency, item and
 * money-flow logging calls. Engine speed is multiplied by CarUpgradeManager's speed masking factor
 * wherever it is produced.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region SaveUserData
/// <summary>
/// Saved entry for one owned part: its unit type and current level, serializable so it can be
/// stored in the user profile's CarUnitList.
/// </summary>
[System.Serializable]
public class CarUnit 
{
	public int UnitType;
	public int Level;
}
#endregion

#region configData
/// <summary>
/// One row of the part table, keyed by UnitType and Level. The cost fields on the row for level L
/// are what UpgradeCarUnit charges to move the part from L to L+1.
/// </summary>
public class CarUnitConfig
{
	public int CarUnitID;
	public int UnitType;
	public int Level;
	public int ItemID;
	public int ItemCount;
	public int Coin;
	public int Diamond;
    public float MaxSpeed;
    public float MaxFuel;
    public float Steering;
}
#endregion

public class CarUnitManager  
{
    /// <summary>
    /// Created on the first read of instance, not when the type loads.
    /// </summary>
    private static CarUnitManager m_instance;

    /// <summary>
    /// Stays null when the config load returns null; lookups then return null and GetUnitMaxLevel
    /// returns 0.
    /// </summary>
    private List<CarUnitConfig> m_configs;

    public CarUnitManager()
	{
    }

    public static CarUnitManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new CarUnitManager();
                // Init runs before the instance is returned, so the table is loaded before any
                // caller can look anything up.
                m_instance.Init();
            }
            return m_instance;
        }
    }

    private void Init()
    {
        CarUnitConfig[] l_config = Resourcer.LoadConfig<CarUnitConfig>("Data/CarUnitConfig");
        if (l_config != null)
        {
            m_configs = new List<CarUnitConfig>(l_config);
        }
    }

    public CarUnitConfig GetCarUnitInfo(int unitType)
    {
        // The level comes from the saved profile; if the table has no row for that type and level,
        // the result is null.
        int l_lv = UserProfilePersistence.Instance.GetCarUnitLevel(unitType);
        return GetCarUnitConfig(unitType, l_lv);
    }

    public CarUnitConfig GetCarUnitConfig(int unitType , int level)
    {
        if (m_configs != null)
        {
            // Find returns the first matching row, so if two rows share a type and level, the
            // earlier one wins.
            return m_configs.Find((p) => { return p.UnitType == unitType && p.Level == level; });
        }
        return null;
    }

    /// <summary>
    /// Expects a non-null config; GetUnitValue(int) passes the result of GetCarUnitInfo straight
    /// in. Only the stat that belongs to the unit type is read, and an unknown type gives 0. For
    /// example, an engine with MaxSpeed 20 and a factor of 0.55 returns 11.
    /// </summary>
    public float GetUnitValue(CarUnitConfig config)
    {
        if (config.UnitType == (int)CarUnitType.Engine)
        {
            return config.MaxSpeed * CarUpgradeManager.Instance.GetSpeedMaskingFactor(); 
        }
        else if (config.UnitType == (int)CarUnitType.FuelTank)
        {
            return config.MaxFuel;
        }
        else if (config.UnitType == (int)CarUnitType.Wheel)
        {
            return config.Steering;
        }
        return 0;
    }

    public float GetUnitValue(int unitType)
    {
        CarUnitConfig l_info = GetCarUnitInfo(unitType);
        return GetUnitValue(l_info);
    }

    public float GetUnitShowValue(CarUnitConfig config)
    {
        float l_val = GetUnitValue(config);

        if (config.UnitType == (int)CarUnitType.Wheel)
        {
            // Only wheel grip is scaled for display, so a Steering value of 0.35 shows as 3.5.
            // Other units show their raw value.
            l_val = l_val * 10f;
        }
        return l_val;
    }

    public string GetUnitName(int unitType)
    {
        if (unitType == (int)CarUnitType.Engine)
        {
            return TextLocalization.Localize("unit_engine");
        }
        else if (unitType == (int)CarUnitType.FuelTank)
        {
            return TextLocalization.Localize("unit_fuelTank");
        }
        else if (unitType == (int)CarUnitType.Wheel)
        {
            return TextLocalization.Localize("unit_wheel");
        }

        // An unknown unit type gives an empty name, and GetUnitPropertyName does the same below.
        return string.Empty;
    }

    public string GetUnitPropertyName(int unitType)
    {
        if (unitType == (int)CarUnitType.Engine)
        {
            return TextLocalization.Localize("top_speed");
        }
        else if (unitType == (int)CarUnitType.FuelTank)
        {
            return TextLocalization.Localize("fuel");
        }
        else if (unitType == (int)CarUnitType.Wheel)
        {
            return TextLocalization.Localize("grip");
        }
        return string.Empty;
    }

    /// <summary>
    /// Takes the highest Level among the rows for this type. It returns 0 when the table is missing
    /// or the type has no rows.
    /// </summary>
    public int GetUnitMaxLevel(int unitType)
    {
        int maxLv = 0;
        if (m_configs != null)
        {
            for (int i = 0; i < m_configs.Count; ++i)
            {
                if (m_configs[i].UnitType == unitType && m_configs[i].Level > maxLv)
                {
                    maxLv = m_configs[i].Level;
                }
            }
        }

        return maxLv;
    }

    /// <summary>
    /// Builds one slot per UpgradeType value and indexes the slots by the enum's integer value. All
    /// three stats from each owned part's row are added in, so a row adds its speed, fuel and
    /// steering figures whatever its unit type is.
    /// </summary>
    public List<float> GetCarUnitProperty()
    {
        List<float> result = new List<float>();

        int values = Enum.GetValues(typeof(UpgradeType)).Length;
        for (int i = 0; i < values; ++i)
        {
            result.Add(0);
        }

        // A null part list leaves every slot at zero.
        List<CarUnit> l_carUnits = UserProfilePersistence.Instance.UserProfile.CarUnitList;
        if (l_carUnits != null)
        {
                     
            for (int i = 0; i < l_carUnits.Count; ++i)
            {
                CarUnitConfig l_config = GetCarUnitConfig(l_carUnits[i].UnitType, l_carUnits[i].Level);
                if (l_config != null)
                {
                    result[(int)UpgradeType.MaxSpeed] += l_config.MaxSpeed * CarUpgradeManager.Instance.GetSpeedMaskingFactor();
                    result[(int)UpgradeType.MaxFuel] += l_config.MaxFuel;
                    result[(int)UpgradeType.Steering] += l_config.Steering;
                }
            }
        }

        return result;
    }

    public void UpgradeCarUnit(CarUnitConfig unitConfig)
    {
        // If the table has no row for the next level, the part is already at its top level, and
        // the method returns before anything is charged.
        if (GetCarUnitConfig(unitConfig.UnitType, unitConfig.Level + 1) == null)
        {
            return;
        }

        int l_cointype = 0;
        int l_coinexpended = 0;
        int l_restcoin = 0;

        if (unitConfig.Coin > 0)
        {
            l_cointype = 2;
            l_coinexpended = unitConfig.Coin;
            CurrencyManager.Instance.AddCoin(-unitConfig.Coin, false, true);
            l_restcoin = CurrencyManager.Instance.GetCoin();
        }

        // This check runs after the coin check. If a row has both costs, both are deducted, but
        // the logged type, amount and balance are the diamond ones.
        if (unitConfig.Diamond > 0)
        {
            l_cointype = 1;
            l_coinexpended = unitConfig.Diamond;
            CurrencyManager.Instance.AddDiamond(-unitConfig.Diamond, false, true);
            l_restcoin = CurrencyManager.Instance.GetDiamond();
        }


        // The item cost is deducted every time, as a change of zero when the row needs no item.
        ItemManager.Instance.ChangeItemCount(unitConfig.ItemID, -unitConfig.ItemCount, false);

        HSDKManager.DlogMoneyFlow(ExpManager.Instance.GetPlayerLevel(),
            l_cointype,
            l_coinexpended,
            l_restcoin,
            1, 30, 0, string.Empty);


        // The new level is saved only after every charge and the log call.
        UserProfilePersistence.Instance.UpdateCarUnitUpgrade(unitConfig.UnitType, unitConfig.Level + 1, true);
    }
}
