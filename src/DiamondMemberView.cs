/*
 * Shows the diamond-member popup for activity 16, with its picture and buy label. UpdateInfo shows
 * at most one of the buy, draw and already-drawn buttons, chosen by ActivityManager's member
 * status. It runs again after a purchase or a draw, so the button follows the new status. Drawing
 * grants the daily diamond amount from the switch config, records the draw time, adds the diamonds
 * and shows the rewards panel. Closing informs ActivityManager, plays the entrance backwards, then
 * calls the close callback and destroys the popup.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class DiamondMemberView : MonoBehaviour
{
    private const string MODAL_ANIM = "pop_up_in";
    
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_buyBtn;

    [SerializeField]
    private GameObject m_drawBtn;

    [SerializeField]
    private GameObject m_drawedBtn;

    [SerializeField]
    private Text m_buyText;

    [SerializeField]
    private GameObject m_closeBtn;

    [SerializeField]
    private RawImage m_image;

    /// <summary>
    /// The first entry of activity 16's data; it is used only for the buy label.
    /// </summary>
    private ActivityDetailData m_info;
    private System.Action m_closeCallback;

    public void Open(System.Action closeCallback)
    {
        m_closeCallback = closeCallback;
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_drawBtn).onClick = DrawHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UpdateInfo();

        PopupDlogHelper.PopupShow();
    }

    void UpdateInfo()
    {
        ActivityData akData = ActivityManager.instance.GetActivityData(16);
        if (akData != null && akData.data != null && akData.data.Length > 0)
        {
            m_info = akData.data[0];
        }

        if (m_image != null)
        {
            m_image.gameObject.SetActive(true);
            m_image.texture = ActivityManager.instance.DiamondMemberTexture;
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

        MemberStatus status = ActivityManager.instance.GetDiamondMemberStatus();
        // Each button is active for one status only, so at most one of them shows.
        m_buyBtn.SetActive(status == MemberStatus.Undrawable);
        m_drawBtn.SetActive(status == MemberStatus.Drawable);
        m_drawedBtn.SetActive(status == MemberStatus.Drawed);
    }

    void BuyHandler(GameObject go)
    {
        PopupDlogHelper.PopupBuy();
        // Buys a fixed commodity id rather than a price taken from m_info.
        CommodityManager.Instance.BuyUrgentCommodity(86010003, BuyCompleteHandler, true);
    }

    void BuyCompleteHandler(bool success)
    {
        if (success)
        {
            PopupDlogHelper.PopupBuySuccess();
            UpdateInfo();
        }
    }

    void DrawHandler(GameObject go)
    {
        // Grants 0 diamonds when the switch has no value for this key.
        int diamond = HSwitchManager.GetOrDefault("diamond_member_day_diamond", 0);
        FreeGiftResource diamondResource = new FreeGiftResource();
        diamondResource.diamond = diamond;
        // The draw time is stored before UpdateInfo, which reads the member status again.
        UserProfilePersistence.Instance.UserProfile.DiamondMemberDrawTime = (int)HTimeManager.instance.nativeNow;
        ItemManager.Instance.AddItems(diamondResource, DlogMoneyFlowReason.DiamondMember, DlogItemFlowReason.None);
        UpdateInfo();
        HUIManager.Instance.ShowItemRewardsPanel(diamondResource, null);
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
        m_closeCallback.SafeCall();
        Destroy(gameObject);
    }
    #endregion
}
