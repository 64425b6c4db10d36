/*
 * Shows a titled help text in a popup. Start hooks the close button, and Init fills the texts and
 * plays the in-clip. A click unhooks the button and plays that clip backwards, and the panel
 * destroys itself once the clip ends.
 */
using UnityEngine;
using System.Collections;
using Branevia.DoctorAudio;
using UnityEngine.UI;

/// <summary>
/// Story help panel.
/// Please note this is not same with #"DefenderOfMetropolinta-Core/Scripts/UI/InGame/HighLightHelpView.cs".
/// </summary>
public class HelpPanelView : MonoBehaviour
{
    private const string MODAL_ANIM = "pop_up_in";

    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_closeButton;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_content;

    void Start()
    {
        AddTrigger();
    }

    private void ClearTriggers()
    {
        UIEventListener.Get(m_closeButton.gameObject).onClick -= OnButtonClick; 
    }

    private void AddTrigger()
    {
        UIEventListener.Get(m_closeButton.gameObject).onClick += OnButtonClick;
    }

    public void Init(string p_title, string p_content)
    {
        m_title.text = p_title;
        m_content.text = p_content;
        ShowModal();
    }

    private void OnButtonClick(GameObject go)
    {
        // Removing the handler first keeps a second click during the closing clip from starting
        // another hide.
        ClearTriggers();
        HideModal();

        DoctorAudio.Play("sfx_ui_backmenu");
    }

    private void ShowModal()
    {
        // Speed 1 and a rewind make the clip start from its first frame, even after a reversed
        // playback.
        m_animation[MODAL_ANIM].speed = 1.0f;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    private void HideModal()
    {
        // Starting at normalized time 1 with speed -1 plays the in-clip backwards, and HideModalCR
        // polls IsPlaying until it ends.
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        // Waits until the animation is complete.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        DestroyView();
    }

    private void DestroyView()
    {
        Destroy(gameObject);
    }
}
