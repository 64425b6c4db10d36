/*
 * Panel for the coin package. Show reads the first detail of the activity data with template id
 * 11, then fills in the coin amount, the price text and one award item per resource item. The buy
 * button buys the commodity referenced by that detail's price field and switches to the bought
 * state on success.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CoinPackagePanel : ActivityPanelBase
{
	[SerializeField]
	private GameObject m_buyBtn;

	[SerializeField]
	private GameObject m_hasBuyBtn;

	[SerializeField]
	private Text m_buyText;

	[SerializeField]
	private Text m_coinCountText;

	[SerializeField]
	private Text m_discountText;

	[SerializeField]
	private GameObject m_itemPrefab;

	private ActivityDetailData m_info;

	public CoinPackagePanel()
	{
	}

	private void BuyCompleteHandler(bool success)
	{
		if (success)
		{
			HSDKManager.DlogCustomEventFlow("coin_package_buy_success", string.Empty, string.Empty, string.Empty);
			// Success hides the buy button and shows the bought marker; a failed purchase leaves
			// both as they were.
			this.m_buyBtn.SetActive(false);
			this.m_hasBuyBtn.SetActive(true);
		}
	}

	private void BuyHandler(GameObject go)
	{
		// Nothing to buy if Show found no detail data.
		if (this.m_info == null)
		{
			return;
		}
		HSDKManager.DlogCustomEventFlow("coin_package_buy_btn", string.Empty, string.Empty, string.Empty);
		// The detail's price value is passed where a commodity id is taken, as in Show's
		// GetCommodity call; the quantity is 1.
		CommodityManager.Instance.BuyUrgentCommodity(this.m_info.price, new Action<bool>(this.BuyCompleteHandler), true, 1);
	}

	private void CreateAwardItem(int itemID, Sprite sprite, int count)
	{
		ActivityAwardComponent component = UnityEngine.Object.Instantiate<GameObject>(this.m_itemPrefab).GetComponent<ActivityAwardComponent>();
		component.gameObject.SetActive(true);
		TransformUtils.SetParent(component.transform, this.m_itemPrefab.transform.parent);
		component.SetData(itemID, sprite, count);
	}

	private void Start()
	{
		UIEventListener.Get(this.m_buyBtn).onClick = new UIEventListener.VoidDelegate(this.BuyHandler);
	}

	public override void Show(bool fromGarage = false)
	{
		ActivityData activityDatum = ActivityManager.instance.GetActivityData(11);
		if (activityDatum != null && activityDatum.data != null && activityDatum.data.Length > 0)
		{
			this.m_info = activityDatum.data[0];
		}
		this.m_buyText.text = TextLocalization.Localize("day_package_buy_btn");
		if (this.m_info != null)
		{
			this.m_coinCountText.text = string.Concat(this.m_info.resources.coin, " ", TextLocalization.Localize("coin"));
			CommodityConfig commodity = CommodityManager.Instance.GetCommodity(this.m_info.price);
			if (commodity != null)
			{
				// Prefers the store currency code and price for this commodity id, falling back to
				// the configured Price when none is found.
				Product currencySymbol = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
				if (currencySymbol != null)
				{
					string str = string.Concat(currencySymbol.currencyId, " ", currencySymbol.price);
					this.m_discountText.text = string.Format(TextLocalization.Localize("coinpackage_current_price"), str);
				}
				else
				{
					this.m_discountText.text = string.Format(TextLocalization.Localize("coinpackage_current_price"), commodity.Price);
				}
			}
			// Each resource item gets one award entry with its item sprite and count.
			if (this.m_info.resources.items != null)
			{
				for (int i = 0; i < this.m_info.resources.items.Length; i++)
				{
					Sprite itemSprite = SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(this.m_info.resources.items[i].id));
					this.CreateAwardItem(this.m_info.resources.items[i].id, itemSprite, this.m_info.resources.items[i].num);
				}
			}
		}
	}
}
