// The game server stand-in: the endpoints of the arena (/drag_race/arena_*, commit_arena), the ladder
// (/qualifying/*) and the rally (/drag_race/*_league, ai_rally, rank_rally, rally_online), computed from
// ServerState (the seed of what is offered) and the accounts (what each player committed this week).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public const int ERR_NOT_OFFERED = 1101, ERR_HONOR_SHORT = 1102, ERR_WRONG_STATE = 1103;

    private const int RANK_LIST_SIZE = 100, RALLY_AI_COUNT = 19, LADDER_WIN_HONOR = 10;

    // ------------------------------------------------------------------ opponents and ranks

    private static JObject PlayerInfo(Account a)
    {
        return new JObject { { "userId", a.userId }, { "nickname", a.nickname }, { "avatar", a.avatar }, { "IsVip", a.IsVip ?? 0 } };
    }

    /// <summary>count opponents for a: other named accounts first (shuffled), then the seed's AI players.</summary>
    private static List<JObject> Opponents(Account a, int count)
    {
        List<JObject> list = s_state.Accounts.Values.Where(o => o != a && o.nickname != "").OrderBy(o => s_random.Next()).Select(PlayerInfo).ToList();
        list.AddRange(s_state.AiPlayers.OrderBy(o => s_random.Next()).Select(o => (JObject)o.DeepClone()));
        return list.Take(count).ToList();
    }

    private static int ThisWeekValue(Dictionary<int, WeekValue> values, int id)
    {
        WeekValue v;
        return values.TryGetValue(id, out v) && v.week == ThisWeek() ? v.value : 0;
    }

    /// <summary>RankInfo of the accounts with a value this week (best first); totalTime carries the value.</summary>
    private static JObject Rank(Account a, Func<Account, int> value, bool lowestFirst)
    {
        var ranked = s_state.Accounts.Values.Where(o => value(o) > 0).Select(o => new { o, v = value(o) });
        ranked = (lowestFirst ? ranked.OrderBy(x => x.v) : ranked.OrderByDescending(x => x.v)).ThenBy(x => x.o.userId, StringComparer.Ordinal).ToList();
        JArray list = new JArray(ranked.Take(RANK_LIST_SIZE).Select((x, i) => new JObject {
            { "userId", x.o.userId }, { "nickname", x.o.nickname }, { "avatar", x.o.avatar }, { "rank", i + 1 }, { "totalTime", x.v }, { "IsVip", x.o.IsVip ?? 0 } }));
        int mine = ranked.ToList().FindIndex(x => x.o == a);
        return new JObject { { "myRank", mine + 1 }, { "myTotalTime", value(a) }, { "ifMail", 0 }, { "rankList", list } };
    }

    // ------------------------------------------------------------------ arena

    private static bool IsArena(int rallyId) { return s_state.Arenas.Any(t => (int)t["rallyId"] == rallyId); }

    /// <summary>ArenaOnlineDown per offered stage: the players who raced it this week and this player's rank.</summary>
    private static JObject ArenaOnline(Form f, Account a)
    {
        return Ok(new JArray(s_state.Arenas.Select(t =>
        {
            int id = (int)t["rallyId"];
            return new JObject { { "rallyId", id },
                { "onlineUser", s_state.Accounts.Values.Count(o => ThisWeekValue(o.ArenaBest, id) > 0) },
                { "myRank", (int)Rank(a, o => ThisWeekValue(o.ArenaBest, id), true)["myRank"] } };
        })));
    }

    private static JObject ArenaAi(Form f, Account a) { return Ok(new JArray(Opponents(a, 1))); }

    /// <summary>rallyId, raceId, time (ms): keeps the player's best time of the week on that stage.</summary>
    private static JObject CommitArena(Form f, Account a)
    {
        int id = f.Int("rallyId", 0), time = f.Int("time", 0);
        if (!IsArena(id)) return Reply(ERR_NOT_OFFERED, "no such arena", null);
        if (time <= 0) return Reply(ERR_BAD_REQUEST, "time missing", null);
        int best = ThisWeekValue(a.ArenaBest, id);
        if (best == 0 || time < best) a.ArenaBest[id] = new WeekValue { week = ThisWeek(), value = time };
        return Ok(new JArray());
    }

    private static JObject ArenaRank(Form f, Account a)
    {
        int id = f.Int("rallyId", 0);
        return IsArena(id) ? Ok(Rank(a, o => ThisWeekValue(o.ArenaBest, id), true)) : Reply(ERR_NOT_OFFERED, "no such arena", null);
    }

    // ------------------------------------------------------------------ ladder

    /// <summary>The seed's phase row that integral has reached (the first one below every threshold).</summary>
    private static JToken LadderPhase(int integral)
    {
        return s_state.LadderPhases.OrderBy(p => (int)p["integral"]).LastOrDefault(p => (int)p["integral"] <= integral) ?? s_state.LadderPhases.First;
    }

    /// <summary>LadderDown of the account.</summary>
    private static JObject LadderData(Account a)
    {
        return new JObject { { "phase", LadderPhase(a.ladderIntegral)["phase"] }, { "integral", a.ladderIntegral }, { "honor", a.honor },
            { "weekHonor", a.ladderWeekHonor }, { "medal", a.ladderMedal }, { "lastWeekMedal", a.ladderLastWeekMedal }, { "gameTotal", a.ladderGameTotal } };
    }

    /// <summary>A new week keeps last week's medal (the phase reached) and starts the week's honor again.</summary>
    private static JObject LadderReset(Form f, Account a)
    {
        if (a.ladderWeek != ThisWeek())
        {
            if (a.ladderWeek != default(DateTime)) a.ladderLastWeekMedal = a.ladderMedal;
            a.ladderWeek = ThisWeek();
            a.ladderWeekHonor = 0;
        }
        return Ok(null);
    }

    private static JObject LadderGet(Form f, Account a)
    {
        LadderReset(f, a);
        return Ok(LadderData(a));
    }

    /// <summary>
    /// Starts a match: race and AI row from the seed, an opponent with its integral. The loss is applied now
    /// (the client shows a loss from this reply); a win, sent by /qualifying/setGameData, takes it back and
    /// adds the win. Stakes: a win gives 20 plus a tenth of the integral gap (5 to 40), a loss costs 15.
    /// </summary>
    private static JObject LadderStart(Form f, Account a)
    {
        LadderReset(f, a);
        JObject rival = Opponents(a, 1).First();
        Account other;
        int aiIntegral = s_state.Accounts.TryGetValue((string)rival["userId"], out other) ? other.ladderIntegral : a.ladderIntegral;
        int win = Math.Max(5, Math.Min(40, 20 + (aiIntegral - a.ladderIntegral) / 10)), loss = -Math.Min(15, a.ladderIntegral);
        int honorRoom = Math.Max(0, (int)LadderPhase(a.ladderIntegral)["honor_max"] - a.ladderWeekHonor);
        a.ladderIntegral += loss;
        a.ladderGameTotal++;
        a.ladderMatch = new JObject { { "raceId", s_state.LadderRaces[s_random.Next(s_state.LadderRaces.Count)] },
            { "aiId", s_state.LadderAi[s_random.Next(s_state.LadderAi.Count)] }, { "aiIntegral", aiIntegral },
            { "userIntegralChange", loss }, { "userHonorChange", 0 }, { "aiIntegralChange", win }, { "info", rival },
            { "winIntegral", win }, { "winHonor", Math.Min(LADDER_WIN_HONOR, honorRoom) } };
        JObject reply = (JObject)a.ladderMatch.DeepClone();
        reply["newUserData"] = LadderData(a);
        return Ok(reply);
    }

    /// <summary>time (ms): the player won the started match. LadderEndDown with the win's changes.</summary>
    private static JObject LadderEnd(Form f, Account a)
    {
        JObject m = a.ladderMatch;
        if (m == null) return Reply(ERR_WRONG_STATE, "no match started", null);
        if (f.Int("time", 0) <= 0) return Reply(ERR_BAD_REQUEST, "time missing", null);
        a.ladderMatch = null;
        int win = (int)m["winIntegral"], honor = (int)m["winHonor"];
        a.ladderIntegral += win - (int)m["userIntegralChange"];
        a.honor += honor;
        a.ladderWeekHonor += honor;
        a.ladderMedal = Math.Max(a.ladderMedal, (int)LadderPhase(a.ladderIntegral)["phase"]);
        return Ok(new JObject { { "userIntegralChange", win }, { "aiIntegralChange", -Math.Min(15, (int)m["aiIntegral"]) },
            { "userHonorChange", honor }, { "newUserData", LadderData(a) } });
    }

    private static JObject LadderStoreData(Form f, Account a)
    {
        return Ok(new JObject { { "storeList", s_state.LadderStore.DeepClone() }, { "fragmentList", new JArray() } });
    }

    /// <summary>itemId, storeType (1 honor): pays the item's honor, refused when the player's honor is short.</summary>
    private static JObject LadderStoreAward(Form f, Account a)
    {
        JToken item = s_state.LadderStore.FirstOrDefault(t => (int)t["itemId"] == f.Int("itemId", 0));
        if (item == null || f.Int("storeType", 0) != 1) return Reply(ERR_NOT_OFFERED, "no such item", null);
        if (a.honor < (int)item["itemHonor"]) return Reply(ERR_HONOR_SHORT, "honor short", null);
        a.honor -= (int)item["itemHonor"];
        return Ok(s_state.LadderStore.DeepClone());
    }

    // ------------------------------------------------------------------ rally

    private static JToken League(int rallyId) { return s_state.Rallies.FirstOrDefault(t => (int)t["rallyId"] == rallyId); }

    /// <summary>The player's run of a league (RallyInfoDown), unbought and empty at first.</summary>
    private static JObject Run(Account a, JToken league, bool fresh = false)
    {
        int id = (int)league["rallyId"];
        JObject run;
        if (fresh || !a.RallyRuns.TryGetValue(id, out run))
        {
            JArray races = new JArray(((JArray)league["raceIds"]).Select(r => new JObject { { "raceId", r }, { "carId", 0 }, { "state", false }, { "position", 0 } }));
            a.RallyRuns[id] = run = new JObject { { "rallyId", id }, { "raceNum", races.Count }, { "buyState", false }, { "awardState", false }, { "rallyData", races } };
        }
        return run;
    }

    /// <summary>RallyInfoDown per league, the player's current one (bought) first.</summary>
    private static JObject Runs(Account a)
    {
        return Ok(new JArray(s_state.Rallies.Select(l => Run(a, l)).OrderBy(r => (bool)r["buyState"] ? 0 : 1).Select(r => r.DeepClone())));
    }

    /// <summary>Wraps a league handler: the league named by rallyId must be offered.</summary>
    private static Func<Form, Account, JObject> WithLeague(Func<Form, Account, JObject, JObject> handler)
    {
        return (f, a) =>
        {
            JToken league = League(f.Int("rallyId", 0));
            return league == null ? Reply(ERR_NOT_OFFERED, "no such league", null) : handler(f, a, Run(a, league));
        };
    }

    /// <summary>Enters the league: a new run, unless one is bought (until its award or quit).</summary>
    private static JObject BuyLeague(Form f, Account a, JObject run)
    {
        if ((bool)run["buyState"]) return Reply(ERR_WRONG_STATE, "league already entered", null);
        Run(a, League((int)run["rallyId"]), true)["buyState"] = true;
        return Runs(a);
    }

    /// <summary>Quits the entered league: its run is dropped, and entering again takes another ticket.</summary>
    private static JObject ResetLeague(Form f, Account a, JObject run)
    {
        if (!(bool)run["buyState"]) return Reply(ERR_WRONG_STATE, "league not entered", null);
        Run(a, League((int)run["rallyId"]), true);
        return Runs(a);
    }

    /// <summary>raceId, carId: the car takes the race, one car a race of the run.</summary>
    private static JObject CheckLeague(Form f, Account a, JObject run)
    {
        int carId = f.Int("carId", 0);
        JToken race = run["rallyData"].FirstOrDefault(r => (int)r["raceId"] == f.Int("raceId", 0));
        if (!(bool)run["buyState"] || race == null || (bool)race["state"] || carId <= 0
            || run["rallyData"].Any(r => r != race && (int)r["carId"] == carId)) return Reply(ERR_WRONG_STATE, "race not open to that car", null);
        race["carId"] = carId;
        return Runs(a);
    }

    /// <summary>The race's result (the RallyRaceInfo fields): the race is done and its score counts in the week's rank.</summary>
    private static JObject CommitLeague(Form f, Account a, JObject run)
    {
        JToken race = run["rallyData"].FirstOrDefault(r => (int)r["raceId"] == f.Int("raceId", 0));
        if (race == null || (bool)race["state"] || (int)race["carId"] != f.Int("carId", 0)) return Reply(ERR_WRONG_STATE, "race not started", null);
        foreach (string key in new[] { "position", "time", "score", "exp", "gameCoin", "fuelCoin", "tokenCoin", "positionCoin" }) race[key] = f.Int(key, 0);
        foreach (string key in new[] { "coinWish", "expWish", "coinLevel" }) race[key] = double.Parse(f[key] ?? "0", System.Globalization.CultureInfo.InvariantCulture);
        race["state"] = true;
        int id = (int)run["rallyId"];
        a.RallyScore[id] = new WeekValue { week = ThisWeek(), value = ThisWeekValue(a.RallyScore, id) + (int)race["score"] };
        return Runs(a);
    }

    /// <summary>
    /// position: the award of a run whose races were all started (a race started and never committed counts
    /// as a last place, as the client closes it), taken once: the run ends with it, and the league is offered
    /// unbought again (a new run takes another ticket).
    /// </summary>
    private static JObject AwardLeague(Form f, Account a, JObject run)
    {
        if (run["rallyData"].Any(r => (int)r["carId"] <= 0)) return Reply(ERR_WRONG_STATE, "no award to take", null);
        Run(a, League((int)run["rallyId"]), true);
        return Runs(a);
    }

    private static JObject AiRally(Form f, Account a, JObject run) { return Ok(new JArray(Opponents(a, RALLY_AI_COUNT))); }

    private static JObject RankRally(Form f, Account a, JObject run)
    {
        int id = (int)run["rallyId"];
        return Ok(Rank(a, o => ThisWeekValue(o.RallyScore, id), false));
    }

    /// <summary>RallyOnlineUser per league: the players in a bought run of it.</summary>
    private static JObject RallyOnline(Form f, Account a)
    {
        return Ok(new JArray(s_state.Rallies.Select(l => new JObject { { "rallyId", l["rallyId"] },
            { "onlineUser", s_state.Accounts.Values.Count(o => o.RallyRuns.TryGetValue((int)l["rallyId"], out JObject r) && (bool)r["buyState"]) } })));
    }
}
