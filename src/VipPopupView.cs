/*
 * Shows a purchase popup for commodity 89010008 and records analytics for whichever context opened
 * it. Open shows the localized price. Open, BuyHandler and the purchase callback each pick one
 * logging route by the same priority: the package-popup flag first, then the trial-car flag, then
 * an arena race. After a successful purchase the buy and discount objects are hidden and the
 * bought marker is shown, while the view stays open. Closing notifies ActivityManager, clears the
 * trial-car flag, reverses the entry clip and destroys the view when it ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class VipPopupView : MonoBehaviour {
    private const string MODAL_ANIM = "panel_in_2";
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_buyBtn;
    [SerializeField]
    private GameObject m_closeBtn;
    [SerializeField]
    private Text m_price;
    [SerializeField]
    private GameObject m_hasBuy;
    [SerializeField]
    private GameObject m_discount;

    private System.Action m_closeCallback;

    public void Open(System.Action closeCallback) {
        m_closeCallback = closeCallback;
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(89010008);
        if (commodity != null) {
            Product product = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
            if (product != null) {
                // With a store Product the label reads currencyId, a space, then price; for
                // example "USD" and "4.99" give "USD 4.99". Otherwise the configured
                // commodity.Price is used, and if the commodity is missing the label is left
                // unchanged.
                string priceString = product.currencyId + " " + product.price;
                m_price.text = string.Format(TextLocalization.Localize("vip_price"), priceString);
            }
            else {
                m_price.text = string.Format(TextLocalization.Localize("vip_price"), commodity.Price);
            }
        }
        if (ActivityManager.instance.PopupShowFlag) {
            PopupDlogHelper.PopupShow();
        }
        else if (ActivityManager.instance.ShowTrialCarBuyFlag) {
            HSDKManager.DlogCustomEventFlow("trial_car_buy_show", StaticData.TrialCarID.ToString(), string.Empty, string.Empty);
        }
        else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null) {
            HSDKManager.DlogCustomEventFlow("arena_enemy_car_btn", RRApplication.Instance.Game.ArenaEnemyCarId.ToString(), string.Empty, string.Empty);
        }
    }

    void BuyHandler(GameObject go) {
        if (ActivityManager.instance.PopupShowFlag) {
            PopupDlogHelper.PopupBuy();
        }
        else if (ActivityManager.instance.ShowTrialCarBuyFlag) {
            HSDKManager.DlogCustomEventFlow("trial_car_buy_btn", StaticData.TrialCarID.ToString(), string.Empty, string.Empty);
        }
        else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null) {
            HSDKManager.DlogCustomEventFlow("arena_enemy_car_buy_btn", RRApplication.Instance.Game.ArenaEnemyCarId.ToString(), string.Empty, string.Empty);
        }
        // The purchase runs whichever logging branch was taken, including when none matched.
        CommodityManager.Instance.BuyUrgentCommodity(89010008, success => {
            if (success) {
                // Each object is null-checked, so any of the three may be left unassigned in the
                // prefab.
                if (m_hasBuy != null) {
                    m_hasBuy.SetActive(true);
                }
                if (m_buyBtn != null) {
                    m_buyBtn.SetActive(false);
                }
                if (m_discount != null) {
                    m_discount.SetActive(false);
                }
                // buy success
                if (ActivityManager.instance.PopupShowFlag) {
                    PopupDlogHelper.PopupBuySuccess();
                }
                else if (ActivityManager.instance.ShowTrialCarBuyFlag) {
                    HSDKManager.DlogCustomEventFlow("trial_car_buy_success", StaticData.TrialCarID.ToString(), string.Empty, string.Empty);
                }
                else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null) {
                    HSDKManager.DlogCustomEventFlow("arena_enemy_car_buy_success", RRApplication.Instance.Game.ArenaEnemyCarId.ToString(), string.Empty, string.Empty);
                }
            }
        },
            true,
            1);
    }

    void CloseHandler(GameObject go) {
        CloseSelf();
    }

    /// <summary>
    /// Clearing ShowTrialCarBuyFlag here keeps later popups from logging trial-car events unless
    /// the flag is set again; PackagePopupClose runs at once, before the exit animation ends.
    /// </summary>
    private void CloseSelf() {
        HideModal();
        ActivityManager.instance.PackagePopupClose();
        ActivityManager.instance.ShowTrialCarBuyFlag = false;
    }

    private void HideModal() {
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    /// <summary>
    /// Polls once per frame until the reversed clip stops, so the callback and Destroy follow the
    /// visible exit.
    /// </summary>
    private System.Collections.IEnumerator HideModalCR() {
        while (m_animation.IsPlaying(MODAL_ANIM)) {
            yield return null;
        }
        m_closeCallback.SafeCall();
        Destroy(gameObject);
    }
}
