/*
 * Shows a purchase panel for unlocking the first locked cup, offering a one-cup and an all-cup
 * purchase with their prices and bonus diamond counts. Start wires the three buttons, scales the
 * panel to the screen and the map, plays the open animation, hides the girl image and fills the
 * texts through Init. 0.3 s later StartTween arms a rise-and-fade-in that Update drives frame by
 * frame. Purchases go through CommodityManager, and only a failure is reported here. Closing plays
 * the clip forwards, and a coroutine destroys the object once the clip stops.
 */
using UnityEngine;
using System.Collections;

public class UnlockCupPanelView : MonoBehaviour
{
    /// <summary>
    /// The one clip serves both directions: ShowModal plays it backwards from its end to open, and
    /// HideModal plays it forwards from its start to close.
    /// </summary>
    private const string MODAL_ANIM = "select_panel_gather_up";

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_panel;
    [SerializeField]
    private GameObject m_buyOneBtn;
    [SerializeField]
    private GameObject m_buyAllBtn;
    [SerializeField]
    private GameObject m_closeBtn;

    [SerializeField]
    private UnityEngine.UI.Text m_onePrice;
    [SerializeField]
    private UnityEngine.UI.Text m_allPrice;
    [SerializeField]
    private UnityEngine.UI.Text m_oneAdditional;
    [SerializeField]
    private UnityEngine.UI.Text m_allAdditional;
    [SerializeField]
    private UnityEngine.UI.Text m_cupTitle;
    [SerializeField]
    private UnityEngine.UI.RawImage m_cupImage;
    [SerializeField]
    private UnityEngine.UI.RawImage m_monthCardGirl;

    [SerializeField]
    private float m_car_size_rate = 0.66f;

    private System.Action m_onClosePanel;

    /// <summary>
    /// Tween state. StartTween raises m_tweenFlag, and Update lowers it once m_tweenInterval
    /// reaches TWEEN_TIME. m_girlTargetY is the resting height the girl rises back to.
    /// </summary>
    private bool m_tweenFlag = false;
    private const float TWEEN_TIME = 0.8f;
    private float m_tweenInterval = 0;
    private float m_carTargetY = 0;
    private float m_girlTargetY = 0;

    private void Start()
    {
        UIEventListener.Get(m_buyOneBtn).onClick = BuyUnlockOneHandler;
        UIEventListener.Get(m_buyAllBtn).onClick = BuyUnlockAllHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;

        CalculatePanelScale();

        ShowModal();

        Invoke("StartTween", 0.3f);

        // Alpha 0 keeps the girl invisible during the 0.3 s before StartTween runs.
        m_monthCardGirl.color = new Color(1, 1, 1, 0);

        {
            Init();
        }
    }

    public void Init()
    {
        // The cup shown is whichever one GetFirstLockCup returns, and its id also names the
        // texture loaded under UITexture/unlock_cup/.
        string cupId = UnlockManager.Instance.GetFirstLockCup();
        com.branevia.retroracers.model.item.game.cup.Cup cup = GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.cup.Cup>(cupId);

        m_cupTitle.text = string.Format(TextLocalization.Localize("unlock_cup_one_title"), TextLocalization.Localize(cup.ItemName));

        // 86010005 is the commodity behind the single-unlock row and BuyUnlockOneHandler, and
        // 86010006 below is the all-unlock one. When the store has product info, the store price
        // is shown with its currency code; otherwise the configured Price is shown.
        CommodityConfig commodityOne = CommodityManager.Instance.GetCommodity(86010005);
        Product productOne = ProductIdInfo.Instance.GetCurrencySymbol(commodityOne.CommodityID.ToString());
        if (productOne != null)
        {
            string price = productOne.currencyId + " " + productOne.price;
            m_onePrice.text = string.Format(TextLocalization.Localize("current_price"), price);
        }
        else
        {
            m_onePrice.text = string.Format(TextLocalization.Localize("current_price"), commodityOne.Price);
        }
        // Only the diamond part of the commodity's free gift is shown, so 50 diamonds reads as
        // "x50".
        FreeGiftResource giftOne = CommodityManager.Instance.CommodityToFreeGiftResource(commodityOne);
        m_oneAdditional.text = "x" + giftOne.diamond;
        m_cupImage.texture = Resourcer.LoadTexture("UITexture/unlock_cup/" + cupId);

        CommodityConfig commodityAll = CommodityManager.Instance.GetCommodity(86010006);
        Product productAll = ProductIdInfo.Instance.GetCurrencySymbol(commodityAll.CommodityID.ToString());
        if (productAll != null)
        {
            string price = productAll.currencyId + " " + productAll.price;
            m_allPrice.text = string.Format(TextLocalization.Localize("current_price"), price);
        }
        else
        {
            m_allPrice.text = string.Format(TextLocalization.Localize("current_price"), commodityAll.Price);
        }
        FreeGiftResource giftAll = CommodityManager.Instance.CommodityToFreeGiftResource(commodityAll);
        m_allAdditional.text = "x" + giftAll.diamond;
    }

    private void CalculatePanelScale()
    {
        if (RRMap.Instance != null && RRMap.Instance.WorldMap.transform.parent != null)
        {
            // This is the aspect ratio relative to 16:9. A 1920x1080 screen gives 17280/17280 = 1,
            // and a 2340x1080 screen gives about 1.22, so wider screens get a larger panel.
            float ratio = Screen.width * 9f / (Screen.height * 16);
            // Dividing by the world map parent's x scale cancels that parent's scaling. Nothing is
            // changed when the map or its parent is absent.
            m_panel.transform.localScale = Vector3.one * 5.369e-3f * ratio / RRMap.Instance.WorldMap.transform.parent.localScale.x;
        }
    }

    private void StartTween()
    {
        // Records the current height as the target, then drops the girl 20 units and makes her
        // transparent, so Update can move her back up while fading her in.
        Vector3 girl = m_monthCardGirl.transform.localPosition;
        m_girlTargetY = girl.y;
        girl.y -= 20;
        m_monthCardGirl.transform.localPosition = girl;

        m_monthCardGirl.color = new Color(1, 1, 1, 0);

        m_tweenFlag = true;
    }

    private void Update()
    {
        if (m_tweenFlag)
        {
            // At 40 units per second, the 20-unit drop is made up after 0.5 s, and the Min clamp
            // then holds her at the target. Alpha rises 1.25 per second and reaches 1 at
            // TWEEN_TIME (0.8 s). The frame that lowers the flag still applies its step.
            m_tweenInterval += Time.deltaTime;
            if (m_tweenInterval >= TWEEN_TIME)
            {
                m_tweenFlag = false;
            }

            Vector3 girl = m_monthCardGirl.transform.localPosition; 
            girl.y += Time.deltaTime * 40.0f;
            girl.y = Mathf.Min(m_girlTargetY, girl.y);
            m_monthCardGirl.transform.localPosition = girl;

            Color alpha = m_monthCardGirl.color;
            alpha.a += Time.deltaTime * 1.25f;
            alpha.a = Mathf.Min(1, alpha.a);
            m_monthCardGirl.color = new Color(1, 1, 1, alpha.a);
        }
    }

    private void BuyUnlockOneHandler(GameObject go)
    {
        // Only a failed purchase is handled here, with a tip modal. A successful result does
        // nothing in this view, which stays open.
        CommodityManager.Instance.BuyUrgentCommodity(86010005, delegate(bool isOk)
        {
            if (isOk == false)
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("unlock_cup_fail"));
            }
        });
    }

    private void BuyUnlockAllHandler(GameObject go)
    {
        CommodityManager.Instance.BuyUrgentCommodity(86010006, delegate(bool isOk)
        {
            if (isOk == false)
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("unlock_cup_fail"));
            }
        });
    }

    private void CloseHandler(GameObject go)
    {
        HideModal();
    }

    private void ShowModal()
    {
        // Starting at normalizedTime 1 with speed -1 plays the gather-up clip in reverse, which
        // opens the panel.
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
    }

    private void HideModal()
    {
        // Rewinding and then playing at speed 1 runs the clip from its start, the reverse of
        // ShowModal.
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);

        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        // Polls once per frame until the clip stops, so the object is destroyed only after the
        // closing animation has finished.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        Destroy(this.gameObject);
    }
}
