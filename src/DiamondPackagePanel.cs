/*
 * Displays a diamond package bought once. Show takes the first detail entry of activity 12 from
 * ActivityManager and fills the diamond count, localized price and item icons. BuyHandler buys the
 * commodity named by that entry's price field, and a successful purchase swaps the buy button for
 * the bought state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiamondPackagePanel : ActivityPanelBase
{
	[SerializeField]
	private GameObject m_buyBtn;

	[SerializeField]
	private GameObject m_hasBuyBtn;

	[SerializeField]
	private Text m_buyText;

	[SerializeField]
	private Text m_diamondCountText;

	[SerializeField]
	private Text m_discountText;

	[SerializeField]
	private GameObject m_itemPrefab;

	/// <summary>
	/// Stays null when the activity data is missing or empty, which leaves everything but the buy
	/// label unfilled and makes BuyHandler do nothing.
	/// </summary>
	private ActivityDetailData m_info;

	private void Start()
	{
		UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
	}

	public override void Show(bool fromGarage = false)
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(12);
		if (activityData != null && activityData.data != null && activityData.data.Length > 0)
		{
			m_info = activityData.data[0];
		}
		m_buyText.text = TextLocalization.Localize("day_package_buy_btn");
		if (m_info != null)
		{
			m_diamondCountText.text = m_info.resources.diamond + " " + TextLocalization.Localize("diamond");
			CommodityConfig commodity = CommodityManager.Instance.GetCommodity(m_info.price);
			if (commodity != null)
			{
				// Prefers the store currency symbol and price looked up by the commodity ID as a
				// string, falling back to the configured commodity.Price.
				Product currencySymbol = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
				if (currencySymbol != null)
				{
					string text = currencySymbol.currencyId + " " + currencySymbol.price;
					m_discountText.text = string.Format(TextLocalization.Localize("diamondpackage_current_prive"), text);
				}
				else
				{
					m_discountText.text = string.Format(TextLocalization.Localize("diamondpackage_current_prive"), commodity.Price);
				}
			}
			if (m_info.resources.items != null)
			{
				// Each Show call adds one award icon per item.
				for (int i = 0; i < m_info.resources.items.Length; i++)
				{
					CreateAwardItem(m_info.resources.items[i].id, SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(m_info.resources.items[i].id)), m_info.resources.items[i].num);
				}
			}
		}
	}

	/// <summary>
	/// Clones the prefab, activates it and places it beside the prefab under the same parent before
	/// filling it.
	/// </summary>
	private void CreateAwardItem(int itemID, Sprite sprite, int count)
	{
		ActivityAwardComponent component = UnityEngine.Object.Instantiate(m_itemPrefab).GetComponent<ActivityAwardComponent>();
		component.gameObject.SetActive(true);
		TransformUtils.SetParent(component.transform, m_itemPrefab.transform.parent);
		component.SetData(itemID, sprite, count);
	}

	private void BuyHandler(GameObject go)
	{
		if (m_info != null)
		{
			HSDKManager.DlogCustomEventFlow("diamond_package_buy_btn", string.Empty, string.Empty);
			CommodityManager.Instance.BuyUrgentCommodity(m_info.price, BuyCompleteHandler);
		}
	}

	private void BuyCompleteHandler(bool success)
	{
		// A failed purchase leaves the buy button in place.
		if (success)
		{
			HSDKManager.DlogCustomEventFlow("diamond_package_buy_success", string.Empty, string.Empty);
			m_buyBtn.SetActive(value: false);
			m_hasBuyBtn.SetActive(value: true);
		}
	}
}
