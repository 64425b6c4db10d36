/*
 * Shows a reward summary card after a cup run, then opens the share panel and closes itself. The
 * caller instantiates it and calls Init, which sets the cup name and switches the diamond, nitro,
 * first-finish and car reward blocks on or off. Unity's Start then fills in the player's photo,
 * nickname and a random message, and plays the intro animation. When the intro ends, the share
 * panel opens. Whatever the share result, the intro plays in reverse, the view is destroyed and
 * then the stored callback runs.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class ShareBonusFinishView : MonoBehaviour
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
    private Text m_txt_DiamondNumber;
    [SerializeField]
    private GameObject m_nitroAward;
    [SerializeField]
    private Text m_txt_NitroNumber;
    [SerializeField]
    private GameObject m_gold_trophies;
    [SerializeField]
    private GameObject m_first_award;
    [SerializeField]
    private GameObject m_carAward;
    [SerializeField]
    private RawImage m_carImage;
    [SerializeField]
    private Text m_carName;

    private Action m_onfinish;

    /// <summary>
    /// Must run before Start, because the callback and every reward block are set only here.
    /// </summary>
    public void Init(string cupName, Action callback, bool isFristFinish, int diamond,int nitro,int carId = 0)
    {
        m_text_cupName.text = cupName;
        m_onfinish = callback;

        // The first-finish badge appears only when no diamonds are given. For example,
        // isFristFinish true with diamond 5 keeps it hidden.
        m_first_award.SetActive(isFristFinish && diamond == 0);

        // The trophy block shows when either diamonds or a car are awarded. With diamond 0 and
        // carId 7 it is shown, but the diamond count text is left unchanged.
        if (diamond == 0 && carId == 0)
        {
            m_gold_trophies.SetActive(false);
        }
        else
        {
            m_gold_trophies.SetActive(true);
            m_txt_DiamondNumber.text = diamond.ToString();
        }

        if(nitro > 0)
        {
            m_txt_NitroNumber.text = nitro.ToString();
            m_nitroAward.SetActive(true);
        }
        else
        {
            m_nitroAward.SetActive(false);
        }

        if(carId > 0)
        {
            // The numeric car id is mapped to its string id, and the "_name" key built from it
            // gives the localized car name.
            string strId = CarConfigManager.Instance.GetStrId(carId);
            m_carName.text = TextLocalization.Localize(strId + "_name");
            m_carImage.texture = SpriteHelper.GetCarSprite(carId);
            
            m_carAward.SetActive(true);
        }
        else
        {
            m_carAward.SetActive(false);
        }
    }

    private void Start()
    {
        ShowModal();
        SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
        m_text_userName.text = HAccountManager.Instance.Nickname;
        // Random.Range with int bounds excludes the maximum, so the key is share_bonus_game_1
        // through share_bonus_game_5.
        m_text_useInfo.text = TextLocalization.Localize(string.Format("share_bonus_game_{0}", UnityEngine.Random.Range(1, 6)));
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
        // Polls once per frame until the intro clip stops, so the share panel opens only after the
        // intro has fully played.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        HSDKManager.DlogCustomEventFlow("game_bonus_share_click", string.Empty, string.Empty, string.Empty);
        // Both success and failure close the view; only success is logged.
        HUIManager.Instance.ShowSharePanel(ShareUIType.CapFinish,  (bool isSuccess) =>
            {
                if (isSuccess)
                {
                    HSDKManager.DlogCustomEventFlow("game_bonus_share_success", string.Empty, string.Empty, string.Empty);
                }

                HideModal();
            }, m_text_useInfo.text);
    }

    void HideModal()
    {
        // Starting at the clip's end with speed -1 plays the intro backwards as the closing
        // animation.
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
        // Destroy takes effect only at the end of the frame, so the callback below still runs.
        DestroyView();

        m_onfinish.SafeCall();
    }


    void DestroyView()
    {
        Destroy(gameObject);
    }
}
