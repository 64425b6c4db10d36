/*
 * Displays one buyable car package. UpdateInfo fetches the rewards of a fixed commodity and builds
 * a 3D preview of the first rewarded car, plus its effect. A dedicated camera draws that preview
 * into a RenderTexture shown by a RawImage. The texts come from localization keys and can be
 * replaced by royalPopup activity data. OnBuy starts the purchase, using a different commodity
 * when isForce is set, and logs an event. On success BuyCompleteHandler broadcasts the car from
 * m_awardInfo and closes the view. OnDestroy releases the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstPackageRoyal : FirstPackageCarComponent
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_content;

    /// <summary>
    /// Hidden only when activity data provides its own content text.
    /// </summary>
    [SerializeField]
    private GameObject m_redline;

    [SerializeField]
    private RawImage m_carImage;

    [SerializeField]
    private Camera m_carCamera;

    [SerializeField]
    private Transform m_carPos;

    [SerializeField]
    private Text m_carName;

    [SerializeField]
    private GameObject m_buyBtn;

    [SerializeField]
    private Text m_buyBtnText;

    /// <summary>
    /// Null when no CarModel matched the rewarded car.
    /// </summary>
    private GameObject m_carModel;
    /// <summary>
    /// Created in UpdateInfo, then detached and destroyed in OnDestroy.
    /// </summary>
    private RenderTexture m_carRT;

    /// <summary>
    /// Set by UpdateInfo and read by BuyCompleteHandler; null if GetRedeems returns nothing.
    /// </summary>
    private FreeGiftResource m_awardInfo;

    /// <summary>
    /// The button is hooked up after base initialization, and the content is loaded at once.
    /// </summary>
    public override void Init(FirstPackageView view)
    {
        base.Init(view);
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // The same ID that OnBuy buys without isForce.
        int commodityID = 89010007;
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(commodityID);
        m_awardInfo = CommodityManager.Instance.GetRedeems(commodity.ItemID);
        if (m_awardInfo != null && m_awardInfo.cars != null
            && m_awardInfo.cars.Length > 0)
        {
            // Only the first rewarded car is used.
            string strId = CarConfigManager.Instance.GetStrId(m_awardInfo.cars[0].id);
            // For example, string ID "abc" is localized through "abc_name".
            m_carName.text = TextLocalization.Localize(strId + "_name");
            CarModel model = ResourceMapper.Instance.CarModelList.CarModels.Find(p => p.ItemId == strId);
            // Without a match, the name stays but no preview is built.
            if (model != null)
            {
                m_carCamera.backgroundColor = Color.clear;
                m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
                m_carImage.gameObject.SetActive(true);
                // 850 by 540 with a 24-bit depth buffer. The camera writes into it and the
                // RawImage reads it.
                m_carRT = new RenderTexture(850, 540, 24, RenderTextureFormat.ARGB32);
                m_carCamera.targetTexture = m_carRT;
                m_carImage.texture = m_carRT;

                m_carModel = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
                // Because worldPositionStays is false, the model lands at m_carPos's local origin.
                m_carModel.transform.SetParent(m_carPos.transform, false);
                // The prefab's "shadow" child is turned off when it exists.
                Transform shadow = m_carModel.transform.Find("shadow");
                if (shadow != null)
                {
                    shadow.gameObject.SetActive(false);
                }
                // The model is moved onto m_carPos's layer.
                int layer = m_carPos.gameObject.layer;
                m_carModel.transform.SetLayer(layer);
                // The effect is attached to the model; the returned object is not kept.
                CarConfigManager.Instance.AddCarEffect(strId, m_carModel, 0.4f);
            }
        }

        // Localized texts are set first so that the override below can replace them.
        m_title.text = TextLocalization.Localize("royal_package_title");
        m_content.text = TextLocalization.Localize("royal_package_content");
        m_buyBtnText.text = TextLocalization.Localize("royal_package_buy_btn");

        ActivityData data = ActivityManager.instance.GetActivityData((int)ActivityType.royalPopup);
        // Only data[0] is read. A non-empty msgTitle replaces the title. A non-empty msgContent
        // replaces the content and hides m_redline.
        if (data != null && data.data != null && data.data.Length > 0)
        {
            string title = data.data[0].msgTitle;
            if (!string.IsNullOrEmpty(title))
            {
                m_title.text = title;
            }

            string subTitle = data.data[0].msgContent;
            if (!string.IsNullOrEmpty(subTitle))
            {
                m_redline.SetActive(false);
                m_content.text = subTitle;
            }
        }
    }

    private void BuyHandler(GameObject go)
    {
        // Only button clicks set the view's click flag.
        m_view.SetClickBuyFlag();
        OnBuy(false);
    }

    public override void OnBuy(bool isForce)
    {
        // A forced buy uses 89010016, otherwise 89010007. UpdateInfo always read rewards from
        // 89010007.
        int commodityID = isForce ? 89010016 : 89010007;
        CommodityManager.Instance.BuyUrgentCommodity(commodityID, BuyCompleteHandler, true, 1);
        // The first true branch logs, and it does so whatever the purchase result: popup, trial
        // car, arena with an application instance, or the default.
        if (ActivityManager.instance.PopupShowFlag)
        {
            PopupDlogHelper.PopupBuy();
        }
        else if (ActivityManager.instance.ShowTrialCarBuyFlag)
        {
            HSDKManager.DlogCustomEventFlow("trial_car_buy_btn", StaticData.TrialCarID.ToString(), string.Empty, string.Empty);
        }
        else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null)
        {
            HSDKManager.DlogCustomEventFlow("arena_enemy_car_buy_btn", RRApplication.Instance.Game.ArenaEnemyCarId.ToString(), string.Empty, string.Empty);
        }
        else
        {
            HSDKManager.DlogCustomEventFlow("royal_garage_buy_btn", string.Empty, string.Empty, string.Empty);
        }
    }

    private void BuyCompleteHandler(bool success)
    {
        // A failed purchase changes nothing.
        if (success)
        {
            if (m_awardInfo != null)
            {
                if (m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
                {
                    // Star level and name are taken from cars[0], the car that was previewed.
                    CarUpgradeConfig upgrade = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
                    CarConfig car = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);

                    // Dictionary.Add throws if two parameter names resolve to the same key.
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.RoyalPackage));
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), upgrade.Star.ToString());
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", car.StringID)));
                    BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, param);
                }
                // Runs whenever m_awardInfo is non-null, even with no cars.
                m_view.HideModal();
            }

            // The success events use the same order as OnBuy.
            if (ActivityManager.instance.PopupShowFlag)
            {
                PopupDlogHelper.PopupBuySuccess();
            }
            else if (ActivityManager.instance.ShowTrialCarBuyFlag)
            {
                HSDKManager.DlogCustomEventFlow("trial_car_buy_success", StaticData.TrialCarID.ToString(), string.Empty, string.Empty);
            }
            else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null)
            {
                HSDKManager.DlogCustomEventFlow("arena_enemy_car_buy_success", RRApplication.Instance.Game.ArenaEnemyCarId.ToString(), string.Empty, string.Empty);
            }
            else
            {
                HSDKManager.DlogCustomEventFlow("royal_buy_suceess", string.Empty, string.Empty, string.Empty);
            }
        }
    }

    private void OnDestroy()
    {
        if (m_carRT != null)
        {
            if (m_carCamera != null)
            {
                // The camera's target is cleared first, then the texture is released and
                // destroyed, so the camera holds no freed target.
                m_carCamera.targetTexture = null;
            }
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
    }
}
