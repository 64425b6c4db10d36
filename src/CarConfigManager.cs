using System;
using System.Collections.Generic;
using UnityEngine;
using com.branevia.platform;

/// <summary>
/// Car table (Data/CarConfig): lookups between the int and string car ids, ownership checks, and
/// car purchase and exchange.
/// </summary>
public class CarConfigManager
{
    private static CarConfigManager m_instance;

    private List<CarConfig> m_configs;

    /// <summary>
    /// Raised with the string id of each car the player gets.
    /// </summary>
    public Action<string> OnGetCar;

    /// <summary>
    /// Car whose unlock animation the garage plays next time it shows that car; cleared there.
    /// </summary>
    public string unlockAnimCarId;

    public static CarConfigManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new CarConfigManager();
                m_instance.Init();
            }
            return m_instance;
        }
    }

    private void Init()
    {
        CarConfig[] l_configs = Resourcer.LoadConfig<CarConfig>("Data/CarConfig");
        m_configs = l_configs == null ? new List<CarConfig>() : new List<CarConfig>(l_configs);
    }

    public CarConfig GetCarConfig(int p_carId)
    {
        return m_configs.Find((p) => { return p.IntID == p_carId; });
    }

    public CarConfig GetCarConfig(string p_carId)
    {
        return m_configs.Find((p) => { return p.StringID == p_carId; });
    }

    public CarConfig GetCarInfoByPieceID(int p_pieceId)
    {
        return m_configs.Find((p) => { return p.pieceID == p_pieceId; });
    }

    /// <summary>
    /// 0 for an unknown string id.
    /// </summary>
    public int GetIntId(string p_carId)
    {
        CarConfig l_config = GetCarConfig(p_carId);
        return l_config == null ? 0 : l_config.IntID;
    }

    /// <summary>
    /// Null for an unknown int id.
    /// </summary>
    public string GetStrId(int p_carId)
    {
        CarConfig l_config = GetCarConfig(p_carId);
        return l_config == null ? null : l_config.StringID;
    }

    /// <summary>
    /// Whether the player owns the car; owned cars are the player items keyed by string id.
    /// </summary>
    public bool HasCar(int p_carId)
    {
        string l_strId = GetStrId(p_carId);
        return !string.IsNullOrEmpty(l_strId) && PlayerItemContainer.Instance.HasPlayerItem(l_strId);
    }

    public void BuyCar(string p_carId, bool p_save)
    {
        throw new NotImplementedException();
    }

    public bool CheckHasCarAndExchange(string p_carId, bool p_save = false)
    {
        throw new NotImplementedException();
    }

    public FreeGiftResource GetCarExchange(string p_carId)
    {
        throw new NotImplementedException();
    }

    /// <summary>   The skill (Data/SkillConfig id) of the car; 0 for a car without one.   **/
    public int GetCarSkillId(string p_carId)
    {
        CarConfig config = GetCarConfig(p_carId);
        return config == null ? 0 : config.SkillId;
    }

    /// <summary>   The string ids of the cars the player holds in the garage.   **/
    public List<string> GetGarageCarStrIds()
    {
        return m_configs.FindAll(p => PlayerItemContainer.Instance.HasPlayerItem(p.StringID)).ConvertAll(p => p.StringID);
    }

    /// <summary>   The string ids of the cars the garage offers: those that can be bought.   **/
    public List<string> GetShowCarIds()
    {
        return m_configs.FindAll(p => p.CanBuy).ConvertAll(p => p.StringID);
    }

    /// <summary>The player's rating: the shown top speed of every car owned, at its level.</summary>
    public int GetPlayerCombat()
    {
        int combat = 0;
        foreach (PlayerCarModel car in UserProfilePersistence.Instance.UserProfile.Cars)
        {
            CarModel model = GameItemContainer.Instance.GetGameItem<CarModel>(car.BaseGameItemId);
            combat += CarUpgradeManager.Instance.GetMaskedCarSpeed(model, CarUpgradeManager.Instance.GetPlayerCarLevel(car.BaseGameItemId));
        }
        return combat;
    }

    /// <summary>
    /// Puts the car's own effect (Resources "Prefabs/CarEffects/&lt;car id&gt;") on its model, scaled
    /// with it; null for a car without one.
    /// </summary>
    public GameObject AddCarEffect(string p_carId, GameObject p_carModel, float p_scale)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/CarEffects/" + p_carId);
        if (prefab == null)
            return null;
        GameObject effect = UnityEngine.Object.Instantiate(prefab, p_carModel.transform);
        effect.transform.localScale = Vector3.one * p_scale;
        return effect;
    }
}
