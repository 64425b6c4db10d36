// The game server stand-in: the endpoints, each computing its reply from the request and ServerState.
// Reply shapes follow the client's CmdDown<T> types (src/HClientManager.cs callers).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    /// <summary>Codes of the stand-in's own refusals (the client treats any code but 0 as a failure).</summary>
    public const int ERR_NO_USER_ID = 1001, ERR_UNKNOWN_USER = 1002, ERR_BAD_REQUEST = 1003;

    private const int BROADCASTS_PER_REPLY = 20;

    private static readonly Dictionary<string, Func<Form, JObject>> s_handlers = new Dictionary<string, Func<Form, JObject>>
    {
        { "/server/time", f => Ok(new JObject { { "nowtime", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } }) },
        { "/user/login", Login },
        { "/user/commit_profile", User(CommitProfile) },
        { "/user/commit_userdata", User(CommitUserData) },
        { "/user/update_userdata", User(UpdateUserData) },
        { "/activity/get_news", User((f, a) => Ok(s_state.News.DeepClone())) },
        { "/activity/get_activity_data", User(GetActivityData) },
        { "/activity/get_activity_popup_data", User((f, a) => Ok(s_state.Popups.DeepClone())) },
        { "/activity/get_activity_switch", User((f, a) => Ok(s_state.Switches.DeepClone())) },
        { "/activity/get_activity_test_drive", User((f, a) => Ok(s_state.TrialCars.DeepClone())) },
        { "/activity/get_activity_peyment", User((f, a) => Ok(s_state.PayConfigs.DeepClone())) },
        { "/activity/get_new_video", User(GetVideos) },
        { "/mail/getMailNum", User(GetMailNum) },
        { "/radio/set_data", User(SetBroadcast) },
        { "/radio/get_data", User(GetBroadcasts) },
        { "/attr/setRes", User(SetRes) },
        { "/activity/set_activity_award", User(SetActivityAward) },
        { "/game/readDrawAct", User(ReadDrawAct) },
        { "/game/startDrawGoods", User(StartDrawGoods) },
        { "/game/readDrawList", User(ReadDrawList) },
        { "/mail/getMailList", User(GetMailList) },
        { "/mail/attachmentSingle", User(AttachmentSingle) },
        { "/mail/attachmentMulti", User(AttachmentMulti) },
        { "/qualifying/resetData", User(LadderReset) },
        { "/qualifying/sendData", User(LadderGet) },
        { "/qualifying/sendGameData", User(LadderStart) },
        { "/qualifying/setGameData", User(LadderEnd) },
        { "/qualifying/getStoreData", User(LadderStoreData) },
        { "/qualifying/setStoreAward", User(LadderStoreAward) },
        { "/drag_race/arena_online", User(ArenaOnline) },
        { "/drag_race/arena_ai", User(ArenaAi) },
        { "/drag_race/arena_rank", User(ArenaRank) },
        { "/drag_race/commit_arena", User(CommitArena) },
        { "/drag_race/send_league", User((f, a) => Runs(a)) },
        { "/drag_race/buy_league", User(WithLeague(BuyLeague)) },
        { "/drag_race/check_league", User(WithLeague(CheckLeague)) },
        { "/drag_race/commit_league", User(WithLeague(CommitLeague)) },
        { "/drag_race/award_league", User(WithLeague(AwardLeague)) },
        { "/drag_race/reset_league", User(WithLeague(ResetLeague)) },
        { "/drag_race/ai_rally", User(WithLeague(AiRally)) },
        { "/drag_race/rank_rally", User(WithLeague(RankRally)) },
        { "/drag_race/rally_online", User(RallyOnline) },
        { "/log/set_msg", User(SetMsg) },
        { "/record/phone", User(RecordPhone) },
        { "/pk/get_pk_status", User(PkStatus) },
        { "/pk/pk_signup", User(PkSignup) },
        { "/pk/pk_startgame", User(PkStartGame) },
        { "/pk/pk_ld_settlement", User(PkLadderSettlement) },
        { "/pk/pk_dd_settlement", User(PkGambleSettlement) },
        { "/endless/setData", User(EndlessSetData) },
        { "/endless/myRank", User((f, a) => Ok(EndlessRankInfo(a, null))) },
        { "/endless/intervalRank", User(EndlessIntervalRank) },
        { "/activity/set_new_video", User(SetVideo) },
        { "/pve_rank/set_new_rank_data", User(SetPveRankData) },
        { "/pve_rank/get_new_rank", User(GetPveRank) },
        { "/pve_rank/get_new_myRank", User(GetPveMyRank) },
    };

    /// <summary>Wraps a handler that needs the account named by the request's userId; runs it under the lock.</summary>
    private static Func<Form, JObject> User(Func<Form, Account, JObject> handler)
    {
        return f =>
        {
            string userId = f["userId"];
            if (string.IsNullOrEmpty(userId)) return Reply(ERR_NO_USER_ID, "userId missing", null);
            lock (s_state.Lock)
            {
                Account account;
                if (!s_state.Accounts.TryGetValue(userId, out account)) return Reply(ERR_UNKNOWN_USER, "unknown user", null);
                return handler(f, account);
            }
        };
    }

    /// <summary>Finds the account of userId, or creates it (no nickname or avatar yet: the client then commits its own).</summary>
    private static JObject Login(Form f)
    {
        string userId = f["userId"];
        if (string.IsNullOrEmpty(userId)) return Reply(ERR_NO_USER_ID, "userId missing", null);
        lock (s_state.Lock)
        {
            Account a;
            if (!s_state.Accounts.TryGetValue(userId, out a))
            {
                a = new Account { userId = userId, openId = Guid.NewGuid().ToString("N") };
                s_state.Accounts.Add(userId, a);
                GiveWelcomeMails(a);
            }
            a.platform = f["platform"] ?? a.platform;
            JObject data = new JObject { { "openId", a.openId }, { "userId", a.userId }, { "avatar", a.avatar }, { "nickname", a.nickname } };
            if (a.IsVip.HasValue) data["IsVip"] = a.IsVip.Value;
            if (a.sex.HasValue) data["sex"] = a.sex.Value;
            return Ok(data);
        }
    }

    private static JObject CommitProfile(Form f, Account a)
    {
        a.nickname = f["nickname"] ?? a.nickname;
        a.avatar = f["avatar"] ?? a.avatar;
        int value;
        if (int.TryParse(f["IsVip"], out value)) a.IsVip = value;
        if (int.TryParse(f["sex"], out value)) a.sex = value;
        return Ok(null);
    }

    private static JObject CommitUserData(Form f, Account a)
    {
        string basedata = f["basedata"], alldata = f["alldata"];
        if (basedata == null || alldata == null) return Reply(ERR_BAD_REQUEST, "basedata and alldata required", null);
        a.basedata = basedata;
        a.alldata = alldata;
        return Ok(null);
    }

    /// <summary>UpdateUserDataDown {basedata, alldata} as committed; {} when nothing was committed.</summary>
    private static JObject UpdateUserData(Form f, Account a)
    {
        JObject data = new JObject();
        if (a.alldata != null)
        {
            data["basedata"] = JToken.Parse(a.basedata);
            data["alldata"] = a.alldata;
        }
        return Ok(data);
    }

    /// <summary>The activities held whose templateId is in the comma list templateId.</summary>
    private static JObject GetActivityData(Form f, Account a)
    {
        HashSet<string> ids = new HashSet<string>((f["templateId"] ?? "").Split(',').Select(s => s.Trim()));
        return Ok(new JArray(s_state.Activities.Where(t => ids.Contains((string)t["templateId"])).Select(t => ActivityFor((JObject)t, a))));
    }

    /// <summary>
    /// mailIdStr lists the mails whose award the client already gave (comma list): they are dropped. The
    /// reply {newNum} counts the mails still held.
    /// </summary>
    private static JObject GetMailNum(Form f, Account a)
    {
        HashSet<string> given = new HashSet<string>((f["mailIdStr"] ?? "").Split(',').Select(s => s.Trim()));
        a.Mails.RemoveAll(m => given.Contains((string)m["mailId"]));
        return Ok(new JObject { { "newNum", a.Mails.Count } });
    }

    /// <summary>
    /// Stores a marquee event: field type (BroadcastType) and its parameters, given either as the data JSON
    /// object or as plain fields.
    /// </summary>
    private static JObject SetBroadcast(Form f, Account a)
    {
        int type = f.Int("type", 0);
        if (type == 0) return Reply(ERR_BAD_REQUEST, "type missing", null);
        JObject parameters = f.data != null ? (JObject)f.data.DeepClone() : new JObject();
        foreach (KeyValuePair<string, string> kv in f.fields)
            if (kv.Key != "identifier" && kv.Key != "checksum" && kv.Key != "userId" && kv.Key != "platform" && kv.Key != "type" && kv.Key != "data")
                parameters[kv.Key] = kv.Value;
        s_state.Broadcasts.Add(new JObject { { "userId", a.userId }, { "type", type }, { "parameters", parameters } });
        return Ok(null);
    }

    /// <summary>The broadcasts of other players posted since this user's last fetch (the latest 20): [{type, parameters}].</summary>
    private static JObject GetBroadcasts(Form f, Account a)
    {
        List<JObject> fresh = s_state.Broadcasts.Skip(a.broadcastsSeen).Where(b => (string)b["userId"] != a.userId).ToList();
        a.broadcastsSeen = s_state.Broadcasts.Count;
        return Ok(new JArray(fresh.Skip(Math.Max(0, fresh.Count - BROADCASTS_PER_REPLY))
            .Select(b => new JObject { { "type", b["type"] }, { "parameters", b["parameters"].DeepClone() } })));
    }

    /// <summary>
    /// resString = DeltasResString {honor: [{version, value}]}: the deltas newer than the last applied version
    /// are added to the user's honor. Reply DeltasResStringDown {honor: {version}}, the highest version applied.
    /// </summary>
    private static JObject SetRes(Form f, Account a)
    {
        string resString = f["resString"];
        if (string.IsNullOrEmpty(resString)) return Reply(ERR_BAD_REQUEST, "resString missing", null);
        JArray deltas = JObject.Parse(resString)["honor"] as JArray ?? new JArray();
        foreach (JToken d in deltas.OrderBy(d => (int)d["version"]))
        {
            int version = (int)d["version"];
            if (version <= a.honorVersion) continue;
            a.honor += (int)d["value"];
            a.honorVersion = version;
        }
        return Ok(new JObject { { "honor", new JObject { { "version", a.honorVersion } } } });
    }

    /// <summary>
    /// v1/setScore: JSON {leaderboardId, userId, name, score, hash} (hash not verified: the app secret is a
    /// placeholder). Keeps each user's best (highest) score. ReturnWS {success, data: {rank, score}}.
    /// </summary>
    private static JObject SetScore(JObject request)
    {
        string board = (string)request["leaderboardId"], userId = (string)request["userId"];
        if (string.IsNullOrEmpty(board) || string.IsNullOrEmpty(userId) || request["score"] == null)
            return new JObject { { "success", false }, { "data", null } };
        long score = (long)request["score"];
        lock (s_state.Lock)
        {
            Dictionary<string, JObject> table;
            if (!s_state.Scores.TryGetValue(board, out table)) s_state.Scores[board] = table = new Dictionary<string, JObject>();
            JObject entry;
            if (!table.TryGetValue(userId, out entry)) table[userId] = entry = new JObject { { "userId", userId }, { "score", score } };
            if (score > (long)entry["score"]) entry["score"] = score;
            entry["name"] = (string)request["name"] ?? (string)entry["name"] ?? "";
            List<JObject> ranked = Ranked(table);
            return new JObject { { "success", true }, { "data", new JObject { { "rank", ranked.IndexOf(entry) + 1 }, { "score", entry["score"] } } } };
        }
    }

    /// <summary>
    /// v1/getScore: JSON {leaderboardId, userId, count (default 10)}. ReturnWS {success, data: Leaderboard
    /// {leaderboardId, scores: [{rank, userId, name, score}], userRank, userScore}} (userRank 0 when the user has none).
    /// </summary>
    private static JObject GetScore(JObject request)
    {
        string board = (string)request["leaderboardId"], userId = (string)request["userId"];
        if (string.IsNullOrEmpty(board)) return new JObject { { "success", false }, { "data", null } };
        int count = request["count"] != null ? (int)request["count"] : 10;
        lock (s_state.Lock)
        {
            Dictionary<string, JObject> table;
            List<JObject> ranked = s_state.Scores.TryGetValue(board, out table) ? Ranked(table) : new List<JObject>();
            JArray scores = new JArray();
            for (int i = 0; i < ranked.Count && i < count; i++)
                scores.Add(new JObject { { "rank", i + 1 }, { "userId", ranked[i]["userId"] }, { "name", ranked[i]["name"] }, { "score", ranked[i]["score"] } });
            int mine = ranked.FindIndex(e => (string)e["userId"] == userId);
            return new JObject { { "success", true }, { "data", new JObject {
                { "leaderboardId", board }, { "scores", scores },
                { "userRank", mine + 1 }, { "userScore", mine >= 0 ? (long)ranked[mine]["score"] : 0 } } } };
        }
    }

    private static List<JObject> Ranked(Dictionary<string, JObject> table)
    {
        return table.Values.OrderByDescending(e => (long)e["score"]).ThenBy(e => (string)e["userId"], StringComparer.Ordinal).ToList();
    }
}
