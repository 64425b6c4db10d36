/*
 * Sells commodity 89010012. Show fills the buy label and price, and the buy button starts the
 * purchase; on success the bought indicator replaces the buy button, a confirmation modal appears
 * and activity award 13 is requested.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelivePackagePanel : ActivityPanelBase
{

	[SerializeField]
	private GameObject m_buyBtn;
	[SerializeField]
	private GameObject m_hasBuyBtn;
	[SerializeField]
	private Text m_buyText;
	[SerializeField]
	private Text m_price;

	void Start ()
	{
		UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
	}

	public override void Show(bool fromGarage = false)
	{
		m_buyText.text = TextLocalization.Localize("day_package_buy_btn");

		// 设置价格
		CommodityConfig commodity = CommodityManager.Instance.GetCommodity(89010012);
		if (commodity != null)
		{
			// A store product for the commodity wins: currencyId "USD" and price "0.99" give "USD
			// 0.99". Without one the configured commodity price is shown, and with no commodity
			// the price text is left unchanged.
			Product product = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
			if (product != null)
			{
				string price = product.currencyId + " " + product.price;
				m_price.text = string.Format(TextLocalization.Localize("relive_package_price2"), price);
			}
			else
			{
				m_price.text = string.Format(TextLocalization.Localize("relive_package_price2"), commodity.Price);
			}
		}
	}

	private void BuyHandler(GameObject go)
	{
		HSDKManager.DlogCustomEventFlow("relive_package_buy_btn", string.Empty, string.Empty, string.Empty);
		CommodityManager.Instance.BuyUrgentCommodity(89010012, BuyCompleteHandler, false);
	}

	private void BuyCompleteHandler(bool success)
	{
		if(success)
		{
			HSDKManager.DlogCustomEventFlow("relive_package_buy_success", string.Empty, string.Empty, string.Empty);
			m_buyBtn.SetActive(false);
			m_hasBuyBtn.SetActive(true);
			ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("buy_relive_package_success"), null, 1);
            ActivityManager.instance.SendGetActivityAward(null, 13, 0);
		}
	}
}
