using System;
using UnityEngine;

/// <summary>
/// Share target panel (HUIManager.ShowSharePanel): keeps what is shared and the callback that
/// hears whether the share went through; closing reports false.
/// </summary>
public class ShareSelectView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_button_close;

    private ShareUIType m_uiType;
    private Action<bool> m_callback;
    private string m_shareContent;

    void Start()
    {
        UIEventListener.Get(m_button_close).onClick = OnCloseClick;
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

    void OnCloseClick(GameObject go)
    {
        Action<bool> callback = m_callback;
        m_callback = null;
        Destroy(gameObject);
        if (callback != null)
            callback(false);
    }
}
