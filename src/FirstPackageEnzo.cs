/*
 * Displays one buyable car package. It looks up the rewards of a fixed commodity and renders the
 * first rewarded car's model through its own camera into a RenderTexture, which a RawImage shows.
 * The panel text comes from localization keys, and server activity data can override it. Init
 * wires the button and runs UpdateInfo, which stores m_awardInfo; BuyCompleteHandler reads it
 * back, so Init must run before a purchase finishes. OnBuy starts the purchase and logs an
 * analytics event, the completion callback broadcasts the car and closes the view, and OnDestroy
 * frees the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstPackageEnzo : FirstPackageCarComponent
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_content;

    /// <summary>
    /// UpdateInfo hides this only when server activity data supplies its own content text;
    /// otherwise its state is left as the scene sets it.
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

    private GameObject m_carModel;
    /// <summary>
    /// Owned by this component: created in UpdateInfo only when a model exists, and released in
    /// OnDestroy.
    /// </summary>
    private RenderTexture m_carRT;

    /// <summary>
    /// Filled by UpdateInfo and read again by BuyCompleteHandler to describe the bought car; stays
    /// null if GetRedeems finds nothing.
    /// </summary>
    private FreeGiftResource m_awardInfo;

    /// <summary>
    /// The button is wired after base initialization, and the panel content is filled at once.
    /// </summary>
    public override void Init(FirstPackageView view)
    {
        base.Init(view);
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // OnBuy buys this same ID, so the car previewed is the car bought.
        int commodityID = 89010023;
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(commodityID);
        m_awardInfo = CommodityManager.Instance.GetRedeems(commodity.ItemID);
        if (m_awardInfo != null && m_awardInfo.cars != null
            && m_awardInfo.cars.Length > 0)
        {
            // Only cars[0] is used; any other cars in the reward set are not shown.
            string strId = CarConfigManager.Instance.GetStrId(m_awardInfo.cars[0].id);
            // The name key is the string ID plus "_name", so "abc" gives "abc_name".
            m_carName.text = TextLocalization.Localize(strId + "_name");
            CarModel model = ResourceMapper.Instance.CarModelList.CarModels.Find(p => p.ItemId == strId);
            // With no matching CarModel, the name is still shown but no preview, texture or model
            // is created.
            if (model != null)
            {
                // A clear background and a transparent shader let only the car appear over the
                // panel.
                m_carCamera.backgroundColor = Color.clear;
                m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
                m_carImage.gameObject.SetActive(true);
                // The texture is 850 by 540 with a 24-bit depth buffer. The camera and the
                // RawImage must share it for the preview to show.
                m_carRT = new RenderTexture(850, 540, 24, RenderTextureFormat.ARGB32);
                m_carCamera.targetTexture = m_carRT;
                m_carImage.texture = m_carRT;

                m_carModel = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
                // Because worldPositionStays is false, the zero position and identity rotation
                // become local to m_carPos.
                m_carModel.transform.SetParent(m_carPos.transform, false);
                Transform shadow = m_carModel.transform.Find("shadow");
                if (shadow != null)
                {
                    shadow.gameObject.SetActive(false);
                }
                // The model takes m_carPos's layer instead of its prefab's own.
                int layer = m_carPos.gameObject.layer;
                m_carModel.transform.SetLayer(layer);
                CarConfigManager.Instance.AddCarEffect(strId, m_carModel, 0.4f);
            }
        }

        // Localized defaults are set first so that the activity data below can overwrite them one
        // field at a time.
        m_title.text = TextLocalization.Localize("enzo_package_title");
        m_content.text = TextLocalization.Localize("enzo_package_content");
        m_buyBtnText.text = TextLocalization.Localize("enzo_package_buy_btn");

        ActivityData data = ActivityManager.instance.GetActivityData((int)ActivityType.enzoPopup);
        // Only the first entry is read. An empty msgTitle keeps the localized title. A non-empty
        // msgContent replaces the content and hides m_redline.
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
        // This flag is set only on the button path; OnBuy called directly skips it.
        m_view.SetClickBuyFlag();
        OnBuy(false);
    }

    public override void OnBuy(bool isForce)
    {
        int commodityID = 89010023;
        // BuyCompleteHandler gets the result. The event below is logged as soon as this call
        // returns, whatever the outcome.
        CommodityManager.Instance.BuyUrgentCommodity(commodityID, BuyCompleteHandler, true, 1);
        // Only the first true branch fires, in this order: the popup flag, the trial-car flag, an
        // arena race with an RRApplication instance, and finally the package's own event.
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
            HSDKManager.DlogCustomEventFlow("enzo_garage_buy_btn", string.Empty, string.Empty, string.Empty);
        }
    }

    private void BuyCompleteHandler(bool success)
    {
        // A failed purchase does nothing at all.
        if (success)
        {
            if (m_awardInfo != null)
            {
                if (m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
                {
                    CarUpgradeConfig upgrade = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
                    CarConfig car = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);

                    // The four keys come from GetBroadcastParameterStr, and Dictionary.Add throws
                    // if any two are equal.
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.EnzoPackage));
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), upgrade.Star.ToString());
                    param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", car.StringID)));
                    BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, param);
                }
                // This is reached whenever m_awardInfo exists, even if it holds no cars and
                // nothing was broadcast.
                m_view.HideModal();
            }

            // The same precedence as OnBuy, with success events instead.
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
                HSDKManager.DlogCustomEventFlow("enzo_buy_suceess", string.Empty, string.Empty, string.Empty);
            }
        }
    }

    private void OnDestroy()
    {
        if (m_carRT != null)
        {
            if (m_carCamera != null)
            {
                // The camera is detached first so it never targets a destroyed texture. Release
                // frees the GPU memory, and DestroyImmediate removes the object.
                m_carCamera.targetTexture = null;
            }
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
    }
}
