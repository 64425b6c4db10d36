/*
 * Shows a weekly arena rank share card and closes it after the share panel returns. Init sets the
 * arena name, the rank line and a random share message chosen by rank; Start plays the opening
 * clip and fills in the player's avatar and name. When the clip stops, the share panel opens with
 * the chosen message. Any result plays the clip backward and destroys the view, and the caller
 * gets no callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShareArenaWeekView : MonoBehaviour
{
	const string MODAL_ANIM = "panel_in_3";

	[SerializeField]
	Animation m_animation;

	[SerializeField]
	RawImage m_image_user;
	[SerializeField]
	Text m_text_userName;
	[SerializeField]
	Text m_text_useInfo;

    [SerializeField]
    Text m_text_arenaName;
    [SerializeField]
    Text m_text_number;

	public void Init(string cupName, int number)
	{
        m_text_arenaName.text = cupName;
        // The localized rank_pos text is used as a format string, with the rank as its first
        // argument.
        m_text_number.text = string.Format(TextLocalization.Localize("rank_pos"), number);

		SetUserInfoText(number);
	}

	void Start()
	{
        ShowModal();

		SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
		m_text_userName.text = HAccountManager.Instance.Nickname;
	}

	/// <summary>
	/// Random.Range with ints excludes its upper bound. Rank 1 picks from 4 messages, ranks 2 and 3
	/// from 2 each, and ranks 4 to 10 from 6 under the week_4 prefix. Anything else, including 0 or
	/// negative ranks, picks from 10 under the week_11 prefix. For example, rank 7 gives
	/// share_arena_week_4_1 to share_arena_week_4_6.
	/// </summary>
	void SetUserInfoText(int number)
	{
		if (number == 1)
		{
			m_text_useInfo.text = TextLocalization.Localize(string.Format("share_arena_week_1_{0}", UnityEngine.Random.Range(1, 5)));
		}
		else if (number == 2)
		{
			m_text_useInfo.text = TextLocalization.Localize(string.Format("share_arena_week_2_{0}", UnityEngine.Random.Range(1, 3)));
		}
		else if (number == 3)
		{
			m_text_useInfo.text = TextLocalization.Localize(string.Format("share_arena_week_3_{0}", UnityEngine.Random.Range(1, 3)));
		}
		else if (number < 11)
		{
			m_text_useInfo.text = TextLocalization.Localize(string.Format("share_arena_week_4_{0}", UnityEngine.Random.Range(1, 7)));
		}
		else {
			m_text_useInfo.text = TextLocalization.Localize(string.Format("share_arena_week_11_{0}", UnityEngine.Random.Range(1, 11)));
		}
	}

	void ShowModal()
	{
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
		m_animation.Play(MODAL_ANIM);
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades");

		StartCoroutine(ShowModalCR());
	}

	IEnumerator ShowModalCR()
	{
		while (m_animation.IsPlaying(MODAL_ANIM))
		{
			yield return null;
		}

		// The message chosen in Init is passed to the share panel, and the card closes whether or
		// not sharing succeeded.
		HUIManager.Instance.ShowSharePanel(ShareUIType.ArenaRankWeek, (isSuccess) =>
		{
			HideModal();
		}, m_text_useInfo.text);
	}

	void HideModal()
	{
		m_animation[MODAL_ANIM].normalizedTime = 1;
		m_animation[MODAL_ANIM].speed = -1;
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
		Destroy(this.gameObject);
	}
}
