/*
 * Package offer popup for an activity. It reads the activity's first detail entry for price and
 * button text, shows the package picture, and buys with that price. It closes after a successful
 * purchase or on the close button. Subclasses can swap the activity id and picture through the two
 * virtual properties. Closing tells ActivityManager at once and plays the pop-up animation
 * backward. After the animation stops it calls the close callback and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;


public class ThirdPayPackageView : MonoBehaviour
{
	private const string MODAL_ANIM = "pop_up_in";
	
	// The package's activity and picture; the cheat package (CheatPackageView) is the same popup with its own.
	protected virtual int ActivityId { get { return (int)ActivityCommonID.ThirdPayPackage; } }
	protected virtual Texture PackageTexture { get { return ActivityManager.instance.ThirdPayPackageTexture; } }
	
	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private GameObject m_buyBtn;
	
	[SerializeField]
	private Text m_buyText;
	
	[SerializeField]
	private GameObject m_closeBtn;

	[SerializeField]
	private RawImage m_image;

	private ActivityDetailData m_info;
	
	private Action m_closeCallback;
	
	public void Open(Action closeCallback)
	{
		m_closeCallback = closeCallback;
		
		// Assigning rather than adding replaces any handler left from an earlier Open.
		UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
		UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
		
		UpdateInfo();
		
		PopupDlogHelper.PopupShow();
	}
	
	private void UpdateInfo()
	{
		var activityData = ActivityManager.instance.GetActivityData(ActivityId);
		if (activityData != null)
		{
			// With no activity data or an empty entry list, m_info stays null and the buy button
			// does nothing.
			if (activityData.data != null && activityData.data.Length > 0)
			{
				m_info = activityData.data[0];
			}
		}

		if (m_image != null)
		{
			m_image.gameObject.SetActive(true);
			m_image.texture = PackageTexture;
			m_image.SetNativeSize();
		}

		// Localized default text; a non-empty msg from the activity entry replaces it.
		m_buyText.text = TextLocalization.Localize("day_package_buy_btn");
		if (m_info != null)
		{
			var msg = m_info.msg;
			if (!string.IsNullOrEmpty(msg))
			{
				m_buyText.text = msg;
			}
		}
	}

	private void BuyHandler(GameObject go)
	{
		if (m_info != null)
		{
			PopupDlogHelper.PopupBuy();
			CommodityManager.Instance.BuyUrgentCommodity(m_info.price, BuyCompleteHandler);
		}
	}

	private void BuyCompleteHandler(bool success)
	{
		// A failed purchase leaves the popup open for another try or for the close button.
		if (success)
		{
			PopupDlogHelper.PopupBuySuccess();
			
			ShowAwardComplete();
		}
	}
	
	private void ShowAwardComplete()
	{
		CloseSelf();
	}

	private void CloseHandler(GameObject go)
	{
		CloseSelf();
	}
	
	private void CloseSelf()
	{
		HideModal();
		// ActivityManager is told before the animation finishes; the close callback waits for it.
		ActivityManager.instance.PackagePopupClose();
	}

	private void HideModal()
	{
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

		if (m_closeCallback != null)
		{
			m_closeCallback();
		}
		Destroy(gameObject);
	}
}
