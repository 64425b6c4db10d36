/*
 * Shows the customer-service popup. Start adds the button handlers and plays the entrance
 * animation. The phone button calls the number read from the switch config. Close removes both
 * handlers, plays the entrance backwards and destroys the popup once the clip stops.
 */
using UnityEngine;
using System.Collections;

public class CustomServiceView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_2";
    
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_button_phone;

    [SerializeField]
    private GameObject m_button_close;

    private void Awake()
    {
    }

    void Start()
    {
        AddTrigger();
        ShowModal();
    }

    #region TRIGGERS
    /// <summary>
    /// Removing the handlers on close means a second click during the exit animation starts no
    /// second hide and no call.
    /// </summary>
    private void ClearTriggers()
    {
        UIEventListener.Get(m_button_phone).onClick -= OnPhoneClick;
        UIEventListener.Get(m_button_close).onClick -= OnCloseClick;
    }

    private void AddTrigger()
    {
        UIEventListener.Get(m_button_phone).onClick += OnPhoneClick;
        UIEventListener.Get(m_button_close).onClick += OnCloseClick;
    }

    void OnPhoneClick(GameObject go)
    {
        // Falls back to the given default when the switch has no value for this key.
        string phoneNumber = HSwitchManager.GetOrDefault("customer_service_telephone_numbers", "4000000000");
        HSDKManager.CallPhone(phoneNumber);
    }

    void OnCloseClick(GameObject go)
    {
        ClearTriggers();

        HideModal();
    }
    #endregion


    #region MODAL IN OUT
    private void ShowModal()
    {
        m_animation[MODAL_ANIM].speed = 1f;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    private void HideModal()
    {
        // Reversing from the end plays the entrance as an exit; HideModalCR waits for it to stop
        // before destroying the popup.
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        DestroyView();
    }

    void DestroyView()
    {
        Destroy(gameObject);
    }
    #endregion
}
