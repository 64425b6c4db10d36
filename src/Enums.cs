/*
 * Declares game-wide enums for items, mail, racing, props, tasks, tutorials, ads and sharing, plus
 * two settings structs. Members given explicit values keep those integers whatever their order,
 * while implicit members count up from the previous one, so inserting a member shifts every
 * implicit value after it.
 */
using UnityEngine;


public enum ItemType
{
    Invalid,
    /// <summary>
    /// Only Piece has an explicit value, 5; Invalid stays at 0.
    /// </summary>
    Piece = 5
}

public enum MailType
{
    /// <summary>
    /// ArenaRank follows Admin implicitly as 2; PveRank and Subscription are pinned at 11 and 99.
    /// </summary>
    Admin = 1,
    ArenaRank,
    PveRank = 11,
    Subscription = 99
}

public enum MemberStatus
{
    /// <summary>
    /// Drawable, Undrawable and Drawed are 1, 2 and 3 here, the same numbering used by
    /// MonthCardStatus, ShareStatus and TreasureHuntStatus.
    /// </summary>
    Drawable = 1,
    Undrawable,
    Drawed
}

public enum MonthCardStatus
{
    Drawable = 1,
    Undrawable,
    Drawed
}

public enum MotorType
{
    MuscleCar,
    SportsCar,
    SedanCar,
    PerformanceCar,
    SuperCar
}

public enum OpenType
{
    None,
    FinishedRace,
    OpenCup,
    HasCar
}

public enum PKCompleteReason
{
    None = 0,
    Finish,
    OutOfFuel
}

public enum PKLadderType
{
    Star = 1,
    Rank
}

public enum PKType
{
    Gamble = 1,
    Ladder
}

public enum PackagePopupPlace
{
    Invalid,
    Main,
    Garage,
    Arena,
    OutOfFuel,
    NormalEnd,
    ArenaEnd,
    RallyEnd,
    Activity,
    DiamondShop,
    CoinShop,
    RaceShop,
    CoinNotEnough,
    DiamondNotEnough,
    NeedBuyFuel
}

public enum PackagePopupWayType
{
    None,
    PopUp,
    Button
}

public enum PlatformType
{
    All,
    IOS,
    Net,
    Net_And_IOS,
    Operator,
    /// <summary>
    /// Net_And_Operator is pinned at 6, so no member has the value 5.
    /// </summary>
    Net_And_Operator = 6
}

public enum PropDistance
{
    Percentage,
    Target
}

public enum PropDistribution
{
    Uniform,
    NonUniform
}

public enum PropPosition
{
    Both,
    Left,
    Right,
    Center,
    RandomLane
}

public enum PropProperty
{
    Default,
    TriggerGroupFinishProp
}

public enum PropScatter
{
    None,
    FadeFromCenter,
    FadeFromBeginning,
    FadeFromEnd
}

public enum PropType
{
    Default,
    Car
}


public enum RaceJumpState
{
    None,
    GameToMap,
    GameToRace
}

public enum RaceType
{
    None,
    Normal,
    Rally,
    PVP,
    Arena,
    Endless,
    /// <summary>
    /// Ladder is 6, the same value it would get implicitly after Endless at 5.
    /// </summary>
    Ladder = 6
}

public enum RallySpeechType
{
    random,
    nitro,
    out_of_nitros,
    crash,
    overtake,
    overtake_by_other,
    first_place,
    overlap,
    overlap_by_other,
    low_fuel,
    back_crash,
    collect_all_coin,
    /// <summary>
    /// Enemy speech types start at 50; enemy_nitro follows as 51, enemy_crash is pinned at 53 so 52
    /// is skipped, enemy_overtake through enemy_overlap_by_other run 54 to 58, and enemy_back_crash
    /// is pinned at 60.
    /// </summary>
    enemy_random = 50,
    enemy_nitro,
    enemy_crash = 53,
    enemy_overtake,
    enemy_overtake_by_other,
    enemy_first_place,
    enemy_overlap,
    enemy_overlap_by_other,
    enemy_back_crash = 60
}


public enum ShareStatus
{
    Drawable = 1,
    Undrawable,
    Drawed
}

public enum ShareUIType
{
    ShareHappyTime,
    GetCar,
    Result,
    Reward,
    CapFinish,
    CarSelectPanel,
    BonusGame,
    ArenaGame,
    ArenaRankWeek,
    TaskDaily
}

public enum SkillType
{
    NitroDuration = 1,
    CollissionFuelReduce
}

public enum SpeechType
{
    random,
    nitro,
    out_of_nitros,
    crash,
    overtake,
    first_place
}

/// <summary>
/// Serializable, so Unity can show and save these settings in the inspector when they are a field
/// of a component.
/// </summary>
[System.Serializable]
public struct SplineSignsSettings
{
    public float TurnAngleThreshold;
    public float Radius;
    public float TurnStartAnticipation;
    public float TurnEndAnticipation;
    public float SignGroupLength;
    public int SignAmount;
    public float SignOffset;
    public CurveSignHandling SignHandling;
    public System.Collections.Generic.List<GameObject> SignPrefabs;
    public int Seed;
}

public struct StrengthAndIntervalSeconds
{
    public int Strength;//体力数量
    public int StrengthRiseSeconds;//体力恢复时间间隔
}

public enum TaskStatus
{
    Got = -1,
    None = 0,
    Finished = 1
}

public enum TaskSubType
{
    None,
    PassRace,
    RaceRank,
    StartArena,
    WinArena,
    UseItem,
    UpgreadeCar,
    ShareGame,
    DayGift,
    FinishDayTask,
    TomorrowStar,
    CarCollition,
    FinishRace,
    AdVideo,
    StartLadder,
    WinLadder
}

public enum TaskType
{
    Achievement = 1,
    Day,
    Week
}

public enum TreasureHuntStatus
{
    Drawable = 1,
    Undrawable,
    Drawed
}

public enum TrialCarPlace
{
    None,
    Normal,
    Arena,
    Rally
}

public enum TrialCarStep
{
    NotTrigger,
    NeedTrail,
    NeedShowBuy,
    Over
}

/// <summary>
/// Flags enum where each step is its own bit, so completed steps combine, e.g. FinishedTutorialRace
/// | FirstGoldCity gives 1 + 4 = 5, and None (0) means no step.
/// </summary>
[System.Flags]
public enum TutorialSteps
{
    None = 0,
    FinishedTutorialRace = 1,
    FirstClickedCity = 2,
    FirstGoldCity = 4,
    FirstBonusCity = 8,
    ProScoreTutorial = 16
}

public enum UISkipTpye
{
    None = 0,
    DiamondShop,
    BuyProduct,
    Activity,
    Task
}

public enum UnlockConditionType
{
    None,
    Position,
    FinishTime,
    DriftCount,
    CollisionCount,
    PreGold,
    PrePercentage,
    TotalGold,
    TotalSilver,
    TotalBronze,
    TotalPro
}

public enum UnlockType
{
    Cup = 1,
    City,
    Race
}

public enum UpgradeType
{
    None,
    MaxSpeed,
    CarAcceleration,
    Steering,
    NitroMaxSpeed,
    MaxSpeedWithNitro,
    NitroAcceleration,
    NitroDuration,
    NitroUses,
    MaxFuel
}

public enum IronSourceBannerPosition
{
    /// <summary>
    /// Positions start at 1, so TOP is 1 and BOTTOM is 2; the default value 0 matches no member.
    /// </summary>
    TOP = 1,
    BOTTOM
}

public enum IronSourceBannerSize
{
    /// <summary>
    /// Sizes run 1 to 4 from BANNER; 0 is not a member.
    /// </summary>
    BANNER = 1,
    LARGE_BANNER,
    RECTANGLE_BANNER,
    TABLET_BANNER
}

public enum VideoIdentifier
{
    /// <summary>
    /// Identifiers are pinned explicitly; value 3 is skipped between Revive_NormalGame and
    /// AddStrength, and the rest run 4 to 20.
    /// </summary>
    HomeGift = 1,
    Revive_NormalGame = 2,
    AddStrength = 4,
    DoubleCoin_NormalGame = 5,
    RaceShopGift = 6,
    Turntable = 7,
    RandomGift = 8,
    GameFinish = 9,
    GamePause = 10,
    GameToMap = 11,
    LeagueTicket = 12,
    NormalEnd = 13,
    ArenaEnd = 14,
    GetCar = 15,
    Task = 16,
    EndlessGameOver = 17,
    AfterFiveWatchAds = 18,
    Bonus = 19,
    Rally = 20
}
