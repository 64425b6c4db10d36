/*
 * Start hooks up the close, WeChat and QQ buttons. Init stores the share point type and the
 * callback, and SetShareContent can override the text. A channel click hands the SDK a result
 * handler, and that result closes the panel through Close, which destroys the object and calls the
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Share target panel (HUIManager.ShowSharePanel): shares through WeChat or QQ and tells the
/// callback whether the share went through; closing reports false.
/// </summary>
public class ShareSelectView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_button_close;

    [SerializeField]
    private GameObject m_button_wechat;

    [SerializeField]
    private GameObject m_button_qq;

    /// <summary>
    /// Without content from SetShareContent, this type's enum name, lowercased, is appended to
    /// "share_content_" to find the localized text.
    /// </summary>
    private ShareUIType m_uiType;
    private Action<bool> m_callback;
    private string m_shareContent;

    void Start()
    {
        UIEventListener.Get(m_button_close).onClick = OnCloseClick;
        UIEventListener.Get(m_button_wechat).onClick = OnWeChatClick;
        UIEventListener.Get(m_button_qq).onClick = OnQQClick;
    }

    public void Init(ShareUIType p_uiType, Action<bool> p_callback)
    {
        m_uiType = p_uiType;
        m_callback = p_callback;
    }

    public void SetShareContent(string p_content)
    {
        m_shareContent = p_content;
    }

    /// <summary>   The text given by the caller, else the one of the share point.   **/
    private string GetShareContent()
    {
        return string.IsNullOrEmpty(m_shareContent) ? TextLocalization.Localize("share_content_" + m_uiType.ToString().ToLower()) : m_shareContent;
    }

    void OnWeChatClick(GameObject go)
    {
        // Both channels use the localized "share_title" as the title and pass empty or null for
        // the remaining inputs.
        HSDKManager.ShareWeChat(OnShareBack, TextLocalization.Localize("share_title"), GetShareContent(), string.Empty, null, false);
    }

    void OnQQClick(GameObject go)
    {
        HSDKManager.ShareQQ(OnShareBack, TextLocalization.Localize("share_title"), GetShareContent(), null, false);
    }

    void OnShareBack(Dictionary<string, object> data)
    {
        // The share counts as done only when the status entry's string equals MSG_STATUS_OK; any
        // other status reports false.
        Close(data[HSDKFlag.MSG_STATUS_KEY].ToString() == HSDKFlag.MSG_STATUS_OK);
    }

    void OnCloseClick(GameObject go)
    {
        Close(false);
    }

    void Close(bool shared)
    {
        // The callback is cleared before use, so a later close click or a second SDK result
        // reports nothing. Destroy only takes effect at the end of the frame, so the callback
        // still runs after it.
        Action<bool> callback = m_callback;
        m_callback = null;
        Destroy(gameObject);
        if (callback != null)
            callback(shared);
    }
}
