/*
 * Shows a modal panel that plays its opening animation when enabled and takes its texts and
 * yes-action from SetData. Either button plays that animation backwards and waits for it to stop.
 * The panel then destroys itself and passes on the yes-action only when yes was clicked.
 */
using System;
using System.Collections;
using Branevia.DoctorAudio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation panel with a title, a subtitle and a text; yes runs the action after the closing
/// animation, close runs nothing.
/// </summary>
public class ConfirmationView : MonoBehaviour
{
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_button_yes;
    [SerializeField]
    private GameObject m_button_close;
    [SerializeField]
    private Text m_txtTitle;
    [SerializeField]
    private Text m_txtSubTitle;
    [SerializeField]
    private Text m_txtContent;

    private Action m_yesAction;
    private bool m_yes_Click;

    private const string MODAL_ANIM = "panel_in_2";

    void OnEnable()
    {
        m_yes_Click = false;
        UIEventListener.Get(m_button_yes).onClick = OnYesClick;
        UIEventListener.Get(m_button_close).onClick = OnCloseClick;
        m_animation[MODAL_ANIM].speed = 1;
        // Rewinding and playing at speed 1 starts the opening from its first frame, undoing the
        // reversed speed that Close sets.
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        DoctorAudio.Play("sfx_ui_buttonupgrades", false);
    }

    public void SetData(string title, string subTitle, string content, Action yesAction)
    {
        m_txtTitle.text = title;
        m_txtSubTitle.text = subTitle;
        m_txtContent.text = content;
        m_yesAction = yesAction;
    }

    void OnYesClick(GameObject go)
    {
        Close(true);
    }

    void OnCloseClick(GameObject go)
    {
        Close(false);
    }

    private void Close(bool p_yes)
    {
        // Unhooking both buttons first stops a second click during the closing animation from
        // starting Close again.
        UIEventListener.Get(m_button_yes).onClick -= OnYesClick;
        UIEventListener.Get(m_button_close).onClick -= OnCloseClick;
        m_yes_Click = p_yes;
        // With normalized time 1 and speed -1, the opening animation plays backwards from its end
        // as the closing one.
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(CloseCR());
    }

    private IEnumerator CloseCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        // The action is read before Destroy, and a close click passes null on instead.
        Action action = m_yes_Click ? m_yesAction : null;
        Destroy(gameObject);
        action.SafeCall();
    }
}
