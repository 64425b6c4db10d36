/*
 * SetShopType sets the title, rebuilds the payment channel tabs and then rebuilds the commodity
 * slots. Slots and tabs are clones of hidden templates, placed under the template's parent and
 * destroyed on every rebuild. Selecting a tab stores its index, re-marks every tab and lists the
 * commodities again for that tab's method.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coin and diamond shop ("shopCommodity" panel): its commodity slots and, for money items,
/// the payment channel tabs.
/// </summary>
public class ShopCommodityView : MonoBehaviour
{
    /// <summary>
    /// Gold lists coin commodities and Diamond lists diamond commodities.
    /// </summary>
    public enum ShopType
    {
        Gold,
        Diamond,
    }

    [SerializeField]
    GameObject m_button_close;
    [SerializeField]
    Text m_text_title;
    [SerializeField]
    ScrollRect m_scrollRect;
    [SerializeField]
    ShopCommoditySlotComponent m_slot;
    [SerializeField]
    ShopCommodityChannelPaySlotComponent m_channelPaySlot;

    /// <summary>
    /// Only the clones live in these lists, never the templates, so clearing them leaves the
    /// templates intact.
    /// </summary>
    List<ShopCommoditySlotComponent> m_slots = new List<ShopCommoditySlotComponent>();
    List<ShopCommodityChannelPaySlotComponent> m_channelPaySlots = new List<ShopCommodityChannelPaySlotComponent>();
    ShopType m_shopType;

    /// <summary>   Index of the selected payment channel tab.   **/
    public int ChannelPayIndex { get; private set; }

    void Awake()
    {
        // The templates stay hidden, and each clone is switched on when it is made.
        m_slot.gameObject.SetActive(false);
        m_channelPaySlot.gameObject.SetActive(false);
        UIEventListener.Get(m_button_close).onClick = OnCloseClick;
    }

    public void SetShopType(ShopType type)
    {
        m_shopType = type;
        m_text_title.text = TextLocalization.Localize(type == ShopType.Gold ? "coin" : "diamond");
        // The tabs must exist before the commodities are listed, because the diamond list depends
        // on the tab count and on the selected tab's method.
        InitChannelPaySlots();
        ShowCommoditys();
    }

    /// <summary>
    /// Same as SetShopType(ShopType.Diamond).
    /// </summary>
    public void OpenDiamondShop()
    {
        SetShopType(ShopType.Diamond);
    }

    public void OnClickChannelPaySlot(int index)
    {
        ChannelPayIndex = index;
        for (int i = 0; i < m_channelPaySlots.Count; i++)
        {
            // Every tab gets the selected index and sets its own selected look from it.
            m_channelPaySlots[i].SetSelected(index);
        }
        ShowCommoditys();
    }

    /// <summary>   The pay method id of the selected channel tab, for BuyShopCommodity.   **/
    public int GetCurrentMethodId()
    {
        // With no tabs, index 0 is out of range and -1 is returned.
        if (ChannelPayIndex < m_channelPaySlots.Count)
        {
            return m_channelPaySlots[ChannelPayIndex].Method.Method;
        }
        return -1;
    }

    // One tab per method the server offers for all products; none when it offers none.
    void InitChannelPaySlots()
    {
        for (int i = 0; i < m_channelPaySlots.Count; i++)
        {
            Destroy(m_channelPaySlots[i].gameObject);
        }
        m_channelPaySlots.Clear();
        // After a rebuild the first tab is selected again.
        ChannelPayIndex = 0;
        ChannelPayConfig config = CommodityManager.Instance.GetAvailableChannelPayConfig((int)IdType.All);
        if (config == null || !config.IsAvailable())
        {
            return;
        }
        // Channel methods 1 to 3 are queried, and a method value of 0 or less is skipped. Tab
        // indexes come from the list count, so they stay consecutive: with method 2 missing,
        // methods 1 and 3 get indexes 0 and 1.
        for (int i = 1; i <= 3; i++)
        {
            ChannelPayConfig_Method method = config.GetMethod(i);
            if (method.Method <= 0)
            {
                continue;
            }
            ShopCommodityChannelPaySlotComponent slot = Instantiate(m_channelPaySlot, m_channelPaySlot.transform.parent);
            slot.gameObject.SetActive(true);
            slot.Init(this, m_channelPaySlots.Count, method);
            m_channelPaySlots.Add(slot);
        }
        for (int i = 0; i < m_channelPaySlots.Count; i++)
        {
            m_channelPaySlots[i].SetSelected(ChannelPayIndex);
        }
    }

    void ShowCommoditys()
    {
        List<CommodityConfig> commoditys;
        if (m_shopType == ShopType.Gold)
        {
            // The coin list puts diamond-priced items first, then money-priced items.
            commoditys = CommodityManager.Instance.GetCoinCommoditys(CommodityPayType.Diamond);
            commoditys.AddRange(CommodityManager.Instance.GetCoinCommoditys(CommodityPayType.Money));
        }
        else if (m_channelPaySlots.Count > 0)
        {
            // Diamond items are filtered by the pay type of the selected tab's method.
            commoditys = CommodityManager.Instance.GetChannelPayDiamondCommoditys(CommodityManager.Instance.GetChannelPayTypeByMethod(GetCurrentMethodId()));
        }
        else
        {
            // Without any channel tabs, the plain diamond list is used.
            commoditys = CommodityManager.Instance.GetDiamondCommoditys();
        }
        for (int i = 0; i < m_slots.Count; i++)
        {
            // Each old slot is unloaded before it is destroyed.
            m_slots[i].Unload();
            Destroy(m_slots[i].gameObject);
        }
        m_slots.Clear();
        for (int i = 0; i < commoditys.Count; i++)
        {
            ShopCommoditySlotComponent slot = Instantiate(m_slot, m_slot.transform.parent);
            slot.name = commoditys[i].CommodityID.ToString();
            slot.gameObject.SetActive(true);
            // Each slot reports its drags to OnSlotDrag and keeps this view.
            slot.Init(OnSlotDrag, this);
            slot.SetData(commoditys[i]);
            m_slots.Add(slot);
        }
    }

    void OnSlotDrag(GameObject go, Vector2 delta)
    {
        // Only the horizontal part of a drag scrolls: a delta of (12, 5) moves the content 12 to
        // the right and ignores the 5.
        m_scrollRect.content.anchoredPosition += new Vector2(delta.x, 0);
    }

    void OnCloseClick(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu");
        // Closing only hides the panel; the next SetShopType call rebuilds the tabs and slots.
        gameObject.SetActive(false);
    }
}
