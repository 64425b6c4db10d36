/*
 * Shows a modal title and text with yes, no and close buttons, playing one panel clip forward on
 * Start and in reverse on closing. Init fills the texts and stores the two callbacks. HideModal
 * records which callback to run, and a coroutine waits out the reverse clip, runs that callback,
 * then destroys the root object.
 */
using System;
using System.Collections;
using Branevia.DoctorAudio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no (or single OK) dialog opened through HUIManager.NormalConfirmation: the chosen callback
/// runs after the closing animation; the close button runs none.
/// </summary>
public class ConfirmView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_root;
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_button_yes;
    [SerializeField]
    private GameObject m_button_no;
    [SerializeField]
    private GameObject m_button_close;
    [SerializeField]
    private Text m_txtTitle;
    [SerializeField]
    private Text m_txtContent;
    [SerializeField]
    private Text m_txtNo;
    [SerializeField]
    private Text m_txtYes;

    private Action m_yesCallback;
    private Action m_noCallback;
    private Action m_chosen;

    private const string MODAL_ANIM = "panel_in_2";

    void Start()
    {
        // The lambdas read the callback fields when clicked, so Init can store them before or
        // after Start runs.
        UIEventListener.Get(m_button_yes).onClick = go => HideModal(m_yesCallback);
        UIEventListener.Get(m_button_no).onClick = go => HideModal(m_noCallback);
        UIEventListener.Get(m_button_close).onClick = go => HideModal(null);
        // Speed 1 from a rewound start plays the opening clip forward; HideModal later reverses
        // the same clip.
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        DoctorAudio.Play("sfx_ui_buttonupgrades", false);
    }

    public void Init(string title, string content, Action okCallback)
    {
        Init(title, content, null, TextLocalization.Localize("ok"), null, okCallback);
        // The six-argument Init turns both buttons on, so yes is hidden after it returns; the no
        // button, labelled OK, runs okCallback.
        m_button_yes.SetActive(false);
    }

    public void Init(string title, string content, Action yesCallback, Action noCallback)
    {
        Init(title, content, TextLocalization.Localize("yes"), TextLocalization.Localize("no"), yesCallback, noCallback);
    }

    public void Init(string title, string content, string yesBtnText, string noBtnText, Action yesCallback, Action noCallback)
    {
        m_button_yes.SetActive(true);
        m_button_no.SetActive(true);

        m_txtNo.text = noBtnText;
        m_txtYes.text = yesBtnText;

        m_txtTitle.text = title;
        m_txtContent.text = content;
        m_yesCallback = yesCallback;
        m_noCallback = noCallback;
    }

    // The handlers are removed on the first click, so a second click cannot restart the closing.
    private void HideModal(Action chosen)
    {
        UIEventListener.Get(m_button_yes).onClick = null;
        UIEventListener.Get(m_button_no).onClick = null;
        UIEventListener.Get(m_button_close).onClick = null;
        m_chosen = chosen;
        // Starting at the clip's end with speed -1 plays the opening backwards as the closing.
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
        // The callback runs before the root is destroyed, once the reverse clip has stopped
        // playing.
        m_chosen.SafeCall();
        Destroy(m_root);
    }
}
