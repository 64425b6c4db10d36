/*
 * Lets the user send a feedback message. Start wires the submit and close buttons. Submitting
 * sends the entered text under the "feedback" key through LogManager. Closing plays the pop-up
 * animation backwards and destroys the object once it stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FeedbackView : MonoBehaviour
{
    #region 常量
    private const string MODAL_ANIM = "pop_up_in";
    #endregion

    #region 序列化字段
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private Text m_content;
    [SerializeField]
    private GameObject m_submitBtn;
    [SerializeField]
    private GameObject m_closeBtn;
    #endregion

    #region unity回调
    void Start()
    {
        UIEventListener.Get(m_submitBtn).onClick = SubmitHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
    }
    #endregion

    #region 私有
    private void SubmitHandler(GameObject go)
    {
        // Empty text is not sent: a localized alert hint is shown instead and the dialog stays
        // open.
        if(string.IsNullOrEmpty(m_content.text))
        {
            HHintPanel.Show(TextLocalization.Localize("feedback_alert"), 3f);
        }
        else
        {
            // The first callback closes the dialog and shows a success hint. The second leaves the
            // dialog open and raises a connection-error modal, so the text is kept for another
            // try.
            LogManager.Instance.SetMsg("feedback",
                m_content.text,
                () =>
                {
                    // CloseHandler ignores its argument, so null is passed.
                    CloseHandler(null);
                    HHintPanel.Show(TextLocalization.Localize("feedback_success_content"),3f);
                },
                () =>
                {
                    ModalManager.AddModal(TextLocalization.Localize("connect_error"),
                        TextLocalization.Localize("connect_error_content"));
                }
                );
        }
    }

    private void CloseHandler(GameObject go)
    {
        m_animation[MODAL_ANIM].normalizedTime = 1.0f;
        m_animation[MODAL_ANIM].speed = -1.0f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        // Checked once per frame, so Destroy runs only after the reverse clip has finished.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        Destroy(gameObject);
    }
    #endregion
}
