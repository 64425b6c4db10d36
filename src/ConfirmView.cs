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
    private bool m_yes_Click;
    private bool m_no_Click;

    private const string MODAL_ANIM = "panel_in_2";

    void Start()
    {
        AddTriggers();
        ShowModal();
    }

    public void Init(string title, string content, Action okCallback)
    {
        m_button_yes.SetActive(false);
        m_button_no.SetActive(true);
        m_txtNo.text = TextLocalization.Localize("ok");
        m_txtTitle.text = title;
        m_txtContent.text = content;
        m_yesCallback = null;
        m_noCallback = okCallback;
    }

    public void Init(string title, string content, Action yesCallback, Action noCallback)
    {
        Init(title, content, TextLocalization.Localize("yes"), TextLocalization.Localize("no"), yesCallback, noCallback);
    }

    public void Init(string title, string content, string yesBtnText, string noBtnText, Action yesCallback, Action noCallback)
    {
        m_button_yes.SetActive(true);
        m_button_no.SetActive(true);
        m_txtYes.text = yesBtnText;
        m_txtNo.text = noBtnText;
        m_txtTitle.text = title;
        m_txtContent.text = content;
        m_yesCallback = yesCallback;
        m_noCallback = noCallback;
    }

    void AddTriggers()
    {
        UIEventListener.Get(m_button_yes).onClick = OnYesClick;
        UIEventListener.Get(m_button_no).onClick = OnNoClick;
        UIEventListener.Get(m_button_close).onClick = OnCloseClick;
    }

    // Removed on the first click, so clicks during the closing animation do nothing.
    void ClearTriggers()
    {
        UIEventListener.Get(m_button_yes).onClick -= OnYesClick;
        UIEventListener.Get(m_button_no).onClick -= OnNoClick;
        UIEventListener.Get(m_button_close).onClick -= OnCloseClick;
    }

    void OnYesClick(GameObject go)
    {
        Close(true, false);
    }

    void OnNoClick(GameObject go)
    {
        Close(false, true);
    }

    void OnCloseClick(GameObject go)
    {
        Close(false, false);
    }

    private void Close(bool p_yes, bool p_no)
    {
        ClearTriggers();
        m_yes_Click = p_yes;
        m_no_Click = p_no;
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(CloseCR());
    }

    void ShowModal()
    {
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        DoctorAudio.Play("sfx_ui_buttonupgrades", false);
    }

    private IEnumerator CloseCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        if (m_yes_Click)
        {
            m_yesCallback.SafeCall();
        }
        else if (m_no_Click)
        {
            m_noCallback.SafeCall();
        }
        Destroy(gameObject);
    }
}
