/*
 * Runs a monthly card popup that shows the card's price and status and lets the player buy it or
 * claim its daily diamonds. The caller must call Open, which stores a close callback, wires the
 * buttons and fills the display; opening, buying and a successful purchase are each reported
 * through PopupDlogHelper. Closing notifies ActivityManager at once, then plays the intro clip in
 * reverse and invokes the callback only after it finishes, just before the popup destroys itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MonthCardPopupView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_2";

    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_buyBtn;
    [SerializeField]
    private GameObject m_drawBtn;
    [SerializeField]
    private GameObject m_drawedBtn;
    [SerializeField]
    private GameObject m_closeBtn;
    [SerializeField]
    private Text m_price;
    [SerializeField]
    private GameObject m_discount;
    [SerializeField]
    private GameObject m_remainPanel;
    [SerializeField]
    private Text m_remainDay;

    private System.Action m_closeCallback;

    /// <summary>
    /// The buttons are wired here rather than in Start, so nothing responds until Open is called.
    /// </summary>
    public void Open(System.Action closeCallback)
    {
        m_closeCallback = closeCallback;
		UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
		UIEventListener.Get(m_drawBtn).onClick = DrawHandler;
		UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        
        UpdateMonthCardInfo();
        PopupDlogHelper.PopupShow();
    }

    private void UpdateMonthCardInfo()
    {
        var status = ActivityManager.instance.GetMonthCardStatus();
        // Buy and discount show only while the card is not owned; the remaining-days panel shows
        // in every other state.
        m_buyBtn.SetActive(status == MonthCardStatus.Undrawable);
        m_drawBtn.SetActive(status == MonthCardStatus.Drawable);
        m_drawedBtn.SetActive(status == MonthCardStatus.Drawed);
        m_discount.SetActive(status == MonthCardStatus.Undrawable);
        m_remainPanel.SetActive(status != MonthCardStatus.Undrawable);

        var monthCard = CommodityManager.Instance.GetCommodity(93011001);
        if (monthCard != null)
        {
            // Prefers the product info's currency and price, for example "USD 4.99". If that
            // lookup returns null, it falls back to the commodity's own Price. If the commodity
            // itself is missing, the price text is left unchanged.
            var price = ProductIdInfo.Instance.GetCurrencySymbol(monthCard.CommodityID.ToString());
            if (price != null)
            {
                var text = price.currencyId + " " + price.price;
                m_price.text = string.Format(TextLocalization.Localize("month_card_price"), text);
            }
            else
            {
                m_price.text = string.Format(TextLocalization.Localize("month_card_price"), monthCard.Price);
            }
        }
        
        // The remaining-days text is updated only in states where its panel is visible.
        if (status != MonthCardStatus.Undrawable)
        {
            var remain = ActivityManager.instance.GetMonthCardRemainDay();
            m_remainDay.text = string.Format(TextLocalization.Localize("month_card_remain_day"), remain);
        }
    }

    private void BuyHandler(GameObject go)
    {
        PopupDlogHelper.PopupBuy();
        CommodityManager.Instance.BuyUrgentCommodity(93011001, (success) =>
        {
            if (success)
            {
                PopupDlogHelper.PopupBuySuccess();
                UpdateMonthCardInfo();
            }
        });
    }

    private void DrawHandler(GameObject go)
    {
        // Same claim flow as the membership tiers: the daily amount comes from a switch defaulting
        // to 0, and the claim time is stored before granting and refreshing.
        var diamond = HSwitchManager.GetOrDefault("month_card_day_diamond", 0);
        FreeGiftResource reward = new FreeGiftResource();
        reward.diamond = diamond;
        UserProfilePersistence.Instance.UserProfile.MonthCardDrawTime = (int)HTimeManager.instance.nativeNow;
        ItemManager.Instance.AddItems(reward, DlogMoneyFlowReason.MonthCard, DlogItemFlowReason.None, true);
        UpdateMonthCardInfo();
        HUIManager.Instance.ShowItemRewardsPanel(reward);
    }

    private void CloseHandler(GameObject go)
    {
        CloseSelf();
    }

    private void CloseSelf()
    {
        HideModal();
        // Runs at once, while the close callback waits in HideModalCR until the reverse animation
        // has finished.
        ActivityManager.instance.PackagePopupClose();
    }
    
    private void HideModal()
    {
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        // The caller's callback runs before Destroy, so it still runs while this object exists.
        m_closeCallback.SafeCall();
        Destroy(gameObject);
    }
}
