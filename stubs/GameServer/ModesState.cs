// The game server stand-in: the state of the arena, ladder ("qualifying") and rally ("league") modes. What
// the server offers (the arena stages, the ladder phases, races, AI rows and honor shop, the leagues and
// their races, the AI players) is its seed, Seed/modes.json; what players did is kept per account, by week.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public partial class ServerState
    {
        /// <summary>Arena stages offered: {rallyId}.</summary>
        public readonly JArray Arenas = new JArray();
        /// <summary>Ladder phases {phase, integral, honor_max}, the race ids and AI indexes of a ladder match.</summary>
        public readonly JArray LadderPhases = new JArray();
        public readonly JArray LadderRaces = new JArray();
        public readonly JArray LadderAi = new JArray();
        /// <summary>The honor shop: LadderCommodityInfo {itemId, itemHonor, pieces, resources}.</summary>
        public readonly JArray LadderStore = new JArray();
        /// <summary>Leagues offered: {rallyId, raceIds}.</summary>
        public readonly JArray Rallies = new JArray();
        /// <summary>Opponents when there are too few other accounts: PlayerBaceInfo {userId, nickname, avatar}.</summary>
        public readonly JArray AiPlayers = new JArray();
    }

    public partial class Account
    {
        /// <summary>Arena stage id to this week's best committed time (ms).</summary>
        public readonly Dictionary<int, WeekValue> ArenaBest = new Dictionary<int, WeekValue>();
        /// <summary>League id to this week's summed score.</summary>
        public readonly Dictionary<int, WeekValue> RallyScore = new Dictionary<int, WeekValue>();
        /// <summary>League id to the player's run (RallyInfoDown JSON).</summary>
        public readonly Dictionary<int, JObject> RallyRuns = new Dictionary<int, JObject>();

        public int ladderIntegral, ladderWeekHonor, ladderMedal, ladderLastWeekMedal, ladderGameTotal;
        public DateTime ladderWeek;
        /// <summary>The ladder match started and not yet won: its stakes (LadderStartDown fields and winIntegral, winHonor).</summary>
        public JObject ladderMatch;
    }

    public class WeekValue
    {
        public DateTime week;
        public int value;
    }

    /// <summary>Monday of the current week on the game's day (GameDay, UTC+8): ranks and ladder honor run by these weeks.</summary>
    public static DateTime ThisWeek()
    {
        DateTime today = GameDay(UtcNow());
        return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
    }
}
