/*
 * Builds the game server endpoint URLs, sends signed form requests to them and keeps an estimate
 * of server time. Init reads the hosts from GameConfig and fills every URL field. It also creates
 * a persistent HClientSender object and starts a coroutine on it that resyncs the clock every
 * TIME_SYNC_INTERVAL seconds. Callers build a CmdUp and pass it to Send or SendByAuthenticate.
 * _Send turns it into a WWWForm with an identifier and a checksum, sends it through the sender and
 * parses the JSON reply into CmdDown<TDown> for the callback. The static URL_ properties and
 * serverTimestamp read state that only Init and the time sync write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HClientManager
{
    /// <summary>
    /// 服务器时间校对间隔（秒）
    /// </summary>
    public const float TIME_SYNC_INTERVAL = 600;

    /// <summary>
    /// Created by the static initializer, so the constructor's check sees null for this first
    /// instance, and any later construction logs an error. All static URL properties read through
    /// this instance.
    /// </summary>
    private static HClientManager _instance = new HClientManager();

    /// <summary>
    /// Base addresses come from GameConfig. _reshost is used only for the picture path, and every
    /// other URL is built on _gamehost.
    /// </summary>
    private string _gamehost;
    private string _reshost;

    private string _timestampUrl;
    private string _loginUrl;
    private string _commitProfileUrl;
    private string _commitUserDataUrl;
    private string _updateUserDataUrl;
    private string _getRallyUrl;
    private string _startRallyUrl;
    private string _endRallyUrl;
    private string _buyRallyUrl;
    private string _aiRallyUrl;
    private string _rankRallyUrl;
    private string _awardRallyUrl;
    private string _resetRallyUrl;
    private string _onlineRallyUrl;
    private string _arenaAiUrl;
    private string _arenaAllUrl;
    private string _arenaRankUrl;
    private string _arenaCommitUrl;
    private string _submitLogUrl;
    private string _logSetMsgUrl;
	private string _pkStatusUrl;	//pk状态
	private string _pkGetLadderReward;
	private string _pkSignupUrl;	//pk报名
	private string _pkStartGameUrl;	//pk开始游戏
	private string _pkLDSettlementUrl;	//pk梯队结算
	private string _pkDDSettlementUrl;	//pk对对碰结算
    private string _getMailCountUrl;
    private string _getMailList;
    private string _attachmentSingleMail;
    private string _attachmentMultiMail;
    private string _recordPhone;
    private string _getVideoData;
    private string _setVideoData;
    private string _freeGiftTime;
    private string _freeGift;
    private string _getNews;
    private string _picturePath;
    private string _activityList;
    private string _activityData;
    private string _activityAward;
	private string _activityPopup;//新手弹窗接口								//问号客户端
	private string _activityPopupForce;//新手强制弹窗接口					//问号客户端
	private string _activitySwitch;//活动开关接口							//问号客户端
	private string _channelPay;//渠道支付接口								//问号客户端
	private string _activityGetTurntable;//获取转盘信息
	private string _activityStartTurntable;//抽转盘
	private string _activityGetTurntableBroadcast;//转盘获得广播信息
    private string _getDayGiftInfo;
    private string _getDayGift;
    private string _getTrialCarData;
    private string _setBroadcastData;
    private string _getBroadcastData;
    private string _commitPVEDataUrl;
    private string _getPveRankUrl;
    private string _getPveMyRankUrl;
    private string _getTaskAwardUrl;
    private string _setDeltasDataRes;
    private string _getLadderData;
    private string _resetLadderData;
    private string _ladderStart;
    private string _ladderEnd;
    private string _ladderStoreData;
    private string _ladderStoreAward;
    private string _endlessMyRank;
    private string _endlessSetData;
    private string _endlessIntervalRank;
    /// <summary>
    /// Appended after all message values when _Send builds the checksum string. It goes into the
    /// hash but is never added as a form field itself.
    /// </summary>
    private string _secret = "YOUR_CHECKSUM_SECRET";

    /// <summary>
    /// Pair written together by each successful sync: the server's Unix seconds, and the local Unix
    /// seconds when the reply was handled. Both stay 0 until the first sync succeeds.
    /// </summary>
    private long _serverSynTimestamp = 0;
    private long _localSynTimestamp = 0;

    /// <summary>
    /// Created in Init. Send and the sync loop both use it, so Init has to run before either.
    /// </summary>
    private HClientSender _sender;

    /// <summary>
    /// isSuccess is true only when the HTTP status was 200 and the body parsed. On failure, data
    /// still carries a negative code: -1 for authentication, -2 for status, -3 for parsing.
    /// </summary>
    public delegate void ClientCallHandler<T>(bool isSuccess, CmdDown<T> data);
    public delegate void ClientBytesCallHandler(bool isSuccess, byte[] data);

    /// <summary>
    /// Receives the server time as a string on success, or an error text on failure, from
    /// _SynTimeStamp.
    /// </summary>
    public delegate void TimeSyncHandler(bool isSuccess, string data);
    public delegate void PreSendFunction(Action action);
    public HClientManager()
    {
        if (_instance != null)
        {
            HDebug.LogError("Please Call instance to get HClientManager");
            return;
        }
    }

    /************添加返回请求URL属性***********/
    #region URL属性                                                          
    public static string URL_LOGIN
    {
        // Each URL_ property returns a field that Init sets, so it is null until Init has run.
        get { return instance._loginUrl; }
    }

    public static string URL_COMMIT_PROFILE
    {
        get { return instance._commitProfileUrl; }
    }

    public static string URL_COMMIT_USERDATA
    {
        get { return instance._commitUserDataUrl; }
    }

    public static string URL_UPDATE_USERDATE
    {
        get { return instance._updateUserDataUrl; }
    }

    public static string URL_RALLY_GET
    {
        get { return instance._getRallyUrl; }
    }

    public static string URL_RALLY_START
    {
        get { return instance._startRallyUrl; }
    }

    public static string URL_RALLY_END
    {
        get { return instance._endRallyUrl; }
    }

    public static string URL_RALLY_BUY
    {
        get { return instance._buyRallyUrl; }
    }

    public static string URL_RALLY_GETAI
    {
        get { return instance._aiRallyUrl; }
    }

    public static string URL_RALLY_GETRANK
    {
        get { return instance._rankRallyUrl; }
    }

    public static string URL_RALLY_GETAWARD
    {
        get { return instance._awardRallyUrl; }
    }

    public static string URL_RALLY_RESET
    {
        get { return instance._resetRallyUrl; }
    }

    public static string URL_RALLY_ONLINE
    {
        get { return instance._onlineRallyUrl; }
    }

    public static string URL_ARENA_AI
    {
        get { return instance._arenaAiUrl; }
    }

    public static string URL_ARENA_GETALL
    {
        get { return instance._arenaAllUrl; }
    }

    public static string URL_ARENA_RANK
    {
        get { return instance._arenaRankUrl; }
    }

    public static string URL_ARENA_COMMIT
    {
        get { return instance._arenaCommitUrl; }
    }

    public static string URL_LOG_SUBMITLOG
    {
        get { return instance._submitLogUrl; }
    }

    public static string URL_LOG_SET_MSG
    {
        get { return instance._logSetMsgUrl; }
    }

    public static string URL_PK_STATUS
    {
        get { return instance._pkStatusUrl; }
    }

    public static string URL_PK_GETLADDERREWARD
    {
        get { return instance._pkGetLadderReward; }
    }

    public static string URL_PK_SIGNUP
    {
        get { return instance._pkSignupUrl; }
    }

    public static string URL_PK_STARTGAME
    {
        get { return instance._pkStartGameUrl; }
    }

    public static string URL_PK_LDSETTLEMENT
    {
        get { return instance._pkLDSettlementUrl; }
    }

    public static string URL_PK_DDSETTLEMENT
    {
        get { return instance._pkDDSettlementUrl; }
    }

    public static string URL_MAIL_GETCOUNT
    {
        get { return instance._getMailCountUrl; }
    }

    public static string URL_MAIL_GETLIST
    {
        get { return instance._getMailList; }
    }

    public static string URL_MAIL_ATTACHMENTSINGLE
    {
        get { return instance._attachmentSingleMail; }
    }

    public static string URL_MAIL_ATTACHMENTMULTI
    {
        get { return instance._attachmentMultiMail; }
    }

    public static string URL_RECORD_PHONE
    {
        get { return instance._recordPhone; }
    }

    public static string URL_ADVERTISEMENT_GET_VIDEODATA
    {
        get { return instance._getVideoData; }
    }

    public static string URL_ADVERTISEMENT_SET_VIDEODATA
    {
        get { return instance._setVideoData; }
    }

    public static string URL_ACTIVITY_FREEGIFTTIME
    {
        get { return instance._freeGiftTime; }
    }

    public static string URL_ACTIVITY_FREEGIFT
    {
        get { return instance._freeGift; }
    }

    public static string URL_ACTIVITY_GETNEWS
    {
        get { return instance._getNews; }
    }

    public static string URL_ACTIVITY_Picture
    {
        get { return instance._picturePath; }
    }

    public static string URL_ACTIVITY_LIST
    {
        get { return instance._activityList; }
    }

    public static string URL_ACTIVITY_DATA
    {
        get { return instance._activityData; }
    }

    public static string URL_ACTIVITY_AWARD
    {
        get { return instance._activityAward; }
    }
		
	public static string URL_ACTIVITY_POPUP
	{
		get { return _instance._activityPopup; }
	}
		
	public static string URL_ACTIVITY_POPUP_FORCE
	{
		get { return _instance._activityPopupForce; }
	}

	public static string URL_ACTIVITY_SWITCH
	{
		get { return _instance._activitySwitch; }
	}

	public static string URL_CHANNELPAY
	{
		get { return _instance._channelPay; }
	}

	public static string URL_ACTIVITY_GETTURNTABLE
	{
		get { return _instance._activityGetTurntable; }
	}

	public static string URL_ACTIVITY_STARTTURNTABLE
	{
		get { return _instance._activityStartTurntable; }
	}

	public static string URL_ACTIVITY_GETTURNTABLE_BROADCAST
	{
		get { return _instance._activityGetTurntableBroadcast; }
	}

    public static string URL_ACTIVITY_GET_DAYGIFT_INFO
    {
        get { return instance._getDayGiftInfo; }
    }

    public static string URL_ACTIVITY_GET_DAYGIFT
    {
        get { return instance._getDayGift; }
    }

    public static string URL_ACTIVITY_GET_TRIAL_CAR_DATA
    {
        get { return instance._getTrialCarData; }
    }

    public static string URL_BROADCAST_SETDATA
    {
        get { return instance._setBroadcastData; }
    }

    public static string URL_BROADCAST_GETDATA
    {
        get { return instance._getBroadcastData; }
    }

    public static string URL_PVE_COMMIT_DATA
    {
        get { return instance._commitPVEDataUrl; }
    }

    public static string URL_PVE_GET_RANK
    {
        get { return instance._getPveRankUrl; }
    }

    public static string URL_PVE_GET_MY_RANK
    {
        get { return instance._getPveMyRankUrl; }
    }

    public static string URL_TASK_GET_AWARD
    {
        get { return instance._getTaskAwardUrl; }
    }

    public static string URL_DELTASDATA_SET_RES
    {
        get { return instance._setDeltasDataRes; }
    }

    public static string URL_LADDER_GET_DATA
    {
        get { return instance._getLadderData; }
    }

    public static string URL_LADDER_RESET_DATA
    {
        get { return instance._resetLadderData; }
    }

    public static string URL_LADDER_START_GAME
    {
        get { return instance._ladderStart; }
    }

    public static string URL_LADDER_END_GAME
    {
        get { return instance._ladderEnd; }
    }

    public static string URL_LADDER_GET_STORE_DATA
    {
        get { return instance._ladderStoreData; }
    }

    public static string URL_LADDER_SET_STORE_AWARD
    {
        get { return instance._ladderStoreAward; }
    }

    public static string URL_ENDLESS_MY_RANK
    {
        get { return instance._endlessMyRank; }
    }

    public static string URL_ENDLESS_SET_DATA
    {
        get { return instance._endlessSetData; }
    }

    public static string URL_ENDLESS_INTERVAL_RANK
    {
        get { return instance._endlessIntervalRank; }
    }

    #endregion

    public static HClientManager instance
    {
        get { return _instance; }
    }
    
    /// <summary>
    /// 服务器时间同步通知
    /// </summary>
    public event ServerTimeSyncHandler serverTimeSyncHandler;
    /// <summary>
    /// Raised with the new server Unix seconds after each successful sync; failed syncs do not
    /// raise it.
    /// </summary>
    public delegate void ServerTimeSyncHandler(long serverTime);

    /// <summary>
    /// 服务器时间
    /// </summary>
    public long serverTimestamp
    {
        // Shifts local Unix time by the offset seen at the last sync. For example, synced at local
        // 1000 with server 1005, a local time of 1060 gives 1060 - 1000 + 1005 = 1065. Before any
        // sync both stored values are 0, so this is plain local Unix time.
        get { return _ToUnixTime(DateTime.Now) - _localSynTimestamp + _serverSynTimestamp; }
    }

    /// <summary>
    /// Must be called once before any Send or URL_ property use. It reads hosts from GameConfig, so
    /// that config has to be loaded already.
    /// </summary>
    public void Init()
    {
        _gamehost = GameConfig.instance.constantsConfig.gameHost;
        _reshost = GameConfig.instance.constantsConfig.resHost;

        // Endpoint polled by the sync loop; it has no public URL_ property.
        _timestampUrl = _gamehost + "/server/time";

        _loginUrl = _gamehost + "/user/login";
        _commitProfileUrl = _gamehost + "/user/commit_profile";
        _commitUserDataUrl = _gamehost + "/user/commit_userdata";
        _updateUserDataUrl = _gamehost + "/user/update_userdata";

        _getRallyUrl = _gamehost + "/drag_race/send_league";
        _startRallyUrl = _gamehost + "/drag_race/check_league";
        _endRallyUrl = _gamehost + "/drag_race/commit_league";
        _buyRallyUrl = _gamehost + "/drag_race/buy_league";
        _aiRallyUrl = _gamehost + "/drag_race/ai_rally";
        _rankRallyUrl = _gamehost + "/drag_race/rank_rally";
        _awardRallyUrl = _gamehost + "/drag_race/award_league";
        _resetRallyUrl = _gamehost + "/drag_race/reset_league";
        _onlineRallyUrl = _gamehost + "/drag_race/rally_online";

        _arenaAiUrl = _gamehost + "/drag_race/arena_ai";
        _arenaAllUrl = _gamehost + "/drag_race/arena_online";
        _arenaRankUrl = _gamehost + "/drag_race/arena_rank";
        _arenaCommitUrl = _gamehost + "/drag_race/commit_arena";

		_pkStatusUrl		= _gamehost + "/pk/get_pk_status"; //pk状态
		_pkGetLadderReward	= _gamehost + "/pk/get_ladder_reward";
		_pkSignupUrl		= _gamehost + "/pk/pk_signup"; //pk报名
		_pkStartGameUrl		= _gamehost + "/pk/pk_startgame"; //pk开始游戏
		_pkLDSettlementUrl	= _gamehost + "/pk/pk_ld_settlement"; //pk梯队结算
		_pkDDSettlementUrl	= _gamehost + "/pk/pk_dd_settlement"; //pk对对碰结算

        _getMailCountUrl = _gamehost + "/mail/getMailNum";
        _getMailList = _gamehost + "/mail/getMailList";
        _attachmentSingleMail = _gamehost + "/mail/attachmentSingle";
        _attachmentMultiMail = _gamehost + "/mail/attachmentMulti";

        _setBroadcastData = _gamehost + "/radio/set_data";
        _getBroadcastData = _gamehost + "/radio/get_data";

        _recordPhone = _gamehost + "/record/phone";

        _getVideoData = _gamehost + "/activity/get_new_video";
        _setVideoData = _gamehost + "/activity/set_new_video";

        _freeGiftTime = _gamehost + "/activity/free_gift_time";
        _freeGift = _gamehost + "/activity/free_gift";
        _getNews = _gamehost + "/activity/get_news";

        // Built on the resource host rather than the game host, and ends in a slash.
        _picturePath = _reshost + "/resources/";

        _getDayGiftInfo = _gamehost + "/activity/get_dayGift";
        _getDayGift = _gamehost + "/activity/set_dayGift";
        _getTrialCarData = _gamehost + "/activity/get_activity_test_drive";

        _activityList = _gamehost + "/activity/get_activity_list";       //活动列表
        _activityData = _gamehost + "/activity/get_activity_data";        //活动详情
        _activityAward = _gamehost + "/activity/set_activity_award";       //领取奖励

		_activityPopup				= _gamehost + "/activity/get_activity_popup_data";			//新手弹窗接口		//问号客户端
		_activityPopupForce			= _gamehost + "/activity/get_activity_popup_force_data";	//新手强制弹窗接口	//问号客户端
		_activitySwitch				= _gamehost + "/activity/get_activity_switch";				//活动开关接口		//问号客户端
		_channelPay					= _gamehost + "/activity/get_activity_peyment";				//渠道支付接口		//问号客户端

		_activityGetTurntable		= _gamehost + "/game/readDrawAct";			//获取转盘信息
		_activityStartTurntable		= _gamehost + "/game/startDrawGoods";		//抽转盘
		_activityGetTurntableBroadcast = _gamehost + "/game/readDrawList";		//转盘获得广播信息

        _submitLogUrl = _gamehost + "/log/checkpoint";
        _logSetMsgUrl = _gamehost + "/log/set_msg";
        _commitPVEDataUrl = _gamehost + "/pve_rank/set_new_rank_data";
        _getPveRankUrl = _gamehost + "/pve_rank/get_new_rank";
        _getPveMyRankUrl = _gamehost + "/pve_rank/get_new_myRank";
        _getTaskAwardUrl = _gamehost + "/task/setAwardAry";

        _setDeltasDataRes = _gamehost + "/attr/setRes";

        _getLadderData = _gamehost + "/qualifying/sendData";
        _resetLadderData = _gamehost + "/qualifying/resetData";
        _ladderStart = _gamehost + "/qualifying/sendGameData";
        _ladderEnd = _gamehost + "/qualifying/setGameData";
        _ladderStoreData = _gamehost + "/qualifying/getStoreData";
        _ladderStoreAward = _gamehost + "/qualifying/setStoreAward";

        _endlessMyRank = _gamehost + "/endless/myRank";
        _endlessSetData = _gamehost + "/endless/setData";
        _endlessIntervalRank = _gamehost + "/endless/intervalRank";
        // The sender is a component, so a GameObject is created to host it and to run coroutines.
        _sender = new GameObject("HClientSender").AddComponent<HClientSender>();

        // The sync coroutine runs on the sender, so it lives as long as that GameObject.
        // DontDestroyOnLoad below keeps the GameObject across scene loads.
        _sender.StartCoroutine(_LoopSyncTimeStamp());
        UnityEngine.Object.DontDestroyOnLoad(_sender.gameObject);
    }

    /// <summary>
    /// 轮询校对服务器时间
    /// </summary>
    /// <returns></returns>
    private IEnumerator _LoopSyncTimeStamp()
    {
        // Endless loop that syncs immediately on start, then every TIME_SYNC_INTERVAL (600)
        // seconds. The wait does not depend on whether the previous request has answered.
        while (true)
        {
            // No per-call handler here; results reach listeners only through
            // serverTimeSyncHandler.
            _SynTimeStamp(null);
            yield return new WaitForSeconds(TIME_SYNC_INTERVAL);
        }
    }

    private void _SynTimeStamp(TimeSyncHandler handler)
    {
        // Sends a null message, so the form holds only the identifier and a checksum of the
        // identifier plus the secret.
        Send<Dictionary<string, long>>(_timestampUrl, null, delegate(bool isSuccess, CmdDown<Dictionary<string, long>> data)
        {
            if (isSuccess)
            {
                // A reply that lacks nowtime, or carries 0 or a negative value, counts as failure
                // and leaves the previous offset in place.
                if (data.data != null && data.data.ContainsKey("nowtime") && data.data["nowtime"] > 0)
                {
                    // Both values are set together so serverTimestamp always works from a matching
                    // pair.
                    _serverSynTimestamp = data.data["nowtime"];
                    _localSynTimestamp = _ToUnixTime(DateTime.Now);

                    if (handler != null)
                    {
                        handler(true, _serverSynTimestamp.ToString());
                    }

                    if (serverTimeSyncHandler != null)
                    {
                        serverTimeSyncHandler(_serverSynTimestamp);
                    }
                }
                else
                {
                    HDebug.LogError("Sync Time Error");

                    if (handler != null)
                    {
                        handler(false, "Sync Time Error");
                    }
                }
            }
            else
            {
                HDebug.LogError("Net Status Error");

                if (handler != null)
                {
                    handler(false, "Net Status Error");
                }
            }
        });
    }

    //转化为时间戳
    private long _ToUnixTime(DateTime date)
    {
        // Unix epoch in UTC. The input is converted to UTC first, so a local DateTime.Now gives
        // correct epoch seconds.
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Convert.ToInt64 rounds the fractional seconds to the nearest whole number, with halves
        // going to even, rather than truncating.
        return Convert.ToInt64((date.ToUniversalTime() - dt).TotalSeconds);
    }
    
    /// <summary>
    /// Same as Send, but first makes sure the account is authenticated. When it is not, the request
    /// waits for Authenticate's callback and is sent only if authentication succeeds.
    /// </summary>
    public void SendByAuthenticate<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler)
    {
        // 是否已正确认证用户数据（并刷新userID）
        if (!HAccountManager.Instance.IsAuthenticated)
        {
            HAccountManager.Instance.Authenticate(delegate (bool isSuccess)
            {
                if (isSuccess)
                {
                    // A CmdUp built before authentication may hold an old userId and platform.
                    // Only keys already present are overwritten, so a message without them gets
                    // none added.
                    if (msg.ContainsKey("userId"))
                        msg["userId"] = HAccountManager.Instance.UserId;
                    if(msg.ContainsKey("platform"))
                        msg["platform"] = HAccountManager.Instance.realChannelId;
                    _Send(url, msg, handler);
                }
                else
                {
                    if (handler != null)
                    {
                        // Authentication failure never reaches the network; the handler gets code
                        // -1.
                        handler(false, new CmdDown<TDown>() { code = -1, msg = "ERR_NET_NOT_CONNECTED" });
                    }
                }
            });
        }
        else
        {
            // Already authenticated, so the message goes out as built, without refreshing userId
            // or platform.
            _Send(url, msg, handler);
        }
    }

    /// <summary>
    /// Plain send with no authentication check; the time sync uses this path.
    /// </summary>
    public void Send<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler)
    {
        _Send(url, msg, handler);
    }

    private void _Send<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler)
    {
        // Random.Range with int bounds excludes the upper bound, so the identifier is 0 to 998. It
        // starts the checksum string and is also sent as its own field.
        int identifier = UnityEngine.Random.Range(0, 999);

        StringBuilder builder = new StringBuilder();
        builder.Append(identifier);

        WWWForm form = new WWWForm();
        form.AddField("identifier", identifier);

        if (msg != null)
        {
            // Each top-level CmdUp entry becomes both a form field and part of the checksum
            // string, joined with no separators in the dictionary's enumeration order. For
            // example, identifier 42 with userId 7 and platform ios gives "427ios", followed by
            // the secret.
            foreach (KeyValuePair<string, object> kvp in msg)
            {
                builder.Append(kvp.Value);
                // Int values use the int overload of AddField; any other type is sent as its
                // ToString text.
                if (kvp.Value is int)
                    form.AddField(kvp.Key, (int)kvp.Value);
                else
                    form.AddField(kvp.Key, kvp.Value.ToString());

            }
        }

        // The secret goes last, after every value, just before hashing.
        builder.Append(_secret);

        // The checksum covers only the identifier and the top-level entries; msg.data, added
        // below, is not part of it.
        string checksum = HMD5Util.SHA1_Hash(builder.ToString());
        form.AddField("checksum", checksum);

        if(msg != null && msg.data != null)
        {
            // With isSerializable set, data of any shape is sent as one JSON string in a field
            // named data.
            if(msg.isSerializable)
            {
                form.AddField("data", LitJson.JsonMapper.ToJson(msg.data));
            }
            else
            {
                // Otherwise data must be a Dictionary<string, object>, whose entries are flattened
                // into separate form fields using the same int/ToString rule. Anything else is
                // logged and left out, and the request still goes out without it.
                Dictionary<string, object> data = msg.data as Dictionary<string, object>;
                if (data != null)
                {
                    foreach (KeyValuePair<string, object> kvp in data)
                    {
                        if (kvp.Value is int)
                            form.AddField(kvp.Key, (int)kvp.Value);
                        else
                            form.AddField(kvp.Key, kvp.Value.ToString());
                    }
                }
                else
                {
                    HDebug.LogError("msg.data is not a dictionary when try to serialize");
                }
            }
        }

        HTTP.Request request = new HTTP.Request(url, form);

        // The callback receives the raw response; the trailing 5f is the timeout passed to the
        // sender.
        _sender.Send(request, delegate(HTTP.Response response)
        {
            // Only status 200 counts as a reply; a null response or any other status ends in code
            // -2.
            if (response != null && response.status == 200)
            {
                bool isHandled = false;
                CmdDown<TDown> rsp = null;

                try
                {
                    string json = Encoding.UTF8.GetString(response.Bytes);
                    // The body is decoded as UTF-8 and mapped by LitJson onto CmdDown<TDown>.
                    // isSuccess reflects only transport and parsing, not the server's own code
                    // field.
                    rsp = LitJson.JsonMapper.ToObject<CmdDown<TDown>>(json);
                    isHandled = true;
                }
                catch (Exception)
                {
                    // Any parse exception is replaced by a code -3 response, so the handler never
                    // receives null on this path.
                    rsp = new CmdDown<TDown>() { code = -3, msg = "ERR_NET_DESCRYPT_ERROR" };

                    isHandled = false;
                }

                if (handler != null)
                {
                    handler(isHandled, rsp);
                }
            }
            else
            {
                if (handler != null) handler(false, new CmdDown<TDown>() { code = -2, msg = "ERR_NET_STATUS_ERROR" });
            }
        }, 5f);
    }
}

/// <summary>
/// Request message. Top-level entries are signed and posted as fields, while data carries an
/// optional payload that _Send handles separately.
/// </summary>
public class CmdUp : Dictionary<string, object>
{
    public bool isSerializable = false;
    public object data = null;

    public CmdUp()
    {

    }

    /// <summary>
    /// Passing true adds the current userId and platform at construction. SendByAuthenticate
    /// refreshes these two keys if authentication has to run first.
    /// </summary>
    public CmdUp(bool isAutoSetIDAndPlatform)
    {
        if (isAutoSetIDAndPlatform)
        {
            // Dictionary.Add throws if the key already exists, so these two keys must not be added
            // again afterwards.
            Add("userId", HAccountManager.Instance.UserId);
            Add("platform", HAccountManager.Instance.realChannelId);
        }
    }
}
