/*
 * Runs the arena (ranked rally) feature from a single static instance. It loads the rally list,
 * weekly award table and per-scene AI car tables from config resources once, then answers
 * ordering, unlock, free-entry and weekly-participation questions. These answers come from
 * per-rally PlayerArena records in the persisted user profile, which SaveArenaInfo and
 * SaveArenaWin write. It also sends authenticated server requests for an AI opponent, online arena
 * info, result commits and rankings, caching the first two replies in fields for later getters.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ArenaManager
{
    /// <summary>
    /// Only the static field initializer gets a loaded instance: at that moment m_instance is still
    /// null, so configs and the race id map load. Any later "new ArenaManager()" sees the existing
    /// instance, logs an error and returns with every config list left unloaded.
    /// </summary>
    public ArenaManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get UnlockManager");
            return;
        }

        InitConfig();
        InitRallyRaceId();
    }

    public static ArenaManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Built during type initialization, so the config resources load the first time Instance (or
    /// any static member) is touched.
    /// </summary>
    private static readonly ArenaManager m_instance = new ArenaManager();

    private List<RallyConfig> m_configs;
    private List<RallyAwardConfig> m_weekAwardConfigs;
    private List<ArenaRaceConfig> m_raceConfigs;

    /*配置id对应room服务器上存的id*/
    private Dictionary<int, int> m_raceIdMap = new Dictionary<int, int>();
    /*arena真实玩家的基本信息*/
    private List<ArenaOnlineDown> m_serverArenaInfo = new List<ArenaOnlineDown>();
    /*arena信息有数据的话说明是真实玩家*/
    private PlayerBaceInfo m_currentAi = null;
    /*arena非真实玩家，模拟ai的车*/
    public string CurrentAiCarId = string.Empty;
    // arena地图排名跳到Arena地图
    public bool MapToArena = false;

    /// <summary>
    /// Fills the three config lists. Each list stays null when its resource fails to load.
    /// Otherwise, rows whose JSON strings hold arrays are parsed here so later lookups use typed
    /// arrays.
    /// </summary>
    private void InitConfig()
    {
        RallyConfig[] configs = Resourcer.LoadConfig<RallyConfig>("Data/arenaConfig");
        if (configs == null)
        {
            m_configs = null;
        }
        else
        {
            m_configs = new List<RallyConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                // RacesIds is a JSON array string such as "[1,2,3]", stored as int[] on the same
                // row object.
                configs[i].RacesIntIds = JsonMapper.ToObject<int[]>(configs[i].RacesIds);
                m_configs.Add(configs[i]);
            }
        }

        RallyAwardConfig[] weekAwardConfigs = Resourcer.LoadConfig<RallyAwardConfig>("Data/arenaWeekAward");

        if (weekAwardConfigs == null)
        {
            m_weekAwardConfigs = null;
        }
        else
        {
            m_weekAwardConfigs = new List<RallyAwardConfig>(weekAwardConfigs);
        }

        ArenaRaceConfig[] raceConfigs = Resourcer.LoadConfig<ArenaRaceConfig>("Data/ArenaRaceConfig");

        if (raceConfigs == null)
        {
            m_raceConfigs = null;
        }
        else
        {
            m_raceConfigs = new List<ArenaRaceConfig>();
            for (int i = 0; i < raceConfigs.Length; i++)
            {
                // AiModels and AiModelsWeight are parsed from two separate JSON strings but are
                // read by index together in GetArenaAiModel, so both arrays need the same length
                // and order.
                raceConfigs[i].AiModels = JsonMapper.ToObject<string[]>(raceConfigs[i].CustomModelRange);
                raceConfigs[i].AiModelsWeight = JsonMapper.ToObject<int[]>(raceConfigs[i].CustomModelRangeWeight);
                m_raceConfigs.Add(raceConfigs[i]);
            }
        }
    }

    /// <summary>
    /// 获得排位赛的配置
    /// </summary>
    /// <param name="p_rallyId"></param>
    /// <returns></returns>
    public RallyConfig GetConfig(int p_rallyId)
    {
        // List.Find returns null when no rally has this id.
        var result = m_configs.Find(p => { return p.RallyId == p_rallyId; });
        return result;
    }

    /// <summary>
    /// Returns the rally just before the given one in config order, or null when the id is first or
    /// absent. Example: ids [10, 20, 30] give GetLastConfig(20) = 10 and GetLastConfig(10) = null.
    /// CheckArenaUnlock uses this to find the rally that must be won first.
    /// </summary>
    public RallyConfig GetLastConfig(int p_rallyId)
    {
        for (int i = 0; i < m_configs.Count; i++)
        {
            if (m_configs[i].RallyId == p_rallyId && i > 0)
            {
                return m_configs[i - 1];
            }
        }

        return null;
    }

    /// <summary>
    /// Mirror of GetLastConfig: ids [10, 20, 30] give GetNextConfig(20) = 30 and GetNextConfig(30)
    /// = null.
    /// </summary>
    public RallyConfig GetNextConfig(int p_rallyId)
    {
        for (int i = 0; i < m_configs.Count; i++)
        {
            if (m_configs[i].RallyId == p_rallyId && i < m_configs.Count - 1)
            {
                return m_configs[i + 1];
            }
        }

        return null;
    }

    /// <summary>
    /// 获取全部排位赛的配置
    /// </summary>
    /// <returns></returns>
    public List<RallyConfig> GetConfigAll()
    {
        // Returns the live list itself, so callers that modify it change what every other lookup
        // here sees.
        return m_configs;
    }

    /// <summary>
    /// 获得周奖励配置
    /// </summary>
    /// <param name="p_rallyId"></param>
    /// <returns></returns>
    public List<RallyAwardConfig> GetWeekAwardConfigs(int p_rallyId)
    {
        // FindAll always returns a list, which is empty when the rally has no award rows.
        var result = m_weekAwardConfigs.FindAll(a => { return a.RallyId == p_rallyId; });
        return result;
    }

    /// <summary>
    /// 配置id映射到服务器的id
    /// </summary>
    private void InitRallyRaceId()
    {
        RallyRaceIdMap[] mapConfigs = Resourcer.LoadConfig<RallyRaceIdMap>("Data/arenaRaceIdMap");
        m_raceIdMap.Clear();
        if (mapConfigs != null)
        {
            for (int i = 0; i < mapConfigs.Length; i++)
            {
                m_raceIdMap[mapConfigs[i].RaceId] = mapConfigs[i].RaceStrId;
            }
        }
    }

    /// <summary>
    /// Maps a config race id to its room-server id, then to a race name through RaceManager. An id
    /// missing from the map leaves raceId at 0 from TryGetValue, and 0 is what gets passed on.
    /// </summary>
    public string GetRallyRaceStrId(int p_rallyRaceId)
    {
        int raceId = 0;
        m_raceIdMap.TryGetValue(p_rallyRaceId, out raceId);
        string raceStrId = RaceManager.instance.GetNameByID(raceId);
        return raceStrId;
    }

    /// <summary>
    /// arena总开关是否开启
    /// </summary>
    /// <returns></returns>
    public bool IsArenaOpen()
    {
        // The switch defaults to 1 when absent, so the arena counts as open unless the server
        // explicitly sets 0 or less.
        bool isOpen = HSwitchManager.GetOrDefault("is_arena_open", 1) > 0;
        return isOpen;
    }

    /// <summary>
    /// The global switch is checked first, so the player level is not consulted while the arena is
    /// switched off.
    /// </summary>
    public bool CanOpenArena()
    {
        if (!IsArenaOpen())
        {
            return false;
        }

        return CheckArenaLevel();
    }


    public bool CheckArenaLevel()
    {
        // Missing switch defaults to level 1. Example: needLevel 5 with player level 5 passes,
        // level 4 fails.
        int needLevel = HSwitchManager.GetOrDefault("arena_open_level", 1);
        int currentLevel = ExpManager.Instance.GetPlayerLevel();
        return currentLevel >= needLevel;
    }
    /// <summary>
    /// 检查是否还有免费次数
    /// </summary>
    /// <returns></returns>
    public bool HasFreeCount()
    {
        if (m_configs != null && m_configs.Count > 0)
        {
            for (int i = 0; i < m_configs.Count; i++)
            {
                long time = GetFreeTimeSeconds(m_configs[i].RallyId);
                if (time <= 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True only when this rally has a profile record whose startTime, written by SaveArenaInfo,
    /// falls in the current Monday-to-Sunday week.
    /// </summary>
    public bool IsStartArena(int rallyId)
    {
        var listArena = UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo;
        if (listArena != null)
        {
            var data = listArena.Find(p => { return p.rallyId == rallyId;});
            if (data != null)
            {
                return CheckTimeInThisWeek(data.startTime);
            }
        }
        return false;
    }


    /// <summary>
    /// A lastFreeTime of 0 (no record, no list, or never a free entry) is the marker
    /// GetFreeTimeSeconds reads as "free now".
    /// </summary>
    public long GetLastFreeTime(int rallyId)
    {
        var listArena = UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo;
        if (listArena != null)
        {
            var data = listArena.Find(p => { return p.rallyId == rallyId;});
            if (data != null)
            {
                return data.lastFreeTime;
            }
            else
            {
                return 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// Remaining cooldown is last free use + the rally's FreeTime - now, in the units of nativeNow
    /// and FreeTime. Example: lastFreeTime 1000, FreeTime 3600, now 2000 gives 2600 left, and now
    /// 5000 gives -400, which callers treat as available.
    /// </summary>
    public long GetFreeTimeSeconds(int rallyId)
    {
        var config = GetConfig(rallyId);
        long lastFreeTime = GetLastFreeTime(rallyId);
        if (lastFreeTime == 0)
        {
            return 0;
        }
        long endTime = HTimeManager.instance.nativeNow;
        return lastFreeTime + config.FreeTime - endTime;
    }

    /// <summary>
    /// 获取排位赛下一次能免费的剩余时间
    /// </summary>
    /// <returns></returns>
    public long GetMinFreeTimeSeconds()
    {
        long leftTime = Int64.MaxValue;
        for (int i = 0; i < m_configs.Count; i++)
        {
            long currentTime = GetFreeTimeSeconds(m_configs[i].RallyId);
            if (currentTime < leftTime)
            {
                leftTime = currentTime;
            }

            if (leftTime <= 0)
            {
                return 0;
            }
        }
        return leftTime;
    }

    /// <summary>
    /// Takes Monday 00:00 of the current week as the start. Sunday's DayOfWeek 0 is remapped to 7
    /// so it belongs to the week that began six days earlier. Example: on a Wednesday weekOfDay is
    /// 3 and the start is today minus 2 days.
    /// </summary>
    private bool CheckTimeInThisWeek(long p_time)
    {
        var localTime = HTimeManager.instance.ToLocalDateTime(p_time);
        var now = HTimeManager.Now;
        var today = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
        int weekOfDay = (int) today.DayOfWeek;
        if (weekOfDay == 0)
        {
            weekOfDay = 7;
        }

        var thisWeekStartTime = today.AddDays(1 - weekOfDay);
        var thisWeekEndTime = thisWeekStartTime.AddDays(7);

        // Both bounds are strict, so a time of exactly Monday 00:00 does not count as this week.
        if (localTime > thisWeekStartTime && localTime < thisWeekEndTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the cache filled by SendGetAllInfo. The result is null until that reply arrives or
    /// when the server returned no row for this rally.
    /// </summary>
    public ArenaOnlineDown GetServerArenaInfo(int rallyId)
    {
        if (m_serverArenaInfo != null)
        {
            return m_serverArenaInfo.Find(p => {return p.rallyId == rallyId;});
        }

        return null;
    }

    public PlayerBaceInfo GetCurrentAi()
    {
        return m_currentAi;
    }

    /// <summary>
    /// Looks up the race config whose Scene equals raceId, then picks an index from the weight list
    /// with ListUtils.GetRamdomIndex and returns the car id at that index. An unknown scene logs an
    /// error and returns an empty string.
    /// </summary>
    public string GetArenaAiModel(string raceId)
    {
        var model = m_raceConfigs.Find(p => p.Scene == raceId);
        if (model != null)
        {
            var lstInt = new List<int>(model.AiModelsWeight);
            int index = ListUtils.GetRamdomIndex(lstInt);
            HDebug.Log("-----------ai carId-----------" + model.AiModels[index]);
            return model.AiModels[index];
        }

        HDebug.LogError("ArenaRaceConfig not find id:" + raceId);
        return string.Empty;
    }

    /// <summary>
    /// On success the first returned player becomes the cached AI, readable through GetCurrentAi.
    /// An empty array or failed request reports false and keeps any previously cached AI.
    /// </summary>
    public void SendGetAI(Action<bool> callBack = null)
    {
        var body = new CmdUp(true);
        HClientManager.instance.SendByAuthenticate<PlayerBaceInfo[]>(HClientManager.URL_ARENA_AI, body,
                                                                     (isSuccess, data) =>
                                                                     {
                                                                         if (isSuccess && data.code == 0 && data.data != null)
                                                                         {
                                                                             if (data.data != null && data.data.Length > 0)
                                                                             {
                                                                                 m_currentAi = data.data[0];
                                                                                 callBack.SafeCall(true);
                                                                             }
                                                                             else
                                                                             {
                                                                                 callBack.SafeCall(false);
                                                                             }
                                                                         }
                                                                         else
                                                                         {
                                                                             callBack.SafeCall(false);
                                                                         }
                                                                     });
    }

    /// <summary>
    /// The cache is cleared before the request, so GetServerArenaInfo returns null for every rally
    /// until a non-empty reply refills it. A failed or empty reply leaves the cache empty.
    /// </summary>
    public void SendGetAllInfo(HDelegateReference callBack = null)
    {
        var body = new CmdUp(true);
        m_serverArenaInfo.Clear();
        // Shows the blocking loading mask, which the reply handler hides before anything else
        // runs.
        HUIManager.Instance.ShowLoadingMask(true, true);
        HClientManager.instance.SendByAuthenticate<ArenaOnlineDown[]>(HClientManager.URL_ARENA_GETALL, body,
                                                                      (isSuccess, data) =>
                                                                      {
                                                                          HUIManager.Instance.ShowLoadingMask(false, true);
                                                                          if (isSuccess && data.code == 0 && data.data != null)
                                                                          {
                                                                              if (data.data != null && data.data.Length > 0)
                                                                              {
                                                                                  m_serverArenaInfo.AddRange(data.data);
                                                                                  callBack.SafeCall(true);
                                                                              }
                                                                              else
                                                                              {
                                                                                  callBack.SafeCall(false);
                                                                              }
                                                                          }
                                                                          else
                                                                          {
                                                                              callBack.SafeCall(false);
                                                                          }
                                                                      });
    }

    /// <summary>
    /// Rally and race ids come from StaticData, not parameters, so they must be set for the race
    /// just finished. Only the reply code is passed to the callback; the returned payload is not
    /// read.
    /// </summary>
    public void SendEndArena(int time, Action<bool, int> callBack = null)
    {
        var body = new CmdUp(true);
        body.Add("rallyId", StaticData.RallyId);
        body.Add("raceId", StaticData.RallyRaceId);
        body.Add("time", time);
        HClientManager.instance.SendByAuthenticate<RallyInfoDown[]>(HClientManager.URL_ARENA_COMMIT, body,
                                                                           (isSuccess, data) =>
                                                                           {
                                                                               if (isSuccess && data.code == 0)
                                                                               {
                                                                                   callBack.SafeCall(true, data.code);
                                                                               }
                                                                               else
                                                                               {
                                                                                   callBack.SafeCall(false, data.code);
                                                                               }
                                                                           });
    }

    /// <summary>
    /// On success the RankInfo goes to p_rankSuccess. On failure a localized error modal is shown
    /// and the callback is never invoked, so callers can't rely on it to finish a flow.
    /// </summary>
    public void SendGetArenaRank(int p_rallyId, HDelegateReference p_rankSuccess)
    {
        var body = new CmdUp(true);
        body.Add("rallyId", p_rallyId);
        HUIManager.Instance.ShowLoadingMask(true, true);
        HClientManager.instance.SendByAuthenticate<RankInfo>(HClientManager.URL_ARENA_RANK, body,
                                                                                (isSuccess, data) =>
                                                                                {
                                                                                    HUIManager.Instance.ShowLoadingMask(false, true);
                                                                                    if (isSuccess && data.code == 0)
                                                                                    {
                                                                                        RankInfo rankInfo = data.data;
                                                                                        p_rankSuccess.SafeCall(rankInfo);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("rally_get_rank_error_tip"));
                                                                                    }
                                                                                });
    }

    /// <summary>
    /// Upserts this rally's profile record with startTime = now, which marks the rally as started
    /// this week for IsStartArena. With isFree, lastFreeTime is set to the same instant, restarting
    /// the cooldown measured by GetFreeTimeSeconds. The profile is then committed.
    /// </summary>
    public void SaveArenaInfo(int rallyId, bool isFree = false)
    {
        var data = UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo.Find(p => { return p.rallyId == rallyId; });
        if (data != null)
        {
            data.startTime = HTimeManager.instance.nativeNow;
            if (isFree)
            {
                data.lastFreeTime = data.startTime;
            }
        }
        else
        {
            data = new PlayerArena();
            data.rallyId = rallyId;
            data.startTime = HTimeManager.instance.nativeNow;
            if (isFree)
            {
                data.lastFreeTime = data.startTime;
            }
            UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo.Add(data);
        }
        UserProfilePersistence.Instance.CommitProfile(true);
    }

    /// <summary>
    /// Commits the profile only when the flag actually flips, so repeat wins cause no extra writes.
    /// A rally with no record, because SaveArenaInfo was never called for it, is not marked.
    /// </summary>
    public void SaveArenaWin(int rallyId)
    {
        var data = UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo.Find(p => { return p.rallyId == rallyId; });
        if (data != null && data.hasWin == false)
        {
            data.hasWin = true;
            UserProfilePersistence.Instance.CommitProfile(true);
        }
    }

    public bool HasArenaWin(int rallyId)
    {
        var data = UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo.Find(p => { return p.rallyId == rallyId; });
        if (data != null)
        {
            return data.hasWin;
        }
        return false;
    }

    /// <summary>
    /// 检查对应排位赛是否已经解锁
    /// </summary>
    /// <param name="rallyId"></param>
    /// <returns></returns>
    public bool CheckArenaUnlock(int rallyId)
    {
        if (HSwitchManager.GetOrDefault("is_arena_lock_open", 0) <= 0)
        {
            return true;
        }
        var lastConfig = GetLastConfig(rallyId);
        if (lastConfig == null)
        {
            return true;
        }

        return HasArenaWin(lastConfig.RallyId);
    }
}

/// <summary>
/// Per-rally record kept in the user profile's PlayerArenaInfo list. Times use
/// HTimeManager.nativeNow values, and lastFreeTime 0 means no free entry used.
/// </summary>
[Serializable]
public class PlayerArena
{
    public int rallyId;
    public long startTime;
    public long lastFreeTime;
    public bool hasWin;
}

/// <summary>
/// One row of the server reply cached by SendGetAllInfo, looked up by rallyId.
/// </summary>
public class ArenaOnlineDown
{
    public int rallyId;
    public int onlineUser;
    public int myRank;
}

/// <summary>
/// CustomModelRange and CustomModelRangeWeight are the raw JSON strings from the config resource.
/// AiModels and AiModelsWeight are filled from them at load.
/// </summary>
public class ArenaRaceConfig
{
    public string Scene;
    public string CustomModelRange;
    public string[] AiModels;
    public string CustomModelRangeWeight;
    public int[] AiModelsWeight;
}
