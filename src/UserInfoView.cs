/*
 * Shows the player profile popup: avatar, nickname, gender mark, id with a copy button, level and
 * experience bar, coin bonus, race placings, ladder medals and VIP state. Start attaches all
 * button handlers, plays the open animation and fills everything through SetData, which calls
 * SetWXInfo, CheckVipButton and UpdateLadderMadel. The WeChat and photo buttons fetch profile data
 * through HAccountManager and, on success, redraw the account part with SetWXInfo. Closing plays
 * the clip backwards. When it stops, the world map's user-info point is updated and the object is
 * destroyed.
 */
using UnityEngine;
using System;
using System.Collections;

public class UserInfoView : MonoBehaviour
{
	private const string MODAL_ANIM = "panel_in_2";

	[SerializeField]
	private UnityEngine.UI.Scrollbar m_bar_user_level;

    [SerializeField]
    private UnityEngine.UI.Text m_expValue;

    [SerializeField]
    private UnityEngine.UI.Text m_addtionInfo;


    [SerializeField]
    private UnityEngine.UI.Text m_ProCount;

    [SerializeField]
    private UnityEngine.UI.Text m_GoldCount;

    [SerializeField]
    private UnityEngine.UI.Text m_silverCount;

    [SerializeField]
    private UnityEngine.UI.Text m_bronzeCount;

    [SerializeField]
    private UnityEngine.UI.Text m_ladderMedalCount;

    [SerializeField]
    private GameObject m_ladderMedalIcon;

	[SerializeField]
	private GameObject m_objMale;

	[SerializeField]
	private GameObject m_objFemale;

	[SerializeField]
	private GameObject m_wxButton;

	[SerializeField]
	private GameObject m_updatePhotoButton;

	[SerializeField]
	private GameObject m_copyButton;

    [SerializeField]
    private GameObject m_updateNameButton;

	[SerializeField]
	private UnityEngine.UI.RawImage m_image_user;

	[SerializeField]
	private UnityEngine.UI.Text m_text_user_level;

	[SerializeField]
	private UnityEngine.UI.Text text_user_id;

	[SerializeField]
	private UnityEngine.UI.Text text_user_name;

	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private GameObject m_button_no;

	[SerializeField]
	private GameObject m_vipIcon;

	[SerializeField]
	private GameObject m_button_vip;


	private void Start()
	{
		AddTrigger();
		ShowModal();
        SetData();
	}

    private void SetData()
    {
		SetWXInfo ();
		// Without a user id there is nothing to copy, so the copy button is hidden and a prompt to
		// connect is shown instead. The activeSelf checks only skip redundant SetActive calls.
		if (string.IsNullOrEmpty(HAccountManager.Instance.UserId))
        {
            text_user_id.text = TextLocalization.Localize("connect_to_get_id");
            if (m_copyButton.activeSelf)
            {
                m_copyButton.SetActive(false);
            }
        }
        else
        {
            text_user_id.text = string.Format(TextLocalization.Localize("id_number"), HAccountManager.Instance.UserId);
            if (!m_copyButton.activeSelf)
            {
                m_copyButton.SetActive(true);
            }
        }

        ExpInfo expInfo = ExpManager.Instance.GetPlayerExpInfo();

        // This is the config for the next level. Null means there is no further level, which drops
        // the second half of the bonus text below.
        ExpConfig nextExpInfo = ExpManager.Instance.GetConfig(expInfo.Level + 1);
        
		m_text_user_level.text = string.Format(TextLocalization.Localize("level_number"), expInfo.Level);
        // The bar is drawn through its handle: value 1 pins the handle to the end, and size sets
        // how much is filled. With 30 of 120 exp, the size is 0.25 and the label reads "30/120".
        // The 1.0f factor forces float division, and Clamp01 turns any overflow into a full bar.
        m_bar_user_level.value = 1;
        m_bar_user_level.size = Mathf.Clamp01(expInfo.CurrentExp * 1.0f / expInfo.UpgradeExp);
        m_expValue.text = expInfo.CurrentExp + "/" + expInfo.UpgradeExp;

        if (nextExpInfo != null)
        {
            // The text gives the current coin bonus, then the next level's bonus, joined by a
            // full-width comma.
            m_addtionInfo.text = string.Format(TextLocalization.Localize("user_info_addtion_info"), expInfo.CoinAddition) + "，" + string.Format(TextLocalization.Localize("user_info_addtion_info_next"), nextExpInfo.CoinAddition);
		}
		else
		{
            m_addtionInfo.text = string.Format(TextLocalization.Localize("user_info_addtion_info"), expInfo.CoinAddition);
		}

        TotalProgress totalProgressInfo = PlayerItemUtils.GetPlayerTotalProgress();

        m_ProCount.text = totalProgressInfo.ProScores.ToString();
        m_GoldCount.text = totalProgressInfo.FirstPlaces.ToString();
        m_silverCount.text = totalProgressInfo.SecondPlaces.ToString();
        m_bronzeCount.text = totalProgressInfo.ThirdPlaces.ToString();
		CheckVipButton();
        UpdateLadderMadel();
	}

	private void SetWXInfo()
	{
		// Both branches hide the WeChat and photo-update buttons.
		if (!ActivityManager.instance.IsSwitchOpen (ChannelSwitchType.UserInfo) ||
		    GameConfig.instance.channel == Channel.tencent_jp)
        {
            m_wxButton.SetActive(false);
            m_updatePhotoButton.SetActive(false);
        }
        else
        {
            m_wxButton.SetActive(false);
            m_updatePhotoButton.SetActive(false);
		}

		// Sex 1 shows the male mark, 2 shows the female mark, and any other value shows neither.
		if (HAccountManager.Instance.Sex == 1) 
		{
			m_objMale.SetActive(true);
			m_objFemale.SetActive(false);
		} else if (HAccountManager.Instance.Sex == 2) {
			m_objMale.SetActive(false);
			m_objFemale.SetActive(true);
		} else {
			m_objMale.SetActive(false);
			m_objFemale.SetActive(false);
		}

		// This is also called after a successful WeChat fetch, so the avatar and nickname are
		// redrawn from HAccountManager.
		SpriteHelper.SetPhoto (m_image_user, HAccountManager.Instance.Avatar,true);
		text_user_name.text = HAccountManager.Instance.Nickname;
	}

    private void RefreshExpInfo()
    {
        ExpInfo expInfo = ExpManager.Instance.GetPlayerExpInfo();

        m_text_user_level.text = string.Format(TextLocalization.Localize("level_number"), expInfo.Level);
        m_bar_user_level.value = Mathf.Clamp01((float)expInfo.CurrentExp / (float)expInfo.UpgradeExp);
        m_expValue.text = expInfo.CurrentExp + "/" + expInfo.UpgradeExp;
    }

	private void ClearTriggers()
	{
		// Mirrors AddTrigger. Only OnNoClick calls this, so a second close click can't start
		// another hide.
		UIEventListener.Get(m_button_no).onClick -= OnNoClick;
		UIEventListener.Get(m_copyButton).onClick -= OnCopyClick;
        UIEventListener.Get(m_wxButton).onClick -= OnWXClick;
        UIEventListener.Get(m_updatePhotoButton).onClick -= OnUpdatePhotoClick;
        UIEventListener.Get(m_updateNameButton).onClick -= OnUpdateNameClick;
		UIEventListener.Get (m_button_vip).onClick -= OnVipButtonClick;
    }

    private void OnUpdateNameClick(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);

        // Closes this popup before opening the rename panel.
        HideModal();
        HUIManager.Instance.ShowPanel("UI_ResetName", true);

        HSDKManager.DlogCustomEventFlow("user_change_name_btn", string.Empty, string.Empty, string.Empty);
    }

	private void AddTrigger()
	{
		UIEventListener.Get(m_button_no).onClick += OnNoClick;
		UIEventListener.Get(m_copyButton).onClick += OnCopyClick;
        UIEventListener.Get(m_wxButton).onClick += OnWXClick;
        UIEventListener.Get(m_updatePhotoButton).onClick += OnUpdatePhotoClick;
        UIEventListener.Get(m_updateNameButton).onClick += OnUpdateNameClick;
		UIEventListener.Get (m_button_vip).onClick += OnVipButtonClick;
    }

	private void OnVipButtonClick(GameObject go)
	{
		// CheckVipButton is handed to the popup so it can refresh the VIP button and icon.
		HUIManager.Instance.ShowVipPopupView (CheckVipButton);
	}

	private void CheckVipButton()
	{
		// The buy-VIP button shows only while IsVip equals Close, and the icon shows for any value
		// ordered above Close. A value below Close hides both.
		m_button_vip.SetActive( UserProfilePersistence.Instance.UserProfile.IsVip == IsOpenIapEnum.Close );
		m_vipIcon.SetActive (UserProfilePersistence.Instance.UserProfile.IsVip > IsOpenIapEnum.Close );
	}

    private void OnUpdatePhotoClick(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);

        // Passing true for isUpdate picks the second image-success message, while OnWXClick passes
        // false to get the first.
        UpdateWeChatUserInfo(true, false);

        HSDKManager.DlogCustomEventFlow("user_update_photo_btn", string.Empty, string.Empty, string.Empty);
    }
	
	private void OnNoClick(GameObject go)
	{
		ClearTriggers();
		HideModal();
		
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu", false);

        HSDKManager.DlogCustomEventFlow("user_back_btn", string.Empty, string.Empty, string.Empty);
    }

	private void OnCopyClick(GameObject go)
	{
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
		HSDKManager.CopyToClipboard(HAccountManager.Instance.UserId);

        HHintPanel.Show(TextLocalization.Localize("user_info_copy_sucess"), 3);

        HSDKManager.DlogCustomEventFlow("user_copy_id_btn", string.Empty, string.Empty, string.Empty);
    }

    private void OnWXClick(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);

        UpdateWeChatUserInfo(false, false);

        HSDKManager.DlogCustomEventFlow("user_update_photo_btn", string.Empty, string.Empty, string.Empty);
    }

    private void UpdateWeChatUserInfo(bool isUpdate, bool isUpdateName)
    {
        // Without the WeChat app installed, a hint is shown and no request is made.
        if (!HSDKManager.IsWXAppInstalled())
        {
            HHintPanel.Show(TextLocalization.Localize("user_info_get_image_no_weixin"), 3);
        }
        else
        {
            HAccountManager.Instance.TryCommitWeChatUserInfo(delegate (bool isSuccess, string errorMsg)
            {
                // On success, the account widgets are redrawn before the hint is shown. Failures
                // are matched by substring of errorMsg: one specific text and the low-version
                // marker each get their own hint, and anything else gets a generic error.
                if (isSuccess)
                {
                    SetWXInfo();
                    if (isUpdateName)
                    {
                        HHintPanel.Show(TextLocalization.Localize("user_info_get_name_success"), 3);
                    }
                    else
                    {
                        HHintPanel.Show(TextLocalization.Localize(isUpdate ? "user_info_get_image_success_2" : "user_info_get_image_success"), 3);
                    }
                }
                else if (errorMsg.Contains("请安装微信客户端"))
                {
                    HHintPanel.Show(TextLocalization.Localize("user_info_get_image_no_weixin"), 3);
                }
                else if (errorMsg.Contains("weixin_login_status_low_version"))
                {
                    HHintPanel.Show(TextLocalization.Localize("user_info_get_image_weixin_version_low"), 3);
                }
                else
                {
                    HHintPanel.Show(TextLocalization.Localize("user_info_get_image_error"), 3);
                }
            });
        }
    }

    private void UpdateLadderMadel()
    {
        LadderManager ladderManager = LadderManager.Instance;
        bool isOpened = ladderManager.IsLadderOpen();
        
        // A closed ladder hides the medal icon and leaves the count text as it was. An open ladder
        // with no player info shows 0.
        if (!isOpened)
        {
            m_ladderMedalIcon.gameObject.SetActive(false);
            return;
        }
        m_ladderMedalIcon.gameObject.SetActive(true);

        if (ladderManager.MyInfo == null)
        {
            m_ladderMedalCount.text = "0";
            return;
        }
        m_ladderMedalCount.text = ladderManager.MyInfo.medal.ToString();
    }
	
	private void ShowModal()
	{
		m_animation[MODAL_ANIM].speed = 1;
		m_animation.Rewind(MODAL_ANIM);
		m_animation.Play(MODAL_ANIM);
		
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
	}
	
	private void HideModal()
	{
		// Playing panel_in_2 in reverse from its end closes the popup, while ShowModal plays it
		// forwards from the start.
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
		
		// Updates the map's user-info point once the popup has fully closed, before the object is
		// destroyed.
		RRMap.Instance.WorldMap.SetUserInfoPoint();
		
		DestroyView();
	}
	
	private void DestroyView()
	{
		Destroy(this.gameObject);
	}
}
