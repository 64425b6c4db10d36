/*
 * Implements IHSDK without any native SDK. Most calls either do nothing or answer their BFCallback
 * at once with a fixed result dictionary, so those callbacks run synchronously before the method
 * returns. A few calls touch real game state. Login reads the account or config user id. Pay
 * stores a subscription flag in PlayerPrefs, which QuerySubscription reads back, and hands the
 * purchase to MainCamera. ShowExit also goes through MainCamera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HSDK_Debug : IHSDK {
    public HSDK_Debug() {

    }
    public void Init() {
    }

    public void InitAdvertisement() { 

    }

    public bool IsNativeInited()
    {
        // Reports the native layer as ready at once, so callers never wait before using the other
        // methods.
        return true;
    }

    public void InitBuglySDK() {

    }

	public string GetVersion()
	{
		return CurrentBundleVersion.Version;
	}

    public void Login(BFCallback callback) {
        // When offline, the callback gets only STATUS Error with no ID. Otherwise the account
        // manager's user id is used, with GameConfig's user id as the fallback when it is null or
        // empty; CHANNEL is always 1.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            Dictionary<string, object> result = new Dictionary<string, object>()
            {
                {"STATUS", "Error"}
            };
            callback(result);
            return;
        }
        string uid = HAccountManager.Instance.UserId;
        if(string.IsNullOrEmpty(uid))
        {
            uid = GameConfig.instance.userId;
        }
        Dictionary<string, object> result2 = new Dictionary<string, object>(){
            {"STATUS", "OK"},
            {"ID", uid},
            {"CHANNEL", 1},
        };
        callback(result2);
    }

    public int GetSoundStatus() {
        return 3;
    }

    public void OnGamePause()
    {
    }

	public string GetChannelId() {
		// The channel id comes from GameConfig rather than from native code.
		return GameConfig.instance.nativeChannel;
	}

    public bool IsTraditionalChinese()
    {
        return true;
    }

    public void CallPhone(string phoneNumber) {
        // Shows a hint naming the number instead of placing a call.
        HHintPanel.Show("已拨打：" + phoneNumber, 3);
    }
    //----------------Share------------------//
    public bool IsWXAppInstalled() {
        return true;
    }
    //--------------ShareQQ---------------//
    public void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline)
    {
        // Both ShareQQ overloads and QQInvite ignore their arguments and report OK without sharing
        // anything.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"}
        };
        callback(result);
    }

    public void ShareQQ(BFCallback callback, string title, string content, byte[] img, bool isShareToTimeline, string url)
    {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"}
        };
        callback(result);
    }

    public void QQInvite(BFCallback callback, string type)
    {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"}
        };
        callback(result);
    }

    //--------------ShareWeChat---------------//
    public void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline) {
        // The WeChat share and invite calls also answer OK at once; the title, content, image and
        // url arguments are not used.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"}
        };
        callback(result);
    }

    public void ShareWeChat(BFCallback callback, string title, string content, string desc, byte[] img, bool isShareToTimeline, string url) {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"}
        };
        callback(result);
    }

    public void ShareWeChat(BFCallback callback) {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"}
        };
        callback(result);
    }

    public void WeChatInvite(BFCallback callback, string type) 
    {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"}
        };
        callback(result);
    }

    public void GetWeChatUserInfo(BFCallback callback) {
        // DATA is null, so callers reading user fields must handle a missing object.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"DATA", null}
        };
        callback(result);
    }
    //-------------------ShowExit------------------//
    public void ShowExit(BFCallback callback) {
        Debug.Log ("You call the HSDK_Debug.cs ShowExit()");
        // The callback is stored on MainCamera before ExitGame is called and is not invoked in
        // this method.
        MainCamera.GetInstance ()._exitGameCallback = callback;
        MainCamera.GetInstance().ExitGame();
    }

    public int GetSimCardOperator()
    {
        return 3;
    }
    //--------------Pay---------------//

    public void Pay(BFCallback callback, string id) {
        // Only the product id 93011003 sets the isSubscripted flag that QuerySubscription reports;
        // it is written before the purchase starts and is never cleared in this class.
        if(id == 93011003.ToString())
        {
            PlayerPrefs.SetInt("isSubscripted", 1);
            PlayerPrefs.Save();
        }
        // The game id is mapped to an SDK product id, which is used both to start the MainCamera
        // purchase and as the key for the callback in HCallbackHelper; the callback is not invoked
        // in this method.
        string ret = ProductIdInfo.Instance.GetSDKProductId(id);
        MainCamera.GetInstance ().Pay(ret);
        HCallbackHelper.AddCallbackObjectToCallbackDictionaryFoUC(callback, ret);
    }

    public void ChannelPay(BFCallback callback, string id, int payType) 
    {
        // Both channel payment methods echo the requested id with OK; payType, methodId and
        // discount are ignored.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"ID", id}
        };
        callback(result);
    }

    public void LedouPay(BFCallback callback, string id, int methodId, float discount) 
    {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"ID", id}
        };
        callback(result);
    }

    public void ShowRedeemView(BFCallback callback) {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"ID", 0}
        };
        callback(result);
    }

    public void QuerySubscription(BFCallback callback)
    {
        // With the flag set, DATA is a string array holding the one subscription id; otherwise it
        // is an empty array, never null.
        if (PlayerPrefs.GetInt("isSubscripted", 0) > 0)
        {
            Dictionary<string, object> result = new Dictionary<string, object>()
            {
                {"STATUS", "OK"},
                {"DATA", new string[]{93011003.ToString()}}
            };
            callback(result);           
        }
        else
        {
            Dictionary<string, object> result = new Dictionary<string, object>()
            {
                {"STATUS", "OK"},
                {"DATA", new string[]{}}
            };
            callback(result);
        }
    }

    public void CheckPurchasedItems(BFCallback callback)
    {
        // Always reports Error with no DATA.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "Error"}
        };
        callback(result);
    }
    //--------------QRCode------------//
    public byte[] CreateQRCode(string content, int width, int height) {
        // Returns null, so callers must not assume an image is produced.
        return null;
    }
    public void ScanQRCode(BFCallback callback) {
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"DATA", null}
        };
        callback(result);
    }
    //------------LBS---------------//
    public void SearchNearby(BFCallback callback, int radius, bool isNearToFar, int pageIndex, int pageSize) {
        // Reports OK with null DATA; the radius and paging arguments are ignored.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"DATA", null}
        };
        callback(result);
    }
    //---------------DLog----------------//
    public void DlogMoneyFlow(int level, int iMoneyType, int iMoney, int afterMoney, int addOrReduce, int reason, int subReason, string extStr1) {

    }

    /// <summary>
    /// The analytics logging methods in this class record nothing.
    /// </summary>
    public void DlogItemMoneyFlow(int iGoodsType, int iGoodsId, int count, int iMoney, int level, int moneyType, string extStr1) {

    }

    public void DlogItemFlow(int iGoodsType, int iGoodsId, int afterCount, int count, int reason, int subReason, int isAdd, string extStr1) {

    }

    public void DlogSnsFlow(int recNum, int count, int sNSType, int sNSSubType, string extStr1) {

    }

    public void DlogRoundFlow(int battleID, int battleType, int roundScore, int roundTime, int result, int rank, int gold, string extStr1) {

    }

    public void DlogCustomEventFlow(string eventId, string eventParam, string eventParamValue, string extStr1)
    {
    }

    public void DlogLoadingCompleted(int loadingTime) 
    {

    }

    public bool IsVedioCached(string blockId)
    {
        // Every block id counts as cached.
        return true;
    }

    public void ShowVideo(BFCallback callback, string blockId) 
    {
        HHintPanel.Show("已播放广告", 3);
        // DATA is the string "true", not a bool.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"DATA", "true"}
        };
        callback(result);
    }

    public void ShowInterstitialAd(string blockId) {
    }

    //--------------直播---------------//
    public bool IsSupportLive()
    {
        // Live broadcasting is reported as unsupported; StartBroadcasting and
        // StopBroadcastWithHandler never invoke their callbacks.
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
        // Writes straight to Unity's system clipboard buffer.
        GUIUtility.systemCopyBuffer = content;
    }

    public void BBS_StartBbsSdkMain() {

    }

    public void BBS_GetBbsNoticeCount(BFCallback callback) {
        // Always reports zero notices.
        Dictionary<string, object> result = new Dictionary<string, object>()
        {
            {"STATUS", "OK"},
            {"DATA", 0}
        };
        callback(result);
    }

    public void BBS_ShowGameStageComment(int gameStage) {

    }

    public void BBS_EnterBbsNotice(string noticeID) {

    }

    public void BBS_ShowEntrance() {

    }

    public void BBS_SetEntranceShowFlag(bool flag) {

    }

    public void BBS_Clear()
    {

    }

    /// <summary>
    /// The notification and review calls are no-ops.
    /// </summary>
    public void SetNotification (int delay, string title, string message, string sound, bool isRepeatDay)
    {
    }

    public void RemoveAllActiveNotification ()
    {
    }

    public void ShowReview() {
    }
}
