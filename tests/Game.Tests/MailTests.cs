using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class MailTests
{
    // The map's mail button lists the welcome mails the server gave at the first login; taking one
    // attachment grants its coins, drops it from the list, and lowers the badge.
    [Fact]
    public void TakingAMailAttachmentGrantsItAndRemovesTheMail()
    {
        string before = PlayerRun.Run(PlayerRun.NewDataPath(), "wait 20", "tree Map/UICanvas/MapMail/Badge", "click Map/UICanvas/MapMail/m_mail_button", "wait 1",
            "tree Map/UICanvas/Mail/Grid/slot0", "click Map/UICanvas/Mail/Grid/slot0/m_button", "wait 1", "tree Map/UICanvas/ItemRewards",
            "click Map/UICanvas/ItemRewards/m_button_close", "wait 1", "tree Map/UICanvas/Mail/Grid", "tree Map/UICanvas/MapMail/Badge",
            "tree Map/UICanvas/_mainmap/m_coinCount");
        string[] parts = before.Split("Coins x500");
        Assert.Equal(2, parts.Length);
        Assert.Equal("2", PlayerRun.Shown(parts[0], "Count"));
        Assert.Equal("Welcome to the race!", PlayerRun.Shown(parts[0], "Text"));
        Assert.Equal("A gift for the road", PlayerRun.Shown(parts[1], "Text"));
        Assert.Null(PlayerRun.Shown(parts[1], "slot1"));
        Assert.Equal("1", PlayerRun.Shown(parts[1], "Count"));
        Assert.Equal("600", PlayerRun.Shown(parts[1], "m_coinCount"));
    }
}

public class MailOverflowTests
{
    // A mail whose items would pass the cap (99 nitro) is refused by the server with the overflow code:
    // the client grants the award it holds and queues the mail id, and the next count request reports it,
    // so the server drops the mail.
    [Fact]
    public void AnOverflowingMailIsGrantedLocallyAndReportedLater()
    {
        string data = PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Items\":[{\"ID\":40010001,\"Count\":98}]}");
        PlayerRun.Run(data, "wait 20", "click Map/UICanvas/MapMail/m_mail_button", "wait 1", "click Map/UICanvas/Mail/Grid/slot1/m_button", "wait 1");
        string Prefs(string key) => (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))[key];
        int ServerMails() => ((JObject)JObject.Parse(File.ReadAllText(Path.Combine(data, "game-server.json")))["Accounts"]).Properties().Single().Value["Mails"].Count();

        Assert.Equal("2", Prefs("m_notSendedMailId"));
        Assert.Contains("{\"ID\":40010001,\"Count\":100}", Prefs("user_profile"));
        Assert.Equal(2, ServerMails());

        PlayerRun.Run(data, "wait 20");
        Assert.Equal("", Prefs("m_notSendedMailId"));
        Assert.Equal(1, ServerMails());
    }
}
