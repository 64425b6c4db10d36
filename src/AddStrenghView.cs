/*
 * Runs a modal offer to refill strength. Init picks one strength commodity: real money when
 * payments are possible and the money-buy switch reads OFF, diamonds otherwise. It then fills in
 * the price, icon and message, and decides whether the video or VIP button shows. Start wires the
 * four buttons and plays the opening clip. The first click removes every handler, records the
 * choice in two flags and plays the clip backwards. A coroutine waits for that to end, starts the
 * purchase or the video or neither, and destroys the root object; the close callback runs once the
 * purchase or video reports back, or at once if neither was chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Branevia.HorizonChase;
using Branevia.DoctorAudio;

public class AddStrenghView : MonoBehaviour
{
    [SerializeField]
    private Color m_color_black = Color.black;

    [SerializeField]
    private GameObject m_root;

    [SerializeField]
    private Text m_text_account;

    [SerializeField]
    private Image m_image_paytype;
    [SerializeField]
    private Animation m_animation;


    [SerializeField]
    private GameObject m_button_yes;
    [SerializeField]
    private GameObject m_button_no;
    [SerializeField]
    private GameObject m_button_vedio;

    [SerializeField]
    private Text m_content;

    [SerializeField]
    private GameObject m_buttonVip;


    private Action m_callback;
    private Action m_closeCallback;
    private bool m_isShowPanel;

    /// <summary>
    /// Set only in Init and read by the click handlers and HideModalCR, so Init must run before any
    /// button is pressed.
    /// </summary>
    private CommodityConfig m_config;

    /// <summary>
    /// Choice flags read by HideModalCR after the closing animation; yes is checked before video,
    /// and with neither set only the close callback runs.
    /// </summary>
    private bool m_yes_Click;
    private bool m_vedio_Click;

    private bool m_fromMap;

    /// <summary>
    /// One clip serves for opening and closing; HideModal plays it reversed.
    /// </summary>
    private const string MODAL_ANIM = "panel_in_2";

    private void Awake()
    {
       
    }

    // Use this for initialization
    private void Start()
    {
        AddTrigger();
        ShowModal();
    }

    /// <summary>
    /// Removing every handler on the first click keeps a second click during the closing animation
    /// from changing the flags or starting another coroutine.
    /// </summary>
    private void ClearTriggers()
    {
        UIEventListener.Get(this.m_button_yes.gameObject).onClick -= OnYesClick;
        UIEventListener.Get(this.m_button_no.gameObject).onClick -= OnNoClick;
        UIEventListener.Get(this.m_button_vedio).onClick -= OnVedioClick;
        UIEventListener.Get(this.m_buttonVip).onClick -= OnVipClick;
    }

    /// <summary>
    /// Called once from Start; each += here is matched by a -= in ClearTriggers.
    /// </summary>
    private void AddTrigger()
    {
        UIEventListener.Get(this.m_button_yes.gameObject).onClick += OnYesClick;
        UIEventListener.Get(this.m_button_no.gameObject).onClick += OnNoClick;
        UIEventListener.Get(this.m_button_vedio).onClick += OnVedioClick;
        UIEventListener.Get(this.m_buttonVip).onClick += OnVipClick;
    }


    /// <summary>
    /// callback runs only after a successful purchase, closeCallback after any outcome, isShowPanel
    /// decides whether a video reward panel opens, and fromMap adds one extra log event to a
    /// successful diamond purchase.
    /// </summary>
    public void Init(Action callback, bool fromMap = false, Action closeCallback = null, bool isShowPanel = false)
    {
        this.m_callback = callback;
        this.m_closeCallback = closeCallback;
        this.m_isShowPanel = isShowPanel;
        this.m_fromMap = fromMap;


        List<CommodityConfig> configs = CommodityManager.Instance.GetCommoditys(CommodityType.Strength);

        // Real money is used only when the store can take payments and the switch, which counts as
        // OFF when unset, is OFF; any other switch value falls through to diamonds.
        if (CommodityManager.Instance.CanPayment && HSwitchManager.GetOrDefault("switch_show_money_buy_strength", (int)HSwitchManager.Switch.OFF) == (int)HSwitchManager.Switch.OFF)
        {
            m_config = configs.Find(delegate (CommodityConfig config) {
                return config.Paytype == (int)PayType.RMB;
            });
            m_image_paytype.sprite = CurrencyManager.Instance.GetSpriteByPayType(m_config.Paytype);
            m_image_paytype.color = Color.white;
        }
        else
        {
            m_config = configs.Find(delegate (CommodityConfig config) {
                return config.Paytype == (int)PayType.Diamond;
            });
            m_image_paytype.sprite = CurrencyManager.Instance.GetSpriteByPayType(m_config.Paytype);
            // Diamond offers get a black-tinted icon and log an exposure event; real-money offers
            // keep a white icon and log nothing.
            m_image_paytype.color = m_color_black;
            HSDKManager.DlogCustomEventFlow("exposure", "紧急购买界面", m_config.Name, m_config.Price.ToString());
        }

        m_text_account.text = CurrencyManager.Instance.GetAccountByPayType(m_config.Paytype, m_config.Price);

        this.m_content.text = TextLocalization.Localize("whether_to_buy_strength");
        // With a video available only the video button is turned on; the VIP button and its alert
        // line are added only when no video can be shown, the platform is Net and IsVip is zero or
        // less.
        if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.AddStrength))
        {
            this.m_button_vedio.SetActive(true);
        }
        else
        {
            this.m_button_vedio.SetActive(false);
            if (CommodityManager.Instance.Platform == PlatformType.Net
                && (int)UserProfilePersistence.Instance.UserProfile.IsVip <= 0)
            {
                this.m_buttonVip.SetActive(true);
                this.m_content.text = TextLocalization.Localize("whether_to_buy_strength") + "\n" + TextLocalization.Localize("strength_vip_alert");
            }
        }
    }

    private void OnYesClick(GameObject go)
    {
        if (m_config.Paytype == (int)PayType.Diamond)
        {
            HSDKManager.DlogCustomEventFlow("clickBuy", "紧急购买界面", m_config.Name, m_config.Price.ToString());
        }
        ClearTriggers();
        this.m_yes_Click = true;
        HideModal();
    }

    private void OnNoClick(GameObject go)
    {
        ClearTriggers();
        // Both flags are cleared so HideModalCR takes its last branch and only runs the close
        // callback.
        this.m_yes_Click = false;
        this.m_vedio_Click = false;
        HideModal();
    }

    private void OnVedioClick(GameObject go)
    {
        ClearTriggers();
        this.m_vedio_Click = true;
        HideModal();
    }

    /// <summary>
    /// The VIP button removes the handlers and sets neither flag, so the close runs only the close
    /// callback.
    /// </summary>
    private void OnVipClick(GameObject go)
    {
        ClearTriggers();
        HideModal();
        HUIManager.Instance.ShowVipPopupView();
    }

    private void ShowModal()
    {
        // Resetting speed to 1 undoes the -1 set by HideModal, so the clip plays forwards from its
        // start.
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);

        DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    private void HideModal()
    {
        // Jumping to the clip's end and setting speed -1 plays the opening animation in reverse as
        // the closing one.
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);

        StartCoroutine(HideModalCR());
    }

    private System.Collections.IEnumerator HideModalCR()
    {
        // Polls once per frame until the reversed clip stops.
        while (true == m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        if (true == this.m_yes_Click)
        {
            // m_callback runs only on a successful purchase; success and cancel events are logged
            // only for diamond offers, and the close callback runs either way.
            CommodityManager.Instance.BuyUrgentCommodity(this.m_config.CommodityID, delegate (bool isOk) {
                if (true == isOk)
                {
                    if (m_config.Paytype == (int)PayType.Diamond)
                    {
                        HSDKManager.DlogCustomEventFlow("succeedBuy", "紧急购买界面", m_config.Name, m_config.Price.ToString());
                        if (m_fromMap)
                        {
                            HSDKManager.DlogCustomEventFlow("main_strength_buy_success", string.Empty, string.Empty, string.Empty);
                        }
                    }
                    this.m_callback.SafeCall();
                }
                else
                {
                    if (m_config.Paytype == (int)PayType.Diamond)
                    {
                        HSDKManager.DlogCustomEventFlow("cancelBuy", "紧急购买界面", m_config.Name, m_config.Price.ToString());
                    }
                }
                this.m_closeCallback.SafeCall();
            }, true);
        }
        else if(true == this.m_vedio_Click)
        {
            // On success the commodity's Amount is added as strength and, only if isShowPanel was
            // true, shown in a reward panel; the reward argument is not read.
            AdvertisementManager.instance.WatchVideo(VideoIdentifier.AddStrength, delegate(bool suceess, FreeGiftResource reward)
            {
                if(true == suceess)
                {
                    CurrencyManager.Instance.AddStrength(m_config.Amount);
                    FreeGiftResource item = new FreeGiftResource();
                    item.power = m_config.Amount;
                    if(true == this.m_isShowPanel)
                    {
                        HUIManager.Instance.ShowItemRewardsPanel(item, null);
                    }
                }
                this.m_closeCallback.SafeCall();
            });
            
        }
        else
        {
            this.m_closeCallback.SafeCall();
        }
        // Reached right after the purchase or video request is made, without waiting for its
        // result.
        DestroyView();
    }

    private void DestroyView()
    {
        GameObject.Destroy(m_root);
    }
}
