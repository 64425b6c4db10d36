using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation box of the ladder honor shop; confirmCallback runs when the buy is confirmed.
/// </summary>
public class ConfirmBuyLadderShopView : MonoBehaviour
{
    [SerializeField] private Text m_title;
    [SerializeField] private Text m_description;
    [SerializeField] private GameObject m_confirmBtn;
    [SerializeField] private GameObject m_cancelBtn;

    private Action m_confirmCallback;

    private void Awake()
    {
        UIEventListener.Get(m_confirmBtn).onClick = OnConfirmClicked;
        UIEventListener.Get(m_cancelBtn).onClick = OnCancelClicked;
    }

    public void Open(string title, string description, Action confirmCallback)
    {
        m_title.text = title;
        m_description.text = description;
        m_confirmCallback = confirmCallback;
    }

    /// <summary>
    /// The box is closed before the callback runs, so a box the callback opens is not hidden by it.
    /// </summary>
    private void OnConfirmClicked(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
        gameObject.SetActive(false);
        m_confirmCallback.SafeCall();
    }

    private void OnCancelClicked(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu", false);
        gameObject.SetActive(false);
    }
}
