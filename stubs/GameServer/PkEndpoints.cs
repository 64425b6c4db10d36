// The game server stand-in: the /pk/* endpoints. The player's ladder stars and PK points are kept on the account;
// sign-up hands out the PK socket server's own address; start and settlement read the room that the socket server
// keeps (PkServer.cs). What the server offers (its races and the ladder and gamble levels) is its seed, Seed/pk.json.
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public const int ERR_PK_NOT_IN_ROOM = 1101, ERR_PK_RACE_NOT_OVER = 1102;

    public partial class ServerState
    {
        /// <summary>Race ids the PK rooms race on; ladder levels {level, stars}; gamble levels {level, stake}.</summary>
        public readonly JArray PkRaces = new JArray();
        public readonly JArray PkLadder = new JArray();
        public readonly JArray PkGamble = new JArray();
    }

    public partial class Account
    {
        public int ladderLevel = 1, ladderStar, pkPoint;
    }

    public partial class PkMember
    {
        /// <summary>Set once the member's settlement is applied: the ladder star and the PK point changes.</summary>
        public int starChange, pointChange;
    }

    /// <summary>PKStatus: ladder level and stars, rank among all players by them, PK points.</summary>
    private static JObject PkStatus(Form f, Account a)
    {
        return Ok(new JObject { { "ladderLevel", a.ladderLevel }, { "ladderStar", a.ladderStar }, { "rank", PkRank(a) }, { "pkPoint", a.pkPoint } });
    }

    private static int PkRank(Account a)
    {
        return 1 + s_state.Accounts.Values.Count(o => o.ladderLevel > a.ladderLevel || o.ladderLevel == a.ladderLevel && o.ladderStar > a.ladderStar);
    }

    private static JObject PkSignup(Form f, Account a)
    {
        return Ok(new JObject { { "server_ip", "127.0.0.1" }, { "server_port", PkPort } });
    }

    /// <summary>The race of the player's room (type, level, roomId), the same for all its members.</summary>
    private static JObject PkStartGame(Form f, Account a)
    {
        PkRoom room = PkRoomOf(f, a);
        if (room == null || room.type != f.Int("type", 0) || room.level != f.Int("level", 0)) return Reply(ERR_PK_NOT_IN_ROOM, "not in this room", null);
        if (room.raceId == 0) room.raceId = (int)s_state.PkRaces[(room.id - 1) % s_state.PkRaces.Count];
        return Ok(room.raceId);
    }

    /// <summary>PKLadderResultInfo {type 1 (stars), data}: a win gives a star (a full level goes up), a loss takes one.</summary>
    private static JObject PkLadderSettlement(Form f, Account a)
    {
        return PkSettle(f, a, (room, m, ma, win) =>
        {
            int stars = (int)s_state.PkLadder.First(l => (int)l["level"] == ma.ladderLevel)["stars"];
            bool next = s_state.PkLadder.Any(l => (int)l["level"] == ma.ladderLevel + 1);
            m.starChange = win ? 1 : ma.ladderStar > 0 ? -1 : 0;
            ma.ladderStar += m.starChange;
            if (ma.ladderStar >= stars && next)
            {
                ma.ladderLevel++;
                ma.ladderStar = 0;
            }
            else if (ma.ladderStar > stars) ma.ladderStar = stars;
        }, rows => new JObject { { "type", 1 }, { "data", rows } });
    }

    /// <summary>PKPlayerResultData[]: the winner gains the level's stake, a loser pays it (as far as the points go).</summary>
    private static JObject PkGambleSettlement(Form f, Account a)
    {
        return PkSettle(f, a, (room, m, ma, win) =>
        {
            int stake = (int)s_state.PkGamble.First(l => (int)l["level"] == room.level)["stake"];
            m.pointChange = win ? stake : -System.Math.Min(stake, ma.pkPoint);
            ma.pkPoint += m.pointChange;
        }, rows => rows);
    }

    /// <summary>
    /// Settles each member of the player's room whose outcome is known (they completed, or someone won), once, and
    /// answers a row for every member: the changes, then the account's ladder, rank and points.
    /// </summary>
    private static JObject PkSettle(Form f, Account a, System.Action<PkRoom, PkMember, Account, bool> apply, System.Func<JArray, JToken> reply)
    {
        PkRoom room = PkRoomOf(f, a);
        if (room == null) return Reply(ERR_PK_NOT_IN_ROOM, "not in this room", null);
        if (!room.members.First(m => m.userId.ToString() == a.userId).completed) return Reply(ERR_PK_RACE_NOT_OVER, "race not over", null);
        JArray rows = new JArray();
        foreach (PkMember m in room.members)
        {
            Account ma;
            if (!s_state.Accounts.TryGetValue(m.userId.ToString(), out ma)) continue;
            bool win = room.finished.Count > 0 && room.finished[0] == m.userId;
            if (!m.settled && (m.completed || room.finished.Count > 0))
            {
                m.settled = true;
                apply(room, m, ma, win);
            }
            rows.Add(new JObject { { "userId", ma.userId }, { "avatar", ma.avatar }, { "nickname", ma.nickname }, { "star", m.starChange },
                { "newStar", ma.ladderStar }, { "level", ma.ladderLevel }, { "rank", PkRank(ma) }, { "pkPoint", m.pointChange } });
        }
        return Ok(reply(rows));
    }

    private static PkRoom PkRoomOf(Form f, Account a)
    {
        PkRoom room;
        if (!s_state.PkRooms.TryGetValue(f.Int("roomId", 0), out room)) return null;
        return room.members.Any(m => m.userId.ToString() == a.userId) ? room : null;
    }
}
