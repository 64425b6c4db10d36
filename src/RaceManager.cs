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

    /// <summary>The arena's week rank is shown while its remote switch opens it, as IsShowRank does for races.</summary>
    public bool IsShowArenaRank()
    {
        return HSwitchManager.GetOrDefault("is_arena_rank_open", 0) == 1;
    }

    public List<RallyAwardConfig> GetRankAwardConfigs()
    {
        throw new NotImplementedException();
    }

    public void SendCommitPVEData(int p_raceId, int p_timeMs, HDelegateReference p_callback)
    {
        throw new NotImplementedException();
    }

    public void SendGetPVERank(int p_raceId, HDelegateReference p_callback)
    {
        throw new NotImplementedException();
    }

    public FreeGiftResource GetBonus(City p_city, int p_position)
    {
        throw new NotImplementedException();
    }

    public int GetPostionInBonus()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The car a race awards, from the remote switch "bonus_award_car" (pairs of race id and car
    /// id); 0 when the race awards none.
    /// </summary>
    public int GetBonusAwardCarID(int p_raceId)
    {
        string awards = HSwitchManager.GetOrDefault("bonus_award_car", null);
        if (string.IsNullOrEmpty(awards))
            return 0;
        int[] award = Array.Find(JsonFx.Json.JsonReader.Deserialize<int[][]>(awards), a => a[0] == p_raceId);
        return award == null ? 0 : award[1];
    }

    public int GetNextBonusAwardCarID(int p_raceId)
    {
        throw new NotImplementedException();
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
