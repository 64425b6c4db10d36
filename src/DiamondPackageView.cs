/*
 * Shows a package popup. UpdateInfo reads the first entry of the activity chosen by ActivityId,
 * shows PackageTexture, and uses the entry's msg as the buy label when present. Buying passes the
 * entry's price to CommodityManager, and a success sets m_buySuccess and closes the popup. Closing
 * informs ActivityManager and plays the entrance backwards. Once the clip stops, m_buySuccess goes
 * to the close callback and the popup is destroyed, so the caller learns whether the purchase went
 * through.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class DiamondPackageView : MonoBehaviour
{
    private const string MODAL_ANIM = "pop_up_in";

    // The package's activity and picture; the coin package (CoinPackageView) is the same popup with its own.
    protected virtual int ActivityId { get { return 12; } }
    /// <summary>
    /// UpdateInfo reads both getters each time it runs, so an override takes effect without any
    /// other change.
    /// </summary>
    protected virtual Texture PackageTexture { get { return ActivityManager.instance.DiamondPackageTexture; } }
    
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_buyBtn;

    [SerializeField]
    private Text m_buyText;

    [SerializeField]
    private GameObject m_closeBtn;

    [SerializeField]
    private RawImage m_image;

    private ActivityDetailData m_info;
    private System.Action<bool> m_closeCallback;
    /// <summary>
    /// Stays false until a purchase succeeds, so a plain close reports false to the callback.
    /// </summary>
    private bool m_buySuccess;

    public void Open(System.Action<bool> closeCallback)
    {
        m_closeCallback = closeCallback;

        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UpdateInfo();

        PopupDlogHelper.PopupShow();
    }

    void UpdateInfo()
    {
        ActivityData akData = ActivityManager.instance.GetActivityData(ActivityId);
        if (akData != null && akData.data != null && akData.data.Length > 0)
        {
            m_info = akData.data[0];
        }

        if (m_image != null)
        {
            m_image.gameObject.SetActive(true);
            m_image.texture = PackageTexture;
            m_image.SetNativeSize();
        }

        m_buyText.text = TextLocalization.Localize("day_package_buy_btn");
        if (m_info != null)
        {
            string msg = m_info.msg;
            if (!string.IsNullOrEmpty(msg))
            {
                m_buyText.text = msg;
            }
        }
    }

    void BuyHandler(GameObject go)
    {
        // With no activity entry there is no price, so the click does nothing.
        if (m_info != null)
        {
            PopupDlogHelper.PopupBuy();
            CommodityManager.Instance.BuyUrgentCommodity(m_info.price, BuyCompleteHandler, true);
        }
    }

    void BuyCompleteHandler(bool success)
    {
        if (success)
        {
            PopupDlogHelper.PopupBuySuccess();
            m_buySuccess = true;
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
        // Reports whether a purchase succeeded during this popup's life.
        m_closeCallback.SafeCall(m_buySuccess);
        Destroy(gameObject);
    }
    #endregion
}
