/*
 * Builds the month-card and VIP screen. Start wires four buttons, rescales the panel on narrower
 * screens, fills both sections, plays the entry animation and schedules a fade-in of the car and
 * girl images. The month-card section switches its buttons from the status ActivityManager
 * reports. The VIP section spawns the first gift car's model and toggles its buy controls from the
 * profile's IsVip value. Purchases and the daily draw refresh their section in place, and the
 * close callback from Init runs after the exit animation, just before the view destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class VipView : MonoBehaviour {
    private const string MODAL_ANIM = "select_panel_gather_up";
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_panel;
    [SerializeField]
    private GameObject m_buyMonthCardBtn;
    [SerializeField]
    private GameObject m_drawMonthCardBtn;
    [SerializeField]
    private GameObject m_drawedMonthCardBtn;
    [SerializeField]
    private GameObject m_monthCardDiscountPanel;
    [SerializeField]
    private GameObject m_monthCardRemainPanel;
    [SerializeField]
    private Text m_monthCardRemainDay;
    [SerializeField]
    private Text m_monthCardPrice;
    [SerializeField]
    private RawImage m_monthCardGirl;
    [SerializeField]
    private GameObject m_buyVipBtn;
    [SerializeField]
    private GameObject m_vipHasBuy;
    [SerializeField]
    private CarModelDataList m_carModelDataList;
    [SerializeField]
    private RawImage m_carImage;
    [SerializeField]
    private float m_car_size_rate = 0.66f;
    [SerializeField]
    private Transform m_carPos;
    [SerializeField]
    private GameObject m_vipDiscountPanel;
    [SerializeField]
    private Text m_vipPrice;
    [SerializeField]
    private Text m_vipPrivilege;

    [SerializeField]
    private GameObject m_closeBtn;
    private System.Action m_onClosePanel;
    [SerializeField]
    private Text m_monthCarPrice;

    private bool m_tweenFlag;
    private const float TWEEN_TIME = 0.8f;
    private float m_tweenInterval = 0.0f;
    private float m_carTargetY;
    private float m_girlTargetY;

    void Start() {
        UIEventListener.Get(m_buyMonthCardBtn).onClick = BuyMonthCardHandler;
        UIEventListener.Get(m_drawMonthCardBtn).onClick = DrawMonthCardHandler;
        UIEventListener.Get(m_buyVipBtn).onClick = BuyVipHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        if (!HResolutionUtil.IsWiderResolution()) {
            CalculatePanelScale();
        }
        UpdateMonthCardInfo();
        UpdateVipInfo();
        // 入场动画
        ShowModal();
        Invoke("StartTween", 0.3f);
        // Both images start invisible, so nothing shows during the 0.3 s before StartTween runs;
        // the tween then raises alpha from 0.
        m_carImage.color = new Color(1, 1, 1, 0);
        m_monthCardGirl.color = new Color(1, 1, 1, 0);
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(93011001);
        // Fills m_monthCarPrice, a separate label from m_monthCardPrice, with the same
        // currencyId-plus-price text or the commodity.Price fallback.
        Product product = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
        if (product != null) {
            string priceString = product.currencyId + " " + product.price;
            m_monthCarPrice.text = string.Format(TextLocalization.Localize("month_card_price"), priceString);
        }
        else {
            m_monthCarPrice.text = string.Format(TextLocalization.Localize("month_card_price"), commodity.Price);
        }

        CommodityConfig commodityVip = CommodityManager.Instance.GetCommodity(89010008);
        Product productVip = ProductIdInfo.Instance.GetCurrencySymbol(commodityVip.CommodityID.ToString());
        if (productVip != null) {
            string priceString = productVip.currencyId + " " + productVip.price;
            m_vipPrice.text = string.Format(TextLocalization.Localize("vip_price"), priceString);
        }
        else {
            m_vipPrice.text = string.Format(TextLocalization.Localize("vip_price"), commodityVip.Price);
        }
    }

    /// <summary>
    /// Init only stores the callback that HideModalCR runs once the exit animation ends.
    /// </summary>
    public void Init(System.Action callback) {
        m_onClosePanel = callback;
    }

    private void CalculatePanelScale() {
        if (RRMap.Instance != null && RRMap.Instance.WorldMap.transform.parent != null) {
            // ratio compares the screen's aspect to 16:9: 1920x1080 gives 1, and 1024x768 gives
            // 9216/12288 = 0.75. The panel therefore shrinks on narrower screens, and the result
            // is divided by the world map parent's x scale.
            float ratio = Screen.width * 9f / (Screen.height * 16);
            m_panel.transform.localScale = Vector3.one * (0.005369f * ratio / RRMap.Instance.WorldMap.transform.parent.localScale.x);
        }
    }

    private void UpdateVipInfo() {
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(89010008);
        if (commodity != null) {
            // The reward comes from the commodity's ItemID and is only used for its first car.
            FreeGiftResource reward = CommodityManager.Instance.GetRedeems(commodity.ItemID);
            Product product = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
            if (product != null) {
                string priceString = product.currencyId + " " + product.price;
                m_vipPrice.text = string.Format(TextLocalization.Localize("vip_price"), priceString);
            }
            else {
                m_vipPrice.text = string.Format(TextLocalization.Localize("vip_price"), commodity.Price);
            }
            // 赠送的赛车信息
            if (reward != null && reward.cars != null && reward.cars.Length > 0) {
                string carStrID = CarConfigManager.Instance.GetStrId(reward.cars[0].id);
                // Matches the car's string id against ItemId in the serialized model list; without
                // a match no model or material is created and the car image keeps its current
                // active state.
                CarModel model = m_carModelDataList.CarModels.Find(delegate(CarModel car) {
                    return car.ItemId == carStrID;
                });
                if (model != null) {
                    m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
                    m_carImage.gameObject.SetActive(true);
                    GameObject carModel = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    // SetParent with false keeps the spawned model's zero local position and
                    // identity rotation under m_carPos. Then m_carPos's layer is passed to
                    // CommonFunction.SetLayer for the model's transform.
                    carModel.transform.SetParent(m_carPos.transform, false);
                    int layer = m_carPos.gameObject.layer;
                    CommonFunction.SetLayer(carModel.transform, layer);
                    // m_car_size_rate, 0.66 unless set in the inspector, is passed to the car
                    // effect call.
                    GameObject carEffect = CarConfigManager.Instance.AddCarEffect(carStrID, carModel, m_car_size_rate);
                }
            }
        }
        UpdateVipBtn();
    }

    private void UpdateVipBtn() {
        // Any IsVip value above zero counts as bought: the bought marker shows and the buy button
        // and discount panel hide, otherwise the reverse. Each object is null-checked.
        bool hasBuy = (int)UserProfilePersistence.Instance.UserProfile.IsVip > 0;
        if (m_vipHasBuy != null) {
            m_vipHasBuy.SetActive(hasBuy);
        }
        if (m_buyVipBtn != null) {
            m_buyVipBtn.SetActive(!hasBuy);
        }
        if (m_vipDiscountPanel != null) {
            m_vipDiscountPanel.SetActive(!hasBuy);
        }
    }

    private void UpdateMonthCardInfo() {
        MonthCardStatus status = ActivityManager.instance.GetMonthCardStatus();
        // Undrawable shows the buy button and discount panel, Drawable the draw button, and Drawed
        // the drawn button. The remaining-days panel shows for any status except Undrawable.
        m_buyMonthCardBtn.SetActive(status == MonthCardStatus.Undrawable);
        m_drawMonthCardBtn.SetActive(status == MonthCardStatus.Drawable);
        m_drawedMonthCardBtn.SetActive(status == MonthCardStatus.Drawed);
        m_monthCardDiscountPanel.SetActive(status == MonthCardStatus.Undrawable);
        m_monthCardRemainPanel.SetActive(status != MonthCardStatus.Undrawable);
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(93011001);
        if (commodity != null) {
            Product product = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
            if (product != null) {
                string priceString = product.currencyId + " " + product.price;
                m_monthCardPrice.text = string.Format(TextLocalization.Localize("month_card_price"), priceString);
            }
            else {
                m_monthCardPrice.text = string.Format(TextLocalization.Localize("month_card_price"), commodity.Price);
            }
        }
        // Remaining days are only fetched when the remain panel is visible.
        if (status != MonthCardStatus.Undrawable) {
            int remainDay = ActivityManager.instance.GetMonthCardRemainDay();
            m_monthCardRemainDay.text = string.Format(TextLocalization.Localize("month_card_remain_day"), remainDay);
        }
    }

    /// <summary>
    /// Records each image's current y as its target, then drops it 20 units and makes it
    /// transparent, so Update can slide it back up.
    /// </summary>
    private void StartTween() {
        Vector3 p = m_carImage.transform.localPosition;
        m_carTargetY = p.y;
        p.y -= 20f;
        m_carImage.transform.localPosition = p;
        m_carImage.color = new Color(1, 1, 1, 0);

        Vector3 p2 = m_monthCardGirl.transform.localPosition;
        m_girlTargetY = p2.y;
        p2.y -= 20f;
        m_monthCardGirl.transform.localPosition = p2;
        m_monthCardGirl.color = new Color(1, 1, 1, 0);
        m_tweenFlag = true;
    }

    void Update() {
        if (m_tweenFlag) {
            // The flag clears once 0.8 s has accumulated, but the crossing frame still applies its
            // movement. At 40 units per second the 20-unit drop is recovered after 0.5 s and
            // clamped at the target. Alpha gains 1.25 per second, reaching 1 at 0.8 s to match
            // TWEEN_TIME.
            m_tweenInterval += Time.deltaTime;
            if (m_tweenInterval >= TWEEN_TIME) {
                m_tweenFlag = false;
            }
            Vector3 p = m_carImage.transform.localPosition;
            p.y += Time.deltaTime * 40f;
            p.y = Mathf.Min(m_carTargetY, p.y);
            m_carImage.transform.localPosition = p;
            float alpha = m_carImage.color.a;
            alpha += Time.deltaTime * 1.25f;
            alpha = Mathf.Min(1f, alpha);
            m_carImage.color = new Color(1f, 1f, 1f, alpha);

            Vector3 p2 = m_monthCardGirl.transform.localPosition;
            p2.y += Time.deltaTime * 40f;
            p2.y = Mathf.Min(m_girlTargetY, p2.y);
            m_monthCardGirl.transform.localPosition = p2;
            float alpha2 = m_monthCardGirl.color.a;
            alpha2 += Time.deltaTime * 1.25f;
            alpha2 = Mathf.Min(1f, alpha2);
            m_monthCardGirl.color = new Color(1f, 1f, 1f, alpha2);
        }
    }

    void BuyMonthCardHandler(GameObject go) {
        HSDKManager.DlogCustomEventFlow("month_card_buy_btn", string.Empty, string.Empty, string.Empty);
        // Only a successful purchase refreshes the month-card buttons and logs the success event.
        CommodityManager.Instance.BuyUrgentCommodity(93011001, success => {
            if (success) {
                UpdateMonthCardInfo();
                HSDKManager.DlogCustomEventFlow("month_card_buy_success", string.Empty, string.Empty, string.Empty);
            }
        }, true,
            1);
    }
    void BuyVipHandler(GameObject go) {
        HSDKManager.DlogCustomEventFlow("vip_buy_btn", string.Empty, string.Empty, string.Empty);
        CommodityManager.Instance.BuyUrgentCommodity(89010008, success => {
            if (success) {
                HSDKManager.DlogCustomEventFlow("vip_buy_success", string.Empty, string.Empty, string.Empty);
                // Only the VIP buttons are refreshed; the car model and price are not rebuilt.
                UpdateVipBtn();

            }
        },
            true,
            1);
    }

    void DrawMonthCardHandler(GameObject go) {
        // The diamond amount comes from the month_card_day_diamond switch, 0 when unset.
        int diamond = HSwitchManager.GetOrDefault("month_card_day_diamond", 0);
        FreeGiftResource reward = new FreeGiftResource();
        reward.diamond = diamond;
        // The draw time is stored as the current nativeNow cast to int before UpdateMonthCardInfo
        // runs, so the refresh reads the new draw time.
        UserProfilePersistence.Instance.UserProfile.MonthCardDrawTime = (int32_1)(int)HTimeManager.instance.nativeNow;
        ItemManager.Instance.AddItems(reward, DlogMoneyFlowReason.MonthCard, DlogItemFlowReason.None, true);
        UpdateMonthCardInfo();
        HUIManager.Instance.ShowItemRewardsPanel(reward, null, null);
    }

    void CloseHandler(GameObject go) {
        HideModal();
    }

    private void ShowModal() {
        // The entry plays the gather-up clip backwards from its end; HideModal rewinds it and
        // plays it forwards as the exit.
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);
    }

    private void HideModal() {
        // speed is set back to 1 because ShowModal left it at -1.
        m_animation[MODAL_ANIM].speed = 1f;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    /// <summary>
    /// Waits each frame while the exit clip plays, then runs m_onClosePanel through SafeCall and
    /// destroys the view.
    /// </summary>
    private System.Collections.IEnumerator HideModalCR() {
        while (m_animation.IsPlaying(MODAL_ANIM)) {
            yield return null;
        }
        m_onClosePanel.SafeCall();
        Destroy(gameObject);
        yield break;
    }
}
