/*
 * Declares the platform bridge the game calls for SDK setup, login, sharing, payment, QR codes,
 * analytics logging, BBS features, ads, live broadcast, clipboard, notifications and review
 * prompts. Operations with results reported later take a BFCallback, while quick queries return
 * bool, int, string or byte values directly.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IHSDK
{
    void Init();

    void InitAdvertisement();

    bool IsNativeInited();

    void InitBuglySDK();

    string GetVersion();

    void Login(BFCallback callback);

    int GetSoundStatus();

    void OnGamePause();

    void ShowExit(BFCallback callback);

    string GetChannelId();

    void CallPhone(string phoneNumber);

    bool IsTraditionalChinese();

    bool IsWXAppInstalled();

    void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline);

    /// <summary>
    /// Adds a url to the otherwise identical ShareQQ overload; ShareWeChat pairs the same way and
    /// also has a callback-only form.
    /// </summary>
    void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline, string url);

    void QQInvite(BFCallback callback, string type);

    void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline);

    void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline, string url);

    void ShareWeChat(BFCallback callback);

    void WeChatInvite(BFCallback callback, string type);

    void GetWeChatUserInfo(BFCallback callback);

    int GetSimCardOperator();

    /// <summary>
    /// The three payment entry points each take a product id and a callback; ChannelPay adds a pay
    /// type, LedouPay a method id and a float discount.
    /// </summary>
    void Pay(BFCallback callback, string id);

    void ChannelPay(BFCallback callback, string id, int payType);

    void LedouPay(BFCallback callback, string id, int methodId, float discount);

    void ShowRedeemView(BFCallback callback);

    void QuerySubscription(BFCallback callback);

    void CheckPurchasedItems(BFCallback callback);

    /// <summary>
    /// Returns the QR code directly as bytes of the given width and height, whereas ScanQRCode
    /// reports its result through the callback.
    /// </summary>
    byte[] CreateQRCode(string content, int width, int height);

    void ScanQRCode(BFCallback callback);

    void SearchNearby(BFCallback callback, int radius, bool isNearToFar, int pageIndex, int pageSize);

    /// <summary>
    /// The Dlog methods pass records as integer codes with one extension string each, and none
    /// returns a value.
    /// </summary>
    void DlogMoneyFlow(int level, int iMoneyType, int iMoney, int afterMoney, int addOrReduce, int reason, int subReason, string extStr1);

    void DlogItemMoneyFlow(int iGoodsType, int iGoodsId, int count, int iMoney, int level, int moneyType, string extStr1);

    void DlogItemFlow(int iGoodsType, int iGoodsId, int afterCount, int count, int reason, int subReason, int isAdd, string extStr1);

    void DlogSnsFlow(int recNum, int count, int sNSType, int sNSSubType, string extStr1);

    void DlogRoundFlow(int battleID, int battleType, int roundScore, int roundTime, int result, int rank, int gold, string extStr1);

    void DlogCustomEventFlow(string eventId, string eventParam, string eventParamValue, string extStr1);

    void DlogLoadingCompleted(int loadingTime);

    void BBS_StartBbsSdkMain();

    void BBS_GetBbsNoticeCount(BFCallback callback);

    void BBS_ShowGameStageComment(int gameStage);

    void BBS_EnterBbsNotice(string noticeID);

    void BBS_ShowEntrance();

    void BBS_SetEntranceShowFlag(bool flag);

    void BBS_Clear();

    /// <summary>
    /// Video availability and display are both keyed by blockId; ShowInterstitialAd takes a blockId
    /// but no callback.
    /// </summary>
    bool IsVedioCached(string blockId);

    void ShowVideo(BFCallback callback, string blockId);

    void ShowInterstitialAd(string blockId);

    bool IsSupportLive();

    /// <summary>
    /// Starting and stopping a broadcast report through callbacks, while pause, resume and the two
    /// state queries act directly.
    /// </summary>
    void StartBroadcasting(BFCallback callback);

    void PauseBroadcast();

    void ResumeBroadcast();

    bool IsBroadcastPaused();

    bool IsBroadcasting();

    void StopBroadcastWithHandler(BFCallback callback);

    void CopyToClipboard(string content);

    void SetNotification(int delay, string title, string message, string sound, bool isRepeatDay);

    void RemoveAllActiveNotification();

    void ShowReview();
}
