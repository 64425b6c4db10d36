/*
 * Presents one buyable car package. UpdateInfo reads the reward set of a fixed commodity and
 * builds a live preview of the first rewarded car, with its effect, drawn by a private camera into
 * a RenderTexture that a RawImage shows. It then fills localized texts, which server activity data
 * may override. Purchases go through OnBuy, either from the button or from outside with isForce.
 * The completion callback uses m_awardInfo, stored by UpdateInfo, to broadcast the car, then
 * closes the view. OnDestroy releases the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstPackageFury : FirstPackageCarComponent
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_content;

    /// <summary>
    /// UpdateInfo hides this only when server activity data provides content text.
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
    /// Stays null when no CarModel matches the rewarded car.
    /// </summary>
    private GameObject m_carModel;
    /// <summary>
    /// Owned here: created in UpdateInfo and destroyed in OnDestroy.
    /// </summary>
    private RenderTexture m_carRT;
    /// <summary>
    /// Shared between UpdateInfo, which sets it, and BuyCompleteHandler, which reads it. It is
    /// always taken from commodity 89010014.
    /// </summary>
    private FreeGiftResource m_awardInfo;

    /// <summary>
    /// Wires the button and fills the panel immediately after base initialization.
    /// </summary>
    public override void Init(FirstPackageView view)
    {
        base.Init(view);
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // This is the ID that OnBuy uses when isForce is false.
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(89010014);
        m_awardInfo = CommodityManager.Instance.GetRedeems(commodity.ItemID);
        if (m_awardInfo != null && m_awardInfo.cars != null
            && m_awardInfo.cars.Length > 0)
        {
            // Only the first rewarded car is previewed and named.
            string strId = CarConfigManager.Instance.GetStrId(m_awardInfo.cars[0].id);
            // For example, string ID "abc" looks up "abc_name".
            m_carName.text = TextLocalization.Localize(strId + "_name");
            CarModel model = ResourceMapper.Instance.CarModelList.CarModels.Find(p => p.ItemId == strId);
            // If Find matches nothing, only the name is shown.
            if (model != null)
            {
                m_carCamera.backgroundColor = Color.clear;
                m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
                m_carImage.gameObject.SetActive(true);
                // The preview is 850 by 540 with a 24-bit depth buffer. Camera and RawImage share
                // the same texture.
                m_carRT = new RenderTexture(850, 540, 24, RenderTextureFormat.ARGB32);
                m_carCamera.targetTexture = m_carRT;
                m_carImage.texture = m_carRT;

                m_carModel = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
                // With worldPositionStays false, the model sits at m_carPos's local origin.
                m_carModel.transform.SetParent(m_carPos.transform, false);
                // A child called "shadow" is disabled if the prefab has one.
                Transform shadow = m_carModel.transform.Find("shadow");
                if (shadow != null)
                {
                    shadow.gameObject.SetActive(false);
                }
                int layer = m_carPos.gameObject.layer;
                m_carModel.transform.SetLayer(layer);
                // The effect object is returned here, so part of it can be adjusted.
                GameObject effect = CarConfigManager.Instance.AddCarEffect(strId, m_carModel, 0.4f);
                if (effect != null)
                {
                    // A child of the effect with this exact name is turned off when present; a
                    // renamed child would stay visible.
                    Transform tail = effect.transform.Find("Particle System (2)");
                    if (tail != null)
                    {
                        tail.gameObject.SetActive(false);
                    }
                }
            }
        }

        // Defaults come first so that activity data can replace them.
        m_title.text = TextLocalization.Localize("fury_package_title");
        m_content.text = TextLocalization.Localize("fury_package_content");
        m_buyBtnText.text = TextLocalization.Localize("fury_package_buy_btn");
        
        ActivityData data = ActivityManager.instance.GetActivityData((int)ActivityType.furyPopup);
        // Only data[0] is read. The title changes only for a non-empty msgTitle. A non-empty
        // msgContent swaps the content and hides m_redline.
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
        // The click flag is set only for button presses, not for direct OnBuy calls.
        m_view.SetClickBuyFlag();
        OnBuy(false);
    }

    public override void OnBuy(bool isForce)
    {
        // A forced buy uses 89010017, otherwise 89010014. UpdateInfo always reads rewards from
        // 89010014, so the broadcast describes that car in either case.
        int commodityID = isForce ? 89010017 : 89010014;
        CommodityManager.Instance.BuyUrgentCommodity(commodityID, BuyCompleteHandler, true, 1);
        // The first matching branch wins: popup, trial car, arena with an application instance,
        // then the default event. It is logged regardless of the purchase result.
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
            HSDKManager.DlogCustomEventFlow("fury_garage_buy_btn", string.Empty, string.Empty, string.Empty);
        }
    }

    private void BuyCompleteHandler(bool success)
    {
        // Failure leaves everything as it was.
        if (success)
        {
            if (m_awardInfo != null)
            {
                if (m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
                {
                    // Star and name both come from cars[0], the same car previewed.
                    CarUpgradeConfig upgrade = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
                    CarConfig car = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);

                    // Dictionary.Add throws if two parameter names from GetBroadcastParameterStr
                    // coincide.
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.FuryPackage));
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), upgrade.Star.ToString());
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", car.StringID)));
                    BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, param);
                }
                // This runs when m_awardInfo is non-null, even without cars.
                m_view.HideModal();
            }

            // Mirrors OnBuy's order, logging success events.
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
                HSDKManager.DlogCustomEventFlow("fury_buy_suceess", string.Empty, string.Empty, string.Empty);
            }
        }
    }

    private void OnDestroy()
    {
        if (m_carRT != null)
        {
            if (m_carCamera != null)
            {
                // The camera is unhooked before the texture is released and destroyed, so it does
                // not keep a dead target.
                m_carCamera.targetTexture = null;
            }
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
    }
}
