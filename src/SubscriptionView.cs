/*
 * Drives a subscription panel for commodity 93011003. It lists that commodity's redeem rewards and
 * toggles between a subscribe button and a subscribed marker according to
 * HAccountManager.isSubscripted. It also starts purchase and restore flows for the same commodity.
 * Awake fills the panel once. The subscription check, purchase and restore paths all end in
 * _UpdateBtnStatus, so the buttons follow the account flag each time it is refreshed.
 */
using System;
using System.Collections;
using Branevia.HorizonChase.UINavigation;
using Branevia.HorizonChase.UINavigation.Context;

using UnityEngine;
using UnityEngine.UI;


public class SubscriptionView : MonoBehaviour
{
	[SerializeField]
	private Vector2 _imageSize;

	[SerializeField]
	private Image[] _imgItems;

	[SerializeField]
	private Text[] _txtItems;

	[SerializeField]
	private GameObject _goSubscription;

	[SerializeField]
	private GameObject _goSubcripted;

	// Use this for initialization
	void Awake()
	{
		// _UpdateBtnStatus is handed to the check as its callback; the direct call below sets the
		// buttons from the current flag right away.
		HAccountManager.Instance.CheckSubscription(_UpdateBtnStatus);

		_UpdateContent();
		_UpdateBtnStatus();
	}
	
	private void _UpdateContent()
	{
		CommodityConfig item = CommodityManager.Instance.GetCommodity(93011003);
		FreeGiftResource fgr = CommodityManager.Instance.GetRedeems(item.ItemID);

		// Only as many slots as all three arrays allow are filled. With 3 redeem items and 4 text
		// slots, slots 0 to 2 get items and slot 3 stays free for the power amount.
		int length = Mathf.Min(fgr.items.Length, _txtItems.Length, _imgItems.Length);
		for (int i = 0; i < length; i++)
		{
			_txtItems[i].text = fgr.items[i].num.ToString();
			Sprite itemSprite = SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(fgr.items[i].id));
			SpriteHelper.SetImageRawRate(_imageSize, _imgItems[i], itemSprite);
		}

		// Power gets a slot only when one remains after the items and the amount is positive.
		if (length < _txtItems.Length && fgr.power > 0)
		{
			_txtItems[length].text = fgr.power.ToString();
			SpriteHelper.SetImageRawRate(_imageSize, _imgItems[length], SpriteHelper.GetStrengthSprite());
		}
	}

	private void _UpdateBtnStatus()
	{
		// Both objects are optional; each is switched only if assigned.
		if (HAccountManager.Instance.isSubscripted)
		{
			if (_goSubscription != null)
			{
				_goSubscription.SetActive(false);
			}

			if (_goSubcripted != null)
			{
				_goSubcripted.SetActive(true);
			}
		}
		else
		{
			if (_goSubscription != null)
			{
				_goSubscription.SetActive(true);
			}

			if (_goSubcripted != null)
			{
				_goSubcripted.SetActive(false);
			}
		}
	}

	public void Subscription()
	{
		CommodityConfig commodity = CommodityManager.Instance.GetCommodity(93011003);
		CommodityManager.Instance.BuyCommodity(93011003, false, true, p =>
		{
			if (p)
			{
				_UpdateBtnStatus();
			}
		});
	}
    
	public void OnClickBtnIntroduce()
	{
		String title = TextLocalization.Localize("subscription_introduce_title");
		String content = TextLocalization.Localize("subscription_introduce_content");
		
		HUIManager.Instance.ShowHelpPanel(title, content);
	}

	public void Close()
	{
		StartCoroutine(_DelayDestroy());
	}

	IEnumerator _DelayDestroy()
	{
		// Waits the length of the default clip of this object's Animation before destroying; the
		// clip itself is not started here.
		yield return new WaitForSeconds(GetComponent<Animation>().clip.length);

		Destroy(gameObject);
	}

	/// <summary>
	/// This will be use when the Item it's hanging Mostly on the IOS side
	/// Useful if the user reinstall the app
	/// </summary>
	public void RestorePurchase()
	{
		HSDKManager.CheckPurchasedItems(data =>
		{
			// There are three outcomes, each with its own modal: status OK with 93011003 among the
			// returned ids, OK without it, and any other status.
			if (data["STATUS"].ToString() == "OK")
			{
				string[] dataValue = (string[]) data["DATA"];

				// Ids are compared as strings against the decimal text of the commodity id.
				if (dataValue != null && Array.Exists(dataValue, it => it.ToString().Equals(93011003.ToString())))
				{
					HAccountManager.Instance.CheckSubscription(_UpdateBtnStatus);
					ModalManager.AddModal(TextLocalization.Localize("restore_purchase_title"),
						TextLocalization.Localize("restore_purchase_success"));
				}
				else
				{
					ModalManager.AddModal(TextLocalization.Localize("restore_purchase_title"),
						TextLocalization.Localize("restore_purchase_not_found_item"));
				}
			}
			else
			{
				ModalManager.AddModal(TextLocalization.Localize("restore_purchase_title"),
					TextLocalization.Localize("restore_purchase_fail"));
			}
		});
	}
}
