/*
 * Shows a pop-up with two reward slots. Init stores a close callback and fills m_slot1 from the
 * first FreeGiftResource and m_slot2 from the second. Start hooks the button's click listener and
 * plays the pop_up_in clip forward with a sound. A click unhooks the listener and plays the same
 * clip backward. A coroutine waits for that clip to stop, then runs the callback and destroys the
 * view's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class Turntable_doubleRewardsView : MonoBehaviour
{
	private const string MODAL_ANIM = "pop_up_in";

	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private GameObject m_button;
	private Action m_callback;

	[SerializeField]
	private ItemRewardsSlotComponent m_slot1;
	[SerializeField]
	private ItemRewardsSlotComponent	m_slot2;


	private void Start()
	{
		AddTrigger();
		ShowModal();
	}

	public void SetSlot(ItemRewardsSlotComponent slot, UnityEngine.Sprite sprite, int count)
	{
		slot.SetData(sprite, count, 0);
	}

	public void SetSlot(ItemRewardsSlotComponent slot, string awardName, int count)
	{
		slot.SetData(awardName, count, 0);
	}
	public void SetSlot(ItemRewardsSlotComponent slot, int carId)
	{
		slot.SetData(carId);
	}

	/// <summary>
	/// Makes one slot call for each reward present, in the order coin, diamond, exp, power, honor,
	/// then each item and each car, all on the same slot. Numeric fields count only when above
	/// zero: coin 100 with diamond 0 gives a single coin call. Items are shown by their config
	/// sprite and num, and cars by id alone.
	/// </summary>
	public void SetData(FreeGiftResource awards,ItemRewardsSlotComponent slot )
	{
		if(awards.coin > 0)
		{
			SetSlot(slot, SpriteHelper.GetCoinSprite(), awards.coin);
		}
		
		if(awards.diamond > 0)
		{
			SetSlot(slot, SpriteHelper.GetDiamondSprite(), awards.diamond);
		}
		
		if(awards.exp > 0)
		{
			SetSlot(slot, SpriteHelper.GetExpSprite(), awards.exp);
		}
		
		if(awards.power > 0)
		{
			SetSlot(slot, SpriteHelper.GetStrengthSprite(), awards.power);
		}
		
		if(awards.honor > 0)
		{
			SetSlot(slot, SpriteHelper.GetHonorSprite(), awards.honor);
		}
		
		if(awards.items != null)
		{
			
			for (int i = 0; i < awards.items.Length; i++)
			{
				SetSlot(slot, SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(awards.items[i].id)), awards.items[i].num);
			}
		}
		
		if(awards.cars != null)
		{
			for (int i = 0; i < awards.cars.Length; i++)
			{			
				SetSlot(slot, awards.cars[i].id);
			}			
		}
	}
	private void ClearTriggers()
	{
		UIEventListener.Get(m_button.gameObject).onClick    -= OnButtonClick;
	}

	private void AddTrigger()
	{
		UIEventListener.Get(m_button.gameObject).onClick    += OnButtonClick;
	}

	/// <summary>
	/// 设置Awards
	/// </summary>
	public void Init(FreeGiftResource awards, FreeGiftResource awards_crit, Action callback = null,UIEventListener.VoidDelegate bt_questionClicked = null)
	{
		m_callback = callback;
		SetData(awards,m_slot1);
		SetData(awards_crit, m_slot2);

	}

	/// <summary>
	/// 按钮回调
	/// </summary>
	private void OnButtonClick(GameObject go)
	{
		ClearTriggers();
		HideModal();
	}

	/// <summary>
	/// 显示弹窗
	/// </summary>
	private void ShowModal()
	{
		m_animation[MODAL_ANIM].speed = 1.0f;
		m_animation.Rewind(MODAL_ANIM);
		m_animation.Play(MODAL_ANIM);
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
	}

	/// <summary>
	/// 隐藏弹窗
	/// </summary>
	private void HideModal()
	{
		// Starting at normalizedTime 1 with speed -1 runs the pop-in clip from its last frame back
		// to its first, which reverses the opening.
		m_animation[MODAL_ANIM].normalizedTime = 1.0f;
		m_animation[MODAL_ANIM].speed = -1.0f;
		m_animation.Play(MODAL_ANIM);
		StartCoroutine(HideModalCR());
	}

	/// <summary>
	/// 隐藏弹窗
	/// </summary>
	private IEnumerator HideModalCR()
	{
		// Polls once per frame until the reversed clip stops, so the callback and Destroy wait for
		// the close animation to finish.
		while (m_animation.IsPlaying(MODAL_ANIM))
		{
			yield return null;
		}
		
		m_callback.SafeCall();
		DestroyView();
	}

	/// <summary>
	/// 关闭页面
	/// </summary>
	private void DestroyView()
	{
		Destroy(gameObject);
	}
}
