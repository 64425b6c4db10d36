/*
 * Shows a matchmaking modal for a rally. On Start it plays the panel-in animation with a sound and
 * fills in the account avatar and nickname. A coroutine then counts a displayed player total up to
 * 20 at random short intervals. When the count finishes, it plays the same animation in reverse
 * and destroys its own GameObject once that animation stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RallyMatchView: MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_2";
    
    [SerializeField] UnityEngine.UI.RawImage m_image_user;
    [SerializeField] Text text_user_name;
    [SerializeField] Text text_match_count;
    [SerializeField] UnityEngine.Animation m_animation;
    [SerializeField] Transform m_rallyRaceView; 


    void Start()
    {
        AddTrigger();
        ShowModal();
        SetData();
    }
    void SetData()
    {
        SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
        text_user_name.text = HAccountManager.Instance.Nickname;

        StartCoroutine(ShowAICount());
    }

    IEnumerator ShowAICount()
    {
        for (int i = 0; i < 20; i++)
        {
            // Shows (i+1)/20, so the text runs from 1/20 to 20/20. With 20 waits of 0.05 to 0.15 s
            // each, the count takes about 1 to 3 s, roughly 2 s on average.
            text_match_count.text = string.Format(TextLocalization.Localize("rally_match_player_count"), (i+1)+"/"+20);
            float random = Random.Range(0.05f, 0.15f);
            yield return new WaitForSeconds(random);
        }

        HideModal();
    }

    void ClearTriggers()
    {
    }


    void AddTrigger()
    {
    }


    void OnNoClick(GameObject go)
	{
		ClearTriggers();
		HideModal();
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu", false);
	}
    
    void OnCopyClick(GameObject go)
    {
        HSDKManager.CopyToClipboard(HAccountManager.Instance.UserId);
        HHintPanel.Show(TextLocalization.Localize("user_info_copy_sucess"), 3f);
    }


    #region Animations========================================================================

    private void ShowModal()
    {
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);

        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
    }

    private void HideModal()
    {
        // Setting normalizedTime to 1 and speed to -1 plays the clip from its last frame back to
        // its first, so the panel animates out.
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);

        StartCoroutine(HideModalCR());
    }

    IEnumerator HideModalCR()
    {
        // Polls once per frame, so the view is destroyed only after the reverse animation has
        // stopped.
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
