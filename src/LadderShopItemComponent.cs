/*
 * Displays one ladder shop commodity and runs its purchase flow. Init stores the commodity and the
 * owning view, then UpdateInfo shows the first nonzero reward kind in a fixed order (coin,
 * diamond, power, honor, items, cars) and sets the icon, quantity and log type. A tap goes through
 * BuyHandler, which skips rewards whose car is already owned, to a confirmation dialog.
 * ConfirmBuyHandler checks honor and sends the request. BuyCompleteHandler then applies the result
 * locally, refreshes the piece counter and shows the reward message.
 */
using UnityEngine;
using UnityEngine.UI;

public class LadderShopItemComponent : MonoBehaviour
{
    [SerializeField] Text m_itemName;
    [SerializeField] Image m_itemImage;
    [SerializeField] RawImage m_carImage;
    [SerializeField] GameObject m_honorIcon;
    [SerializeField] GameObject m_piecesIcon;
    [SerializeField] Text m_cost;
    [SerializeField] GameObject m_buyBtn;
    [SerializeField] Text m_pieceCount;
    [SerializeField] GameObject m_lockBg;

    LadderCommodityInfo m_info;
    LadderShopView m_view;
    CarConfig m_pieceCarInfo;
    int m_itemNum;
    string m_awardName = string.Empty;
    string m_awardType = string.Empty;
    int m_itemID;

    void Start()
    {
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
    }

    public void Init(LadderCommodityInfo info, LadderShopView view)
    {
        m_info = info;
        m_view = view;
        UpdateInfo();
    }

    void UpdateInfo()
    {
        m_honorIcon.SetActive(m_info.itemHonor > 0);
        m_piecesIcon.SetActive(m_info.pieces > 0);
        // The price shows the larger of the two costs, so honor 300 with pieces 0 reads 300, with
        // only the honor icon active.
        m_cost.text = Mathf.Max(m_info.itemHonor, m_info.pieces).ToString();

        // Each update resets to the plain image; the car branches below switch to the rendered car
        // texture instead.
        m_carImage.gameObject.SetActive(false);
        m_itemImage.gameObject.SetActive(true);
        FreeGiftResource resources = m_info.resources;
        string awardName = string.Empty;

        // Only the first matching kind is shown, even if the resources hold several.
        if (resources.coin > 0)
        {
            SpriteHelper.SetImageRawRate(m_itemImage.rectTransform.rect.size, m_itemImage, SpriteHelper.LoadSprite("common", "ICON_COIN_BIG"));
            m_itemNum = resources.coin;
            m_awardName = TextLocalization.Localize("coin");
            m_awardType = "coin";
        }
        else if (resources.diamond > 0)
        {
            SpriteHelper.SetImageRawRate(m_itemImage.rectTransform.rect.size, m_itemImage, SpriteHelper.LoadSprite("common", "ICON_DIAMOND_BIG"));
            m_itemNum = resources.diamond;
            m_awardName = TextLocalization.Localize("diamond");
            m_awardType = "diamond";
        }
        else if (resources.power > 0)
        {
            SpriteHelper.SetImageRawRate(m_itemImage.rectTransform.rect.size, m_itemImage, SpriteHelper.GetStrengthSprite());
            m_itemNum = resources.power;
            m_awardName = TextLocalization.Localize("strength");
            m_awardType = "strength";
        }
        else if (resources.honor > 0)
        {
            SpriteHelper.SetImageRawRate(m_itemImage.rectTransform.rect.size, m_itemImage, SpriteHelper.GetHonorSprite());
            m_itemNum = resources.honor;
        }
        else if (resources.items != null && resources.items.Length > 0)
        {
            // An item that maps to a car's pieces is shown with that car's picture; any other item
            // uses its item sprite.
            m_pieceCarInfo = CarConfigManager.Instance.GetCarInfoByPieceID(resources.items[0].id);
            if (m_pieceCarInfo != null)
            {
                awardName = TextLocalization.Localize("car_piece");
                m_carImage.gameObject.SetActive(true);
                m_itemImage.gameObject.SetActive(false);
                m_carImage.texture = SpriteHelper.GetCarSprite(m_pieceCarInfo.IntID);
                m_awardType = "car_piece";
            }
            else
            {
                SpriteHelper.SetImageRawRate(m_itemImage.rectTransform.rect.size, m_itemImage, SpriteHelper.GetItemSprite(resources.items[0].id));
                // This one item id is drawn at 1.5 times scale.
                if (resources.items[0].id == 40050001)
                {
                    m_itemImage.transform.localScale = Vector3.one * 1.5f;
                }
                m_awardType = "item";
            }
            
            // Quantity, display name and logged id come from the first item only, in both the
            // piece case and the plain-item case.
            m_itemNum = resources.items[0].num;
            m_awardName = ItemManager.Instance.GetItemConfig(resources.items[0].id).Name;
            m_itemID = resources.items[0].id;
        }
        else if (resources.cars != null && resources.cars.Length > 0)
        {
            m_carImage.gameObject.SetActive(true);
            m_itemImage.gameObject.SetActive(false);
            m_carImage.texture = SpriteHelper.GetCarSprite(resources.cars[0].id);
            awardName = TextLocalization.Localize(CarConfigManager.Instance.GetStrId(resources.cars[0].id) + "_name");
            // A car reward always counts as one.
            m_itemNum = 1;
        }
        UpdatePieceCount();
        m_itemName.text = awardName + "x" + m_itemNum;
    }

    void UpdatePieceCount()
    {
        // The owned/needed counter, e.g. 3/10, appears only for car pieces whose car the player
        // lacks; once the car is owned, the lock background is shown instead.
        if (m_pieceCarInfo != null && !CarConfigManager.Instance.HasCar(m_pieceCarInfo.IntID))
        {
            m_pieceCount.transform.parent.gameObject.SetActive(true);
            m_pieceCount.text = string.Format("{0}/{1}", ItemManager.Instance.GetItemCount(m_pieceCarInfo.pieceID), m_pieceCarInfo.pieceCount);
        }
        else
        { 
            m_pieceCount.transform.parent.gameObject.SetActive(false);
        }
        m_lockBg.SetActive(m_pieceCarInfo != null && CarConfigManager.Instance.HasCar(m_pieceCarInfo.IntID));
    }

    void BuyHandler(GameObject go)
    {
        // Buying stops with no message when the reward car, or the car these pieces build, is
        // already owned; the lock background marks the second case.
        if (m_info.resources.cars != null && m_info.resources.cars.Length > 0 && CarConfigManager.Instance.HasCar(m_info.resources.cars[0].id))
        {
            return;
        }

        if (m_pieceCarInfo != null && CarConfigManager.Instance.HasCar(m_pieceCarInfo.IntID))
        {
            return;
        }

        HUIManager.Instance.ShowConfirmBuyLadderShopView(TextLocalization.Localize("confirm_buy_ladder_commodity_title"), TextLocalization.Localize("confirm_buy_ladder_commodity_content") + "\n" + m_awardName + "x" + m_itemNum, ConfirmBuyHandler);
    }

    void ConfirmBuyHandler()
    {
        // For honor-priced commodities, the cached honor is checked before any request, and a
        // shortfall shows a failure modal instead of buying.
        if (m_info.itemHonor > 0)
        {
            if (m_info.itemHonor > LadderManager.Instance.MyInfo.honor)
            {
                ModalManager.AddModal(TextLocalization.Localize("ladder_commodity_buy_fail_title"), TextLocalization.Localize("ladder_commodity_honor_not_enough"), null, 1);
                return;
            }

            // Requests a single unit; the local honor deduction waits for BuyCompleteHandler.
            LadderManager.Instance.SendGetStoreAward(m_info.itemId, 1, BuyCompleteHandler);
            return;
        }
    }

    void BuyCompleteHandler()
    {
        if (m_info.itemHonor > 0)
        {
            // The cached honor is reduced locally, then the owning view redraws its honor count.
            LadderManager.Instance.MyInfo.honor -= m_info.itemHonor;
            m_view.UpdateHonorCount();

            HSDKManager.DlogCustomEventFlow("cost_honor", m_info.itemHonor.ToString(), string.Empty, string.Empty);
        }

        // Rewards are added before UpdatePieceCount so that the counter and the lock reflect the
        // new piece total.
        ItemManager.Instance.AddItems(m_info.resources, DlogMoneyFlowReason.LadderShop, DlogItemFlowReason.LadderShop, true);
        UpdatePieceCount();
        
        HSDKManager.DlogCustomEventFlow("honor_exchange", m_awardType, m_itemNum.ToString(), m_itemID.ToString());

        // If these pieces just completed their car, the method returns here without the success
        // message.
        if (m_pieceCarInfo != null && CarConfigManager.Instance.HasCar(m_pieceCarInfo.IntID))
        {
            return;
        }
        // For a car reward with sharing enabled, the share panel opens first and receives
        // ShowBuySuccessAlert as its closing callback.
        if (m_info.resources.cars != null && m_info.resources.cars.Length > 0 && ShareManager.I.IsShareGetCar())
        {
            HUIManager.Instance.ShowShareGetCarPanel(m_info.resources.cars[0].id, ShowBuySuccessAlert);
        }
        else
        {
            ShowBuySuccessAlert();
        }
    }

    void ShowBuySuccessAlert()
    {
        ModalManager.AddModal(TextLocalization.Localize("ladder_commodity_buy_success_title"), TextLocalization.Localize("rewards_title") + "\n" + m_awardName + "x" + m_itemNum, null, 1);
    }
}
