using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

public class TutorialTests
{
    // A profile past the tutorial race (101) meets step 102 on the map: TutorialView finds San Francisco's button at
    // the scene path the code names and shows the step over it; it is still showing 20 s later (not passed, where a
    // step whose target is missing hides at once and counts as passed), and a tap on the button passes it (saved),
    // and the race selection's next step follows.
    [Fact]
    public void SanFranciscoStepWaitsForItsButtonAndIsRecordedWhenTapped()
    {
        string data = PlayerRun.NewDataPath();
        string output = PlayerRun.Run(data, "wait 20", "click Map/UICanvas/ModalView(Clone)/OkTrigger", "wait 2",
            "click Map/UICanvas/UI_CoinPackage/m_closeBtn", "wait 20", "tree Map/UICanvas/UI_Tutorial(Clone)/Content",
            "click Map/UICanvas/_mainmap/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races",
            "wait 1", "tree Map/UICanvas/UI_Tutorial(Clone)/Content");
        int shown = output.IndexOf("Content \"Tap San Francisco to pick your next race.\"");
        Assert.True(shown >= 0 && shown < output.IndexOf("\"tutorial_Tutorial_Cap_San_Francisco_click\""), output);
        Assert.Equal("Tap Next to choose your car.", PlayerRun.Shown(output, "Content"));
        var profile = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["user_profile"]);
        Assert.Contains(102, profile["CompleteTutorials"].ToObject<int[]>());
    }

    // A click is raised on the pointer's release, as in Unity, so a step that a click opens does not see that release:
    // the race selection's step, opened by the tap on San Francisco, still shows 3 s on and passes on the tap on Next.
    [Fact]
    public void StepOpenedByAClickStaysUntilTheNextTap()
    {
        string data = PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102]}");
        string output = PlayerRun.Run(data, "wait 20",
            "click Map/UICanvas/_mainmap/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races",
            "wait 3", "tree Map/UICanvas/UI_Tutorial(Clone)/Content", "click Map/UICanvas/_mainmap/select_track/Next");
        int shown = output.IndexOf("Content \"Tap Next to choose your car.\"");
        Assert.True(shown >= 0 && shown < output.IndexOf("\"tutorial_Track_Next_click\""), output);
    }
}
