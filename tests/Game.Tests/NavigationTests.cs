using System.Linq;
using Xunit;

public class NavigationTests
{
    // Keys as a keyboard or pad gives them: on the map Enter presses the highlighted OK of the "San Francisco
    // is unlocked" message, then the highlighted city (the race selection opens); in the user info view the
    // arrows move the highlight from "copy id" to "rename" and Enter opens the rename view.
    [Fact]
    public void ArrowsMoveTheHighlightAndEnterPressesTheFocusedControl()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(), "wait 20",
            "tree Map/UICanvas/ModalView(Clone)/OkTrigger", "key Return", "wait 1",
            "tree Map/UICanvas/_mainmap/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races", "key Return", "wait 1",
            "tree Map/UICanvas/_mainmap/select_track", "click Map/UICanvas/_mainmap/m_button_userInfo", "wait 1",
            "tree Map/UICanvas/UserInfoPanel/m_copyButton", "key RightArrow", "wait 1", "tree Map/UICanvas/UserInfoPanel/m_copyButton",
            "tree Map/UICanvas/UserInfoPanel/m_updateNameButton", "key Return", "wait 1", "tree Map/UICanvas/UI_ResetName/m_inputField_Name");
        Assert.Contains("OkTrigger\n  m_highlight\n", output);
        Assert.Contains("_button_3_races\n  m_highlight\n", output);
        Assert.Contains("\nselect_track\n", output);
        Assert.Contains("m_copyButton\n  m_highlight\nm_copyButton\nm_updateNameButton\n  m_highlight\n", output);
        Assert.Contains("\nm_inputField_Name\n", output);
    }

    // On the map the arrows leave a cup at its edge city through the map's cup actions: right from San Francisco
    // scrolls to Nevada (held by the profile) and its Las Vegas button takes the highlight; Enter opens its races.
    [Fact]
    public void ArrowsMoveTheMapHighlightFromCupToCup()
    {
        const string W = "Map/UICanvas/_mainmap";
        System.Func<string, string> items = ids => string.Join(",", ids.Split(' ').Select(id => "{\"ItemId\":\"" + id + "\",\"BaseGameItemId\":\"" + id + "\"}"));
        string output = PlayerRun.Run(PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Cups\":[" +
            items("01_california 02_nevada") + "],\"Cities\":[" + items("00_tutorial 01_san_francisco 01_las_vegas") + "]}"), "wait 20",
            "click Map/UICanvas/UI_CoinPackage/m_closeBtn", "wait 2", "tree " + W + "/map_scroll_rect/map/points/02_nevada", "key RightArrow", "wait 8",
            "tree " + W + "/m_title", "tree " + W + "/map_scroll_rect/map/points/02_nevada", "key Return", "wait 1", "tree " + W + "/select_track/RaceName");
        Assert.Contains("01_las_vegas\n    city_button\n      Name\n      _button_3_races\n      Locked\n", output);
        Assert.Contains("m_title \"Nevada\"", output);
        Assert.Contains("01_las_vegas\n    city_button\n      Name \"Las Vegas\"\n      _button_3_races\n        m_highlight\n", output);
        Assert.Contains("RaceName \"Las Vegas 1\"", output);
    }

    // The race selection is left by Escape (its navigation context's cancel) and by its back button alike.
    [Fact]
    public void EscapeAndTheBackButtonLeaveTheRaceSelection()
    {
        const string W = "Map/UICanvas/_mainmap", City = "click " + W + "/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races";
        string output = PlayerRun.Run(PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,141,142]}"),
            "wait 30", "click Map/UICanvas/UI_CoinPackage/m_closeBtn", City, "wait 1", "tree " + W + "/select_track/RaceName", "key Escape", "wait 1",
            "tree " + W + "/select_track", City, "wait 1", "click " + W + "/select_track/Back", "wait 1", "tree " + W + "/select_track");
        Assert.Contains("RaceName \"San Francisco 1\"", output);
        Assert.Equal(2, output.Split("no active object at " + W + "/select_track\n").Length - 1);
    }
}
