/*
 * Declares enums, the DataRand struct, the BFCallback delegate and three interfaces that many
 * parts of the game share, all in the global namespace so that any file can name them without a
 * using directive. Nothing here holds state or runs logic. Most enums fix every integer value
 * explicitly, so reordering their members keeps the numbers. Those without explicit values take 0,
 * 1, 2 and so on from declaration order, so inserting a member there renumbers every member after
 * it.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// Invalid is 0, so an unset field reads as Invalid; after 21 the values jump to 25, 26, 31, 34, 35
/// and 102, so a number such as 22 cast to this type names no member.
/// </summary>
public enum ActivityID
{
	Invalid = 0,
	DayGift = 1,
	FirstCharge = 2,
	ChargeRebate = 3,
	TreasureHunt = 4,
	RallyDouble = 5,
	Share = 6,
	FreeGift = 7,
	DayPackage = 8,
	FirstPackage = 9,
	InviteGiveCar = 10,
	CoinPackage = 11,
	DiamondPackage = 12,
	RelivePackage = 13,
    GoldMember = 14,
    PlatinumMember = 15,
    DiamondMember = 16,
    FuryPackage = 17,
    WorthPackage = 18,
    UserLayerPackage = 19,
    DayCoinPackage = 20,
    GameRedeemCode = 21,

    ThirdPayPackage = 25,
    CheatPackage = 26,
    RoyalPackage = 31,

    YYBGift = 34,
    EnzoPackage = 35,

    TurnTable = 102,
};

/// <summary>
/// 目前存在的引导类型.
/// </summary>
public enum HTutorialType
{
	/// <summary>
	/// No member is 0, so default(HTutorialType) names no tutorial. The Endless_ members share
	/// names with CPTutorialType but not values; for example, Endless_Control is 191 here and 991
	/// there, so a plain cast between the two enums gives an unnamed value.
	/// </summary>
	Tutorial_Cap    =  101,
	Tutorial_Cap_San_Francisco =  102,
	Tutorial_Cap_Arena =  103,
	Tutorial_Cap_Ladder =  104,
    Tutorial_Cap_Endless =  105,
	Tutorial_User_Info = 106,
	Tutorial_User_Info_Update = 107,

	DayGift     =  111,
	DayGift_Item     =  112,

	Endless_Next = 114,
	Track_Next = 115,
	Track_Next_Arena = 116,

	CarSelect_Next = 121,
	CarSelect_Next_Arena = 122,
	CarSelect_Next_Endless = 123,
	CarSelect_CarUnit_Info = 124,

	CarUpgrade = 131,

	BuyCar = 141,
	BuyCar_2 = 142,

	RaceShop_BuyNitro = 151,
	RaceShop_BuyFuel = 152,
	RaceShop_BuyNitro_Arena = 153,
	RaceShop_Next = 155,
	RaceShop_Next_Arena = 156,

	NeedFuel = 161,

	Tutorial_Cap_NextRace  =  171,
	Cap_San_Francisco_Task = 173,
	Cap_San_Francisco_Task_Modal = 174,
	Cap_San_Francisco_NextRace = 175,

	Pause_Button = 181,
	Pause_Control = 182,
	Pause_Back = 183,

    Endless_Control =  191,
    Endless_Buy =  192,
    Endless_PropCar_Coming =  193,
    Endless_PropCar_Trace =  194,
    Endless_PropCar_Coin =  195,
};

public enum CPTutorialType
{
	/// <summary>
	/// Values run from 901 to 995, all above the highest HTutorialType value of 195, so the two
	/// ranges never overlap.
	/// </summary>
	Pro_Score = 901,
	Game_Accelerate_1 = 911,
	Game_Accelerate_2 = 912,
	Game_Turn_Right_1 = 921,
	Game_Turn_Right_2 = 922,
	Game_Turn_Left_1  = 931,
	Game_Turn_Left_2  = 932,
	Game_Nitro  = 941,
	Game_Coins  = 951,
	Game_Nitro_Coins  = 961,
	Game_Fuel_Coins  = 971,
	Game_Brake_1 = 981,
	Game_Brake_2 = 982,

    Endless_Control =  991,
    Endless_PropCar_Coming =  993,
    Endless_PropCar_Trace =  994,
    Endless_PropCar_Coin =  995,
};


/// <summary>
/// Handlers receive string-keyed objects, so each must know the keys it reads and cast the values;
/// reading an absent key through the indexer throws KeyNotFoundException.
/// </summary>
public delegate void BFCallback(Dictionary<string, object> data);

public enum DeliverEnvironment
{
    develop     = 0,    //开发环境
    test        = 1,    //测试环境
    publish     = 2,    //正式环境
};

public enum CarUnitType
{
	/// <summary>
	/// Invalid is 0, so an unset field reads as Invalid.
	/// </summary>
	Invalid = 0,
	Engine = 1,
	FuelTank = 2,
	Wheel = 3
}

public enum BuffType
{
	/// <summary>
	/// No member is 0, so default(BuffType) names no buff.
	/// </summary>
	StartPos = 1,
	Fuel = 2,
	Coin = 3,
	Nitro = 4,
	Exp = 5,
	Shiled = 6,
	Hiding = 7,
    Car = 8,
    InfiniteFuel = 9,
}

public enum CarFrom
{
	None = 0,
	Buy = 1,
	Share = 2,
	TreasureHunt = 3,
	DayGift = 4,
	FirstCharge = 5,
	RoyalPackage = 6,
	VIPPackage = 7,
	Bonus = 8,
    FuryPackage = 9,
    Video = 10,
    LadderShop = 11,
    TurnTable = 12,
    EnzoPackage = 13
}

/// <summary>
/// Values 1 to 8 count up, while Car, Redeem, MonthCard, Activity and Member count down from 90 to
/// 86; no member lies between 9 and 85.
/// </summary>
public enum CommodityType
{
	Coin = 1,
	Diamond = 2,
	Strength = 3,
	Ticket = 4,
	Buff = 5,
	Item = 6,
	Exp = 7,
    Honor = 8,
	Car = 90,
	Redeem = 89,
	MonthCard = 88,
	Activity = 87,
    Member = 86
}

public enum CommodityPayType
{
	None = 0,
	Coin = 1,
	Diamond  = 2,
	Money = 3,
}

public enum CommodityPayResult
{
	/// <summary>
	/// Suceess is 0, so an uninitialized field of this type holds Suceess.
	/// </summary>
	Suceess = 0,
	Fail = 1,
	Cancel = 2,
}

public enum CommodityPlaceType
{
    RaceShop     = 91,    
    Shop    = 92,
    Ingame  = 93,
}

public enum BroadcastType
{
    /// <summary>
    /// Consecutive members differ by 100, e.g. 7000101 then 7000201, and no member is 0.
    /// </summary>
    Arena_Diamond_Game = 7000101,
    Get_Car = 7000201,
    Car_MaxLevel = 7000301,
    User_Nitro = 7000401,
    Buff_Try_Car = 7000501,
    Unlock_Cup = 7000601,
    Normal_Rank_First = 7000701,
}

public enum BroadcastParameter
{
    Player = 1,
    Enemy = 2,
    Car_Star = 3,
    Car_Name = 4,
    Get_Car_Way = 5,
    Cup_Name = 6,
    Race_Name = 7,
}

/// <summary>
/// Shares member names with CarFrom but not numbers; for example, TreasureHunt is 2 here and 3 in
/// CarFrom, so converting between them must go by name, not by cast.
/// </summary>
public enum BroadcastGetCarWay
{
    Buy = 1,
    TreasureHunt = 2,
    DayGift = 3,
    FirstCharge = 4,
    RoyalPackage = 5,
    FuryPackage = 6,
    Turntable = 7,
    Video = 8,
    EnzoPackage = 9,
}

/// <summary>
/// Implicit values 0 to 3, with Single at 0 as the default.
/// </summary>
public enum CurveSignHandling
{
	Single,
	TurnRandom,
	TurnSequence,
	Alternate
}

/// <summary>
/// As a struct, it is copied whole on assignment, and its default has all four fields at 0.
/// </summary>
public struct DataRand{
	public int rand1;
	public int rand2;
	public int rand3;
	public int rand4;
};

public enum ConfirmationType
{
	None = 0,
	Retry = 1,
	Quit = 2,
}

/// <summary>
/// Each Off member is its On member plus 4, e.g. LeftOn 1 and LeftOff 5; None is 0.
/// </summary>
public enum HOperate
{
	None = 0,
	LeftOn = 1,
	RightOn = 2,
	AcceleratorOn = 3,
	NitroOn = 4,
	LeftOff = 5,
	RightOff = 6,
	AcceleratorOff = 7,
	NitroOff = 8,
}

public enum EProjectScene
{
	InvalidScene = 0,	//无效值
	Title = 1,	//title scene
	Map = 2,	// 竞速地图scene
	Loading = 3,
	Game = 4,	//赛车scene
	Credits = 5,	//游戏幕后名单
	Congratulations = 6,  // 通关
	BarryEasterEgg = 7,
	GameOver = 8,
}


public enum CityButtonStates
{
	ThreeRaces = 0,
	TwoRaces = 1,
	Bonus = 2,
}

public enum FirstPackageType
{
	Infinity = 1,
	Zeus = 2,
	Royal = 3,
	Fury = 4,
	Enzo = 5,
}

/// <summary>
/// Supplies a car's tuning data and derived values; the speed getters and GetTurningStrength take a
/// CarEngine argument, while the other getters take none.
/// </summary>
public interface ICarPropertyManager {
	DriftFrictionData DriftFrictionData { get; set; }
	SlopeEngineData SlopeData { get; set; }
	NitroEngineData NitroData { get; set; }

	CarData BaseCarData { get; set; }
	CarModel CarModel { get; set; }

	int CarLevel { get; set; }
	int RemainingNitroUses { get; set; }

	void OverrideCarModelValues(CarModel p_model);

	float GetUpgradeValue(UpgradeType p_type);
	void SetUpgradeValues(List<float> p_values);
	void AddUpgradeValues(List<float> p_values);
	void ClearUpgradeValues();

	float GetCurrentSpeed(CarEngine p_engine);
	float GetCurrentSpeedKPH(CarEngine p_engine);
	float GetNormalizedSpeed(CarEngine p_engine);
	float GetCurrentSpeedKPHMasked(CarEngine p_engine);
	float GetCarMaxSpeed();
	float GetCarMaxSpeedKPH();
	float GetCarZeroToMax();
	float GetSteeringAccelFactor();
	float GetDriftingAccelFactor();
	AnimationCurve GetGearCurve();

	float GetBrakingSpeedThreshold();
	float GetBrakingForce();
	float GetLesserBrakingForce();

	AnimationCurve GetTurningCurve();
	float GetSpeedThreshold();
	float GetTurningStrength(CarEngine p_engine);
	float GetMaxTurningStrength();
	float GetRelativeCurveForce();
	float GetMultiplierOnCollisionFromTheBack();

	AnimationCurve GetNitroAccelerationCurve();
	float GetMaxSpeedWithNitroKPH();
	float GetNitroMaxSpeedKPH();
	float GetNitroZeroToMax();
	float GetNitroStabilizationSpeed();
	float GetNitroDuration();
	int GetNitroUses();

	float GetMaxFuel();

	void SetCarModel(BaseCar ownerCar, CarModel p_carModel);
}

public interface ICarTrackView
{
	float Width { get; }
	float Length { get; }

	Bounds Bounds { get; }
	Bounds LastFrameBounds { get; }

	BaseCar Controller { get; set; }
	float LateralOffset { get; set; }
	Transform CarTransform { get; }

	string CarModelId { get; }
	CarAnimationController AnimController { get; }
    ModifyMaxSppedBuff ModifyMaxSpeedBuff { get; }
    InvincibleBuff InvincibleBuff { get; }
    MagnetBuff MagnetBuff { get; }
    CarCollidable ModelCollidable { get; }

	Vector3 LastFramePosition { get; }
	TireBoundsListener TireListener { get; }

	void InitializeModel(GameObject p_modelPrefab);
	void ApplyLateralImpact(float p_force, float p_sign);
	void SetTurningDirection(float p_direction);
	void SetBrakeLightOn(bool p_on);
	void SetNitroOn(bool p_on);
	void PlayNitroSmoke();
}

public enum DayPackageStatus
{
	/// <summary>
	/// Uses the same three values as FirstChargeStatus and FreeGiftStatus, with no member at 0.
	/// </summary>
	Drawable = 1,
	Undrawable = 2,
	Drawed = 3,
}

public enum FirstChargeStatus
{
	Drawable = 1,
	Undrawable = 2,
	Drawed = 3,
}

//玩家道具使用流向原因
public enum DlogItemFlowReason
{
    /// <summary>
    /// Numbers differ from DlogMoneyFlowReason for the same names; for example, DayGift is 11 here
    /// and 20 there.
    /// </summary>
    None = 0,
    BuyItem = 1,
    Combine = 2,
    SellItem = 3,
    UseItem = 4,
    Mail = 5,
    Rally = 6,
    Subscription = 7,
    FreeGift = 8,
    RandomGift = 9,
    Bonus = 10,
    DayGift = 11,
    TreasureHunt = 12,
    Ads = 13,
    Turntable = 14,
    Task = 15,
    YYBGift = 16,
    LadderShop = 17,
    EndlessDropBox = 18,
};
//玩家货币使用流向原因
public enum DlogMoneyFlowReason
{
    /// <summary>
    /// Values skip 6 to 10, jumping from FriendGift at 5 to BuyCommodity at 11.
    /// </summary>
    None = 0,
    Recharge = 1,
    InGame = 2,
    OpenBox = 3,
    SystemGift = 4,
    FriendGift = 5,
    BuyCommodity = 11,
    CarUpgrade = 12,
    Mail = 13,
    Rally = 14,
    Arena = 15,
    Subscription = 16,
    FreeGift = 17,
    RandomGift = 18,
    Bonus = 19,
    DayGift = 20,
    TreasureHunt = 21,
    Ads = 22,
    MonthCard = 23,
    PlatinumMember = 24,
    DiamondMember = 25,
    Turntable = 26,
    Task = 27,
    YYBGift = 28,
    LadderShop = 29,
    CarUnitUpgrade = 30,
    EndlessDropBox = 31,
};

public enum DlogIMoneyType
{
    /// <summary>
    /// RMB is 0, so an unset field reads as RMB.
    /// </summary>
    RMB = 0,
    Diamond = 1,
    Coin = 2,
};

public enum DlogAddOrReduce
{
    /// <summary>
    /// Add is 0, so an unset field reads as Add.
    /// </summary>
    Add = 0,
    Reduce = 1,
};

public enum DlogRaceLoseReason
{
    Invalid = 0,
    OutOfFuel = 1,
    Retry = 2,
    Quit = 3,
};

//Endless中的PropCar撞击类型
public enum DlogEndLessPropCarCollisionType
{
    Invalid = 0,
    FrontCollision = 1,
    LateralCollision = 2,
    TowardCollision = 3,
};

///周常活动状态
public enum GiftStatus
{
    CanGet = 1,
    CanNotGet = 2,
    HasGot = 3,
};

//场景天气
public enum EWeather
{
    /// <summary>
    /// Implicit values 0 to 3, with None as the default.
    /// </summary>
    None,
    Rain,
    Snow,
    Cloudy,
}

//天气对应的时间段（决定使用那张图）
public enum ETimeOfDay
{
    Day,
    Sunset,
    Night,
}

public enum BackgroundTextureType
{
	/// <summary>
	/// Each Small member sits 3 after its full-size one: Day 0 and DaySmall 3, Night 1 and
	/// NightSmall 4, Alpha 2 and AlphaSmall 5; reordering the members breaks that offset.
	/// </summary>
	Day,
	Night,
	Alpha,
	DaySmall,
	NightSmall,
	AlphaSmall,
}

public enum EInputType
{
    /// <summary>
    /// Implicit values 0 to 7 from declaration order, with Classic1 as the default.
    /// </summary>
    Classic1,
    Classic2,
    AutoAccelerate1,
    AutoAccelerate2,
    AutoAccelerate3,
    Tilt1,
    Tilt2,
    Controller,
}

//充值
public enum ChannelPayType
{
    ShortTermLoan = 0,			//信用卡
    ChannelPay = 1,				//渠道商计费点
    PrironorPay = 2,
};

public enum ChannelPayMethodType
{
    /// <summary>
    /// Declaration order does not follow value order (79, then 31, then 157), and no member is 0.
    /// </summary>
    ChannelPay_Wc = 1,
    ChannelPay_Epay = 2,
    PrironorPay_Wc = 79,
    PrironorPay_Epay1 = 31,
    PrironorPay_Epay2 = 157,
    ChannelPay_10000 = 10000,
    ShortTermLoan = 10001,
};

//运营渠道
public enum Channel
{
    /// <summary>
    /// np is 0, so an unset field reads as np.
    /// </summary>
    np      = 0,    //未知
    prironor   = 1,
    whale   = 2,
    tencent_jp = 3,    //Tencent
    meizu   = 4,    // 魅族
    jinli   = 5,     // 金立
    debug   = 6,
};

public enum ChannelSwitchType
{
    /// <summary>
    /// Value 6 is unused, and no member is 0.
    /// </summary>
    UserInfo     = 1,    //玩家玩家                           ---->该渠道未打开过玩家基本信息
    BBS          = 2,    //论坛
    Share        = 3,    //分享                               --->该渠道不能调用自带分享
    Feedback     = 4,    //反馈
    Canncel_Tutorial_Force = 5,
    Buy_Area     = 7,
    Buy_2_128    = 8,
    Buy_Unlock_Cup = 9, // Open 竞速赛制
    Day_Gift_Show_Vip = 10, // 每日红包，需要展示vip形象
    Max_Updrage_Car = 11,   // 通过商店购买 max升级的车
    Cannel_Telecom_Pay_Confirm = 12,    // 渠道电信充值流程无提示框
    RedEnvelope  = 13,   // 红包福袋
    Turntable    = 14,   // 幸运转盘
    IOSRedeem    = 15,   // 兑换码
    Day_Gift_Show_Vip_Check = 16, // 每日红包，需要展示Vip声明图片
    Custom_Service_Map = 17,
    IOSReview    = 18,
}

/// <summary>
/// 玩家自定义礼包 - 装备赛车分类 - from info
/// 玩家自定义礼包 - 竞速赛程分类 - from info
/// 该类型均参与UserInfo中（Bit）压缩与解压缩
/// </summary>
public enum FreeGiftStatus
{
    /// <summary>
    /// Values 1 to 3 each fit in two bits; a member valued 4 or more would need a third.
    /// </summary>
    Drawable    = 1,            //可以领取
    Undrawable  = 2,            //不可领取
    Drawed      = 3,            //已领取
}

public enum EnumFlagAttributeOption
{
    /// <summary>
    /// Implicit values 0 to 2.
    /// </summary>
    Horizontal, 
    Vertical,
    BestFit
}
/// <summary>
/// Callers of the Transform overload of Bake that omit isCircle get true.
/// </summary>
public interface ICurveBaker {
	BakedCurve Bake(List<Vector3> points, BakedCurvePoint target, bool isCircle);
	BakedCurve Bake(Transform p_curveParent, bool isCircle = true);
	List<Vector3> GetBakedPoints();
}
