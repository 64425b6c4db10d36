/*
 * Drives one slot of the in-race shop, shown either as an item commodity or as the buff offer.
 * SetCommodityConfig switches the slot to item mode; without it the slot stays a buff slot.
 * ResetData refills the slot for its type and then applies the video-reward state from the owning
 * RaceShopView's VideoIndex. Purchases and video rewards call m_View.ResetData on success, so the
 * whole view is refilled. Init has to run before ResetData, because both SetData methods read the
 * stored image size.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RaceShopSlotComponent : MonoBehaviour
{
    private enum RaceShopSlotType
    {
        Item,            // 道具
        Buff             // 兑换
    }

    /// <summary>
    /// Animation played on m_anim_add_one after the item count grows.
    /// </summary>
    private const string ANIM_ADD_COUNT_UP = "addCount_up";

    [SerializeField]
    private GameObject Root;
    [SerializeField]
    private GameObject m_button;
    [SerializeField]
    private Image m_image_payType;
    [SerializeField]
    private Image m_image_commodity;
    [SerializeField]
    private Text m_text_count;
    [SerializeField]
    private Text m_text_account;
    [SerializeField]
    private Text m_text_desc;
    [SerializeField]
    private UIAnimationComponent m_anim_add_one;
    [SerializeField]
    private Text m_text_add_one;
    [SerializeField]
    private RaceShopView m_View;   //界面脚本
    [SerializeField]
    private Text m_has_buy;  //已拥有的油
    [SerializeField]
    private GameObject m_videoBg;
    [SerializeField]
    private GameObject m_videoBtn;


    private CommodityConfig m_commodityConfig;
    private Vector2 m_init_image_size;
    private int m_index;
    /// <summary>
    /// Buff is the default, so a slot never given a commodity config renders as the buff offer.
    /// </summary>
    private RaceShopSlotType m_slotType = RaceShopSlotType.Buff;

    /// <summary>
    /// Read from BuffManager on every access, so each refresh describes the buff that is current at
    /// that moment. It may be null.
    /// </summary>
    private BuffConfig m_buffConfig
    {
        get
        {
            return BuffManager.Instance.CurrentBuff;
        }
    }

    /// <summary>
    /// Clears only the purchase click handler; the video handler registered in Start stays in
    /// place.
    /// </summary>
    public void Unload()
    {
        UIEventListener.Get(m_button.gameObject).onClick = null;
    }
    private void Start()
    {
        UIEventListener.Get(m_videoBtn).onClick = WatchVideoHandler;
    }

    /// <summary>
    /// The index is compared with m_View.VideoIndex. The commodity image's starting size is passed
    /// to SetImageRawRate whenever the slot is filled.
    /// </summary>
    public void Init(int index)
    {
        m_index = index;
        m_init_image_size = m_image_commodity.rectTransform.sizeDelta;
    }

    /// <summary>
    /// Item mode lasts until SetData_BuffType is called directly, which turns the slot back into a
    /// buff slot.
    /// </summary>
    public void SetCommodityConfig(CommodityConfig commodityConfig)
    {
        m_commodityConfig = commodityConfig;
        m_slotType = RaceShopSlotType.Item;
    }

    /// <summary>
    /// CheckShowVideoBtn runs last so it can hide the buy button and the owned label that the
    /// SetData methods just set.
    /// </summary>
    public void ResetData()
    {
        if (m_slotType == RaceShopSlotType.Item)
        {
            SetData_ItemType();
        }
        else
        {
            SetData_BuffType();
        }
        CheckShowVideoBtn();
    }

    /// <summary>
    /// 显示道具内容
    /// </summary>
    public void SetData_ItemType()
    {
        if (m_commodityConfig != null)
        {
            m_image_payType.sprite = CurrencyManager.Instance.GetSpriteByPayType(m_commodityConfig.Paytype);
            m_text_account.text = CurrencyManager.Instance.GetAccountByPayType(m_commodityConfig.Paytype, m_commodityConfig.Price);
        }
        // Reassigned on each refresh, so a slot that was a buff slot before now routes clicks to
        // the item handler.
        UIEventListener.Get(m_button.gameObject).onClick = OnButtonClick_ItemType;

        // Needs a commodity config whose ItemID resolves to an ItemConfig. The count shown is the
        // player's current stock of that item.
        ItemConfig item = ItemManager.Instance.GetItemConfig(m_commodityConfig.ItemID);
        m_text_count.transform.parent.gameObject.SetActive(true);
        m_text_count.text = ItemManager.Instance.GetItemCount(item.ID).ToString();

        m_image_commodity.sprite = SpriteHelper.LoadSprite("common", CommodityManager.Instance.GetCommodityIcon(m_commodityConfig));
        SpriteHelper.SetImageRawRate(m_init_image_size, m_image_commodity, m_image_commodity.sprite);
        m_text_desc.text = m_commodityConfig.Description;
        // The "+1" text is hidden on every refresh and is brought up only through the add-count
        // animation.
        m_text_add_one.gameObject.SetActive(false);
        m_button.SetActive(true);

        // The refuel item gets extra states. In a normal race whose city id contains "francisco",
        // it is labelled free and the buy button is hidden. Otherwise it can be bought only while
        // the player holds none; holding any shows the localized owned label instead of the
        // button.
        if (m_commodityConfig.ItemID == ItemManager.Instance.RefeedFuelId)
        {
            if (StaticData.RaceType == RaceType.Normal && StaticData.Race.CityId.Contains("francisco"))
            {
                    //main_francisco
                    m_has_buy.gameObject.SetActive(true);
                    m_has_buy.text = TextLocalization.Localize("shop_francisco_free");
                    m_button.SetActive(false);
            }
            else if (ItemManager.Instance.GetItemCount(m_commodityConfig.ItemID) == 0)
            {
                m_has_buy.gameObject.SetActive(false);
                m_button.SetActive(true);
            }
            else
            {
                m_has_buy.gameObject.SetActive(true);
                m_has_buy.text = TextLocalization.Localize("shop_has_buy");
                m_button.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 设置buff
    /// </summary>
    public void SetData_BuffType()
    {
        // Sets the type itself, so a direct call also turns an item slot into the buff slot.
        m_slotType = RaceShopSlotType.Buff;

        UIEventListener.Get(m_button.gameObject).onClick = OnButtonClick_BuffType;

        // Price and pay type always come from the first Buff commodity, so that list must not be
        // empty.
        m_commodityConfig = CommodityManager.Instance.GetCommoditys(CommodityType.Buff)[0];

        m_image_payType.sprite = CurrencyManager.Instance.GetSpriteByPayType(m_commodityConfig.Paytype);
        m_text_account.text = CurrencyManager.Instance.GetAccountByPayType(m_commodityConfig.Paytype, m_commodityConfig.Price);

        m_text_count.transform.parent.gameObject.SetActive(false);
        m_text_add_one.gameObject.SetActive(false);

        // No new sprite is loaded here. The current sprite is re-fitted against the size stored in
        // Init.
        SpriteHelper.SetImageRawRate(m_init_image_size, m_image_commodity, m_image_commodity.sprite);

        // The buff description is a format string. A car buff fills {0} with the localized name
        // looked up from the car's string id plus "_name". Other buffs fill it with the numeric
        // Value, so a Value of 15 puts "15" in place of {0}. Without a current buff, the
        // commodity's own description is used.
        if (m_buffConfig != null)
        {
            if (m_buffConfig.Type == BuffType.Car)
            {
                string carName = CarConfigManager.Instance.GetStrId((int)m_buffConfig.Value);
                string buffText = TextLocalization.Localize(carName + "_name");
                m_text_desc.text = string.Format(m_buffConfig.Description, buffText);
            }
            else
            {
                m_text_desc.text = string.Format(m_buffConfig.Description, m_buffConfig.Value);
            }
        }
        else
        {
            m_text_desc.text = m_commodityConfig.Description;
        }
    }

    /// <summary>
    /// The slot whose index equals VideoIndex swaps its buy button and owned label for the video
    /// button. Other slots hide the video UI, but only buff slots get their buy button back here;
    /// item slots had theirs set in SetData_ItemType.
    /// </summary>
    public void CheckShowVideoBtn()
    {
        if (m_View.VideoIndex == m_index)
        {
            m_videoBg.SetActive(true);
            m_videoBtn.SetActive(true);
            m_button.SetActive(false);
            m_has_buy.gameObject.SetActive(false);
        }
        else
        {
            m_videoBg.SetActive(false);
            m_videoBtn.SetActive(false);
            if (m_slotType == RaceShopSlotType.Buff)
            {
                m_button.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The callback first logs an event chosen by slot type and race type. Fuel and nitro ids come
    /// from HSwitchManager with 0 as the fallback. The event is logged whether or not the purchase
    /// succeeded. On success, the slot plays the add-count animation, refreshes the whole view and
    /// spawns the purchase effect under this slot.
    /// </summary>
    private void OnButtonClick_ItemType(GameObject go)
    {
        CommodityManager.Instance.BuyUrgentCommodity(m_commodityConfig.CommodityID, isSuccess =>
        {

            if (m_slotType == RaceShopSlotType.Buff)
            {
                if (StaticData.RaceType == RaceType.Normal)
                {
                    HSDKManager.DlogCustomEventFlow("normal_buy_buff_btn", string.Empty, string.Empty, string.Empty);
                }
                else if (StaticData.RaceType == RaceType.Arena)
                {
                    HSDKManager.DlogCustomEventFlow("arena_buy_buff_btn", string.Empty, string.Empty, string.Empty);
                }
                else if (StaticData.RaceType == RaceType.Ladder)
                {
                    HSDKManager.DlogCustomEventFlow("ladder_buy_buff_btn", string.Empty, string.Empty, string.Empty);
                }
            }
            else if (m_commodityConfig.ItemID == HSwitchManager.GetOrDefault("itemID_fuel", 0))
            {
                //打点判断是在排位赛 还是正常比赛时 购买的油和道具（油和道具有两种购买渠道 通过比赛和道具界面购买）
                if (StaticData.RaceType == RaceType.Normal)
                {
                    // Fuel is matched before nitro. Race types other than Normal, Arena and Ladder
                    // log nothing.
                    HSDKManager.DlogCustomEventFlow("normal_buy_fuel_btn", string.Empty, string.Empty, string.Empty);
                }
                else if (StaticData.RaceType == RaceType.Arena)
                {
                    HSDKManager.DlogCustomEventFlow("arena_buy_fuel_btn", string.Empty, string.Empty, string.Empty);
                }
                else if (StaticData.RaceType == RaceType.Ladder)
                {
                    HSDKManager.DlogCustomEventFlow("ladder_buy_fuel_btn", string.Empty, string.Empty, string.Empty);
                }
            }
            else if (m_commodityConfig.ItemID == HSwitchManager.GetOrDefault("itemID_nitro", 0))
            {
                if (StaticData.RaceType == RaceType.Normal)
                {
                    HSDKManager.DlogCustomEventFlow("normal_buy_nitro_btn", string.Empty, string.Empty, string.Empty);
                }
                else if (StaticData.RaceType == RaceType.Arena)
                {
                    HSDKManager.DlogCustomEventFlow("arena_buy_nitro_btn", string.Empty, string.Empty, string.Empty);
                }
                else if (StaticData.RaceType == RaceType.Ladder)
                {
                    HSDKManager.DlogCustomEventFlow("ladder_buy_nitro_btn", string.Empty, string.Empty, string.Empty);
                }
            }
            if (isSuccess)
            {
                m_anim_add_one.PlayForward1x(ANIM_ADD_COUNT_UP);
                m_View.ResetData();
                HUIManager.Instance.LoadEffect("buy_UiEffect", transform);
            }
        }, false, 1);
    }

    /// <summary>
    /// The generic buff event is logged before the purchase, whatever its outcome. Success
    /// refreshes the view and spawns the second effect.
    /// </summary>
    private void OnButtonClick_BuffType(GameObject go)
    {
        HSDKManager.DlogCustomEventFlow("buy_buff_btn", string.Empty, string.Empty, string.Empty);

        CommodityManager.Instance.BuyUrgentCommodity(m_commodityConfig.CommodityID, (isSuccess) =>
        {
            if (isSuccess)
            {
                m_View.ResetData();
                HUIManager.Instance.LoadEffect("buy_UiEffect2", transform);
            }
        }, false, 1);
    }

    #region 视频奖励
    /// <summary>
    /// Does nothing if the ad manager reports that no video can be shown. On a successful watch,
    /// VideoIndex is set to -1, so this slot's index no longer matches it. Then an item slot
    /// receives its commodity as a free gift built with quantity argument 1, or a buff slot rolls a
    /// random buff. The final view refresh makes every slot re-run CheckShowVideoBtn.
    /// </summary>
    private void WatchVideoHandler(GameObject go)
    {
        if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.RaceShopGift))
        {
            AdvertisementManager.instance.WatchVideo(VideoIdentifier.RaceShopGift, (suceess, reward) =>
            {
                if (suceess)
                {
                    m_View.VideoIndex = -1;
                    if (m_slotType == RaceShopSlotType.Item)
                    {
                        FreeGiftResource res = CommodityManager.Instance.CommodityToFreeGiftResource(m_commodityConfig, 1);
                        if (res != null)
                        {
                            ItemManager.Instance.AddItems(res, DlogMoneyFlowReason.Ads, DlogItemFlowReason.Ads, true);
                        }
                        m_anim_add_one.PlayForward1x(ANIM_ADD_COUNT_UP);
                        HUIManager.Instance.LoadEffect("buy_UiEffect", transform);

                    }
                    else
                    {
                        BuffManager.Instance.SetRandomBuff();
                        HUIManager.Instance.LoadEffect("buy_UiEffect2", transform);
                    }

                    m_View.ResetData();
                }
            });
        }
    }
    #endregion
    public CommodityConfig GetCommodityConfig()
    {
        return m_commodityConfig;
    }
}
