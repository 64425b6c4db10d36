/*
 * Drives a membership popup with two parallel tiers, platinum and diamond, each with a buy button,
 * a claim button and an already-claimed marker. Start wires the buttons and fills both tiers from
 * ActivityManager's member status and activity data. Buying goes through CommodityManager and
 * refreshes the tier on success. Claiming grants that tier's daily diamonds from a server switch,
 * stores the claim time in the user profile and refreshes the tier. Closing plays the intro
 * animation in reverse and destroys the popup when it finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MemberView : MonoBehaviour
{
    /// <summary>
    /// Shared clip name: it plays forward as the intro and in reverse when the popup closes.
    /// </summary>
    private const string MODAL_ANIM = "select_panel_in";

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_platinumPanel;
    [SerializeField]
    private GameObject m_platinumBuyBtn;
    [SerializeField]
    private GameObject m_platinumDrawBtn;
    [SerializeField]
    private GameObject m_platinumDrawedBtn;
    [SerializeField]
    private Text m_platinumBuyText;

    [SerializeField]
    private GameObject m_diamondPanel;
    [SerializeField]
    private GameObject m_diamondBuyBtn;
    [SerializeField]
    private GameObject m_diamondDrawBtn;
    [SerializeField]
    private GameObject m_diamondDrawedBtn;
    [SerializeField]
    private Text m_diamondBuyText;

    [SerializeField]
		private GameObject m_closeBtn;

    void Start()
    {
        // Handlers are assigned with =, replacing any earlier onClick delegate on these buttons
        // rather than adding to it.
        UIEventListener.Get(m_platinumBuyBtn).onClick = BuyPlatinumHandler;
        UIEventListener.Get(m_platinumDrawBtn).onClick = DrawPlatinumHandler;

        UIEventListener.Get(m_diamondBuyBtn).onClick = BuyDiamondHandler;
        UIEventListener.Get(m_diamondDrawBtn).onClick = DrawDiamondHandler;
			UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UpdatePlatinumInfo();
        UpdateDiamondInfo();
    }

    private void UpdatePlatinumInfo()
    {
        var status = ActivityManager.instance.GetPlatinumMemberStatus();
        var activityData = ActivityManager.instance.GetActivityData(15);
        // The tier is hidden only when the player cannot claim and there is no activity data for
        // it. Either an owned membership or existing activity data keeps the panel visible.
        if (status == MemberStatus.Undrawable && activityData == null)
        {
            m_platinumPanel.SetActive(false);
        }
        else
        {
            m_platinumPanel.SetActive(true);
            // The button label defaults to a localized string and is replaced by the first
            // activity entry's msg when that message is not empty.
            m_platinumBuyText.text = TextLocalization.Localize("day_package_buy_btn");
            if (activityData != null && activityData.data != null && activityData.data.Length >0)
            {
                var tmpText = activityData.data[0].msg;
                if (!string.IsNullOrEmpty(tmpText))
                {
                    m_platinumBuyText.text = tmpText;
                }
            }
            // Exactly one of buy, claim or claimed is visible, following the status. A status
            // matching none of the three hides all of them.
            m_platinumBuyBtn.SetActive(status == MemberStatus.Undrawable);
            m_platinumDrawBtn.SetActive(status == MemberStatus.Drawable);
            m_platinumDrawedBtn.SetActive(status == MemberStatus.Drawed);
        }
    }

    private void UpdateDiamondInfo()
    {
        var status = ActivityManager.instance.GetDiamondMemberStatus();
        var activityData = ActivityManager.instance.GetActivityData(16);
        if (status == MemberStatus.Undrawable && activityData == null)
        {
            m_diamondPanel.SetActive(false);
        }
        else
        {
            m_diamondPanel.SetActive(true);
            m_diamondBuyText.text = TextLocalization.Localize("day_package_buy_btn");
            if (activityData != null && activityData.data != null && activityData.data.Length > 0)
            {
                var tmpText = activityData.data[0].msg;
                if (!string.IsNullOrEmpty(tmpText))
                {
                    m_diamondBuyText.text = tmpText;
                }
            }
            m_diamondBuyBtn.SetActive(status == MemberStatus.Undrawable);
            m_diamondDrawBtn.SetActive(status == MemberStatus.Drawable);
            m_diamondDrawedBtn.SetActive(status == MemberStatus.Drawed);
        }
    }


    private void BuyPlatinumHandler(GameObject go)
    {
        HSDKManager.DlogCustomEventFlow("platinum_member_buy_btn", string.Empty, string.Empty, string.Empty);
        // The UI refreshes only on a successful purchase, so a failed or cancelled purchase leaves
        // the buttons as they were.
        CommodityManager.Instance.BuyUrgentCommodity(86010002, (success) =>
        {
            if (success)
            {
                UpdatePlatinumInfo();
                HSDKManager.DlogCustomEventFlow("platinum_member_buy_success", string.Empty, string.Empty, string.Empty);
            }
        }, true, 1);
    }

    private void DrawPlatinumHandler(GameObject go)
    {
        // The reward amount comes from a server switch. If the switch is missing the default of 0,
        // an empty diamond reward is still granted and shown.
        var diamond = HSwitchManager.GetOrDefault("platinum_member_day_diamond", 0);
        FreeGiftResource reward = new FreeGiftResource();
        reward.diamond = diamond;
        // The claim time is written before the items are added and the tier refreshed, so the
        // refresh already sees the new claim time.
        UserProfilePersistence.Instance.UserProfile.PlatinumMemberDrawTime = (int)HTimeManager.instance.nativeNow;
        ItemManager.Instance.AddItems(reward, DlogMoneyFlowReason.PlatinumMember, DlogItemFlowReason.None, true);
        UpdatePlatinumInfo();
        HUIManager.Instance.ShowItemRewardsPanel(reward);
    }

    private void BuyDiamondHandler(GameObject go)
    {
        HSDKManager.DlogCustomEventFlow("diamond_member_buy_btn", string.Empty, string.Empty, string.Empty);
        CommodityManager.Instance.BuyUrgentCommodity(86010003, (success) =>
        {
            if (success)
            {
                UpdateDiamondInfo();
                HSDKManager.DlogCustomEventFlow("diamond_member_buy_success", string.Empty, string.Empty, string.Empty);
            }
        }, true, 1);
    }

    private void DrawDiamondHandler(GameObject go)
    {
        var diamond = HSwitchManager.GetOrDefault("diamond_member_day_diamond", 0);
        FreeGiftResource reward = new FreeGiftResource();
        reward.diamond = diamond;
        UserProfilePersistence.Instance.UserProfile.DiamondMemberDrawTime = (int)HTimeManager.instance.nativeNow;
        ItemManager.Instance.AddItems(reward, DlogMoneyFlowReason.DiamondMember, DlogItemFlowReason.None, true);
        UpdateDiamondInfo();
        HUIManager.Instance.ShowItemRewardsPanel(reward);
    }

	private void CloseHandler(GameObject go)
	{
		HideModal ();
	}

    /// <summary>
    /// Jumps the clip to its end with negative speed so it plays backward, then waits for it to
    /// stop before destroying.
    /// </summary>
    private void HideModal()
    {
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    /// <summary>
    /// Polls once per frame until the reversed clip stops, then destroys the whole popup object.
    /// </summary>
    private IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        Destroy(gameObject);
    }
}
