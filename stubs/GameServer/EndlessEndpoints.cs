// The game server stand-in: the endless mode's leaderboard (/endless/setData, /endless/myRank,
// /endless/intervalRank). Each account keeps its best committed score; ranks order the accounts with a score,
// highest first. Replies are EndlessRankInfo {myRank, integral, rankList[EndlessRankData]}; myRank 0 is unranked.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public partial class Account
    {
        /// <summary>The best endless score committed.</summary>
        public int endlessBest;
    }

    /// <summary>The accounts with an endless score, best first (ties by userId).</summary>
    private static List<Account> EndlessRanked()
    {
        return s_state.Accounts.Values.Where(o => o.endlessBest > 0).OrderByDescending(o => o.endlessBest).ThenBy(o => o.userId, StringComparer.Ordinal).ToList();
    }

    private static JObject EndlessRankInfo(Account a, JArray rankList)
    {
        return new JObject { { "myRank", EndlessRanked().IndexOf(a) + 1 }, { "integral", a.endlessBest }, { "rankList", rankList ?? new JArray() } };
    }

    /// <summary>integral: keeps the higher of it and the account's best.</summary>
    private static JObject EndlessSetData(Form f, Account a)
    {
        int integral = f.Int("integral", -1);
        if (integral < 0) return Reply(ERR_BAD_REQUEST, "integral missing", null);
        a.endlessBest = Math.Max(a.endlessBest, integral);
        return Ok(EndlessRankInfo(a, null));
    }

    /// <summary>minRank, maxRank (from 1, both included): the ranked rows in that window.</summary>
    private static JObject EndlessIntervalRank(Form f, Account a)
    {
        int min = Math.Max(1, f.Int("minRank", 1)), max = f.Int("maxRank", 0);
        JArray list = new JArray(EndlessRanked().Select((o, i) => new { o, rank = i + 1 }).Where(x => x.rank >= min && x.rank <= max)
            .Select(x => new JObject { { "userId", x.o.userId }, { "nickname", x.o.nickname }, { "avatar", x.o.avatar },
                { "IsVip", x.o.IsVip ?? 0 }, { "rank", x.rank }, { "integral", x.o.endlessBest } }));
        return Ok(EndlessRankInfo(a, list));
    }
}
