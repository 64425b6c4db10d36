/*
 * Keeps one shared manager that finds the current UI root and opens panel prefabs under it.
 * FindUICanvas picks the root from whichever scene singleton is present, and ShowPanel turns a
 * prefab path into a child name by replacing slashes with underscores. ShowPanel reuses a matching
 * child when opened modally; otherwise it loads a new copy from the UI folder, stretches it over
 * its parent and renames it. The many Show helpers call ShowPanel, fetch a view component and hand
 * their arguments to its Init, Open or SetData. Only the loading mask instance is remembered in a
 * field, and two events let other code react to the task view opening and to garage visibility
 * changes.
 */
using System;
using UnityEngine;
/// <summary>
/// 界面管理器（车库，游戏，主场景等等之类的界面后续通过他来管理显示）
/// 处理游戏相关界面，所有和游戏相关的UI都从这里加载。
/// </summary>
public class HUIManager
{
    /// <summary>
    /// Created eagerly when the type is initialised; Instance hands out this same object on every
    /// call.
    /// </summary>
    private static HUIManager m_instance = new HUIManager();

    public static HUIManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Prefixed to the name passed to ShowPanel, so "Activity/UI_Activity" is loaded from
    /// "UI/Activity/UI_Activity".
    /// </summary>
    private const string UI_PATH = "UI/";           // 存放预设路径
    private const string EFFECT_PATH = "Prefabs/Particles/"; // 特效预设路径


    /// <summary>
    /// 当任务界面打开时调用
    /// </summary>
    public event Action OnTaskViewOpenBefore;

    /// <summary>
    /// Reflects only the instance stored by ShowLoadingMask; the GameObject comparison uses Unity's
    /// overloaded equality, so a mask destroyed elsewhere also reads as not shown.
    /// </summary>
    public bool IsLoadingMaskShown
    {
        get
        {
            return m_loadingMask != null;
        }
    }
    private GameObject m_loadingMask;

    /// <summary>
    /// Raised by GarageShow with its flag, so listeners learn both showing and hiding.
    /// </summary>
    public event Action<bool> OnGarageShow;
    #region  UI
    /// <summary>
    /// 加载效果资源预设，灵活使用
    /// </summary>
    /// <param name="name"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public GameObject LoadEffect(string name, Transform parent)
    {
        // Joins the particle folder with the name and returns whatever Resourcer produces,
        // parented under the given transform.
        GameObject go = Resourcer.LoadGameObject(EFFECT_PATH + name, parent);
        return go;
    }
    //查找指定的界面
    public GameObject GetShowedPanel(string name)
    {
        // Without a UI root no lookup is possible, so the method reports the panel as not shown.
        var uiCanvas = FindUICanvas();
        if (uiCanvas == null)
        {
            return null;
        }

        // Uses the same slash-to-underscore mapping as ShowPanel, so "Activity/UI_Activity" is
        // searched as the child "Activity_UI_Activity". With no slash left in the name,
        // Transform.Find only checks direct children of the root.
        string panelName = name.Replace("/", "_");
        Transform panel = uiCanvas.transform.Find(panelName);
        if (panel != null)
        {
            return panel.gameObject;
        }
        return null;
    }
    /// <summary>
    /// 显示界面预制，供脚本使用
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public GameObject ShowPanel(string name, bool isModal = true)
    {
        // A null root makes this method, and therefore every Show helper built on it, quietly do
        // nothing.
        var uiCanvas = FindUICanvas();
        if (uiCanvas == null)
        {
            return null;
        }

        string panelName = name.Replace("/", "_");
        // Looks for a child already renamed by an earlier call, which works because the name set
        // on the loaded panel follows this same mapping.
        Transform panel = uiCanvas.transform.Find(panelName);

        //如果是模态方式打开且界面已存在，则直接显示已有的界面
        if (panel != null && isModal == true)
        {
            // Reactivates the existing instance and keeps its state. When isModal is false this
            // reuse is skipped, so repeated calls stack several children with the same name, and
            // later lookups find only one of them.
            panel.gameObject.SetActive(true);
            return panel.gameObject;
        }

        // Loads the prefab as a child of the UI root; a failed load returns null, which every
        // caller checks.
        GameObject ui = Resourcer.LoadGameObject(UI_PATH + name, uiCanvas.transform);


        if (ui != null)
        {
            var rt = ui.GetComponent<RectTransform>();
            if (rt != null)
            {
                // Anchors spanning 0 to 1 with zero offsets make the panel fill its parent
                // rectangle exactly, whatever size the prefab was authored at.
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
            }

            ui.gameObject.SetActive(true);
            // The rename is what lets later GetShowedPanel and ShowPanel calls find this panel by
            // the mapped name.
            ui.name = panelName;
        }

        return ui;
    }
    public void ShowTaskPanel()
    {
        // Listeners run before the task panel is looked up or loaded, so they can prepare data the
        // panel reads when it appears.
        OnTaskViewOpenBefore.SafeCall();
        // Instance is this same object, so this is an ordinary modal ShowPanel call.
        Instance.ShowPanel("TaskPanel");
    }

    /// <summary>
    /// With isShow true, an already stored mask is re-initialised in place instead of being loaded
    /// again. With isShow false, the stored mask is destroyed and forgotten, and showConnetIcon is
    /// ignored.
    /// </summary>
    public void ShowLoadingMask(bool isShow = true, bool showConnetIcon = true)
    {
        if (isShow)
        {
            if (m_loadingMask != null)
            {
                // Assumes the mask prefab carries a LoadingPanelView, since the component is used
                // without a null check.
                LoadingPanelView loadingPanelView = m_loadingMask.GetComponent<LoadingPanelView>();
                loadingPanelView.Init(showConnetIcon);
                return;
            }

            // The opened panel is kept so that a later hide call can destroy exactly this
            // instance.
            m_loadingMask = this.ShowPanel("LoadingPanel");

            if (m_loadingMask != null)
            {
                LoadingPanelView loadingPanelView = m_loadingMask.GetComponent<LoadingPanelView>();
                loadingPanelView.Init(showConnetIcon);
            }

        }
        else
        {
            if (m_loadingMask != null)
            {
                // Unity destroys the object at the end of the frame, but clearing the field right
                // away makes IsLoadingMaskShown false at once and lets the next show load a fresh
                // mask.
                UnityEngine.Object.Destroy(m_loadingMask);
                m_loadingMask = null;
            }
        }
    }
    /// <summary>
    /// Returns default(T) when no panel could be shown; if the panel lacks the component, the
    /// GetComponent result is returned as is.
    /// </summary>
    public T ShowPanel<T>(string name, bool isModal = true)
    {
        GameObject panel = this.ShowPanel(name,isModal);
        if (panel == null) { return default(T); }
        return panel.GetComponent<T>();
    }

    /// <summary>
    /// Opens the same panel as ShowShareSelectPanel, in GetCar mode; here the callback may be
    /// omitted.
    /// </summary>
    public void ShowShareGetCarPanel(int carId, Action callback = null)
    {
        ShareGetCarView sharePanel = this.ShowPanel<ShareGetCarView>("ShareGetCarPanel");
        if (sharePanel != null)
        {
            sharePanel.Init(carId, callback, ShareGetCarView.ShareGetCarType.GetCar);
        }
    }

    public void ShowShareSelectPanel(int carId, Action callback)
    {
        ShareGetCarView sharePanel = this.ShowPanel<ShareGetCarView>("ShareGetCarPanel");
        if (sharePanel != null)
        {
            sharePanel.Init(carId, callback, ShareGetCarView.ShareGetCarType.SelectCar);
        }
    }
    public void ShowConfirmation(string title, string subTitle, string content, Action yesAction)
    {
        ConfirmationView view = this.ShowPanel<ConfirmationView>("ConfirmationPanel");
        if (view != null)
        {
            view.SetData(title, subTitle, content, yesAction);
        }
    }

    public void ShowQuitGamePanel(string title, string content, Action yesCallback, Action noCallback)
    {
        // Opened non-modally, so each call loads a new copy even if one is already open.
        QuitGameView quitGame = this.ShowPanel<QuitGameView>("QuitGamePanel", false);
        if (quitGame != null)
        {
            quitGame.Init(title, content, yesCallback, noCallback);
        }
    }

    /// <summary>
    /// Each overload below opens ConfirmPanel non-modally and differs only in which Init overload
    /// gets the texts and callbacks.
    /// </summary>
    public void NormalConfirmation(string title, string content, Action yesCallback, Action noCallback)
    {
        ConfirmView confirm = this.ShowPanel<ConfirmView>("ConfirmPanel", false);
        if (confirm != null)
        {
            confirm.Init(title, content, yesCallback, noCallback);
        }
    }

    public void NormalConfirmation(string title, string content, Action okCallback)
    {
        ConfirmView confirm = this.ShowPanel<ConfirmView>("ConfirmPanel", false);
        if (confirm != null)
        {
            confirm.Init(title, content, okCallback);
        }
    }

    public void NormalConfirmation(string title, string content, string yesBtnText, string noBtnText, Action yesCallback, Action noCallback)
    {
        ConfirmView confirm = this.ShowPanel<ConfirmView>("ConfirmPanel", false);
        if (confirm != null)
        {
            confirm.Init(title, content, yesBtnText, noBtnText, yesCallback, noCallback);
        }
    }

    /// <summary>
    /// The share text is applied only when it is non-empty, so null or "" keeps whatever content
    /// Init set up.
    /// </summary>
    public void ShowSharePanel(ShareUIType uiType, Action<bool> callback, string context = null)
    {
        GameObject go = ShowPanel("ShareSelectPanel", true);
        if (go == null)
            return;

        ShareSelectView selectPanelView = go.GetComponent<ShareSelectView>();
        if (selectPanelView != null)
        {
            selectPanelView.Init(uiType, callback);
            if (!string.IsNullOrEmpty(context))
            {
                selectPanelView.SetShareContent(context);
            }
        }
    }
    /// <summary>
    /// 显示消息界面
    /// </summary>
    public void ShowMailPanel(Action callback = null)
    {
        // A modal open reuses an existing "Mail" child and calls Init on it again with the new
        // callback.
        GameObject go = ShowPanel("Mail", true);
        if (go == null)
            return;

        MailView mailView = go.GetComponent<MailView>();
        if (mailView != null)
        {
            mailView.Init(callback);
        }
    }

    /// <summary>
    /// The last parameter keeps its field-style name and is passed straight through to the view's
    /// Init.
    /// </summary>
    public void ShowAddStrengthPanel(Action callback = null, bool fromMap = false, Action closeCallback = null, bool m_isShowPanel = false)
    {

        GameObject go = ShowPanel("add_strength");
        if (go == null)
            return;
        AddStrenghView addStrengthView = go.GetComponent<AddStrenghView>();
        if (addStrengthView != null)
        {
            addStrengthView.Init(callback, fromMap, closeCallback, m_isShowPanel);
        }
    }

    public void ShowItemRewardsPanel(FreeGiftResource awards, Action callback = null, UIEventListener.VoidDelegate bt_questionClicked = null)
    {
        // With no awards, no panel opens and the callback runs at once, so callers continue their
        // flow either way.
        if (awards == null)
        {
            callback.SafeCall();
            return;
        }

        GameObject go = ShowPanel("ItemRewards");

        if (go == null)
        {
            return;
        }

        ItemRewardshView itemRewardshView = go.GetComponent<ItemRewardshView>();

        if (itemRewardshView != null)
        {
            itemRewardshView.Init(awards, callback, bt_questionClicked);
        }
    }

    /// <summary>
    /// 显示帮助界面
    /// </summary>
    /// <param name="p_title">标题</param>
    /// <param name="p_content">内容</param>
    public void ShowHelpPanel(string p_title, string p_content)
    {
        // Reuses an open help panel and overwrites its title and content.
        GameObject go = ShowPanel("HelpPanel", true);

        if (go == null)
        {
            return;
        }

        HelpPanelView hpv = go.GetComponent<HelpPanelView>();
        if (hpv != null)
        {
            hpv.Init(p_title, p_content);
        }
    }

    /// <summary>
    /// 显示联盟竞赛奖励界面
    /// </summary>
    /// <param name="p_pos">排名</param>
    /// <param name="p_rallyInfo">竞赛信息</param>
    /// <param name="awards">道具物品</param>
    /// <param name="posAwardId"></param>
    public void ShowRallyAwardDetailPanel(int p_pos, RallyInfoDown p_rallyInfo, FreeGiftResource awards, int posAwardId)
    {
        GameObject go = ShowPanel("RallyAwardDetailPanel", true);

        if (go == null)
        {
            return;
        }

        RallyAwardDetailView hpv = go.GetComponent<RallyAwardDetailView>();
        if (hpv != null)
        {
            hpv.Init(p_pos, p_rallyInfo, awards, posAwardId);
        }
    }

    /// <summary>
    /// 显示商品紧急代购界面
    /// </summary>
    /// <param name="needNumber"></param>
    /// <param name="callback"></param>
    public void ShowUrgentCommodityPanel(double needNumber, CommodityConfig commodity, Action<bool> callback)
    {
        // Non-modal, so each request stacks its own panel with its own amount and callback.
        GameObject go = ShowPanel("urgentCommodity", false);

        if (go == null)
        {
            return;
        }

        UrgentCommodityView hpv = go.GetComponent<UrgentCommodityView>();
        if (hpv != null)
        {
            hpv.SetData(needNumber,commodity,callback);
        }
    }

    /// <summary>
    /// 显示收件人信息界面
    /// </summary>
    public void ShowPhoneNumberRecodePanel(int productId, Action<bool> callback)
    {
        // Reuses an open phone record panel and resets its product and callback.
        GameObject go = ShowPanel("UI_RecordPhone");

        if (go == null)
        {
            return;
        }

        HPhoneRecordView hpv = go.GetComponent<HPhoneRecordView>();
        if (hpv != null)
        {
            hpv.InitProductId(productId, callback);
        }
    }

    /// <summary>
    /// 显示寻宝点数购买页面
    /// </summary>
    public void ShowBuyTreasureHuntPointView(int defaultCount, int maxCount, Action callback)
    {
        // The folder path maps to the child name "Activity_UI_BuyTreasureHuntPoint" for reuse
        // checks.
        GameObject go = ShowPanel("Activity/UI_BuyTreasureHuntPoint");
        if (go == null)
        {
            return;
        }
        var view = go.GetComponent<BuyTreasureHuntPointView>();
        if (view != null)
        {
            view.Init(defaultCount, maxCount, callback);
        }
    }


    #region  show activity panel
    /// <summary>
    /// 显示活动列表。
    /// </summary>
    public GameObject ShowActivityView(ActivityID activityID = ActivityID.Invalid, Action closeCallcack = null)
    {
        // Returns the panel object even when it has no ActivityView; null comes back only when the
        // root is missing or loading fails.
        GameObject go = ShowPanel("Activity/UI_Activity");
        if (go == null)
        {
            return null;
        }
        var view = go.GetComponent<ActivityView>();
        // ActivityID.Invalid is the default argument and is passed through unchanged to Open.
        if (view != null)
        {
            view.Open(activityID,closeCallcack);
        }
        return go;
    }
    #endregion

    /// <summary>
    /// 显示首充界面
    /// </summary>
    public void ShowFirstPackageView(FirstPackageType packageType,Action closeCallback = null)
    {
        // Each package, member and popup helper below follows the same pattern: open modally, then
        // call Open on the view if it is present.
        GameObject go = ShowPanel("UI_FirstPackage");
        if (go == null)
        {
            return;
        }
        var view = go.GetComponent<FirstPackageView>();
        if (view != null)
        {
            view.Open(packageType,closeCallback);
        }
    }

    /// <summary>
    /// 显示每日大礼界面
    /// </summary>
    public void ShowDayPackageView(Action closeCallback = null)
    {
        GameObject go = ShowPanel("UI_DayPackage");
        if (go == null)
        {
            return;
        }
        var view = go.GetComponent<DayPackageView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

    /// <summary>
    /// 显示金币礼包界面
    /// </summary>
    public void ShowCoinPackageView(Action<bool> closeCallback = null)
    {
        GameObject go = ShowPanel("UI_CoinPackage");
        if (go == null)
        {
            return;
        }
        var view = go.GetComponent<CoinPackageView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

    /// <summary>
    /// 显示钻石礼包界面
    /// </summary>
    public void ShowDiamondPackageView(Action<bool> closeCallback = null)
    {
        GameObject go = ShowPanel("UI_DiamondPackage");
        if (go == null)
        {
            return;
        }
        var view = go.GetComponent<DiamondPackageView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

    /// <summary>
    /// 显示比赛复活礼包界面
    /// </summary>
    /// <param name="closeCallback"></param>
    public void ShowRelivePackageView(Action closeCallback = null)
    {
        GameObject go = ShowPanel("UI_RelivePackage");
        if (go == null)
        {
            return;
        }
        var view = go.GetComponent<RelivePackageView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

	/// <summary>
	/// 显示比赛中的复活礼包
	/// </summary>
	/// <param name="closeCallback">Close callback.</param>
	public InGameRelivePackageView ShowInGameRelivePackageView(Action closeCallback = null)
	{
		// Unlike the other package helpers, this one returns the view, which is null when the
		// root, prefab or component is missing.
		GameObject go = ShowPanel ("UI_InGameRelivePackage");
		if (go == null)
		{
			return null;
		}
		var view = go.GetComponent<InGameRelivePackageView>();
		if (view != null)
		{
			view.Open(closeCallback);
		}

        return view;
	}



    #region  vip
    /// <summary>
    /// 显示vip界面
    /// </summary>
    public void ShowVipView(Action closeCallback = null)
    {
        GameObject go = ShowPanel("UI_Vip");
        if (go == null)
        {
            return;
        }
        var view = go.GetComponent<VipView>();
        if (view != null)
        {
            view.Init(closeCallback);
        }
    }

    /// <summary>
    /// 显示 VIP 购买弹窗
    /// </summary>
    public void ShowVipPopupView(Action closeCallback = null)
    {

        // Only the Net platform gets the popup; any other platform falls back to the full VIP view
        // with the same callback.
        if (CommodityManager.Instance.Platform != PlatformType.Net)
        {
            ShowVipView(closeCallback);
            return;
        }

        GameObject go = ShowPanel("UI_VipPopup");
        if (go == null)
        {
            return;
        }

        var view = go.GetComponent<VipPopupView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

    #endregion

    /// <summary>
    /// 显示月卡购买弹窗
    /// </summary>
    public void ShowMonthCardPopupView(Action closeCallback = null)
    {

        GameObject go = ShowPanel("UI_MonthCardPopup");
        if (go == null)
        {
            return;
        }

        var view = go.GetComponent<MonthCardPopupView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

    #region  ds会员
    /// <summary>
    /// 显示白金会员购买弹窗
    /// </summary>
    public void ShowPlatinumMemberView(Action closeCallback = null)
    {
        GameObject go = ShowPanel("UI_PlatinumMember");
        if (go == null)
        {
            return;
        }

        var view = go.GetComponent<PlatinumMemberView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

    /// <summary>
    /// 显示钻石会员购买弹窗
    /// </summary>
    public void ShowDiamondMemberView(Action closeCallback = null)
    {
        GameObject go = ShowPanel("UI_DiamondMember");
        if (go == null)
        {
            return;
        }

        var view = go.GetComponent<DiamondMemberView>();
        if (view != null)
        {
            view.Open(closeCallback);
        }
    }

    /// <summary>
    /// 显示 DS会员 订阅弹窗
    /// </summary>
    public void ShowSubscriptionView()
    {
       // Opens the panel without initialising any view or keeping a reference to it.
       ShowPanel("UI_SubscriptionPanel");
    }
    /// <summary>
    /// 显示每日领取vip奖励界面
    /// </summary>
    public void ShowDayGiftVipAward(FreeGiftResource award)
    {
        GameObject go = ShowPanel("UI_DayGiftVipAward");
        if (go == null)
        {
            return;
        }

        var view = go.GetComponent<DayGiftVipAward>();
        if (view != null)
        {
            view.Open(award);
        }
    }

    #endregion

    /// <summary>
    /// Only forwards the flag to OnGarageShow subscribers; no panel is opened or closed here.
    /// </summary>
    public void GarageShow(bool isShow)
    {
        OnGarageShow.SafeCall(isShow) ;
    }
    /// <summary>
    /// 显示ios随机礼包界面
    /// </summary>
    public void ShowIOSRandomGift(Action<bool> callback)
    {
        // A missing view component leaves the panel open with the callback never passed on.
        GameObject go = this.ShowPanel("UI_IOSRandomGift");
        if (go == null)
            return;

        var iosRandomGiftView = go.GetComponent<IOSRandomGift>();
        if (iosRandomGiftView != null)
            iosRandomGiftView.Open(callback);
    }

    /// <summary>
    /// 显示崇拜值礼包界面
    /// </summary>
    public void ShowUserLayerPackageView(Action callback)
    {
        GameObject go = this.ShowPanel("UI_UserLayerPackage");
        if (go == null)
            return;

        var lulView = go.GetComponent<UserLayerPackageView>();
        if (lulView != null)
            lulView.Open(callback);
    }

    #region 奥斯卡

    /// <summary>
    /// 显示奥斯卡礼包界面
    /// </summary>
    public void ShowCheatPackageView(Action callback)
    {
        GameObject go = this.ShowPanel("UI_CheatPackage");
        if (go == null)
            return;

        var view = go.GetComponent<CheatPackageView>();
        if (view != null)
            view.Open(callback);
    }
    #endregion

    #region   third pay package
    /// <summary>
    /// 显示第三方支付礼包界面
    /// </summary>
    public void ShowThirdPayPackageView(Action callback)
    {
        GameObject go = this.ShowPanel("UI_ThirdPayPackage");
        if (go == null)
            return;

        var thirdPayPackageView = go.GetComponent<ThirdPayPackageView>();
        if (thirdPayPackageView != null)
            thirdPayPackageView.Open(callback);
    }
    #endregion

    /// <summary>
    /// 显示梯度商店购买确认框
    /// </summary>
    public void ShowConfirmBuyLadderShopView(string title, string description, Action confirmCallback)
    {
        // The view receives both texts and the confirm callback; no cancel callback is passed.
        GameObject go = this.ShowPanel("UI_ConfirmBuyLadderShop");
        if (go == null)
            return;

        var confirmBuyLadderShopView = go.GetComponent<ConfirmBuyLadderShopView>();
        if (confirmBuyLadderShopView != null)
            confirmBuyLadderShopView.Open(title, description, confirmCallback);
    }

    #region 比赛结束

    public void ShowEndlessResultView(bool isBestScore)
    {
        // Opened modally, so a result panel still present from an earlier run is reused and
        // reopened with the new flag.
        GameObject go = this.ShowPanel("UI_EndlessResult");
        if (go == null)
            return;

        var endlessResultView = go.GetComponent<EndlessResultView>();
        if (endlessResultView != null)
            endlessResultView.Open(isBestScore);
    }

    #endregion
    #endregion
    /// <summary>
    /// 获取UI标签物体
    /// </summary>
    /// <returns></returns>
    public GameObject FindUICanvas()
    {
        // Roots are tried in a fixed priority: the in-game UI, then the world map's parent, then
        // the main canvas, then scene objects named "Congratulations" and "UICanvas".
        // GameObject.Find only sees active objects, and a null result makes callers skip showing.
        if (RRApplication.Instance != null)
        {
            return RRApplication.Instance.UI.IngameUITransform.gameObject;
        }
        else if (RRMap.Instance != null)
        {
            return RRMap.Instance.WorldMap.transform.parent.gameObject;
        }
        else if (RRUIManager.Instance != null)
        {
            return RRUIManager.Instance.mainCanvas;
        }
        else
        {
            GameObject go = GameObject.Find("Congratulations");
            if (go != null)
            {
                return go;
            }
            return GameObject.Find("UICanvas");
        }
    }

    /// <summary>
    /// Types not listed fall through and do nothing, and the callback is used only for the Activity
    /// case.
    /// </summary>
    public void SkipToGameUI(UISkipTpye type, Action callback = null) {
        switch (type) {
            case UISkipTpye.DiamondShop:
                // Requires RRMap.Instance to exist; unlike FindUICanvas, there is no fallback
                // here.
                RRMap.Instance.WorldMap.ShowDiamondShopPanel ();
                break;
            case UISkipTpye.Activity:
                HUIManager.Instance.ShowActivityView (ActivityID.Invalid, callback);
                break;
            case UISkipTpye.Task:
                HUIManager.Instance.ShowTaskPanel();
                break;
        }
    }
}
