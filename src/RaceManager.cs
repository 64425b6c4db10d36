using System;
using System.Collections.Generic;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.city;

/// <summary>
/// Race ids and names, the PVE race rank, bonus city rewards, and where the player returns after
/// a race.
/// </summary>
public class RaceManager
{
    private static RaceManager m_instance = new RaceManager();

    public static RaceManager instance
    {
        get { return m_instance; }
    }

    private RaceJumpState m_raceJumpState = RaceJumpState.None;
    private City m_lastUnlockCity;
    private FreeGiftResource m_givenBonus;
    private string m_givenBonusKey;
    private List<RallyAwardConfig> m_rankAwardConfigs;

    /// <summary>The numeric race id: the race's place in the container's sorted race list, from 1; 0 for an unknown race.</summary>
    public int GetIDByName(string p_raceName)
    {
        Race race = GameItemContainer.Instance.GetGameItem<Race>(p_raceName);
        return race == null ? 0 : GameItemContainer.Instance.GetIndexOfRace(race) + 1;
    }

    public string GetNameByID(int p_raceId)
    {
        List<Race> races = GameItemContainer.Instance.GetItemsOfType<Race>();
        Race race = races.Find(r => GameItemContainer.Instance.GetIndexOfRace(r) + 1 == p_raceId);
        return race == null ? null : race.ItemId;
    }

    public Race GetRaceByID(int p_raceId)
    {
        return GameItemContainer.Instance.GetGameItem<Race>(GetNameByID(p_raceId));
    }

    /// <summary>The PVE race rank is shown while the remote switch opens it, as the other modes' switches do.</summary>
    public bool IsShowRank()
    {
        return HSwitchManager.GetOrDefault("is_pve_rank_open", 0) == 1;
    }

    /// <summary>The arena week ranks show while the switch is_arena_rank_open is on.</summary>
    public bool IsShowArenaRank()
    {
        return HSwitchManager.GetOrDefault("is_arena_rank_open", 1) == 1;
    }

    /// <summary>The awards of the race leaderboard's places (Data/PveRankAward, RallyId 0), loaded once.</summary>
    public List<RallyAwardConfig> GetRankAwardConfigs()
    {
        if (m_rankAwardConfigs == null)
        {
            RallyAwardConfig[] configs = Resourcer.LoadConfig<RallyAwardConfig>("Data/PveRankAward");
            m_rankAwardConfigs = configs == null ? new List<RallyAwardConfig>() : new List<RallyAwardConfig>(configs);
        }
        return m_rankAwardConfigs;
    }

    /// <summary>
    /// Sends the race time (milliseconds) to the race's leaderboard, then reads the leaderboard
    /// back; p_callback gets (RankInfo, success).
    /// </summary>
    public void SendCommitPVEData(int p_raceId, int p_timeMs, HDelegateReference p_callback)
    {
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("raceId", p_raceId);
        tempCmd.Add("totalTime", p_timeMs);
        tempCmd.Add("nickname", HAccountManager.Instance.Nickname);
        tempCmd.Add("avatar", HAccountManager.Instance.Avatar);
        tempCmd.Add("IsVip", (int)UserProfilePersistence.Instance.UserProfile.IsVip);
        HClientManager.instance.SendByAuthenticate<RankInfo>(HClientManager.URL_PVE_COMMIT_DATA, tempCmd, (isSuccess, data) =>
        {
            if (isSuccess && data.code == 0)
            {
                SendGetPVERank(p_raceId, p_callback);
            }
            else
            {
                p_callback.Call(null, false);
            }
        });
    }

    /// <summary>
    /// Reads the race's leaderboard, then the player's own place in it (rank, time, award mail);
    /// p_callback gets (RankInfo, success).
    /// </summary>
    public void SendGetPVERank(int p_raceId, HDelegateReference p_callback)
    {
        CmdUp tempCmd = new CmdUp(true);
        tempCmd.Add("raceId", p_raceId);
        HClientManager.instance.SendByAuthenticate<RankInfo>(HClientManager.URL_PVE_GET_RANK, tempCmd, (isSuccess, data) =>
        {
            if (!isSuccess || data.code != 0 || data.data == null)
            {
                p_callback.Call(null, false);
                return;
            }
            RankInfo rankInfo = data.data;
            CmdUp myCmd = new CmdUp(true);
            myCmd.Add("raceId", p_raceId);
            HClientManager.instance.SendByAuthenticate<RankInfo>(HClientManager.URL_PVE_GET_MY_RANK, myCmd, (isMySuccess, myData) =>
            {
                if (!isMySuccess || myData.code != 0 || myData.data == null)
                {
                    p_callback.Call(null, false);
                    return;
                }
                rankInfo.myRank = myData.data.myRank;
                rankInfo.myTotalTime = myData.data.myTotalTime;
                rankInfo.ifMail = myData.data.ifMail;
                p_callback.Call(rankInfo, true);
            });
        });
    }

    /// <summary>
    /// The prize of a bonus city's race for a place that earns it: the race's rank award, and the
    /// bonus car of the race while the player does not own it yet; nothing for other places.
    /// </summary>
    public FreeGiftResource GetBonus(City p_city, int p_position)
    {
        if (m_givenBonus != null && m_givenBonusKey == p_city.ItemId + p_position)
        {
            return m_givenBonus;
        }
        FreeGiftResource bonus = new FreeGiftResource();
        string raceId = p_city.RacesIds[0];
        if (p_position > GetPostionInBonus(raceId))
        {
            return bonus;
        }
        RaceAwardConfig config = TaskManager.instance.GetRaceAwardConfig(raceId);
        if (config != null)
        {
            bonus = CommonAwardManager.Instance.GetAward(config.RankAwardId);
        }
        int carId = GetBonusAwardCarID(GetIDByName(raceId));
        if (carId > 0 && !CarConfigManager.Instance.HasCar(carId))
        {
            bonus.Add(new FreeGiftResource { cars = new FreeGiftItem[] { new FreeGiftItem { id = carId, num = 1 } } });
        }
        return bonus;
    }

    /// <summary>
    /// Gives the prize of a bonus city's race finished at that place, once; GetBonus shows the same
    /// prize (the car given included) for that finish.
    /// </summary>
    public void GiveBonus(City p_city, int p_position)
    {
        m_givenBonus = null;
        FreeGiftResource bonus = GetBonus(p_city, p_position);
        ItemManager.Instance.AddItems(bonus, DlogMoneyFlowReason.Bonus, DlogItemFlowReason.Bonus, false);
        m_givenBonus = bonus;
        m_givenBonusKey = p_city.ItemId + p_position;
    }

    /// <summary>The places of the current race that earn the bonus prize: those that pass the race.</summary>
    public int GetPostionInBonus()
    {
        return GetPostionInBonus(StaticData.Race.ItemId);
    }

    private int GetPostionInBonus(string p_raceId)
    {
        // A race passed by any finish (no place condition) gives the prize to every place.
        int position = UnlockManager.Instance.GetPassRacePosition(p_raceId);
        return position > 0 ? position : int.MaxValue;
    }

    /// <summary>The car the race awards, from the switch bonus_award_car ([[raceId, carId], ...]); 0 when none.</summary>
    public int GetBonusAwardCarID(int p_raceId)
    {
        int[] pair = Array.Find(GetBonusAwardCars(), it => it[0] == p_raceId);
        return pair == null ? 0 : pair[1];
    }

    /// <summary>The car of the first bonus race after this one (by race id); 0 when none follows.</summary>
    public int GetNextBonusAwardCarID(int p_raceId)
    {
        int[] next = null;
        foreach (int[] pair in GetBonusAwardCars())
        {
            if (pair[0] > p_raceId && (next == null || pair[0] < next[0]))
            {
                next = pair;
            }
        }
        return next == null ? 0 : next[1];
    }

    private int[][] GetBonusAwardCars()
    {
        string json = HSwitchManager.GetOrDefault("bonus_award_car", string.Empty);
        return string.IsNullOrEmpty(json) ? new int[0][] : JsonFx.Json.JsonReader.Deserialize<int[][]>(json);
    }

    public void RecordRaceJumpState(RaceJumpState p_state)
    {
        m_raceJumpState = p_state;
    }

    public void RecordLastUnlockCity(City p_city)
    {
        m_lastUnlockCity = p_city;
    }

    public bool HasUnlockCity()
    {
        return m_lastUnlockCity != null;
    }

    /// <summary>Tells the player of the city the last race unlocked, once, on the screen the race returned to.</summary>
    public void CheckShowLastUnlockCityPopup(RaceJumpState p_state)
    {
        if (m_lastUnlockCity == null || m_raceJumpState != p_state)
            return;
        string cityName = TextLocalization.Localize(m_lastUnlockCity.ItemName);
        m_lastUnlockCity = null;
        m_raceJumpState = RaceJumpState.None;
        ModalManager.AddModal(TextLocalization.Localize("tips"), string.Format(TextLocalization.Localize("city_unlocked"), cityName));
    }
}
