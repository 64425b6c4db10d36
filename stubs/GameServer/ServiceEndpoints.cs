// The game server stand-in: the service calls. /log/set_msg keeps a player's message (feedback or a log line),
// /record/phone keeps the phone number a player left for a phone-credit product.
using System;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    public partial class Account
    {
        /// <summary>{type, msg, time} as sent to /log/set_msg, oldest first.</summary>
        public JArray Messages = new JArray();

        /// <summary>{phone, productId, price, ptype, pcount} as sent to /record/phone.</summary>
        public JArray PhoneRecords = new JArray();
    }

    private static JObject SetMsg(Form f, Account a)
    {
        if (string.IsNullOrEmpty(f["type"]) || string.IsNullOrEmpty(f["msg"])) return Reply(ERR_BAD_REQUEST, "type and msg required", null);
        a.Messages.Add(new JObject { { "type", f["type"] }, { "msg", f["msg"] }, { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
        return Ok(null);
    }

    private static JObject RecordPhone(Form f, Account a)
    {
        if (string.IsNullOrEmpty(f["phone"])) return Reply(ERR_BAD_REQUEST, "phone required", null);
        a.PhoneRecords.Add(new JObject { { "phone", f["phone"] }, { "productId", f["productId"] }, { "price", f["price"] }, { "ptype", f["ptype"] }, { "pcount", f["pcount"] } });
        return Ok(null);
    }
}
