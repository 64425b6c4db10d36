/*
 * Keeps one shared ActivityManager that requests activity lists, channel switches, package popup
 * rules, news, turntable, daily gift and trial car data from the server through
 * HClientManager.SendByAuthenticate, caches each answer in its own list or field, and answers UI
 * queries from those caches. Most queries scan m_activityList or m_packagePopupList by templateId,
 * popup place or gift type, and many also read or write fields of
 * UserProfilePersistence.Instance.UserProfile and commit it. The fetches must finish before the
 * queries mean anything: GetActivityData and the package checks find nothing until
 * SendGetActivityList has answered, IsSwitchOpen stays false until SendGetChannelSwitchList
 * succeeds, and CheckPackagePopup needs the popup rules loaded. Once a package popup opens,
 * PopupShowFlag and m_lastPopupInfo stay set until PackagePopupClose, and purchase awards are
 * resolved from m_lastPopupInfo during that time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

/// <summary>   单例类，管理从服务器获取的各种活动配置/數據，和活动相关的一些逻辑判定   **/
public class ActivityManager
{
	// 构造函数，初始化目前用到的HSwitch开关
	public ActivityManager()
	{
		// The static field _instance is still null while its own initializer runs this
		// constructor, so that first construction does the setup; any later direct construction
		// logs an error and returns before reading the day package ids or creating the popup
		// helper.
		if(_instance != null)
		{
			HDebug.LogError("Please Call ActivityManager.instance to get ActivityManager");
			return;
		}

		// The switch value is a JSON array of ints read by LitJson; when the switch is not set,
		// the default string gives a one-element array.
		string dayPackageStr = HSwitchManager.GetOrDefault("day_package_id_list", "[89010006]");
		m_dayPackageIdList = JsonMapper.ToObject<int[]>(dayPackageStr);

		// Stays false until SendGetChannelSwitchList gets a successful answer, and IsSwitchOpen
		// returns false while it is false.
		HasGetSwitchList = false;

        // The helper GameObject survives scene loads, so CheckPackagePopup can hand popups to the
        // same PopupDelayHelper for the whole session.
        var go = new GameObject("PopupDelayHelper");
        GameObject.DontDestroyOnLoad(go);
        m_popupDelayHelper = go.AddComponent<PopupDelayHelper>();
    }
    
    /// <summary>   转盘数据   **/
    public TurntableDown TurntableData;

    /// <summary>   转盘广播用户数据   **/
    public TurntableBroadCastDown[] TurntableBroadcast;

    /// <summary>
    /// SendStartTurntable reports a reward whose goodsType equals this value as commodity type 1
    /// before converting it.
    /// </summary>
    public const int TURNTABLE_COIN_TYPE = 85;
    /// <summary>
    /// NetGetSimCardOperator sends this value in place of an operator type of 0; SendStartTurntable
    /// also compares the turntable crit counter against it.
    /// </summary>
    public const int NET_NO_SIMCARD_TYPE = 100;
    public const int TURNTABLE_CRIT_ADD = 20;
    public const int FIRST_CHARGE_AMOUNT = 6;

    /** 免费礼包计时器时间戳 **/
    private long _freeGiftTimestamp;
    /** 免费礼包计时器剩余时间 **/
    private int _freeGiftLeftTime;

    /// <summary>   最新消息数据   **/
    public GetNews_Down[] AryNews;

    /// <summary>   体验跑车配置信息   **/
    private TrialCarDown[] m_arraytrialCarDown;

    // 热门活动数据列表
    private System.Collections.Generic.List<ActivityData> m_activityList = new System.Collections.Generic.List<ActivityData>();

    // 热门活动选中数据
    private System.Collections.Generic.List<int> m_selectedActivity = new System.Collections.Generic.List<int>();

    /// <summary>   是否已经显示过最新消息   **/
    public bool HasShowNews;

    /// <summary>   特价礼包的数据缓存   **/
    private ActivityData m_dayPackageActivity = null;

    /// <summary>   特价礼包的图片   **/
    public Texture DayPackageTexture;

    /// <summary>   铜币礼包的图片   **/
    public Texture CoinPackageTexture;

    /// <summary>   钻石礼包的图片   **/
    public Texture DiamondPackageTexture;

    /// <summary>   铂金会员图片   **/
    public Texture PlatinumMemberTexture;

    /// <summary>   钻石会员图片   **/
    public Texture DiamondMemberTexture;

    /// <summary>   玩家等级礼包图片   **/
    public Texture UserLayerPackageTexture;

    /// <summary>   外挂礼包图片   **/
    public Texture CheatPackageTexture;

    /// <summary>   第三支付礼包图片   **/
    public Texture ThirdPayPackageTexture;

    /// <summary>
    /// Set by the first CheckShowFirstPackage call even when no package view opens, so that check
    /// runs once per session.
    /// </summary>
    private bool m_hasShowFirstPackage = false;

    /// <summary>
    /// Set when CheckShowDayGift opens the daily gift view; NeedShowDayGift returns false for the
    /// rest of the session afterwards.
    /// </summary>
    private bool m_hasShowDayGift = false;

    public bool NeedUpgradeCar = false;

    /// <summary>
    /// The popup rule CheckPackagePopup last showed; GetAwardByCommodityID and
    /// DrawAwardByCommodityID read its GiftType, and PackagePopupClose clears it.
    /// </summary>
    private PackagePopupInfo m_lastPopupInfo = null;
    /// <summary>
    /// While true, CheckPackagePopup goes straight to its callback, so it opens at most one popup
    /// until PackagePopupClose resets this.
    /// </summary>
    public bool PopupShowFlag = false;
    /// <summary>
    /// Set only after a successful non-empty popup answer; later SendGetActivityPopup calls then
    /// return without sending a request.
    /// </summary>
    private bool GetPopupSuccess = false;
    /// <summary>
    /// Same rule for SendGetForcePopup.
    /// </summary>
    private bool GetForcePopupSuccess = false;
    private PopupDelayHelper m_popupDelayHelper;

    /// <summary>   需要特殊处理的日常充值礼包列表   **/
    private int[] m_dayPackageIdList;

    /// <summary>   从服务器获取的day gif信息   **/
    private List<DayGiftDown> m_dayGifs = new List<DayGiftDown>();

    /// <summary>
    /// Raised after every day gift answer, on success and on failure, once the callbacks have run.
    /// </summary>
    public event System.Action OnDayGiftChange;

    /// <summary>   是否获取了后台开关列表   **/
    public bool HasGetSwitchList { get; private set; } 

    /// <summary>   大礼包弹窗列表   **/
    private List<PackagePopupInfo> m_packagePopupList = new List<PackagePopupInfo>();

    /// <summary>   开关列表   **/
    private List<SwitchData> m_channelSwitchList = new List<SwitchData>();

    /// <summary>   单例   **/
    private static ActivityManager _instance = new ActivityManager();
    /// <summary>
    /// The single shared instance, created by the static field initializer.
    /// </summary>
    public static ActivityManager instance
    {
        get { return  _instance; }
    }

    public List<ActivityData> ActivityList
    {
        get { return m_activityList; }
    }

    public TrialCarDown[] ArrayTrialCarDown
    {
        get 
        {
            return m_arraytrialCarDown;
        }
    }

	public bool ShowTrialCarBuyFlag = true;
    public bool HasShowChargeRebateIcon = false;

    public ActivityData YYBGiftData;
    public TrialCarStep TrialCar_step_normal;
    public TrialCarStep TrialCar_step_arena;

    public PackagePopupInfo LastPopupInfo
    {
        get { return m_lastPopupInfo; }
    }

	/// <summary>
	/// Matches when the first data entry of the cached day package has a price equal to id;
	/// GetAwardByCommodityID compares the same price field with a commodity id. Returns false when
	/// the package or its data is null or empty.
	/// </summary>
	public bool IsDayPackageId(int id)
	{
        var dayPack = ActivityManager.instance.DayPackageActivity;
        if ((dayPack != null) && (dayPack.data != null) && (dayPack.data.Length > 0))
        {
            return (id == dayPack.data[0].price);
        }
        return false;
    }



	/// <summary>
	/// Tests the list reference, not its contents; the list is created at declaration and only
	/// cleared and refilled in this class, so an empty list after a failed fetch also gives true.
	/// </summary>
	public bool HasGetAcitivyList()
	{
		return m_activityList != null;
	}

    /// <summary>
    /// The SDK reports 0 when it finds no operator; that is sent as NET_NO_SIMCARD_TYPE (100), so
    /// the server always gets a nonzero payType.
    /// </summary>
    private int NetGetSimCardOperator()
    {
        int operatorType = HSDKManager.GetSimCardOperator();
        if (operatorType == 0)
        {
            operatorType = NET_NO_SIMCARD_TYPE;
        }
        return operatorType;
    }

	/// <summary>
	/// Requests the listed activity templates and rebuilds m_activityList from the answer. On
	/// success the list is pruned by CheckRemoveActivity, then succeed runs, followed by the red
	/// dot refresh and the sign-in and treasure hunt car grants. On failure, if any of the three
	/// first packages is still open, it fills the list with placeholder entries and calls succeed
	/// so package popups can still be shown; otherwise it calls fail.
	/// </summary>
	public void SendGetActivityList(HDelegateReference succeed = null, HDelegateReference fail = null)
	{
		CmdUp cmd = new CmdUp(true);
		cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
        cmd.Add("templateId", "1,9,31,17,2,3,4,5,6,7,10,11,12,13,15,16,18,19,25,26");
        cmd.isSerializable = false;
        cmd.data = new Dictionary<string, object>() { { "payType", NetGetSimCardOperator() } };

        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_DATA, cmd, delegate(bool isSuccess, CmdDown<ActivityData[]> data)
		{
			// The list is cleared on every answer, so after a failure with no first package open
			// it stays empty.
			m_activityList.Clear();
			
			if(isSuccess == true && data.code == 0)
			{
				if(data.data != null)
				{
					m_activityList.AddRange(data.data);
				}

                // Pruning runs before succeed, so callers only see activities the player can still
                // use.
                CheckRemoveActivity();

				// succeed runs before CheckSignedCar and CheckTresureHuntCar, so cars owed from
				// the activity data may not be granted yet when it executes.
				succeed.SafeCall();
                RefreshActivityRed();
                CheckSignedCar();
                CheckTresureHuntCar();
			}
			else if(ActivityManager.instance.InfinityPackageEnable() || ActivityManager.instance.RoyalPackageEnable() || ActivityManager.instance.FuryPackageEnable())
			{
				// 获取失败时，使用模拟数据进行弹窗
				if(ActivityManager.instance.InfinityPackageEnable())
				{
					// Each placeholder sets only templateId; the same enable checks that
					// CheckRemoveActivity uses for removal decide which ones are added.
					ActivityData data1 = new ActivityData();
					data1.templateId = 9;
					m_activityList.Add(data1);
				}
                if (ActivityManager.instance.RoyalPackageEnable())
                {
                    ActivityData data2 = new ActivityData();
                    data2.templateId = 31;
                    m_activityList.Add(data2);
                }
                if (ActivityManager.instance.FuryPackageEnable())
				{
					ActivityData data3 = new ActivityData();
					data3.templateId = 17;
					m_activityList.Add(data3);
				}
				// The relive placeholder is added only while the profile shows no relive package
				// bought, matching the rule CheckRemoveActivity applies.
				if(UserProfilePersistence.Instance.UserProfile.relive_package <= 0)
				{
					ActivityData data4 = new ActivityData();
					data4.templateId = 13;
					m_activityList.Add(data4);	
				}
				{
					// This block has no condition, so template 1 is added in every fallback that
					// reaches this branch.
					ActivityData data8 = new ActivityData();
					data8.templateId = 1;
					m_activityList.Add(data8);
				}
				succeed.SafeCall();
			}
			else
			{
				fail.SafeCall();
			}
		});
	}
    
    /// <summary>
    /// Rebuilds m_channelSwitchList from the server. The list is cleared on every answer, but
    /// HasGetSwitchList is only set on success and never cleared, so a failure after an earlier
    /// success leaves IsSwitchOpen reading an empty list and returning false for every switch.
    /// </summary>
    public void SendGetChannelSwitchList(HDelegateReference succeed = null, Action fail = null)
    {
        CmdUp cmd = new CmdUp(true);
        cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
        
        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_SWITCH, cmd, delegate(bool isSuccess, CmdDown<SwitchData[]> data)
                                                     {
            m_channelSwitchList.Clear();
            
            if (isSuccess && data.code == 0)
            {
                if (data.data != null)
                {
                    m_channelSwitchList.AddRange(data.data);
                }

                HasGetSwitchList = true;
                succeed.SafeCall();
            }
            else
            {
                fail.SafeCall();
            }
        });
    }
    
    /// <summary>
    /// Fetches one template without touching m_activityList and passes only the first returned
    /// entry to succeed; a null or empty payload counts as failure.
    /// </summary>
    public void SendGetActivityData(int activityID, HDelegateReference succeed, Action fail = null)
    {
        CmdUp cmd = new CmdUp(true);
        cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
        cmd.Add("templateId", activityID);

        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_DATA, cmd, delegate(bool isSuccess, CmdDown<ActivityData[]> data)
                                                   {
            if(isSuccess && data.code == 0 && data.data != null && data.data.Length > 0)
            {
                succeed.SafeCall(data.data[0]);
            }
            else
            {
                fail.SafeCall();
            }
        });
    }
    
    /// <summary>
    /// Claims the award of a template, sending awardId 0 when none is given. Success runs succeed;
    /// any failure shows the localized connection error modal instead, and succeed does not run.
    /// </summary>
    public void SendGetActivityAward(HDelegateReference succeed, int activityID, int awardID = 0)
    {
        CmdUp cmd = new CmdUp(true);
        cmd.Add("templateId", activityID);
        cmd.Add("awardId", awardID);
        
        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_AWARD, cmd, delegate(bool isSuccess, CmdDown<ActivityDetailData> data) 
        {
            if (isSuccess && data.code == 0)
            {
                succeed.SafeCall();
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"), null);
            }
        });
    }
	
	/// <summary>
	/// Same award request as SendGetActivityAward, but behind a loading mask, and on success it
	/// passes the answer's place value to succeed.
	/// </summary>
	public void SendTreasureHunt(Action<int> succeed, int activityID, int awardID = 0)
	{
		CmdUp cmd = new CmdUp(true);
		cmd.Add("templateId", activityID);
		cmd.Add("awardId", awardID);
		
		HUIManager.Instance.ShowLoadingMask(true);
		
		HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_AWARD, cmd, delegate(bool isSuccess, CmdDown<ActivityDetailData> data) 
		                                           {
            // The mask is hidden before branching, so it goes away on success and on failure
            // alike.
            HUIManager.Instance.ShowLoadingMask(false);
			if (isSuccess && data.code == 0)
			{
				succeed.SafeCall(data.data.place);
			}
			else
			{
				ModalManager.AddModal(TextLocalization.Localize("connect_error"), 
				                      TextLocalization.Localize("connect_error_content"), null);
			}
		});
	}

    /// <summary>
    /// Loads the package popup rules, only on the Net platform and only until one non-empty answer
    /// has succeeded. The answer replaces m_packagePopupList, so forced entries added earlier by
    /// SendGetForcePopup are dropped if this answer arrives after them.
    /// </summary>
    public void SendGetActivityPopup()
    {
        if (CommodityManager.Instance.Platform != PlatformType.Net)
            return;
        if (GetPopupSuccess)
            return;

        CmdUp cmd = new CmdUp(true);
        cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
        cmd.isSerializable = false;
        cmd.data = new Dictionary<string, object>() { { "payType", NetGetSimCardOperator() } };

        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_POPUP, cmd, delegate(bool isSuccess, CmdDown<PackagePopupInfo[]> data)
        {
            if (isSuccess && data.code == 0)
            {
                if (data.data != null && data.data.Length > 0)
                {
                    GetPopupSuccess = true;
                    m_packagePopupList.Clear();
                    m_packagePopupList.AddRange(data.data);
                    m_packagePopupList.Sort(delegate(PackagePopupInfo a, PackagePopupInfo b)
                    {
                        // Ascending PopupOrder, so CheckPackagePopup and GetPopupButtonInfo try
                        // lower values first; orders 2, -1 and 0 sort as -1, 0, 2.
                        return a.PopupOrder - b.PopupOrder;
                    });
                }
            }
        });
    }

    /// <summary>
    /// Loads forced popups, Net only and until one non-empty answer succeeds; they are appended to
    /// m_packagePopupList rather than replacing it.
    /// </summary>
    public void SendGetForcePopup()
    {
        if (CommodityManager.Instance.Platform != PlatformType.Net)
            return;
        if (GetForcePopupSuccess)
            return;

        CmdUp cmd = new CmdUp(true);
        cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());

        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_POPUP_FORCE, cmd, delegate(bool isSuccess, CmdDown<PackagePopupInfo[]> data)
        {
            if (isSuccess && data.code == 0)
            {
                if (data.data != null && data.data.Length > 0)
                {
                    GetForcePopupSuccess = true;
                    // Every forced rule gets one show per day at place 1 and order -1, which sorts
                    // it ahead of any rule with order 0 or more.
                    for (int i = 0; i < data.data.Length; i++)
                    {
                        data.data[i].PopupNum = 1;
                        data.data[i].PopupPlace = 1;
                        data.data[i].PopupOrder = -1;
                    }
                    m_packagePopupList.AddRange(data.data);
                    m_packagePopupList.Sort(delegate(PackagePopupInfo a, PackagePopupInfo b)
                    {
                        return a.PopupOrder - b.PopupOrder;
                    });
                }
            }
        });
    }

	/// <summary>
	/// Returns the first entry with the template id, or null. A DayGift entry without data counts
	/// as absent and ends the search there, so callers that receive a DayGift entry can index its
	/// data array without their own null check.
	/// </summary>
	public ActivityData GetActivityData(int activityID)
	{
		for(int i = 0; i < m_activityList.Count; i++)
		{
			if(m_activityList[i].templateId == activityID)
			{
				// 当该活动未开启时，就不返回
				if(activityID == (int)ActivityID.DayGift && m_activityList[i].data == null)
				{
					return null;
				}

				return m_activityList[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Drops entries the player can no longer use: the three first packages once bought or their
	/// cars owned, the relive package once bought, the redeem code activity on operator channels,
	/// and template 18 off the Net platform. Each check removes only the first entry with that id.
	/// </summary>
	public void CheckRemoveActivity()
	{
		// 终身会员
		ActivityData data1 = GetActivityData(9);
        if (data1 != null && !InfinityPackageEnable())
		{
			m_activityList.Remove(data1);	
		}

		// 钻石零元购
		ActivityData data4 = GetActivityData(31);
        if (data4 != null && !RoyalPackageEnable())
		{
			m_activityList.Remove(data4);	
		}

		// 终极大礼包
		ActivityData data5 = GetActivityData(17);
		if(data5 != null && !ActivityManager.instance.FuryPackageEnable())
		{
			m_activityList.Remove(data5);	
		}
		// 复活礼包
		ActivityData data6 = GetActivityData((int)ActivityID.RelivePackage);
		if(data6 != null && UserProfilePersistence.Instance.UserProfile.relive_package > 0)
		{
			m_activityList.Remove(data6);	
		}
        if (HChannelSwitchManager.Channel_GetOrDefault("channel_is_operator", 0) == 1)
        {
            ActivityData data7 = GetActivityData((int)ActivityID.GameRedeemCode);
            if (data7 != null)
            {
                m_activityList.Remove(data7);
            }
        }
        if (CommodityManager.Instance.Platform != PlatformType.Net)
        {
            ActivityData data8 = GetActivityData(18);
            if (data8 != null)
            {
                m_activityList.Remove(data8);
            }
        }
	}

	/// <summary>
	/// Returns true when the daily gift activity exists and none of its entries has status 1, and
	/// false when the activity is absent; the scan stops at the first status 1 entry.
	/// </summary>
	public bool CheckTodaySigned()
	{
		// 返回最近的一个签到状态
		ActivityData activity = GetActivityData((int)ActivityID.DayGift);
		if(activity != null)
		{
            bool hasSigned = false;
            int todaySignDay = 0;
            for (int i = 0; i < activity.data.Length; i++)
			{
				if(activity.data[i].status == 1)
				{
                    todaySignDay = activity.data[i].day;
                    hasSigned = true;
                    break;
                }
            }
            return !hasSigned;
		}

        return false;
	}

	/// <summary>
	/// Counts daily gift entries with status 3; gives 0 when the activity is absent.
	/// </summary>
	public int GetSignDayCount()
	{
		// 返回最近的一个签到状态
		ActivityData activity = GetActivityData((int)ActivityID.DayGift);
        int signDayCount = 0;

        if (activity != null)
        {
            for (int i = 0; i < activity.data.Length; i++)
            {
                if (activity.data[i].status == 3)
                {
                    signDayCount++;
                }
            }
        }

        return signDayCount;
    }

    /// <summary>
    /// Requires at least three entries but reads the second one (index 1), returning the id of its
    /// first car, or 0 when it has none; that entry's resources must be non-null.
    /// </summary>
    public int GetSign2DayCarId()
    {
        ActivityData activity = GetActivityData((int)ActivityID.DayGift);
        if (activity != null && activity.data.Length > 2)
        {
            if (activity.data[1].resources.cars != null && activity.data[1].resources.cars.Length > 0)
            {
                return activity.data[1].resources.cars[0].id;
            }
        }
        return 0;
    }

    /// <summary>
    /// Gives the player the first car of every daily gift entry with status 3 that the player does
    /// not yet own. signChecked is set before the loop and only when the activity has entries, so
    /// the grant runs at most once per session but is retried on later calls until data arrives.
    /// </summary>
    public void CheckSignedCar()
    {
        if (signChecked)
            return;
        ActivityData activity = GetActivityData((int)ActivityID.DayGift);
        if (activity != null && activity.data.Length > 0)
        {
            signChecked = true;
            for (int i = 0; i < activity.data.Length; i++)
            {
                if (activity.data[i].status == 3)
                {
                    if (activity.data[i].resources.cars != null && activity.data[i].resources.cars.Length > 0)
                    {
                        int carID = activity.data[i].resources.cars[0].id;
                        if (!CarConfigManager.Instance.HasCar(carID))
                        {
                            string carKey = CarConfigManager.Instance.GetStrId(carID);
                            PlayerItemValidator.GiveCar(carKey);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Guard for CheckSignedCar; see the rule above that method.
    /// </summary>
    private bool signChecked = false;

    /// <summary>
    /// Guard for CheckTresureHuntCar with the same once-per-session rule.
    /// </summary>
    private bool m_treasureHuntChecked = false;
    /// <summary>
    /// Same once-per-session car grant as CheckSignedCar, but walking the award list in the content
    /// of the first treasure hunt entry.
    /// </summary>
    public void CheckTresureHuntCar()
    {
        if (m_treasureHuntChecked)
            return;
        ActivityData activity = GetActivityData((int)ActivityID.TreasureHunt);
        if (activity != null && activity.data != null && activity.data.Length > 0)
        {
            m_treasureHuntChecked = true;
            for (int i = 0; i < activity.data[0].content.Length; i++)
            {
                TreasureHuntAward award = activity.data[0].content[i];
                if (award.status == 3)
                {
                    if (award.resources.cars != null && award.resources.cars.Length > 0)
                    {
                        if (!CarConfigManager.Instance.HasCar(award.resources.cars[0].id))
                        {
                            PlayerItemValidator.GiveCar(CarConfigManager.Instance.GetStrId(award.resources.cars[0].id));
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Computes how many days remain until the daily gift entry holding carId can be collected.
    /// todaySignDay ends as the day of the status 1 entry or the largest day among entries whose
    /// status is neither 1 nor 2, whichever the scan sets last; status 2 entries are skipped
    /// entirely, car lookup included. Returns true with days -1 when the activity is absent, true
    /// with the difference plus 1 when a status 1 entry exists, and otherwise false with the plain
    /// difference.
    /// </summary>
    public bool CanGetDayGift(int carId, out int daysCanGetCar)
    {
        ActivityData activity = GetActivityData((int)ActivityID.DayGift);
        if (activity != null)
        {
            int todaySignDay = 0;
            int getCarSignDay = 0;
            bool ignore = true;
            for (int i = 0; i < activity.data.Length; i++)
            {
                if (activity.data[i].status == 1)
                {
                    todaySignDay = activity.data[i].day;
                    ignore = false;
                }
                else if (activity.data[i].status == 2) // 漏签：不参与最近一次签到日期的计算
                {
                    continue;
                }
                else
                {
                    // 已经签到过的天数，这里应该是最大的那一天，因为签到是顺序执行的
                    if (activity.data[i].day > todaySignDay)
                        todaySignDay = activity.data[i].day;
                }
                // 查询指定id礼物的需要的签到时间
                if ((activity.data[i].resources.cars != null) && (activity.data[i].resources.cars.Length > 0) && activity.data[i].resources.cars[0].id == carId)
                {
                    getCarSignDay = activity.data[i].day;
                }
            }
            if(ignore)
            {
                // With three entries all at status 3 and the car on day 3, the result is 3 - 3 = 0
                // and the method returns false.
                daysCanGetCar = (getCarSignDay - todaySignDay);
                return false;
            }
            // With day 1 at status 3 and day 2 at status 1 holding the car, both days end at 2,
            // giving 2 - 2 + 1 = 1.
            daysCanGetCar = (getCarSignDay - todaySignDay + 1);
        }
		else
		{
            daysCanGetCar = -1;
        }


        return true;
    }

	/// <summary>
	/// Same matching rule as GetActivityData, including a DayGift entry without data counting as
	/// absent.
	/// </summary>
	public bool HasActivity(ActivityID activityID)
    {
        for (int i = 0; i < m_activityList.Count; i++)
        {
            if (m_activityList[i].templateId == (int)activityID)
            {
				// 当该活动未开启时，就不返回
				if(activityID == ActivityID.DayGift && m_activityList[i].data == null)
				{
					return false;
				}

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Records viewed activity ids in memory, each id once; HasSelectActivity reads them back.
    /// </summary>
    public void SelectActivity(int activityID)
    {
        if (!m_selectedActivity.Contains(activityID))
            m_selectedActivity.Add(activityID);
	}

	public bool HasSelectActivity(int activityID)
	{
		return m_selectedActivity.Contains(activityID);
	}



	/// <summary>
	/// Diamond count of the first charge rebate entry whose itemId equals commodityID and whose
	/// resources are set, or 0.
	/// </summary>
	public int GetChargeRebateCount(int commodityID)
	{
		ActivityData activity = GetActivityData((int)ActivityID.ChargeRebate);
		
		if(activity != null && activity.data != null)
		{
			for(int i = 0; i < activity.data.Length; i++)
			{
				if(activity.data[i].itemId == commodityID && activity.data[i].resources != null)
				{
					return activity.data[i].resources.diamond;
				}
			}
		}
		
		return 0;
	}

	/// <summary>
	/// First rally double entry for the rally, or null.
	/// </summary>
	public ActivityDetailData GetRallyDoubleInfo(int rallyID)
	{
		ActivityData activity = GetActivityData((int)ActivityID.RallyDouble);
		
		if(activity != null && activity.data != null)
		{
			for(int i = 0; i < activity.data.Length; i++)
			{
				if(activity.data[i].rallyId == rallyID)
				{
					return activity.data[i];
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Item id from the switch table, 0 when the switch is not set.
	/// </summary>
	public int GetTreasureHuntPointID()
	{
		return HSwitchManager.GetOrDefault("itemID_treasureHuntPoint", 0);
	}
	
	public int GetTreasureHuntPointCount()
	{
		int itemID = HSwitchManager.GetOrDefault("itemID_treasureHuntPoint", 0);
        return ItemManager.Instance.GetItemCount(itemID);
    }
	
	public CommodityConfig GetTreasureHuntPointCommodity()
	{
		// Commodity id from the switch table, 0 when the switch is not set.
		int commodityID = HSwitchManager.GetOrDefault("commodityID_treasureHuntPoint", 0);
		return CommodityManager.Instance.GetCommodity(commodityID);
	}

	/// <summary>
	/// The cost table in the first treasure hunt entry is keyed by attempt number: with
	/// hasTreasureHuntCount 2 it returns the expend of the row whose num is 3. Returns 0 when no
	/// row matches or the data is missing.
	/// </summary>
	public int GetNeedTreasureHuntPointCount(int hasTreasureHuntCount)
	{
		ActivityData activity = GetActivityData((int)ActivityID.TreasureHunt);
		
		if(activity != null && activity.data != null && activity.data.Length > 0)
		{
			TreasureHuntCost[] list = activity.data[0].expend;
			
			if(list != null)
			{
				for(int i = 0; i < list.Length; i++)
				{
					if(list[i].num == hasTreasureHuntCount + 1)
					{
						return list[i].expend;
					}
				}
			}
		}

		return 0;
	}

	/// <summary>限时首充是一个特殊需要，每次指点是否显示由用户决定，与当前的充值额度无关</summary>
	public event System.Action OnFirstChargeChange;

    public void UpdateFirstCharge()
    {
		// Only raises OnFirstChargeChange for listeners.
		OnFirstChargeChange.SafeCall();
	}

	/// <summary>更新红点显示</summary>
	public void RefreshActivityRed()
	{
        // The world map is refreshed only when an RRMap instance exists.
        if (RRMap.Instance != null)
        {
            RRMap.Instance.WorldMap.RefreshActivityRed();
        }
    }


	/// <summary>检查是否有活动奖励可领取</summary>
	public bool CheckActivityRed()
	{
		// True when any activity reports a red point. Otherwise, with the turntable switch open, a
		// missing turntable activity also counts as true, as does having spins left together with
		// either an unused free spin today or an available rewarded video.
		for(int i = 0; i < m_activityList.Count; i++)
		{
			if(m_activityList[i].HasRedPoint())
			{
				return true;
			}
		}

        if (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Turntable))
        {

            ActivityData tmpTurnTableData = ActivityManager.instance.GetActivityData((int)ActivityID.TurnTable);
            if (tmpTurnTableData == null)
            {
                return true;
            }

            if (ActivityManager.instance.GetTurntableCanUseTimes() > 0)
            {
                if (ActivityManager.instance.CheckTurntableFree() || AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Turntable))
                {
                    return true;
                }
            }
        }


        return false;
	}

	/// <summary>获取活动名称</summary>
	public string GetActivityName(int activityID)
	{
		// The key is built from the id; activity 17 looks up activity_name_17.
		return TextLocalization.Localize("activity_name_" + activityID);
	}

	public bool IsFreeGiftEnable()
	{
		// False until UpdateFreeGiftTime has stored a timestamp; then true once now passes the
		// fetch time plus the remaining time, so fetched at 1000 with 300 left it turns true after
		// 1300.
		if (_freeGiftTimestamp <= 0)
			return false;
		if(_shouldUpdateGiftTime)
			return false;
		return HTimeManager.NativeNow > _freeGiftTimestamp + _freeGiftLeftTime;
	}

	/// <summary>
	/// Cleared by the first successful UpdateFreeGiftTime; while true, IsFreeGiftEnable returns
	/// false.
	/// </summary>
	private bool _shouldUpdateGiftTime = true;

	/// <summary>
	/// Asks the server for the free gift countdown only until one request succeeds; later calls run
	/// callback at once. callback runs after every answer, whether or not it succeeded.
	/// </summary>
	public void UpdateFreeGiftTime(Action callback)
	{
		if(!_shouldUpdateGiftTime)
		{
			callback.SafeCall();
			return;
		}
		HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_FREEGIFTTIME, new CmdUp(true), 
		                                           delegate(bool isSuccess, CmdDown<Dictionary<string, int>> down)
		                                           {
			if(isSuccess && down.data != null)
			{
				// The local time of the answer is stored, so the countdown runs from when the
				// answer arrived.
				_freeGiftTimestamp = HTimeManager.NativeNow;
				_freeGiftLeftTime = HDictionaryUtil.GetOrDefault(down.data, "nextGiftLeftTime", 0);
				_shouldUpdateGiftTime = false;
			}
			callback.SafeCall();
		});
	}

	public void ReceiveFreeGift()
	{
		HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_FREEGIFT, new CmdUp(true), 
		                                           delegate(bool isSuccess, CmdDown<FreeGiftDown> down)
		                                           {
			if(isSuccess && down.data != null)
			{

			}
		});
	}

	public bool HasNews()
	{
		return AryNews != null && AryNews.Length > 0;
	}

	public void ShowNews()
	{
		// HasShowNews is set before the panel opens.
		HasShowNews = true;
		HUIManager.Instance.ShowPanel("NewsPanel");
	}

    /// <summary>
    /// Requests news with the payType. A successful answer with null data keeps the previous
    /// AryNews; a failure clears it, so HasNews then returns false.
    /// </summary>
    public void SendGetNews()
    {
        CmdUp cmd = new CmdUp(true);
        cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
        cmd.isSerializable = false;
        cmd.data = new Dictionary<string, object>() { { "payType", NetGetSimCardOperator() } };

        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_GETNEWS, cmd, delegate(bool isSuccess, CmdDown<GetNews_Down[]> data)
        {
            if (isSuccess && data.code == 0)
            {
                if (data.data != null)
                {
                    AryNews = data.data;

                }
            }
            else
            {
                HDebug.Log("----SendGetNews Fail----------");
                AryNews = null;
            }
        });
    }

    public List<DayGiftDown> GetDayGifts()
    {
        // Returns the live list; the next SendGetDayGiftInfo clears and refills this same
        // instance.
        return m_dayGifs;
    }

    public bool CheckDayGiftRed()
    {
        // True when any daily gift has status CanGet.
        if (m_dayGifs != null && m_dayGifs.Count > 0)
        {
            int index = m_dayGifs.FindIndex(p => { return p.status == GiftStatus.CanGet; });
            return index >= 0;
        }
        return false;
    }

    /// <summary>
    /// Replaces TurntableData on a successful non-null answer and calls ChangeCarIndex on it; a
    /// failed answer keeps the old data.
    /// </summary>
    public void SendGetTurntableData()
    {
        CmdUp cmd = new CmdUp(true);
        cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());

        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_GETTURNTABLE, cmd, delegate(bool isSuccess, CmdDown<TurntableDown> data)
        {
            if (isSuccess && data.code == 0)
            {
                if (data.data != null)
                {
                    TurntableData = data.data;

                    TurntableData.ChangeCarIndex();
                }
            }
        });
    }

    /// <summary>
    /// Spins left today: 0 without turntable data, the full dayMaxNum on a new day, else dayMaxNum
    /// minus spins used, floored at 0; with max 5, 3 used gives 2 and 7 used gives 0.
    /// </summary>
    public int GetTurntableCanUseTimes()
    {
        if (TurntableData == null)
        {
            return 0;
        }
        if (CheckTurntableDate())
        {
            return TurntableData.dayMaxNum;
        }
        return Mathf.Max(0, TurntableData.dayMaxNum - UserProfilePersistence.Instance.UserProfile.TurnTableTadayTimes);
    }

    /// <summary>
    /// True when the current year is later than that of LastTurnTableStartTime or the current day
    /// of year is later; a last start on 31 December and now 1 January of the next year passes
    /// through the year test.
    /// </summary>
    private bool CheckTurntableDate()
    {
        DateTime now = HTimeManager.Now;
        return (now.Year > UserProfilePersistence.Instance.UserProfile.LastTurnTableStartTime.Year) || (now.DayOfYear > UserProfilePersistence.Instance.UserProfile.LastTurnTableStartTime.DayOfYear);
    }

    /// <summary>
    /// A free spin is available when the last free spin happened before midnight at the start of
    /// the current day.
    /// </summary>
    public bool CheckTurntableFree()
    {
        DateTime now = HTimeManager.instance.now;
        DateTime toDay = new DateTime(now.Year,now.Month,now.Day);

        return UserProfilePersistence.Instance.UserProfile.FreeTurntableLastTime < toDay;
    }

    /// <summary>
    /// Returns true while another spin is allowed, either on a new day or while today's count is
    /// below dayMaxNum; false without turntable data.
    /// </summary>
    public bool CheckTurntableMaxTimes()
    {
        if (TurntableData == null)
        {
            return false;
        }
        DateTime now = HTimeManager.Now;
        if (CheckTurntableDate() || UserProfilePersistence.Instance.UserProfile.TurnTableTadayTimes < TurntableData.dayMaxNum)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Spins the turntable on the server and turns the reward into FreeGiftResource entries for
	/// callback. On success it updates the daily spin count in the profile and commits it before
	/// calling back with true; any failure calls back with false and nulls.
	/// </summary>
	public void SendStartTurntable(Action<bool, StartTurntableDown, List<FreeGiftResource>> callback)
	{
		CmdUp cmd = new CmdUp(true);
		cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
		
		HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_STARTTURNTABLE, cmd, delegate(bool isSuccess, CmdDown<StartTurntableDown> data)
		                                           {
			if (isSuccess && data.code == 0)
			{
				if (data.data != null)
				{
                    StartTurntableDown startTurntableDown = data.data;

					CommodityConfig commodity = new CommodityConfig();

					commodity.Amount = startTurntableDown.goodsNum;
					commodity.ItemID = startTurntableDown.goodsId;
                    commodity.Name = startTurntableDown.goodsName;
                    // Goods type 85 is given as commodity type 1 for the resource conversion; any
                    // other type passes through unchanged.
                    if (startTurntableDown.goodsType == ActivityManager.TURNTABLE_COIN_TYPE)
                    {
                        commodity.Type = 1;
                    }
                    else
                    {
						commodity.Type = startTurntableDown.goodsType;
					}
					
					FreeGiftResource resource = null;
					resource = CommodityManager.Instance.CommodityToFreeGiftResource(commodity, 1);
                    List<FreeGiftResource> resources = new List<FreeGiftResource>() { resource };

                    DateTime now = HTimeManager.Now;
                    // A new day resets the stored start date to midnight and the count to 1;
                    // otherwise the count grows by one, which GetTurntableCanUseTimes then
                    // subtracts from dayMaxNum.
                    if (CheckTurntableDate())
                    {
                        UserProfilePersistence.Instance.UserProfile.LastTurnTableStartTime = new DateTime(now.Year, now.Month, now.Day);
                        UserProfilePersistence.Instance.UserProfile.TurnTableTadayTimes = 1;
                    }
                    else
                    {
                        UserProfilePersistence.Instance.UserProfile.TurnTableTadayTimes += 1;
                    }
                    // Once the crit counter reaches 100 it is reset to 0 and the same reward is
                    // added a second time, so callback gets two resources; this method never
                    // raises the counter.
                    if (UserProfilePersistence.Instance.UserProfile.TurnTableCrit >= ActivityManager.NET_NO_SIMCARD_TYPE)
                    {
                        UserProfilePersistence.Instance.UserProfile.TurnTableCrit = 0;
                        FreeGiftResource criticalResource = CommodityManager.Instance.CommodityToFreeGiftResource(commodity, 1);
                        resources.Add(criticalResource);
                    }
                    UserProfilePersistence.Instance.CommitProfile(false);
                    callback.SafeCall(true, startTurntableDown, resources);
				}
				else
				{
                    callback.SafeCall(false, null, null);
				}
			}
			else
			{
                callback.SafeCall(false, null, null);
			}
		});
	}

    /// <summary>
    /// Reads TurntableData.actId, so SendGetTurntableData must have succeeded first.
    /// successCallback runs after every answer, and TurntableBroadcast keeps its previous value
    /// unless a successful non-null answer arrives.
    /// </summary>
    public void SendGetTurntableBroadcast(Action successCallback)
    {
        CmdUp cmd = new CmdUp(false);

        cmd.Add("userId", HAccountManager.Instance.UserId);
        cmd.Add("actId", TurntableData.actId);

        HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_GETTURNTABLE_BROADCAST, cmd, delegate(bool isSuccess, CmdDown<TurntableBroadCastDown[]> data)
        {
            if (isSuccess && data.code == 0)
            {
                if (data.data != null)
                {
                    TurntableBroadcast = data.data;
                }
            }
            successCallback.SafeCall();
        });
    }

	/// <summary>
	/// Rebuilds m_dayGifs sorted by ascending day and passes the live list to successCallback. A
	/// failure or null data leaves it empty and runs failCallback. OnDayGiftChange fires last in
	/// both cases.
	/// </summary>
	public void SendGetDayGiftInfo(Action<List<DayGiftDown>> successCallback, Action failCallback)
	{
		CmdUp cmd = new CmdUp(true);
		cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
		
		HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_GET_DAYGIFT_INFO, cmd, delegate(bool isSuccess, CmdDown<DayGiftDown[]> data)
		                                           {
            m_dayGifs.Clear();
			if (isSuccess && data.code == 0)
			{
				if (data.data != null)
				{
                    m_dayGifs.AddRange(data.data);
                    m_dayGifs.Sort(delegate(DayGiftDown p1, DayGiftDown p2) {
                        return p1.day.CompareTo(p2.day);
                    });
                    successCallback.SafeCall(m_dayGifs);
                }
				else
				{
                    failCallback.SafeCall();
                }
			}
			else
			{
                failCallback.SafeCall();
            }
            OnDayGiftChange.SafeCall();
		});
	}

	/// <summary>允许开关不在网络获取数据</summary>
	public void SendTrialCarData()
	{
		// Off the Net platform no request is sent and m_arraytrialCarDown keeps its value.
		if(CommodityManager.Instance.Platform != PlatformType.Net)
		{
			return;
		}

        CmdUp cmd = new CmdUp(true);
        cmd.Add("version", HVersionManager.Instance.GetLocalBaseVersion());
		
		HClientManager.instance.SendByAuthenticate(HClientManager.URL_ACTIVITY_GET_TRIAL_CAR_DATA, cmd, delegate(bool isSuccess, CmdDown<TrialCarDown[]> data)
		                                           {
			if (isSuccess && data.code == 0)
			{
				if (data.data != null)
				{
                    // Replaced only on a successful non-null answer; failures keep the old array.
                    m_arraytrialCarDown = data.data;
                }
			}
		});
	}

	/// <summary>
	/// Opens the purchase view that matches the current trial car; any other id just runs callback.
	/// ShowTrialCarBuyFlag is set first whichever branch runs.
	/// </summary>
	public void ShowBuyTrialCar(Action callback)
	{
		ShowTrialCarBuyFlag = true;
        switch (StaticData.TrialCarID)
        {
            case 10190:
                HUIManager.Instance.ShowVipPopupView(callback);
                break;
            case 10040:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Infinity, callback);
                break;
            case 10180:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal, callback);
                break;
            case 10200:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Zeus, callback);
                break;
            case 10010:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Fury, callback);
                break;
            default:
                callback.SafeCall();
                break;
        }
    }

	/// <summary>
	/// Picks the trial car for a place: entries for that place whose EndDate is still ahead are
	/// sorted by Sort, highest first, and the top one wins. An empty or "0" TestDriveCarID means a
	/// random unowned car; otherwise the id must be a numeric string for Int32.Parse. Returns 0
	/// without data or without a live entry.
	/// </summary>
	public int GetTrialCar(TrialCarPlace place)
	{
        if (m_arraytrialCarDown == null)
        {
            return 0;
        }
		List<TrialCarDown> tempList = new List<TrialCarDown>();

		for(int i = 0; i < m_arraytrialCarDown.Length; i++)
		{
			if(m_arraytrialCarDown[i].Place == (int)place && m_arraytrialCarDown[i].EndDate > HTimeManager.instance.now)
			{
				tempList.Add(m_arraytrialCarDown[i]);
			}
		}

		tempList.Sort(delegate(TrialCarDown t1, TrialCarDown t2) {
			return t2.Sort.CompareTo(t1.Sort);
		});

		if(tempList.Count > 0)
		{
			if(string.IsNullOrEmpty(tempList[0].TestDriveCarID) || tempList[0].TestDriveCarID == "0")
			{
				return GetRandomTrialCar();
			}
			else
			{
				return Int32.Parse(tempList[0].TestDriveCarID);
			}
		}
        else
        {
            return 0;
        }
	}

	/// <summary>
	/// Candidates are those of the four cars the player does not own; Random.Range with ints
	/// excludes its upper bound, so index runs from 0 to Count-1. Returns 0 when all four are
	/// owned.
	/// </summary>
	private int GetRandomTrialCar()
	{
		List<int> list = new List<int>();
		
		if(!CarConfigManager.Instance.HasCar(10180))
		{
			list.Add(10180);
		}
		
		if(!CarConfigManager.Instance.HasCar(10040))
		{
			list.Add(10040);
		}
		
		if(!CarConfigManager.Instance.HasCar(10190))
		{
			list.Add(10190);
		}
		
		if(!CarConfigManager.Instance.HasCar(10010))
		{
			list.Add(10010);
		}
		
		if(list.Count == 0)
		{
			return 0;
		}
		
		// 随机产生试驾跑车
		int index = UnityEngine.Random.Range(0, list.Count);
		return list[index];
	}


	public bool CheckNeedTrailCar()
	{
        // Returns false on every call.
        return false;
    }

	/// <summary>
	/// Matches carId against the first car redeemed by each of five fixed commodities, in the order
	/// shown, and returns the CommodityID of the first match, or 0. Each of those commodities must
	/// exist and redeem at least one car for the lookups to succeed.
	/// </summary>
	public int GetCarPackageId(int carId)
	{
		CommodityConfig commodity = CommodityManager.Instance.GetCommodity(89010008);
		int carId1 = CommodityManager.Instance.GetRedeems(commodity.ItemID).cars[0].id;
		
		if(carId == carId1)
		{
			return commodity.CommodityID;
		}
		
		CommodityConfig commodity1 = CommodityManager.Instance.GetCommodity(89010007);
		int carId2 = CommodityManager.Instance.GetRedeems(commodity1.ItemID).cars[0].id;
		
		if(carId == carId2)
		{
			return commodity1.CommodityID;
		}

        CommodityConfig commodity5 = CommodityManager.Instance.GetCommodity(89010023);
        int carId5 = CommodityManager.Instance.GetRedeems(commodity5.ItemID).cars[0].id;

        if (carId == carId5)
        {
            return commodity5.CommodityID;
        }
        
		CommodityConfig commodity2 = CommodityManager.Instance.GetCommodity(89010005);
		int carId3 = CommodityManager.Instance.GetRedeems(commodity2.ItemID).cars[0].id;
		
		if(carId == carId3)
		{
			return commodity2.CommodityID;
		}
		
		CommodityConfig commodity3 = CommodityManager.Instance.GetCommodity(89010014);
		int carId4 = CommodityManager.Instance.GetRedeems(commodity3.ItemID).cars[0].id;
		
		if(carId == carId4)
		{
			return commodity3.CommodityID;
		}

        return 0;
	}

	/// <summary>
	/// Shows at most one first-purchase package per session, in the priority Infinity, Royal, Fury,
	/// then Zeus while its car is not owned. When a view opens, showCallback is handed to it and
	/// true is returned; otherwise showCallback runs now and false is returned. The flag is set
	/// before the checks, so later calls go straight to the callback.
	/// </summary>
	public bool CheckShowFirstPackage(Action showCallback)
	{
		if(!m_hasShowFirstPackage)
		{
			m_hasShowFirstPackage = true;

            // 终身会员
            if(ActivityManager.instance.InfinityPackageEnable())
            {
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Infinity, showCallback);
                return true;
            }

            // 钻石零元购
            if(ActivityManager.instance.RoyalPackageEnable())
            {
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal, showCallback);
                return true;
            }

            // 终极大礼包
            if(ActivityManager.instance.FuryPackageEnable())
            {
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Fury, showCallback);
                return true;
            }
            
            // 超跑零元购礼包
            int zeusCarId = HSwitchManager.GetOrDefault("zeus_car_id", 10200);
            if (!CarConfigManager.Instance.HasCar(zeusCarId))
            {
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Zeus, showCallback);
                return true;
            }
		}

		showCallback.SafeCall();
		
		return false;
	}

	public bool InfinityPackageEnable()
	{
        // Open while the profile shows no purchase and the player lacks car 10040; Royal and Fury
        // below follow the same pattern with their own counter and car.
        return UserProfilePersistence.Instance.UserProfile.first_package <= 0 && !CarConfigManager.Instance.HasCar(10040);
    }

    public bool RoyalPackageEnable()
    {
        return UserProfilePersistence.Instance.UserProfile.royal_package <= 0 && !CarConfigManager.Instance.HasCar(10180);
    }
    
    public bool EnzoPackageEnable()
    {
        // Unlike the other packages, requires owning car 10190, as well as no Enzo purchase and no
        // car 10230.
        bool hasCar = CarConfigManager.Instance.HasCar(10190);
        return (hasCar && (UserProfilePersistence.Instance.UserProfile.enzo_package <= 0) && !CarConfigManager.Instance.HasCar(10230));
    }

    public bool FuryPackageEnable()
	{
        return UserProfilePersistence.Instance.UserProfile.fury_package <= 0 && !CarConfigManager.Instance.HasCar(10010);
    }

    public bool NeedShowDayGift()
    {
        // True only if the view has not been shown this session and some daily gift entry has
        // status 1.
        if (!m_hasShowDayGift)
        {
            ActivityData activity = GetActivityData((int)ActivityID.DayGift);
            if (activity != null && activity.data != null)
            {
				for (int i = 0; i < activity.data.Length; i++)
				{
					if(activity.data[i].status == 1)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public void CheckShowDayGift(Action callback = null)
	{
        if (NeedShowDayGift())
        {
            // The flag is set before the view opens, so NeedShowDayGift returns false on the next
            // call.
            m_hasShowDayGift = true;
            HUIManager.Instance.ShowActivityView(ActivityID.DayGift, callback);
		}
		else
		{
			callback.SafeCall();
		}
	}

	/// <summary>检查是否开启特价礼包</summary>
	public ActivityData DayPackageActivity
	{
		// Holds the cached day package; the day package checks and award lookups read it through
		// this property.
		get
		{
			return m_dayPackageActivity;
		}
		set
		{
			m_dayPackageActivity = value;
		}
	}

	public bool CheckDayPackageEnable()
	{
		// Open only when the texture is loaded, status is 1 and NativeNow lies in the range from
		// startTime up to, but not including, endTime.
		if(DayPackageTexture != null && m_dayPackageActivity != null && m_dayPackageActivity.status == 1 && 
		   HTimeManager.NativeNow >= m_dayPackageActivity.startTime && HTimeManager.NativeNow < m_dayPackageActivity.endTime)
		{
			return true;
		}

		return false;
	}

	public bool CheckCoinPackageEnable()
	{
        // Needs the texture as well as status 1, so the package stays hidden until its image is
        // set; the diamond, user layer, cheat and third pay checks below use the same rule.
        ActivityData data = GetActivityData((int)ActivityID.CoinPackage);
        if (CoinPackageTexture != null && data != null && data.status == 1)
        {
            return true;
        }
        return false;
    }

	public bool CheckDiamondPackageEnable()
	{
        ActivityData data = GetActivityData((int)ActivityID.DiamondPackage);
        if (DiamondPackageTexture != null && data != null && data.status == 1)
        {
            return true;
        }
        return false;
    }

    public void ShowNotEnoughPackage(CommodityPayType payType, Action<bool> callback)
    {
        // Coin and diamond shortages go to their package checks; any other pay type reports false
        // at once.
        if(payType == CommodityPayType.Coin)
        {
			CheckShowCoinPackage(callback);
        }
        else if(payType == CommodityPayType.Diamond)
        {
			CheckShowDiamondPackage(callback);
        }
		else
		{
			callback.SafeCall(false);
		}
    }

	public bool CheckNotEnoughCoinPackageEnable()
	{
        // Needs both an open coin package and a popup rule at place 12 with PopupNum above 0; the
        // diamond check uses place 13 and the relive check place 14.
        if (CheckCoinPackageEnable())
        {
            for (int i = 0; i < m_packagePopupList.Count; i++)
            {
                if (m_packagePopupList[i].PopupPlace == 12 && m_packagePopupList[i].PopupNum > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void CheckShowCoinPackage(Action<bool> callback)
    {
        // With a package available the view receives callback; otherwise callback gets false right
        // away.
        if (CheckNotEnoughCoinPackageEnable())
        {
            HUIManager.Instance.ShowCoinPackageView(callback);
        }
        else
		{
			callback.SafeCall(false);
		}
	}

	public bool CheckNotEnoughDiamondPackageEnable()
	{
        if (CheckDiamondPackageEnable())
        {
            for (int i = 0; i < m_packagePopupList.Count; i++)
            {
                if (m_packagePopupList[i].PopupPlace == 13 && m_packagePopupList[i].PopupNum > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void CheckShowDiamondPackage(Action<bool> callback)
    {
        if (CheckNotEnoughDiamondPackageEnable())
        {
            HUIManager.Instance.ShowDiamondPackageView(callback);
        }
        else
		{
			callback.SafeCall(false);
		}
	}

    public bool NeedShowRelivePackage()
    {
        // Needs no relive purchase yet plus a place 14 rule with PopupNum above 0.
        if (UserProfilePersistence.Instance.UserProfile.relive_package <= 0)
        {
            for (int i = 0; i < m_packagePopupList.Count; i++)
            {
                if (m_packagePopupList[i].PopupPlace == 14 && m_packagePopupList[i].PopupNum > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

	public bool CheckUserLayerPackageEnable()
	{
        ActivityData data = GetActivityData((int)ActivityID.UserLayerPackage);
        if (UserLayerPackageTexture != null && data != null && data.status == 1)
        {
            return true;
        }
        return false;
    }
    
	public bool CheckCheatPackageEnable()
	{
        ActivityData data = GetActivityData((int)ActivityID.CheatPackage);
        if (CheatPackageTexture != null && data != null && data.status == 1)
        {
            return true;
        }
        return false;
    }

	public bool CheckThirdPayPackageEnable()
	{
        ActivityData data = GetActivityData((int)ActivityID.ThirdPayPackage);
        if (ThirdPayPackageTexture != null && data != null && data.status == 1)
        {
            return true;
        }
        return false;
    }

    public bool CheckPopupEnable(string popupType)
    {
		// When package_popup_after_tutorial is above 0, no popup type passes before the ladder
		// tutorial is done. After that each known gift type has its own condition and returns true
		// when it holds; unknown types, or types whose condition fails, fall through to false.
		if (!TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap_Ladder) && HSwitchManager.GetOrDefault("package_popup_after_tutorial", 0) > 0)
        {
			return false;
		}

		if(popupType == "special" && CheckDayPackageEnable())
		{
			return true;
		}

        // 终身会员礼包
        if(popupType == "first" && ActivityManager.instance.InfinityPackageEnable())
        {
            return true;
        }
        
        // 钻石零元购礼包
        if(popupType == "cg" && ActivityManager.instance.RoyalPackageEnable())
        {
            return true;
        }
        
        // 必备大礼包
        if(popupType == "enzo_package" && ActivityManager.instance.EnzoPackageEnable())
        {
            return true;
        }
        
        // 终极大礼包
        if(popupType == "ultimate_gift" && ActivityManager.instance.FuryPackageEnable())
        {
            return true;
        }
        
        // 超跑零元购礼包
        if (popupType == "big")
        {
            int zeusCarId = HSwitchManager.GetOrDefault("zeus_car_id", 10200);
            if (!CarConfigManager.Instance.HasCar(zeusCarId))
            {
                return true;
            }
        }

        if (popupType == "coin" && ActivityManager.instance.CheckCoinPackageEnable())
        {
			return true;
        }

        if (popupType == "diamond" && ActivityManager.instance.CheckDiamondPackageEnable())
        {
			return true;
        }

        if (popupType == "resurrection" && UserProfilePersistence.Instance.UserProfile.relive_package <= 0)
        {
            return true;
        }

        // IsVip cast to int at 0 or below means the player is not a VIP.
        if (popupType == "vip" && (int)UserProfilePersistence.Instance.UserProfile.IsVip <= 0)
        {
            return true;
        }

        if (popupType == "monthcard" && ActivityManager.instance.GetMonthCardStatus() == MonthCardStatus.Undrawable)
        {
            return true;
        }

		if(popupType == "platinum")
		{
            ActivityData data = GetActivityData((int)ActivityID.PlatinumMember);
			
			// Member popups need the member activity, a China Mobile SIM, a membership status of
			// Undrawable and the loaded texture.
			if(data != null
                && HSDKManager.GetSimCardOperator() == (int)GAME_OPERATOR.CHINAMOBILE
                && GetPlatinumMemberStatus() == MemberStatus.Undrawable
                && PlatinumMemberTexture != null)
			{
				return true;
			}
		}

		if(popupType == "diamond_member")
		{
            ActivityData data = GetActivityData((int)ActivityID.DiamondMember);
			
			if(data != null
                && HSDKManager.GetSimCardOperator() == (int)GAME_OPERATOR.CHINAMOBILE
                && GetDiamondMemberStatus() == MemberStatus.Undrawable
				&& DiamondMemberTexture != null)
			{
				return true;
			}
		}

		if(popupType == "user_gift" && ActivityManager.instance.CheckUserLayerPackageEnable())
		{
			return true;
		}

		if(popupType == "cheat_gift" && ActivityManager.instance.CheckCheatPackageEnable())
		{
			return true;
		}

		if(popupType == "three_gift" && ActivityManager.instance.CheckThirdPayPackageEnable())
		{
			return true;
		}
		
        return false;
    }

    public void ShowPackagePopupView(string popupType, Action closeCallback = null)
    {
        // Opens the view for a popup type, sending the "_force" variants to the same views.
        // closeCallback goes to the view; the special package without a texture and unknown types
        // run it at once.
        if (popupType == "special")
        {
            if(DayPackageTexture != null)
            {
				HUIManager.Instance.ShowDayPackageView(closeCallback);
			}
			else
			{
				closeCallback.SafeCall();
			}
		}
		else if(popupType == "first" || popupType == "first_force")
		{
			HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Infinity, closeCallback);
        }
        else if(popupType == "big")
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Zeus, closeCallback);
        }
        else if(popupType == "cg" || popupType == "cg_force")
		{
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal, closeCallback);
        }
        else if(popupType == "enzo_package")
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Enzo, closeCallback);
        }
        else if(popupType == "ultimate_gift" || popupType == "ultimate_gift_force")
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Fury, closeCallback);
        }
        else if (popupType == "coin")
        {
            // The coin and diamond views take an Action<bool>, so closeCallback is wrapped to drop
            // the purchase result.
            HUIManager.Instance.ShowCoinPackageView((bool buySuccess) => {
			    closeCallback.SafeCall();
		    });
        }
        else if (popupType == "diamond")
        {
            HUIManager.Instance.ShowDiamondPackageView((bool buySuccess) => {
			    closeCallback.SafeCall();
		    });
        }
        else if (popupType == "resurrection")
        {
            HUIManager.Instance.ShowRelivePackageView(closeCallback);
        }
        else if (popupType == "vip")
        {
            HUIManager.Instance.ShowVipPopupView(closeCallback);
        }
        else if (popupType == "monthcard")
        {
            HUIManager.Instance.ShowMonthCardPopupView(closeCallback);
        }
		else if(popupType == "platinum")
		{
			HUIManager.Instance.ShowPlatinumMemberView(closeCallback);
		}
		else if(popupType == "diamond_member")
		{
			HUIManager.Instance.ShowDiamondMemberView(closeCallback);
		}
		else if(popupType == "user_gift")
		{
			HUIManager.Instance.ShowUserLayerPackageView(closeCallback);
		}
		else if(popupType == "cheat_gift")
		{
			HUIManager.Instance.ShowCheatPackageView(closeCallback);
		}
		else if(popupType == "three_gift")
		{
			HUIManager.Instance.ShowThirdPayPackageView(closeCallback);
		}
        else
        {
            closeCallback.SafeCall();
        }
    }

    public void CheckPackagePopup(PackagePopupPlace popupPlace, Action closeCallback = null)
    {
        // Shows at most one automatic popup (PopupType 1) for a place per call, trying rules in
        // PopupOrder. For each enabled gift it finds or creates the profile record of shows,
        // resets the count when the local date has moved on, and shows the popup if the rule's
        // PopupNum exceeds the count. If a popup is already open or none qualifies, closeCallback
        // runs immediately.
        if (PopupShowFlag)
        {
            closeCallback.SafeCall();
            return;
        }
        
        for (int i = 0; i < m_packagePopupList.Count; i++)
        {
            if (m_packagePopupList[i].PopupPlace == (int)popupPlace && m_packagePopupList[i].PopupType == 1)
            {
                if (CheckPopupEnable(m_packagePopupList[i].GiftType))
                {
                    // Records are matched on gift type, place and popup type together, so one gift
                    // keeps separate counts for each place.
                    var openInfo = UserProfilePersistence.Instance.UserProfile.PackageOpenList.Find(
                        p => (p.GiftType == m_packagePopupList[i].GiftType
                        && p.PopupPlace == m_packagePopupList[i].PopupPlace
                        && p.PopupType == m_packagePopupList[i].PopupType));
                    if (openInfo != null)
                    {
                        var lastTime = HTimeManager.instance.ToLocalDateTime(openInfo.lastOpenTime);
                        var now = HTimeManager.instance.ToLocalDateTime(HTimeManager.instance.nativeNow);
                        // Each part is compared on its own: a last show on 31 January and now 1
                        // February resets through the month test, 31 December to 1 January through
                        // the year test.
                        if (now.Year > lastTime.Year
                            || now.Month > lastTime.Month
                            || now.Day > lastTime.Day)
                        {
                            openInfo.PopupNum = 0;
                        }
                    }
                    else
                    {
                        // A new record is added to the profile here, but the profile is committed
                        // only if a popup is then shown.
                        openInfo = new PackagePopupInfo();
                        openInfo.GiftType = m_packagePopupList[i].GiftType;
                        openInfo.PopupPlace = m_packagePopupList[i].PopupPlace;
                        openInfo.PopupType = m_packagePopupList[i].PopupType;
                        openInfo.lastOpenTime = HTimeManager.instance.nativeNow;
                        UserProfilePersistence.Instance.UserProfile.PackageOpenList.Add(openInfo);
                    }

                    // With a rule PopupNum of 2 and a record count of 0, the first two calls of
                    // the day show the popup, raising the count to 1 and then 2, and later calls
                    // that day fall through.
                    if (m_packagePopupList[i].PopupNum > openInfo.PopupNum)
                    {
                        openInfo.lastOpenTime = HTimeManager.instance.nativeNow;
                        openInfo.PopupNum++;
                        UserProfilePersistence.Instance.CommitProfile(false);
                        m_lastPopupInfo = m_packagePopupList[i];
                        PopupShowFlag = true;
                        // closeCallback goes to the helper instead of running here, and the method
                        // returns so no further rule is tried.
                        m_popupDelayHelper.ShowPopup(m_packagePopupList[i].GiftType, closeCallback);
                        return;
                    }
                }
            }
        }
        closeCallback.SafeCall();
    }

    public void PackagePopupClose()
    {
        // Must be called when a package popup closes, or CheckPackagePopup keeps short-circuiting.
        // Clearing m_lastPopupInfo also stops the award lookups from matching that popup's gift
        // type afterwards.
        m_lastPopupInfo = null;
        PopupShowFlag = false;
    }

    public PackagePopupInfo GetPopupButtonInfo(PackagePopupPlace popupPlace)
    {
        // Button rules are PopupType 2 and ignore daily counts; returns the first enabled one for
        // the place in PopupOrder, or null.
        for (int i = 0; i < m_packagePopupList.Count; i++)
        {
            if (m_packagePopupList[i].PopupPlace == (int)popupPlace && m_packagePopupList[i].PopupType == 2)
            {
                if (CheckPopupEnable(m_packagePopupList[i].GiftType))
                {
                    return m_packagePopupList[i];
                }
            }
        }
        return null;
    }

    public PackagePopupInfo GetPopupInfo(string popupType)
    {
        // First rule with the gift type, whatever its place or popup type.
        for (int i = 0; i < m_packagePopupList.Count; i++)
        {
            if (m_packagePopupList[i].GiftType == popupType)
            {
                return m_packagePopupList[i];
            }
        }
        return null;
    }

    public void CalculateMonthCardExpireTime()
    {
        // Sets the month card expiry to 05:00 local time thirty days on: 18000 seconds are five
        // hours, and the time zone offset is subtracted to turn local time into nativeNow time.
        // With a zero offset, a purchase at 10:00 on day D expires at 05:00 on day D+30, while one
        // at 03:00 expires at 05:00 on day D+29.
        DateTime now = HTimeManager.instance.ToLocalDateTime(HTimeManager.instance.nativeNow);
        int today = (int)(HTimeManager.instance.nativeNow / HTimeManager.ONE_DAY);
        int expireTime = (today + 30) * 86400 + 18000 - (int)HTimeManager.timeZone.TotalSeconds;
        if (now.Hour < 5)
        {
            // 过期时间为5点，周期30天
            expireTime -= (int)HTimeManager.ONE_DAY;
        }
        UserProfilePersistence.Instance.UserProfile.MonthCardExpireTime = expireTime;
        UserProfilePersistence.Instance.CommitProfile(false);
    }

    public MonthCardStatus GetMonthCardStatus()
    {
        // Before expiry the card is Drawable when a 05:00 boundary has passed since the last draw
        // and Drawed otherwise; after expiry it is Undrawable.
        int expireTime = UserProfilePersistence.Instance.UserProfile.MonthCardExpireTime;
        int previousDrawTime = UserProfilePersistence.Instance.UserProfile.MonthCardDrawTime;
        long now = HTimeManager.instance.nativeNow;
        if (now <= expireTime)
        {
            if (HTimeManager.instance.IsCrossDayOfFive(previousDrawTime, now))
            {
                return MonthCardStatus.Drawable;
            }
            else
            {
				return MonthCardStatus.Drawed;
            }
        }
        else
        {
            return MonthCardStatus.Undrawable;
        }
    }

    // 包括今天 今天是整月卡有效期的第1天
    // 至少有效期是1天
    // 如果过期还是0，返回-1表示无效
    public int GetMonthCardRemainDay()
    {
        int expireTime = UserProfilePersistence.Instance.UserProfile.MonthCardExpireTime;
        int previousDrawTime = UserProfilePersistence.Instance.UserProfile.MonthCardDrawTime;
        long now = HTimeManager.instance.nativeNow;

        // Integer division truncates toward zero; with expiry 2.5 days away this gives 2 + 1 = 3,
        // and 2 once today's draw has been taken.
        int day = (expireTime - (int)now)  / (int)HTimeManager.ONE_DAY + 1;

        if (!HTimeManager.instance.IsCrossDayOfFive(previousDrawTime, now))
        {
            day--;
        }

        return day;
    }

    public void CalculatePlatinumMemberExpireTime()
    {
        // Same 05:00, thirty-day rule as the month card, stored as PlatinumMemberExpireTime.
        DateTime now = HTimeManager.instance.ToLocalDateTime(HTimeManager.instance.nativeNow);
        int today = (int)(HTimeManager.instance.nativeNow / HTimeManager.ONE_DAY);
        int expireTime = (today + 30) * 86400 + 18000 - (int)HTimeManager.timeZone.TotalSeconds;
        if (now.Hour < 5)
        {
            // 过期时间为5点，周期30天
            expireTime -= (int)HTimeManager.ONE_DAY;
        }
        UserProfilePersistence.Instance.UserProfile.PlatinumMemberExpireTime = expireTime;
        UserProfilePersistence.Instance.CommitProfile(false);
    }

    public MemberStatus GetPlatinumMemberStatus()
    {
        // Same three-way status rule as the month card, using the platinum member fields.
        int expireTime = UserProfilePersistence.Instance.UserProfile.PlatinumMemberExpireTime;
        int previousDrawTime = UserProfilePersistence.Instance.UserProfile.PlatinumMemberDrawTime;
        long now = HTimeManager.instance.nativeNow;
        if (now <= expireTime)
        {
            if (HTimeManager.instance.IsCrossDayOfFive(previousDrawTime, now))
            {
                return MemberStatus.Drawable;
            }
            else
            {
				return MemberStatus.Drawed;
            }
        }
        else
        {
            return MemberStatus.Undrawable;
        }
    }

    public void CalculateDiamondMemberExpireTime()
    {
        // Same 05:00, thirty-day rule as the month card, stored as DiamondMemberExpireTime.
        DateTime now = HTimeManager.instance.ToLocalDateTime(HTimeManager.instance.nativeNow);
        int today = (int)(HTimeManager.instance.nativeNow / HTimeManager.ONE_DAY);
        int expireTime = (today + 30) * 86400 + 18000 - (int)HTimeManager.timeZone.TotalSeconds;
        if (now.Hour < 5)
        {
            // 过期时间为5点，周期30天
            expireTime -= (int)HTimeManager.ONE_DAY;
        }
        UserProfilePersistence.Instance.UserProfile.DiamondMemberExpireTime = expireTime;
        UserProfilePersistence.Instance.CommitProfile(false);
    }

    public MemberStatus GetDiamondMemberStatus()
    {
        // Same three-way status rule as the month card, using the diamond member fields.
        int expireTime = UserProfilePersistence.Instance.UserProfile.DiamondMemberExpireTime;
        int previousDrawTime = UserProfilePersistence.Instance.UserProfile.DiamondMemberDrawTime;
        long now = HTimeManager.instance.nativeNow;
        if (now <= expireTime)
        {
            if (HTimeManager.instance.IsCrossDayOfFive(previousDrawTime, now))
            {
                return MemberStatus.Drawable;
            }
            else
            {
				return MemberStatus.Drawed;
            }
        }
        else
        {
            return MemberStatus.Undrawable;
        }
    }

    public bool IsSwitchOpen(ChannelSwitchType switchType)
    {
        //运营商渠道强制屏蔽
        if (HChannelSwitchManager.Channel_GetOrDefault("channel_is_operator", 0) == 1
            && switchType != ChannelSwitchType.Canncel_Tutorial_Force
            && switchType != ChannelSwitchType.Cannel_Telecom_Pay_Confirm)
        {
            return false;
        }

        if (!HasGetSwitchList)
            return false;

        for (int i = 0; i < m_channelSwitchList.Count; i++)
        {
            if (m_channelSwitchList[i].templateId == (int)switchType)
            {
                return m_channelSwitchList[i].status;
            }
        }
        return false;
    }

    public bool IsPackageDrawable(int activityID)
    {
        // The day package is judged from the cached DayPackageActivity instead of m_activityList;
        // other ids go through GetActivityData. Both need status 1.
        if (activityID == (int)ActivityID.DayPackage)
        {
			return m_dayPackageActivity != null && m_dayPackageActivity.status == 1;
		}
		else
		{
            ActivityData data = GetActivityData(activityID);
            return data != null && data.status == 1;
        }
    }

	/// <summary>针对购买结果，查询赠送的礼物</summary>
	public FreeGiftResource GetAwardByCommodityID(int commodityID)
	{
        // 特价礼包
        ActivityData dayPackage = ActivityManager.instance.DayPackageActivity;
        // Checks in order the day package (money type, price equal to commodityID), then the gift
        // type of the last popup, then coin, diamond and daily coin entries by price. The popup
        // branches return the first entry's resources without comparing commodityID. Returns null
        // when nothing matches.
        if (dayPackage != null && dayPackage.data != null && dayPackage.data.Length > 0 && dayPackage.data[0].specialType == "money" && dayPackage.data[0].price == commodityID)
        {
            return dayPackage.data[0].resources;
        }
        // 玩家等级礼包
        if (m_lastPopupInfo != null && m_lastPopupInfo.GiftType == "user_gift")
        {
            ActivityData data1 = ActivityManager.instance.GetActivityData((int)ActivityID.UserLayerPackage);
            if (data1 != null && data1.data != null && data1.data.Length > 0)
            {
                return data1.data[0].resources;
            }
        }
        // 外挂礼包
        if (m_lastPopupInfo != null && m_lastPopupInfo.GiftType == "cheat_gift")
        {
            ActivityData data1 = ActivityManager.instance.GetActivityData((int)ActivityID.CheatPackage);
            if (data1 != null && data1.data != null && data1.data.Length > 0)
            {
                return data1.data[0].resources;
            }
        }
        // 第三支付礼包
        if (m_lastPopupInfo != null && m_lastPopupInfo.GiftType == "three_gift")
        {
            ActivityData data1 = ActivityManager.instance.GetActivityData((int)ActivityID.ThirdPayPackage);
            if (data1 != null && data1.data != null && data1.data.Length > 0)
            {
                return data1.data[0].resources;
            }
        }
        // Only the first data entry of each package is compared with commodityID.
        for (int i = 0; i < ActivityManager.instance.m_activityList.Count; i++)
		{
            if (ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.CoinPackage ||
                ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.DiamondPackage ||
                ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.DayCoinPackage)
            {
                if (ActivityManager.instance.m_activityList[i] != null &&
                    ActivityManager.instance.m_activityList[i].data != null &&
                    ActivityManager.instance.m_activityList[i].data.Length > 0 &&
                    ActivityManager.instance.m_activityList[i].data[0].price == commodityID)
                {
                    return ActivityManager.instance.m_activityList[i].data[0].resources;
                }
            }
		}
        return null;
	}

	/// <summary>查询活动是否需要礼品赠送，如果有则发送请求给服务器。</summary>
	public void DrawAwardByCommodityID(int commodityID)
	{
		// 特价礼包
		if(ActivityManager.instance.DayPackageActivity != null && 
		   ActivityManager.instance.DayPackageActivity.data != null &&
		   ActivityManager.instance.DayPackageActivity.data.Length > 0 &&
		   ActivityManager.instance.DayPackageActivity.data[0].specialType == "money" &&
		   ActivityManager.instance.DayPackageActivity.data[0].price == commodityID)
		{
			// Status is set to 3 locally before the award request, which gets no success callback.
			// Unlike the branches below this one does not return, so a popup gift can be claimed
			// in the same call.
			ActivityManager.instance.DayPackageActivity.status = 3;

			ActivityManager.instance.SendGetActivityAward(null, (int)ActivityID.DayPackage);
		}

        // 玩家等级礼包
		if(ActivityManager.instance.m_lastPopupInfo != null && ActivityManager.instance.m_lastPopupInfo.GiftType == "user_gift")
		{
            // The popup branches claim only an entry still at status 1 and return after the first
            // claim.
            ActivityData data = ActivityManager.instance.GetActivityData((int)ActivityID.UserLayerPackage);
			
			if(data != null && data.status == 1)
			{
				data.status = 3;
                ActivityManager.instance.SendGetActivityAward(null, data.templateId);
                return;
            }
        }
        // 外挂礼包
		if(ActivityManager.instance.m_lastPopupInfo != null && ActivityManager.instance.m_lastPopupInfo.GiftType == "cheat_gift")
		{
            ActivityData data = ActivityManager.instance.GetActivityData((int)ActivityID.CheatPackage);
			
			if(data != null && data.status == 1)
			{
				data.status = 3;
				ActivityManager.instance.SendGetActivityAward(null, data.templateId);
				return;
			}
		}
        // 第三支付礼包
        if(ActivityManager.instance.m_lastPopupInfo != null && ActivityManager.instance.m_lastPopupInfo.GiftType == "three_gift")
		{
            ActivityData data = ActivityManager.instance.GetActivityData((int)ActivityID.ThirdPayPackage);
			
			if(data != null && data.status == 1)
			{
				data.status = 3;
				ActivityManager.instance.SendGetActivityAward(null, data.templateId);
				return;
			}
		}

		// Claims at most one coin, diamond, relive or daily coin package whose status is 1 and
		// whose first price equals commodityID, marking it 3 before the request.
		for(int i = 0; i < ActivityManager.instance.m_activityList.Count; i++)
		{
            if(ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.DayCoinPackage
                && (CommodityManager.Instance.Platform == PlatformType.Operator))
            {
                // On the Operator platform, a DayCoinPackage entry is skipped and the scan goes
                // on to the entries that come after it.
                continue;
            }

            // 金币礼包 钻石礼包 复活礼包
            if(ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.CoinPackage ||
               ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.DiamondPackage ||
               ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.RelivePackage ||
               ActivityManager.instance.m_activityList[i].templateId == (int)ActivityID.DayCoinPackage)
            {
                if (ActivityManager.instance.m_activityList[i] != null && 
                    ActivityManager.instance.m_activityList[i].status == 1 &&
                    ActivityManager.instance.m_activityList[i].data != null &&
                    ActivityManager.instance.m_activityList[i].data.Length > 0 &&
                    ActivityManager.instance.m_activityList[i].data[0].price == commodityID)
                {
                    ActivityManager.instance.m_activityList[i].status = 3;
                    ActivityManager.instance.SendGetActivityAward(null, ActivityManager.instance.m_activityList[i].templateId);
                    break;
                }
            }
		}
	}
}
