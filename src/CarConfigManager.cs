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

    /// <summary>
    /// Pays the car's coin and diamond price and gives the car; an unknown or owned car is left alone.
    /// </summary>
    public void BuyCar(string p_carId, bool p_save)
    {
        CarConfig l_config = GetCarConfig(p_carId);
        if (l_config == null || HasCar(l_config.IntID))
        {
            return;
        }
        if (l_config.Coin > 0)
        {
            CurrencyManager.Instance.AddCoin(-l_config.Coin, false, true);
        }
        if (l_config.Diamond > 0)
        {
            CurrencyManager.Instance.AddDiamond(-l_config.Diamond, false, true);
        }
        PlayerItemValidator.GiveCar(p_carId, p_save);
    }

    /// <summary>
    /// For a car the player already owns, gives its exchange instead and returns true; false when
    /// the car is still to be given.
    /// </summary>
    public bool CheckHasCarAndExchange(string p_carId, bool p_save = false)
    {
        CarConfig l_config = GetCarConfig(p_carId);
        if (l_config == null || !HasCar(l_config.IntID))
        {
            return false;
        }
        ItemManager.Instance.AddItems(GetCarExchange(p_carId), DlogMoneyFlowReason.None, DlogItemFlowReason.None, p_save);
        return true;
    }

    /// <summary>
    /// What a car that is had twice turns into: its price.
    /// </summary>
    public FreeGiftResource GetCarExchange(string p_carId)
    {
        CarConfig l_config = GetCarConfig(p_carId);
        FreeGiftResource l_exchange = new FreeGiftResource();
        if (l_config != null)
        {
            l_exchange.coin = l_config.Coin;
            l_exchange.diamond = l_config.Diamond;
        }
        return l_exchange;
    }

    /// <summary>
    /// The car's skill (Data/SkillConfig), 0 for none.
    /// </summary>
    public int GetCarSkillId(string p_carId)
    {
        CarConfig l_config = GetCarConfig(p_carId);
        return l_config == null ? 0 : l_config.SkillId;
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
    /// Puts the car's own effect (Prefabs/CarEffects/&lt;carId&gt;), for the cars that have one, on the
    /// model's root at the given scale; null when the car has none.
    /// </summary>
    public GameObject AddCarEffect(string p_carId, GameObject p_carModel, float p_scale)
    {
        GameObject l_prefab = Resources.Load<GameObject>("Prefabs/CarEffects/" + p_carId);
        if (l_prefab == null || p_carModel == null)
        {
            return null;
        }
        GameObject l_effect = (GameObject)UnityEngine.Object.Instantiate(l_prefab);
        CommonFunction.SetCarEffect(p_carModel.transform, l_effect.transform);
        l_effect.transform.localScale = Vector3.one * p_scale;
        return l_effect;
    }
}
