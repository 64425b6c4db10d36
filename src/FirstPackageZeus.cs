/*
 * Fills the purchase popup for one car, whose id comes from a switch value that falls back to
 * 10200. It shows the localized name and diamond price, and renders a live 3D model of the car
 * into a RawImage through a dedicated camera and RenderTexture. The buy button and
 * FirstPackageView's forced close both go through OnBuy. OnBuy logs a click event, then either
 * buys the car with diamonds, logs success, announces the purchase in a broadcast and closes the
 * view, or reports how many diamonds are missing. OnDestroy frees the RenderTexture the preview
 * created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstPackageZeus : FirstPackageCarComponent
{
    [SerializeField] private RawImage m_carImage;
    [SerializeField] private Camera m_carCamera;
    [SerializeField] private Transform m_carPos;
    [SerializeField] private Text m_carName;
    [SerializeField] private Text m_carPrice;
    [SerializeField] private GameObject m_buyBtn;
    
    private GameObject m_carModel;
    private RenderTexture m_carRT;
    private CarConfig m_carConfig;

    public override void Init(FirstPackageView view)
    {
        base.Init(view);
        // The click handler is assigned, not added, so repeated Init calls leave a single handler.
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // The id is read from the zeus_car_id switch, with 10200 as the fallback.
        int carId = HSwitchManager.GetOrDefault("zeus_car_id", 10200);
        m_carConfig = CarConfigManager.Instance.GetCarConfig(carId);
        // If no config exists for the id, nothing on the popup is filled and m_carConfig stays
        // null.
        if (m_carConfig != null)
        {
            string carStrId = CarConfigManager.Instance.GetStrId(carId);
            m_carName.text = TextLocalization.Localize(carStrId + "_name");
            m_carPrice.text = m_carConfig.Diamond.ToString();
            // The 3D preview is only built when a model entry with a matching ItemId exists.
            // Otherwise name and price still show, but the image is left unchanged.
            CarModel cm = ResourceMapper.Instance.CarModelList.CarModels.Find((CarModel model) => model.ItemId == carStrId);
            if (cm != null)
            {
                // Clearing the camera to transparent and drawing through a transparent masked
                // material lets only the car show over the popup.
                m_carCamera.backgroundColor = Color.clear;
                m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
                m_carImage.gameObject.SetActive(true);

                // The target is 850 by 540, ARGB32, with a 24-bit depth buffer. The camera renders
                // into it, the RawImage displays it, and OnDestroy releases it.
                m_carRT = new RenderTexture(850, 540, 24, RenderTextureFormat.ARGB32);
                m_carCamera.targetTexture = m_carRT;
                m_carImage.texture = m_carRT;
                
                m_carModel = Instantiate(cm.ModelPrefab, Vector3.zero, Quaternion.identity);
                // Passing false keeps the prefab's local transform, so the model sits at the
                // anchor's origin rather than at world zero.
                m_carModel.transform.SetParent(m_carPos.transform, false);
                // The model's own shadow child, if it has one, is hidden in the preview.
                Transform shadowTrans = m_carModel.transform.Find("shadow");
                if (shadowTrans != null)
                {
                    shadowTrans.gameObject.SetActive(false);
                }
                // The whole model hierarchy takes the anchor's layer, so cameras that cull by
                // layer draw it the same way they draw the anchor.
                int layerInt = m_carPos.gameObject.layer;
                CommonFunction.SetLayer(m_carModel.transform, layerInt);

                CarConfigManager.Instance.AddCarEffect(carStrId, m_carModel, 0.4f);
            }
        }
    }

    private void BuyHandler(GameObject go)
    {
        OnBuy(false);
    }

    public override void OnBuy(bool isForce)
    {
        // One click event is logged, with the same precedence as the view's show event: popup,
        // then trial car, then arena, else a generic garage event.
        if (ActivityManager.instance.PopupShowFlag)
        {
            PopupDlogHelper.PopupBuy();
        }
        else if (ActivityManager.instance.ShowTrialCarBuyFlag)
        {
            HSDKManager.DlogCustomEventFlow("trial_car_buy_btn", StaticData.TrialCarID.ToString());
        }
        else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null)
        {
            HSDKManager.DlogCustomEventFlow("arena_enemy_car_buy_btn", RRApplication.Instance.Game.ArenaEnemyCarId.ToString());
        }
        else
        {
            HSDKManager.DlogCustomEventFlow("royal_garage_buy_btn");
        }
        // Buying needs a balance of at least the price; an equal balance is enough.
        if (CurrencyManager.Instance.GetDiamond() >= m_carConfig.Diamond)
        {
            // The purchase goes through BuyCar with the car's string id. The success event that
            // follows uses the same precedence as the click event.
            CarConfigManager.Instance.BuyCar(m_carConfig.StringID, true);
            if (ActivityManager.instance.PopupShowFlag)
            {
                PopupDlogHelper.PopupBuySuccess();
            }
            else if (ActivityManager.instance.ShowTrialCarBuyFlag)
            {
                HSDKManager.DlogCustomEventFlow("trial_car_buy_success", StaticData.TrialCarID.ToString());
            }
            else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null)
            {
                HSDKManager.DlogCustomEventFlow("arena_enemy_car_buy_success", RRApplication.Instance.Game.ArenaEnemyCarId.ToString());
            }
            else
            {
                HSDKManager.DlogCustomEventFlow("royal_buy_suceess");
            }
            
            // Both branches end in ShowAwardCompleteHandler, either right away or through the
            // share panel's completion callback, so the view closes only after any share panel is
            // done.
            if (ShareManager.I.IsShareGetCar())
            {
                HUIManager.Instance.ShowShareGetCarPanel(m_carConfig.IntID, ShowAwardCompleteHandler);
            }
            else
            {
                ShowAwardCompleteHandler();
            }
            
            //广播
            CarUpgradeConfig carUpgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(m_carConfig.StringID);
            CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_carConfig.StringID);
            // The broadcast carries the buyer's nickname, Buy as the way the car was obtained, the
            // car's star level and its localized name, each keyed by its broadcast parameter
            // string.
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
            data.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.Buy));
            data.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), carUpgradeConfig.Star.ToString());
            data.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", carConfig.StringID)));
            BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, data);
        }
        else
        {
            // The shortfall is passed on: a price of 500 with a balance of 320 passes 180.
            CurrencyManager.Instance.NotEnoughDiamond(m_carConfig.Diamond - CurrencyManager.Instance.GetDiamond());
        }
    }

    private void ShowAwardCompleteHandler()
    {
        // Closing through the owning view runs its reverse animation and teardown.
        m_view.HideModal();
    }

    private void OnDestroy()
    {
        // The camera is detached before the texture is released, so it no longer renders into a
        // freed target. The field is then nulled, so a second pass does nothing.
        if (m_carRT != null)
        {
            if (m_carCamera != null)
            {
                m_carCamera.targetTexture = null;
            }
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
    }
}
