// The game server stand-in: the per-race leaderboard of career races (/pve_rank/*). Each race keeps, for
// the current day, every player's best (lowest) time in milliseconds; ranks are the order of those times.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    private const int PVE_RANK_LIST_SIZE = 50;

    public partial class ServerState
    {
        /// <summary>"raceId/yyyyMMdd" (the game's day) to (userId to best entry {userId, nickname, avatar, IsVip, totalTime}).</summary>
        public readonly Dictionary<string, Dictionary<string, JObject>> PveRanks = new Dictionary<string, Dictionary<string, JObject>>();
    }

    private static Dictionary<string, JObject> PveBoard(Form f)
    {
        string key = f.Int("raceId", 0) + "/" + GameDay(UtcNow()).ToString("yyyyMMdd");
        Dictionary<string, JObject> board;
        if (!s_state.PveRanks.TryGetValue(key, out board)) s_state.PveRanks[key] = board = new Dictionary<string, JObject>();
        return board;
    }

    private static List<JObject> PveRanked(Dictionary<string, JObject> board)
    {
        return board.Values.OrderBy(e => (int)e["totalTime"]).ThenBy(e => (string)e["userId"], StringComparer.Ordinal).ToList();
    }

    /// <summary>raceId, totalTime (ms), nickname, avatar, IsVip: keeps the user's best time. Reply {myRank, myTotalTime}.</summary>
    private static JObject SetPveRankData(Form f, Account a)
    {
        int time = f.Int("totalTime", 0);
        if (f.Int("raceId", 0) == 0 || time <= 0) return Reply(ERR_BAD_REQUEST, "raceId and totalTime required", null);
        Dictionary<string, JObject> board = PveBoard(f);
        JObject entry;
        if (!board.TryGetValue(a.userId, out entry) || time < (int)entry["totalTime"])
            board[a.userId] = entry = new JObject { { "userId", a.userId }, { "totalTime", time } };
        entry["nickname"] = f["nickname"] ?? a.nickname;
        entry["avatar"] = f["avatar"] ?? a.avatar;
        entry["IsVip"] = f.Int("IsVip", 0);
        return Ok(new JObject { { "myRank", PveRanked(board).IndexOf(entry) + 1 }, { "myTotalTime", entry["totalTime"] } });
    }

    /// <summary>RankInfo {rankList: the first 50 [{userId, nickname, avatar, rank, totalTime, IsVip}]}.</summary>
    private static JObject GetPveRank(Form f, Account a)
    {
        List<JObject> ranked = PveRanked(PveBoard(f));
        JArray list = new JArray();
        for (int i = 0; i < ranked.Count && i < PVE_RANK_LIST_SIZE; i++)
        {
            JObject row = (JObject)ranked[i].DeepClone();
            row["rank"] = i + 1;
            list.Add(row);
        }
        return Ok(new JObject { { "rankList", list } });
    }

    /// <summary>RankInfo {myRank (0 when the user has no time today), myTotalTime, ifMail (no rank award mails: 0)}.</summary>
    private static JObject GetPveMyRank(Form f, Account a)
    {
        List<JObject> ranked = PveRanked(PveBoard(f));
        int mine = ranked.FindIndex(e => (string)e["userId"] == a.userId);
        return Ok(new JObject { { "myRank", mine + 1 }, { "myTotalTime", mine >= 0 ? (int)ranked[mine]["totalTime"] : 0 }, { "ifMail", 0 } });
    }
}
