using Xunit;

public class TaskTests
{
    private static string Profile(string initTime, int status, int curValue)
    {
        return "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Coin\":100,\"DayTaskInitTime\":\"" + initTime + "\",\"DayTasks\":["
            + "{\"Id\":2002,\"Condition\":\"\",\"CurValue\":" + curValue + ",\"Desc\":\"Finish 3 races\",\"Status\":" + status + ",\"AwardId\":1001,\"Order\":2},"
            + "{\"Id\":2003,\"Condition\":\"\",\"CurValue\":1,\"Desc\":\"Use 2 items in races\",\"Status\":0,\"AwardId\":1004,\"Order\":3}]}";
    }

    // A finished daily task's row on the map's task panel gives its award (200 coins) once; the row then
    // goes last, shown as got, and a second click on it gives nothing.
    [Fact]
    public void AFinishedTaskGivesItsAwardOnce()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(Profile("12/31/2099 00:00:00", 1, 3)), "wait 20",
            "click Map/UICanvas/WorldMap/m_task_button", "wait 1", "click Map/UICanvas/TaskPanel/m_scrollRect/Tasks/Task0", "wait 1",
            "tree Map/UICanvas/ItemRewards", "click Map/UICanvas/ItemRewards/m_button_close", "wait 1",
            "click Map/UICanvas/TaskPanel/m_scrollRect/Tasks/Task0(Clone)", "wait 1", "tree Map/UICanvas/ItemRewards",
            "tree Map/UICanvas/WorldMap/m_coinCount", "tree Map/UICanvas/TaskPanel/m_scrollRect/Tasks/Task0(Clone)");
        Assert.Equal(2, output.Split("Coins x200").Length);
        Assert.Equal("300", PlayerRun.Shown(output, "m_coinCount"));
        Assert.Contains("m_FinishedMark", output.Substring(output.LastIndexOf("Task0(Clone)")));
    }

    // Day tasks are rebuilt (progress back to 0) once the last build is before the latest 05:00; a build
    // after it keeps the progress.
    [Fact]
    public void DayTasksResetAfterTheLatestFiveOClock()
    {
        string[] commands = { "wait 20", "click Map/UICanvas/WorldMap/m_task_button", "wait 1", "tree Map/UICanvas/TaskPanel/m_scrollRect/Tasks" };
        string kept = PlayerRun.Run(PlayerRun.NewDataPath(Profile("12/31/2099 00:00:00", 0, 2)), commands);
        Assert.Contains("m_progressTxtItem \"2/3\"", kept);
        Assert.Contains("m_progressTxtItem \"1/2\"", kept);
        string reset = PlayerRun.Run(PlayerRun.NewDataPath(Profile("01/01/2020 06:00:00", 0, 2)), commands);
        Assert.Contains("m_progressTxtItem \"0/3\"", reset);
        Assert.Contains("m_progressTxtItem \"0/2\"", reset);
    }
}
