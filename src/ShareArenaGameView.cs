/*
 * Shows an arena result share card for the player and an opponent, then closes itself. Init
 * supplies the speech texts, the opponent's avatar and name, and the finish callback; Start plays
 * the opening clip and fills in the player's own avatar and name. Once the clip stops, a click
 * event is logged and the share panel opens. A true result also logs a success event, and any
 * result plays the clip backward, after which the view is destroyed and the finish callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ShareArenaGameView : MonoBehaviour
{
	const string MODAL_ANIM = "panel_in_3";

	[SerializeField]
	Animation m_animation;

	[SerializeField]
	RawImage m_image_user;
	[SerializeField]
	Text m_text_userName;
	[SerializeField]
	Text m_text_userword;

	[SerializeField]
	RawImage m_image_enemy;
	[SerializeField]
	Text m_text_enemyName;
	[SerializeField]
	Text m_text_enemyword;

	System.Action m_onfinish;

	public void Init(string userWord, string enemyWord, string enemyName, string enemyAvatar, System.Action onfinish)
	{
		m_onfinish = onfinish;
		// An empty or null word hides the bubble two levels above the text.
		if (string.IsNullOrEmpty(userWord))
		{
			m_text_userword.transform.parent.parent.gameObject.SetActive(false);
		}
		else {
			m_text_userword.transform.parent.parent.gameObject.SetActive(true);
			m_text_userword.text = userWord;
		}

		if (string.IsNullOrEmpty(enemyWord))
		{
			m_text_enemyword.transform.parent.parent.gameObject.SetActive(false);
		}
		else {
			m_text_enemyword.transform.parent.parent.gameObject.SetActive(true);
			m_text_enemyword.text = enemyWord;
		}

		SpriteHelper.SetPhoto(m_image_enemy, enemyAvatar, true);
		m_text_enemyName.text = enemyName;
	}

	void Start()
	{
		ShowModal();

		SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
		m_text_userName.text = HAccountManager.Instance.Nickname;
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

		HSDKManager.DlogCustomEventFlow("arena_result_share_click", string.Empty, string.Empty, string.Empty);
		HUIManager.Instance.ShowSharePanel(ShareUIType.ArenaGame, (isSuccess) =>
		{
			if (isSuccess)
			{
				HSDKManager.DlogCustomEventFlow("arena_result_share_success", string.Empty, string.Empty, string.Empty);
			}
			HideModal();
		});
	}

	void HideModal()
	{
		// Reversing from normalizedTime 1 plays the opening clip backward.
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

		// Runs after Destroy is requested; Unity removes the object only at the end of the frame.
		m_onfinish.SafeCall();
	}

	void DestroyView()
	{
		Destroy(this.gameObject);
	}
}
