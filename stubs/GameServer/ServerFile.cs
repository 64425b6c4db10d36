// The game server stand-in: its accounts kept in a file between runs of the host (a real server outlives the
// app), so what a player committed (profile, nickname, mails left, broadcasts, feedback) is there again after a restart.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public static void SaveAccounts(string file)
    {
        lock (s_state.Lock)
        {
            JObject saved = new JObject { { "LastMailId", s_state.LastMailId } };
            JObject accounts = new JObject();
            foreach (KeyValuePair<string, Account> a in s_state.Accounts) accounts[a.Key] = JObject.FromObject(a.Value);
            saved["Accounts"] = accounts;
            saved["Broadcasts"] = new JArray(s_state.Broadcasts);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, saved.ToString(Formatting.Indented));
        }
    }

    public static void LoadAccounts(string file)
    {
        if (!File.Exists(file)) return;
        JObject saved = JObject.Parse(File.ReadAllText(file));
        lock (s_state.Lock)
        {
            s_state.LastMailId = (int)saved["LastMailId"];
            foreach (KeyValuePair<string, JToken> a in (JObject)saved["Accounts"])
            {
                // Newtonsoft fills the account's read-only lists (mails, claims) in place and sets its JArrays (messages).
                s_state.Accounts[a.Key] = a.Value.ToObject<Account>();
            }
            foreach (JToken b in saved["Broadcasts"] ?? new JArray()) s_state.Broadcasts.Add((JObject)b);
        }
    }
}
