/*
 * Keeps the unread-mail badges on the map's mail button and options menu in sync with the mail
 * count. Start shows the count MailManager already holds and asks for a fresh one; Update then
 * asks again on a repeating timer. Count updates arrive through MailManager's OnMailCountChange
 * event, which is subscribed in OnEnable and removed in OnDisable together with the mail button
 * click handler. A click loads the mail list behind a loading mask and opens the mail panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMailView : MonoBehaviour
{

    [SerializeField]
    private Text m_mailCount;

    private GameObject m_parent;

    [SerializeField]
    private Text m_mailCount_Options;
    private GameObject m_parent_Options;

    [SerializeField]
    private GameObject m_mail_button;

    [SerializeField]
    private GameObject m_menuButton_point;

    /// <summary>
    /// Polling period in seconds and the countdown to the next poll.
    /// </summary>
    private float m_mailUpdate_intervals;
    private float m_deltaToUpdate;

    void Start()
    {
        // The interval comes from a server switch, defaulting to 60 seconds. The countdown starts
        // at the full interval because Start already sends one request itself.
        m_mailUpdate_intervals = HSwitchManager.GetOrDefault("MailCount_Update_Intervals_Seconds", 60);
        m_deltaToUpdate = m_mailUpdate_intervals;
        // The badge parents must be cached before OnMailCountChange runs, because SetText toggles
        // them.
        m_parent = m_mailCount.transform.parent.gameObject;
        m_parent_Options = m_mailCount_Options.transform.parent.gameObject;
        OnMailCountChange(MailManager.Instance.MailCount);
        MailManager.Instance.SendGetMailCount();
    }

    private void Update()
    {
        // Counts down by frame time. With a 60 second interval a request goes out about once a
        // minute, and the countdown resets to the full interval rather than carrying the
        // overshoot.
        m_deltaToUpdate -= Time.deltaTime;
        if (m_deltaToUpdate <0)
        {
            m_deltaToUpdate = m_mailUpdate_intervals;
            MailManager.Instance.SendGetMailCount();
        }
    }

    private void OnMailCountChange(int count)
    {
        if (this.gameObject != null)
        {
            // The badge shows regular mail plus subscription mail. For example, 2 mails and 1
            // subscription mail give 3 in both labels.
            SetText(count + HAccountManager.Instance.GetSubscriptionMailCount());
        }
    }

    private void SetText(int count)
    {
        // A total below 1 hides both badges, and the menu dot's state then depends on a
        // PlayerPrefs key. A positive total shows both badges and the dot, and writes the number
        // to both labels.
        if (count < 1)
        {
            if (m_parent.activeSelf)
            {
                m_parent.SetActive(false);
            }

            if (m_parent_Options.activeSelf)
            {
                m_parent_Options.SetActive(false);
            }

            if (m_menuButton_point.activeSelf)
            {
                if (!PlayerPrefs.HasKey("has_click_menuButton_point"))
                {
                    m_menuButton_point.SetActive(false);
                }
                else
                {
                    PlayerPrefs.SetInt("has_click_menuButton_point", 1);
                    m_menuButton_point.SetActive(true);
                }
            }
        }
        else
        {
            if (!m_parent.activeSelf)
            {
                m_parent.SetActive(true);
            }

            if (!m_parent_Options.activeSelf)
            {
                m_parent_Options.SetActive(true);
            }

            if (!m_menuButton_point.activeSelf)
            {
                m_menuButton_point.SetActive(true);
            }

            m_mailCount.text = count.ToString();
            m_mailCount_Options.text = count.ToString();
        }
    }

    void OnEnable()
    {
        AddTrigger();
    }

    void OnDisable()
    {
        ClearTriggers();
    }

    private void OnMailButtonClick(GameObject go)
    {
        HUIManager.Instance.ShowLoadingMask(true, true);
        // The mask is hidden before branching, so it clears on both success and failure. A failure
        // shows the need-network tip instead of the panel.
        MailManager.Instance.SendGetMailList((isSuccess) =>
        {
            HUIManager.Instance.ShowLoadingMask(false, true);
            if (isSuccess)
            {
                HUIManager.Instance.ShowMailPanel();
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("need_net"), null, 1);
            }
        });
    }

    private void ClearTriggers()
    {
        MailManager.Instance.OnMailCountChange -= OnMailCountChange;
        UIEventListener.Get(m_mail_button).onClick -= OnMailButtonClick;
    }

    /// <summary>
    /// Paired with ClearTriggers through OnEnable and OnDisable, so a disabled view neither
    /// receives count events nor reacts to clicks.
    /// </summary>
    private void AddTrigger()
    {
        MailManager.Instance.OnMailCountChange += OnMailCountChange;
        UIEventListener.Get(m_mail_button).onClick += OnMailButtonClick;
    }
}
