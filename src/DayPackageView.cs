/*
 * Shows a one-offer package popup from the day-package activity. Open wires the buy and close
 * buttons. UpdateInfo then takes the activity's first entry and reveals either the money button or
 * the diamond button with its price, depending on specialType. Money purchases go through
 * CommodityManager. Diamond purchases spend diamonds directly when the balance suffices and
 * otherwise report the shortfall. A successful purchase refreshes the map's day-package button and
 * closes the popup; closing plays the entrance backwards, informs ActivityManager, and calls the
 * close callback before the popup destroys itself.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class DayPackageView : MonoBehaviour
{
    private const string MODAL_ANIM = "pop_up_in";
    
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_moneyBuyBtn;

    [SerializeField]
    private Text m_moneyBuyBtnText;

    [SerializeField]
    private GameObject m_diamondBuyBtn;

    [SerializeField]
    private Text m_diamondPrice;

    [SerializeField]
    private GameObject m_closeBtn;

    [SerializeField]
    private RawImage m_image;

    /// <summary>
    /// The activity's first entry. It stays null when the activity or its data is missing, which
    /// shows neither buy button and makes BuyHandler do nothing.
    /// </summary>
    private ActivityDetailData m_info;
    private System.Action m_closeCallback;

    /// <summary>
    /// Handlers are assigned before UpdateInfo, replacing any earlier ones, so the buttons work as
    /// soon as they are shown.
    /// </summary>
    public void Open(System.Action closeCallback)
    {
        m_closeCallback = closeCallback;

        UIEventListener.Get(m_moneyBuyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_diamondBuyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UpdateInfo();

        PopupDlogHelper.PopupShow();
    }

    void UpdateInfo()
    {
        ActivityData akData = ActivityManager.instance.DayPackageActivity;
        if (akData != null && akData.data != null && akData.data.Length > 0)
        {
            m_info = akData.data[0];
        }

        if (m_image != null)
        {
            m_image.gameObject.SetActive(true);
            m_image.texture = ActivityManager.instance.DayPackageTexture;
            m_image.SetNativeSize();
        }


        if (m_info != null)
        {
            // Only the string "money" selects the money button; any other specialType, including
            // null, shows the diamond button with the price.
            if (m_info.specialType == "money")
            {
                m_moneyBuyBtn.SetActive(true);
            }
            else
            {
                m_diamondPrice.text = m_info.price.ToString();
                m_diamondBuyBtn.SetActive(true);
            }
        }

        // The localized default label is replaced by the first entry's msg when that msg is
        // non-empty.
        m_moneyBuyBtnText.text = TextLocalization.Localize("day_package_buy_btn");
        ActivityData akData1 = ActivityManager.instance.DayPackageActivity;
        if (akData1 != null && akData1.data != null && akData1.data.Length > 0)
        {
            string msg = akData1.data[0].msg;
            if (!string.IsNullOrEmpty(msg))
            {
                m_moneyBuyBtnText.text = msg;
            }
        }
    }

    void BuyHandler(GameObject go)
    {
        if (m_info != null)
        {
            HSDKManager.DlogCustomEventFlow("day_package_buy_btn", string.Empty, string.Empty, string.Empty);
            PopupDlogHelper.PopupBuy();
            if (m_info.specialType == "money")
            {
                // The price goes to BuyUrgentCommodity, which reports the outcome through
                // BuyCompleteHandler.
                CommodityManager.Instance.BuyUrgentCommodity(m_info.price, BuyCompleteHandler, true);
            }
            else
            {
                // Diamond path: with a price of 50 and 80 owned, 50 is deducted and the purchase
                // completes; with 30 owned, NotEnoughDiamond gets the shortfall of 20 and nothing
                // is deducted.
                if (CurrencyManager.Instance.GetDiamond() >= m_info.price)
                {
                    CurrencyManager.Instance.AddDiamond(m_info.price * -1, false);
                    BuyCompleteHandler(true);
                }
                else
                {
                    CurrencyManager.Instance.NotEnoughDiamond(m_info.price - CurrencyManager.Instance.GetDiamond());
                }
            }
        }
    }

    void BuyCompleteHandler(bool success)
    {
        // A failed purchase leaves the popup open.
        if (success)
        {
            PopupDlogHelper.PopupBuySuccess();
            // The map button is refreshed only when a map instance exists.
            if (RRMap.Instance != null)
            {
                RRMap.Instance.WorldMap.UpdateDayPackageBtn();
            }
            
            HSDKManager.DlogCustomEventFlow("day_package_buy_success", string.Empty, string.Empty, string.Empty);
            ShowAwardComplete();
        }
    }

    private void ShowAwardComplete()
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
        // ActivityManager is told right away, while the exit animation and the close callback
        // finish later.
        ActivityManager.instance.PackagePopupClose();
    }

    #region MODAL IN OUT
    private void HideModal()
    {
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        // The close callback runs only after the exit clip has stopped, just before the popup is
        // destroyed.
        m_closeCallback.SafeCall();
        Destroy(gameObject);
    }
    #endregion
}
