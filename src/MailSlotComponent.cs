/*
 * Shows one mail entry's title and expiry, and claims its attachment when tapped. Init wires the
 * button and the text helper, and SetData stores the mail; both must run before a tap.
 * Subscription mail is claimed locally, while other mail asks the server and reacts to the reply
 * or to a failure. Every path ends in ResetViewData, either directly or as the closing callback of
 * a panel or modal.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailSlotComponent : MonoBehaviour
{
    [SerializeField]
    private GameObject m_button;

    [SerializeField]
    private MailView m_view;

    [SerializeField]
    private Text m_text_exprie;

    private GameObject _exprie;
    public GameObject exprie
    {
        get
        {
            return _exprie;
        }
    }

    [SerializeField]
    private TextWithImageHelper m_imageText_context;

    private void Awake()
    {
        // Caches the expiry text's parent object, exposed read-only through exprie.
        _exprie = m_text_exprie.transform.parent.gameObject;
    }

    private int m_mailId;

    private MailManager.MailData m_mail;

    public void Init()
    {
        UIEventListener.Get(m_button).onClick = OnButtonClick;
        m_imageText_context.Init();
    }

    public void SetData(MailManager.MailData mail)
    {
        m_mailId = mail.mailId;
        m_mail = mail;
        m_imageText_context.SetText(mail.title);
        m_text_exprie.text = CommonFunction.GetExpireString(HTimeManager.instance.ToLocalDateTime(mail.expire));
    }

    private void ResetViewData()
    {
        m_view.ResetData();
    }

    private void OnButtonClick(GameObject go)
    {
        m_view.ShowBlock(true);
        if (m_mail.source == MailType.Subscription)
        {
            MailManager.Instance.ReceiveMailReward(m_mail);
            HUIManager.Instance.ShowItemRewardsPanel(m_mail.award, ResetViewData);
        }
        else
        {
            MailManager.Instance.SendAttachmentSingle(m_mailId, (rewards) =>
            {
                if (rewards != null)
                {
                    // items counts as an award whenever the array is non-null, even if empty; a
                    // reply with only zero amounts skips the panel.
                    bool isHaveAward = rewards.coin > 0 || rewards.diamond > 0 || rewards.exp > 0 || rewards.power > 0 || rewards.honor > 0 || rewards.items != null ? true : false;
                    if (isHaveAward)
                    {
                        HUIManager.Instance.ShowItemRewardsPanel(rewards, ResetViewData);
                    }
                    else
                    {
                        ResetViewData();
                    }
                }
                else
                {
                    ResetViewData();
                }
            }
            , () =>
            {
                // On request failure a network tip is shown, and the view resets after the tip
                // closes.
                ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("need_net"), () =>
                {
                    ResetViewData();
                });
           
            });
        }
    }
}
