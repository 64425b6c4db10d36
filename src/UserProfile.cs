/*
 * Holds one player's saved game state (currency, progress lists, settings, timers and purchase
 * flags) and provides the operations the rest of the game uses on it. These are construction with
 * configured defaults, copying, field-by-field comparison, a debug dump, byte serialization
 * through BinaryFormatter and merging of a local and a remote copy. Merge is the most involved
 * path. It builds a fresh default profile and fills each field by its own rule, such as larger
 * value, later timestamp, union of lists or local preference. The list rules come from the
 * MergeLists overloads, MergePlayerRaces and MergeDeltasData. Deserialize routes every type name
 * in the byte stream through a nested binder that resolves the type and accepts or rejects it
 * before the formatter builds any object.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using com.branevia.retroracers.model.item.player.city;
using com.branevia.retroracers.model.item.player.cup;
using com.branevia.retroracers.model.item.player.race;
using com.branevia.retroracers.model.item.player.upgrade;
using System.Text;
using JsonFx.Json;

/// <summary>
/// Serialized as a whole by BinaryFormatter in Serialize, so every field type reachable from here
/// must itself be serializable, and on load it must also pass
/// ProfileSerializationBinder.IsAllowedType.
/// </summary>
[Serializable]
public class UserProfile
{
    /// <summary>
    /// Schema number for the profile; Merge keeps the lower of the two sides' values rather than
    /// the higher.
    /// </summary>
    public int UserProfileVersion = 5;
    /// <summary>
    /// Merge takes the larger of the two revisions and then adds one, so a merged profile is
    /// numbered above both inputs.
    /// </summary>
    public int RevisionNumber;
    public int NumberOfTokens;
    public int32_1 Coin;
    public int32_3 Diamond;
    public int32_1 Strength;
    /// <summary>
    /// Paired with Strength: Merge takes both values together from the same side so they cannot
    /// come from different profiles.
    /// </summary>
    public DateTime LastIntTimeOfStrength;
    public int BuffID;
    public List<ItemProfileData> Items;
    public int Exp;
    public int Combat;
    /// <summary>
    /// The initializer is repeated in the default constructor. In Merge this object is taken whole
    /// from one side by MergeDeltasData, chosen by MaxVersion.
    /// </summary>
    public DeltasData HonorData = new DeltasData();
    public int payment;
    public int share;
    public int first_pay;
    public int first_package;
    public int royal_package;
    public int enzo_package;
    public int fury_package;
    public int relive_package;
    public int trial_car_san_francisco_02;
    public int32_1 IsVip;
    public int cheat_package_verId;
    public int TurnTableCrit;
    /// <summary>
    /// The default constructor does not touch this, so a fresh profile starts at the local clock
    /// time of creation; the copy constructor overwrites it.
    /// </summary>
    public DateTime LastTurnTableStartTime = DateTime.Now;
    public int TurnTableTadayTimes;
    public int32_1 readSubscriptionTime;
    public int TotalRaceCount;
    public float TotalRaceTime;
    public ProfileTelemetryData TelemetryData = new ProfileTelemetryData();
    public TutorialSteps Tutorial;
    public List<PlayerCity> Cities;
    public List<PlayerRace> Races;
    public List<PlayerCup> Cups;
    public List<PlayerUpgrade> Upgrades;
    public List<PlayerCarModel> Cars;
    public List<string> CongratsFinished;
    public List<string> CongratsCompleted;
    public List<string> CongratsGolden = new List<string>();
    public List<string> CongratsPending;
    public List<string> CongratsCupBonusCityFinished;
    public SpeedConverterUtils.SpeedUnity FavoriteSpeedUnity;
    public EInputType InputType;
    public string LastChosenCar = string.Empty;
    /// <summary>
    /// Not assigned by either constructor body, so a new profile keeps this initializer value until
    /// changed elsewhere.
    /// </summary>
    public string SelectedLanguage = "cs";
    public bool SystemLanguageSet;
    public string LastUnlockedCup;
    public string LastPlayedCup;
    public bool IsLoggedToFacebook;
    public bool FacebookAutoLogin;
    /// <summary>
    /// Starts true; Merge copies the local side's value rather than combining both sides.
    /// </summary>
    public bool ShouldDoSocialLogin = true;
    public bool ShownCreditsBeforeGameOver;
    public bool HasSeenUnlockAnimation;
    public bool HasPendingUpgrade;
    public bool HasPlayedTutorial;
    public bool HasFinishedFirstRace;
    public bool HasResetName;
    public bool MusicOn;
    public bool SFXOn;
    public bool SpeechOn;
    public bool ClassicTuneOn;
    public bool PixelCameraOn;
    public bool UnlockedFullGame;
    public List<RallyLocalRank> RallyResult;
    public List<CarUpgrade> CarUpgradeInfo;
    public string phone = string.Empty;
    public int cancelRecordTimes = 0;
    /// <summary>
    /// DateTime.MinValue means the event has not happened yet, so any real timestamp from the other
    /// side wins the later-of-two comparisons in Merge.
    /// </summary>
    public DateTime FreeTurntableLastTime = DateTime.MinValue;
    public DateTime DayTaskInitTime = DateTime.MinValue;
    public List<TaskInfo> DayTasks;
    public List<TaskInfo> Achievements;
    public DateTime RedEnvelopeGetCoinTime = DateTime.MinValue;
    public int RedEnvelopeGetCoinCount = 0;
    public DateTime RedEnvelopeGetRedEnvelopeTime = DateTime.MinValue;
    public int RedEnvelopeGetRedEnvelopeCount = 0;
    public DateTime RandomGiftStartCDTime;
    public DateTime RandomGiftEndCDTime;
    public long RandomGiftCDCount;
    public DateTime RandomGiftGetTime;
    public int RandomGiftId;
    public int32_1 MonthCardExpireTime;
    public int32_1 MonthCardDrawTime;
    public int32_1 PlatinumMemberExpireTime;
    public int32_1 PlatinumMemberDrawTime;
    public int32_1 DiamondMemberExpireTime;
    public int32_1 DiamondMemberDrawTime;
    public int EndlessBestScore;
    public List<string> ForceFinishedCupIds;
    public List<PlayerArena> PlayerArenaInfo;
    public List<CarUnit> CarUnitList;
    public List<WatchCarVideoTimesConfig> WatchCarVideoTimes;
    public int sex;
    public List<HTutorialType> CompleteTutorials;
    public List<PackagePopupInfo> PackageOpenList;

    /// <summary>
    /// Builds a brand-new profile, reading several defaults from HChannelSwitchManager,
    /// HSwitchManager and HTimeManager.instance. HTimeManager.instance must be set before this
    /// runs, otherwise the strength timestamp line throws. Merge and CreateNewAndCopyTelemetryData
    /// both call this constructor, so they share that requirement.
    /// </summary>
    public UserProfile()
    {
        NumberOfTokens = 0;
        // Reassigns what the field initializer already created, so each new profile gets its own
        // telemetry object.
        TelemetryData = new ProfileTelemetryData();
        Cups = new List<PlayerCup>();
        Cities = new List<PlayerCity>();
        Races = new List<PlayerRace>();
        Cars = new List<PlayerCarModel>();
        Upgrades = new List<PlayerUpgrade>();
        CongratsFinished = new List<string>();
        CongratsGolden = new List<string>();
        CongratsCompleted = new List<string>();
        CongratsCupBonusCityFinished = new List<string>();
        CongratsPending = new List<string>();
        ForceFinishedCupIds = new List<string>();
        WatchCarVideoTimes = new List<WatchCarVideoTimesConfig>();
        HonorData = new DeltasData();
        LastChosenCar = string.Empty;
        // Both cup pointers start at the first cup id so UI that reads them never sees null on a
        // fresh profile.
        LastUnlockedCup = "01_california";
        LastPlayedCup = "01_california";
        HasSeenUnlockAnimation = false;
        FavoriteSpeedUnity = SpeedConverterUtils.SpeedUnity.KilometersPerHour;
        HasPendingUpgrade = false;
        // The input scheme comes from a channel setting keyed "channel_input_type", with 0 as the
        // fallback; the int is cast straight to EInputType.
        InputType = (EInputType)HChannelSwitchManager.Channel_GetOrDefault("channel_input_type", 0);
        MusicOn = true;
        SFXOn = true;
        SpeechOn = true;
        ClassicTuneOn = false;
        PixelCameraOn = false;
        HasPlayedTutorial = false;
        Tutorial = TutorialSteps.None;
        // Uses the game's time manager rather than DateTime.Now, so the strength timer starts on
        // the same clock the rest of the game reads.
        LastIntTimeOfStrength = HTimeManager.instance.now;
        RallyResult = new List<RallyLocalRank>();
        CarUpgradeInfo = new List<CarUpgrade>();
        PlayerArenaInfo = new List<PlayerArena>();
        Items = new List<ItemProfileData>();
        FreeTurntableLastTime = DateTime.MinValue;
        DayTaskInitTime = DateTime.MinValue;
        DayTasks = new List<TaskInfo>();
        Achievements = new List<TaskInfo>();
        RedEnvelopeGetCoinTime = DateTime.MinValue;
        RedEnvelopeGetRedEnvelopeTime = DateTime.MinValue;

        // Starting coin and strength are configurable through HSwitchManager, with 100 and 0 as
        // defaults when the keys are absent.
        Coin = (int32_1)HSwitchManager.GetOrDefault("initial_coin_value", 100);
        // Diamonds always start at zero; there is no configuration key for them.
        Diamond = (int32_3)0;
        Strength = (int32_1)HSwitchManager.GetOrDefault("Extrenum_Of_Strength", 0);
        Combat = 0;

        phone = string.Empty;
        cancelRecordTimes = 0;

        IsVip = (int32_1)0;
        readSubscriptionTime = (int32_1)0;

        sex = 0;

        CompleteTutorials = new List<HTutorialType>();
        PackageOpenList = new List<PackagePopupInfo>();

        MonthCardExpireTime = (int32_1)0;
        MonthCardDrawTime = (int32_1)0;
        PlatinumMemberExpireTime = (int32_1)0;
        PlatinumMemberDrawTime = (int32_1)0;
        DiamondMemberExpireTime = (int32_1)0;
        DiamondMemberDrawTime = (int32_1)0;

        EndlessBestScore = 0;
        CarUnitList = new List<CarUnit>();
    }

    /// <summary>
    /// Copy constructor that does not chain to the default one, so it avoids that constructor's
    /// HTimeManager dependency. Most lists are copied into new List instances that hold the same
    /// elements. Items is the exception: the reference itself is shared, so changes to one
    /// profile's Items show in the other. Only RallyResult and CompleteTutorials accept null on the
    /// source; the other list copies throw on null.
    /// </summary>
    public UserProfile(UserProfile p_other)
    {
        UserProfileVersion = p_other.UserProfileVersion;
        RevisionNumber = p_other.RevisionNumber;

        TotalRaceCount = p_other.TotalRaceCount;
        TotalRaceTime = p_other.TotalRaceTime;
        NumberOfTokens = p_other.NumberOfTokens;

        Coin = p_other.Coin;
        Diamond = p_other.Diamond;
        Strength = p_other.Strength;
        LastIntTimeOfStrength = p_other.LastIntTimeOfStrength;
        IsVip = p_other.IsVip;
        readSubscriptionTime = p_other.readSubscriptionTime;

        first_pay = p_other.first_pay;
        share = p_other.share;
        TurnTableCrit = p_other.TurnTableCrit;
        LastTurnTableStartTime = p_other.LastTurnTableStartTime;
        TurnTableTadayTimes = p_other.TurnTableTadayTimes;
        first_package = p_other.first_package;
        royal_package = p_other.royal_package;
        enzo_package = p_other.enzo_package;
        relive_package = p_other.relive_package;
        trial_car_san_francisco_02 = p_other.trial_car_san_francisco_02;
        fury_package = p_other.fury_package;
        cheat_package_verId = p_other.cheat_package_verId;
        BuffID = p_other.BuffID;
        // Reference assignment: both profiles now point at the same Items list.
        Items = p_other.Items;

        MonthCardExpireTime = p_other.MonthCardExpireTime;
        MonthCardDrawTime = p_other.MonthCardDrawTime;
        PlatinumMemberExpireTime = p_other.PlatinumMemberExpireTime;
        PlatinumMemberDrawTime = p_other.PlatinumMemberDrawTime;
        DiamondMemberExpireTime = p_other.DiamondMemberExpireTime;
        DiamondMemberDrawTime = p_other.DiamondMemberDrawTime;

        RandomGiftStartCDTime = p_other.RandomGiftStartCDTime;
        RandomGiftEndCDTime = p_other.RandomGiftEndCDTime;
        RandomGiftCDCount = p_other.RandomGiftCDCount;
        RandomGiftGetTime = p_other.RandomGiftGetTime;
        RandomGiftId = p_other.RandomGiftId;

        EndlessBestScore = p_other.EndlessBestScore;

        Exp = p_other.Exp;
        Combat = p_other.Combat;
        // Rebuilds HonorData with a new list of the source's entries, so adding to or removing
        // from one profile's honor list does not affect the other. This throws if the source's
        // HonorData or its data list is null.
        HonorData = new DeltasData { MaxVersion = p_other.HonorData.MaxVersion, data = new List<VersionAndValue>(p_other.HonorData.data) };
        payment = p_other.payment;

        // Relies on ProfileTelemetryData's own copy constructor to detach the telemetry from the
        // source.
        TelemetryData = new ProfileTelemetryData(p_other.TelemetryData);

        Cups = new List<PlayerCup>(p_other.Cups);
        Cities = new List<PlayerCity>(p_other.Cities);
        Races = new List<PlayerRace>(p_other.Races);
        Cars = new List<PlayerCarModel>(p_other.Cars);
        Upgrades = new List<PlayerUpgrade>(p_other.Upgrades);

        CongratsFinished = new List<string>(p_other.CongratsFinished);
        CongratsGolden = new List<string>(p_other.CongratsGolden);
        CongratsCompleted = new List<string>(p_other.CongratsCompleted);
        CongratsPending = new List<string>(p_other.CongratsPending);
        CongratsCupBonusCityFinished = new List<string>(p_other.CongratsCupBonusCityFinished);

        FreeTurntableLastTime = p_other.FreeTurntableLastTime;
        DayTaskInitTime = p_other.DayTaskInitTime;
        DayTasks = new List<TaskInfo>(p_other.DayTasks);
        Achievements = new List<TaskInfo>(p_other.Achievements);
        RedEnvelopeGetCoinTime = p_other.RedEnvelopeGetCoinTime;
        RedEnvelopeGetCoinCount = p_other.RedEnvelopeGetCoinCount;
        RedEnvelopeGetRedEnvelopeTime = p_other.RedEnvelopeGetRedEnvelopeTime;
        RedEnvelopeGetRedEnvelopeCount = p_other.RedEnvelopeGetRedEnvelopeCount;

        ForceFinishedCupIds = new List<string>(p_other.ForceFinishedCupIds);

        InputType = p_other.InputType;
        SelectedLanguage = p_other.SelectedLanguage;
        SystemLanguageSet = p_other.SystemLanguageSet;
        IsLoggedToFacebook = p_other.IsLoggedToFacebook;
        FacebookAutoLogin = p_other.FacebookAutoLogin;
        ShownCreditsBeforeGameOver = p_other.ShownCreditsBeforeGameOver;
        LastChosenCar = p_other.LastChosenCar;
        LastUnlockedCup = p_other.LastUnlockedCup;
        LastPlayedCup = p_other.LastPlayedCup;
        HasSeenUnlockAnimation = p_other.HasSeenUnlockAnimation;
        FavoriteSpeedUnity = p_other.FavoriteSpeedUnity;
        HasPendingUpgrade = p_other.HasPendingUpgrade;
        MusicOn = p_other.MusicOn;
        SFXOn = p_other.SFXOn;
        SpeechOn = p_other.SpeechOn;
        ClassicTuneOn = p_other.ClassicTuneOn;
        PixelCameraOn = p_other.PixelCameraOn;
        HasFinishedFirstRace = p_other.HasFinishedFirstRace;
        HasPlayedTutorial = p_other.HasPlayedTutorial;
        Tutorial = p_other.Tutorial;
        HasResetName = p_other.HasResetName;
        UnlockedFullGame = p_other.UnlockedFullGame;
        ShouldDoSocialLogin = p_other.ShouldDoSocialLogin;

        // A null RallyResult on the source becomes an empty list here, so later IsEqual and Merge
        // calls on the copy can read Count without a null check.
        if (p_other.RallyResult != null)
        {
            RallyResult = new List<RallyLocalRank>(p_other.RallyResult);
        }
        else
        {
            RallyResult = new List<RallyLocalRank>();
        }

        CarUpgradeInfo = new List<CarUpgrade>(p_other.CarUpgradeInfo);
        PlayerArenaInfo = new List<PlayerArena>(p_other.PlayerArenaInfo);
        PackageOpenList = new List<PackagePopupInfo>(p_other.PackageOpenList);
        CarUnitList = new List<CarUnit>(p_other.CarUnitList);

        phone = p_other.phone;
        cancelRecordTimes = p_other.cancelRecordTimes;
        WatchCarVideoTimes = new List<WatchCarVideoTimesConfig>(p_other.WatchCarVideoTimes);
        sex = p_other.sex;

        // Same null-to-empty rule as RallyResult, which keeps Merge's Contains calls on
        // CompleteTutorials working for the copy.
        if (p_other.CompleteTutorials != null)
        {
            CompleteTutorials = new List<HTutorialType>(p_other.CompleteTutorials);
        }
        else
        {
            CompleteTutorials = new List<HTutorialType>();
        }
    }

    /// <summary>
    /// Compares this profile with another by folding every check into one flag with &amp;=. Each
    /// list is compared only when everything so far still matches, which guards the index-based
    /// loops against lists of different length. Lists are compared position by position, so the
    /// same entries in a different order count as unequal. UserProfileVersion, RevisionNumber,
    /// payment, share and PackageOpenList are not compared, and every list that is compared must be
    /// non-null on both sides.
    /// </summary>
    public bool IsEqual(UserProfile p_other)
    {
        bool equal = true;

        equal &= TotalRaceCount == p_other.TotalRaceCount;
        equal &= TotalRaceTime == p_other.TotalRaceTime;
        equal &= NumberOfTokens == p_other.NumberOfTokens;

        // The int32_1 and int32_3 fields are cast to int before comparing, so only their integer
        // values matter.
        equal &= (int)Coin == (int)p_other.Coin;
        equal &= (int)Diamond == (int)p_other.Diamond;
        equal &= (int)Strength == (int)p_other.Strength;
        equal &= LastIntTimeOfStrength == p_other.LastIntTimeOfStrength;
        equal &= (int)IsVip == (int)p_other.IsVip;
        equal &= (int)readSubscriptionTime == (int)p_other.readSubscriptionTime;
        equal &= BuffID == p_other.BuffID;

        // If the counts differ, equal becomes false and the loop below is skipped. That keeps
        // p_other.Items[i] within range, for example when one side has 3 items and the other has
        // 2.
        equal &= Items.Count == p_other.Items.Count;
        if (equal)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                equal &= Items[i].ID == p_other.Items[i].ID;
                equal &= Items[i].Count == p_other.Items[i].Count;
            }
        }

        equal &= RandomGiftStartCDTime == p_other.RandomGiftStartCDTime;
        equal &= RandomGiftEndCDTime == p_other.RandomGiftEndCDTime;
        equal &= RandomGiftCDCount == p_other.RandomGiftCDCount;
        equal &= RandomGiftGetTime == p_other.RandomGiftGetTime;
        equal &= RandomGiftId == p_other.RandomGiftId;

        equal &= Exp == p_other.Exp;
        equal &= Combat == p_other.Combat;

        equal &= TurnTableCrit == p_other.TurnTableCrit;
        equal &= LastTurnTableStartTime == p_other.LastTurnTableStartTime;
        equal &= TurnTableTadayTimes == p_other.TurnTableTadayTimes;

        // Only these four telemetry fields take part; any other state inside ProfileTelemetryData
        // is ignored.
        equal &= TelemetryData.SessionStartedTicks == p_other.TelemetryData.SessionStartedTicks;
        equal &= TelemetryData.SessionStoppedTicks == p_other.TelemetryData.SessionStoppedTicks;
        equal &= TelemetryData.SessionRunning == p_other.TelemetryData.SessionRunning;
        equal &= TelemetryData.SessionRaceCount == p_other.TelemetryData.SessionRaceCount;

        equal &= Cups.Count == p_other.Cups.Count;
        if (equal)
        {
            for (int i = 0; i < Cups.Count; i++)
            {
                // Each cup is matched by its position and checked on identity plus its race
                // statistics.
                equal &= Cups[i].ItemId == p_other.Cups[i].ItemId;
                equal &= Cups[i].ItemName == p_other.Cups[i].ItemName;
                equal &= Cups[i].BaseGameItemId == p_other.Cups[i].BaseGameItemId;

                equal &= Cups[i].TimesRaced == p_other.Cups[i].TimesRaced;
                equal &= Cups[i].TotalCupRaceTime == p_other.Cups[i].TotalCupRaceTime;
            }
        }

        equal &= Cities.Count == p_other.Cities.Count;
        if (equal)
        {
            for (int i = 0; i < Cities.Count; i++)
            {
                equal &= Cities[i].ItemId == p_other.Cities[i].ItemId;
                equal &= Cities[i].ItemName == p_other.Cities[i].ItemName;
                equal &= Cities[i].BaseGameItemId == p_other.Cities[i].BaseGameItemId;
                // Cities carry one extra per-entry flag beyond the id fields.
                equal &= Cities[i].IsBonusAndSeenPopup == p_other.Cities[i].IsBonusAndSeenPopup;
            }
        }

        equal &= Races.Count == p_other.Races.Count;
        if (equal)
        {
            for (int i = 0; i < Races.Count; i++)
            {
                // Races are checked on all their best-result fields, so a better time recorded on
                // one side makes the profiles unequal.
                equal &= Races[i].ItemId == p_other.Races[i].ItemId;
                equal &= Races[i].ItemName == p_other.Races[i].ItemName;
                equal &= Races[i].BaseGameItemId == p_other.Races[i].BaseGameItemId;

                equal &= Races[i].TimesRaced == p_other.Races[i].TimesRaced;
                equal &= Races[i].BestPosition == p_other.Races[i].BestPosition;
                equal &= Races[i].BestTime == p_other.Races[i].BestTime;
                equal &= Races[i].HasProScore == p_other.Races[i].HasProScore;
                equal &= Races[i].TokensCollected == p_other.Races[i].TokensCollected;
                equal &= Races[i].CoinsCollected == p_other.Races[i].CoinsCollected;
                equal &= Races[i].FuelRemaining == p_other.Races[i].FuelRemaining;
                equal &= Races[i].MinCollisionCount == p_other.Races[i].MinCollisionCount;
                equal &= Races[i].isPlayed == p_other.Races[i].isPlayed;
            }
        }

        equal &= Cars.Count == p_other.Cars.Count;
        if (equal)
        {
            for (int i = 0; i < Cars.Count; i++)
            {
                equal &= Cars[i].ItemId == p_other.Cars[i].ItemId;
                equal &= Cars[i].ItemName == p_other.Cars[i].ItemName;
                equal &= Cars[i].BaseGameItemId == p_other.Cars[i].BaseGameItemId;
            }
        }

        equal &= Upgrades.Count == p_other.Upgrades.Count;
        if (equal)
        {
            for (int i = 0; i < Upgrades.Count; i++)
            {
                equal &= Upgrades[i].ItemId == p_other.Upgrades[i].ItemId;
                equal &= Upgrades[i].ItemName == p_other.Upgrades[i].ItemName;
                equal &= Upgrades[i].BaseGameItemId == p_other.Upgrades[i].BaseGameItemId;
            }
        }

        equal &= CongratsFinished.Count == p_other.CongratsFinished.Count;
        if (equal)
        {
            for (int i = 0; i < CongratsFinished.Count; i++)
            {
                equal &= CongratsFinished[i] == p_other.CongratsFinished[i];
            }
        }

        equal &= CongratsGolden.Count == p_other.CongratsGolden.Count;
        if (equal)
        {
            for (int i = 0; i < CongratsGolden.Count; i++)
            {
                equal &= CongratsGolden[i] == p_other.CongratsGolden[i];
            }
        }

        equal &= CongratsCompleted.Count == p_other.CongratsCompleted.Count;
        if (equal)
        {
            for (int i = 0; i < CongratsCompleted.Count; i++)
            {
                equal &= CongratsCompleted[i] == p_other.CongratsCompleted[i];
            }
        }

        equal &= CongratsPending.Count == p_other.CongratsPending.Count;
        if (equal)
        {
            for (int i = 0; i < CongratsPending.Count; i++)
            {
                equal &= CongratsPending[i] == p_other.CongratsPending[i];
            }
        }

        equal &= CongratsCupBonusCityFinished.Count == p_other.CongratsCupBonusCityFinished.Count;
        if (equal)
        {
            for (int i = 0; i < CongratsCupBonusCityFinished.Count; i++)
            {
                equal &= CongratsCupBonusCityFinished[i] == p_other.CongratsCupBonusCityFinished[i];
            }
        }

        equal &= InputType == p_other.InputType;
        equal &= SelectedLanguage == p_other.SelectedLanguage;
        equal &= SystemLanguageSet == p_other.SystemLanguageSet;
        equal &= IsLoggedToFacebook == p_other.IsLoggedToFacebook;
        equal &= FacebookAutoLogin == p_other.FacebookAutoLogin;
        equal &= ShownCreditsBeforeGameOver == p_other.ShownCreditsBeforeGameOver;
        equal &= LastChosenCar == p_other.LastChosenCar;
        equal &= LastUnlockedCup == p_other.LastUnlockedCup;
        equal &= LastPlayedCup == p_other.LastPlayedCup;
        equal &= HasSeenUnlockAnimation == p_other.HasSeenUnlockAnimation;
        equal &= FavoriteSpeedUnity == p_other.FavoriteSpeedUnity;
        equal &= HasPendingUpgrade == p_other.HasPendingUpgrade;
        equal &= MusicOn == p_other.MusicOn;
        equal &= SFXOn == p_other.SFXOn;
        equal &= SpeechOn == p_other.SpeechOn;
        equal &= ClassicTuneOn == p_other.ClassicTuneOn;
        equal &= PixelCameraOn == p_other.PixelCameraOn;
        equal &= HasFinishedFirstRace == p_other.HasFinishedFirstRace;
        equal &= HasPlayedTutorial == p_other.HasPlayedTutorial;
        equal &= Tutorial == p_other.Tutorial;
        equal &= HasResetName == p_other.HasResetName;
        equal &= UnlockedFullGame == p_other.UnlockedFullGame;
        equal &= ShouldDoSocialLogin == p_other.ShouldDoSocialLogin;

        // Rally results are compared three levels deep: the rally, its player list, then each
        // player's used car ids. Every level uses the same count-then-loop guard. BaseInfo must be
        // non-null for every listed player.
        equal &= RallyResult.Count == p_other.RallyResult.Count;
        if (equal)
        {
            for (int i = 0; i < RallyResult.Count; i++)
            {
                equal &= RallyResult[i].RallyId == p_other.RallyResult[i].RallyId;
                equal &= RallyResult[i].PlayerList.Count == p_other.RallyResult[i].PlayerList.Count;
                if (equal)
                {
                    for (int j = 0; j < RallyResult[i].PlayerList.Count; j++)
                    {
                        equal &= RallyResult[i].PlayerList[j].TotalScore == p_other.RallyResult[i].PlayerList[j].TotalScore;
                        equal &= RallyResult[i].PlayerList[j].ScoreStr == p_other.RallyResult[i].PlayerList[j].ScoreStr;
                        equal &= RallyResult[i].PlayerList[j].BaseInfo.userId == p_other.RallyResult[i].PlayerList[j].BaseInfo.userId;
                        equal &= RallyResult[i].PlayerList[j].BaseInfo.nickname == p_other.RallyResult[i].PlayerList[j].BaseInfo.nickname;
                        equal &= RallyResult[i].PlayerList[j].BaseInfo.avatar == p_other.RallyResult[i].PlayerList[j].BaseInfo.avatar;
                        equal &= RallyResult[i].PlayerList[j].UsedCarIds.Count == p_other.RallyResult[i].PlayerList[j].UsedCarIds.Count;
                        if (equal)
                        {
                            for (int z = 0; z < RallyResult[i].PlayerList[j].UsedCarIds.Count; z++)
                            {
                                equal &= RallyResult[i].PlayerList[j].UsedCarIds[z] == p_other.RallyResult[i].PlayerList[j].UsedCarIds[z];
                            }
                        }
                    }
                }
            }
        }

        equal &= CarUpgradeInfo.Count == p_other.CarUpgradeInfo.Count;
        if (equal)
        {
            for (int i = 0; i < CarUpgradeInfo.Count; i++)
            {
                equal &= CarUpgradeInfo[i].CarId == p_other.CarUpgradeInfo[i].CarId;
                // Level is cast to int before comparing, like the top-level wrapped numbers.
                equal &= (int)CarUpgradeInfo[i].Level == (int)p_other.CarUpgradeInfo[i].Level;
            }
        }

        equal &= CarUnitList.Count == p_other.CarUnitList.Count;
        if (equal)
        {
            for (int i = 0; i < CarUnitList.Count; i++)
            {
                equal &= CarUnitList[i].UnitType == p_other.CarUnitList[i].UnitType;
                equal &= CarUnitList[i].Level == p_other.CarUnitList[i].Level;
            }
        }

        equal &= PlayerArenaInfo.Count == p_other.PlayerArenaInfo.Count;
        if (equal)
        {
            for (int i = 0; i < PlayerArenaInfo.Count; i++)
            {
                equal &= PlayerArenaInfo[i].rallyId == p_other.PlayerArenaInfo[i].rallyId;
                equal &= PlayerArenaInfo[i].startTime == p_other.PlayerArenaInfo[i].startTime;
            }
        }

        equal &= FreeTurntableLastTime == p_other.FreeTurntableLastTime;
        equal &= DayTaskInitTime == p_other.DayTaskInitTime;
        equal &= DayTasks.Count == p_other.DayTasks.Count;
        if (equal)
        {
            for (int i = 0; i < DayTasks.Count; i++)
            {
                equal &= DayTasks[i].Id == p_other.DayTasks[i].Id;
                equal &= DayTasks[i].Condition == p_other.DayTasks[i].Condition;
                equal &= DayTasks[i].CurValue == p_other.DayTasks[i].CurValue;
                equal &= DayTasks[i].Status == p_other.DayTasks[i].Status;
                equal &= DayTasks[i].AwardId == p_other.DayTasks[i].AwardId;
                equal &= DayTasks[i].Order == p_other.DayTasks[i].Order;
            }
        }

        // The four red-envelope checks sit between the count check and the loop, so a difference
        // there also skips the achievement loop. The result is still false in that case.
        equal &= Achievements.Count == p_other.Achievements.Count;
        equal &= RedEnvelopeGetCoinTime == p_other.RedEnvelopeGetCoinTime;
        equal &= RedEnvelopeGetCoinCount == p_other.RedEnvelopeGetCoinCount;
        equal &= RedEnvelopeGetRedEnvelopeTime == p_other.RedEnvelopeGetRedEnvelopeTime;
        equal &= RedEnvelopeGetRedEnvelopeCount == p_other.RedEnvelopeGetRedEnvelopeCount;
        if (equal)
        {
            for (int i = 0; i < Achievements.Count; i++)
            {
                equal &= Achievements[i].Id == p_other.Achievements[i].Id;
                equal &= Achievements[i].Condition == p_other.Achievements[i].Condition;
                equal &= Achievements[i].CurValue == p_other.Achievements[i].CurValue;
                equal &= Achievements[i].Status == p_other.Achievements[i].Status;
                equal &= Achievements[i].AwardId == p_other.Achievements[i].AwardId;
                equal &= Achievements[i].Order == p_other.Achievements[i].Order;
            }
        }

        equal &= WatchCarVideoTimes.Count == p_other.WatchCarVideoTimes.Count;
        if (equal)
        {
            for (int i = 0; i < WatchCarVideoTimes.Count; i++)
            {
                equal &= WatchCarVideoTimes[i].CarId == p_other.WatchCarVideoTimes[i].CarId;
                equal &= WatchCarVideoTimes[i].Num == p_other.WatchCarVideoTimes[i].Num;
            }
        }

        // HonorData's version and entries are compared in list order.
        equal &= HonorData.MaxVersion == p_other.HonorData.MaxVersion;
        equal &= HonorData.data.Count == p_other.HonorData.data.Count;
        if (equal)
        {
            for (int i = 0; i < HonorData.data.Count; i++)
            {
                equal &= HonorData.data[i].version == p_other.HonorData.data[i].version;
                equal &= HonorData.data[i].value == p_other.HonorData.data[i].value;
            }
        }

        equal &= phone == p_other.phone;
        equal &= cancelRecordTimes == p_other.cancelRecordTimes;
        equal &= sex == p_other.sex;

        // CompleteTutorials must be non-null here, unlike in the copy constructor, which tolerates
        // a null source.
        equal &= CompleteTutorials.Count == p_other.CompleteTutorials.Count;
        if (equal)
        {
            for (int i = 0; i < CompleteTutorials.Count; i++)
            {
                equal &= CompleteTutorials[i] == p_other.CompleteTutorials[i];
            }
        }

        equal &= ForceFinishedCupIds.Count == p_other.ForceFinishedCupIds.Count;
        if (equal)
        {
            for (int i = 0; i < ForceFinishedCupIds.Count; i++)
            {
                equal &= ForceFinishedCupIds[i] == p_other.ForceFinishedCupIds[i];
            }
        }

        equal &= (int)MonthCardExpireTime == (int)p_other.MonthCardExpireTime;
        equal &= (int)MonthCardDrawTime == (int)p_other.MonthCardDrawTime;
        equal &= (int)PlatinumMemberExpireTime == (int)p_other.PlatinumMemberExpireTime;
        equal &= (int)PlatinumMemberDrawTime == (int)p_other.PlatinumMemberDrawTime;
        equal &= (int)DiamondMemberExpireTime == (int)p_other.DiamondMemberExpireTime;
        equal &= (int)DiamondMemberDrawTime == (int)p_other.DiamondMemberDrawTime;

        equal &= first_pay == p_other.first_pay;
        equal &= first_package == p_other.first_package;
        equal &= royal_package == p_other.royal_package;
        equal &= enzo_package == p_other.enzo_package;
        equal &= relive_package == p_other.relive_package;
        equal &= trial_car_san_francisco_02 == p_other.trial_car_san_francisco_02;
        equal &= fury_package == p_other.fury_package;
        equal &= cheat_package_verId == p_other.cheat_package_verId;

        equal &= EndlessBestScore == p_other.EndlessBestScore;

        return equal;
    }

    /// <summary>
    /// The parameterless form includes the revision, history and race sections but not the None
    /// bit, so the closing rule line is appended.
    /// </summary>
    public string GetDebugString()
    {
        return GetDebugString(DebugInfo.RevisionSync | DebugInfo.History | DebugInfo.Races);
    }

    /// <summary>
    /// Bit flags that choose which sections GetDebugString writes; values can be combined with |.
    /// </summary>
    [Flags]
    public enum DebugInfo
    {
        /// <summary>
        /// None takes bit 1 instead of the usual 0, so it can be combined with the others. Its only
        /// effect is to suppress the closing rule line.
        /// </summary>
        None = 1 << 0,
        RevisionSync = 1 << 1,
        History = 1 << 2,
        Races = 1 << 3,
    }

    /// <summary>
    /// Builds a text dump. The four header lines are appended back to back with no separator
    /// between them, then each section whose flag bit is set. For example, History | None gives the
    /// headers and the history block with no trailing rule line, while Races alone gives the
    /// headers, one line per race and the rule line.
    /// </summary>
    public string GetDebugString(DebugInfo p_debugInfo)
    {
        System.Text.StringBuilder str = new System.Text.StringBuilder();

        str.AppendFormat("USER PROFILE [Total Tokens: {0} | Rev: {1}]",NumberOfTokens,RevisionNumber);
        str.AppendFormat("USER PROFILE [Total Coin: {0} | Rev: {1}]", Coin, RevisionNumber);
        str.AppendFormat("USER PROFILE [Total Diamond: {0} | Rev: {1}]", Diamond, RevisionNumber);
        str.AppendFormat("USER PROFILE [Total Strength: {0} | Rev: {1}]", Strength, RevisionNumber);

        // A section is written whenever its bit is set, whatever other bits are combined with it.
        if ((p_debugInfo & DebugInfo.RevisionSync) != 0)
        {
            str.Append("\n\n\tREVISION SYNC ------------------");
            str.AppendFormat("\n\tRevisionNumber: {0}", this.RevisionNumber);
        }

        if ((p_debugInfo & DebugInfo.History) != 0)
        {
            str.Append("\n\n\tHISTORY ------------------------");
            str.AppendFormat("\n\tTotalRaceCount: {0} TotalRaceTime: {1}", this.TotalRaceCount, this.TotalRaceTime);
            str.AppendFormat("\n\tLastChosenCar: {0}", this.LastChosenCar);
            str.AppendFormat("\n\tLastPlayedCup: {0} LastUnlockedCup: {1}", this.LastPlayedCup, this.LastUnlockedCup);
        }

        if ((p_debugInfo & DebugInfo.Races) != 0)
        {
            str.Append("\n\n\tRACES --------------------------");
            for (int i = 0; i < Races.Count; i++)
            {
                // Races already holds PlayerRace, so the as cast returns the same element; a null
                // entry would throw on the next line.
                PlayerRace race = Races[i] as PlayerRace;
                str.AppendFormat("\n\t[{0}]\n\t\t\t\t\tBestPos: {1}\tScore: {2}\tBestTime: {3}", race.ItemId, race.BestPosition, race.Score, race.BestTime);
            }
        }

        // The footer is suppressed only when the None bit is present.
        if ((p_debugInfo & DebugInfo.None) == 0)
        {
            str.Append("\n\t----------------------------------\n");
        }

        return str.ToString();
    }

    /// <summary>
    /// Returns a profile with fresh defaults but keeps a copy of the given profile's telemetry, so
    /// session tracking continues across the reset. A null argument yields a plain new profile.
    /// Nothing but telemetry is carried over.
    /// </summary>
    public static UserProfile CreateNewAndCopyTelemetryData(UserProfile p_profile)
    {
        UserProfile newProfile = new UserProfile();

        if (p_profile != null)
        {
            // Copy telemetry data to new created user profile because
            // by default new user profile creates new telemetry data
            newProfile.TelemetryData = new ProfileTelemetryData(p_profile.TelemetryData);
        }

        return newProfile;
    }

    /// <summary>
    /// Writes the whole object graph with BinaryFormatter into memory and returns the bytes. No
    /// binder is involved on this side, so any serializable type reachable from the fields gets
    /// written. Deserialize may later reject some of those types.
    /// </summary>
    public static byte[] Serialize(UserProfile p_profile)
    {
        byte[] bytes;
        IFormatter formatter = new BinaryFormatter();

        using (MemoryStream stream = new MemoryStream())
        {
            formatter.Serialize(stream, p_profile);
            bytes = stream.ToArray();
        }

        return bytes;
    }

    /// <summary>
    /// Reads a profile back from bytes with the restricting binder attached. An unresolved or
    /// disallowed type name in the stream ends the read with a SerializationException. Null p_data
    /// throws from the MemoryStream constructor, and data whose root is not a UserProfile throws at
    /// the cast.
    /// </summary>
    public static UserProfile Deserialize(byte[] p_data)
    {
        UserProfile profile = null;
        IFormatter formatter = new BinaryFormatter();
        formatter.Binder = new ProfileSerializationBinder();

        using (MemoryStream stream = new MemoryStream(p_data))
        {
            profile = (UserProfile)formatter.Deserialize(stream);
        }

        return profile;
    }

    /// <summary>
    /// Maps each type name found in the stream to a loaded Type and applies IsAllowedType before
    /// the formatter may create it.
    /// </summary>
    sealed class ProfileSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Tries the assembly-qualified name first. If that fails, the fallback scans every
            // loaded assembly by type name alone and takes the first match in the order
            // GetAssemblies returns them.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null)
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(typeName))
                    .FirstOrDefault(t => t != null);
            }
            // Failing to resolve is an error here, not a null result, so the formatter never falls
            // back to its own lookup.
            if (type == null)
            {
                throw new SerializationException("Type not resolved in user profile: " + typeName);
            }
            if (!IsAllowedType(type))
            {
                throw new SerializationException("Type not allowed in user profile: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Decides recursively whether a type may appear in a profile stream. Delegates are refused
        /// outright. Arrays are judged by their element type, and generic types first need every
        /// argument to pass. After that, types from non-framework assemblies are accepted.
        /// Framework types pass only if they come from the core library and are simple values,
        /// Nullable&lt;T&gt;, or generics from System.Collections.Generic. For example,
        /// List&lt;PlayerRace&gt; passes because PlayerRace is a game type and List&lt;&gt; is a
        /// core generic collection, while List&lt;Action&gt; fails on its argument.
        /// </summary>
        static bool IsAllowedType(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsArray)
            {
                // An array of arrays recurses until it reaches a non-array element type.
                return IsAllowedType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowedType(argument))
                    {
                        return false;
                    }
                }
            }
            // Any assembly whose name fails the framework test, such as the game's own or
            // UnityEngine, is accepted here once the delegate and generic-argument checks have
            // passed.
            if (!IsFrameworkAssembly(type.Assembly))
            {
                return true;
            }
            // Framework assemblies other than the one defining object are refused entirely, even
            // when the type would otherwise look harmless.
            if (type.Assembly != typeof(object).Assembly)
            {
                return false;
            }
            if (type.IsPrimitive || type.IsEnum
                || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
            {
                return true;
            }
            // The wrapped type of a Nullable<T> was already checked in the generic-argument loop
            // above.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return true;
            }
            // Only generic types from that exact namespace pass. A non-generic type from it, or a
            // generic from another core namespace such as System.Collections.Concurrent, returns
            // false.
            return type.IsGenericType && type.Namespace == "System.Collections.Generic";
        }

        /// <summary>
        /// Classifies an assembly as framework by its simple name: exact matches for mscorlib and
        /// netstandard, or an ordinal prefix of System, Mono. or Microsoft.
        /// </summary>
        static bool IsFrameworkAssembly(System.Reflection.Assembly assembly)
        {
            string name = assembly.GetName().Name;
            return name == "mscorlib" || name == "netstandard"
                || name.StartsWith("System", StringComparison.Ordinal)
                || name.StartsWith("Mono.", StringComparison.Ordinal)
                || name.StartsWith("Microsoft.", StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Combines a local and a remote profile into a new one. Counters and purchase markers take the
    /// larger value, progress flags are ORed, settings come from the local side, timer groups
    /// follow the side with the newer timestamp, and lists are unioned. The day-task and
    /// achievement merges update p_localProfile's own TaskInfo objects in place before reusing
    /// them. Both arguments must be non-null, as must nearly all their lists. Example: local
    /// revision 7 and remote revision 9 give 10 after the increment below.
    /// </summary>
    public static UserProfile Merge(UserProfile p_localProfile, UserProfile p_remoteProfile)
    {
        UserProfile mergedProfile = new UserProfile();

        // CHANGE THIS VERSION WHENEVER MAKE CHANGE TO THE USER PROFILE STRUCTURE
        // THIS WILL AUTOMATICALLY SUPERIMPOSE TELEMETRY AFTER MERGE BEFORE SENDING
        mergedProfile.UserProfileVersion = Mathf.Min(p_localProfile.UserProfileVersion, p_remoteProfile.UserProfileVersion);
        mergedProfile.RevisionNumber = Mathf.Max(p_localProfile.RevisionNumber, p_remoteProfile.RevisionNumber);
        mergedProfile.NumberOfTokens = Mathf.Max(p_localProfile.NumberOfTokens, p_remoteProfile.NumberOfTokens);
        // The larger balance wins and is not summed. For example, local 50 coins and remote 120
        // give 120, and local 300 with remote 120 gives 300.
        mergedProfile.Coin = Mathf.Max(p_localProfile.Coin, p_remoteProfile.Coin);
        mergedProfile.Diamond = Mathf.Max(p_localProfile.Diamond, p_remoteProfile.Diamond);
        // The remote strength wins if its timestamp is later or its revision is higher; otherwise
        // the local pair is kept. Example: equal timestamps with remote revision 9 over local 7
        // pick the remote values.
        if (p_remoteProfile.LastIntTimeOfStrength > p_localProfile.LastIntTimeOfStrength || p_remoteProfile.RevisionNumber > p_localProfile.RevisionNumber)
        {
            mergedProfile.Strength = p_remoteProfile.Strength;
            mergedProfile.LastIntTimeOfStrength = p_remoteProfile.LastIntTimeOfStrength;
        }
        else
        {
            mergedProfile.Strength = p_localProfile.Strength;
            mergedProfile.LastIntTimeOfStrength = p_localProfile.LastIntTimeOfStrength;
        }
        mergedProfile.IsVip = Mathf.Max(p_localProfile.IsVip, p_remoteProfile.IsVip);
        // A non-zero remote BuffID wins; otherwise the local one is used, and that already covers
        // the case where both are 0.
        mergedProfile.BuffID = (p_remoteProfile.BuffID != 0) ? p_remoteProfile.BuffID : ((p_localProfile.BuffID != 0) ? p_localProfile.BuffID : 0);
        // Items is taken from the remote profile as the same list reference; local items are not
        // merged in.
        mergedProfile.Items = p_remoteProfile.Items;

        // All five random-gift fields move together from the side with the later get time, and a
        // tie keeps the local set.
        if (p_remoteProfile.RandomGiftGetTime > p_localProfile.RandomGiftGetTime)
        {
            mergedProfile.RandomGiftStartCDTime = p_remoteProfile.RandomGiftStartCDTime;
            mergedProfile.RandomGiftEndCDTime = p_remoteProfile.RandomGiftEndCDTime;
            mergedProfile.RandomGiftCDCount = p_remoteProfile.RandomGiftCDCount;
            mergedProfile.RandomGiftGetTime = p_remoteProfile.RandomGiftGetTime;
            mergedProfile.RandomGiftId = p_remoteProfile.RandomGiftId;
        }
        else
        {
            mergedProfile.RandomGiftStartCDTime = p_localProfile.RandomGiftStartCDTime;
            mergedProfile.RandomGiftEndCDTime = p_localProfile.RandomGiftEndCDTime;
            mergedProfile.RandomGiftCDCount = p_localProfile.RandomGiftCDCount;
            mergedProfile.RandomGiftGetTime = p_localProfile.RandomGiftGetTime;
            mergedProfile.RandomGiftId = p_localProfile.RandomGiftId;
        }


        mergedProfile.Exp = Mathf.Max(p_remoteProfile.Exp, p_localProfile.Exp);
        mergedProfile.Combat = Mathf.Max(p_remoteProfile.Combat, p_localProfile.Combat);
        // MergeDeltasData returns one of the two existing objects, so the merged profile shares it
        // with that input.
        mergedProfile.HonorData = MergeDeltasData(p_localProfile.HonorData, p_remoteProfile.HonorData);

        mergedProfile.TurnTableCrit = Mathf.Max(p_remoteProfile.TurnTableCrit, p_localProfile.TurnTableCrit);
        // The turntable start time and its daily count move together from the newer side.
        // Identical times keep that time and take the larger count; for example, 2 local and 3
        // remote give 3.
        if (p_remoteProfile.LastTurnTableStartTime > p_localProfile.LastTurnTableStartTime)
        {
            mergedProfile.LastTurnTableStartTime = p_remoteProfile.LastTurnTableStartTime;
            mergedProfile.TurnTableTadayTimes = p_remoteProfile.TurnTableTadayTimes;
        }
        else if (p_localProfile.LastTurnTableStartTime > p_remoteProfile.LastTurnTableStartTime)
        {
            mergedProfile.LastTurnTableStartTime = p_localProfile.LastTurnTableStartTime;
            mergedProfile.TurnTableTadayTimes = p_localProfile.TurnTableTadayTimes;
        }
        else
        {
            mergedProfile.LastTurnTableStartTime = p_localProfile.LastTurnTableStartTime;
            mergedProfile.TurnTableTadayTimes = Mathf.Max(p_remoteProfile.TurnTableTadayTimes, p_localProfile.TurnTableTadayTimes);
        }

        mergedProfile.TotalRaceCount = Mathf.Max(p_localProfile.TotalRaceCount, p_remoteProfile.TotalRaceCount);
        // TotalRaceTime is a float, which selects the float overload of Mathf.Max.
        mergedProfile.TotalRaceTime = Mathf.Max(p_localProfile.TotalRaceTime, p_remoteProfile.TotalRaceTime);

        mergedProfile.readSubscriptionTime = Mathf.Max(p_localProfile.readSubscriptionTime, p_remoteProfile.readSubscriptionTime);
        // The local telemetry object itself is assigned, so later changes through either profile
        // are seen by both.
        mergedProfile.TelemetryData = p_localProfile.TelemetryData; // Merging of telemetry data is not needed since later it will be superimpose
        // The larger enum value wins, which treats later TutorialSteps values as further progress.
        mergedProfile.Tutorial = (p_localProfile.Tutorial > p_remoteProfile.Tutorial) ? p_localProfile.Tutorial : p_remoteProfile.Tutorial;

        // Races need score-aware resolution rather than a plain union; see MergePlayerRaces.
        mergedProfile.Races = MergePlayerRaces(p_localProfile.Races, p_remoteProfile.Races);

        // Cities, cups, upgrades and cars are unioned by ItemId. When both sides hold the same id,
        // the entry from the longer list is kept.
        mergedProfile.Cities = MergeLists(p_localProfile.Cities, p_remoteProfile.Cities, (merged, small) =>
        {
            return merged.Exists(it => it.ItemId == small.ItemId);
        });
        mergedProfile.Cups = MergeLists(p_localProfile.Cups, p_remoteProfile.Cups, (merged, small) =>
        {
            return merged.Exists(it => it.ItemId == small.ItemId);
        });
        mergedProfile.Upgrades = MergeLists(p_localProfile.Upgrades, p_remoteProfile.Upgrades, (merged, small) =>
        {
            return merged.Exists(it => it.ItemId == small.ItemId);
        });
        mergedProfile.Cars = MergeLists(p_localProfile.Cars, p_remoteProfile.Cars, (merged, small) =>
        {
            return merged.Exists(it => it.ItemId == small.ItemId);
        });
        // Plain string lists are unioned by string equality.
        mergedProfile.CongratsFinished = MergeLists(p_localProfile.CongratsFinished, p_remoteProfile.CongratsFinished);
        mergedProfile.CongratsCompleted = MergeLists(p_localProfile.CongratsCompleted, p_remoteProfile.CongratsCompleted);
        // Pending congratulations are not unioned: the shorter list is chosen, and the local one
        // on equal counts. Example: local 2 pending and remote 5 give the local 2.
        mergedProfile.CongratsPending = p_localProfile.CongratsPending.Count <= p_remoteProfile.CongratsPending.Count ? p_localProfile.CongratsPending : p_remoteProfile.CongratsPending;
        mergedProfile.CongratsGolden = MergeLists(p_localProfile.CongratsGolden, p_remoteProfile.CongratsGolden);
        mergedProfile.CongratsCupBonusCityFinished = MergeLists(p_localProfile.CongratsCupBonusCityFinished, p_remoteProfile.CongratsCupBonusCityFinished);
        // User preferences and last-used pointers come from the local device only.
        mergedProfile.FavoriteSpeedUnity = p_localProfile.FavoriteSpeedUnity;
        mergedProfile.InputType = p_localProfile.InputType;
        mergedProfile.LastChosenCar = p_localProfile.LastChosenCar;
        mergedProfile.SelectedLanguage = p_localProfile.SelectedLanguage;
        mergedProfile.LastUnlockedCup = p_localProfile.LastUnlockedCup;
        mergedProfile.LastPlayedCup = p_localProfile.LastPlayedCup;
        mergedProfile.IsLoggedToFacebook = p_localProfile.IsLoggedToFacebook;
        mergedProfile.FacebookAutoLogin = p_localProfile.FacebookAutoLogin;
        mergedProfile.ShouldDoSocialLogin = p_localProfile.ShouldDoSocialLogin;
        mergedProfile.HasResetName = p_localProfile.HasResetName;
        // For these flags, true on either side wins. This applies to the audio and camera toggles
        // as well, so a setting switched off on only one side stays on.
        mergedProfile.ShownCreditsBeforeGameOver = p_localProfile.ShownCreditsBeforeGameOver || p_remoteProfile.ShownCreditsBeforeGameOver;
        mergedProfile.SystemLanguageSet = p_localProfile.SystemLanguageSet || p_remoteProfile.SystemLanguageSet;
        mergedProfile.HasSeenUnlockAnimation = p_localProfile.HasSeenUnlockAnimation || p_remoteProfile.HasSeenUnlockAnimation;
        mergedProfile.HasFinishedFirstRace = p_localProfile.HasFinishedFirstRace || p_remoteProfile.HasFinishedFirstRace;
        mergedProfile.HasPendingUpgrade = p_localProfile.HasPendingUpgrade || p_remoteProfile.HasPendingUpgrade;
        mergedProfile.HasPlayedTutorial = p_localProfile.HasPlayedTutorial || p_remoteProfile.HasPlayedTutorial;
        mergedProfile.MusicOn = p_localProfile.MusicOn || p_remoteProfile.MusicOn;
        mergedProfile.SFXOn = p_localProfile.SFXOn || p_remoteProfile.SFXOn;
        mergedProfile.SpeechOn = p_localProfile.SpeechOn || p_remoteProfile.SpeechOn;
        mergedProfile.ClassicTuneOn = p_localProfile.ClassicTuneOn || p_remoteProfile.ClassicTuneOn;
        mergedProfile.PixelCameraOn = p_localProfile.PixelCameraOn || p_remoteProfile.PixelCameraOn;
        mergedProfile.UnlockedFullGame = p_localProfile.UnlockedFullGame || p_remoteProfile.UnlockedFullGame;


        // Rally results, car upgrades, car units and arena entries are unioned by their key. When
        // both sides hold an entry with the same key, the longer list's entry is kept whole.
        mergedProfile.RallyResult = MergeLists<RallyLocalRank>(p_localProfile.RallyResult, p_remoteProfile.RallyResult, (merged, small) =>
        {
            return merged.Exists(it => it.RallyId == small.RallyId);
        });
        mergedProfile.CarUpgradeInfo = MergeLists<CarUpgrade>(p_localProfile.CarUpgradeInfo, p_remoteProfile.CarUpgradeInfo, (merged, small) =>
        {
            return merged.Exists(it => it.CarId == small.CarId);
        });
        mergedProfile.CarUnitList = MergeLists<CarUnit>(p_localProfile.CarUnitList,p_remoteProfile.CarUnitList,(merged,small)=>
        {
            return merged.Exists(it => it.UnitType == small.UnitType);
        });
        mergedProfile.PlayerArenaInfo = MergeLists<PlayerArena>(p_localProfile.PlayerArenaInfo, p_remoteProfile.PlayerArenaInfo, (merged, small) =>
        {
            return merged.Exists(it => it.rallyId == small.rallyId);
        });


        // The remote phone is kept unless it is null or empty, in which case the local one is
        // used.
        mergedProfile.phone = string.IsNullOrEmpty(p_remoteProfile.phone) ? p_localProfile.phone : p_remoteProfile.phone;
        mergedProfile.cancelRecordTimes = Mathf.Max(p_localProfile.cancelRecordTimes, p_remoteProfile.cancelRecordTimes);
        mergedProfile.WatchCarVideoTimes = MergeLists(p_localProfile.WatchCarVideoTimes, p_remoteProfile.WatchCarVideoTimes, (merged, small) =>
        {
            return merged.Exists(it => it.CarId == small.CarId);
        });
        mergedProfile.sex = Mathf.Max(p_localProfile.sex, p_remoteProfile.sex);
        // Package popups count as the same only when gift type, place and popup type all match.
        mergedProfile.PackageOpenList = MergeLists(p_localProfile.PackageOpenList, p_remoteProfile.PackageOpenList, (merged, small) =>
        {
            return merged.Exists(it => it.GiftType == small.GiftType && it.PopupPlace == small.PopupPlace && it.PopupType == small.PopupType);
        });

        // The later free-turntable time wins, and a tie takes the remote value.
        mergedProfile.FreeTurntableLastTime = p_localProfile.FreeTurntableLastTime > p_remoteProfile.FreeTurntableLastTime ? p_localProfile.FreeTurntableLastTime : p_remoteProfile.FreeTurntableLastTime;
        // Day tasks are merged only when both sides were initialized today. In that case each
        // local task takes the larger progress and the stronger status from the remote task with
        // the same Id. Remote-only tasks are not added. If only the remote side is from today, its
        // list is used as is; otherwise the local list is used.
        if (TaskManager.instance.CheckTimeIsToday(p_localProfile.DayTaskInitTime) && TaskManager.instance.CheckTimeIsToday(p_remoteProfile.DayTaskInitTime))
        {
            for (int i = 0; i < p_localProfile.DayTasks.Count; i++)
            {
                TaskInfo remoteTaskInfo = p_remoteProfile.DayTasks.Find(t =>
                {
                    return t.Id == p_localProfile.DayTasks[i].Id;
                });
                if (remoteTaskInfo != null)
                {
                    // Progress never goes backwards: local 3 and remote 5 give 5.
                    p_localProfile.DayTasks[i].CurValue = Math.Max(p_localProfile.DayTasks[i].CurValue, remoteTaskInfo.CurValue);
                    // Status precedence is Got over Finished over None. For example, local
                    // Finished with remote Got becomes Got. Any status outside these three on both
                    // sides falls through to None.
                    if (p_localProfile.DayTasks[i].Status == TaskStatus.Got || remoteTaskInfo.Status == TaskStatus.Got)
                    {
                        p_localProfile.DayTasks[i].Status = TaskStatus.Got;
                    }
                    else if (p_localProfile.DayTasks[i].Status == TaskStatus.Finished || remoteTaskInfo.Status == TaskStatus.Finished)
                    {
                        p_localProfile.DayTasks[i].Status = TaskStatus.Finished;
                    }
                    else
                    {
                        p_localProfile.DayTasks[i].Status = TaskStatus.None;
                    }
                }
            }
            // The local list, already updated in place above, becomes the merged list, so the
            // merged and local profiles share these TaskInfo objects.
            mergedProfile.DayTaskInitTime = p_localProfile.DayTaskInitTime;
            mergedProfile.DayTasks = p_localProfile.DayTasks;
        }
        else if (TaskManager.instance.CheckTimeIsToday(p_remoteProfile.DayTaskInitTime))
        {
            mergedProfile.DayTaskInitTime = p_remoteProfile.DayTaskInitTime;
            mergedProfile.DayTasks = p_remoteProfile.DayTasks;
        }
        else
        {
            mergedProfile.DayTaskInitTime = p_localProfile.DayTaskInitTime;
            mergedProfile.DayTasks = p_localProfile.DayTasks;
        }

        // Achievements use the same per-Id rule as day tasks but without the today check. An empty
        // or null local list hands over the remote list unchanged. p_remoteProfile.Achievements
        // must be non-null when the local list has entries.
        if (p_localProfile.Achievements != null && p_localProfile.Achievements.Count > 0)
        {
            for (int i = 0; i < p_localProfile.Achievements.Count; i++)
            {
                TaskInfo remoteTaskInfo = p_remoteProfile.Achievements.Find(t =>
                    {
                        return t.Id == p_localProfile.Achievements[i].Id;
                    });
                if (remoteTaskInfo != null)
                {
                    p_localProfile.Achievements[i].CurValue = Math.Max(p_localProfile.Achievements[i].CurValue, remoteTaskInfo.CurValue);
                    if (p_localProfile.Achievements[i].Status == TaskStatus.Got || remoteTaskInfo.Status == TaskStatus.Got)
                    {
                        p_localProfile.Achievements[i].Status = TaskStatus.Got;
                    }
                    else if (p_localProfile.Achievements[i].Status == TaskStatus.Finished || remoteTaskInfo.Status == TaskStatus.Finished)
                    {
                        p_localProfile.Achievements[i].Status = TaskStatus.Finished;
                    }
                    else
                    {
                        p_localProfile.Achievements[i].Status = TaskStatus.None;
                    }
                }
            }
            mergedProfile.Achievements = p_localProfile.Achievements;
        }
        else
        {
            mergedProfile.Achievements = p_remoteProfile.Achievements;
        }


        // Each red-envelope time and count is resolved independently, so the merged count can come
        // from a different side than the merged time.
        mergedProfile.RedEnvelopeGetCoinTime = p_localProfile.RedEnvelopeGetCoinTime > p_remoteProfile.RedEnvelopeGetCoinTime ? p_localProfile.RedEnvelopeGetCoinTime : p_remoteProfile.RedEnvelopeGetCoinTime;
        mergedProfile.RedEnvelopeGetCoinCount = Math.Max(p_localProfile.RedEnvelopeGetCoinCount, p_remoteProfile.RedEnvelopeGetCoinCount);
        mergedProfile.RedEnvelopeGetRedEnvelopeTime = p_localProfile.RedEnvelopeGetRedEnvelopeTime > p_remoteProfile.RedEnvelopeGetRedEnvelopeTime ? p_localProfile.RedEnvelopeGetRedEnvelopeTime : p_remoteProfile.RedEnvelopeGetRedEnvelopeTime;
        mergedProfile.RedEnvelopeGetRedEnvelopeCount = Math.Max(p_localProfile.RedEnvelopeGetRedEnvelopeCount, p_remoteProfile.RedEnvelopeGetRedEnvelopeCount);

        // Membership expiry and draw values take the larger of the two, so the longer-lasting
        // membership is kept.
        mergedProfile.MonthCardExpireTime = Math.Max(p_localProfile.MonthCardExpireTime, p_remoteProfile.MonthCardExpireTime);
        mergedProfile.MonthCardDrawTime = Math.Max(p_localProfile.MonthCardDrawTime, p_remoteProfile.MonthCardDrawTime);
        mergedProfile.ForceFinishedCupIds = MergeLists(p_localProfile.ForceFinishedCupIds, p_remoteProfile.ForceFinishedCupIds);
        mergedProfile.PlatinumMemberExpireTime = Math.Max(p_localProfile.PlatinumMemberExpireTime, p_remoteProfile.PlatinumMemberExpireTime);
        mergedProfile.PlatinumMemberDrawTime = Math.Max(p_localProfile.PlatinumMemberDrawTime, p_remoteProfile.PlatinumMemberDrawTime);
        mergedProfile.DiamondMemberExpireTime = Math.Max(p_localProfile.DiamondMemberExpireTime, p_remoteProfile.DiamondMemberExpireTime);
        mergedProfile.DiamondMemberDrawTime = Math.Max(p_localProfile.DiamondMemberDrawTime, p_remoteProfile.DiamondMemberDrawTime);

        // These purchase markers take the larger value, so a purchase recorded on either side
        // stays recorded.
        mergedProfile.first_pay = Mathf.Max(p_localProfile.first_pay, p_remoteProfile.first_pay);
        mergedProfile.first_package = Mathf.Max(p_localProfile.first_package, p_remoteProfile.first_package);
        mergedProfile.royal_package = Mathf.Max(p_localProfile.royal_package, p_remoteProfile.royal_package);
        mergedProfile.enzo_package = Mathf.Max(p_localProfile.enzo_package, p_remoteProfile.enzo_package);
        mergedProfile.relive_package = Mathf.Max(p_localProfile.relive_package, p_remoteProfile.relive_package);
        mergedProfile.trial_car_san_francisco_02 = Mathf.Max(p_localProfile.trial_car_san_francisco_02, p_remoteProfile.trial_car_san_francisco_02);
        mergedProfile.fury_package = Mathf.Max(p_localProfile.fury_package, p_remoteProfile.fury_package);
        mergedProfile.cheat_package_verId = Mathf.Max(p_localProfile.cheat_package_verId, p_remoteProfile.cheat_package_verId);

        mergedProfile.EndlessBestScore = Mathf.Max(p_localProfile.EndlessBestScore, p_remoteProfile.EndlessBestScore);

        // Increment the RevisionNumber so that we are sure server accepts user profile
        mergedProfile.RevisionNumber++;

        // The merged list starts empty from the default constructor. Remote tutorials are added
        // first, then local ones not yet present, which gives a duplicate-free union in
        // remote-first order. A null list on either side is skipped.
        if (p_remoteProfile.CompleteTutorials != null)
        {
            foreach (HTutorialType tutorialType in p_remoteProfile.CompleteTutorials)
            {
                if (!mergedProfile.CompleteTutorials.Contains(tutorialType))
                {
                    mergedProfile.CompleteTutorials.Add(tutorialType);
                }
            }
        }
        if (p_localProfile.CompleteTutorials != null)
        {
            for (int i = 0; i < p_localProfile.CompleteTutorials.Count; i++)
            {
                if (!mergedProfile.CompleteTutorials.Contains(p_localProfile.CompleteTutorials[i]))
                {
                    mergedProfile.CompleteTutorials.Add(p_localProfile.CompleteTutorials[i]);
                }
            }
        }
        return mergedProfile;
    }

    /// <summary>
    /// Picks one whole object rather than combining entries: the higher MaxVersion wins and a tie
    /// returns data2. In Merge that is the remote profile's HonorData. Both arguments must be
    /// non-null.
    /// </summary>
    static DeltasData MergeDeltasData(DeltasData data1, DeltasData data2)
    {
        DeltasData newDeltasData = null;
        if (data1.MaxVersion > data2.MaxVersion)
        {
            newDeltasData = data1;
        }
        else
        {
            newDeltasData = data2;
        }
        return newDeltasData;
    }

    /// <summary>
    /// Unions two lists by default equality. The result starts as a new copy of the longer list,
    /// and items from the shorter list that it does not already contain are appended. Equal counts
    /// make p_listB the longer one. Example: A = [a, b] and B = [b, c, d] give [b, c, d, a].
    /// Duplicates already inside the longer list are kept.
    /// </summary>
    static List<T> MergeLists<T>(List<T> p_listA, List<T> p_listB)
    {
        List<T> longerList = (p_listA.Count > p_listB.Count) ? p_listA : p_listB;
        List<T> shorterList = (p_listA.Count > p_listB.Count) ? p_listB : p_listA;

        List<T> mergedList = new List<T>(longerList);

        for (int i = 0; i < shorterList.Count; i++)
        {
            if (!mergedList.Contains(shorterList[i]))
            {
                mergedList.Add(shorterList[i]);
            }
        }

        return mergedList;
    }

    /// <summary>
    /// Predicate telling the keyed MergeLists whether an item from the shorter list already has a
    /// counterpart in the merged list.
    /// </summary>
    delegate bool IsInMergedList<T>(List<T> merged, T small);

    /// <summary>
    /// Same longer-first union as the overload above, but the caller's predicate decides
    /// membership, usually by an id field. A null predicate appends nothing, so the result is just
    /// a copy of the longer list. Each check scans the growing merged list, so cost grows with the
    /// product of the two lengths.
    /// </summary>
    static List<T> MergeLists<T>(List<T> p_listA, List<T> p_listB, IsInMergedList<T> isInMergedList)
    {
        List<T> longerList = (p_listA.Count > p_listB.Count) ? p_listA : p_listB;
        List<T> shorterList = (p_listA.Count > p_listB.Count) ? p_listB : p_listA;

        List<T> mergedList = new List<T>(longerList);

        for (int i = 0; i < shorterList.Count; i++)
        {
            if (isInMergedList != null)
            {
                if (!isInMergedList(mergedList, shorterList[i]))
                {
                    mergedList.Add(shorterList[i]);
                }
            }
        }

        return mergedList;
    }

    /// <summary>
    /// Merges race records using whatever equality PlayerRace defines for Contains and IndexOf.
    /// Races on only one side are kept. For a race on both sides, the record with the higher Score
    /// wins, and a tie is settled by BestPosition. A final pass appends races found only in the
    /// shorter list.
    /// </summary>
    static List<PlayerRace> MergePlayerRaces(List<PlayerRace> p_listA, List<PlayerRace> p_listB)
    {
        List<PlayerRace> longerList = (p_listA.Count > p_listB.Count) ? p_listA : p_listB;
        List<PlayerRace> shorterList = (p_listA.Count > p_listB.Count) ? p_listB : p_listA;

        List<PlayerRace> mergedList = new List<PlayerRace>();

        foreach (PlayerRace race in longerList)
        {
            if (!shorterList.Contains(race))
            {
                mergedList.Add(race);
            }
            else
            {
                // Same races with different bests, we need to resolve this
                PlayerRace otherRace = shorterList[shorterList.IndexOf(race)];

                PlayerRace mergedRace;
                // On equal scores, a BestPosition of 0 counts as no finish. Examples: positions 0
                // and 2 give the record with 2, positions 3 and 1 give 1, and equal positions keep
                // the longer list's record.
                if (race.Score == otherRace.Score)
                {
                    // if score is same than compare the best postion for complete race , then store the one having the best position
                    if (race.BestPosition == 0)
                    {
                        mergedRace = otherRace;
                    }
                    else if (otherRace.BestPosition == 0)
                    {
                        mergedRace = race;
                    }
                    else if (race.BestPosition <= otherRace.BestPosition)
                    {
                        mergedRace = race;
                    }
                    else
                    {
                        mergedRace = otherRace;
                    }

                }
                else
                {
                    // Different scores: the higher one wins outright, so 450 over 300 keeps the
                    // 450 record whatever the positions.
                    mergedRace = (race.Score > otherRace.Score) ? race : otherRace;
                }
                mergedList.Add(mergedRace);
            }
        }

        // A race already resolved above is found again by the same equality and is not added
        // twice; only races that exist solely in the shorter list are appended here.
        foreach (PlayerRace race in shorterList)
        {
            if (!mergedList.Contains(race))
            {
                mergedList.Add(race);
            }
        }

        return mergedList;
    }
}
