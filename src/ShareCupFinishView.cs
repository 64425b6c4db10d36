/*
 * Shows a cup-finish share card with the cup name, the player's photo and nickname, and a random
 * message, then opens the share panel and closes itself. Init stores the cup name and the
 * completion callback before Start plays the intro. When the intro ends the share panel opens, and
 * any result reverses the intro and destroys the view before the callback runs. GetCards hands the
 * serialized card set to callers.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class ShareCupFinishView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_3";

    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private RawImage m_image_user;
    [SerializeField]
    private Text m_text_userName;
    [SerializeField]
    private Text m_text_useInfo;
    [SerializeField]
    private Text m_text_cupName;
    [SerializeField]
    private CongratulationsView.CongratulationsCards m_cards;

    private Action m_onfinish;

    /// <summary>
    /// Returns the serialized reference as it is; nothing in this class fills or changes it.
    /// </summary>
    public CongratulationsView.CongratulationsCards GetCards()
    {
        return m_cards;
    }

    /// <summary>
    /// Call right after instantiation, before Start, so the callback is stored before the view can
    /// close.
    /// </summary>
    public void Init(string cupName, Action callback)
    {
        m_text_cupName.text = cupName;

        m_onfinish = callback;
    }

    private void Start()
    {
        ShowModal();
        SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
        m_text_userName.text = HAccountManager.Instance.Nickname;
        // Random.Range(1, 8) yields 1 to 7, picking one of seven share_cap_finish_ message keys.
        m_text_useInfo.text = TextLocalization.Localize(string.Format("share_cap_finish_{0}", UnityEngine.Random.Range(1, 8)));
    }

    void ShowModal()
    {
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
        StartCoroutine(ShowModalCR());
    }

    private IEnumerator ShowModalCR()
    {
        // Waits frame by frame for the intro to finish before requesting the share panel.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        HSDKManager.DlogCustomEventFlow("game_cup_finish_share_click", string.Empty, string.Empty, string.Empty);
        // Any share result closes the view; only a successful share is logged.
        HUIManager.Instance.ShowSharePanel(ShareUIType.CapFinish,  (bool isSuccess) =>
            {
                if (isSuccess)
                {
                    HSDKManager.DlogCustomEventFlow("game_cup_finish_share_success", string.Empty, string.Empty, string.Empty);
                }

                HideModal();
            }, m_text_useInfo.text);
    }

    void HideModal()
    {
        // Setting normalizedTime to 1 and speed to -1 replays the intro backwards from its end.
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
        // The object is removed at the end of the frame, so the callback below still runs.
        DestroyView();

        m_onfinish.SafeCall();
    }


    void DestroyView()
    {
        Destroy(gameObject);
    }
}
