// The game server stand-in: its in-memory state. Accounts (keyed by userId) hold what the clients committed;
// the server-wide lists hold what the server offers (its own small seed, Seed/*.json: each file an object
// whose keys name these lists) and what players posted (broadcasts, leaderboard scores). Every access holds Lock.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    /// <summary>The server's clock (UTC); a test may set it to another hour.</summary>
    public static Func<DateTime> UtcNow = () => DateTime.UtcNow;

    /// <summary>
    /// The game's day of a UTC moment: the date on the game's clock, UTC+8 (HTimeManager.timeZone). Each daily
    /// limit (sign-in day, spins, video watches, a race's day board) turns over with it, as the game's own count does.
    /// </summary>
    public static DateTime GameDay(DateTime utc) { return utc.AddHours(8).Date; }

    public partial class ServerState
    {
        public readonly object Lock = new object();

        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();

        // What the server offers, as the client's classes read them (GetNews_Down, ActivityData with templateId,
        // PackagePopupInfo, SwitchData {templateId, status}, TrialCarDown, ChannelPayConfig, video entries).
        public readonly JArray News = new JArray();
        public readonly JArray Activities = new JArray();
        public readonly JArray Popups = new JArray();
        public readonly JArray Switches = new JArray();
        public readonly JArray TrialCars = new JArray();
        public readonly JArray PayConfigs = new JArray();
        public readonly JArray Videos = new JArray();

        /// <summary>Posted by /radio/set_data: {userId, type, parameters}, oldest first.</summary>
        public readonly List<JObject> Broadcasts = new List<JObject>();

        /// <summary>Leaderboard id to (userId to best entry {userId, name, score}).</summary>
        public readonly Dictionary<string, Dictionary<string, JObject>> Scores = new Dictionary<string, Dictionary<string, JObject>>();

        /// <summary>Appends the rows of each seed file in folder to the offered list its key names.</summary>
        public void LoadSeed(string folder)
        {
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.json"))
                foreach (KeyValuePair<string, JToken> list in JObject.Parse(File.ReadAllText(file)))
                {
                    JArray target = (JArray)GetType().GetField(list.Key).GetValue(this);
                    foreach (JToken row in (JArray)list.Value) target.Add(row.DeepClone());
                }
        }
    }

    public partial class Account
    {
        public string userId;
        public string platform;
        public string openId;
        public string nickname = "";
        public string avatar = "";
        public int? IsVip;
        public int? sex;

        /// <summary>As the last /user/commit_userdata sent them: basedata JSON, alldata gzip/Base64 text.</summary>
        public string basedata;
        public string alldata;

        public int honor;
        /// <summary>The highest honor delta version applied.</summary>
        public int honorVersion;

        /// <summary>Mails held for the user (MailData JSON with mailId).</summary>
        public readonly List<JObject> Mails = new List<JObject>();

        /// <summary>How many of ServerState.Broadcasts this user has been sent.</summary>
        public int broadcastsSeen;
    }
}
