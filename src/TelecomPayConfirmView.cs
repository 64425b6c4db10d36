/*
 * Confirmation dialog for a telecom payment. It shows a commodity's name, price and description,
 * lets the player collapse or expand the description with an arrow, and reports yes or no to a
 * callback. Start wires the buttons and plays the opening animation, and Init fills the texts and
 * leaves the dialog collapsed. Either answer removes the button handlers and plays the animation
 * backward. Once it stops, the answer goes to the callback and the dialog is destroyed.
 */
using System.Collections;
using System;

using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation;
using Branevia.HorizonChase.UINavigation.Context;

using UnityEngine;
using UnityEngine.UI;


public class TelecomPayConfirmView : MonoBehaviour
{
	private const string MODAL_ANIM = "panel_in_2";

	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private GameObject m_button_yes;

	[SerializeField]
	private GameObject m_button_no;

	[SerializeField]
	private GameObject m_button_arrow;

	[SerializeField]
	private Transform m_trans_arrow;

	[SerializeField]
	private RectTransform m_trans_mainSpace;

	/// <summary>
	/// 产品名称
	/// </summary>
	[SerializeField]
	private Text m_text_name;

	/// <summary>
	/// 产品价格
	/// </summary>
	[SerializeField]
	private Text m_text_price;

	/// <summary>
	/// 产品介绍
	/// </summary>
	[SerializeField]
	private Text m_text_describe;
	
	/// <summary>
	/// 简略产品介绍
	/// </summary>
	[SerializeField]
	private GameObject m_text_describe_short;

	/// <summary>
	/// Heights given to m_trans_mainSpace in the collapsed and expanded states; its width is kept.
	/// </summary>
	[SerializeField]
	private float m_target_short;

	[SerializeField]
	private float m_target_long;

	private Action<bool> m_callback;

	private CommodityConfig m_config;

	/// <summary>
	/// Answer handed to the callback once the closing animation ends.
	/// </summary>
	private bool m_yes_Click;
	/// <summary>
	/// 是否缩减
	/// </summary>
	private bool m_isShot;

	void Start()
	{
		AddTrigger();
		ShowModal();
	}

	void ClearTriggers()
	{
		// Removing the handlers on the first answer keeps a second click during the closing
		// animation from changing the answer or starting another hide.
		UIEventListener.Get(m_button_yes.gameObject).onClick -= OnYesClick;
		UIEventListener.Get(m_button_no.gameObject).onClick -= OnNoClick;
		UIEventListener.Get(m_button_arrow.gameObject).onClick -= OnArrowClick;
	}

	void AddTrigger()
	{
		UIEventListener.Get(m_button_yes.gameObject).onClick += OnYesClick;
		UIEventListener.Get(m_button_no.gameObject).onClick += OnNoClick;
		UIEventListener.Get(m_button_arrow.gameObject).onClick += OnArrowClick;
	}

	public void Init(Action<bool> callback, CommodityConfig commodity)
	{
		m_callback = callback;
		m_config = commodity;
		m_text_name.text = commodity.Name;
		// Both localized formats receive the price as argument 0.
		m_text_price.text = string.Format(TextLocalization.Localize("telecom_check_price"), commodity.Price);
		m_text_describe.text = string.Format(TextLocalization.Localize("telecom_check_describe"), commodity.Price);
		// OnArrowClick flips this flag, so starting at false leaves the dialog collapsed; the call
		// also plays the button sound.
		m_isShot = false;
		OnArrowClick(null);
	}

	private void OnArrowClick(GameObject go)
	{
		DoctorAudio.Play("sfx_ui_buttonupgrades");
		m_isShot = !m_isShot;
		if (m_isShot)
		{
			// Collapsed means the arrow at 270 degrees, the short height and only the short text.
			// Expanded uses 90 degrees and the full description.
			m_trans_arrow.localRotation = Quaternion.Euler(0, 0, 270);
			m_trans_mainSpace.sizeDelta = new Vector2(m_trans_mainSpace.sizeDelta.x, m_target_short);
			m_text_describe_short.SetActive(true);
			m_text_describe.gameObject.SetActive(false);
		}
		else
		{
			m_trans_arrow.localRotation = Quaternion.Euler(0, 0, 90);
			m_trans_mainSpace.sizeDelta = new Vector2(m_trans_mainSpace.sizeDelta.x, m_target_long);
			m_text_describe_short.SetActive(false);
			m_text_describe.gameObject.SetActive(true);
		}
	}

	private void OnYesClick(GameObject go)
	{
		DoctorAudio.Play("sfx_ui_entermenu");
		ClearTriggers();
		m_yes_Click = true;
		HideModal();
	}

	private void OnNoClick(GameObject go)
	{
		DoctorAudio.Play("sfx_ui_backmenu");
		ClearTriggers();
		m_yes_Click = false;
		HideModal();
	}

	private void ShowModal()
	{
		m_animation[MODAL_ANIM].speed = 1;
		m_animation.Rewind(MODAL_ANIM);
		m_animation.Play(MODAL_ANIM);

		DoctorAudio.Play("sfx_ui_buttonupgrades");
	}

	private void HideModal()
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

		// The callback fires only after the reverse animation stops, and the dialog is destroyed
		// right after.
		m_callback.SafeCall(m_yes_Click);
		DestroyView();
	}

	private void DestroyView()
	{
		Destroy(gameObject);
	}
}
