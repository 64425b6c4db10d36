/*
 * Keeps the local player's account profile (ids, nickname, avatar, sex and a VIP value) in one
 * UserData object, stored as JSON in PlayerPrefs, and signs it in with the game server. The
 * eagerly built singleton loads that profile, or creates a fresh one with a random avatar.
 * Authenticate picks an SDK login, a guest login or the cached userId, and hands the id to Login.
 * Login merges the server reply into the profile, saves it and may push it back through
 * PostUserData. SNS and WeChat profile fetches overwrite the same fields the same way, and the
 * subscription members turn a one-time store query into at most one reward mail per calendar day.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using LanlaLin;

public class HAccountManager
{
    /// <summary>
    /// Built when the class is first used. During this first construction m_instance is still null,
    /// so the guard in the constructor passes. Any later `new` logs an error and returns with no
    /// profile loaded.
    /// </summary>
    private static HAccountManager m_instance = new HAccountManager();

    public const string PREFS_USERDATA_KEY = "prefs_userdata";

    /// <summary>
    /// 是否服务器认证过
    /// </summary>
    private bool m_isAuthenticated;
    public bool IsAuthenticated { get { return m_isAuthenticated; } }

    /// <summary>
    /// 真正的channelId
    /// </summary>
    private string _realChannelId;
    /// <summary>
    /// Lazily caches the SDK channel id. If the SDK returns an empty string, it is asked again on
    /// the next read.
    /// </summary>
    public string realChannelId { get { if(string.IsNullOrEmpty(_realChannelId)) _realChannelId = HSDKManager.GetChannelId();return _realChannelId;} }
    
    /// <summary>
    /// Set once a subscription query has answered, whatever its status. The getters below use it to
    /// decide whether a query still has to be started.
    /// </summary>
    private bool _isSubscriptionChecked;
    public bool isSubscriptionChecked { get { return _isSubscriptionChecked; } }
    /// <summary>
    /// Shown code only ever sets this to true, either from the query result or from
    /// ReportSubscription.
    /// </summary>
    private bool _isSubscripted;
    public bool isSubscripted { get { return _isSubscripted; } }

    private List<RandomNameConfig> m_configs;

    /// <summary>
    /// Static, so one word list is shared and loaded at most once per process.
    /// </summary>
    private static string[] m_arrayDirtyWord;

    /// <summary>
    /// 新玩家
    /// </summary>
    public bool IsNewPlayer { get; private set; }

    public HAccountManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please use Instance to get HAccountManager");
            return;
        }

        // The null default makes a missing key take the same path as an empty saved string.
        string content = PlayerPrefs.GetString(PREFS_USERDATA_KEY, null);
        if (string.IsNullOrEmpty(content))
        {
			// A first launch counts as a new player, except on the one channel value excluded
			// here.
			if (GameConfig.instance.channel != Channel.tencent_jp)
			{
				IsNewPlayer = true;
			}
            m_userData = new UserData();
            // The fresh profile is saved at once, so the next launch finds it and takes the parse
            // path instead.
            RandomUserData();
            CacheUserData();
        }
        else
        {
            try
            {
                // The JSON is the one written by CacheUserData. If parsing throws, the catch below
                // replaces the profile as if nothing had been saved.
                m_userData = JsonMapper.ToObject<UserData>(content);
                IsNewPlayer = false;
            }
            catch (Exception ex)
            {
				if (GameConfig.instance.channel != Channel.tencent_jp)
				{
					IsNewPlayer = true;
				}
                m_userData = new UserData();
                IsNewPlayer = true;
                RandomUserData();
                CacheUserData();
            }
        }
        // Loads the name table used by GetRandomName.
        InitConfig();
    }

    public static void InitDirtyWord()
    {
        if (m_arrayDirtyWord != null)
        {
            return;
        }
        // If the asset is missing the array stays null, and ValidateDirtyWord calls this again on
        // each later check.
        TextAsset textAsset = Resources.Load<TextAsset>("dirtyword");
        if (textAsset != null)
        {
            // Splitting on both '\r' and '\n' keeps CRLF line ends and blank lines out of the
            // entries, which would otherwise stop Contains from matching or match every word.
            m_arrayDirtyWord = textAsset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int index = 0; index < m_arrayDirtyWord.Length; index++)
            {
                m_arrayDirtyWord[index] = m_arrayDirtyWord[index].Replace("\r", string.Empty);
            }
        }
    }

    /// <summary>
    /// Returns false when any list entry appears anywhere inside the word. Both sides are
    /// lowercased first, so "Abc" is rejected by the entry "B". It returns true when the list could
    /// not be loaded, and a null word throws at ToLower.
    /// </summary>
    public static bool ValidateDirtyWord(string word)
    {
        word = word.ToLower();
        if (m_arrayDirtyWord == null)
        {
            InitDirtyWord();
        }
        if (m_arrayDirtyWord != null)
        {

            for (int index = 0; index < m_arrayDirtyWord.Length; index++)
            {
                if (word.Contains(m_arrayDirtyWord[index].ToLower()))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public static HAccountManager Instance { get { return m_instance; } }


    /// <summary>
    /// openid
    /// </summary>
    public string OpenId { get { return m_userData.openId; } }
    ///<summary>
    ///userid
    /// </summary>
    public string UserId { get { return m_userData.userId; } }
    /// <summary>
    /// Avatar
    /// </summary>
    public string Avatar { get { return m_userData.avatar; } }
    /// <summary>
    /// Nickname
    /// </summary>
    public string Nickname { get { return m_userData.nickname; } }

    /// <summary>
    /// Sex
    /// </summary>
    public int Sex { 
        // Reports the larger of the locally cached and the profile value, so a 0 here and a 2 in
        // the profile give 2.
        get {
            if (UserProfilePersistence.Instance.UserProfile != null)
            {
                return Mathf.Max(m_userData.sex, UserProfilePersistence.Instance.UserProfile.sex);
            }
            return m_userData.sex; 
        } 
    }

    /// <summary>
    /// Is Year Vip
    /// </summary>
    public int IsVip
    {
        // Same larger-of-two rule as Sex. The profile's value is cast to int before the
        // comparison.
        get
        {
            if (UserProfilePersistence.Instance.UserProfile != null)
            {
                return Mathf.Max(m_userData.IsVip, (int)UserProfilePersistence.Instance.UserProfile.IsVip);
            }
            return m_userData.IsVip;
        }
    }

    /// <summary>
    /// 微信信息改变事件
    /// </summary>
    public event Action OnWeChatInfoChange;

    private UserData m_userData;
    public Action onUserInfoChanged;

    /// <summary>
    /// Replaces the whole profile with the given object and saves it straight away.
    /// </summary>
    public void InitSnsUserData(UserData data)
    {
        m_userData = data;
        CacheUserData();
    }


    /// <summary>
    /// With IsNewPlayer cleared, a later Login treats a server nickname that differs as stale and
    /// commits this local name instead of adopting the server's.
    /// </summary>
    public void SetNewPlayerName(string name)
    {
        IsNewPlayer = false;
        SetPlayerName(name, null);
    }

	/// <summary>
	/// The name is always saved locally. It reaches the server only once Login has succeeded;
	/// otherwise the callback gets false but the local change stays.
	/// </summary>
	public void SetPlayerName(string name, Action<bool> callback)
	{
		m_userData.nickname = name;
		CacheUserData();

		if (IsAuthenticated)
		{
			PostUserData(callback);
		}
		else
		{
			callback.SafeCall(false);
		}
	}

    private void InitConfig()
    {
		// A null load leaves m_configs null, and GetRandomName then returns an empty string.
		RandomNameConfig[] array = Resourcer.LoadConfig<RandomNameConfig>("Data/RandomNameConfig");
		if (array == null)
        {
            m_configs = null;
        }
        else
        {
            m_configs = new List<RandomNameConfig>(array);
        }
    }

    public string GetRandomName()
    {
        if (m_configs == null || m_configs.Count == 0)
        {
            return string.Empty;
        }
        // Unity's int Random.Range excludes its upper bound, so 5 configs give an index from 0 to
        // 4.
        return m_configs[UnityEngine.Random.Range(0, m_configs.Count)].FirstName;
    }

    private void RandomUserData()
    {
        UserConfig userConfig = Resourcer.LoadObjectConfig<UserConfig>("Data/UserConfig");
        m_userData.nickname = GetRandomName();
        // The avatar array must be non-empty: Range(0, 0) returns 0, and indexing an empty array
        // throws.
        m_userData.avatar = userConfig.avatar[UnityEngine.Random.Range(0, userConfig.avatar.Length)];
    }



    private void CacheUserData()
    {
        // The whole UserData is written under the key the constructor reads, and Save flushes it
        // to disk.
        string content = JsonMapper.ToJson(m_userData);
        PlayerPrefs.SetString(PREFS_USERDATA_KEY, content);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Every path ends either in Login or in callback(false).
    /// </summary>
    public void Authenticate(Action<bool> callback)
    {
		if (GameConfig.instance.channel == Channel.tencent_jp)
		{
			// On this channel a guest login is made only when the stored flag equals 100. Any
			// other value falls back to the cached userId.
			int didAuth = PlayerPrefs.GetInt("PREFS_SNS_AUTHENTICATED", 0);
			if (didAuth == 100)
			{
				HSDKManager.snsSDK.GuestLogin(delegate(Dictionary<string, object> data)
				{
					_OnSDKLoginComplete(callback, data);
				});
			}
			else
			{
				if (!string.IsNullOrEmpty(UserId))
				{
					Login(callback, UserId);
				}
				else
				{
					callback(false);
				}
			}
		}
		else
		{
			HSDKManager.Login(
				delegate(Dictionary<string, object> data) {
					_OnSDKLoginComplete(callback, data);
				});
		}
    }


	/// <summary>
	/// Missing "STATUS" or "ID" keys make the Dictionary indexer throw. A non-OK status retries
	/// with the cached userId before giving up.
	/// </summary>
	private void _OnSDKLoginComplete(Action<bool> callback, Dictionary<string, object> data)
	{
		if (data["STATUS"].ToString() == "OK")
		{
			string userId = data["ID"].ToString();
			Login(callback, userId);
		}
		else
		{
			if (!string.IsNullOrEmpty(UserId))
			{
				Login(callback, UserId);
			}
			else
			{
				callback(false);
			}
		}
	}

    /// <summary>
    /// Sends the id and channel to the login URL. The callback runs once per reply, with the final
    /// m_isAuthenticated value.
    /// </summary>
    private void Login(Action<bool> callback, string userId)
    {
        CmdUp up = new CmdUp();
        up.Add("userId", userId);
        up.Add("platform", realChannelId);

        HClientManager.instance.Send(HClientManager.URL_LOGIN, up, (bool isSuccess, CmdDown<Dictionary<string, object>> data) =>
        {
            if (isSuccess
            && data != null
            && data.code == 0)
            {
                try
                {
                    // Set when the server lacks an avatar or a nickname, or when a returning
                    // player's local name should win. The local profile is then posted back.
                    bool needCommit = false;
                    Dictionary<string, object> temp = data.data;
                    m_userData.openId = temp["openId"].ToString();
                    m_userData.userId = temp["userId"].ToString();

                    // A missing key or null value here throws into the catch below, which leaves
                    // the manager unauthenticated.
                    if (string.IsNullOrEmpty(temp["avatar"].ToString()))
                    {
                        needCommit = true;
                    }
                    else
                    {
                        m_userData.avatar = temp["avatar"].ToString();
                    }
                    if (string.IsNullOrEmpty(temp["nickname"].ToString()))
                    {
                        needCommit = true;
                    }
                    else
                    {
                        // Example: a returning player renamed locally to "A", the server holds
                        // "B", and CheckIsUrlFormat is false for the avatar. In that case "A" is
                        // kept and committed. In every other case the server name is adopted and
                        // the player stops counting as new.
                        if (!IsNewPlayer 
                            && !m_userData.nickname.Equals(temp["nickname"].ToString()) 
                            && !m_userData.avatar.CheckIsUrlFormat())
                        {
                            // 本地随机过的名称和服务器上的名称不一样，需要提交
                            needCommit = true;
                        }
                        else
                        {
                            m_userData.nickname = temp["nickname"].ToString();
                            IsNewPlayer = false;
                        }
                    }

                    // Optional fields. int.Parse throws on non-numeric text, which also ends in
                    // the catch below.
                    if (temp.ContainsKey("IsVip"))
                    {
                        m_userData.IsVip = int.Parse(temp["IsVip"].ToString());
                    }

                    if (temp.ContainsKey("sex"))
                    {
                        m_userData.sex = int.Parse(temp["sex"].ToString());
                    }

                    // The merged profile is saved before the flag is raised.
                    CacheUserData();
                    m_isAuthenticated = true;

                    // At most one follow-up runs. Either the local profile is posted, or, on that
                    // one channel with a non-URL avatar, the SNS profile is fetched.
                    if (needCommit)
                    {
                        PostUserData(null);
                    }
                    else if (!m_userData.avatar.CheckIsUrlFormat() && GameConfig.instance.channel == Channel.tencent_jp)
                    {
                        _TryCommitSnsUserInfo();
                    }
                }
                catch (Exception e)
                {
                    m_isAuthenticated = false;
                }

                // Runs after the try block, so a throw during merging still reports false.
                callback(m_isAuthenticated);
            }
            else
            {
                m_isAuthenticated = false;
                callback(m_isAuthenticated);
            }
        });
    }

    /// <summary>
    /// Fetches the SNS profile, which arrives as JSON text in "DATA". Only non-empty values that
    /// differ from the cached ones are copied. If any field changed, the profile is saved, posted
    /// and announced through onUserInfoChanged. OnWeChatInfoChange fires after every successful
    /// parse, even when nothing changed.
    /// </summary>
    private void _TryCommitSnsUserInfo()
    {
        HSDKManager.snsSDK.GetSnsUserInfo(delegate(Dictionary<string, object> data)
        {
            if (data["STATUS"].ToString() == "OK" && data["DATA"] != null
                && !string.IsNullOrEmpty(data["DATA"].ToString()))
            {
                try
                {
                    string info = data["DATA"].ToString();
                    Dictionary<string, object> dic = null;
                    dic = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(info);

                    // A missing key throws and is only logged by the catch below.
                    string openid = dic["openid"].ToString();
                    string name = dic["nickname"].ToString();
                    string avatar = dic["pictureMiddle"].ToString();
                    m_userData.sex = dic.GetOrDefault("gender", m_userData.sex);

                    bool isWechatInfoChanged = false;
                    if (!string.IsNullOrEmpty(openid) && openid != m_userData.openId)
                    {
                        m_userData.openId = openid;
                        isWechatInfoChanged = true;
                    }
                    if (!string.IsNullOrEmpty(name) && name != m_userData.nickname)
                    {
                        m_userData.nickname = name;
                        isWechatInfoChanged = true;
                    }
                    if (!string.IsNullOrEmpty(avatar) && avatar != m_userData.avatar)
                    {
                        m_userData.avatar = avatar;
                        isWechatInfoChanged = true;
                    }
                    if (isWechatInfoChanged)
                    {
                        CacheUserData();
                        PostUserData(null);
                        if (onUserInfoChanged != null)
                        {
                            onUserInfoChanged();
                        }
                    }

                    OnWeChatInfoChange.SafeCall();
                }
                catch (Exception ex)
                {
                    HDebug.LogError("解析微信头像数据失败!");
                }
            }
        });
    }

    /// <summary>
    /// Does the same merge as _TryCommitSnsUserInfo, but reads the "headimgurl" and "sex" keys.
    /// When onComplete is given it replaces the OnWeChatInfoChange event. It then gets (true, null)
    /// on success, or false with the "DATA" text or "unknown error".
    /// </summary>
    public void TryCommitWeChatUserInfo(Action<bool, string> onComplete)
    {
        HSDKManager.GetWeChatUserInfo(delegate(Dictionary<string, object> data)
        {
            if (data["STATUS"].ToString() == "OK" && data["DATA"] != null
            && !string.IsNullOrEmpty(data["DATA"].ToString()))
            {
                try
                {
                    string info = data["DATA"].ToString();
                    Dictionary<string, object> dic = null;
                    dic = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(info);

                    string openid = dic["openid"].ToString();
                    string name = dic["nickname"].ToString();
                    string avatar = dic["headimgurl"].ToString();
                    m_userData.sex = dic.GetOrDefault("sex", m_userData.sex);

                    bool isWechatInfoChanged = false;
                    if (!string.IsNullOrEmpty(openid) && openid != m_userData.openId)
                    {
                        m_userData.openId = openid;
                        isWechatInfoChanged = true;
                    }
                    if (!string.IsNullOrEmpty(name) && name != m_userData.nickname)
                    {
                        m_userData.nickname = name;
                        isWechatInfoChanged = true;
                    }
                    if (!string.IsNullOrEmpty(avatar) && avatar != m_userData.avatar)
                    {
                        m_userData.avatar = avatar;
                        isWechatInfoChanged = true;
                    }
                    if (isWechatInfoChanged)
                    {
                        CacheUserData();
                        PostUserData(null);
                        if (onUserInfoChanged != null)
                        {
                            onUserInfoChanged();
                        }
                    }

                    // The early return stops the failure report below from also running after a
                    // success.
                    if (onComplete != null)
                    {
                        onComplete(true, null);
                        return;
                    }
                    else
                    {
                        OnWeChatInfoChange.SafeCall();
                    }
                }
                catch (Exception ex)
                {
                    HDebug.LogError("解析微信头像数据失败!");
                }
            }

            // Reached when the status is not OK, "DATA" is empty, or parsing threw.
            if (onComplete != null)
            {
                onComplete(false, data["DATA"] != null ? data["DATA"].ToString() : "unknown error");
            }
        });
    }

    /// <summary>
    /// The ids, avatar and nickname come from the cached profile. The extra data holds the Sex
    /// property's larger-of-two value, and IsVip only when a profile is loaded. That IsVip is read
    /// straight from the profile, not through this class's IsVip property. The callback is optional
    /// and gets the server outcome.
    /// </summary>
    public void PostUserData(Action<bool> callback = null)
    {
        CmdUp up = new CmdUp();
        up.Add("userId", UserId);
        up.Add("platform", HAccountManager.Instance.realChannelId);
        up.Add("openId", OpenId);
        up.Add("avatar", Avatar);
        up.Add("nickname", Nickname);
        if (UserProfilePersistence.Instance.UserProfile != null)
        {
            up.data = new Dictionary<string, object>
                { 
                    { "IsVip", UserProfilePersistence.Instance.UserProfile.IsVip },
                    { "sex", Sex },
                };
        }
        else
        {
            up.data = new Dictionary<string, object>
                { 
                    { "sex", Sex },
                };
        }

        HClientManager.instance.Send(HClientManager.URL_COMMIT_PROFILE, up, (bool isSuccess, CmdDown<object> data) =>
        {
            if (isSuccess
            && data != null
            && data.code == 0)
            {
                if (callback != null)
                {
                    callback(true);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        });
    }

    /// <summary>
    /// Copies the local sex into the profile and commits it only when they differ. UserProfile must
    /// be non-null here.
    /// </summary>
    public void CacheUserDataToUserProfile()
    {
        if (UserProfilePersistence.Instance.UserProfile.sex != m_userData.sex)
        {
            UserProfilePersistence.Instance.UserProfile.sex = m_userData.sex;
            UserProfilePersistence.Instance.CommitProfile(false);
        }
    }

    /// <summary>
    /// Treats the profile's VIP value as the source. A differing local copy is overwritten and then
    /// posted to the server.
    /// </summary>
    public void TryCommitUserVip()
    {
        if (m_userData.IsVip != (int)UserProfilePersistence.Instance.UserProfile.IsVip)
        {
            m_userData.IsVip = (int)UserProfilePersistence.Instance.UserProfile.IsVip;
            PostUserData(null);
        }
    }

    /// <summary>
    /// Marks the player as subscribed without a query, then asks the mail manager to refresh its
    /// count.
    /// </summary>
    public void ReportSubscription()
    {
        _isSubscripted = true;
        MailManager.Instance.RaiseMailCountChange();
    }

    public void CheckSubscription(Action onComplete = null)
    {
        // Returns without marking the check done, so the getters below query again once a profile
        // exists.
        if (UserProfilePersistence.Instance.UserProfile == null)
        {
            onComplete.SafeCall();
            return;
        }

        HSDKManager.QuerySubscription(delegate(Dictionary<string, object> data)
        {
            // Marked before the status test, so a failed query is not retried by the getters.
            _isSubscriptionChecked = true;

            if (data["STATUS"].ToString() == "OK")
            {
                // "DATA" must hold a string array; any other type makes the cast throw.
                string[] subscriptions = (string[])data["DATA"];
                if (subscriptions != null && subscriptions.Length > 0)
                {
                    // Only the code that GetSubscriptionMails also passes to GetCommodity counts
                    // as a subscription.
                    if (Array.Exists(subscriptions, it =>it == "93011003"))
                    {
                        _isSubscripted = true;
                    }
                }   
            }

            onComplete.SafeCall();
        });
    }

    /// <summary>
    /// The first call starts the asynchronous query and returns 0; later calls reflect its result.
    /// The count is 1 when today's date is after the date of the last read. Example: a read at
    /// 23:50 yesterday and now at 00:10 gives 1, because both times are cut to midnight before
    /// comparing.
    /// </summary>
    public int GetSubscriptionMailCount()
    {
        if(!_isSubscriptionChecked)
        {
            CheckSubscription(null);
            return 0;
        }
        if(!_isSubscripted)
        {
            return 0;
        }
        var lastRead = HTimeManager.instance.ToLocalDateTime(UserProfilePersistence.Instance.UserProfile.readSubscriptionTime);
        var now = HTimeManager.instance.now;
        var lastReadDate = new DateTime(lastRead.Year, lastRead.Month, lastRead.Day, 0, 0, 0);
        var nowDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
        if(nowDate > lastReadDate)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Passes through the same gates as GetSubscriptionMailCount, returning null where that returns
    /// 0. Otherwise it builds a client-side mail whose title lists the subscription's rewards.
    /// </summary>
    public MailManager.MailData GetSubscriptionMails()
    {
        if(!_isSubscriptionChecked)
        {
            CheckSubscription(null);
            return null;
        }
        if(!_isSubscripted)
        {
            return null;
        }
        var lastRead = HTimeManager.instance.ToLocalDateTime(UserProfilePersistence.Instance.UserProfile.readSubscriptionTime);
        var now = HTimeManager.instance.now;
        var lastReadDate = new DateTime(lastRead.Year, lastRead.Month, lastRead.Day, 0, 0, 0);
        var nowDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
        if(nowDate > lastReadDate)
        {
            // The mail expires at the last second of the current day.
            var expireTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
            var commodity = CommodityManager.Instance.GetCommodity(93011003);
			FreeGiftResource freegift = CommodityManager.Instance.GetRedeems(commodity.ItemID);
            // 订阅邮件
            string content = TextLocalization.Localize("subscription_mail_content");
            // Each non-zero reward adds a tag and a count. Power 5 and coin 100 append "
            // <strength>x5 <coin>x100", and items append " <id>xnum" for each entry.
            if (freegift.power > 0)
            {
                content += " <strength>x" + freegift.power;
            }
            if (freegift.coin > 0)
            {
                content += " <coin>x" + freegift.coin;
            }
            if (freegift.diamond > 0)
            {
                content += " <diamond>x" + freegift.diamond;
            }
            if (freegift.honor > 0)
            {
                content += " <honor>x" + freegift.honor;
            }
            if (freegift.items != null && freegift.items.Length > 0)
            {
                for (int i = 0; i < freegift.items.Length; i++)
                {
                    content += " <" + freegift.items[i].id + ">x" + freegift.items[i].num;
                }
            }
            // expire is the whole number of seconds from HTimeManager.Epoch shifted by timeZone up
            // to expireTime, truncated to int.
            MailManager.MailData subsMail = new MailManager.MailData()
            {
                mailId = -1,
                title = content,
                expire = (int)(expireTime - HTimeManager.Epoch.Add(HTimeManager.timeZone)).TotalSeconds,
                readFlag = 0,
                attachmentFlag = 1,
                source = MailType.Subscription,
				award = freegift
            };
            return subsMail;
        }
        return null;
    }
}

/// <summary>
/// Every public field is written into the PlayerPrefs JSON, so renaming a field stops older saved
/// values from loading into it.
/// </summary>
public class UserData
{
    public string openId;
    public string userId;
    public string avatar;
    public string nickname;
    public int sex;
    public int IsVip;
}

/// <summary>
/// Loaded from Data/UserConfig. RandomUserData picks one entry of avatar at random.
/// </summary>
public class UserConfig
{
    public string nickname;
    public string[] avatar;
}

public class RandomNameConfig
{
    public string FirstName_TD;
    private string m_firstName;

    /// <summary>
    /// Returns FirstName_TD when the language is traditional, and otherwise the value given to the
    /// setter. The setter writes only that second value.
    /// </summary>
    public string FirstName
    {
        get
        {
            if (LanguageHelper.IsTraditional())
            {
                return FirstName_TD;
            }
            else
            {
                return m_firstName;
            }
        }
        set { m_firstName = value; }
    }
}
