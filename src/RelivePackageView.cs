/*
 * Shows a purchase popup for one fixed commodity. Open stores a close callback, wires the buttons
 * and fills the label and price. A purchase closes the popup only after it succeeds and the player
 * dismisses the success modal. Closing plays the pop-in clip backward, then runs the callback and
 * destroys the view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RelivePackageView : MonoBehaviour
{
    const string MODAL_ANIM = "pop_up_in";

    [SerializeField] Animation m_animation;
    [SerializeField] GameObject m_buyBtn;
    [SerializeField] Text m_buyText;
    [SerializeField] Text m_price;

    [SerializeField] GameObject m_closeBtn;

    System.Action m_closeCallback;

    public void Open(System.Action closeCallback)
    {
        m_closeCallback = closeCallback;

        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        
        UpdateInfo();
        PopupDlogHelper.PopupShow();
    }

    void UpdateInfo()
    {
        ActivityData actData = ActivityManager.instance.GetActivityData(13);
        m_buyText.text = TextLocalization.Localize("day_package_buy_btn");
        // The activity's first message, when present and non-empty, replaces the localized button
        // label.
        if (null != actData && null != actData.data && 0 < actData.data.Length)
        {
            string msg = actData.data[0].msg;
            if (!string.IsNullOrEmpty(msg))
            {
                m_buyText.text = msg;
            }
        }

        CommodityConfig cfg = CommodityManager.Instance.GetCommodity(89010012);
        if (null != cfg)
        {
            // Prefers the store's currency id and price joined by a space; without store product
            // data the configured price is used, and with no commodity config the price text is
            // left unchanged.
            Product product = ProductIdInfo.Instance.GetCurrencySymbol(cfg.CommodityID.ToString());
            if (null != product)
            {
                string price = product.currencyId + " " + product.price;
                m_price.text = string.Format(TextLocalization.Localize("relive_package_price2"), price);
            }
            else
            {
                m_price.text = string.Format(TextLocalization.Localize("relive_package_price2"), cfg.Price);
            }
        }
    }

    void BuyHandler(GameObject go)
    {
        PopupDlogHelper.PopupBuy();
        CommodityManager.Instance.BuyUrgentCommodity(89010012, BuyCompleteHandler);
    }

    void BuyCompleteHandler(bool success)
    {
        // A failed purchase does nothing, so the popup stays open.
        if (success)
        {
            PopupDlogHelper.PopupBuySuccess();
            ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("buy_relive_package_success"), ShowAwardComplete);
        }
    }

    void ShowAwardComplete()
    {
        CloseSelf();
    }

    void CloseHandler(GameObject go)
    {
        CloseSelf();
    }

    void CloseSelf()
    {
        HideModal();
        // The activity manager is told at once, while m_closeCallback runs only after the closing
        // animation ends.
        ActivityManager.instance.PackagePopupClose();
    }

    void HideModal()
    {
        // Starting at the end with speed -1 plays the open clip in reverse.
        m_animation[MODAL_ANIM].normalizedTime = 1;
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

        if (null != m_closeCallback)
        {
            m_closeCallback();
        }

        Object.Destroy(gameObject);
    }
}
