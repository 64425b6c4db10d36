/*
 * Fills one shop slot from a CommodityConfig and buys one unit when the button is clicked. After a
 * successful purchase it rereads the held count from ItemManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One commodity offered in the endless race HUD: its icon, price and the count held; a click
/// buys one.
/// </summary>
public class InGameCommodityComponent : MonoBehaviour
{
    [SerializeField]
    private GameObject m_button;
    [SerializeField]
    private Image m_image_icon;
    [SerializeField]
    private Image m_image_payType;
    [SerializeField]
    private Text m_text_price;
    [SerializeField]
    private Text m_text_count;

    private CommodityConfig m_config;

    public void Init(CommodityConfig config)
    {
        m_config = config;
        // The icon name comes from CommodityManager for this config and is loaded from the
        // "common" sprite set.
        m_image_icon.sprite = SpriteHelper.LoadSprite("common", CommodityManager.Instance.GetCommodityIcon(config));
        m_image_payType.sprite = CurrencyManager.Instance.GetSpriteByPayType(config.Paytype);
        // The price text is built by CurrencyManager from the pay type and the price.
        m_text_price.text = CurrencyManager.Instance.GetAccountByPayType(config.Paytype, config.Price);
        RefreshCount();
        // onClick is assigned rather than added, so calling Init again replaces the handler
        // instead of stacking purchases.
        UIEventListener.Get(m_button).onClick = OnBuyClick;
    }

    private void RefreshCount()
    {
        m_text_count.text = ItemManager.Instance.GetItemCount(m_config.ItemID).ToString();
    }

    private void OnBuyClick(GameObject go)
    {
        // Buys a quantity of 1. The count label changes only on success and keeps its old value
        // when the purchase fails.
        CommodityManager.Instance.BuyUrgentCommodity(m_config.CommodityID, (isSuccess) =>
        {
            if (isSuccess)
            {
                RefreshCount();
            }
        }, false, 1);
    }
}
