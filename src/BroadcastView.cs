/*
 * Runs a ticker that shows queued broadcast messages one at a time. Each message is popped from
 * BroadcastManager and played with the tween. When the tween ends, the next message is popped, and
 * once the queue is empty the root hides. A new broadcast starts the chain again only while the
 * root is hidden, so a running chain is not interrupted.
 */
using UnityEngine;
using UnityEngine.UI;

public class BroadcastView : MonoBehaviour 
{
    private const string ANIM_TEXT_IN = "broadcast_in";
    private const string ANIM_TEXT_OUT = "broadcast_out";

    [SerializeField]
    private Text m_text;
    [SerializeField]
    private GameObject m_root;
    [SerializeField]
    private UITweenPosition m_tween;

    private bool m_isActive;

    private void Start()
    {
        m_text.rectTransform.anchoredPosition = new Vector2(0, -200);
		m_isActive = false;
        SetViewActive(true);

        BroadcastManager.Instance.SendBroadcastGetData();
    }

    /// <summary>
    /// OnEnable runs before Start, so both handlers are in place before Start requests broadcast
    /// data.
    /// </summary>
    private void OnEnable() {
        BroadcastManager.Instance.OnGetBroadcast += OnGetBroadcast;
        m_tween.OnPlayToEnd += ShowNextTips;
    }
    private void OnDisable() {
        BroadcastManager.Instance.OnGetBroadcast -= OnGetBroadcast;
        m_tween.OnPlayToEnd -= ShowNextTips;
    }

    public void SetViewActive(bool isActive)
    {
        if (isActive)
        {
            if (!m_isActive)
            {
                m_isActive = true;
                m_root.SetActive(true);
                ShowNextTips();
            }
        }
        else
        {
            if (m_isActive)
            {
                m_isActive = false;
                m_root.SetActive(false);
                // Turning off also cancels pending invokes and coroutines so nothing scheduled
                // here runs while hidden.
                CancelInvoke();
                StopAllCoroutines();
            }
        }
    }

    private void OnGetBroadcast()
    {
        if(!m_isActive) return;

        if (!m_root.activeSelf) {
            ShowNextTips();
        }
    }

    private void ShowNextTips()
    {
        var txt = BroadcastManager.Instance.TryPopLstBroadcast();
        if (txt != null)
        {
            if (!m_root.activeSelf) m_root.SetActive(true);
            m_text.text = txt;
            m_tween.PlayForwards();
        }
        else if (m_root.activeSelf)
        {
            m_root.SetActive(false);
        }
    }
}
