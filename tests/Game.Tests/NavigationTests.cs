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
            "tree Map/UICanvas/WorldMap/Cups/Content/01_california/01_san_francisco/Unlocked", "key Return", "wait 1",
            "tree Map/UICanvas/WorldMap/select_track", "click Map/UICanvas/WorldMap/m_button_userInfo", "wait 1",
            "tree Map/UICanvas/UserInfoPanel/m_copyButton", "key RightArrow", "wait 1", "tree Map/UICanvas/UserInfoPanel/m_copyButton",
            "tree Map/UICanvas/UserInfoPanel/m_updateNameButton", "key Return", "wait 1", "tree Map/UICanvas/UI_ResetName/m_inputField_Name");
        Assert.Contains("OkTrigger\n  m_highlight\n", output);
        Assert.Contains("Unlocked\n  m_highlight\n", output);
        Assert.Contains("\nselect_track\n", output);
        Assert.Contains("m_copyButton\n  m_highlight\nm_copyButton\nm_updateNameButton\n  m_highlight\n", output);
        Assert.Contains("\nm_inputField_Name\n", output);
    }
}
