/*
 * Decides from game data and saved player progress which cups, cities and races are unlocked or
 * finished, and can write progress to force cups open. Cup unlock runs CheckCupHasUnlock →
 * CheckCupFinished → CheckCityFinished → CheckRaceFinished, and each level may also test the
 * UnlockConfig rows loaded in Init, matched by item id. Order always comes from the list order of
 * GameItemContainer, and "main line" means a cup id starting with a digit. The DoFinish methods
 * add player records and force-finished cup ids, then call CommitProfile once. After that the
 * check methods report those cups as unlocked.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.player.cup;
using com.branevia.retroracers.model.item.player.city;
using com.branevia.retroracers.model.item.player.race;

public class UnlockManager
{
    /// <summary>
    /// Rows from "Data/UnlockConfig"; it stays null if loading returned null. Get and every check
    /// that reaches it read this list.
    /// </summary>
    private List<UnlockConfig> m_configs;
    /// <summary>
    /// The static initializer runs the constructor while this field is still null, so that single
    /// instance is the one that calls Init.
    /// </summary>
    private static UnlockManager m_instance = new UnlockManager();

    public UnlockManager()
    {
        // Any later `new UnlockManager()` only logs an error and returns without Init, so its
        // m_configs stays null; use Instance.
        if (null != m_instance)
        {
            HDebug.LogError("Please Call instance to get UnlockManager");
            return;
        }

        this.Init();
    }

    private void Init()
    {
        var configs = Resourcer.LoadConfig<UnlockConfig>("Data/UnlockConfig");

        if (null == configs)
        {
            m_configs = null;
        }
        else
        {
            // Copies the loaded rows into a List so that Find can be used for lookups.
            m_configs = new List<UnlockConfig>(configs);
        }
    }

    public static UnlockManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// This always returns true, so every `!IsBonusInMainLine() &amp;&amp; IsBonus` skip below is
    /// never taken, and bonus cities count like the others.
    /// </summary>
    public bool IsBonusInMainLine()
    {
        return true;
    }

    /// <summary>
    /// List.Find returns the first row matching both type and id, or null if no row matches.
    /// </summary>
    public UnlockConfig Get(UnlockType type, string itemId)
    {
        UnlockConfig config = m_configs.Find(
            delegate(UnlockConfig p)
            {
                return p.Type == type && p.ItemId == itemId;
            }
            );

        return config;
    }

    /// <summary>
    /// Matches on id alone, whatever the UnlockType. With duplicate ids the first row wins.
    /// </summary>
    public UnlockConfig Get(string itemId)
    {
        UnlockConfig config = m_configs.Find(
            delegate(UnlockConfig p)
            {
                return p.ItemId == itemId;
            }
            );

        return config;
    }

    /// <summary>
    /// "Previous" means the cup just before in the container's list, whether or not it is main
    /// line. It returns null for the first cup or an unknown id.
    /// </summary>
    public Cup GetPrevioursCup(string p_cupId)
    {
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();

        for (int i = 0; i < cups.Count; i++)
        {
            if (cups[i].ItemId == p_cupId)
            {
                if (i == 0)
                    return null;
                else
                    return cups[i - 1];
            }
        }

        return null;
    }

    /// <summary>
    /// The loop stops one short of the end, so the last cup gets null. After the first id match it
    /// returns the next cup only if that cup is main line, and otherwise stops with null.
    /// </summary>
    public Cup GetNextCupInMainLine(string p_cupId)
    {
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();
        for (int i = 0; i < cups.Count - 1; i++)
        {
            if (cups[i].ItemId == p_cupId)
            {
                if (IsMainLineCup(cups[i + 1].ItemId))
                {
                    return cups[i + 1];
                }
                else
                {
                    break;
                }

            }
        }
        return null;
    }

    /// <summary>
    /// Walks main line cups in list order and remembers the index of the last unlocked one,
    /// stopping at the first locked one. The index starts at 0, so cups[0] is returned if the first
    /// main line cup is locked. Example: [01_a unlocked, bonus, 02_b unlocked, 03_c locked] gives
    /// 02_b.
    /// </summary>
    public Cup GetLastUnlockCup()
    {
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();

        int lastUnlockCupIndex = 0;

        for (int i = 0; i < cups.Count; i++)
        {
            if (!IsMainLineCup(cups[i].ItemId))
            {
                continue;
            }

            if (CheckCupHasUnlock(cups[i].ItemId))
            {
                lastUnlockCupIndex = i;
            }
            else
            {
                break;
            }
        }

        return cups[lastUnlockCupIndex];
    }

    /// <summary>
    /// Returns the id of the first main line cup that fails CheckCupHasUnlock, or string.Empty when
    /// none does.
    /// </summary>
    public string GetFirstLockCup()
    {
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();
        for (int i = 0; i < cups.Count; i++)
        {
            if (!IsMainLineCup(cups[i].ItemId))
            {
                continue;
            }
            if (!CheckCupHasUnlock(cups[i].ItemId))
            {
                return cups[i].ItemId;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Begins with the cup's first city, then tests each later city against the running result, not
    /// against the city just before it. So a city becomes the result once the latest unlocked city
    /// is finished or its own rule in CheckCityHasUnlock passes.
    /// </summary>
    public City GetLastUnlockCity()
    {
        Cup lastUnlockCup = GetLastUnlockCup();

        City lastUnlockCity = GameItemContainer.Instance.GetGameItem<City>(lastUnlockCup.CityIds[0]);

        for (int i = 1; i < lastUnlockCup.CityIds.Count; i++)
        {
            City tmpCity = GameItemContainer.Instance.GetGameItem<City>(lastUnlockCup.CityIds[i]);

            if (!this.IsBonusInMainLine() && tmpCity.IsBonus)
            {
                continue;
            }

            if (CheckCityHasUnlock(tmpCity, lastUnlockCity))
            {
                lastUnlockCity = tmpCity;
            }
        }

        return lastUnlockCity;
    }

    /// <summary>
    /// 最后一个UnLock的Race
    /// </summary>
    public Race GetLastUnlockRace()
    {
        // This defaults to the first race. The loop does not break, so the last race in the list
        // that passes CheckRaceHasUnlock wins, even if an earlier one failed.
        City unlockCity = UnlockManager.Instance.GetLastUnlockCity();

        string raceId = unlockCity.RacesIds[0];

        for (int i = 0; i < unlockCity.RacesIds.Count; i++)
        {
            if (UnlockManager.Instance.CheckRaceHasUnlock(unlockCity.RacesIds[i]))
            {
                raceId = unlockCity.RacesIds[i];
            }
        }

        Race unlockRace = GameItemContainer.Instance.GetGameItem<Race>(raceId);

        return unlockRace;
    }


    public Cup GetFirstCup()
    {
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();

        for (int i = 0; i < cups.Count; i++)
        {
            // The cup whose id has the "01_" prefix counts as first. If there is none, it falls
            // back to list position 0.
            if (cups[i].ItemId.StartsWith("01_"))
            {
                return cups[i];
            }
        }

        return cups[0];
    }

    //获得最后一个Cup
    public Cup GetLastCup()
    {
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();
        Regex startsWithNumReg = new Regex("^[0-9]");
        // Scans backward for the last id that starts with a digit, which is the main line rule
        // used by IsMainLineCup. If there is none it returns cups[0].
        for (int i = cups.Count - 1; i >= 0; i--)
        {
            if (startsWithNumReg.IsMatch(cups[i].ItemId))
            {
                return cups[i];
            }
        }

        return cups[0];
    }

    /// <summary>
    /// 判断赛事是否在主线
    /// </summary>
    public bool IsMainLineCup(string cupId)
    {
        Cup cup = GameItemContainer.Instance.GetGameItem<Cup>(cupId);
        Regex startsWithNumReg = new Regex("^[0-9]");
        // Both parts are needed: the id must resolve to a game cup and also start with a digit.
        return cup != null && startsWithNumReg.IsMatch(cupId);
    }

    /// <summary>
    /// 检查是否所有赛事已完成
    /// </summary>
    /// <returns>返回ture则完成，返回flase则未完成</returns>
    public bool CheckAllRaceFinished()
    {
        // Finishing the last main line cup counts as finishing everything, so earlier cups are not
        // checked here.
        Cup lastCup = GetLastCup();
        return CheckCupFinished(lastCup);
    }

    /// <summary>
    /// 检查赛事是否被解锁
    /// </summary>
    public bool CheckCupHasUnlock(string p_cupId)
    {
        // An unknown id returns false. A cup id in ForceFinishedCupIds (added by DoFinishCup) is
        // unlocked no matter what its progress is.
        Cup cup = GameItemContainer.Instance.GetGameItem<Cup>(p_cupId);
        if (cup != null)
        {
            if (UserProfilePersistence.Instance.UserProfile.ForceFinishedCupIds.Contains(p_cupId))
            {
                return true;
            }

            Cup previousCup = GetPrevioursCup(p_cupId);
            return CheckCupHasUnlock(cup, previousCup);
        }
        return false;
    }

    /// <summary>
    /// 检查赛事是否被解锁
    /// </summary>
    public bool CheckCupHasUnlock(Cup p_cup, Cup p_previousCup)
    {
        // A cup with no previous cup, which is list position 0, is always unlocked.
        if (p_previousCup == null)
        {
            return true;
        }
        
        if (UserProfilePersistence.Instance.UserProfile.ForceFinishedCupIds.Contains(p_cup.ItemId))
        {
            return true;
        }

        // The previous cup must be fully finished first. Only after that can the config conditions
        // narrow it further, and a cup with no config row is unlocked as soon as that holds.
        bool flag = this.CheckCupFinished(p_previousCup);
        if (flag)
        {
            UnlockConfig unlockConfig = Instance.Get(p_cup.ItemId);
            if (null == unlockConfig)
            {
                return true;
            }
            else
            {
                CupProgress cupProgress = PlayerItemUtils.GetPlayerProgress(p_previousCup);
                TotalProgress totalProgress = PlayerItemUtils.GetPlayerTotalProgress();
                // Completion is scaled to a whole percent by truncation, for example 0.756 → 75.6
                // → 75. PrePercentage values are compared against that.
                int pre_cupPercentage = (int)(100f * PlayerItemUtils.GetCupCompletionPercentage(p_previousCup));

                // The conditions are ANDed in order. Each `if (flag2)` skips a later check once
                // one has failed, so slots set to None simply pass.
                bool flag2 = CheckCupUnlockCondition(unlockConfig.ConditionType1, unlockConfig.ConditionValue1, cupProgress, totalProgress, pre_cupPercentage);
                if (flag2)
                {
                    flag2 = flag2 && CheckCupUnlockCondition(unlockConfig.ConditionType2, unlockConfig.ConditionValue2, cupProgress, totalProgress, pre_cupPercentage);
                }
                if (flag2)
                {
                    flag2 = flag2 && CheckCupUnlockCondition(unlockConfig.ConditionType3, unlockConfig.ConditionValue3, cupProgress, totalProgress, pre_cupPercentage);
                }

                return flag2;
            }
        }

        return false;
    }

    private bool CheckCupUnlockCondition(UnlockConditionType p_conType, string p_conValue, CupProgress p_preCupProgress, TotalProgress p_totalProgress, int p_preCupPercentage)
    {
        // A value is parsed with Convert.ToInt32 only when its type is tested. A null value
        // becomes 0, and non-numeric text throws FormatException.
        if (UnlockConditionType.None == p_conType)
        {
            return true;
        }

        if (UnlockConditionType.PreGold == p_conType)
        {
            return p_preCupProgress.FirstPlaces >= Convert.ToInt32(p_conValue);
        }

        if (UnlockConditionType.PrePercentage == p_conType)
        {
            return p_preCupPercentage >= Convert.ToInt32(p_conValue);
        }

        if(UnlockConditionType.TotalPro == p_conType)
        {
            return p_totalProgress.ProScores >= Convert.ToInt32(p_conValue);
        }

        if (UnlockConditionType.TotalGold == p_conType)
        {
            return p_totalProgress.FirstPlaces >= Convert.ToInt32(p_conValue);
        }

        if (UnlockConditionType.TotalSilver == p_conType)
        {
            // TotalSilver counts silver or better: 3 gold + 2 silver against "5" gives 5 >= 5,
            // true. TotalBronze adds third places in the same way.
            return (p_totalProgress.FirstPlaces + p_totalProgress.SecondPlaces) >= Convert.ToInt32(p_conValue);
        }

        if (UnlockConditionType.TotalBronze == p_conType)
        {
            return (p_totalProgress.FirstPlaces + p_totalProgress.SecondPlaces + p_totalProgress.ThirdPlaces) >= Convert.ToInt32(p_conValue);
        }

        // Any other type, including the race-only types Position, FinishTime and CollisionCount,
        // passes here.
        return true;
    }

    /// <summary>
    /// A cup with no cities counts as finished. A city whose id contains "tutorial" is never
    /// required.
    /// </summary>
    public bool CheckCupFinished(Cup p_cup)
    {
        //检查之前赛事所有赛车是否已完成
        for (int j = 0; j < p_cup.CityIds.Count; j++)
        {
            City preCity = GameItemContainer.Instance.GetGameItem<City>(p_cup.CityIds[j]);
            if (preCity.ItemId.Contains("tutorial"))
            {
                continue;
            }
            if (!this.IsBonusInMainLine() && preCity.IsBonus)
            {
                continue;
            }
            else
            {
                if (!CheckCityFinished(preCity))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Every race in the city must pass CheckRaceFinished. A missing race makes that call return
    /// false, and a city with no races counts as finished.
    /// </summary>
    public bool CheckCityFinished(City p_city)
    {
        //检查赛车是否已完成
        for (int i = 0; i < p_city.RacesIds.Count; i++)
        {

            Race precarRace = GameItemContainer.Instance.GetGameItem<Race>(p_city.RacesIds[i]);
            if (!Instance.CheckRaceFinished(precarRace))
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckCityHasUnlock(City p_city, City p_previousCity)
    {
        // These early passes are: the city's cup is force-finished, the city id starts with "01_"
        // or contains "tutorial", or there is no previous city. Otherwise the previous city must
        // be finished.
        if (UserProfilePersistence.Instance.UserProfile.ForceFinishedCupIds.Contains(p_city.CupId))
        {
            return true;
        }

        if (p_city.ItemId.StartsWith("01_") || p_city.ItemId.Contains("tutorial") || null == p_previousCity)
        {
            return true;
        }
        else
        {
            return CheckCityFinished(p_previousCity);
        }
    }

    /// <summary>
    /// BestPosition 0 means the race has no finishing position on record, so the race is unfinished
    /// even when a record exists.
    /// </summary>
    public bool CheckRaceFinished(Race p_race)
    {
        if (null == p_race) 
        {
            return false;
        }

        PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(p_race.ItemId);
        if (playerRace != null && playerRace.BestPosition > 0)
        {
            // Any unlock row with this race's id is used, and no row means that placing at all is
            // enough. Its conditions are ANDed just as for cups.
            UnlockConfig unlockConfig = Get(p_race.ItemId);
            if (null == unlockConfig)
            {
                return true;
            }

            bool conditionsMet = CheckRaceUnlockCondition(unlockConfig.ConditionType1, unlockConfig.ConditionValue1, playerRace);
            if (conditionsMet)
            {
                conditionsMet = conditionsMet && CheckRaceUnlockCondition(unlockConfig.ConditionType2, unlockConfig.ConditionValue2, playerRace);
            }
            if (conditionsMet)
            {
                conditionsMet = conditionsMet && CheckRaceUnlockCondition(unlockConfig.ConditionType3, unlockConfig.ConditionValue3, playerRace);
            }

            return conditionsMet;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Applies the same rules as CheckRaceFinished to one result built from the arguments in a
    /// PlayerRace that is never stored. This asks whether this run alone would finish the race.
    /// </summary>
    public bool CheckRaceFinishedThisTime(Race p_race, int position, double time, int collisionCount)
    {
        if (null == p_race)
        {
            return false;
        }

        PlayerRace playerRace = new PlayerRace();
        playerRace.BestTime = time;
        playerRace.BestPosition = position;
        playerRace.MinCollisionCount = collisionCount;
        if (playerRace != null && playerRace.BestPosition > 0)
        {
            UnlockConfig unlockConfig = Get(p_race.ItemId);
            if (null == unlockConfig)
            {
                return true;
            }

            bool conditionsMet = CheckRaceUnlockCondition(unlockConfig.ConditionType1, unlockConfig.ConditionValue1, playerRace);
            if (conditionsMet)
            {
                conditionsMet = conditionsMet && CheckRaceUnlockCondition(unlockConfig.ConditionType2, unlockConfig.ConditionValue2, playerRace);
            }
            if (conditionsMet)
            {
                conditionsMet = conditionsMet && CheckRaceUnlockCondition(unlockConfig.ConditionType3, unlockConfig.ConditionValue3, playerRace);
            }

            return conditionsMet;
        }
        else
        {
            return false;
        }
    }

    private bool CheckRaceUnlockCondition(UnlockConditionType p_conType, string p_conValue, PlayerRace p_playerRace)
    {
        if (UnlockConditionType.None == p_conType)
        {
            return true;
        }

        if (UnlockConditionType.Position == p_conType)
        {
            // A lower position is better, so the check is <=. Example: BestPosition 2 against "3"
            // gives true. FinishTime and CollisionCount also pass at or below the configured
            // value.
            return p_playerRace.BestPosition <= Convert.ToInt32(p_conValue);
        }

        if (UnlockConditionType.FinishTime == p_conType)
        {
            return p_playerRace.BestTime <= Convert.ToDouble(p_conValue);
        }

        if (UnlockConditionType.CollisionCount == p_conType)
        {
            return p_playerRace.MinCollisionCount <= Convert.ToInt32(p_conValue);
        }

        // Cup-only types such as PreGold or TotalPro pass here.
        return true;
    }

    /// <summary>
    /// A race is unlocked when it is the first in its cup, meaning it has no previous race, or when
    /// the race before it is finished.
    /// </summary>
    public bool CheckRaceHasUnlock(Race p_race, Race p_previousRace)
    {
        if (null == p_previousRace)
        {
            return true;
        }

        return CheckRaceFinished(p_previousRace);
    }

    public bool CheckRaceHasUnlock(Race p_race)
    {
        Race previousRace = GameItemContainer.Instance.GetPreviousRaceInCup(p_race);
        return CheckRaceHasUnlock(p_race, previousRace);
    }

    public bool CheckRaceHasUnlock(string p_raceId)
    {
        Race tRace = GameItemContainer.Instance.GetGameItem<Race>(p_raceId);
        Race previousRace = GameItemContainer.Instance.GetPreviousRaceInCup(tRace);
        return CheckRaceHasUnlock(tRace, previousRace);
    }

    /// <summary>
    /// Builds text for the unlock popup: keys are localized descriptions, and each value holds icon
    /// lists from AddCupUnlockStr. This needs a previous cup and a config row for p_cup; both are
    /// dereferenced without checks.
    /// </summary>
    public Dictionary<string, List<List<string>>> GetCupUnlockCondition(Cup p_cup)
    {
        Cup pre_cup = GetPrevioursCup(p_cup.ItemId);
        string pre_cupNameKey = pre_cup.ItemName;
        // The previous cup's name key is turned into its title key, for example "cup_x" into
        // "cup_title_x", and then localized.
        pre_cupNameKey = pre_cupNameKey.Replace("cup_", "cup_title_");

        string pre_cupName = TextLocalization.Localize(pre_cupNameKey);

        UnlockConfig unlockConfig = Instance.Get(p_cup.ItemId);
        Dictionary<string, List<List<string>>> unlockStrs = new Dictionary<string, List<List<string>>>();

        if (UnlockConditionType.None != unlockConfig.ConditionType1)
        {
            AddCupUnlockStr(unlockStrs, unlockConfig.ConditionType1, unlockConfig.ConditionValue1, pre_cupName);
        }
        if (UnlockConditionType.None != unlockConfig.ConditionType2)
        {
            AddCupUnlockStr(unlockStrs, unlockConfig.ConditionType2, unlockConfig.ConditionValue2, pre_cupName);
        }
        if (UnlockConditionType.None != unlockConfig.ConditionType3)
        {
            AddCupUnlockStr(unlockStrs, unlockConfig.ConditionType3, unlockConfig.ConditionValue3, pre_cupName);
        }

        // When all three slots are None, a single "cup_unlock_condition_new" key is added with an
        // empty list.
        if (unlockStrs.Count <= 0)
        {
            unlockStrs.Add(TextLocalization.Localize("cup_unlock_condition_new"), new List<List<string>>());
        }

        return unlockStrs;
    }

    /// <summary>
    /// Each icon list is [count text, atlas name, sprite name], except PrePercentage, which has
    /// only "N%". Total types share one description key and are grouped under it: TotalGold "10"
    /// plus TotalSilver "20" give one key with [" x10", "general_atlas", "trophy_gold_no_border"]
    /// and [" x20", "general_atlas", "trophy_silver_no_border"].
    /// </summary>
    private void AddCupUnlockStr(Dictionary<string, List<List<string>>> conStr, UnlockConditionType p_type, string p_value, string p_preCupName)
    {
        string desc = string.Empty;
        
        List<string> iconStr = new List<string>();
        int t_targetNum = 0;
        // TryParse leaves 0 when the value is not an integer. PreGold shows the raw value string
        // instead of this number.
        int.TryParse(p_value, out t_targetNum);

        TotalProgress t_totalProgress = PlayerItemUtils.GetPlayerTotalProgress();

        if (UnlockConditionType.PreGold == p_type)
        {
            desc = string.Format(TextLocalization.Localize("cup_unlock_condition_trophy"), p_preCupName);
            iconStr.Add(string.Format(" x{0}", p_value));
            iconStr.Add("general_atlas");
            iconStr.Add("trophy_gold_no_border"); 
        }
        else if (UnlockConditionType.PrePercentage == p_type)
        {
            desc = string.Format(TextLocalization.Localize("cup_unlock_condition_percentage"), p_preCupName);
            iconStr.Add(p_value + "%");
        }
        else if (UnlockConditionType.TotalGold == p_type)
        {
            desc = TextLocalization.Localize("cup_unlock_condition_total"); ;

            iconStr.Add(string.Format(" x{0}", (t_targetNum)));
            iconStr.Add("general_atlas");
            iconStr.Add("trophy_gold_no_border"); 
        }
        else if (UnlockConditionType.TotalSilver == p_type)
        {
            desc = TextLocalization.Localize("cup_unlock_condition_total");;
   
            iconStr.Add(string.Format(" x{0}", (t_targetNum)));
            iconStr.Add("general_atlas");
            iconStr.Add("trophy_silver_no_border"); 
        }
        else if (UnlockConditionType.TotalBronze == p_type)
        {
            desc = TextLocalization.Localize("cup_unlock_condition_total"); ;

 
            iconStr.Add(string.Format(" x{0}", (t_targetNum)));
            iconStr.Add("general_atlas");
            iconStr.Add("trophy_bronze_no_border");
        }
        else if (UnlockConditionType.TotalPro == p_type)
        {
            desc = TextLocalization.Localize("cup_unlock_condition_total"); ;

            iconStr.Add(string.Format(" x{0}", (t_targetNum)));
            iconStr.Add("in_game_atlas");
            iconStr.Add("pro_coin_icon");
        }

        // Types not handled above, such as None or race conditions, leave desc empty, and nothing
        // is added.
        if (!string.IsNullOrEmpty(desc))
        {
            if (!conStr.ContainsKey(desc))
            {
                conStr.Add(desc, new List<List<string>>());
            }

            conStr[desc].Add(iconStr);
        }
    }

    public bool IsOpenUnlockFunction()
    {
        // Both are required: the Buy_Unlock_Cup channel switch must be open and the commodity
        // platform must be Net.
        return ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Buy_Unlock_Cup) && CommodityManager.Instance.Platform == PlatformType.Net;
    }

    /// <summary>
    /// Only unfinished races are touched. BestPosition is raised to the configured pass position
    /// when it is worse or 0, for example pass 3: 5 → 3, while 2 stays. Nothing is committed here;
    /// callers commit.
    /// </summary>
    private void DofinishRace(string raceId)
    {
        Race race = GameItemContainer.Instance.GetGameItem<Race>(raceId);

        if (null == race)
        {
            return;
        }

        bool flag = CheckRaceFinished(race);
        if (!flag)
        {
            PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(race.ItemId);
            int t_passPosition = GetPassRacePosition(race.ItemId);

            if (playerRace != null)
            {
                // A pass position of 0 means no Position rule comes first in the config, so an
                // existing record is left alone.
                if (t_passPosition != 0)
                { 
                    if(playerRace.BestPosition > t_passPosition || playerRace.BestPosition == 0)
                    {
                        playerRace.BestPosition = t_passPosition;
                    }
                }
            }
            else
            {
                playerRace = new PlayerRace(race);
                // A new record always gets the pass position, which is 0 when there is no Position
                // rule, and so it still does not count as finished.
                playerRace.BestPosition = t_passPosition;
                UserProfilePersistence.Instance.AddPlayerRaceToUserProfile(playerRace, false);
            }
        }
    }

    /// <summary>
    /// Creates any missing cup, city and race records, then marks the cup force-finished. That mark
    /// alone makes CheckCupHasUnlock and CheckCityHasUnlock pass for the cup and its cities.
    /// </summary>
    private void DoFinishCup(Cup cup)
    {
        PlayerCup playerCup = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCup>(cup.ItemId);
        if (playerCup == null)
        {
            playerCup = new PlayerCup(cup);
            UserProfilePersistence.Instance.AddPlayerCupToUserProfile(playerCup, false, true);
        }

        for (int j = 0; j < cup.CityIds.Count; j++)
        {
            City preCity = GameItemContainer.Instance.GetGameItem<City>(cup.CityIds[j]);

            PlayerCity playerCity = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCity>(preCity.ItemId);
            if (playerCity == null)
            {
                playerCity = new PlayerCity(preCity);
                if (preCity.IsBonus)
                {
                    // New bonus city records are marked as having shown their popup.
                    playerCity.IsBonusAndSeenPopup = true;
                }
                UserProfilePersistence.Instance.AddPlayerCityToUserProfile(playerCity, true);
            }
            //检查赛车是否已完成
            for (int i = 0; i < preCity.RacesIds.Count; i++)
            {
                DofinishRace(preCity.RacesIds[i]);
            }
        }
       
        UserProfilePersistence.Instance.AddForceFinishCupIdToUserProfile(cup.ItemId);
        UserProfilePersistence.Instance.AddFinishedCupCongrats(cup.ItemId);
    }

    public void DoFinishAllCup()
    {
        // Finishes only main line cups that are not already finished, then commits and shows the
        // confirmation once, and only if at least one cup changed.
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();
        int cupCount = 0;
        for (int i = 0; i < cups.Count; i++)
        {
            if (!IsMainLineCup(cups[i].ItemId))
            {
                continue;
            }
            if (CheckCupFinished(cups[i]))
            {
                continue;
            }

            DoFinishCup(cups[i]);

            cupCount++;
        }

        if(cupCount > 0)
        {
            UserProfilePersistence.Instance.CommitProfile(false);
            HUIManager.Instance.NormalConfirmation(TextLocalization.Localize("tips"), TextLocalization.Localize("unlock_cup_success"), () =>
            {
                // After the player confirms, the Map scene is reloaded.
                LoadingManager.LoadScene(EProjectScene.Map, 0, false);
            });
        }
    }

    public void DoFinishCurrentLockedCup()
    {
        // When no cup is locked this gets string.Empty, and the null check then skips all work.
        string firstLockCupId = this.GetFirstLockCup();
        Cup firstLockCup = GameItemContainer.Instance.GetGameItem<Cup>(firstLockCupId);
        if (firstLockCup != null)
        {
            // The first locked cup can never be at index 0, because a cup with no previous is
            // always unlocked, so previousCup is set.
            Cup previousCup = GetPrevioursCup(firstLockCupId);
            DoFinishCup(firstLockCup);

            // The previous main line cup is also completed if it is unfinished, so that the cup
            // just unlocked is preceded by a finished cup.
            if (IsMainLineCup(previousCup.ItemId) && !CheckCupFinished(previousCup)) //之前Cup已经完成的赛事依然完成
            {
                DoFinishCup(previousCup);
            }

            UserProfilePersistence.Instance.CommitProfile(false);
            HUIManager.Instance.NormalConfirmation(TextLocalization.Localize("tips"), TextLocalization.Localize("unlock_cup_success"), () =>
            {
                LoadingManager.LoadScene(EProjectScene.Map, 0, false);
            });
        }
    }

    /// <summary>
    /// Only condition slot 1 is read. It returns 0 unless that slot is a Position rule.
    /// </summary>
    public int GetPassRacePosition(string raceId)
    {
        UnlockConfig unlockConfig = Get(raceId);
        if (unlockConfig != null && unlockConfig.ConditionType1 == UnlockConditionType.Position)
        {
            return Convert.ToInt32(unlockConfig.ConditionValue1);
        }
        return 0;
    }

    /// <summary>
    /// A bonus race that is still unfinished while the next race in container order already has a
    /// player record gets its BestPosition raised to the pass position. Then one commit is made if
    /// anything changed.
    /// </summary>
    public void CheckAndFixedBonusRaceInfo()
    {
        List<PlayerRace> playerRaces = PlayerItemContainer.Instance.GetPlayerItemsByType<PlayerRace>();
        bool needCommit = false;
        for (int i = 0; i < playerRaces.Count; i++)
        {
            Race tRace = GameItemContainer.Instance.GetGameItem<Race>(playerRaces[i].BaseGameItemId);
            if (tRace != null)
            {
                City tCity = GameItemContainer.Instance.GetGameItem<City>(tRace.CityId);
                if (tCity.IsBonus)
                {
                    bool isFinished = CheckRaceFinished(tRace);
                    if (!isFinished)
                    {
                        // Null when the race is last, or when the next race's cup is not main
                        // line.
                        Race nextRace = GetNextRaceInAllRace(tRace.ItemId);
                        if (nextRace != null)
                        {
                            PlayerRace nextPlayerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(nextRace.ItemId);
                            if (nextPlayerRace != null)
                            {
                                int passPosition = GetPassRacePosition(tRace.ItemId);
                                if (passPosition != 0)
                                {
                                    if (playerRaces[i].BestPosition > passPosition || playerRaces[i].BestPosition == 0)
                                    {
                                        playerRaces[i].BestPosition = passPosition;
                                        needCommit = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (needCommit)
        {
            UserProfilePersistence.Instance.CommitProfile(false);
        }
    }

    private Race GetNextRaceInAllRace(string raceId)
    {
        List<Race> races = GameItemContainer.Instance.GetItemsOfType<Race>();
        // This mirrors GetNextCupInMainLine: the race after the first id match, taken from the
        // full race list in container order, is returned only if its cup is main line.
        for (int i = 0; i < races.Count - 1; i++)
        {
            if (races[i].ItemId == raceId)
            {
                if (IsMainLineCup(races[i + 1].CupId))
                {
                    return races[i + 1];
                }
                else
                {
                    break;
                }
            }
        }
        return null;
    }

    //////////////////////////////Debug Methods///////////////////////////////////
    public void UnlockAllRace()
    {
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();
        // Goes through every cup except the last one. New race records get position 1 with time
        // 100, and existing ones get a random position: Range(1, 4) on ints gives 1–3.
        for (int i = 0; i < cups.Count - 1; i++)
        {
            bool isPlayed = false;
            Cup cup = cups[i];
            PlayerCup playerCup = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCup>(cups[i].ItemId);
            if (playerCup == null)
            {
                playerCup = new PlayerCup(cup);
                UserProfilePersistence.Instance.AddPlayerCupToUserProfile(playerCup, false, true);
                isPlayed = true;
            }

            for (int j = 0; j < cup.CityIds.Count; j++)
            {
                City city = GameItemContainer.Instance.GetGameItem<City>(cup.CityIds[j]);

                PlayerCity playerCity = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCity>(city.ItemId);
                if (playerCity == null)
                {
                    playerCity = new PlayerCity(city);
                    UserProfilePersistence.Instance.AddPlayerCityToUserProfile(playerCity, true);
                }

                for (int k = 0; k < city.RacesIds.Count; k++)
                {
                    Race race = GameItemContainer.Instance.GetGameItem<Race>(city.RacesIds[k]);
                    PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(race.ItemId);

                    if (playerRace == null)
                    {
                        playerRace = new PlayerRace(race);
                        playerRace.BestPosition = 1;
                        playerRace.BestTime = 100;
                        UserProfilePersistence.Instance.AddPlayerRaceToUserProfile(playerRace, true);
                    }
                    else
                    {
                        playerRace.BestPosition = UnityEngine.Random.Range(1, 4);
                        playerRace.BestTime = 100;
                    }
                }
            }
            // It stops after the first cup that had no PlayerCup record, so one call opens at most
            // one new cup.
            if (isPlayed) break;
        }

        // One commit for all records added or changed, then the Map scene is reloaded.
        UserProfilePersistence.Instance.CommitProfile(false);
        LoadingManager.LoadScene(EProjectScene.Map, 0, false);
    }
}
