/*
 * Implements IHSDK on Android by calling into Java through Unity's AndroidJavaObject bridge. Init
 * fetches the current Unity activity and singleton managers for video ads, interstitial ads,
 * analytics logging and the forum, then clears active notifications. Most other methods are a
 * single Call on one of these objects, so Init must come first. Methods that expect an answer
 * register their BFCallback with HCallbackHelper and pass the returned string id to Java instead
 * of the delegate. Live broadcast, subscription, purchase check and review are answered locally
 * with no native call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SDK接口
/// </summary>
public class HSDK_Android: IHSDK
{
    /// <summary>
    /// GetChannelId returns this when the activity reports no channel id.
    /// </summary>
    const string TEST_CHANNEL = "TEST0000000";
    /// <summary>
    /// Cache for GetChannelId; it stays empty until the first request.
    /// </summary>
    string _channelId;

    /// <summary>
    /// Set only to true once the native side confirms; a false answer is not cached, so the next
    /// call asks again.
    /// </summary>
    bool _isNativeInited;

    // 广告相关
    AndroidJavaObject currentActivity;
    AndroidJavaObject vedioAdManager;
    AndroidJavaObject interstitalAdManager;
	AndroidJavaObject dlogManager;
	AndroidJavaObject bbsManager;

	/* ---------   广告相关    -----------*/
	bool _adInited = false;

    /// <summary>
    /// Java class whose static methods schedule and clear local notifications; it is looked up anew
    /// on each use.
    /// </summary>
    string localNotificationClassName = "np.dalnorex.horizonchase.notification.LocalNotificationsManager";

    /// <summary>
    /// Returns early when currentActivity is already set, so repeated calls keep the first objects.
    /// Each manager comes from its Java class's static getInstance.
    /// </summary>
    public void Init()
    {
        if (currentActivity != null) return;
        var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = actClass.GetStatic<AndroidJavaObject>("currentActivity");

        actClass = new AndroidJavaClass("np.dalnorex.horizonchase.VedioAdManager");
        vedioAdManager = actClass.CallStatic<AndroidJavaObject>("getInstance");

        actClass = new AndroidJavaClass("np.dalnorex.horizonchase.InterstitalAdManager");
        interstitalAdManager = actClass.CallStatic<AndroidJavaObject>("getInstance");

        actClass = new AndroidJavaClass("np.dalnorex.horizonchase.DlogManager");
        dlogManager = actClass.CallStatic<AndroidJavaObject>("getInstance");

		actClass = new AndroidJavaClass("np.dalnorex.horizonchase.BbsManager");
		bbsManager = actClass.CallStatic<AndroidJavaObject>("getInstance");

		// Active notifications are removed whenever Init completes its first run.
		RemoveAllActiveNotification();
	}

	/// <summary>
	/// 初始化广告
	/// </summary>
	public void InitAdvertisement()
	{
		// Prevents a second native InitAdvertisement. IsVedioCached reports false until this has
		// run, but ShowVideo and ShowInterstitialAd do not check it.
		if (_adInited)
			return;

		currentActivity.Call("InitAdvertisement");
		_adInited = true;
	}

	public bool IsNativeInited() {
        if (!_isNativeInited) {
            _isNativeInited = currentActivity.Call<bool>("IsNativeInited");
        }

        return _isNativeInited;
    }

    public void InitBuglySDK()
    {
        // Bugly is set up only for Channel.whale. Debug mode is on in every environment other than
        // publish, both in the C# agent and in the native call.
        if (GameConfig.instance.channel == Channel.whale) {
            var ConfigDebugMode = !(GameConfig.instance.environment == DeliverEnvironment.publish);
            BuglyAgent.ConfigDebugMode(ConfigDebugMode);
            currentActivity.Call("InitBugly", "YOUR_BUGLY_APP_ID", HBundleVersion.Version, ConfigDebugMode);
            BuglyAgent.EnableExceptionHandler();
        }
    }
    
    public string GetVersion()
    {
        string version = currentActivity.Call<string>("GetVersion");
        // A null or empty native answer falls back to CurrentBundleVersion.Version.
        if (string.IsNullOrEmpty(version))
        {
            return CurrentBundleVersion.Version;
        }
        return version;
    }

    public void Login(BFCallback callback)
    {
        // Both branches call the native Init with a registered callback; the only difference is
        // the number given to the callback registry, 1 when offline and 7 otherwise.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 1);
            currentActivity.Call("Init", callbackId);
        }
        else {
            string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 7);
            currentActivity.Call("Init", callbackId);
        }
    }

    public int GetSoundStatus()
    {
        return currentActivity.Call<int>("GetSoundStatus");
    }

    /**
     * 暂停游戏时调用
     */
    public void OnGamePause()
    {
        currentActivity.Call("OnGamePause");
    }

    public string GetChannelId()
    {
        // The native side is asked only while the cache is empty. Because the fallback is
        // non-empty, it is asked at most once per instance.
        if (string.IsNullOrEmpty(_channelId))
        {
            string tmp = currentActivity.Call<string>("GetChannelId");
            if (string.IsNullOrEmpty(tmp))
                _channelId = TEST_CHANNEL;
            else
                _channelId = tmp;
        }
        return _channelId;
    }

	public bool IsTraditionalChinese()
    {
        // Decided from Unity's system language, without a native call.
        return Application.systemLanguage == SystemLanguage.ChineseTraditional;
    }

    public void CallPhone(string phoneNumber)
    {
        currentActivity.Call("CallPhone", phoneNumber);
    }

    public bool IsWXAppInstalled()
    {
        return currentActivity.Call<bool>("IsWXAppInstalled");
    }

    // QQ SDK -------start---------
    public void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline)
    {
        // The callback registry returns a string id, and Java receives that id rather than the
        // delegate; the other callback methods below follow this pattern.
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("ShareQQ", callbackId, title, content, img, isShareToTimeline);
    }

    public void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline, string url)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("ShareQQ", callbackId, title, content, img, isShareToTimeline, url);
    }

    public void QQInvite(BFCallback callback, string type)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("QQInvite", callbackId, type);
    }

    // QQ SDK -------end---------

    // WeChat SDK -------start---------
    public void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("ShareWeChat", callbackId, title, content, desc, img, isShareToTimeline);
    }

    public void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline, string url)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("ShareWeChat", callbackId, title, content, desc, img, isShareToTimeline, url);
    }

    public void ShareWeChat(BFCallback callback)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("ShareWeChat", callbackId);
    }

    public void WeChatInvite(BFCallback callback, string type)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("WeChatInvite", callbackId, type);
    }

    public void GetWeChatUserInfo(BFCallback callback)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        currentActivity.Call("GetWeChatUserInfo", callbackId);
    }

    // WeChat SDK -------end---------

    public void ShowExit(BFCallback callback) {
        currentActivity.Call("ShowExit", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0));
    }

    // SIM信息
    public int GetSimCardOperator()
    {
        return currentActivity.Call<int>("GetSimCardOperator");
    }

    public void Pay(BFCallback callback, string id)
    {
        // The registered id goes first, then the product id.
        currentActivity.Call("Pay", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0), id);
    }

    /// <summary>
    /// 给渠道用的
    /// </summary>
    public void ChannelPay(BFCallback callback, string id, int payType)
    {
        currentActivity.Call("ChannelPay", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0), id, payType);
    }

    /// <summary>
    /// 给厅游戏用的
    /// </summary>
    public void LedouPay(BFCallback callback, string id, int methodId, float discount)
    {
        currentActivity.Call("LedouPay", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0), id, methodId, discount);
    }

    public void ShowRedeemView(BFCallback callback)
    {
        currentActivity.Call("ShowRedeemView", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0));
    }

    public void QuerySubscription(BFCallback callback)
    {
        // Answers at once, on the caller's thread, with STATUS set to Error and no native call;
        // CheckPurchasedItems does the same.
        callback(new Dictionary<string, object> { { HSDKFlag.MSG_STATUS_KEY, HSDKFlag.MSG_STATUS_ERROR } });
    }

    public void CheckPurchasedItems(BFCallback callback)
    {
        callback(new Dictionary<string, object> { { HSDKFlag.MSG_STATUS_KEY, HSDKFlag.MSG_STATUS_ERROR } });
    }

    public byte[] CreateQRCode(string content, int width, int height)
    {
        return currentActivity.Call<byte[]>("CreateQRCode", content, width, height);
    }

    public void ScanQRCode(BFCallback callback)
    {
        // Registered with 10 instead of the 0 most callbacks use; SearchNearby also uses 10.
        currentActivity.Call("ScanQRCode", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 10)); // WECHAT_QR_SCAN
    }

    public void SearchNearby(BFCallback callback, int radius, bool isNearToFar, int pageIndex, int pageSize)
    {
        currentActivity.Call("SearchNearby", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 10), radius, isNearToFar, pageIndex, pageSize); // TENCENT_MAP_SEARCH_NEARBY
    }

    public void DlogMoneyFlow(int level, int iMoneyType, int iMoney, int afterMoney, int addOrReduce, int reason, int subReason, string extStr1)
    {
        // Each Dlog method forwards its arguments, in order, to the analytics manager fetched in
        // Init.
        dlogManager.Call("DlogMoneyFlow", level, iMoneyType, iMoney, afterMoney, addOrReduce, reason, subReason, extStr1);
    }


    public void DlogItemMoneyFlow(int iGoodsType, int iGoodsId, int count, int iMoney, int level, int moneyType, string extStr1)
    {
        dlogManager.Call("DlogItemMoneyFlow", iGoodsType, iGoodsId, count, iMoney, level, moneyType, extStr1);
    }

    public void DlogItemFlow(int iGoodsType, int iGoodsId, int afterCount, int count, int reason, int subReason, int isAdd, string extStr1)
    {
        dlogManager.Call("DlogItemFlow", iGoodsType, iGoodsId, afterCount, count, reason, subReason, isAdd, extStr1);
    }

    public void DlogSnsFlow(int recNum, int count, int sNSType, int sNSSubType, string extStr1)
    {
        dlogManager.Call("DlogSnsFlow", recNum, count, sNSType, sNSSubType, extStr1);
    }

    public void DlogRoundFlow(int battleID, int battleType, int roundScore, int roundTime, int result, int rank, int gold, string extStr1)
    {
        dlogManager.Call("DlogRoundFlow", battleID, battleType, roundScore, roundTime, result, rank, gold, extStr1);
    }

    /// <summary>
    /// 记录自定义事件
    /// </summary>
    public void DlogCustomEventFlow(string eventId, string eventParam, string eventParamValue, string extStr1)
    {
        dlogManager.Call("DlogCustomEventFlow", eventId, eventParam, eventParamValue, extStr1);
    }

    public void DlogLoadingCompleted(int loadingTime)
    {
        dlogManager.Call("DlogLoadingCompleted", loadingTime);
    }

    /* -----------   视频广告  --------------- */
    public bool IsVedioCached(string blockId)
    {
		if (_adInited)
			return vedioAdManager.Call<bool>("IsVedioCached", blockId);

		return false;
	}

    public void ShowVideo(BFCallback callback, string blockId)
    {
        string callbackId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
        vedioAdManager.Call("ShowVideo", callbackId, blockId);
    }

    public void ShowInterstitialAd(string blockId)
    {
        interstitalAdManager.Call("ShowInterstitialAd", blockId);
    }

    /// <summary>
    /// Live broadcasting is unsupported here. The query methods return false and the control
    /// methods do nothing, so StopBroadcastWithHandler never calls its callback.
    /// </summary>
    public bool IsSupportLive()
    {
        return false;
    }

    public void StartBroadcasting(BFCallback callback)
    { 
    
    }

    public void PauseBroadcast()
    { 
    }

    public void ResumeBroadcast()
    { 
    }

    public bool IsBroadcastPaused()
    {
        return false;
    }

    public bool IsBroadcasting()
    {
        return false;
    }

    public void StopBroadcastWithHandler(BFCallback callback)
    {
    }

    public void CopyToClipboard(string content)
    {
        // A temporary Java helper is created for each copy and disposed right after, releasing its
        // Java reference.
        var tmp = new AndroidJavaObject("np.dalnorex.horizonchase.ClipboardTools");
        tmp.Call("copyTextToClipboard", currentActivity, content);
        tmp.Dispose();
    }

	// 启动BBS
	public void BBS_StartBbsSdkMain()
	{
		// The first argument is true outside the publish environment; ShowGameStageComment,
		// EnterBbsNotice and ShowEntrance pass the same flag.
		bbsManager.Call("StartBbsSdkMain", !(GameConfig.instance.environment == DeliverEnvironment.publish));
	}

	// 获取公告栏里未读的公告条数
	public void BBS_GetBbsNoticeCount(BFCallback callback)
	{
		bbsManager.Call("GetBbsNoticeCount", HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0));
	}
    
	// 试剂剩余关中吐槽
	public void BBS_ShowGameStageComment(int gameStage)
	{
		bbsManager.Call("ShowGameStageComment", GameConfig.instance.environment != DeliverEnvironment.publish, gameStage);
	}

	// 进入公告栏的选中的公告
	public void BBS_EnterBbsNotice(string noticeID)
	{
		bbsManager.Call("EnterBbsNotice", GameConfig.instance.environment != DeliverEnvironment.publish, noticeID);
	}

	// 显示游戏论坛入口
	public void BBS_ShowEntrance()
	{
		bbsManager.Call("ShowEntrance", GameConfig.instance.environment != DeliverEnvironment.publish);
	}

	// 设置是否显示论坛入口
	public void BBS_SetEntranceShowFlag(bool flag)
	{
		// No environment flag is passed here or in Clear.
		bbsManager.Call("SetEntranceShowFlag", flag);
	}

	// 清理论坛SDK
	public void BBS_Clear()
	{
		bbsManager.Call("Clear");
	}

	/// <summary>
	/// With isRepeatDay, the notification repeats every 86400 seconds (one day) after the first
	/// delay; otherwise it fires once. sound may be null, as SetAllNotification passes it.
	/// </summary>
	public void SetNotification(int delay, string title, string message, string sound, bool isRepeatDay)
	{
        AndroidJavaClass obj = new AndroidJavaClass(localNotificationClassName);
        if (obj != null)
        {
            if (isRepeatDay)
            {
                obj.CallStatic("SetRepeatingNotification", delay, title, message, sound, 86400);
            }
            else
            {
                obj.CallStatic("SetNotification", delay, title, message, sound);
            }
        }
    }

    /// <summary>
    /// Init also calls this, so startup and HSDKManager's wrapper share this path.
    /// </summary>
    public void RemoveAllActiveNotification()
	{
        AndroidJavaClass obj = new AndroidJavaClass(localNotificationClassName);
        if (obj != null)
        {
            obj.CallStatic("RemoveAllActiveNotifications");
        }
	}

    /// <summary>
    /// Does nothing on Android.
    /// </summary>
    public void ShowReview()
	{
    }

}
