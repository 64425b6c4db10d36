// The game server stand-in: the activity awards (the sign-in days, the one-time tab gifts, the treasure hunt
// rolls) and the turntable. What is offered comes from the seed (Activities, Turntables); what each user
// claimed is kept on the account, and a second claim of the same award is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    /// <summary>Refusals: the award is claimed already (or not open yet); no spins left today.</summary>
    public const int ERR_AWARD_NOT_CLAIMABLE = 2001, ERR_NO_SPINS_LEFT = 2002;

    private const int TEMPLATE_DAY_GIFT = 1, TEMPLATE_TREASURE_HUNT = 4;
    private const int STATUS_CLAIMABLE = 1, STATUS_CLOSED = 2, STATUS_CLAIMED = 3;

    private static readonly Random s_random = new Random();

    /// <summary>
    /// An offered activity as this user sees it. The sign-in gift: the claimed days are 3, the next day is 1
    /// when no day was claimed today, later days 2. The treasure hunt: the slots won are 3. Any other
    /// activity: 3 once claimed, else as offered.
    /// </summary>
    private static JObject ActivityFor(JObject offered, Account a)
    {
        JObject activity = (JObject)offered.DeepClone();
        int templateId = (int)activity["templateId"];
        List<Claim> claims = a.ClaimsOf(templateId);
        JArray data = activity["data"] as JArray ?? new JArray();
        if (templateId == TEMPLATE_DAY_GIFT)
        {
            foreach (JToken day in data) day["status"] = DayGiftStatus((int)day["day"], claims);
        }
        else if (templateId == TEMPLATE_TREASURE_HUNT)
        {
            foreach (JToken slot in data.SelectMany(d => d["content"] as JArray ?? new JArray()))
                slot["status"] = claims.Any(c => c.awardId == (int)slot["place"]) ? STATUS_CLAIMED : STATUS_CLAIMABLE;
        }
        else if (claims.Count > 0)
        {
            activity["status"] = STATUS_CLAIMED;
        }
        return activity;
    }

    private static int DayGiftStatus(int day, List<Claim> claims)
    {
        if (day <= claims.Count) return STATUS_CLAIMED;
        bool claimedToday = claims.Count > 0 && GameDay(claims[claims.Count - 1].time) >= GameDay(UtcNow());
        return day == claims.Count + 1 && !claimedToday ? STATUS_CLAIMABLE : STATUS_CLOSED;
    }

    /// <summary>
    /// /activity/set_activity_award (templateId, awardId). The sign-in day awardId must be the claimable one;
    /// a treasure hunt roll wins one of the slots not won yet (reply place); any other activity is claimed
    /// once. Reply ActivityDetailData: the entry claimed.
    /// </summary>
    private static JObject SetActivityAward(Form f, Account a)
    {
        int templateId = f.Int("templateId", 0), awardId = f.Int("awardId", 0);
        JObject offered = s_state.Activities.OfType<JObject>().FirstOrDefault(t => (int)t["templateId"] == templateId);
        if (offered == null) return Reply(ERR_BAD_REQUEST, "no such activity", null);
        JObject activity = ActivityFor(offered, a);
        JArray data = activity["data"] as JArray ?? new JArray();
        JObject entry;
        if (templateId == TEMPLATE_DAY_GIFT)
        {
            entry = data.OfType<JObject>().FirstOrDefault(d => (int)d["day"] == awardId && (int)d["status"] == STATUS_CLAIMABLE);
        }
        else if (templateId == TEMPLATE_TREASURE_HUNT)
        {
            List<JObject> left = data.SelectMany(d => d["content"] as JArray ?? new JArray()).OfType<JObject>()
                .Where(s => (int)s["status"] != STATUS_CLAIMED).ToList();
            JObject slot = left.Count > 0 ? left[s_random.Next(left.Count)] : null;
            entry = slot == null ? null : new JObject { { "place", slot["place"] }, { "resources", slot["resources"] } };
            if (slot != null) awardId = (int)slot["place"];
        }
        else
        {
            entry = (int)activity["status"] == STATUS_CLAIMED ? null : data.OfType<JObject>().FirstOrDefault() ?? new JObject();
        }
        if (entry == null) return Reply(ERR_AWARD_NOT_CLAIMABLE, "award not claimable", null);
        a.ClaimsOf(templateId).Add(new Claim { awardId = awardId, time = UtcNow() });
        return Ok(entry);
    }

    /// <summary>/game/readDrawAct: the turntable offered (TurntableDown), or null when none is.</summary>
    private static JObject ReadDrawAct(Form f, Account a)
    {
        return Ok(s_state.Turntables.Count > 0 ? s_state.Turntables[0].DeepClone() : null);
    }

    /// <summary>
    /// /game/startDrawGoods: one spin, up to dayMaxNum a day; the prize is one of the turntable's awards
    /// (StartTurntableDown), and it joins the list /game/readDrawList shows.
    /// </summary>
    private static JObject StartDrawGoods(Form f, Account a)
    {
        if (s_state.Turntables.Count == 0) return Reply(ERR_BAD_REQUEST, "no turntable", null);
        JObject table = (JObject)s_state.Turntables[0];
        if (a.turntableDay != GameDay(UtcNow()))
        {
            a.turntableDay = GameDay(UtcNow());
            a.turntableSpins = 0;
        }
        if (a.turntableSpins >= (int)table["dayMaxNum"]) return Reply(ERR_NO_SPINS_LEFT, "no spins left today", null);
        JArray awards = (JArray)table["award"];
        JObject prize = (JObject)awards[s_random.Next(awards.Count)].DeepClone();
        a.turntableSpins++;
        s_state.TurntableWins.Add(new JObject {
            { "actId", table["actId"] }, { "userId", a.userId }, { "nickName", a.nickname },
            { "goodsId", prize["goodsId"] }, { "goodsName", prize["goodsName"] } });
        return Ok(prize);
    }

    /// <summary>/game/readDrawList (actId): the latest prizes won on that turntable, newest first.</summary>
    private static JObject ReadDrawList(Form f, Account a)
    {
        int actId = f.Int("actId", 0);
        return Ok(new JArray(s_state.TurntableWins.Where(w => (int)w["actId"] == actId).Reverse().Take(BROADCASTS_PER_REPLY)
            .Select(w => new JObject { { "userId", w["userId"] }, { "nickName", w["nickName"] }, { "goodsId", w["goodsId"] }, { "goodsName", w["goodsName"] } })));
    }

    public partial class ServerState
    {
        /// <summary>The turntables offered (TurntableDown: actId, award[], costType, costNumber, dayMaxNum); the first is open.</summary>
        public readonly JArray Turntables = new JArray();

        /// <summary>The prizes won: {actId, userId, nickName, goodsId, goodsName}, oldest first.</summary>
        public readonly List<JObject> TurntableWins = new List<JObject>();
    }

    public class Claim
    {
        public int awardId;
        /// <summary>UTC.</summary>
        public DateTime time;
    }

    public partial class Account
    {
        /// <summary>templateId to the awards claimed, oldest first.</summary>
        public readonly Dictionary<int, List<Claim>> Claims = new Dictionary<int, List<Claim>>();

        /// <summary>The game's day of the last spin (GameDay).</summary>
        public DateTime turntableDay;
        public int turntableSpins;

        public List<Claim> ClaimsOf(int templateId)
        {
            List<Claim> claims;
            if (!Claims.TryGetValue(templateId, out claims)) Claims[templateId] = claims = new List<Claim>();
            return claims;
        }
    }
}
