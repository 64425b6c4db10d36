using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class ServiceTests
{
    // The map's feedback button opens the feedback view; an empty text is refused, a written one is
    // sent (/log/set_msg) and held by the server for the player's account.
    [Fact]
    public void FeedbackIsSentAndHeldByTheServer()
    {
        string data = PlayerRun.NewDataPath();
        string output = PlayerRun.Run(data, "wait 20", "click Map/UICanvas/_mainmap/m_feedbackBtn", "wait 1",
            "click Map/UICanvas/UI_Feedback/m_submitBtn", "tree Map/UICanvas/UI_HintPanel(Clone)", "wait 4",
            "type Map/UICanvas/UI_Feedback/m_content The third race is too hard", "click Map/UICanvas/UI_Feedback/m_submitBtn", "wait 1",
            "tree Map/UICanvas/UI_HintPanel(Clone)", "tree Map/UICanvas/UI_Feedback");

        Assert.Equal(new[] { "Please write your feedback", "Thank you for your feedback" },
            System.Text.RegularExpressions.Regex.Matches(output, "_content \"(.*)\"").Select(m => m.Groups[1].Value));
        Assert.Contains("[Player] no active object at Map/UICanvas/UI_Feedback", output);
        JObject account = (JObject)((JObject)JObject.Parse(File.ReadAllText(Path.Combine(data, "game-server.json")))["Accounts"]).Properties().Single().Value;
        Assert.Equal(("feedback", "The third race is too hard"), ((string)account["Messages"][0]["type"], (string)account["Messages"][0]["msg"]));
    }
}
