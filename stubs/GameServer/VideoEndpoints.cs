// The game server stand-in: rewarded videos. What it offers is its seed (ServerState.Videos); each account's
// watches are counted per day and video id, and each offered video comes back with today's count (times).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public partial class Account
    {
        /// <summary>The game's day (yyyyMMdd, GameDay) to video id to watches.</summary>
        public readonly Dictionary<string, Dictionary<int, int>> VideoWatches = new Dictionary<string, Dictionary<int, int>>();
    }

    private static Dictionary<int, int> TodaysWatches(Account a)
    {
        string day = GameDay(UtcNow()).ToString("yyyyMMdd");
        Dictionary<int, int> watches;
        if (!a.VideoWatches.TryGetValue(day, out watches))
        {
            a.VideoWatches.Clear();
            watches = a.VideoWatches[day] = new Dictionary<int, int>();
        }
        return watches;
    }

    /// <summary>The offered videos, each with the account's watches of it today.</summary>
    private static JObject GetVideos(Form f, Account a)
    {
        Dictionary<int, int> watches = TodaysWatches(a);
        JArray videos = new JArray();
        foreach (JToken offer in s_state.Videos)
        {
            JObject video = (JObject)offer.DeepClone();
            int times;
            watches.TryGetValue((int)video["id"], out times);
            video["times"] = times;
            videos.Add(video);
        }
        return Ok(videos);
    }

    /// <summary>Counts a completed watch of the video id; an id not offered, or watched its num times today, is refused.</summary>
    private static JObject SetVideo(Form f, Account a)
    {
        int id = f.Int("id", 0);
        JToken offer = null;
        foreach (JToken v in s_state.Videos) if ((int)v["id"] == id) offer = v;
        if (offer == null) return Reply(ERR_BAD_REQUEST, "video not offered", null);
        Dictionary<int, int> watches = TodaysWatches(a);
        int times;
        watches.TryGetValue(id, out times);
        if (times >= (int)offer["num"]) return Reply(ERR_BAD_REQUEST, "no watches left today", null);
        watches[id] = times + 1;
        return Ok(new JObject { { "id", id }, { "times", times + 1 } });
    }
}
