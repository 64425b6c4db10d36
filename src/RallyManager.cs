/*
 * Tracks the player's rally (league) progress. At construction it loads rally, award, random-race
 * and race-id-map configs from resources. It caches the server's RallyInfoDown records in
 * m_rallyData and answers unlock, purchase, car-use and progress questions from that cache. Every
 * successful get, buy, reset, end or award request replaces the cache through InitServerData. That
 * call ends locally, in last place, any race that has a car but no result, and then raises
 * OnRallyDataChange. Local standings for the AI opponents are made from shuffled positions and
 * stored in the user profile. If neither a stored standing nor an AI roster exists, the roster is
 * fetched first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using System.Collections;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.player.race;
using com.branevia.platform;
using com.branevia.retroracers;
using UnityEngine.UI;

/// <summary>
/// Callers reach the shared object through Instance. Most queries read m_rallyData, so a rally's
/// data must have arrived from the server before the per-rally checks are asked about it.
/// </summary>
public class RallyManager
{
    /// <summary>
    /// Raised after InitServerData rebuilds the cache, and after the int overload of EndRallyLocal,
    /// even when that overload found no matching race.
    /// </summary>
    public event Action OnRallyDataChange;

    /// <summary>
    /// Raised only by SendGetRallyOnlineCount, and only when the server returns a non-null array.
    /// </summary>
    public event Action<RallyOnlineUser[]> OnRallyOnlineUserChange;

    /// <summary>
    /// Null when the RallyConfig resource fails to load. Otherwise every loaded entry is kept, and
    /// entries with non-empty RacesIds also get RacesIntIds parsed from that JSON text.
    /// </summary>
    private List<RallyConfig> m_configs;
    /// <summary>
    /// Only the first entry is read, by GetFirstRandomRaceIds.
    /// </summary>
    private List<RallyRaceRandomConfig> m_raceRandomConfigs;

    public static RallyManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Reports the first cached rally's id, or 0 before any server data has been stored.
    /// </summary>
    public int CurrentRallyId
    {
        get
        {
            if (m_rallyData != null && m_rallyData.Count > 0)
            {
                return m_rallyData[0].rallyId;
            }
            return 0;
        }
    }


    /// <summary>
    /// Week award rows, returned filtered by RallyId from GetWeekAwardConfigs.
    /// </summary>
    private List<RallyAwardConfig> m_weekAwardConfigs;
    /// <summary>
    /// Filled from the LeagueAwardConfig resource. Each row maps an inclusive position range of one
    /// rally to an award id, as GetRallyAwardId reads it.
    /// </summary>
    private List<RallyAwardConfig> m_rallyAwardConfig;
    /// <summary>
    /// Minimum number of owned cars that CanOpenRally requires on platforms other than Net.
    /// </summary>
    public const int RALLY_NEED_CAR_COUNT = 2;
    public const int FAILTIME = 0;
    public bool GotoGarage;
    /// <summary>
    /// Keys are rally race ids; values are the int ids read from each map entry's RaceStrId, which
    /// are later resolved through RaceManager.GetNameByID.
    /// </summary>
    private Dictionary<int, int> m_raceIdMap = new Dictionary<int, int>();
    /// <summary>
    /// The server cache. InitServerData replaces it wholesale, while SaveCarIdToRaceInfo and
    /// EndRallyLocal change its race entries in place, so local edits last until the next server
    /// response.
    /// </summary>
    private List<RallyInfoDown> m_rallyData = new List<RallyInfoDown>();
    /// <summary>
    /// The static initializer builds the single instance. While it runs, m_instance is still null,
    /// so the constructor's guard lets the configs load.
    /// </summary>
    private static RallyManager m_instance = new RallyManager();

    /// <summary>
    /// Per rally id, the 19 AI players from SendGetAIRally followed by the local player as the last
    /// of 20 entries.
    /// </summary>
    public Dictionary<int, List<PlayerBaceInfo>> RallyPlayers = new Dictionary<int, List<PlayerBaceInfo>>();
    public List<RallyPlayerInfo> CurrentRallyRaceResult = new List<RallyPlayerInfo>();

    /// <summary>
    /// A second construction finds m_instance already set, logs an error and returns, leaving that
    /// object's config lists and race map unloaded.
    /// </summary>
    public RallyManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get UnlockManager");
            return;
        }

        InitConfig();
        InitRallyRaceId();
    }

    #region 初始化 相关

    void InitConfig()
    {
        // Each of the four loads is handled the same way: a null result sets the matching list to
        // null, and the Find-based getters that read that list then cannot run.
        RallyConfig[] orginalConfigs = Resourcer.LoadConfig<RallyConfig>("Data/RallyConfig");
        if (orginalConfigs == null)
        {
            m_configs = null;
        }
        else
        {
            m_configs = new List<RallyConfig>();

            for (int i = 0; i < orginalConfigs.Length; i++)
            {
                // Entries with an empty RacesIds keep whatever RacesIntIds they were loaded with.
                if (!string.IsNullOrEmpty(orginalConfigs[i].RacesIds))
                {
                    orginalConfigs[i].RacesIntIds = JsonMapper.ToObject<int[]>(orginalConfigs[i].RacesIds);
                }

                m_configs.Add(orginalConfigs[i]);
            }
        }

        RallyAwardConfig[] tempWeekAward = Resourcer.LoadConfig<RallyAwardConfig>("Data/RallyWeekAward");
        if (tempWeekAward == null)
        {
            m_weekAwardConfigs = null;
        }
        else
        {
            m_weekAwardConfigs = new List<RallyAwardConfig>(tempWeekAward);
        } 
        
        RallyAwardConfig[] tempLeagueAward = Resourcer.LoadConfig<RallyAwardConfig>("Data/LeagueAwardConfig");
        if (tempLeagueAward == null)
        {
            m_rallyAwardConfig = null;
        }
        else
        {
            m_rallyAwardConfig = new List<RallyAwardConfig>(tempLeagueAward);
        }

        RallyRaceRandomConfig[] tempRandomRace = Resourcer.LoadConfig<RallyRaceRandomConfig>("Data/leagueRandomConfig");
        if (tempRandomRace == null)
        {
            m_raceRandomConfigs = null;
        }
        else
        {
            m_raceRandomConfigs = new List<RallyRaceRandomConfig>(tempRandomRace);
        }
    }

    /// <summary>
    /// Returns null for an unknown rally id. CheckRallyUnlock uses the result without a null check,
    /// so it needs a configured id.
    /// </summary>
    public RallyConfig GetConfig(int p_rallyId)
    {
        return m_configs.Find(p => p.RallyId == p_rallyId);
    }

    /// <summary>
    /// Splits the first random config's racePool on commas, converts each part with Convert.ToInt32
    /// and keeps only the ids RaceManager resolves to a non-empty name. For example, "3,7" with
    /// only 3 known yields one name. A non-numeric part throws FormatException. With no configs the
    /// result is an empty list.
    /// </summary>
    public List<string> GetFirstRandomRaceIds()
    {
        List<string> result = new List<string>();
        if (m_raceRandomConfigs != null)
        {
            if (m_raceRandomConfigs.Count > 0)
            {
                string[] raceIdArray = m_raceRandomConfigs[0].racePool.Split(',');

                for (int i = 0; i < raceIdArray.Length; i++)
                {
                    string raceStrId = RaceManager.instance.GetNameByID(Convert.ToInt32(raceIdArray[i]));
                    if (!string.IsNullOrEmpty(raceStrId))
                    {
                        result.Add(raceStrId);
                    }
                }
            }          
        }
        return result;
    }

    public List<RallyConfig> GetConfigAll()
    {
        return m_configs;
    }

    public List<RallyAwardConfig> GetWeekAwardConfigs(int p_rallyId)
    {
        return m_weekAwardConfigs.FindAll(a => a.RallyId == p_rallyId);
    }

    public List<RallyAwardConfig> GetRallyAwardConfigs(int p_rallyId)
    {
        return m_rallyAwardConfig.FindAll(a => a.RallyId == p_rallyId);
    }

    /// <summary>
    /// Picks the first row of this rally whose inclusive PosMin..PosMax range contains pos. With
    /// rows 1–1 and 2–3, pos 3 returns the second row's AwardId. When no row matches it returns 0,
    /// which SendGetRallyAward treats as no extra award.
    /// </summary>
    public int GetRallyAwardId(int p_rallyId, int pos)
    {
        List<RallyAwardConfig> tempConfigs = m_rallyAwardConfig.FindAll(a => a.RallyId == p_rallyId);
        for (int i = 0; i < tempConfigs.Count; i++)
        {
            if (pos >= tempConfigs[i].PosMin && pos <= tempConfigs[i].PosMax)
            {
                return tempConfigs[i].AwardId;
            }
        }
        return 0;
    }

    /// <summary>
    /// Clears the map and refills it. Assignment through the indexer means a repeated RaceId keeps
    /// the value of the later entry instead of throwing.
    /// </summary>
    void InitRallyRaceId()
    {
        RallyRaceIdMap[] temp = Resourcer.LoadConfig<RallyRaceIdMap>("Data/RallyRaceIdMap");
        m_raceIdMap.Clear();
        if (temp != null)
        {
            for (int i = 0; i < temp.Length; i++)
            {
                m_raceIdMap[temp[i].RaceId] = temp[i].RaceStrId;
            }
        }
    }

    /// <summary>
    /// An unmapped rally race id leaves raceId at 0, since TryGetValue writes the default, and 0 is
    /// then passed to GetNameByID.
    /// </summary>
    public string GetRallyRaceStrId(int p_rallyRaceId)
    {
        int raceId = 0;
        m_raceIdMap.TryGetValue(p_rallyRaceId, out raceId);

        return RaceManager.instance.GetNameByID(raceId);
    }

    /// <summary>
    /// Builds the localized unlock hint for a rally. Only the FinishedRace branch checks whether
    /// the item exists; an unmatched type returns an empty string. The HasCar branch appends
    /// "_name" to the car item name before localizing it.
    /// </summary>
    public string GetRallyOpenConditionDesc(OpenType p_type, string p_value)
    {
        string result = string.Empty;
        if (p_type == OpenType.FinishedRace)
        {
            com.branevia.retroracers.model.item.game.race.Race tempRace = GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.race.Race>(p_value);
            if (tempRace != null)
            {
                result = string.Format(TextLocalization.Localize("rally_open_type_finished_race"), TextLocalization.Localize(tempRace.ItemName));
            }
        }
        else if (p_type == OpenType.OpenCup)
        {
            Cup tempCup = GameItemContainer.Instance.GetGameItem<Cup>(p_value);
            result = string.Format(TextLocalization.Localize("rally_open_type_open_type"), TextLocalization.Localize(tempCup.ItemName));
        }
        else if (p_type == OpenType.HasCar)
        {
            CarModel tempCarModel = GameItemContainer.Instance.GetGameItem<CarModel>(p_value);
            result = string.Format(TextLocalization.Localize("rally_open_type_has_car"), TextLocalization.Localize(tempCarModel.ItemName + "_name"));
        }
        return result;
    }

    #endregion

    public bool IsRallyOpen()
    {
        // The switch defaults to 1, so the rally counts as open unless "is_rally_open" is set to 0
        // or below.
        bool result = HSwitchManager.GetOrDefault("is_rally_open", 1) > 0;
        return result;
    }

    /// <summary>
    /// On the Net platform only the switch matters. Elsewhere the profile must also hold at least
    /// RALLY_NEED_CAR_COUNT cars; for example, 1 owned car returns false.
    /// </summary>
    public bool CanOpenRally()
    {
        if (!IsRallyOpen())
        {
            return false;
        }

        if (CommodityManager.Instance.Platform != PlatformType.Net)
        {
            int carNum = UserProfilePersistence.Instance.UserProfile.Cars.Count;
            return carNum >= RALLY_NEED_CAR_COUNT;
        }
        else
        {
            return true;
        }
    }

    public bool CheckRallyRed()
    {
        // True when the player holds at least one league ticket item.
        int count = ItemManager.Instance.GetItemCount(ItemManager.LEAGUETICKETID);
        return count > 0;
    }

    /// <summary>
    /// True when some bought rally has fewer finished races (state set) than its raceNum. For
    /// example, 2 of 3 races done returns true, while unbought rallies are ignored.
    /// </summary>
    public bool CheckHasUnfinishedRally()
    {
        if (m_rallyData != null && m_rallyData.Count > 0)
        {
            for (int i = 0; i < m_rallyData.Count; i++)
            {
                if (m_rallyData[i].buyState)
                {
                    int tempFinishCount = GetFinishedRaceCount(m_rallyData[i].rallyId);
                    if (tempFinishCount < m_rallyData[i].raceNum)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Matches by userId.ToString() against the given string. Returns null when the roster for the
    /// rally has not been fetched or no player matches.
    /// </summary>
    public PlayerBaceInfo GetRallyPlayer(int rallyID, string userID)
    {
        if (RallyPlayers.ContainsKey(rallyID))
        {
            return RallyPlayers[rallyID].Find(it => it.userId.ToString() == userID);
        }

        return null;
    }

    public RallyInfoDown GetRallyInfo(int p_rallyId)
    {
        return m_rallyData.Find((RallyInfoDown p) => p.rallyId == p_rallyId);
    }

    /// <summary>
    /// Null when the rally is not cached or none of its races has this id.
    /// </summary>
    public RallyRaceInfo GetRaceInfo(int p_rallyId, int p_raceId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            for (int i = 0; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].raceId == p_raceId)
                {
                    return tempInfo.rallyData[i];
                }
            }
        }
        return null;
    }

    /*-----------------------------------------------解锁阶段---------------------------------------------*/
    public bool CheckRallyUnlock(int p_rallyId)
    {
        // The rally's config chooses the rule. FinishedRace needs a player race record with
        // BestPosition above 0. OpenCup defers to UnlockManager. HasCar needs the item to be
        // owned. Any other type is unlocked. The config must exist, because its fields are read
        // directly.
        RallyConfig tempConfig = GetConfig(p_rallyId);
        if (tempConfig.OpenConditionType == OpenType.FinishedRace)
        {
            com.branevia.retroracers.model.item.player.race.PlayerRace tempRace =
                PlayerItemContainer.Instance.GetPlayerItemByTypeId<com.branevia.retroracers.model.item.player.race.PlayerRace>(tempConfig.OpenCondtionValue);
            return tempRace != null && tempRace.BestPosition > 0;
        }
        else if (tempConfig.OpenConditionType == OpenType.OpenCup)
        {
            return UnlockManager.Instance.CheckCupHasUnlock(tempConfig.OpenCondtionValue);
        }
        else if (tempConfig.OpenConditionType == OpenType.HasCar)
        {
            return PlayerItemContainer.Instance.HasPlayerItem(tempConfig.OpenCondtionValue);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Uncached rallies count as not bought.
    /// </summary>
    public bool CheckRallyHasBuy(int p_rallyId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            return tempInfo.buyState;
        }
        return false;
    }

    /// <summary>
    /// A rally counts as started once any of its races has a car id above 0, which
    /// SaveCarIdToRaceInfo sets locally after a successful start request.
    /// </summary>
    public bool CheckRallyHasStart(int p_rallyId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            for (int i = 0; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].carId > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True once any race of the rally has its state flag set, whether by the server or by
    /// EndRallyLocal.
    /// </summary>
    public bool CheckRallyHasScore(int p_rallyId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            for (int i = 0; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].state)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /*-----------------------------------------------解锁阶段---------------------------------------------*/

    #region 进度管理
    public bool CheckRallyHasFinished(int p_rallyId)
    {
        // True only when the cached rally has at least one race and every race has state set. A
        // missing rally or an empty race array gives false.
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            if (tempInfo.rallyData != null && tempInfo.rallyData.Length > 0)
            {
                for (int i = 0; i < tempInfo.rallyData.Length; i++)
                {
                    if (!tempInfo.rallyData[i].state)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Collects, in race order, the string car ids of every race that already has a car.
    /// CheckCarCanUsed uses this list to keep one car per race.
    /// </summary>
    public List<string> GetRallyUsedCar(int p_rallyId)
    {
        List<string> tempUsedCar = new List<string>();
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            for (int i = 0; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].carId > 0)
                {
                    tempUsedCar.Add(CarConfigManager.Instance.GetStrId(tempInfo.rallyData[i].carId));
                }
            }
        }

        return tempUsedCar;
    }

    /// <summary>
    /// Returns the string id of the car already bound to this race, or an empty string when none is
    /// bound or the rally is not cached.
    /// </summary>
    public string GetCurrentRaceCarId(int p_rallyId, int p_raceId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            for (int i = 0; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].raceId == p_raceId && tempInfo.rallyData[i].carId > 0)
                {
                    return CarConfigManager.Instance.GetStrId(tempInfo.rallyData[i].carId);
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// A race with a bound car accepts only that car. Otherwise the car must not be bound to
    /// another race of the rally and must be owned. For example, with car "a" on race 1, asking
    /// about race 2 returns false for "a" and true for an owned "b".
    /// </summary>
    public bool CheckCarCanUsed(int p_rallyId, int p_raceId, string carId)
    {
        string tempCarId = GetCurrentRaceCarId(p_rallyId, p_raceId);
        if (!string.IsNullOrEmpty(tempCarId))
        {
            return tempCarId == carId;
        }
        else
        {
            List<string> usedCarIds = GetRallyUsedCar(p_rallyId);
            if (usedCarIds.Contains(carId))
            {
                return false;
            }
            else
            {
                return PlayerItemContainer.Instance.HasPlayerItem(carId);
            }
        }
    }

    /// <summary>
    /// Unlike the state-based checks, this one judges a race finished by position above 0.
    /// EndRallyLocal sets position 20, so races ended locally also pass.
    /// </summary>
    public bool CheckRallyRaceFinished(int p_rallyId, int p_raceId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo != null)
        {
            for (int i = 0; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].raceId == p_raceId && tempInfo.rallyData[i].position > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// After purchase a race is open if it is the first race, already has a car, or follows a
    /// finished race. With races [11,12,13], race 13 opens once race 12 is finished. An id not in
    /// the array falls back to checking the first race. The rally must be cached, because tempInfo
    /// is used directly.
    /// </summary>
    public bool CheckRallyRaceUnlock(int p_rallyId, int p_raceId)
    {
        bool tempHasBuy = CheckRallyHasBuy(p_rallyId);
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        if (tempInfo.buyState)
        {
            if (tempInfo.rallyData[0].raceId == p_raceId)
            {
                return true;
            }

            for (int i = 0; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].raceId == p_raceId && tempInfo.rallyData[i].carId > 0)
                {
                    return true;
                }
            }

            int tempRaceId = tempInfo.rallyData[0].raceId;
            for (int i = 1; i < tempInfo.rallyData.Length; i++)
            {
                if (tempInfo.rallyData[i].raceId == p_raceId)
                {
                    tempRaceId = tempInfo.rallyData[i - 1].raceId;
                    break;
                }
            }

            if (CheckRallyRaceFinished(p_rallyId, tempRaceId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Requires a cached rally with at least one race.
    /// </summary>
    public int GetFirstRaceId(int p_rallyId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        return tempInfo.rallyData[0].raceId;
    }

    /// <summary>
    /// Indexes with raceNum - 1, so raceNum must not exceed the race array length.
    /// </summary>
    public bool IsLastRace(int p_rallyId, int p_raceId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        return tempInfo.rallyData[tempInfo.raceNum - 1].raceId == p_raceId;
    }

    /// <summary>
    /// The loop stops before the last slot, so the last race and unknown ids both return null.
    /// Otherwise the next race's game item is looked up through its name.
    /// </summary>
    public com.branevia.retroracers.model.item.game.race.Race GetNextRallyRace(int p_rallyId, int p_curRaceId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        for (int i = 0; i < tempInfo.rallyData.Length - 1; i++)
        {
            if (tempInfo.rallyData[i].raceId == p_curRaceId)
            {
                return GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.race.Race>(
                    RaceManager.instance.GetNameByID(tempInfo.rallyData[i + 1].raceId));
            }
        }

        return null;
    }

    /// <summary>
    /// 获得场次当前阶段index
    /// </summary>
    /// <returns></returns>
    public int GetCurrentOpenRaceIndex(int p_rallyId)
    {
        // Returns the index of the first race not finished by position. For example, positions
        // [3,0,0] give 1. It also returns 0 when no data exists or every race is finished, so 0
        // alone does not mean the first race is open.
        RallyInfoDown info = GetRallyInfo(p_rallyId);

        if (null == info)
        {
            return 0;
        }

        RallyRaceInfo[] raceArray = info.rallyData;
        if (null == raceArray || 0 == raceArray.Length)
        {
            return 0;
        }

        for (int i = 0; i < raceArray.Length; i++)
        {
            if (!CheckRallyRaceFinished(p_rallyId, raceArray[i].raceId))
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// 获得场次在杯赛中的index
    /// </summary>
    /// <returns></returns>
    public int GetRaceIndexOfRally(int p_rally, int p_raceId)
    {
        // Returns 0 for an unknown race id, the same value as the first race. The rally must be
        // cached.
        RallyInfoDown info = GetRallyInfo(p_rally);

        for (int i = 0; i < info.rallyData.Length; ++i)
        {
            if (info.rallyData[i].raceId == p_raceId)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Counts races with state set; the rally must be cached, unlike GetFinishedRaceCount's caller
    /// in CheckHasUnfinishedRally, which only asks for cached ids.
    /// </summary>
    public int GetFinishedRaceCount(int p_rallyId)
    {
        RallyInfoDown tempInfo = GetRallyInfo(p_rallyId);
        int result = 0;
        for (int i = 0; i < tempInfo.rallyData.Length; i++)
        {
            if (tempInfo.rallyData[i].state)
            {
                result++;
            }
        }
        return result;
    }

    void DeleteRallyInfo(int p_rallyId)
    {
    }

    /// <summary>
    /// 获取AI使用过的车辆列表
    /// </summary>
    /// <returns>The AI used car I ds.</returns>
    /// <param name="p_rallyId">P rally identifier.</param>
    /// <param name="p_aiUserId">P ai user identifier.</param>
    public List<string> GetAiUsedCarIds(int p_rallyId, string p_aiUserId)
    {
        // Looks up the stored local standing and returns the matching AI's used car list, or a new
        // empty list when no standing or player matches.
        RallyLocalRank resultInfo = GetResultInfo(p_rallyId);
        if (resultInfo != null)
        {
            for (int i = 0; i < resultInfo.PlayerList.Count; i++)
            {
                if (resultInfo.PlayerList[i].BaseInfo.userId == p_aiUserId)
                {
                    return resultInfo.PlayerList[i].UsedCarIds;
                }
            }
        }

        return new List<string>();
    }
    #endregion

    #region Public Function
    public void SetAvatars(List<RawImage> p_images, List<string> p_urls, MonoBehaviour mono)
    {
        // The coroutine runs on the supplied behaviour, so it stops with that component.
        mono.StartCoroutine(SetPhoto(p_images, p_urls, mono));
    }

    IEnumerator SetPhoto(List<RawImage> p_images, List<string> p_urls, MonoBehaviour mono)
    {
        // Pairs images and urls by index up to the shorter list, loading one photo at a time. The
        // loop waits for each callback before incrementing i, so the lambda, which captures i,
        // sets the right image. The loop exits early once mono is disabled.
        int total = Math.Min(p_images.Count, p_urls.Count);
        int i = 0;
        while (mono.enabled && i < total)
        {
            bool finish = false;
            SpriteHelper.LoadPhoto(HDelegateReference.Build<Texture>((Texture texture) =>
            {
                if (p_images[i] != null)
                {
                    p_images[i].texture = texture;
                }
                finish = true;
            }, mono, false), p_urls[i], false);

            while (!finish)
            {
                yield return null;
            }
            i++;
        }
    }

    #endregion

    #region 服务器逻辑

    // 清空上次比赛缓存数据  
    void InitServerData(RallyInfoDown[] serverData)
    {
        // Clears the old cache before replacing it, so a null response leaves it empty. Any race
        // with a car but no state is passed to EndRallyLocal. That records last place and may
        // build local standings. Each rally must carry a non-null rallyData array.
        m_rallyData.Clear();
        if (serverData != null)
        {
            m_rallyData = new List<RallyInfoDown>(serverData);
            for (int i = 0; i < m_rallyData.Count; i++)
            {
                for (int j = 0; j < m_rallyData[i].rallyData.Length; j++)
                {
                    RallyRaceInfo tempRaceInfo = m_rallyData[i].rallyData[j];
                    if (tempRaceInfo.carId > 0 && !tempRaceInfo.state)
                    {
                        EndRallyLocal(m_rallyData[i].rallyId, tempRaceInfo);
                    }
                }
            }
        }
        ActionExtensionMethods.SafeCall(OnRallyDataChange);
    }

    /// <summary>
    /// The loading mask is shown and hidden only when showMask is true. On success the cache is
    /// rebuilt before p_successAction runs, so the callback sees fresh data.
    /// </summary>
    public void SendGetRally(Action p_successAction, Action p_failAction, bool showMask = true)
    {
        if (showMask)
        {
            HUIManager.Instance.ShowLoadingMask(true, true);
        }
        CmdUp tempCmd = new CmdUp(true);
        HClientManager.instance.SendByAuthenticate<RallyInfoDown[]>(HClientManager.URL_RALLY_GET, tempCmd, (isSuccess, data) =>
        {
            if (showMask)
            {
                HUIManager.Instance.ShowLoadingMask(false, true);
            }
            if (isSuccess && data.code == 0)
            {
                InitServerData(data.data);
                ActionExtensionMethods.SafeCall(p_successAction);
            }
            else
            {
                HDebug.Log("----SendGetRally false----------");
                ActionExtensionMethods.SafeCall(p_failAction);
            }
        });
    }

    /// <summary>
    /// Accepts the response only when it holds exactly 19 AI players. They are copied into new
    /// PlayerBaceInfo objects and the local account is appended as entry 20. Any other count or a
    /// failure reports false and leaves RallyPlayers unchanged.
    /// </summary>
    public void SendGetAIRally(int p_rallyId, Action<bool> callBack = null)
    {
        HUIManager.Instance.ShowLoadingMask(true, true);
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("rallyId", p_rallyId);
        HClientManager.instance.SendByAuthenticate<PlayerBaceInfo[]>(HClientManager.URL_RALLY_GETAI, tempCmd, (isSuccess, data) =>
        {
            HUIManager.Instance.ShowLoadingMask(false, true);
            if (isSuccess && data.code == 0)
            {
                if (data.data != null && data.data.Length == 19)
                {
                    List<PlayerBaceInfo> tempList = new List<PlayerBaceInfo>();
                    for (int i = 0; i < data.data.Length; i++)
                    {
                        tempList.Add(new PlayerBaceInfo(data.data[i].userId
                                                         , data.data[i].nickname, data.data[i].avatar, data.data[i].IsVip));
                    }

                    tempList.Add(new PlayerBaceInfo(HAccountManager.Instance.UserId
                                                     , HAccountManager.Instance.Nickname
                                                     , HAccountManager.Instance.Avatar
                                                    , (int)UserProfilePersistence.Instance.UserProfile.IsVip));

                    RallyPlayers[p_rallyId] = tempList;
                    ActionExtensionMethods.SafeCall(callBack, true);
                }
                else
                {
                    ActionExtensionMethods.SafeCall(callBack, false);
                }
            }
            else
            {
                ActionExtensionMethods.SafeCall(callBack, false);
            }
        });
    }

    /// <summary>
    /// On success the cache is rebuilt and BuySuccess runs first. Then the stored local standing
    /// for the rally is deleted, so the next locally ended race builds new AI positions. A failure
    /// only shows a connection error.
    /// </summary>
    public void SendBuyRally(int p_rallyId, HDelegateReference BuySuccess)
    {
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("rallyId", p_rallyId);

        HUIManager.Instance.ShowLoadingMask(true, true);
        HClientManager.instance.SendByAuthenticate<RallyInfoDown[]>(HClientManager.URL_RALLY_BUY, tempCmd, (isSuccess, data) =>
        {
            HUIManager.Instance.ShowLoadingMask(false, true);
            if (isSuccess && data.code == 0)
            {
                InitServerData(data.data);
                ActionExtensionMethods.SafeCall(BuySuccess);
                DeleteRallyLocalResult(p_rallyId);
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"),
                      TextLocalization.Localize("connect_error_content")
                      , null, 1, null);

                HDebug.Log("....buy....fail....");
            }
        }
        );
    }

    /// <summary>
    /// Sends the race and car chosen in StaticData. On success the response data is not stored;
    /// only the cached race gets the car id through SaveCarIdToRaceInfo, which is what later marks
    /// the rally as started.
    /// </summary>
    public void SendStartRally(HDelegateReference StartSuccess)
    {
        CmdUp tempCmd = new CmdUp(true);
        int carId = CarConfigManager.Instance.GetIntId(StaticData.CarId);
        tempCmd.Add("rallyId", StaticData.RallyId);
        tempCmd.Add("raceId", StaticData.RallyRaceId);
        tempCmd.Add("carId", carId);

        HUIManager.Instance.ShowLoadingMask(true, true);
        HClientManager.instance.SendByAuthenticate<RallyInfoDown[]>(HClientManager.URL_RALLY_START, tempCmd, (isSuccess, data) =>
        {
            HUIManager.Instance.ShowLoadingMask(false, true);
            if (isSuccess && data.code == 0)
            {
                SaveCarIdToRaceInfo(StaticData.RallyId, StaticData.RallyRaceId, carId);
                ActionExtensionMethods.SafeCall(StartSuccess);
            }
            else
            {
                HDebug.Log("....SendStartRally....fail....");
                ModalManager.AddModal(TextLocalization.Localize("tips"),
                TextLocalization.Localize("rally_start_error_tip")
                , null, 1, null);
            }
        });
    }

    /// <summary>
    /// Runs without a loading mask. On success it rebuilds the cache before calling StartSuccess.
    /// </summary>
    public void SendResetRally(int p_rallyId, Action StartSuccess)
    {
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("rallyId", p_rallyId);

        HClientManager.instance.SendByAuthenticate<RallyInfoDown[]>(HClientManager.URL_RALLY_RESET, tempCmd, (isSuccess, data) =>
        {
            if (isSuccess && data.code == 0)
            {
                InitServerData(data.data);
                ActionExtensionMethods.SafeCall(StartSuccess);
            }
            else
            {
                HDebug.Log("....SendResetRally....fail....");
                ModalManager.AddModal(TextLocalization.Localize("tips"),
                TextLocalization.Localize("rally_reset_error")
                , null, 1, null);
            }
        });
    }

    /// <summary>
    /// Does nothing when the race is not in the cache.
    /// </summary>
    public void SaveCarIdToRaceInfo(int p_rallyId, int p_raceId, int p_carId)
    {
        RallyRaceInfo tempRaceInfo = GetRaceInfo(p_rallyId, p_raceId);
        if (tempRaceInfo != null)
        {
            tempRaceInfo.carId = p_carId;
        }
    }

    /// <summary>
    /// Raises OnRallyDataChange even when the race was not found, so listeners refresh either way.
    /// </summary>
    public void EndRallyLocal(int p_rallyId, int p_raceId)
    {
        RallyRaceInfo tempRaceInfo = GetRaceInfo(p_rallyId, p_raceId);
        if (tempRaceInfo != null)
        {
            EndRallyLocal(p_rallyId, tempRaceInfo);
        }
        ActionExtensionMethods.SafeCall(OnRallyDataChange);
    }

    /// <summary>
    /// Acts only on a race with a car and no result. It marks the race finished at position 20 and
    /// zeroes every reward field. Then, unless the profile already holds a standing for this race,
    /// it saves local standings. If neither a stored standing nor a roster exists, it fetches the
    /// AI roster first and saves only when that fetch succeeds.
    /// </summary>
    public void EndRallyLocal(int p_rallyId, RallyRaceInfo p_raceInfo)
    {
        if (p_raceInfo.carId > 0 && !p_raceInfo.state)
        {
            p_raceInfo.state = true;
            // Last of the 20 entrants (19 AI plus the player); GetRallyScore(20) gives 0 points.
            p_raceInfo.position = 20;
            p_raceInfo.time = 0;
            p_raceInfo.score = 0;
            p_raceInfo.exp = 0;
            p_raceInfo.gameCoin = 0;
            p_raceInfo.coinWish = 0f;
            p_raceInfo.coinLevel = 0f;
            p_raceInfo.expWish = 0f;
            p_raceInfo.fuelCoin = 0;
            p_raceInfo.tokenCoin = 0;

            p_raceInfo.positionCoin = 0;

            if (UserProfilePersistence.Instance.HadAddLocalRank(p_rallyId, p_raceInfo.raceId))
            {
                return;
            }

            RallyLocalRank resultInfo = GetResultInfo(p_rallyId);

            if (resultInfo == null && !RallyManager.Instance.RallyPlayers.ContainsKey(p_rallyId))
            {
                SendGetAIRally(p_rallyId, (success) =>
                {
                    if (success)
                    {
                        SaveLocalRank(p_rallyId, p_raceInfo.raceId, p_raceInfo.carId);
                    }
                });
            }
            else
            {
                SaveLocalRank(p_rallyId, p_raceInfo.raceId, p_raceInfo.carId);
            }
        }
    }

    /// <summary>
    /// Returns the integers in [starIndex, endIndex) in shuffled order, drawing and removing one at
    /// random each pass. For example, (3,6) may give [5,3,4]. An empty or reversed range returns
    /// null.
    /// </summary>
    public List<int> GetRandomList(int starIndex, int endIndex)
    {
        if (endIndex - starIndex <= 0)
        {
            return null;
        }

        List<int> tempList = new List<int>();
        List<int> list = new List<int>();

        for (int i = starIndex; i < endIndex; i++)
        {
            tempList.Add(i);
        }

        System.Random tempRandom = new System.Random();

        while (tempList.Count > 0)
        {
            int tempIndex = tempRandom.Next(0, tempList.Count);
            list.Add(tempList[tempIndex]);
            tempList.RemoveAt(tempIndex);
        }

        return list;
    }

    /// <summary>
    /// Shuffles 0..Lenght-1 with UnityEngine.Random. A length of 0 or less returns an empty list.
    /// </summary>
    public List<int> GetRandomListIndex(int Lenght)
    {
        List<int> randomList = new List<int>();
        List<int> intList = new List<int>();

        for (int i = 0; i < Lenght; i++)
        {
            intList.Add(i);
        }

        while (intList.Count > 0)
        {
            int thisID = UnityEngine.Random.Range(0, intList.Count);
            randomList.Add(intList[thisID]);
            intList.RemoveAt(thisID);
        }
        return randomList;
    }


    /// <summary>
    /// Builds a 20-player result where the local player is always 20th and AI players get positions
    /// 1–19 from a shuffled pool. The lists are saved to the profile and committed.
    /// </summary>
    void SaveLocalRank(int p_rallyId, int p_rallyRaceId, int p_carId)
    {
        List<RallyPlayerInfo> rallyPlayers = new List<RallyPlayerInfo>();

        // 根据比赛的结果信息，返回RallyInfo信息
        RallyLocalRank tempResultInfo = GetResultInfo(p_rallyId);
        if (tempResultInfo != null)
        {
            List<int> indexList = new List<int>();
            // The four shuffled tiers join into 19 slots: the first three AI in PlayerList order
            // get 1–3, the next three get 4–6, the next four get 7–10, and the rest get 11–19. An
            // AI's position therefore depends on its place in the stored list.
            List<int> thridOneList = GetRandomList(0, 3);
            List<int> thridTwoList = GetRandomList(3, 6);
            List<int> thridThreeList = GetRandomList(6, 10);
            List<int> thridFourList = GetRandomList(10, 19);

            indexList.AddRange(thridOneList);
            indexList.AddRange(thridTwoList);
            indexList.AddRange(thridThreeList);
            indexList.AddRange(thridFourList);
            int tempIndex = 0;

            for (int i = 0; i < tempResultInfo.PlayerList.Count; i++)
            {
                // Every entry, AI included, records the local player's car id.
                string thisCarId = CarConfigManager.Instance.GetStrId(p_carId);
                int postion;
                PlayerBaceInfo tempBaceInfo = tempResultInfo.PlayerList[i].BaseInfo;
                if (tempBaceInfo.userId != HAccountManager.Instance.UserId)
                {
                    postion = indexList[tempIndex++] + 1;
                }
                else
                {
                    postion = 20;
                }

                RallyPlayerInfo tempPlayer = new RallyPlayerInfo(tempBaceInfo,
                                                                         postion,
                                                                         0.0f, //电量  
                                                                         RallyManager.Instance.GetRallyScore(postion), //积分
                                                                         thisCarId);
                rallyPlayers.Add(tempPlayer);
            }

            RallyManager.Instance.SaveRallyResultToUserProfile(p_rallyId, p_rallyRaceId, rallyPlayers);

            UserProfilePersistence.Instance.CommitProfile(false);
        }
        else
        {
            // EndRallyLocal reaches this branch only when the roster for the rally is present,
            // because it fetches the roster first whenever no standing is stored.
            List<PlayerBaceInfo> tempInfoList = RallyManager.Instance.RallyPlayers[p_rallyId];
            if (tempInfoList != null && tempInfoList.Count > 0)
            {
                // With no stored standing, the 19 AI positions are one full shuffle with no tiers.
                List<int> randomList = GetRandomListIndex(19);
                int tempIndex = 0;
                for (int i = 0; i < tempInfoList.Count; i++)
                {
                    string thisCarId = CarConfigManager.Instance.GetStrId(p_carId);
                    int postion;
                    if (tempInfoList[i].userId != HAccountManager.Instance.UserId)
                    {
                        postion = randomList[tempIndex++] + 1;
                    }
                    else
                    {
                        postion = 20;
                    }

                    RallyPlayerInfo tempPlayer = new RallyPlayerInfo(tempInfoList[i],
                                                                             postion,
                                                                             0.0f, //电量  
                                                                             RallyManager.Instance.GetRallyScore(postion), //积分
                                                                             thisCarId);
                    rallyPlayers.Add(tempPlayer);
                }

                RallyManager.Instance.SaveRallyResultToUserProfile(p_rallyId, p_rallyRaceId, rallyPlayers);

                UserProfilePersistence.Instance.CommitProfile(false);
            }
        }
    }

    /// <summary>
    /// Reports the full result of the race in StaticData.RallyId to the server. On success the
    /// cache is rebuilt and onComplete gets true. Codes -1 to -4 show a connection error, and other
    /// failures show a data error. Both dialogs load the Map scene and report false only when
    /// confirmed.
    /// </summary>
    public void SendEndRally(RallyRaceInfo p_playerInfo, Action<bool> onComplete)
    {
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("rallyId", StaticData.RallyId);
        tempCmd.Add("raceId", p_playerInfo.raceId);
        tempCmd.Add("carId", p_playerInfo.carId);
        tempCmd.Add("position", p_playerInfo.position);
        tempCmd.Add("time", p_playerInfo.time);
        tempCmd.Add("score", p_playerInfo.score);
        tempCmd.Add("exp", p_playerInfo.exp);
        tempCmd.Add("gameCoin", p_playerInfo.gameCoin);
        tempCmd.Add("coinWish", p_playerInfo.coinWish);
        tempCmd.Add("expWish", p_playerInfo.expWish);
        tempCmd.Add("coinLevel", p_playerInfo.coinLevel);
        tempCmd.Add("fuelCoin", p_playerInfo.fuelCoin);
        tempCmd.Add("tokenCoin", p_playerInfo.tokenCoin);
        tempCmd.Add("positionCoin", p_playerInfo.positionCoin);

        HClientManager.instance.SendByAuthenticate<RallyInfoDown[]>(HClientManager.URL_RALLY_END, tempCmd, (isSuccess, data) =>
        {
            if (isSuccess && data.code == 0)
            {
                InitServerData(data.data);
                ActionExtensionMethods.SafeCall(onComplete, true);
            }
            else if (data.code == -1 || data.code == -2 || data.code == -3 || data.code == -4)
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"),
                                       TextLocalization.Localize("connect_error_content"),
                                       () => { LoadingManager.LoadScene(EProjectScene.Map, 0f, true); ActionExtensionMethods.SafeCall(onComplete, false); }, 1, null);
            }
            else
            {
                HDebug.Log("....SendEndRally....fail....");
                ModalManager.AddModal(TextLocalization.Localize("tips"),
                TextLocalization.Localize("pve_data_error")
                    , () => { LoadingManager.LoadScene(EProjectScene.Map, 0f, true); ActionExtensionMethods.SafeCall(onComplete, false); }, 1, null);
            }
        });
    }

    public void SendGetRallyRank(int p_rallyId, Action<RankInfo> p_rankSuccess)
    {
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("rallyId", p_rallyId);

        // Failure shows a modal and never calls p_rankSuccess.
        HClientManager.instance.SendByAuthenticate<RankInfo>(HClientManager.URL_RALLY_GETRANK, tempCmd, (isSuccess, data) =>
        {
            if (isSuccess && data.code == 0)
            {
                RankInfo rankInfo = data.data;
                ActionExtensionMethods.SafeCall(p_rankSuccess, rankInfo);
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"),
                TextLocalization.Localize("rally_get_rank_error_tip")
                , null, 1, null);
            }
        });
    }

    // 获取礼包
    public void SendGetRallyAward(int p_rallyId, int pos, HDelegateReference p_afterShowAward, HDelegateReference p_beforeShowAward)
    {
        // The granted reward is the position award for pos plus coin and exp totals summed from
        // the cached races with their multipliers.
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("rallyId", p_rallyId);
        tempCmd.Add("position", pos);

        HClientManager.instance.SendByAuthenticate<RallyInfoDown[]>(HClientManager.URL_RALLY_GETAWARD, tempCmd, (isSuccess, data) =>
            {
                if (isSuccess && data.code == 0 && data.data != null)
                {
                    // 计算比赛中加成
                    int addCoin = 0;
                    int addExp = 0;
                    // Reads the cache before InitServerData replaces it, so the totals and the
                    // rallyInfo shown in the detail panel come from the data as it was before the
                    // award.
                    RallyInfoDown rallyInfo = GetRallyInfo(p_rallyId);
                    RallyRaceInfo[] rallyRaceInfos = rallyInfo.rallyData;
                    for (int i = 0; i < rallyRaceInfos.Length; i++)
                    {
                        // 基础金钱
                        int levelCoin = Mathf.CeilToInt(rallyRaceInfos[i].gameCoin * rallyRaceInfos[i].coinLevel);
                        int coinWishValue = Mathf.CeilToInt(rallyRaceInfos[i].gameCoin * rallyRaceInfos[i].coinWish);
                        addCoin += rallyRaceInfos[i].gameCoin + levelCoin + coinWishValue;

                        // 经验 
                        int expWish = Mathf.CeilToInt(rallyRaceInfos[i].exp * rallyRaceInfos[i].expWish);
                        addExp += rallyRaceInfos[i].exp + expWish;
                    }

                    //附加奖励计算
                    int awardId = GetRallyAwardId(p_rallyId, pos);
                    FreeGiftResource award = new FreeGiftResource();
                    if (awardId > 0)
                    {
                        award = CommonAwardManager.Instance.GetAward(awardId);
                    }

                    award.coin += addCoin;
                    award.exp += addExp;

                    // 删除比赛里面记录的内容
                    DeleteRallyLocalResult(p_rallyId);
                    StaticData.RallyRaceId = 0;

                    // 领取到附加奖励后改变服务器传递下来的值
                    InitServerData(data.data);

                    // The profile is committed whether or not AddItems reports a change. A false
                    // result shows a hint and skips the reward panel.
                    bool dataChanged = ItemManager.Instance.AddItems
                                           (award, DlogMoneyFlowReason.Rally, DlogItemFlowReason.Rally, true);

                    if (dataChanged)
                    {

                        ActionExtensionMethods.SafeCall(p_beforeShowAward);

                        // The first callback forwards to p_afterShowAward. The second plays a UI
                        // sound and opens the detail panel with the position, the pre-award rally
                        // info, the award and its id.
                        HUIManager.Instance.ShowItemRewardsPanel(award, () => { ActionExtensionMethods.SafeCall(p_afterShowAward); },
                            (go) =>
                            {
                                Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu",false);
                                HUIManager.Instance.ShowRallyAwardDetailPanel(pos, rallyInfo, award, awardId);
                            });
                    }
                    else
                    {
                        HHintPanel.Show(TextLocalization.Localize("redeem_fail"), 3.0f);
                        ActionExtensionMethods.SafeCall(p_afterShowAward);
                    }

                    UserProfilePersistence.Instance.CommitProfile(false);
                }
                else
                {
                    ModalManager.AddModal(TextLocalization.Localize("award_get"),
                                          TextLocalization.Localize("award_fail"),
                                          () =>
                                          {
                                              ActionExtensionMethods.SafeCall(p_afterShowAward);
                                          }, 1, null);
                    HDebug.Log("----SendGetRallyAward------faild----");
                }
            });
    }

    public void SendGetRallyOnlineCount()
    {
        CmdUp tempCmd = new CmdUp(true);
        HClientManager.instance.SendByAuthenticate<RallyOnlineUser[]>(HClientManager.URL_RALLY_ONLINE, tempCmd, (isSuccess, data) =>
        {
            // A null array counts as failure and is only logged.
            if (isSuccess && data.code == 0 && data.data != null)
            {
                ActionExtensionMethods.SafeCall(OnRallyOnlineUserChange, data.data);
            }
            else
            {
                HDebug.Log("----SendGetRallyOnlineCount false----------");
            }
        });
    }

    public void SaveRallyResultToUserProfile(int p_rallyId, int p_raceId, List<RallyPlayerInfo> p_players)
    {
        // Stores the players under the rally and race in the profile, which HadAddLocalRank and
        // GetRallyLocalRank read later.
        UserProfilePersistence.Instance.AddRallyResultToUserProfile(p_rallyId, p_raceId, p_players, false);
    }

    public RallyLocalRank GetResultInfo(int p_rallyId)
    {
        RallyLocalRank rallyInfo = UserProfilePersistence.Instance.GetRallyLocalRank(p_rallyId);
        return rallyInfo;
    }

    void DeleteRallyLocalResult(int p_rallyId)
    {
        UserProfilePersistence.Instance.DeleteRallyRocalRank(p_rallyId);
    }

    /// <summary>
    /// Maps positions 1–8 to 10, 8, 6, 5, 4, 3, 2 and 1 points. Every other position, including 20
    /// and 0, scores 0.
    /// </summary>
    public int GetRallyScore(int postion)
    {
        int result = 0;
        switch (postion)
        {
            case 1:
                result = 10;
                break;
            case 2:
                result = 8;
                break;
            case 3:
                result = 6;
                break;
            case 4:
                result = 5;
                break;
            case 5:
                result = 4;
                break;
            case 6:
                result = 3;
                break;
            case 7:
                result = 2;
                break;
            case 8:
                result = 1;
                break;
        }
        return result;
    }

    /// <summary>
    /// 比较比赛成绩
    /// </summary>
    /// <returns></returns>
    public int CompareScore(string scoreStr1, string scoreStr2)
    {
        // Trims outer commas and splits each comma-separated score list. The shorter list is
        // padded with zeros, both are sorted descending and compared slot by slot. The result is
        // negative when the first string ranks higher. For example, "10,6" against "8,8,1"
        // compares [10,6,0] with [8,8,1] and returns -1. Each string must hold at least one
        // number, because an empty part fails Convert.ToInt32.
        string[] scoreArray1 = scoreStr1.Trim(new char[] { ',' }).Split(',');
        string[] scoreArray2 = scoreStr2.Trim(new char[] { ',' }).Split(',');

        List<int> scoreList1 = new List<int>();
        List<int> scoreList2 = new List<int>();

        int maxLenght = Math.Max(scoreArray1.Length, scoreArray2.Length);

        for (int i = 0; i < maxLenght; i++)
        {
            if (i < scoreArray1.Length)
            {
                scoreList1.Add(Convert.ToInt32(scoreArray1[i]));
            }
            else
            {
                scoreList1.Add(0);
            }

            if (i < scoreArray2.Length)
            {
                scoreList2.Add(Convert.ToInt32(scoreArray2[i]));
            }
            else
            {
                scoreList2.Add(0);
            }
        }

        scoreList1.Sort((p1, p2) => { return p2.CompareTo(p1); });
        scoreList2.Sort((p1, p2) => { return p2.CompareTo(p1); });

        for (int i = 0; i < scoreList1.Count; i++)
        {
            if (scoreList1[i] != scoreList2[i])
            {
                return scoreList2[i].CompareTo(scoreList1[i]);
            }
        }

        return 0;
    }

    public int GetRallyScoreQuadraticSum(string scoreStr)
    {
        // Sums the square of each comma-separated value, so "10,8" gives 100 + 64 = 164. Squaring
        // favours a few high race scores over many small ones.
        string[] scoreArray = scoreStr.Trim(new char[] { ',' }).Split(',');

        int result = 0;

        for (int i = 0; i < scoreArray.Length; i++)
        {
            int tempValue = Convert.ToInt32(scoreArray[i]);
            result = result + (tempValue * tempValue);
        }

        return result;
    }

    #endregion

}
