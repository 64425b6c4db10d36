using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Xunit;

public class ServiceTests
{
    // The map's feedback button opens the feedback view; an empty text is refused, a written one is
    // sent (/log/set_msg) and held by the server for the player's account, across a restart.
    [Fact]
    public void FeedbackIsSentAndHeldByTheServer()
    {
        string data = PlayerRun.NewDataPath();
        string output = PlayerRun.Run(data, "wait 20", "click Map/UICanvas/_mainmap/m_feedbackBtn", "wait 1",
            "click Map/UICanvas/UI_Feedback/m_submitBtn", "tree Map/UICanvas/UI_HintPanel(Clone)", "wait 4",
            "type Map/UICanvas/UI_Feedback/m_content The third race is too hard", "click Map/UICanvas/UI_Feedback/m_submitBtn", "wait 1",
            "tree Map/UICanvas/UI_HintPanel(Clone)", "tree Map/UICanvas/UI_Feedback");
        PlayerRun.Run(data, "wait 1");   // a restart: the server loads its accounts and saves them again

        Assert.Equal(new[] { "Please write your feedback", "Thank you for your feedback" },
            System.Text.RegularExpressions.Regex.Matches(output, "_content \"(.*)\"").Select(m => m.Groups[1].Value));
        Assert.Contains("[Player] no active object at Map/UICanvas/UI_Feedback", output);
        JObject account = (JObject)((JObject)JObject.Parse(File.ReadAllText(Path.Combine(data, "game-server.json")))["Accounts"]).Properties().Single().Value;
        Assert.Equal(("feedback", "The third race is too hard"), ((string)account["Messages"][0]["type"], (string)account["Messages"][0]["msg"]));
    }

    // Each daily limit of the server turns over on the game's day (UTC+8, HTimeManager's clock): the
    // turntable's spins used up at 15:59 UTC come back at 16:00 UTC, the game's midnight. The arena's and
    // ladder's week turns on it too: a time committed on Sunday 15:59 UTC ranks until the game's Monday midnight.
    [Fact]
    public void TurntableSpinsAndTheArenaWeekTurnAtTheGamesMidnight()
    {
        EngineHost.PersistentDataPath = PlayerRun.NewDataPath();
        Program.StartServer();
        try
        {
            var http = new HttpClient();
            Func<string, JObject> post = path => JObject.Parse(http.PostAsync("http://127.0.0.1:" + GameServer.Port + path, new FormUrlEncodedContent(
                new Dictionary<string, string> { { "userId", "u1" }, { "rallyId", "2001" }, { "time", "60000" } })).Result.Content.ReadAsStringAsync().Result);
            post("/user/login");
            GameServer.UtcNow = () => new DateTime(2026, 12, 14, 15, 59, 0, DateTimeKind.Utc);
            Assert.Equal(new[] { 0, 0, 0, GameServer.ERR_NO_SPINS_LEFT }, Enumerable.Range(0, 4).Select(_ => (int)post("/game/startDrawGoods")["code"]));
            GameServer.UtcNow = () => new DateTime(2026, 12, 14, 16, 0, 0, DateTimeKind.Utc);
            Assert.Equal(0, (int)post("/game/startDrawGoods")["code"]);
            GameServer.UtcNow = () => new DateTime(2026, 12, 20, 15, 59, 0, DateTimeKind.Utc);
            post("/drag_race/commit_arena");
            Assert.Equal(1, (int)post("/drag_race/arena_rank")["data"]["myRank"]);
            GameServer.UtcNow = () => new DateTime(2026, 12, 20, 16, 0, 0, DateTimeKind.Utc);
            Assert.Equal(0, (int)post("/drag_race/arena_rank")["data"]["myRank"]);
        }
        finally
        {
            GameServer.UtcNow = () => DateTime.UtcNow;
            GameServer.Stop();
        }
    }
}
