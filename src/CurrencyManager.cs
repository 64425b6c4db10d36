/*
 * Keeps the player's coin, diamond and strength balances, the VIP flag and several one-time
 * purchase flags, all stored on the profile held by UserProfilePersistence. Coin, diamond and
 * strength changes go through setters that can commit the profile and raise change events.
 * Strength regenerates lazily: VerifyStrength runs before strength is read or spent and adds one
 * point per elapsed interval, up to a cap that is higher for VIP players. The not-enough-coin and
 * not-enough-diamond flows send the player to activity packages, commodity offers or a modal,
 * chaining callbacks through ActivityManager and CommodityManager.
 */
using System;
using UnityEngine;

public class CurrencyManager
{
	/// <summary>
	/// Built by the static initializer, and the constructor's Init then reads the profile, so
	/// UserProfilePersistence must already hold a profile when this type is first used.
	/// </summary>
	private static CurrencyManager m_instance = new CurrencyManager();
	/// <summary>
	/// Seconds needed to regenerate one point of strength; Init replaces the 300 default with the
	/// Strength_Intervals_Seconds switch value.
	/// </summary>
	private int m_strengthIntervalsSeconds = 300;

	public CurrencyManager()
	{
		// A second construction logs an error and skips Init.
		if (m_instance != null)
		{
			HDebug.LogError("Please Call instance to get CurrencyManager");
			return;
		}

		Init();
	}

	public static CurrencyManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	public event Action<int> OnCoinChange;
	public event Action<int> OnDiamondChange;
	public event Action<StrengthAndIntervalSeconds> OnStrengthChange;
	public event Action OnVipChange;

	public int ExtreNumOfStrength
	{
		get
		{
			return m_extrenumOfStrength;
		}
	}

	/// <summary>
	/// The strength cap is the Extrenum_Of_Strength switch (default 5), plus extrenum_strength_vip
	/// (default 5) for VIP players, so 10 with both defaults. It is read fresh on every access, so
	/// becoming VIP raises the cap at once.
	/// </summary>
	private int m_extrenumOfStrength {
		get {
			if ((int)m_userProfile.IsVip > 0) {
				return HSwitchManager.GetOrDefault("Extrenum_Of_Strength", 5) + HSwitchManager.GetOrDefault("extrenum_strength_vip", 5);
			} else {
				return HSwitchManager.GetOrDefault("Extrenum_Of_Strength", 5);
			}
		}
	}

	private UserProfile m_userProfile
	{
		get
		{
			return UserProfilePersistence.Instance.UserProfile;
		}
	}

	private void Init()
	{
		m_strengthIntervalsSeconds = HSwitchManager.GetOrDefault("Strength_Intervals_Seconds", 300);
		VerifyStrength();
	}
		
	/// <summary>
	/// 设置金币
	/// </summary>
	/// <param name="p_coin"></param>
	/// <param name="isSaveProfile"></param>
	/// <param name="p_notify"></param>
	public void SetCoin(int p_coin, bool isSaveProfile, bool p_notify = true)
	{
		// Overwrites the balance without bounds checks; AddCoin is the path that clamps at zero.
		// The event carries the new total, not the change.
		m_userProfile.Coin = p_coin;
		if(isSaveProfile)
		{
			SaveProfile();
		}

		if (p_notify && OnCoinChange != null)
		{
			RaiseOnCoinChange(p_coin);
		}
	}

	/// <summary>
	/// 引发金币改变通知
	/// </summary>
	/// <param name="count"></param>
	public void RaiseOnCoinChange(int count)
	{
		OnCoinChange.SafeCall(count);
	}

	public void AddCoin(int p_addCoin, bool isSaveProfile = true, bool p_notify = true)
    {
        // A negative result is clamped: 30 coins plus -50 sets 0 and logs an error instead of
        // going below zero.
        var coin = GetCoin() + p_addCoin;
        if (coin < 0)
        {
            coin = 0;
            HDebug.LogError("AddCoin   coin can not belong 0");
        }
        SetCoin(coin, isSaveProfile, p_notify);

    }

    public void AddDiamond(int p_addDiamond, bool isSaveProfile = true, bool p_notify = true)
    {
        var diamond = GetDiamond() + p_addDiamond;
        if (diamond < 0)
        {
            diamond = 0;
            HDebug.LogError("AddDiamond   diamond can not belong 0");
        }
        SetDiamond(diamond, isSaveProfile, p_notify);
    }

    public void RaiseOnDiamondChange(int count)
    {
        OnDiamondChange.SafeCall(count);
    }

    /// <summary>
    /// 设置钻石
    /// </summary>
    public void SetDiamond(int p_diamond, bool isSaveProfile, bool p_notify = true)
    {
        m_userProfile.Diamond = p_diamond;
        if (isSaveProfile)
        {
            SaveProfile();
        }

        if (p_notify && OnDiamondChange != null)
        {
            RaiseOnDiamondChange(p_diamond);
        }
    }

    /// <summary>
    /// Stores the value and the regeneration anchor time, then runs VerifyStrength so that
    /// intervals already elapsed since that anchor are credited before saving. Listeners receive
    /// the StrengthAndIntervalSeconds from GetStrength, which includes the seconds until the next
    /// point.
    /// </summary>
    private void SetStrength(int p_strength, DateTime p_lastSaveTimeOfStrength, bool isSaveProfile, bool p_notify = true)
    {
        m_userProfile.Strength = p_strength;
        m_userProfile.LastIntTimeOfStrength = p_lastSaveTimeOfStrength;
        VerifyStrength();

        if(isSaveProfile)
        {
            SaveProfile();
        }

        if (p_notify && OnStrengthChange != null)
        {
            var strength = GetStrength();
            OnStrengthChange.SafeCall(strength);
        }
    }

    /// <summary>
    /// 支付才会调用
    /// 充值
    /// welfareFirstcharge 首次充值福利
    /// </summary>
    public void SetCharge(int payment) {
		// Payments accumulate. The first payment of 6 or more sets first_pay and marks activity
		// 2's status as 1; after that, this branch never runs again.
		m_userProfile.payment += payment;
        if(m_userProfile.first_pay < 1 && payment >= 6) {
            m_userProfile.first_pay = 1;
            ActivityData activityData = ActivityManager.instance.GetActivityData(2);
            if(activityData != null) {
                activityData.status = 1;
                // 刷新小红点   
                ActivityManager.instance.RefreshActivityRed();
                ActivityManager.instance.UpdateFirstCharge();
            }
        }
    }


	public void SetShare()
	{
		// One-time: only the first call sets share, marks activity 6's status and commits the
		// profile; later calls do nothing.
		if(m_userProfile.share <1)
		{
			m_userProfile.share = 1;
			ActivityData activityData = ActivityManager.instance.GetActivityData(6);
			if(activityData != null)
			{
				activityData.status = 1;
				// 刷新小红点
                ActivityManager.instance.RefreshActivityRed();
			}
			SaveProfile();
		}
	}

	/// <summary>
	/// 第一天首购货币大礼包 钻石
	/// </summary>
	public void SetFirstPackage() {
        // These package flags only move from below 1 to 1, and they are not committed to the
        // profile here.
        if(m_userProfile.first_package < 1) {
            m_userProfile.first_package = 1;
        }
    }

    /// <summary>
    /// 第一天首购皇家座驾礼包 皇家幻影
    /// </summary>
    public void SetRoyalPackage() {
        if (m_userProfile.royal_package < 1) {
            m_userProfile.royal_package = 1;
        }
    }

    /// <summary>
    /// 第一天首购皇家座驾礼包 闪电
    /// </summary>
    public void SetEnzoPackage() {
        if (m_userProfile.enzo_package < 1) {
            m_userProfile.enzo_package = 1;
        }
    }

    /// <summary>
    /// 第一天首购皇家座驾礼包 雷电
    /// </summary>
    public void SetFuryPackage() {
        if (m_userProfile.fury_package < 1) {
            m_userProfile.fury_package = 1;
        }
    }

    /// <summary>
    /// 第一天首购复活礼包 复活礼物
    /// </summary>
    public void SetRelivePackage() {
        if(m_userProfile.relive_package < 1) {
            m_userProfile.relive_package = 1;
        }
    }

    /// <summary>
    /// 设置vip
    /// </summary>
    public void SetVip() {
        // Runs only on the transition into VIP: it posts user data through HAccountManager and
        // raises OnVipChange. VIP status also raises the strength cap and the in-game nitro limit.
        if (m_userProfile.IsVip <= 0) {
            m_userProfile.IsVip = 1;
            HAccountManager.Instance.PostUserData();

            OnVipChange.SafeCall();
        }
    }

	private void SaveProfile()
	{
		UserProfilePersistence.Instance.CommitProfile(false);
	}

    /// <summary>
    /// 获取钻石
    /// </summary>
    /// <returns></returns>
    public int GetDiamond()
    {
        return m_userProfile.Diamond;
    }

    //获取金币
    public int GetCoin()
    {
        return m_userProfile.Coin;
    }

    /// <summary>
    /// 将体力设置最大上限
    /// </summary>
    public void SetStrengthToMax(bool isSaveProfile = true, bool p_notify = true)
    {
        // Only raises strength: a value already at or above the cap is left as is, and the
        // regeneration anchor is kept.
        if (m_userProfile.Strength < m_extrenumOfStrength)
        {
            SetStrength(m_extrenumOfStrength, m_userProfile.LastIntTimeOfStrength, isSaveProfile, p_notify);
        }
    }

    /// <summary>
    /// 增加体力
    /// </summary>
    public void AddStrength(int number, bool isSaveProfile = true, bool p_notify = true)
    {
        // Can push strength above the cap, because VerifyStrength acts only below it; the excess
        // stays until it is spent.
        SetStrength(m_userProfile.Strength + number, m_userProfile.LastIntTimeOfStrength, isSaveProfile, p_notify);
    }

    /// <summary>
    /// 尝试消耗体力
    /// </summary>
	public bool ContuseStrength(Action callback = null)
	{
		// Credits regeneration first, so points earned while idle can be spent.
		VerifyStrength();

		if (m_userProfile.Strength > 0)
		{
			
			DateTime lastTime;
			// Below the cap the existing anchor is kept, so the part of an interval already
			// elapsed still counts; from a full bar the anchor restarts now. With a cap of 5 and
			// 300-second intervals, spending from 5 leaves 4, and the next point arrives 300
			// seconds later.
			if (m_userProfile.Strength < m_extrenumOfStrength)
			{
				lastTime = m_userProfile.LastIntTimeOfStrength;
			}
			else
			{
				lastTime = HTimeManager.instance.now;
			}
			int strength = m_userProfile.Strength - 1;

			SetStrength(strength, lastTime, true, true);
			
            // hsdk
			HSDKManager.DlogItemFlow(3, 0, strength, 1, 4, 0, 1, string.Empty);     

			// The callback runs here only on success; on failure it is handed to the add-strength
			// panel instead.
			callback.SafeCall();

			return true;
		}
		else
		{
			HUIManager.Instance.ShowAddStrengthPanel(callback);
			return false;
		}
	}

    /// <summary>
    /// 检测是否拥有该数量的金币
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public bool CheckCoin(double number)
    {
        // The comparison is done as double, so a price of 10.5 needs at least 11 coins.
        if (number > m_userProfile.Coin)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检测是否拥有该数量的钻石
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public bool CheckDiamond(double number)
    {
        if (number > m_userProfile.Diamond)
        {
            return false;
        }
        return true;
    }

    public Sprite GetSpriteByPayType(int payType)
    {
        return GetSpriteByPayType(CommodityManager.Instance.GetPayType(payType));
    }

    public Sprite GetSpriteByPayType(CommodityPayType payType)
    {
        Sprite result = null;
        // Pay types other than Coin, Diamond and Money return a null sprite.
        switch(payType)
        {
            case CommodityPayType.Coin:
                result = SpriteHelper.LoadSprite("common", "ICON_COIN");
                break;
            case CommodityPayType.Diamond:
                result = SpriteHelper.LoadSprite("common", "ICON_DIAMOND");
                break;
            case CommodityPayType.Money:
                result = SpriteHelper.LoadSprite("common", "ICON_RMB");
                break;
        }
        return result;
    }

    public string GetAccountByPayType(int payType, double account)
    {
        // payType is not used; the amount is returned with default double formatting.
        return account.ToString();
    }

    /// <summary>
    /// 金币不够
    /// </summary>
    public void NotEnoughCoin(int number, Action<bool> callback = null, bool isShowTips = true)
    {
        // Read before the package is offered and captured by the callback, so the later branch
        // follows the availability seen at call time.
        bool hasShow = ActivityManager.instance.CheckNotEnoughCoinPackageEnable();
        ActivityManager.instance.ShowNotEnoughPackage(CommodityPayType.Coin, (bool buySuccess) => {
            // Only a false result from the package callback leads on to other offers; on true
            // nothing more happens here and callback is not invoked.
            if(!buySuccess) {
                CommodityConfig config = CommodityManager.Instance.GetSuitableCommodity(number, CommodityPayType.Coin);
                if (hasShow) {
                    var panel = HUIManager.Instance.ShowPanel<PackageAndCommodityView>("PackageAndCommodity");
                    if (panel != null)
                    {
                        panel.SetData(number, config, callback);
                    }

                } else {
                    if(config != null) {
                        CommodityManager.Instance.NotEnoughCurrency(number, config, isShowTips, callback);
                    } else {
                        // When no coin commodity fits, a diamond commodity that yields coins is
                        // offered. Accepting it runs the diamond flow for its Price, and callback
                        // reports false however that flow ends.
                        config = CommodityManager.Instance.GetSuitableDiamondCommodityForCoin(number);
                        if(config != null) {
                            HUIManager.Instance.ShowUrgentCommodityPanel(number, config, (bool flag) => {
                                if(flag) {
                                    NotEnoughDiamond(config.Price, (bool isSuccess) => {
                                        callback.SafeCall(false);
                                    }, isShowTips);
                                } else {
                                    callback.SafeCall(false);
                                }
                            });
                        } else {
                            // When no commodity of either kind fits, a modal is shown, and its
                            // action reports false to callback.
                            ModalManager.AddModal(TextLocalization.Localize("not_enough_resource_title"), TextLocalization.Localize("not_enough_resource_content"), 
                                () => {
                                    callback.SafeCall(false);
                                });
                        }
                        
                        // 钻石也不够推出紧急礼包
                    }
                }
            }
        });
    }
    /// <summary>
    /// 钻石不够
    /// </summary>
    public void NotEnoughDiamond(double number, Action<bool> callback = null, bool isShowTips = true)
    {
        // The same flow as NotEnoughCoin without the coin-to-diamond fallback; config may be null
        // when no diamond commodity fits, and it is passed on as is.
        bool hasShow = ActivityManager.instance.CheckNotEnoughDiamondPackageEnable();
        ActivityManager.instance.ShowNotEnoughPackage(CommodityPayType.Diamond, (bool buySuccess) => {
            if(!buySuccess) {
                CommodityConfig config = CommodityManager.Instance.GetSuitableCommodity(number, CommodityPayType.Diamond);
                if(hasShow) {
                    var panel = HUIManager.Instance.ShowPanel<PackageAndCommodityView>("PackageAndCommodity");
                    if (panel != null)
                    {
                        panel.SetData(number, config, callback);
                    }
                } else {
                    //for NotEnough Event
                    CommodityManager.Instance.NotEnoughCurrency(number, config, isShowTips, callback);
                }
            }
            
        });
    }


	public StrengthAndIntervalSeconds GetStrength()
	{
		VerifyStrength();
		var result = new StrengthAndIntervalSeconds();
		result.Strength = m_userProfile.Strength;
		if (result.Strength < m_extrenumOfStrength)
		{
			// Seconds until the next point are the interval minus the time since the anchor, e.g.
			// 300 - 120 = 180. At or above the cap the value is 0.
			result.StrengthRiseSeconds = m_strengthIntervalsSeconds - GetStrengthPassSeconds();
		}
		else
		{
			result.StrengthRiseSeconds = 0;
		}

		return result;
	}

	private int GetStrengthPassSeconds()
	{
		// Convert.ToInt32 rounds the elapsed seconds to the nearest whole number. A clock behind
		// the anchor gives a negative value, which VerifyStrength clamps to 0.
		return Convert.ToInt32((HTimeManager.instance.now - m_userProfile.LastIntTimeOfStrength).TotalSeconds);
	}

	private void VerifyStrength()
	{
		int tmpStrength = m_userProfile.Strength;
		// Regeneration runs only below the cap; strength above it, as left by AddStrength, is
		// never reduced.
		if (tmpStrength < m_extrenumOfStrength)
		{
			int passSeconds = Mathf.Max(0, GetStrengthPassSeconds());
			int strengthRiseCount = passSeconds / m_strengthIntervalsSeconds;
			tmpStrength += strengthRiseCount;

			if (tmpStrength < m_extrenumOfStrength)
			{
				m_userProfile.Strength = tmpStrength;
                // The anchor moves by whole intervals only, so the remainder carries over. With
                // strength 2, cap 5 and 700 seconds elapsed, strength becomes 4 and the anchor
                // advances 600 seconds, leaving 100 seconds toward the next point.
                m_userProfile.LastIntTimeOfStrength = m_userProfile.LastIntTimeOfStrength.AddSeconds(strengthRiseCount * m_strengthIntervalsSeconds);
			}
			else
			{
				// Reaching the cap drops the leftover time and restarts the anchor at now.
				tmpStrength = m_extrenumOfStrength;
				m_userProfile.Strength = tmpStrength;
				m_userProfile.LastIntTimeOfStrength = HTimeManager.instance.now;
			}
		}
	}

	/// <summary>
	/// 获取游戏中最大的点击加速次数
	/// </summary>
	/// <returns>The max nitro.</returns>
	public int GetInGameMaxNitro()
	{
		// The defaults give 3 boosts, or 5 for VIP players.
		var result = HSwitchManager.GetOrDefault("max_nitro", 3);
		if (m_userProfile.IsVip > 0)
		{
			result += HSwitchManager.GetOrDefault("max_nitro_vip", 2);
		}

		return result;
	}

	public static float SCORECHANGECOIN = 1.0f;
}
