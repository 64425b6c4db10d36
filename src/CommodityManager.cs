/*
 * Loads the game's commodity and redeem tables once at startup and turns purchase requests into
 * currency deductions or SDK payments, then grants the goods, logs them and reports back through
 * callbacks. Lookup methods filter the loaded CommodityConfig array by type, pay type, platform
 * bit mask and a channel switch, and GetSuitableCommodity picks the smallest top-up pack that
 * covers a shortfall. A purchase runs from BuyUrgentCommodity or BuyShopCommodity into
 * BuyCommodity. From there it goes either straight to DoBuy or through SelectChannelPay, the SDK
 * and OnPayCallback to DoBuy, which calls AddItemCount, DealWithSpecialCommodity, saving, logging
 * and the reward panel. Channel pay configs arrive separately from SendGetChannelPayConfig and
 * stay null until that request succeeds.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Reached through Instance; its state is the three config arrays, CanPayment and Platform, all
/// filled once at construction except the channel pay configs, which come from the server later.
/// </summary>
public class CommodityManager {
    /// <summary>
    /// The static initializer runs the constructor while m_instance is still null, so this first
    /// object passes the guard and loads everything; the field is assigned only after the
    /// constructor returns.
    /// </summary>
    private static CommodityManager m_instance = new CommodityManager();

    public CommodityManager() {
        // Any later new CommodityManager() sees the existing instance, logs and returns before
        // Platform and Init run, so such an object holds no configs; callers go through Instance
        // instead.
        if (m_instance != null) {
            HDebug.LogError("Please Call instance to get CommodityConfig");
            return;
        }
        // Platform must be set before use because the lookup filters and BuyCommodity read it;
        // GetPlatformType yields only Operator or Net.
        Platform = GetPlatformType();
        Init();
    }

    #region 单例及初始配置

    public static CommodityManager Instance {
        get {
            return m_instance;
        }
    }

    /// <summary>
    /// Loaded once in Init and never null afterwards, because a failed load is replaced by an empty
    /// array, so lookups simply find nothing.
    /// </summary>
    private CommodityConfig[] m_configs;

    /// <summary>
    /// Rows are keyed by RedeemID; several rows may share one id, and GetRedeems(int) merges them
    /// into one reward.
    /// </summary>
    private RedeemConfig[] m_redeemConfigs;

    /// <summary>
    /// Filled only by a successful SendGetChannelPayConfig reply; null until then, which
    /// HasGetChannelPayType and GetAvailableChannelPayConfig check before reading it.
    /// </summary>
    private ChannelPayConfig[] m_channelPayConfigs;

    /// <summary>
    /// Gates real-money purchases: Money-paid commodities pass CheckCommodity only when this is
    /// true, and money-paid packs are suggested as a fallback only then.
    /// </summary>
    public bool CanPayment;

    /// <summary>
    /// Fixed commodity ids compared exactly with CommodityID by the switch check,
    /// DealWithSpecialCommodity and AddItemCount below.
    /// </summary>
    public const int COMMODITY_VIP_ID = 89010008;
    public const int COMMODITY_MONTH_CARD_ID = 93011001;
    public const int COMMODITY_SUBSCRIPTION_ID = 93011003;
    public const int COMMODITY_CAR_UNIT_PACKAGE_ID = 89010021;
    public const int COMMODITY_COIN_PACKAGE_ID = 89010010;
    public const int COMMODITY_DIAMOND_PACKAGE_ID = 89010011;
    public const int COMMODITY_RELIVE_PACKAGE_ID = 89010012;
    public const int COMMODITY_GOLD_MEMBER_ID = 86010001;
    public const int COMMODITY_PLATINUM_MEMBER_ID = 86010002;
    public const int COMMODITY_DIAMOND_MEMBER_ID = 86010003;
    public const int COMODITY_CAR_MAX_UPGRADE_ID = 86010004;
    public const int COMMODITY_UNLOCK_CUP_ONE_ID = 86010005;
    public const int COMMODITY_UNLOCK_CUP_ALL_ID = 86010006;
    public const int COMMODITY_DIAMOND_TO_COIN_20 = 92020017;
    public const int COMMODITY_DIAMOND_TO_COIN_1280 = 92020032;
    public const int COMMODITY_RMB_TO_COIN_2 = 92020018;
    public const int COMMODITY_RMB_TO_COIN_128 = 92020025;
    public const int COMMODITY_RMB_TO_DIAMOND_2 = 92030009;
    public const int COMMODITY_RMB_TO_DIAMOND_128 = 92030016;
    public const int COMMODITY_NITRO_IN_GAME_ID   = 93010007;
    public const int COMMODITY_WORTH_PACKAGE_ID = 89020001;
    /// <summary>
    /// Upper price limit for the short-term loan method in CheckShortTermLoanCommodity: a price of
    /// 45 is rejected, while 30 itself still passes because the test is strictly greater than.
    /// </summary>
    private const int SHORTTERMLOAN_TOP_PRICE = 30;

    /// <summary>
    /// Pay-type codes written into the DLog calls in DoBuy, chosen there from the commodity's
    /// Paytype.
    /// </summary>
    private const int DLOG_PAYTYPE_RMB = 0;
    private const int DLOG_PAYTYPE_DIAMOND = 1;
    private const int DLOG_PAYTYPE_GOLD_COIN = 2;
    private const int DLOG_ITEM_CHANGE_BUY = 1;
    private const int DLOG_MONEY_CHANGE_SHOP_BUY = 11;
    /// <summary>
    /// Commodities with this Place still go through payment and logging, but AddItemCount returns
    /// before granting anything for them.
    /// </summary>
    private const int PLACE_ID_NO_ADD_ITEM = 93;

    public PlatformType Platform { get; private set; }

    /// <summary>
    /// Both loads fall back to empty arrays so no later loop needs a null check. CanPayment is true
    /// only when the Can_Payment switch value is above zero; a missing switch gives 0 and disables
    /// money payment.
    /// </summary>
    private void Init() {
        m_configs = Resourcer.LoadConfig<CommodityConfig>("Data/CommodityConfig");
        if (m_configs == null)
            m_configs = new CommodityConfig[0];
        m_redeemConfigs = Resourcer.LoadConfig<RedeemConfig>("Data/RedeemConfig");
        if (m_redeemConfigs == null)
            m_redeemConfigs = new RedeemConfig[0];
        CanPayment = HSwitchManager.GetOrDefault("Can_Payment", 0) > 0 ? true : false;
    }

    /// <summary>
    /// Net and Operator builds use Icon; any other platform value uses Icon_IOS. The commodity is
    /// dereferenced directly, so it must not be null.
    /// </summary>
    public string GetCommodityIcon(CommodityConfig commodity) {
        if (Platform == PlatformType.Net || Platform == PlatformType.Operator) {
            return commodity.Icon;
        }
        else {
            return commodity.Icon_IOS;
        }
    }

    /// <summary>
    /// Linear scan returning the first row with the id, so with duplicate ids the earliest row
    /// wins. A miss is logged at normal level and returns null, which each caller here either
    /// checks or hands to BuyCommodity's null guard.
    /// </summary>
    public CommodityConfig GetCommodity(int id) {
        for (int i = 0; i < m_configs.Length; i++) {
            if (m_configs[i].CommodityID == id)
                return m_configs[i];
        }
        HDebug.Log(string.Format("CommodityConfig can not found id : {0}", id));
        return null;
    }

    // 临时应对方案 非号码认证渠道 关闭2 128档 ， 号码认证开关打开情况下、 渠道为联动的手机平台 打开2 128档
    private bool _CheckCommoditySwitch(CommodityConfig config)
    {
        // Only the Net platform is filtered; Operator builds get every commodity. The platform is
        // read afresh through GetPlatformType rather than from the Platform property.
        if(GetPlatformType() != PlatformType.Net)
        {
            return true;
        }
        // The six listed coin and diamond packs are shown only while the Buy_2_128 channel switch
        // is open; any other id passes unconditionally.
        switch(config.CommodityID)
        {
            case COMMODITY_DIAMOND_TO_COIN_20:
            case COMMODITY_RMB_TO_COIN_2:
            case COMMODITY_RMB_TO_COIN_128:
            case COMMODITY_DIAMOND_TO_COIN_1280:
            case COMMODITY_RMB_TO_DIAMOND_2:
            case COMMODITY_RMB_TO_DIAMOND_128:
                {
                    return ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Buy_2_128);
                }
        }
        return true;
    }

    /// <summary>
    /// Keeps coin packs paid with payType that match select_platform and pass the switch check, in
    /// table order. GetSuitableCommodity uses the Diamond and Money variants of this list to find
    /// coin top-ups.
    /// </summary>
    public System.Collections.Generic.List<CommodityConfig> GetCoinCommoditys(CommodityPayType payType, PlatformType select_platform) {
        System.Collections.Generic.List<CommodityConfig> tempList = new System.Collections.Generic.List<CommodityConfig>();
        for (int i = 0; i < m_configs.Length; i++) {
            if (m_configs[i].Type == (int)CommodityType.Coin &&
                m_configs[i].Paytype == (int)payType &&
                CheckCommodityPlatform(m_configs[i].Platform, select_platform) && _CheckCommoditySwitch(m_configs[i])) {
                tempList.Add(m_configs[i]);
            }
        }
        return tempList;
    }

    /// <summary>
    /// Same filter against the current Platform.
    /// </summary>
    public System.Collections.Generic.List<CommodityConfig> GetCoinCommoditys(CommodityPayType payType) {
        return GetCoinCommoditys(payType, Platform);
    }

    /// <summary>
    /// Unlike the coin variant, no pay type is checked, so every diamond pack for the platform is
    /// returned however it is paid.
    /// </summary>
    public System.Collections.Generic.List<CommodityConfig> GetDiamondCommoditys(PlatformType select_platform) {
        System.Collections.Generic.List<CommodityConfig> tempList = new System.Collections.Generic.List<CommodityConfig>();
        for (int i = 0; i < m_configs.Length; i++) {
            if (m_configs[i].Type == (int)CommodityType.Diamond &&
                CheckCommodityPlatform(m_configs[i].Platform, select_platform) && _CheckCommoditySwitch(m_configs[i])) {
                tempList.Add(m_configs[i]);
            }
        }
        return tempList;
    }

    /// <summary>
    /// For ShortTermLoan only packs whose Amount is exactly 70, 150, 400 or 820 remain, in table
    /// order; packs of 60, 150 and 820 diamonds give 150 and 820. Every other type gets the full
    /// diamond list for the current Platform.
    /// </summary>
    public System.Collections.Generic.List<CommodityConfig> GetChannelPayDiamondCommoditys(ChannelPayType type) {
        System.Collections.Generic.List<CommodityConfig> tempList = GetDiamondCommoditys();
        if (type == ChannelPayType.ShortTermLoan) {
            System.Collections.Generic.List<CommodityConfig> shortTermList = new System.Collections.Generic.List<CommodityConfig>();
            for (int i = 0; i < tempList.Count; i++) {
                int amount = tempList[i].Amount;
                if (amount == 70 || amount == 150 || amount == 400 || amount == 820) {
                    shortTermList.Add(tempList[i]);
                }
            }
            return shortTermList;
        }
        return tempList;
    }

    public System.Collections.Generic.List<CommodityConfig> GetDiamondCommoditys() {
        return GetDiamondCommoditys(Platform);
    }

    /// <summary>
    /// Item commodities whose Place is 91, filtered by the current Platform only; the Buy_2_128
    /// switch check is not applied here.
    /// </summary>
    public System.Collections.Generic.List<CommodityConfig> GetRaceShopItemCommoditys() {
        System.Collections.Generic.List<CommodityConfig> tempList = new System.Collections.Generic.List<CommodityConfig>();
        for (int i = 0; i < m_configs.Length; i++) {
            if (m_configs[i].Place == 91 && m_configs[i].Type == (int)CommodityType.Item &&
                CheckCommodityPlatform(m_configs[i].Platform)) {
                tempList.Add(m_configs[i]);
            }
        }
        return tempList;
    }

    /// <summary>
    /// All commodities of the given type for the current Platform, without the Buy_2_128 switch
    /// filter.
    /// </summary>
    public System.Collections.Generic.List<CommodityConfig> GetCommoditys(CommodityType type) {
        System.Collections.Generic.List<CommodityConfig> tempList = new System.Collections.Generic.List<CommodityConfig>();
        for (int i = 0; i < m_configs.Length; i++) {
                bool isValidCommodity = m_configs[i].Type == (int)type && CheckCommodityPlatform(m_configs[i].Platform);
                if (isValidCommodity) {
                    tempList.Add(m_configs[i]);
                }

        }
        return tempList;
    }

    /// <summary>
    /// The channel switch must be exactly 1 to give Operator; any other value, including the
    /// default 0, gives Net.
    /// </summary>
    private PlatformType GetPlatformType () {
        PlatformType type;
        if (HChannelSwitchManager.Channel_GetOrDefault("channel_is_operator", 0) == 1) {
            type = PlatformType.Operator;
        }
        else {
            type = PlatformType.Net;
        }
        return type;
    }

    /// <summary>
    /// A mask of 0 means every platform. Otherwise the row passes when its mask shares at least one
    /// bit with the selected platform's enum value, so one row can list several platforms by OR-ing
    /// their values; if a platform's value were 2, masks 2, 3 and 6 would all match it.
    /// </summary>
    private bool CheckCommodityPlatform(int p_platform, PlatformType select_platform) {
        if (p_platform == 0) {
            return true;
        } else if ((p_platform & (int)select_platform) > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same bit test against the current Platform.
    /// </summary>
    private bool CheckCommodityPlatform(int p_platform) {
        if (p_platform == 0) {
            return true;
        } else if ((p_platform & (int)Platform) > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Id-based check for a single unit; an unknown id is logged as an error and counts as not
    /// affordable.
    /// </summary>
    public bool CheckCommodity(int id) {
        CommodityConfig commodity = GetCommodity(id);
        if (commodity == null) {
            HDebug.LogError(string.Format("BuyItem  CommodityConfig  has not found id: {0}", id));
            return false;
        }
        return CheckCommodity(commodity, 1);
    }
    /// <summary>
    /// Coin and diamond checks compare the total Price × commodityCount with the balance, so a
    /// price of 50 bought 3 times asks for 150. Money depends only on CanPayment, and a None pay
    /// type is never affordable.
    /// </summary>
    public bool CheckCommodity(CommodityConfig commodity, int commodityCount = 1) {
        if (commodity == null)
            return false;
        switch (GetPayType(commodity.Paytype)) {
            case CommodityPayType.Coin:
                return CurrencyManager.Instance.CheckCoin(commodity.Price * commodityCount);
            case CommodityPayType.Diamond:
                return CurrencyManager.Instance.CheckDiamond(commodity.Price * commodityCount);
            case CommodityPayType.Money:
                return CanPayment;
            default:
                return false;
        }

    }

    // 从物品列表里找到合适的物品 (刚好买得起 或 大于所需数量且最接近)
    private CommodityConfig GetSuitableCommodity(double number, System.Collections.Generic.List<CommodityConfig> list) {
        int tempCommodityAmount = int.MaxValue;
        CommodityConfig commodity = null;
        for (int i = 0; i < list.Count; i++) {
            if (list[i].Amount >= number && list[i].Amount < tempCommodityAmount) {
                commodity = list[i];
                tempCommodityAmount = commodity.Amount;
            }
        }
        return commodity;
    }

    /// <summary>
    /// Smallest sufficient coin pack bought with diamonds; its price is not compared with the
    /// diamond balance here, unlike the Coin case of GetSuitableCommodity.
    /// </summary>
    public CommodityConfig GetSuitableDiamondCommodityForCoin(double number) {
        return GetSuitableCommodity(number, GetCoinCommoditys(CommodityPayType.Diamond));
    }

    /// <summary>
    /// Converts the stored code through GetPayType; unknown codes become None and yield null.
    /// </summary>
    public CommodityConfig GetSuitableCommodity(double number, int payType) {
        return GetSuitableCommodity(number, GetPayType(payType));
    }
    /// 查看能否买可以够用的物品 如果需要的payType不足 则考虑下一优先级的payType的物品 Coin -> Diamond -> Money
    public CommodityConfig GetSuitableCommodity(double number, CommodityPayType payType) {
        CommodityConfig suitableCommodity = null;
        switch (payType) {
            case CommodityPayType.Coin:
                // A coin shortfall is first covered by a coin pack bought with diamonds, kept only
                // if its Price fits the current diamond balance; a 120-diamond pack with 100
                // diamonds held is dropped.
                suitableCommodity = GetSuitableCommodity(number, GetCoinCommoditys(CommodityPayType.Diamond));
                if (suitableCommodity != null && suitableCommodity.Price > CurrencyManager.Instance.GetDiamond()) {
                    suitableCommodity = null;
                }
                // Falls back to a money-paid coin pack only when payment is enabled; the result
                // may still be null.
                if (suitableCommodity == null && CanPayment) {
                    suitableCommodity = GetSuitableCommodity(number, GetCoinCommoditys(CommodityPayType.Money));
                }
                break;
            case CommodityPayType.Diamond:
                // Diamond packs are suggested only when money payment is enabled.
                if (CanPayment) {
                    suitableCommodity = GetSuitableCommodity(number, GetDiamondCommoditys());
                }
                break;
            // Money and None shortfalls get no suggestion.
            default:
                break;
        }
        return suitableCommodity;
    }

    //购买钻石物品
    public void BuyCommodity(int id, bool isShowPanel, bool isSave, Action<bool> callback = null, int commodityCount = 1, bool isSHowSelectMethod = true, int mehtodId = -1) {
        // An unknown id is logged but still forwarded; the overload below then reports false to
        // the callback.
        CommodityConfig commodity = GetCommodity(id);
        if (commodity == null) {
            HDebug.LogError(string.Format("BuyItem  CommodityConfig  has not found id: {0}", id));
        }
        BuyCommodity(commodity, isShowPanel, isSave, callback, commodityCount, isSHowSelectMethod, mehtodId);
    }

    /// <summary>
    /// Buys one unit from the shop with a preselected method. Affordability is checked first; when
    /// it fails the not-enough dialog is shown and the callback gets false once that dialog closes.
    /// </summary>
    public void BuyShopCommodity(int id, int mehtodId, Action<bool> callback) {
        CommodityConfig commodity = GetCommodity(id);
        if (commodity == null) {
            HDebug.LogError(string.Format("BuyItem  CommodityConfig  has not found id: {0}", id));
            callback.SafeCall(false);
            return;
        }
        if (CheckCommodity(commodity, 1)) {

            // Passes isSHowSelectMethod as false so the given mehtodId is used directly for money
            // purchases.
            BuyCommodity(id, true, true, callback, 1, false, mehtodId);
        }
        else {
            ShowNotEnoughReourcePanel(CommodityPayResult.Fail, GetPayType(commodity.Paytype), callback);
        }
    }


    /// 紧急购买物品   没有足够数量则弹出购买提示框 购买成功则不弹tips 
    /// id: 物品id
    /// callback: 回调函数 返回是否购买
    public void BuyUrgentCommodity(int id, Action<bool> callback, bool isShowTips = true, int commodityCount = 1) {
        // An unknown id reports false at once instead of showing any dialog.
        CommodityConfig commodity = GetCommodity(id);
        if (commodity == null) {
            HDebug.LogError(string.Format("BuyItem  CommodityConfig  has not found id: {0}", id));
            callback.SafeCall(false);
            return;
        }
        // When the balance covers the total, or money payment is allowed, the item is bought
        // directly.
        if (CheckCommodity(commodity, commodityCount)) {
            BuyCommodity(id, isShowTips, true, callback, commodityCount, true, -1);
        }
        else {
            // needNumber is the shortfall: 3 units at 200 coins with 450 coins held gives 600 −
            // 450 = 150. Any pay type other than Coin is measured against the diamond balance.
            double needNumber;
            CommodityPayType payType = GetPayType(commodity.Paytype);
            double price = commodity.Price * commodityCount;
            if (payType == CommodityPayType.Coin) {
                needNumber = price - CurrencyManager.Instance.GetCoin();
            }
            else {
                needNumber = price - CurrencyManager.Instance.GetDiamond();
            }

            // The suggested top-up is computed before any dialog opens and is captured by the
            // callbacks below, so it does not change while the dialogs are shown.
            CommodityConfig suitableCommodity = GetSuitableCommodity(needNumber, payType);

            // Records whether the activity offer for this currency is enabled; that decides which
            // panel follows when the offer is not bought.
            bool hasShowAcitivity = false;
            if (payType == CommodityPayType.Coin && ActivityManager.instance.CheckNotEnoughCoinPackageEnable()) {
                hasShowAcitivity = true;
            }
            else if (payType == CommodityPayType.Diamond && ActivityManager.instance.CheckNotEnoughDiamondPackageEnable()) {
                hasShowAcitivity = true;
            }

            // The activity package offer comes first; only when it reports no purchase does the
            // flow fall to the combined view, the urgent top-up panel or the failure dialog. A
            // successful package purchase ends the flow with true without buying the original
            // item.
            ActivityManager.instance.ShowNotEnoughPackage(payType, (bool buySuccess) => {
                if (!buySuccess) {
                    if (hasShowAcitivity) {
                        // With the activity enabled, PackageAndCommodityView receives the
                        // shortfall, the suggestion (which may be null) and the original callback,
                        // and takes over reporting.
                        PackageAndCommodityView commodityView = HUIManager.Instance.ShowPanel<PackageAndCommodityView>("PackageAndCommodity", true);
                        if (commodityView != null) {
                            commodityView.SetData(needNumber, suitableCommodity, callback);
                        }
                    }
                    else if (suitableCommodity != null) {
                        //弹紧急购买框
                        HUIManager.Instance.ShowUrgentCommodityPanel(needNumber, suitableCommodity, (bool flag) => {
                            // flag is the user's answer in the urgent panel; declining reports
                            // false.
                            if (flag) {
                                //立即购买物品
                                BuyCommodity(suitableCommodity.CommodityID, false, false, (bool isSuccess) => {
                                    if (isSuccess) {
                                        //扣物品的钱
                                        BuyCommodity(id, isShowTips, true, callback, commodityCount);
                                    }
                                    else {
                                        callback.SafeCall(false);
                                    }
                                });
                            }
                            else {
                                callback.SafeCall(false);
                            }
                        });
                    }
                    else {
                        //没钻石和人民币 提示 操作失败
                        ShowNotEnoughReourcePanel(CommodityPayResult.Fail, GetPayType(commodity.Paytype), callback);
                    }
                }
                else {
                    callback.SafeCall(true);
                }
            });
        }
    }

    /// <summary>
    /// Urgent flow without the activity offer: it buys only the suggested top-up, saving it, and
    /// passes on that purchase's result; no original item is bought here. Without a suggestion a
    /// localized modal reports false when closed.
    /// </summary>
    public void NotEnoughCurrency(double needNunber, CommodityConfig suitableCommodity, bool isShowTips, Action<bool> callback) {
        if (suitableCommodity != null) {
            //弹紧急购买框
            HUIManager.Instance.ShowUrgentCommodityPanel(needNunber, suitableCommodity, (bool flag) => {
                if (flag) {
                    //立即购买物品
                    BuyCommodity(suitableCommodity.CommodityID, isShowTips, true, (bool isSuccess) => callback.SafeCall(isSuccess));
                }
                else {
                    callback.SafeCall(false);
                }
            });
        }
        else {  //没钻石和人民币 提示 操作失败
            ModalManager.AddModal(TextLocalization.Localize("not_enough_resource_title"), TextLocalization.Localize("not_enough_resource_content"), () => {
                callback.SafeCall(false);
            }, 1);
        }

    }

    /// <summary>
    /// The message comes from the pay type, but a Cancel result replaces it with the cancel text.
    /// The callback receives false when the modal's close action runs, so failure paths that end
    /// here report false.
    /// </summary>
    public void ShowNotEnoughReourcePanel(CommodityPayResult payResult, CommodityPayType paytype, Action<bool> callback) {
        string content = string.Empty;
        switch (paytype) {
            case CommodityPayType.Coin:
                content = TextLocalization.Localize("not_enough_coin");
                break;
            case CommodityPayType.Diamond:
                content = TextLocalization.Localize("not_enough_diamond");
                break;
            default:
                content = TextLocalization.Localize("buy_fail");
                break;
        }
        if (payResult == CommodityPayResult.Cancel) {
            content = TextLocalization.Localize("buy_cancel");
        }
        string title = TextLocalization.Localize("tips");
        ModalManager.AddModal(title, content, () => {
            callback.SafeCall(false);
        }, 1);
    }

    /// 购买物品 请用id的方式代替
    /// commodity: 购买物品配置文件
    /// isShowPanel: 是否显示购买成功提示 货币购入一定不显示 非紧急道具购入不显示
    public void BuyCommodity(CommodityConfig commodity, bool isShowPanel, bool isSave, Action<bool> callback = null, int commodityCount = 1, bool isSHowSelectMethod = true, int methodId = -1) {
        // A null commodity reports false at once, which covers the unknown-id path of the int
        // overload.
        if (commodity == null) {
            callback.SafeCall(false);
            return;
        }
        // Total cost is Price × commodityCount; it is cast to int and negated for
        // AddCoin/AddDiamond, whose false argument leaves saving to DoBuy's isSave.
        double price = commodity.Price * commodityCount;
        switch (GetPayType(commodity.Paytype)) {
            case CommodityPayType.Coin:
                // Deducts first, then DoBuy grants the goods and reports success.
                if (CurrencyManager.Instance.CheckCoin(price)) {
                    CurrencyManager.Instance.AddCoin((int)price * -1, false);
                    DoBuy(CommodityPayResult.Suceess, commodity, isShowPanel, isSave, callback, commodityCount);
                }
                break;
            case CommodityPayType.Diamond:
                if (CurrencyManager.Instance.CheckDiamond(price)) {
                    CurrencyManager.Instance.AddDiamond((int)price * -1, false);
                    DoBuy(CommodityPayResult.Suceess, commodity, isShowPanel, isSave, callback, commodityCount);
                }
                break;
            case CommodityPayType.Money:
                // Without CanPayment the purchase goes to DoBuy as Fail, which shows the failure
                // modal.
                if (CanPayment) {
                    // IOS and Operator platforms clear any preselected method, so SelectChannelPay
                    // takes the plain SDK Pay path.
                    if (Platform == PlatformType.IOS || Platform == PlatformType.Operator) {
                        isSHowSelectMethod = false;
                        methodId = -1;
                    }
                    isSHowSelectMethod = false;
                    if (isSHowSelectMethod) {
                        ChannelPayConfig channelPayConfig = Instance.GetAvailableChannelPayConfig((int)commodity.CommodityID);
                        if (channelPayConfig != null && channelPayConfig.IsAvailable()) {
                            SelectChannelPayView selectChannelPayView = HUIManager.Instance.ShowPanel<SelectChannelPayView>("SelectChannelPay", true);
                            if (selectChannelPayView != null) {
                                selectChannelPayView.Init(channelPayConfig, commodity, isShowPanel, isSave, callback, commodityCount);
                            }
                        }
                        else {
                            SelectChannelPay(commodity, isShowPanel, isSave, callback, commodityCount);
                        }
                    }
                    else {
                        // Money purchases continue with the given methodId; -1 means no method was
                        // chosen.
                        SelectChannelPay(commodity, isShowPanel, isSave, callback, commodityCount, methodId);
                    }
                }
                else {
                    DoBuy(CommodityPayResult.Fail, commodity, isShowPanel, isSave, callback, commodityCount);
                }
                break;
            // A None pay type reports failure through the modal.
            default:
                DoBuy(CommodityPayResult.Fail, commodity, isShowPanel, isSave, callback, commodityCount);
                break;
        }
    }

    /// <summary>
    /// Starts the SDK's plain Pay with the commodity id as a string; the result dictionary comes
    /// back through OnPayCallback with all purchase arguments captured.
    /// </summary>
    private void _CheckTelecomConfirm(CommodityConfig commodity, bool isShowPanel, bool isSave, Action<bool> callback, int commodityCount, int methodId) {
        HSDKManager.Pay(new BFCallback((data) => {
            OnPayCallback(data, commodity, isShowPanel, isSave, callback, commodityCount, methodId);
        }), commodity.CommodityID.ToString());
    }

    /// <summary>
    /// -1 goes straight to plain Pay. Otherwise the method's pay type picks the SDK entry:
    /// ShortTermLoan and unlisted types use plain Pay, ChannelPay passes the method id, and
    /// PrironorPay calls LedouPay with the method and discount from the product's channel pay
    /// config.
    /// </summary>
    public void SelectChannelPay(CommodityConfig commodity, bool isShowPanel, bool isSave, Action<bool> callback = null, int commodityCount = 1, int methodId = -1) {
        if (methodId == -1) {
            //电信渠道无方式
            _CheckTelecomConfirm(commodity, isShowPanel, isSave, callback, commodityCount, methodId);
        }
        else {
            //电信渠道有多种充值方式
            switch (GetChannelPayTypeByMethod(methodId)) {
                case ChannelPayType.ShortTermLoan:
                    _CheckTelecomConfirm(commodity, isShowPanel, isSave, callback, commodityCount, methodId);
                    break;
                case ChannelPayType.ChannelPay:
                    // Method id 10000 is sent to the SDK as 0; other ids pass unchanged.
                    int payType = methodId;
                    if (payType == 10000) {
                        payType = 0;
                    }
                    HSDKManager.ChannelPay(new BFCallback((data) => {
                        OnPayCallback(data, commodity, isShowPanel, isSave, callback, commodityCount, methodId);
                    }), commodity.CommodityID.ToString(), payType);
                    break;
                case ChannelPayType.PrironorPay:
                    // Needs a loaded channel pay config for this product, or the all-products
                    // fallback, that contains methodId, since both results are dereferenced
                    // without a check.
                    ChannelPayConfig channelPayConfig = GetAvailableChannelPayConfig((int)commodity.CommodityID);
                    ChannelPayConfig_Method method = channelPayConfig.GetMethodByMethodId(methodId);
                    HSDKManager.LedouPay(new BFCallback((data) => {
                        OnPayCallback(data, commodity, isShowPanel, isSave, callback, commodityCount, methodId);
                    }), commodity.CommodityID.ToString(), method.Method, method.Discount);
                    break;
                default:
                    _CheckTelecomConfirm(commodity, isShowPanel, isSave, callback, commodityCount, methodId);
                    break;
            }
        }
    }

    /// <summary>
    /// Success only when data has STATUS equal to OK: DoBuy grants the goods, then the unit Price,
    /// not multiplied by commodityCount, goes to SetCharge. Any other status reports false without
    /// showing the failure modal. The dictionary indexer throws if STATUS is absent.
    /// </summary>
    private void OnPayCallback(Dictionary<string, object> data, CommodityConfig commodity, bool isShowPanel, bool isSave, Action<bool> callback, int commodityCount, int methodId) {
        if (data["STATUS"].ToString() == "OK") {
            DoBuy(CommodityPayResult.Suceess, commodity, isShowPanel, isSave, callback, commodityCount);
            CurrencyManager.Instance.SetCharge((int)commodity.Price);
        }
        else {
            callback.SafeCall(false);
        }
    }

    /// 是否弹出快捷充话费 获得手机号的界面
    bool IsShowPhoneNumberRecodePanel() {
        // True unless the collect_phone_panel_open_android switch is 0 or less; a missing switch
        // defaults to 1.
        return HSwitchManager.GetOrDefault("collect_phone_panel_open_android", 1)>0;
    }

    /// <summary>
    /// Balance of the currency used to pay; Money and None give 0. DoBuy reads it after the
    /// deduction and the grant, so it reflects both.
    /// </summary>
    private int GetCurAmountByPayType(CommodityPayType payType) {
        switch (payType) {
            case CommodityPayType.Coin:
                return CurrencyManager.Instance.GetCoin();
            case CommodityPayType.Diamond:
                return CurrencyManager.Instance.GetDiamond();
            default:
                return 0;
        }
    }

    /// <summary>
    /// The success path runs in order: grant the goods, apply special effects, save (forced for
    /// money purchases), log using balances read after the grant, then show rewards and finally
    /// call back. Any other result goes to the failure modal, which reports false.
    /// </summary>
    public void DoBuy(CommodityPayResult payResult, CommodityConfig commodity, bool isShowTips, bool isSave, Action<bool> callback, int commodityCount) {
        if (payResult == CommodityPayResult.Suceess) {
            AddItemCount(commodity, false, commodityCount);
            DealWithSpecialCommodity(commodity);
            if (isSave) {
                // Money purchases commit the profile with force.
                SaveProfile(commodity.Paytype == (int)CommodityPayType.Money);
            }
            // 纪录DLog
            int paytype = 0;
            int curAmount = GetCurAmountByPayType((CommodityPayType)commodity.Paytype);
            int reasonItemFlowCurAmount = 0;
            int reasonItemFlowAmountChanged = 0;
            int reasonMoneyFlowCurAmount = 0;
            int reasonMoneyFlowAmountChanged = 0;
            switch ((CommodityPayType)commodity.Paytype) {
                case CommodityPayType.Coin:
                    paytype = DLOG_PAYTYPE_GOLD_COIN;
                    break;
                case CommodityPayType.Diamond:
                    paytype = DLOG_PAYTYPE_DIAMOND;
                    break;
                case CommodityPayType.Money:
                    paytype = DLOG_PAYTYPE_RMB;
                    break;
            }
            // Item and strength flows log the balance after the grant plus Amount × count; coin
            // and diamond packs log a money flow with the shop-buy reason; a Buff logs the id of
            // the buff just set, or 0 when there is none.
            switch ((CommodityType)commodity.Type) {
                case CommodityType.Item:
                    reasonItemFlowCurAmount = ItemManager.Instance.GetItemCount(commodity.ItemID);
                    reasonItemFlowAmountChanged = commodity.Amount * commodityCount;
                    HSDKManager.DlogItemFlow((int)commodity.Type, commodity.ItemID, reasonItemFlowCurAmount, reasonItemFlowAmountChanged, DLOG_ITEM_CHANGE_BUY, 0, 0, string.Empty);
                    break;
                case CommodityType.Coin:
                    reasonMoneyFlowCurAmount = CurrencyManager.Instance.GetCoin();
                    reasonMoneyFlowAmountChanged = commodity.Amount * commodityCount;
                    int coinCost = DLOG_MONEY_CHANGE_SHOP_BUY;
                    HSDKManager.DlogMoneyFlow(ExpManager.Instance.GetPlayerLevel(), DLOG_PAYTYPE_GOLD_COIN, reasonMoneyFlowAmountChanged, reasonMoneyFlowCurAmount,
                    0, coinCost, 0, string.Empty);
                    break;
                case CommodityType.Diamond:
                    reasonMoneyFlowCurAmount = CurrencyManager.Instance.GetDiamond();
                    reasonMoneyFlowAmountChanged = commodity.Amount * commodityCount;
                    int diamondCost = DLOG_MONEY_CHANGE_SHOP_BUY;
                    HSDKManager.DlogMoneyFlow(ExpManager.Instance.GetPlayerLevel(), DLOG_PAYTYPE_DIAMOND,
                    reasonMoneyFlowAmountChanged, reasonMoneyFlowCurAmount,
                    0, diamondCost, 0, string.Empty);
                    break;
                case CommodityType.Strength:
                    reasonItemFlowCurAmount = CurrencyManager.Instance.GetStrength().Strength;
                    reasonItemFlowAmountChanged = commodity.Amount * commodityCount;
                    HSDKManager.DlogItemFlow((int)commodity.Type, commodity.ItemID, reasonItemFlowCurAmount, reasonItemFlowAmountChanged, DLOG_ITEM_CHANGE_BUY, 0, 0, string.Empty);
                    break;
                case CommodityType.Buff:
                    reasonItemFlowCurAmount = 1;
                    reasonItemFlowAmountChanged = 1;
                    int buffId = BuffManager.Instance.CurrentBuff == null ? 0 : BuffManager.Instance.CurrentBuff.BuffId;
                    HSDKManager.DlogItemFlow((int)commodity.Type, buffId, reasonItemFlowCurAmount, reasonItemFlowAmountChanged, DLOG_ITEM_CHANGE_BUY, 0, 0, string.Empty);
                    break;
            }
            // Spending coins or diamonds also logs the cost, using the unit Price with a count of
            // 1 even when several units were bought.
            if (commodity.Paytype != (int)CommodityPayType.Money && commodity.Paytype != (int)CommodityPayType.None) {
                HSDKManager.DlogItemMoneyFlow((int)commodity.Type, commodity.CommodityID, 1, (int)commodity.Price, ExpManager.Instance.GetPlayerLevel(), paytype, string.Empty);
                HSDKManager.DlogMoneyFlow(ExpManager.Instance.GetPlayerLevel(), paytype, (int)commodity.Price, curAmount, 1, DLOG_MONEY_CHANGE_SHOP_BUY, 0, string.Empty);
            }
            // For a gift with cars while share-get-car is on, the share panel shows first and the
            // reward panel after it; the callback runs only when the last panel closes. Without
            // tips, or with a null gift, the callback runs immediately.
            if (isShowTips) {
                FreeGiftResource gift = CommodityToFreeGiftResource(commodity, commodityCount);

                if (gift != null) {
                    // Share get car
                    if (gift.cars != null && gift.cars.Length > 0 && ShareManager.I.IsShareGetCar()) {
                        HUIManager.Instance.ShowShareGetCarPanel(gift.cars[0].id, () => {
                            HUIManager.Instance.ShowItemRewardsPanel(gift, () => {
                                callback.SafeCall(payResult == CommodityPayResult.Suceess);
                            });
                        });
                    } else {
                        HUIManager.Instance.ShowItemRewardsPanel(gift, () => {
                            callback.SafeCall(payResult == CommodityPayResult.Suceess);
                        });
                    }
                } else {
                    callback.SafeCall(payResult == CommodityPayResult.Suceess);
                }
            }
            else {
                callback.SafeCall(payResult == CommodityPayResult.Suceess);
            }
        }
        else {
            ShowNotEnoughReourcePanel(payResult, GetPayType(commodity.Paytype), callback);
        }
    }

    /// <summary>
    /// Sets flags or triggers follow-ups by exact commodity id. The checks are separate ifs, so
    /// every matching condition runs. Activity-type commodities also call DrawAwardByCommodityID
    /// here, besides the items AddItemCount grants.
    /// </summary>
    private void DealWithSpecialCommodity(CommodityConfig commodity) {
        if (commodity == null)
            return;
        if (commodity.CommodityID == COMMODITY_FIRST_PACKAGE_ID ||
            commodity.CommodityID == COMMODITY_FIRST_PACKAGE_FORCE_ID) {
            CurrencyManager.Instance.SetFirstPackage();
        }
        if (commodity.CommodityID == COMMODITY_ROYAL_PACKAGE_ID ||
            commodity.CommodityID == COMMODITY_ROYAL_PACKAGE_FORCE_ID) {
            CurrencyManager.Instance.SetRoyalPackage();
        }
        if (commodity.CommodityID == COMMODITY_ENZO_PACKAGE_ID) {
            CurrencyManager.Instance.SetEnzoPackage();
        }
        if (commodity.CommodityID == COMMODITY_FURY_PACKAGE_ID ||
            commodity.CommodityID == COMMODITY_FURY_PACKAGE_FORCE_ID) {
            CurrencyManager.Instance.SetFuryPackage();
        }
        // VIP also fills strength to its maximum.
        if (commodity.CommodityID == COMMODITY_VIP_ID) {
            CurrencyManager.Instance.SetVip();
            CurrencyManager.Instance.SetStrengthToMax();
        }
        if (commodity.CommodityID == COMMODITY_MONTH_CARD_ID) {
            ActivityManager.instance.CalculateMonthCardExpireTime();
        }
        if (commodity.CommodityID == COMMODITY_RELIVE_PACKAGE_ID) {
            CurrencyManager.Instance.SetRelivePackage();
        }
        if (commodity.Type == (int)CommodityType.Activity) {
            ActivityManager.instance.DrawAwardByCommodityID(commodity.CommodityID);
        }
        if (commodity.CommodityID == COMMODITY_PLATINUM_MEMBER_ID) {
            ActivityManager.instance.CalculatePlatinumMemberExpireTime();
        }
        if (commodity.CommodityID == COMMODITY_DIAMOND_MEMBER_ID) {
            ActivityManager.instance.CalculateDiamondMemberExpireTime();
        }
        if (commodity.CommodityID == COMMODITY_UNLOCK_CUP_ALL_ID) {
            UnlockManager.Instance.DoFinishAllCup();
        }
        if (commodity.CommodityID == COMMODITY_UNLOCK_CUP_ONE_ID) {
            UnlockManager.Instance.DoFinishCurrentLockedCup();
        }

    }

    /// <summary>
    /// Builds what the reward panel shows, not what is granted. Only Item multiplies by count; the
    /// other amounts show one unit, so buying 3 coin packs of 500 shows 500. Diamonds add the
    /// charge rebate as extendDiamond. Activity and Redeem replace the new object with the
    /// looked-up reward, and unhandled types return an empty gift.
    /// </summary>
    public FreeGiftResource CommodityToFreeGiftResource(CommodityConfig commodity, int count = 1) {
        FreeGiftResource gift = new FreeGiftResource();
        CommodityType type = (CommodityType)commodity.Type;
        switch (type) {
            case CommodityType.Coin:
                gift.coin = commodity.Amount;
                break;
            case CommodityType.Diamond:
                gift.diamond = commodity.Amount;
                gift.extendDiamond = ActivityManager.instance.GetChargeRebateCount(commodity.CommodityID);
                break;
            case CommodityType.Strength:
                gift.power = commodity.Amount;
                break;
            case CommodityType.Honor:
                gift.honor = commodity.Amount;
                break;

            case CommodityType.Item:
                gift.items = new FreeGiftItem[] { new FreeGiftItem { id = commodity.ItemID, num = commodity.Amount * count } };
                break;

            case CommodityType.MonthCard:
            case CommodityType.Member:
                gift.diamond = commodity.Amount;
                break;

            case CommodityType.Activity:
                gift = ActivityManager.instance.GetAwardByCommodityID(commodity.CommodityID);
                break;

            case CommodityType.Redeem:
                gift = GetRedeems(commodity.ItemID);
                break;
            case CommodityType.Car:
                gift.cars = new FreeGiftItem[] { new FreeGiftItem { id = commodity.ItemID, num = 1 } };
                break;

            default:
                break;
        }
        return gift;
    }

    /// <summary>
    /// isForce comes from DoBuy and is true for money purchases.
    /// </summary>
    private void SaveProfile(bool isForce) {
        UserProfilePersistence.Instance.CommitProfile(isForce);
    }

    /// <summary>
    /// Every redeem row with the id, in table order; an empty list when none match.
    /// </summary>
    public List<RedeemConfig> GetRedeemConfigs(int id) {
        List<RedeemConfig> list = new List<RedeemConfig>();
        for (int i = 0; i < m_redeemConfigs.Length; i++) {
            if (m_redeemConfigs[i].RedeemID == id) {
                list.Add(m_redeemConfigs[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// Maps a commodity's Type to a single reward using GameResourceEnum codes; Member, Activity,
    /// the car type and unknown types yield an empty reward. Items use Amount with no count
    /// applied.
    /// </summary>
    public FreeGiftResource GetRedeems(CommodityConfig commodity) {
        FreeGiftResource items = new FreeGiftResource();
        int type = commodity.Type;
        switch (type) {
            case (int)GameResourceEnum.Coin:
                items.coin = commodity.Amount;
                break;
            case (int)GameResourceEnum.Diamond:
                items.diamond = commodity.Amount;
                break;
            case (int)GameResourceEnum.Strength:
                items.power = commodity.Amount;
                break;
            case (int)GameResourceEnum.Honor:
                items.honor = commodity.Amount;
                break;

            // 临时道具
            case (int)GameResourceEnum.Member:
            case (int)GameResourceEnum.Activity:

                break;
            case (int)GameResourceEnum.Item:
                items.items = new FreeGiftItem[] { new FreeGiftItem { id = commodity.ItemID, num = commodity.Amount } };
                break;
            case COMMODITY_CAR_TYPE:
                break;
            default:
                break;
        }
        return items;
    }

    /// <summary>
    /// Merges all rows sharing RedeemID into one reward. Scalar currencies are overwritten, so the
    /// last row wins; items keep the first Amount seen per ItemID; cars are de-duplicated with num
    /// 1. Rows Coin 100, Item 7×2, Item 7×5, Coin 300 give coin 300 and item 7 with num 2.
    /// </summary>
    public FreeGiftResource GetRedeems(int id) {
        FreeGiftResource items = new FreeGiftResource();
        Dictionary<int, int> itemDicts = new Dictionary<int, int>();
        List<int> carList = new List<int>();
        for (int i = 0; i < m_redeemConfigs.Length; i++) {
            if (m_redeemConfigs[i].RedeemID == id) {
                RedeemConfig config = m_redeemConfigs[i];
                switch (config.Type) {
                    case (int)GameResourceEnum.Coin:
                        items.coin = config.Amount;
                        break;
                    case (int)GameResourceEnum.Diamond:
                        items.diamond = config.Amount;
                        break;
                    case (int)GameResourceEnum.Strength:
                        items.power = config.Amount;
                        break;
                    case (int)GameResourceEnum.Honor:
                        items.honor = config.Amount;
                        break;
                    case (int)GameResourceEnum.Item:
                        if (!itemDicts.ContainsKey(config.ItemID))
                            itemDicts.Add(config.ItemID, config.Amount);
                        break;
                    case COMMODITY_CAR_TYPE:
                        if (!carList.Contains(config.ItemID))
                            carList.Add(config.ItemID);
                        break;
                    case (int)GameResourceEnum.Member:
                    case (int)GameResourceEnum.Activity:
                    default:
                        break;
                }
            }
        }
        // items and cars are always assigned arrays, empty when nothing matched; item order
        // follows dictionary enumeration.
        items.items = new FreeGiftItem[itemDicts.Count];
        int index = 0;
        foreach (var item in itemDicts) {
            items.items[index++] = new FreeGiftItem { id = item.Key, num = item.Value };
        }
        items.cars = new FreeGiftItem[carList.Count];
        for (int i = 0, imax = carList.Count; i < imax; i++)
            items.cars[i] = new FreeGiftItem { id = carList[i], num = 1 };
        return items;
    }

    /// <summary>
    /// Grants one unit with the caller's save flag, skipping the payment, logging and special
    /// handling that DoBuy performs.
    /// </summary>
    public void AddItem(CommodityConfig commodity, bool isSave) {
        AddItemCount(commodity, isSave, 1);
    }

    /// <summary>
    /// Performs the actual grant; DoBuy calls it with isSave false and saves once afterwards. Place
    /// 93 and the subscription return before the type switch.
    /// </summary>
    private void AddItemCount(CommodityConfig commodity, bool isSave, int commodityCount = 1) {
        if (commodity.Place == PLACE_ID_NO_ADD_ITEM)
            return;
        // The subscription grants nothing by type: it reports to the account manager and stores
        // the seconds since the epoch shifted by the time zone, minus one day (86400 s), as
        // readSubscriptionTime.
        if (commodity.CommodityID == COMMODITY_SUBSCRIPTION_ID) {

            HAccountManager.Instance.ReportSubscription();
            var now = HTimeManager.instance.now;
            var diff = now - HTimeManager.Epoch.Add(HTimeManager.timeZone);
            UserProfilePersistence.Instance.UserProfile.readSubscriptionTime = (int32_1)(((int)diff.TotalSeconds) - 24 * 60 * 60);
            return;
        }
        switch ((CommodityType)commodity.Type) {
            case CommodityType.Item:
                ItemManager.Instance.ChangeItemCount(commodity.ItemID, commodity.Amount * commodityCount, isSave);
                break;
            case CommodityType.Coin:
                CurrencyManager.Instance.AddCoin(commodity.Amount * commodityCount, isSave);
                break;
            case CommodityType.Diamond:
                // Diamond packs add the charge rebate once, not per unit: 2 units of 100 with a
                // rebate of 20 add 220.
                int rebateCount = ActivityManager.instance.GetChargeRebateCount(commodity.CommodityID);
                CurrencyManager.Instance.AddDiamond(commodity.Amount * commodityCount + rebateCount, isSave);
                break;
            // MonthCard and Member grant their Amount × count as diamonds.
            case CommodityType.MonthCard:
                CurrencyManager.Instance.AddDiamond(commodity.Amount * commodityCount, isSave);
                break;
            case CommodityType.Member:
                CurrencyManager.Instance.AddDiamond(commodity.Amount * commodityCount, isSave);
                break;
            case CommodityType.Strength:
                CurrencyManager.Instance.AddStrength(commodity.Amount * commodityCount, isSave);
                break;
            case CommodityType.Ticket:
                break;
            // Buff ignores Amount and count and sets one random buff.
            case CommodityType.Buff:
                BuffManager.Instance.SetRandomBuff();
                break;
            // Redeem and Activity add a whole reward bundle once, regardless of count.
            case CommodityType.Redeem:
                ItemManager.Instance.AddItems(GetRedeems(commodity.ItemID), DlogMoneyFlowReason.None, DlogItemFlowReason.None);
                break;
            case CommodityType.Activity:
                ItemManager.Instance.AddItems(ActivityManager.instance.GetAwardByCommodityID(commodity.CommodityID), DlogMoneyFlowReason.None, DlogItemFlowReason.None);
                break;


            default:
                break;
        }
    }

    /// <summary>
    /// Fetches channel pay configs for the local base version; the channel in the check skips the
    /// request, leaving the configs null. A failed reply or nonzero code only logs, and a null data
    /// field also keeps any earlier configs.
    /// </summary>
    public void SendGetChannelPayConfig() {
        if (GameConfig.instance.channel == Channel.tencent_jp) {
            return;
        }
        CmdUp up = new CmdUp(true);
        up.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
        HClientManager.instance.SendByAuthenticate<ChannelPayConfig[]>(HClientManager.URL_CHANNELPAY, up, (isSuccess, data) => {
            if (isSuccess && data.code == 0) {
                if (data.data != null) {
                    m_channelPayConfigs = data.data;

                    //服务器给的支付宝二维码支付方式编号是79
                    //但是这个id对应的服务器后台方法名是微信
                    //这里做跟服务器沟通过的转化
                    for (int i = 0; i < m_channelPayConfigs.Length; i++) {
                        // When DisplayMethodId names the method in slot 2 or 3, that method moves
                        // to slot 1 and the old slot 1 takes its place; a DisplayMethodId of 0 or
                        // one matching neither slot leaves the order as sent. Methods A, B, C with
                        // DisplayMethodId equal to Method3 become C, B, A.
                        ChannelPayConfig channelPayConfig = m_channelPayConfigs[i];
                        if (channelPayConfig.DisplayMethodId != 0) {
                            if (channelPayConfig.Method2 == channelPayConfig.DisplayMethodId) {
                                ChannelPayConfig_Method tempMethd2 = channelPayConfig.GetMethod(2);
                                ChannelPayConfig_Method tempMethd1 = channelPayConfig.GetMethod(1);
                                channelPayConfig.SetMethod(1, tempMethd2);
                                channelPayConfig.SetMethod(2, tempMethd1);
                            }
                            else if (channelPayConfig.Method3 == channelPayConfig.DisplayMethodId) {
                                ChannelPayConfig_Method tempMethd3 = channelPayConfig.GetMethod(3);
                                ChannelPayConfig_Method tempMethd1 = channelPayConfig.GetMethod(1);
                                channelPayConfig.SetMethod(1, tempMethd3);
                                channelPayConfig.SetMethod(3, tempMethd1);
                            }
                        }
                    }
                }
            }
            else {
                HDebug.Log("----SendGetChannelPayConfig Fail----------");
            }
        });
    }

    /// <summary>
    /// Any stored value other than Coin, Diamond or Money becomes None, which the purchase paths
    /// treat as failure. The initial Coin is always overwritten.
    /// </summary>
    public CommodityPayType GetPayType(int paytype) {
        CommodityPayType type = CommodityPayType.Coin;
        switch (paytype) {
            case (int)CommodityPayType.Coin:
                type = CommodityPayType.Coin;
                break;
            case (int)CommodityPayType.Diamond:
                type = CommodityPayType.Diamond;
                break;
            case (int)CommodityPayType.Money:
                type = CommodityPayType.Money;
                break;
            default:
                type = CommodityPayType.None;
                break;
        }
        return type;
    }

    /// <summary>
    /// True once a config array has been received.
    /// </summary>
    public bool HasGetChannelPayType() {
        return !(m_channelPayConfigs == null);
    }


    /// <summary>
    /// Resource type code for cars in redeem rows and in GetRedeems(CommodityConfig).
    /// </summary>
    public const int COMMODITY_CAR_TYPE = 90;

    /***************************************商品相关的处理****************************************/

    public const int COMMODITY_FURY_PACKAGE_ID = 89010014; //怒火礼包id
    public const int COMMODITY_FURY_PACKAGE_FORCE_ID = 89010017;    //怒火礼包id 强推版
    public const int COMMODITY_FIRST_PACKAGE_ID = 89010005;    //首充礼包id
    public const int COMMODITY_FIRST_PACKAGE_FORCE_ID = 89010015;    //首充礼包id 强推
    public const int COMMODITY_ROYAL_PACKAGE_ID = 89010007;    //皇家礼包id
    public const int COMMODITY_ROYAL_PACKAGE_FORCE_ID = 89010016;    //皇家礼包id 强推
    public const int COMMODITY_ENZO_PACKAGE_ID = 89010023;    //恩佐礼包id

    /// <summary>
    /// Returns an icon key by method family: two method ids share the first family, three share the
    /// second, ShortTermLoan has the third, and ChannelPay_10000 or any unlisted method gets the
    /// fallback. isShop chooses the store variant of each key.
    /// </summary>
    public string GetIconByChannelPayMethod(int method, bool isShop) {
        string icon = string.Empty;
        switch (method) {
            case (int)ChannelPayMethodType.ChannelPay_Wc:
            case (int)ChannelPayMethodType.PrironorPay_Wc:
                if (isShop) {
                    icon = "ICON_WECHAT";
                }
                else {
                    icon = "ICON_PAY_WECHAT";
                }
                break;
            case (int)ChannelPayMethodType.ChannelPay_Epay:
            case (int)ChannelPayMethodType.PrironorPay_Epay1:
            case (int)ChannelPayMethodType.PrironorPay_Epay2:
                if (isShop) {
                    icon = "ICON_STORE_ALIPAY";
                }
                else {
                    icon = "ICON_PAY_ALIPAY";
                }
                break;
            case (int)ChannelPayMethodType.ShortTermLoan:
                if (isShop) {
                    icon = "ICON_STORE_MESSAGE";
                }
                else {
                    icon = "ICON_PAY_MESSAGE";
                }
                break;
            case (int)ChannelPayMethodType.ChannelPay_10000:
            default:
                if (isShop) {
                    icon = "ICON_STORE_OTHERS";
                }
                else {
                    icon = "ICON_PAY_OTHERS";
                }
                break;
        }
        return icon;
    }

    /// 检测联动商品是否满足极速充值条件
    public bool CheckShortTermLoanCommodity(double price, int methodId) {
        // Only short-term loan methods are limited, and only a price above 30 fails; unlisted
        // methods map to ChannelPay and always pass.
        if (GetChannelPayTypeByMethod(methodId) == ChannelPayType.ShortTermLoan && price > SHORTTERMLOAN_TOP_PRICE) {
            return false;
        }
        return true;
    }

    //获取可用的方式列表
    public ChannelPayConfig GetAvailableChannelPayConfig(int productId) {
        if (!HasGetChannelPayType()) {
            return null;
        }
        for (int i = 0; i < m_channelPayConfigs.Length; i++) {
            if (m_channelPayConfigs[i].ProductId == productId) {
                return m_channelPayConfigs[i];
            }
        }
        if (productId != (int)IdType.All) {
            for (int i = 0; i < m_channelPayConfigs.Length; i++) {
                if (m_channelPayConfigs[i].ProductId == (int)IdType.All) {
                    return m_channelPayConfigs[i];
                }
            }
        }
        return null;

    }
    
    /// <summary>
    /// Each listed method id maps to its family; any other id, including -1, is treated as
    /// ChannelPay. The initial ShortTermLoan value is overwritten in every branch.
    /// </summary>
    public ChannelPayType GetChannelPayTypeByMethod(int p_methodType) {
        ChannelPayType type = ChannelPayType.ShortTermLoan;
        switch (p_methodType) {
            case (int)ChannelPayMethodType.ShortTermLoan:
                type = ChannelPayType.ShortTermLoan;
                break;
            case (int)ChannelPayMethodType.ChannelPay_Wc:
                type = ChannelPayType.ChannelPay;
                break;
            case (int)ChannelPayMethodType.ChannelPay_Epay:
                type = ChannelPayType.ChannelPay;
                break;
            case (int)ChannelPayMethodType.ChannelPay_10000:
                type = ChannelPayType.ChannelPay;
                break;
            case (int)ChannelPayMethodType.PrironorPay_Wc:
                type = ChannelPayType.PrironorPay;
                break;
            case (int)ChannelPayMethodType.PrironorPay_Epay1:
                type = ChannelPayType.PrironorPay;
                break;
            case (int)ChannelPayMethodType.PrironorPay_Epay2:
                type = ChannelPayType.PrironorPay;
                break;
            default:
                type = ChannelPayType.ChannelPay;
                break;
        }
        return type;
    }
    #endregion


}
