/*
 * Shows a buyable car package tied to the firstPopup activity. UpdateInfo reads a fixed
 * commodity's rewards and puts a 3D preview of the first rewarded car, with no effect added, into
 * a RenderTexture shown by a RawImage. It then sets localized texts, which activity data can
 * override. OnBuy logs an analytics event first, then starts the purchase, choosing the commodity
 * by isForce. On success with reward cars, BuyCompleteHandler broadcasts the car, claims the
 * firstPopup activity award and closes the view. OnDestroy frees the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstPackageInfinity : FirstPackageCarComponent
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_content;

    /// <summary>
    /// Hidden only when activity data supplies content text.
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
    /// Remains null unless a CarModel matches the rewarded car.
    /// </summary>
    private GameObject m_carModel;
    /// <summary>
    /// Owned by this component; OnDestroy detaches and destroys it.
    /// </summary>
    private RenderTexture m_carRT;

    /// <summary>
    /// Written by UpdateInfo and read by BuyCompleteHandler, so UpdateInfo must have run before a
    /// purchase completes.
    /// </summary>
    private FreeGiftResource m_awardInfo;

    /// <summary>
    /// The button is wired after base initialization, and the panel is filled straight away.
    /// </summary>
    public override void Init(FirstPackageView view)
    {
        base.Init(view);
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // The same ID OnBuy uses when isForce is false.
        int commodityID = 89010005;
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(commodityID);
        m_awardInfo = CommodityManager.Instance.GetRedeems(commodity.ItemID);
        if (m_awardInfo != null && m_awardInfo.cars != null
            && m_awardInfo.cars.Length > 0)
        {
            // Only cars[0] is considered.
            string strId = CarConfigManager.Instance.GetStrId(m_awardInfo.cars[0].id);
            // The name key is the string ID plus "_name", for example "abc_name".
            m_carName.text = TextLocalization.Localize(strId + "_name");
            CarModel model = ResourceMapper.Instance.CarModelList.CarModels.Find(p => p.ItemId == strId);
            // Without a matching model, the name still appears but nothing is rendered.
            if (model != null)
            {
                m_carCamera.backgroundColor = Color.clear;
                m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
                m_carImage.gameObject.SetActive(true);
                // An 850 by 540 target with a 24-bit depth buffer, shared by the camera and the
                // RawImage.
                m_carRT = new RenderTexture(850, 540, 24, RenderTextureFormat.ARGB32);
                m_carCamera.targetTexture = m_carRT;
                m_carImage.texture = m_carRT;

                m_carModel = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
                // The model's zero position and identity rotation are taken as local to m_carPos.
                m_carModel.transform.SetParent(m_carPos.transform, false);
                // The prefab's "shadow" child, if any, is hidden.
                Transform shadow = m_carModel.transform.Find("shadow");
                if (shadow != null)
                {
                    shadow.gameObject.SetActive(false);
                }
                // The model is given m_carPos's layer.
                int layer = m_carPos.gameObject.layer;
                m_carModel.transform.SetLayer(layer);
            }
        }

        // Localized defaults are applied before the activity overrides.
        m_title.text = TextLocalization.Localize("first_package_title");
        m_content.text = TextLocalization.Localize("first_package_content");
        m_buyBtnText.text = TextLocalization.Localize("first_package_buy_btn");

        ActivityData data = ActivityManager.instance.GetActivityData((int)ActivityType.firstPopup);
        // Only the first entry counts. An empty msgTitle keeps the default title. A non-empty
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
        // Sets the view's click flag, which direct OnBuy callers do not.
        m_view.SetClickBuyFlag();
        OnBuy(false);
    }

    public override void OnBuy(bool isForce)
    {
        // Unlike the other packages, logging happens before the purchase starts. Order: popup
        // flag, trial-car flag, arena with an application instance, then the default event.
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
            HSDKManager.DlogCustomEventFlow("infinity_garage_buy_btn", string.Empty, string.Empty, string.Empty);
        }

        // A forced buy uses 89010015, otherwise 89010005. Rewards were read from 89010005 either
        // way.
        int commodityID = isForce ? 89010015 : 89010005;
        CommodityManager.Instance.BuyUrgentCommodity(commodityID, BuyCompleteHandler, true, 1);
    }

    private void BuyCompleteHandler(bool success)
    {
        // Nothing happens when the purchase fails.
        if (success)
        {
            // Broadcasting, the award claim and closing the view all need at least one reward car.
            // With none, the view stays open.
            if (m_awardInfo != null && m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
            {
                CarUpgradeConfig upgrade = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
                CarConfig car = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);

                // Dictionary.Add throws if two parameter names map to the same string.
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.FirstCharge));
                param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), upgrade.Star.ToString());
                param.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", car.StringID)));
                BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, param);

                // Sent after the broadcast, for the firstPopup activity with index 0.
                ActivityManager.instance.SendGetActivityAward(null, (int)(ActivityType.firstPopup), 0);
                m_view.HideModal();
            }

            // Success reporting follows the same precedence as OnBuy.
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
                HSDKManager.DlogCustomEventFlow("infinity_garage_buy_suceess", string.Empty, string.Empty, string.Empty);
            }
        }
    }

    private void OnDestroy()
    {
        if (m_carRT != null)
        {
            if (m_carCamera != null)
            {
                // The camera's target is cleared before the texture is released and destroyed, so
                // it never renders into a freed texture.
                m_carCamera.targetTexture = null;
            }
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
    }
}
