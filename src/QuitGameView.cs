/*
 * Runs a modal confirmation dialog. Start wires the yes, no and close buttons and plays the
 * opening animation, while an Init overload sets texts and callbacks. The one-callback overload
 * hides yes and uses the no button as OK. Any button click unhooks all buttons, records which one
 * was pressed and plays the animation backwards; once it stops, the matching callback runs (none
 * for close) and the root object is destroyed. Update tears the dialog down without callbacks when
 * the application instance is gone or the game has finished, and DestroyView always clears the
 * game's IsQuiting flag first.
 */
using System;
using System.Collections;
using Branevia.DoctorAudio;
using UnityEngine;
using UnityEngine.UI;

public class QuitGameView : MonoBehaviour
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
    /// <summary>
    /// Together these encode the choice: yes, no, or both false for close.
    /// </summary>
    private bool m_yes_Click;
    private bool m_no_Click;



    private const string MODAL_ANIM = "panel_in_2";

    void Awake()
    {
    }

    void Start()
    { 
        AddTrigger();
        ShowModal();
    }

    void Update()
    {
        // Runs every frame, so the dialog disappears without invoking any callback as soon as the
        // game ends or the application instance is gone.
        if (RRApplication.Instance == null || RRApplication.Instance.Game.HasGameFinished)
        {
            DestroyView();
        }
    }

    void ClearTriggers()
    {
        // Removing the handlers stops a second click from firing while the closing animation
        // plays.
        UIEventListener.Get(m_button_yes).onClick -= OnYesClick;
        UIEventListener.Get(m_button_no).onClick -= OnNoClick;
        UIEventListener.Get(m_button_close).onClick -= OnCloseClick;
    }

    void AddTrigger()
    {
        // Assignment replaces any earlier handler on each button, so the handlers are set exactly
        // once.
        UIEventListener.Get(m_button_yes).onClick = OnYesClick;
        UIEventListener.Get(m_button_no).onClick = OnNoClick;
        UIEventListener.Get(m_button_close).onClick = OnCloseClick;
    }

    public void Init(string title, string content, Action okCallback)
    {
        // With a single button, the no button serves as OK, so okCallback is stored as the no
        // callback and runs when it is pressed.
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
        m_button_yes.SetActive(true);
        m_button_no.SetActive(true);

        m_txtNo.text = TextLocalization.Localize("no");
        m_txtYes.text = TextLocalization.Localize("yes");

        m_txtTitle.text = title;
        m_txtContent.text = content;
        m_yesCallback = yesCallback;
        m_noCallback = noCallback;
    }

    public void Init(string title, string content,string yesBtnText,string noBtnText, Action yesCallback, Action noCallback)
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

    void OnYesClick(GameObject go)
    {
        ClearTriggers();
        m_yes_Click = true;
        m_no_Click = false;
        HideModal();
    }

    void OnNoClick(GameObject go)
    {
        ClearTriggers();
        m_yes_Click = false;
        m_no_Click = true;
        HideModal();
    }

    void OnCloseClick(GameObject go)
    {
        ClearTriggers();
        m_yes_Click = false;
        m_no_Click = false;
        HideModal();
    }

    void ShowModal()
    {
        // Speed 1 plus Rewind restarts the clip forward from its first frame.
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        DoctorAudio.Play("sfx_ui_buttonupgrades", false);
    }

    private void HideModal()
    {
        // Setting normalizedTime to 1 and speed to -1 plays the same clip in reverse from its end.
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
        // The close button sets neither flag, so neither callback runs for it.
        if (m_yes_Click)
        {
            m_yesCallback.SafeCall();
        }
        else if(m_no_Click)
        {
            m_noCallback.SafeCall();
        }
        DestroyView();
        yield break;
       
    }

    private void DestroyView()
    {
        if (RRApplication.Instance != null)
        {
            RRApplication.Instance.Game.IsQuiting = false;
        }
        // Destroys m_root, the object assigned in the Inspector, rather than necessarily this
        // component's own object.
        Destroy(m_root);
    }
}
