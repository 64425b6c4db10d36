// The game server stand-in: the mailbox. Each account holds its mails (MailData JSON); a new account gets the
// welcome mails of the seed (Seed/mail.json, WelcomeMails: {title, source, days, award}). Taking a mail's
// attachment removes the mail and answers its award (FreeGiftResource); when its items would pass a cap of the
// seed (ItemCaps: {id, max}) over the player's last committed stock, the answer is the overflow code and the
// mail stays until the client reports it granted (mailIdStr).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public partial class ServerState
    {
        /// <summary>The mails each new account finds in its mailbox: {title, source, days (to expiry), award}.</summary>
        public readonly JArray WelcomeMails = new JArray();

        /// <summary>The most of an item a player may hold: {id, max}.</summary>
        public readonly JArray ItemCaps = new JArray();

        public int LastMailId;
    }

    /// <summary>Adds a mail to the account's box with a new mailId; expire is in unix seconds.</summary>
    public static JObject AddMail(Account a, string title, int source, int days, JObject award)
    {
        JObject mail = new JObject {
            { "mailId", ++s_state.LastMailId }, { "title", title }, { "source", source },
            { "expire", DateTimeOffset.UtcNow.AddDays(days).ToUnixTimeSeconds() },
            { "readFlag", 0 }, { "attachmentFlag", 0 }, { "award", award.DeepClone() } };
        a.Mails.Add(mail);
        return mail;
    }

    /// <summary>At the account's first login.</summary>
    private static void GiveWelcomeMails(Account a)
    {
        foreach (JToken m in s_state.WelcomeMails)
            AddMail(a, (string)m["title"], (int)m["source"], (int)m["days"], (JObject)m["award"]);
    }

    /// <summary>Drops the mails the client already granted (mailIdStr) and the expired ones.</summary>
    private static void DropMails(Form f, Account a)
    {
        HashSet<string> given = new HashSet<string>((f["mailIdStr"] ?? "").Split(',').Select(s => s.Trim()));
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        a.Mails.RemoveAll(m => given.Contains((string)m["mailId"]) || (long)m["expire"] < now);
    }

    /// <summary>GetMailList_Down {newNum, mailList}: the mails held, oldest first.</summary>
    private static JObject GetMailList(Form f, Account a)
    {
        DropMails(f, a);
        return Ok(new JObject { { "newNum", a.Mails.Count }, { "mailList", new JArray(a.Mails.Select(m => m.DeepClone())) } });
    }

    /// <summary>Takes the attachment of mailId: the mail is removed, its award answered.</summary>
    private static JObject AttachmentSingle(Form f, Account a)
    {
        JObject mail = a.Mails.FirstOrDefault(m => (string)m["mailId"] == f["mailId"]);
        if (mail == null) return Reply(ERR_BAD_REQUEST, "no such mail", null);
        if (Overflows(a, new[] { mail })) return Reply(ERR_ITEM_OVERFLOW, "item overflow", null);
        a.Mails.Remove(mail);
        return Ok(mail["award"].DeepClone());
    }

    /// <summary>Takes the attachments of the comma list mailIdAry: the mails are removed, their awards answered summed.</summary>
    private static JObject AttachmentMulti(Form f, Account a)
    {
        HashSet<string> ids = new HashSet<string>((f["mailIdAry"] ?? "").Split(',').Select(s => s.Trim()));
        List<JObject> mails = a.Mails.Where(m => ids.Contains((string)m["mailId"])).ToList();
        if (mails.Count == 0) return Reply(ERR_BAD_REQUEST, "no such mail", null);
        if (Overflows(a, mails)) return Reply(ERR_ITEM_OVERFLOW, "item overflow", null);
        JObject sum = new JObject();
        foreach (JObject mail in mails)
        {
            a.Mails.Remove(mail);
            foreach (KeyValuePair<string, JToken> part in (JObject)mail["award"])
            {
                if (part.Value.Type == JTokenType.Integer) sum[part.Key] = (int)(sum[part.Key] ?? 0) + (int)part.Value;
                else if (part.Value is JArray list) sum[part.Key] = new JArray(((JArray)(sum[part.Key] ?? new JArray())).Concat(list.DeepClone()));
            }
        }
        return Ok(sum);
    }

    /// <summary>The client's code for "item overflow" (MailManager).</summary>
    public const int ERR_ITEM_OVERFLOW = -4;

    /// <summary>Whether the mails' items added to the stock of the last committed profile pass a cap.</summary>
    private static bool Overflows(Account a, IEnumerable<JObject> mails)
    {
        Dictionary<int, int> stock = new Dictionary<int, int>();
        if (a.alldata != null)
        {
            byte[] zipped = Convert.FromBase64String(a.alldata);
            using (var gzip = new System.IO.Compression.GZipStream(new System.IO.MemoryStream(zipped), System.IO.Compression.CompressionMode.Decompress))
            using (var reader = new System.IO.StreamReader(gzip))
                foreach (JToken item in (JArray)JObject.Parse(reader.ReadToEnd())["Items"] ?? new JArray())
                    stock[(int)item["ID"]] = (int)item["Count"];
        }
        foreach (JToken item in mails.SelectMany(m => (JArray)m["award"]["items"] ?? new JArray()))
        {
            int id = (int)item["id"], have;
            stock.TryGetValue(id, out have);
            stock[id] = have + (int)item["num"];
        }
        return s_state.ItemCaps.Any(c => stock.TryGetValue((int)c["id"], out int n) && n > (int)c["max"]);
    }
}
