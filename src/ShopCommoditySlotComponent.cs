/*
 * Shows one shop commodity with its price, icon, amount and an optional rebate badge, and starts
 * its purchase on click. Init registers the click and drag handlers and Unload removes them.
 * SetData must run before a click, because OnButtonClick reads the stored commodity. Analytics
 * events go through HSDKManager.DlogCustomEventFlow on exposure, on click and on the purchase
 * result.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCommoditySlotComponent : MonoBehaviour
{
    public GameObject Root;

    [SerializeField]
    GameObject m_button;
    [SerializeField]
    Image m_resourceImage;
    [SerializeField]
    Text m_resourceText;
    [SerializeField]
    Image m_commodityImage;
    [SerializeField]
    Text m_acountText;
    [SerializeField]
    Text m_countText;
    [SerializeField]
    Color m_color_black;

    [SerializeField]
    GameObject m_rebate;
    [SerializeField]
    Text m_rebateCount;

    CommodityConfig m_commodity;
    ShopCommodityView m_view;

    public void Init(UIEventListener.VectorDelegate ondragAction,ShopCommodityView view)
    {
        m_view = view;

        SetButtonOnDrag(ondragAction);

        // Handlers are added with +=, so calling Init again without Unload registers the click
        // twice and one click would start two purchases.
        UIEventListener.Get(m_button.gameObject).onClick += OnButtonClick;
    }

    public void Unload()
    {
        UIEventListener.Get(m_button.gameObject).onClick -= OnButtonClick;
        // Assigning null clears every drag handler on the button, not only the one passed to Init.
        UIEventListener.Get(m_button.gameObject).onDrag = null;
    }

    public void SetButtonOnDrag(UIEventListener.VectorDelegate action)
    {
        UIEventListener.Get(m_button.gameObject).AddEventID(UnityEngine.EventSystems.EventTriggerType.Drag);
        UIEventListener.Get(m_button.gameObject).AddEventID(UnityEngine.EventSystems.EventTriggerType.EndDrag);
        UIEventListener.Get(m_button.gameObject).onDrag += action;
    }

    public void SetData(CommodityConfig commodity)
    {
        // A null commodity leaves the slot showing its previous data.
        if (commodity == null)
            return;

        m_commodity = commodity;
        // The badge is hidden first so a reused slot drops a badge from earlier data; it reappears
        // only for money-paid items with a positive rebate count.
        m_rebate.gameObject.SetActive(false);

        if (CommodityManager.Instance.GetPayType(commodity.Paytype) == CommodityPayType.Money)
        {
            m_resourceImage.color = m_color_black;
            HSDKManager.DlogCustomEventFlow("exposure","商城界面",commodity.Name,commodity.Price.ToString());
            int count = ActivityManager.instance.GetChargeRebateCount(commodity.CommodityID);
            if(count > 0)
            {
                m_rebate.gameObject.SetActive(true);
                m_rebateCount.text = string.Format(TextLocalization.Localize("charge_rebate_count"), count);
            }
        }
        else
        {
            m_resourceImage.color = Color.white;
        }

        // Paytype 3 shows the currency id and price from ProductIdInfo instead of a currency icon;
        // without a product the price text reads "No network".
        if (commodity.Paytype == 3)
        {
            m_resourceImage.gameObject.SetActive(false);
            Product product = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
            if (product != null)
            {
                m_resourceText.text = product.currencyId;
                m_acountText.text = product.price;
            }
            else
            {
                m_acountText.text = "No network";
            }
        }
        else
        {
            m_resourceText.text = string.Empty;
            m_resourceImage.gameObject.SetActive(true);
            m_resourceImage.sprite = CurrencyManager.Instance.GetSpriteByPayType(commodity.Paytype);
            m_acountText.text = CurrencyManager.Instance.GetAccountByPayType(commodity.Paytype, commodity.Price);
        }

        // Types 1 and 2 load their icon from the "shop" sprite set and every other type from
        // "common"; SetImagePivot runs after SetNativeSize with the new sprite.
        if (commodity.Type == 2 || commodity.Type == 1)
        {
            m_commodityImage.sprite = SpriteHelper.LoadSprite("shop",CommodityManager.Instance.GetCommodityIcon(commodity));
        }
        else
        {
            m_commodityImage.sprite = SpriteHelper.LoadSprite("common", CommodityManager.Instance.GetCommodityIcon(commodity));
        }
        m_commodityImage.SetNativeSize();
        SpriteHelper.SetImagePivot(m_commodityImage,m_commodityImage.sprite);

        string type = string.Empty;
        // Only Type 2 gets the diamond label; every other type, including any not handled above,
        // gets the coin label.
        if (commodity.Type == 2)
        {
            type = TextLocalization.Localize("diamond");
        }
        else
        {
            type = TextLocalization.Localize("coin");
        }
        m_countText.text = string.Format("{0} {1}",commodity.Amount,type);
    }

    void OnButtonClick(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu");

        // A Type 1 item with Paytype 2 opens the diamond shop instead of buying when
        // CheckCommodity returns false for it.
        if(m_commodity.Type == 1 && m_commodity.Paytype == 2 && !CommodityManager.Instance.CheckCommodity(m_commodity.CommodityID))
        {
            m_view.OpenDiamondShop();
            return;
        }

        if(m_commodity.Paytype == 3 || m_commodity.Paytype == 2)
        {
            HSDKManager.DlogCustomEventFlow("clickBuy", "商城界面", m_commodity.Name, m_commodity.Price.ToString());
        }
        // The view's current channel method goes with the purchase, and the result callback logs
        // success or cancel only for Paytype 2 and 3, the same cases that log clickBuy above.
        CommodityManager.Instance.BuyShopCommodity(m_commodity.CommodityID, m_view.GetCurrentMethodId(), delegate(bool isSuceess) {
            if(m_commodity.Paytype == 3 || m_commodity.Paytype == 2)
            {
                if(isSuceess)
                {
                    HSDKManager.DlogCustomEventFlow("succeedBuy","商城界面",m_commodity.Name,m_commodity.Price.ToString());
                }
                else
                {
                    HSDKManager.DlogCustomEventFlow("cancelBuy","商城界面",m_commodity.Name,m_commodity.Price.ToString());
                }
            }
        });
    }
}
