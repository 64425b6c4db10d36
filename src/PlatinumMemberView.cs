/*
 * Shows a buyable daily-reward membership popup. Open wires the buy, draw and close buttons, then
 * calls UpdateInfo, which reads the first entry of the activity data and the membership status
 * from ActivityManager to pick the label and the visible button. Buying goes through
 * CommodityManager and refreshes only on success. Drawing grants a diamond amount read from a
 * switch value, stamps the draw time in the user profile and refreshes. Closing plays the popup
 * animation backwards and, once it stops, runs the stored close callback and destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class PlatinumMemberView : MonoBehaviour
{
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

    private const string MODAL_ANIM = "pop_up_in";
    /// <summary>
    /// First data entry of the membership activity; when the activity data is missing or empty it
    /// keeps whatever it held before, which is null on the first call.
    /// </summary>
    private ActivityDetailData m_info;
    private Action m_closeCallback;

    public void Open(Action closeCallback)
    {
        m_closeCallback = closeCallback;
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_drawBtn).onClick = DrawHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UpdateInfo();
        PopupDlogHelper.PopupShow();
    }

    private void UpdateInfo()
    {
        var activityData = ActivityManager.instance.GetActivityData((int)Activities.PlatinumMember);
        if (activityData != null && activityData.data != null && activityData.data.Length > 0)
        {
            m_info = activityData.data[0];
        }

        if (m_image != null)
        {
            m_image.gameObject.SetActive(true);
            m_image.texture = ActivityManager.instance.PlatinumMemberTexture;
            m_image.SetNativeSize();
        }

        // The localized default label is shown unless the activity entry carries a non-empty msg.
        m_buyText.text = TextLocalization.Localize("day_package_buy_btn");
        if (m_info != null)
        {
            string msg = m_info.msg;
            if (!string.IsNullOrEmpty(msg))
            {
                m_buyText.text = msg;
            }
        }

        // Exactly one of the three buttons is active for each listed status; any other status
        // value hides all three.
        MemberStatus memberStatus = ActivityManager.instance.GetPlatinumMemberStatus();
        m_buyBtn.SetActive(memberStatus == MemberStatus.Undrawable);
        m_drawBtn.SetActive(memberStatus == MemberStatus.Drawable);
        m_drawedBtn.SetActive(memberStatus == MemberStatus.Drawed);
    }

    private void BuyHandler(GameObject go)
    {
        PopupDlogHelper.PopupBuy();
        // A failed purchase leaves the view as it is, because BuyCompleteHandler refreshes only on
        // success.
        CommodityManager.Instance.BuyUrgentCommodity(86010002, BuyCompleteHandler,
            true);
    }

    private void BuyCompleteHandler(bool success)
    {
        if(success)
        {
            PopupDlogHelper.PopupBuySuccess();
            UpdateInfo();
        }
    }

    private void DrawHandler(GameObject go)
    {
        // With no switch value the reward is 0 diamonds, yet the draw time is still recorded and
        // the reward panel still opens.
        int drawCount = HSwitchManager.GetOrDefault("platinum_member_day_diamond", 0);
        FreeGiftResource resource = new FreeGiftResource();
        resource.diamond = drawCount;
        // The draw time is stored before UpdateInfo re-reads the membership status.
        UserProfilePersistence.Instance.UserProfile.PlatinumMemberDrawTime = (int)HTimeManager.instance.nativeNow;
        ItemManager.Instance.AddItems(resource, DlogMoneyFlowReason.PlatinumMember, DlogItemFlowReason.None);
        UpdateInfo();
        HUIManager.Instance.ShowItemRewardsPanel(resource);
    }

    private void CloseHandler(GameObject go)
    {
        CloseSelf();
    }

    private void CloseSelf()
    {
        HideModal();
        ActivityManager.instance.PackagePopupClose();
    }

    private void HideModal()
    {
        // Starting at normalizedTime 1 with speed -1 plays the opening clip in reverse from its
        // last frame.
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        // Polls once per frame until the reverse clip stops, so the callback and the destroy run
        // only after the popup has visibly closed.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        m_closeCallback.SafeCall();
        Destroy(gameObject);
    }

}
