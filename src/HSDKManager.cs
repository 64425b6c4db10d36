/*
 * Gives game code one static entry point for login, payment, sharing, ads, analytics logging,
 * forum and local notifications on the native platform. Init chooses the IHSDK implementation from
 * the configured channel (HSDK_Debug for the debug channel, HSDK_Android otherwise) and, for two
 * channels, also creates one extra channel object. Nearly every other method forwards straight to
 * that implementation, so Init must run first. On one channel, payment calls are first gated by
 * the extra object's CheckPay. HSDKFlag holds the shared keys and codes that callers use to read
 * platform results, plus the ad block ids.
 */
using UnityEngine;

/// <summary>
/// Constants shared between callers and the platform layer. Groups reuse the same numbers, so a
/// value such as 100 means guest login or show-float-ad only by the context it is used in.
/// </summary>
public class HSDKFlag
{
    // playerPrefs
    public const string DEBUG_PREFS_SNS = "DEBUG_PREFS_SNS";
    public const string DEBUG_PREFS_PLAYER_ID = "DEBUG_PREFS_PLAYER_ID";
    public const string PREFS_SNS_AUTHENTICATED = "PREFS_SNS_AUTHENTICATED";


    // 弹出登录框，对应GetLoginType
    public const int LOGIN_TYPE_GUEST = 100;
    public const int LOGIN_TYPE_WEIXIN = 101;
    public const int LOGIN_TYPE_QQ = 102;
    public const int LOGIN_TYPE_MSDK_QUICKLY_LOGIN = 103;

    /* 广告相关标识 */
    public const int SHOW_FLOAT_AD_VIEW = 100;
    public const int HIDE_FLOAT_AD_VIEW = 101;
    public const int SHOW_START_AD_VIEW = 102;
    public const int SHOW_PAUSE_AD_VIEW = 103;

    // 通用平台返回两个值
    // 1. 自定义ID(callback string)，
    public const string MSG_STATUS_KEY = "STATUS";
    // 2.平台自定义数据，json字符串格式
    public const string MSG_STATUS_OK = "OK";
    public const string MSG_STATUS_ERROR = "Error";

    public const string MSG_ID_KEY = "ID";

    // 分享、语音邀请等回调参数
    public const string MSG_CHANNEL_KEY = "CHANNEL";
    /// <summary>
    /// When a share or invite fails, the reason is read under this key and compared with the Cancel
    /// or Timeout values below.
    /// </summary>
    public const string MSG_REASON_KEY = "REASON";
    public const string MSG_REASON_CANCEL = "Cancel";
    public const string MSG_REASON_TIMEOUT = "Timeout";

    // WeiChat UserInfo
    public const string MSG_USER_OPENID_KEY = "OPENID";
    public const string MSG_USER_NAME_KEY = "NAME";
    public const string MSG_USER_URL_KEY = "URL";
    public const string MSG_USER_DATA_KEY = "DATA";

    /**
     * 游戏声音的状态
     * =1时为打开   =2时为关闭
     */
    public const int SOUND_STATUS_ON = 1;
    public const int SOUND_STATUS_OFF = 2;
    public const int SOUND_STATUS_DEFAULT = 3;

    /// <summary>
    /// Opaque ad block ids, handed unchanged as blockId to IsVedioCached, ShowVideo or
    /// ShowInterstitialAd.
    /// </summary>
    public const string AD_HOME_GIFT = "MC4wNjYxMzIwMCAxNDczMjQ-ODJBREI4";		        // 领礼包
    public const string AD_LEVEL_REVIVE = "MC43OTc1MjQwMCAxNDczMjQ-ODJBREI4";		        // 复活
    public const string AD_FREE_LIVE = "MC4xNzQxMzIwMCAxNDczMjQ-ODJBREI4";			        // 免费生命
    public const string AD_COIN_DOUBLE = "MC4yNDk5OTEwMCAxNDczMjQ-ODJBREI4";			    // 金币双倍
	public const string AD_RACESHOP_GIFT = "MC4yODUwMDEwMCAxNDgzMDg-ODJBREI4";           // 商店入口
    public const string AD_TURNTABLE = "MC4xODM0MjkwMCAxNDgzMDg-ODJBREI4";		            // 转盘
    public const string AD_OPEN_CHEST = "MC4wMDI4MDQwMCAxNDgzMDg-ODJBREI4";		        // 开宝箱
    public const string AD_GAME_FINISH = "MC4wNzM3NzkwMCAxNDgzMDg-ODJBREI4";		        // 游戏结束
    public const string AD_GAME_PAUSE = "MC40MzI0ODMwMCAxNDgzMDg-ODJBREI4";			        // 暂停界面
    public const string AD_GAME_TO_MAP = "MC45NTE3MzcwMCAxNDgzMDg-ODJBREI4";		        // 结算返回主界面
    public const string AD_LEAGUE_TICKET = "MC4yNjkxOTgwMCAxNDg2OTY-ODJBREI4";		        // 联赛门票
    public const string AD_NORMAL_END = "MC44ODQxMzAwMCAxNDg3MDM-ODJBREI4";		            // 模式挑战
    public const string AD_ARENA_END = "MC44ODQxMzAwMCAxNDg3MDM-ODJBREI4";		            // 竞速
	public const string AD_GET_CAR = "MC4zMzM2MTUwMCAxNDg3NjY-NEM1RjVF";                    // 新车获取
	public const string AD_LEVEL_REVIVE_ENDLESS = "MC41NjA4MDcwMCAxNDkwNTg-NEM1RjVF";       // 无尽模式复活

}


/// <summary>
/// All state is static. sdk stays null until Init, so any forwarding method called earlier throws
/// NullReferenceException, except SetNotification and RemoveAllActiveNotification, which return
/// quietly.
/// </summary>
public class HSDKManager
{

    /// <summary>
    /// Subscribers receive the user id passed to OnInvited; with no subscriber that call does
    /// nothing.
    /// </summary>
    public static System.Action<string> onInvited;

    private static HSDK_Android_SNS _snsSDK;
    private static HSDK_Android_Meizu _meizuSDK;
    /// <summary>
    /// These are non-null only after Init on their matching channel and stay null elsewhere; Pay
    /// and its variants touch snsSDK only on its own channel.
    /// </summary>
    public static HSDK_Android_SNS snsSDK { get { return _snsSDK; } }
    public static HSDK_Android_Meizu meizuSDK { get { return _meizuSDK; } }

    private static IHSDK sdk;
    public static void Init()
    {
        // Each call to Init replaces sdk with a fresh object and runs that object's Init.
        if (GameConfig.instance.channel == Channel.debug)
            sdk = new HSDK_Debug();
        else
            sdk = new HSDK_Android();
        sdk.Init();

        // At most one of the two extra objects is created, depending on the channel.
        if (GameConfig.instance.channel == Channel.tencent_jp)
        {
            _snsSDK = new HSDK_Android_SNS();
            _snsSDK.Init();
        }
        else if (GameConfig.instance.channel == Channel.meizu)
        {
            _meizuSDK = new HSDK_Android_Meizu();
            _meizuSDK.Init();
        }
    }

    public static void InitAdvertisement() {
        sdk.InitAdvertisement();
    }

    public static bool IsNativeInited() {
        return sdk.IsNativeInited();
    }

    // 初始化Bugly信息
    public static void InitBuglySDK() {
        sdk.InitBuglySDK();
    }

    // 包体版本号
    public static string GetVersion()
    {
        return sdk.GetVersion();
    }

    // 进入游戏的初始化操作
    public static void Login(BFCallback callBack)
    {
        sdk.Login(callBack);
    }

    public static int GetSoundStatus()
    {
        return sdk.GetSoundStatus();
    }

    /**
     * 暂停游戏时调用
     */
    public static void OnGamePause()
    {
        sdk.OnGamePause();
    }

    public static string GetChannelId()
    {
        return sdk.GetChannelId();
    }

    public static bool IsTraditionalChinese()
    {
        return sdk.IsTraditionalChinese();
    }

    public static void CallPhone(string phoneNumber)
    {
        sdk.CallPhone(phoneNumber);
    }

    public static bool IsWXAppInstalled()
    {
        return sdk.IsWXAppInstalled();
    }

    // QQ SDK -------start---------
    public static void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline)
    {
        sdk.ShareQQ(callback, title, content, img, isShareToTimeline);
    }

    public static void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline, string url)
    {
        sdk.ShareQQ(callback, title, content, img, isShareToTimeline, url);
    }

    public static void QQInvite(BFCallback callback, string type)
    {
        sdk.QQInvite(callback, type);
    }
    // QQ SDK -------end---------

    // WeChat SDK -------start---------
    public static void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline)
    {
        sdk.ShareWeChat(callback, title, content, desc, img, isShareToTimeline);
    }

    public static void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline, string url)
    {
        sdk.ShareWeChat(callback, title, content, desc, img, isShareToTimeline, url);
    }

    /// <summary>
    /// This overload sends only the callback id; the platform side decides what is shared.
    /// </summary>
    public static void ShareWeChat(BFCallback callback)
    {
        sdk.ShareWeChat(callback);
    }

    public static void WeChatInvite(BFCallback callback, string type)
    {
        sdk.WeChatInvite(callback, type);
    }

    public static void OnInvited(string userId)
    {
        if (null != onInvited)
        {
            onInvited(userId);
        }
    }

    public static void GetWeChatUserInfo(BFCallback callback) {
        sdk.GetWeChatUserInfo(callback);
    }

    // WeChat SDK -------end---------

    public static void ShowExit(BFCallback callBack) {
        sdk.ShowExit(callBack);
    }

    // SIM信息
    public static int GetSimCardOperator() {
        return sdk.GetSimCardOperator();
    }

	// 当没有认证的时候，先认证后执行
	private static void _Excute(System.Action onAdjustSuccess, System.Action onAdjustFail)
    {
        if (!HAccountManager.Instance.IsAuthenticated)
        {
            HAccountManager.Instance.Authenticate((isSuccess) =>
            {
                if (isSuccess)
                    onAdjustSuccess.SafeCall();
                else
                    onAdjustFail.SafeCall();
            });
        }
        else
        {
            onAdjustSuccess.SafeCall();
        }
    }

    // 日本TGP特殊处理
    public static void Pay(BFCallback callback, string id)
    {
        if (GameConfig.instance.channel == Channel.tencent_jp)
        {
            if (snsSDK.CheckPay())
                sdk.Pay(callback, id);
        }
        else
        {
            sdk.Pay(callback, id);
        }
    }

    /// <summary>
    /// 给渠道用的
    /// </summary>
    public static void ChannelPay(BFCallback callback, string id, int payType)
    {
        if (GameConfig.instance.channel == Channel.tencent_jp)
        {
            if (snsSDK.CheckPay())
                sdk.ChannelPay(callback, id, payType);
        }
        else
        {
            sdk.ChannelPay(callback, id, payType);
        }
    }

    /// <summary>
    /// 给厅游戏用的
    /// </summary>
    public static void LedouPay(BFCallback callback, string id, int methodId, float discount)
    {
        if (GameConfig.instance.channel == Channel.tencent_jp)
        {
            if (snsSDK.CheckPay())
                sdk.LedouPay(callback, id, methodId, discount);
        }
        else
        {
            sdk.LedouPay(callback, id, methodId, discount);
        }
    }

    public static void ShowRedeemView(BFCallback callback)
    {
        sdk.ShowRedeemView(callback);
    }

    public static void QuerySubscription(BFCallback callback)
    {
        sdk.QuerySubscription(callback);
    }

    public static void CheckPurchasedItems(BFCallback callback)
    {
        sdk.CheckPurchasedItems(callback);
    }

    public static byte[] CreateQRCode(string content, int width, int height)
    {
        return sdk.CreateQRCode(content, width, height);
    }

    public static void ScanQRCode(BFCallback callback)
    {
        sdk.ScanQRCode(callback);
    }

    public static void SearchNearby(BFCallback callback, int radius, bool isNearToFar, int pageIndex, int pageSize)
    {
        sdk.SearchNearby(callback, radius, isNearToFar, pageIndex, pageSize);
    }

    public static void DlogMoneyFlow(int level, int iMoneyType, int iMoney, int afterMoney, int addOrReduce, int reason, int subReason, string extStr1)
    {
        sdk.DlogMoneyFlow(level, iMoneyType, iMoney, afterMoney, addOrReduce, reason, subReason, extStr1);
    }

    /// <summary>
    /// 记录玩家购买道具流水
    /// </summary>
    public static void DlogItemMoneyFlow(int iGoodsType, int iGoodsId, int count, int iMoney, int level, int moneyType, string extStr1)
    {
        sdk.DlogItemMoneyFlow(iGoodsType, iGoodsId, count, iMoney, level, moneyType, extStr1);
    }

    /// <summary>
    /// 记录玩家增减道具流水
    /// </summary>
    public static void DlogItemFlow(int iGoodsType, int iGoodsId, int afterCount, int count, int reason, int subReason, int isAdd, string extStr1 = "")
    {
        sdk.DlogItemFlow(iGoodsType, iGoodsId, afterCount, count, reason, subReason, isAdd, extStr1);
    }

    /// <summary>
    /// 记录社交类系统流水
    /// </summary>
    public static void DlogSnsFlow(int recNum, int count, int sNSType, int sNSSubType, string extStr1)
    {
        sdk.DlogSnsFlow(recNum, count, sNSType, sNSSubType, extStr1);
    }

    public static void DlogRoundFlow(int battleID, int battleType, int roundScore, int roundTime, int result, int rank, int gold, string extStr1)
    {
        sdk.DlogRoundFlow(battleID, battleType, roundScore, roundTime, result, rank, gold, extStr1);
    }

    /// <summary>
    /// 记录自定义事件
    /// </summary>
    public static void DlogCustomEventFlow(string eventId, string eventParam = "", string eventParamValue = "", string extStr1 = "")
    {
        // Null or empty event ids are dropped here and never reach the platform.
        if (string.IsNullOrEmpty(eventId))
            return;
        sdk.DlogCustomEventFlow(eventId, eventParam, eventParamValue, extStr1);
    }

    public static void DlogLoadingCompleted(int loadingTime)
    {
        sdk.DlogLoadingCompleted(loadingTime);
    }

    public static bool IsVedioCached(string blockId)
    {
        return sdk.IsVedioCached(blockId);
    }

    public static void ShowVideo(BFCallback callback, string blockId)
    {
        sdk.ShowVideo(callback, blockId);
    }

    public static void ShowInterstitialAd(string blockId)
    {
        sdk.ShowInterstitialAd(blockId);
    }

    public static bool IsSupportLive()
    {
        return sdk.IsSupportLive();
    }

    public static void StartBroadcasting(BFCallback callback)
    {
        sdk.StartBroadcasting(callback);
    }

    public static void PauseBroadcast()
    {
        sdk.PauseBroadcast();
    }

    public static void ResumeBroadcast()
    {
        sdk.ResumeBroadcast();
    }

    public static bool IsBroadcastPaused()
    {
        return sdk.IsBroadcastPaused();
    }

    public static bool IsBroadcasting()
    {
        return sdk.IsBroadcasting();
    }

    public static void StopBroadcastWithHandler(BFCallback callback)
    {
        sdk.StopBroadcastWithHandler(callback);
    }

    public static void CopyToClipboard(string content)
    {
        sdk.CopyToClipboard(content);
    }

    // 启动BBS
    public static void BBS_StartBbsSdkMain()
    {
        sdk.BBS_StartBbsSdkMain();
    }

    // 获取公告栏里未读的公告条数
    public static void BBS_GetBbsNoticeCount(BFCallback callback)
    {
        sdk.BBS_GetBbsNoticeCount(callback);
    }

    // 试剂剩余关中吐槽
    public static void BBS_ShowGameStageComment(int gameStage)
    {
        sdk.BBS_ShowGameStageComment(gameStage);
    }

    // 进入公告栏的选中的公告
    public static void BBS_EnterBbsNotice(string noticeID)
    {
        sdk.BBS_EnterBbsNotice(noticeID);
    }

    // 显示游戏论坛入口
    public static void BBS_ShowEntrance()
    {
        sdk.BBS_ShowEntrance();
    }

    // 设置是否显示论坛入口
    public static void BBS_SetEntranceShowFlag(bool flag)
    {
        sdk.BBS_SetEntranceShowFlag(flag);
    }

    // 清理论坛SDK
    public static void BBS_Clear()
    {
        sdk.BBS_Clear();
    }

    /// <summary>
    /// Schedules two daily repeating reminders measured from the current time. The sign-in reminder
    /// is always scheduled; the arena/energy reminder only outside 19:00–21:59. Nothing is
    /// scheduled unless the is_notification_open switch is 1 or more, and it defaults to 0. Each
    /// delay is the seconds from now to the target, truncated by the int cast.
    /// </summary>
    public static void SetAllNotification()
    {
        // 开关
        if (HSwitchManager.GetOrDefault("is_notification_open", 0) < 1)
            return;

        var now = HTimeManager.Now;
        var todaySigned = ActivityManager.instance.CheckTodaySigned();

        // 每日签到提醒
        var dayGiftSecond = new System.DateTime(now.Year, now.Month, now.Day, 14, 0, 0);
        // The sign-in reminder is for 14:00, moved to tomorrow if today is already signed or the
        // hour is 14 or later. For example, at 10:00 with no sign-in, the delay is 4h, which is 14400
        // s.
        if (todaySigned || now.Hour >= 14)
            dayGiftSecond = dayGiftSecond.AddDays(1);
        // Passing true makes this repeat daily after its first firing; on Android the repeat
        // interval is 86400 seconds.
        SetNotification((int)(dayGiftSecond - now).TotalSeconds, TextLocalization.Localize("notification_title"), TextLocalization.Localize("notification_daygift_content"), null, true);

        // 竞速提醒，精力满提醒
        if (now.Hour < 19 || now.Hour > 21)
        {
            var arenaSecond = new System.DateTime(now.Year, now.Month, now.Day, 19, 0, 0);
            var timeUpperSecond = new System.DateTime(now.Year, now.Month, now.Day, 22, 0, 0);
            System.DateTime notificationTime;
            // From 22:00 on, the next slot is tomorrow at 19:00.
            if (now.Hour > 21)
            {
                notificationTime = arenaSecond.AddDays(1);
            }
            else
            {
                // Before 19:00 the reminder follows when energy is full: now plus the seconds
                // ArenaManager reports. A time before 19:00 moves to 19:00, a time after 22:00
                // moves to tomorrow at 19:00, and anything else is kept. For example, at 15:00
                // with 18000 s left, energy is full at 20:00, inside the window, so the delay is
                // 18000 s.
                var leftSecond = ArenaManager.Instance.GetMinFreeTimeSeconds();
                var energyUpperSecond = now.AddSeconds(leftSecond);
                if (energyUpperSecond < arenaSecond)
                    notificationTime = arenaSecond;
                else if (energyUpperSecond > timeUpperSecond)
                    notificationTime = arenaSecond.AddDays(1);
                else
                    notificationTime = energyUpperSecond;
            }
            SetNotification((int)(notificationTime - now).TotalSeconds, TextLocalization.Localize("notification_title"), TextLocalization.Localize("notification_arena_content"), null, true);
        }
    }


    /// <summary>
    /// 设置本地通知
    ///delay 多少秒后提醒
    ///title 标题
    ///message 内容
    ///sound 声音
    /// </summary>
    public static void SetNotification(int delay, string title, string message, string sound, bool isRepeatDay)
    {
        if (sdk == null)
            return;
        sdk.SetNotification(delay, title, message, sound, isRepeatDay);
    }

    /// <summary>
    /// 移除所有已经激活的通知
    /// </summary>
    public static void RemoveAllActiveNotification()
    {
        if (sdk == null)
            return;
        sdk.RemoveAllActiveNotification();
    }

    public static void ShowReview()
    {
        sdk.ShowReview();
    }
}
