/*
 * Shows the first urgent-gift activity entry as reward icons, one for each positive currency
 * amount and one for each listed item, and buys it when the buy button is clicked. A successful
 * purchase swaps the buy button for the bought marker unless the platform is Operator.
 */
using UnityEngine;
using Branevia.HorizonChase;
using UnityEngine.UI;
using JsonFx.Json;

public class WorthPackagePanel : ActivityPanelBase
{
    [SerializeField]
    private GameObject m_buyBtn;

    [SerializeField]
    private GameObject m_hasBuyBtn;

    [SerializeField]
    private GameObject m_itemPrefab;

    /// <summary>
    /// Set in Show and read by BuyHandler, so Show must have found urgent-gift data before buying.
    /// </summary>
    private ActivityDetailData m_info;

    private void Start()
    {
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;

    }

    public override void Show(bool fromGarage = false)
    {
        ActivityData activityData = ActivityManager.instance.GetActivityData(ActivityType.UrgentGift);
        if (activityData != null && activityData.data != null && activityData.data.Length > 0)
        {
            m_info = activityData.data[0];
        }
        else
        {
            return;
        }

        // m_info is only assigned when urgent-gift data exists; otherwise Show returns early.
        FreeGiftResource reward = m_info.resources;
        if (reward != null)
        {
            if (reward.coin > 0)
            {
                // Currencies pass item id 0; real ids are used only for listed items, and the
                // order of these checks is the display order.
                CreateAwardItem(0, SpriteHelper.GetCoinSprite(), reward.coin);
            }
            if (reward.diamond > 0)
            {
                CreateAwardItem(0, SpriteHelper.GetDiamondSprite(), reward.diamond);
            }
            if (reward.power > 0)
            {
                CreateAwardItem(0, SpriteHelper.GetStrengthSprite(), reward.power);
            }
            if (reward.honor > 0)
            {
                CreateAwardItem(0, SpriteHelper.GetHonorSprite(), reward.honor);
            }
            if (reward.items != null)
            {
                for (int i = 0; i < reward.items.Length; i++)
                {
                    CreateAwardItem(reward.items[i].id, SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(reward.items[i].id)), reward.items[i].num);
                }
            }
        }
    }

    private void CreateAwardItem(int itemID, Sprite sprite, int count)
    {
        ActivityAwardComponent model = (GameObject.Instantiate(m_itemPrefab) as GameObject).GetComponent<ActivityAwardComponent>();
        model.gameObject.SetActive(true);
        TransformUtils.SetParent(model.transform, m_itemPrefab.transform.parent);
        // Scale is copied from the template after reparenting.
        model.transform.localScale = m_itemPrefab.transform.localScale;
        model.SetData(itemID, sprite, count);
    }

    /// <summary>
    /// Uses the same urgent-purchase call as the strength view, with BuyCompleteHandler receiving
    /// the result.
    /// </summary>
    private void BuyHandler(GameObject go)
    {
        CommodityManager.Instance.BuyUrgentCommodity(m_info.price, BuyCompleteHandler, true);
    }

    private void BuyCompleteHandler(bool success)
    {
        // A success on the Operator platform leaves the buy button showing; a failure changes
        // nothing.
        if (success && CommodityManager.Instance.Platform != PlatformType.Operator)
        {
            m_buyBtn.SetActive(false);
            m_hasBuyBtn.SetActive(true);
        }
    }
}
