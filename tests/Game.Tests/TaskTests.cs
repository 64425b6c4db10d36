/*
 * Each test starts the Player on a saved profile holding two daily tasks, drives it by commands
 * and checks the UI tree lines it printed. Profile builds that JSON; the first test plays a whole
 * career race and takes the task award, the second checks when progress is rebuilt.
 */
using Xunit;

public class TaskTests
{
    /// <summary>
    /// initTime becomes DayTaskInitTime in month/day/year form; status and curValue set task 2002
    /// only, while task 2003 always stays at 1 with status 0.
    /// </summary>
    private static string Profile(string initTime, int status, int curValue)
    {
        return "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Coin\":100,\"DayTaskInitTime\":\"" + initTime + "\",\"DayTasks\":["
            + "{\"Id\":2002,\"Condition\":\"\",\"CurValue\":" + curValue + ",\"Desc\":\"Finish 3 races\",\"Status\":" + status + ",\"AwardId\":1001,\"Order\":2},"
            + "{\"Id\":2003,\"Condition\":\"\",\"CurValue\":1,\"Desc\":\"Use 2 items in races\",\"Status\":0,\"AwardId\":1004,\"Order\":3}]}";
    }

    // A career race finishes the daily "Finish 3 races" task (2 done before): after the race the task pop-up
    // offers its 200 coins and takes them; on the map the task row is shown as got and gives nothing more.
    [Fact]
    public void ARaceFinishesADailyTaskWhoseAwardIsTakenOnce()
    {
        // A build time in 2099 is never before the latest 05:00, so the 2 races done are kept and
        // one more race reaches 3.
        string data = PlayerRun.NewDataPath(Profile("12/31/2099 00:00:00", 0, 2).Replace("[101]", "[101,102,104,105,111,112,141,142,171,175]"));
        string output = PlayerRun.Run(data, "wait 30", "click Map/UICanvas/UI_CoinPackage/m_closeBtn", "wait 1",
            "click Map/UICanvas/_mainmap/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races", "wait 1",
            "click Map/UICanvas/_mainmap/select_track/Next", "wait 1", "click Map/UICanvas/_mainmap/select_car/Next", "wait 1",
            "click Map/UICanvas/_mainmap/RaceShop/m_button_normal_race", "wait 5", "hold UpArrow", "wait 170",
            "click IngameUI/ResultsAndRewards/Results/Next", "wait 5", "click IngameUI/TaskPopPanel/m_btnGoTask", "wait 2",
            "tree IngameUI/ItemRewards", "click IngameUI/ItemRewards/m_button_close", "wait 1",
            "click IngameUI/ResultsAndRewards/Rewards/Next", "wait 30", "tree Map/UICanvas/_mainmap/m_coinCount",
            "click Map/UICanvas/_mainmap/m_task_button", "wait 1", "click Map/UICanvas/TaskPanel/m_scrollRect/Tasks/Task0(Clone)", "wait 1",
            "tree Map/UICanvas/ItemRewards", "tree Map/UICanvas/_mainmap/m_coinCount", "tree Map/UICanvas/TaskPanel/m_scrollRect/Tasks/Task0(Clone)");
        // Two pieces means "Coins x200" appears exactly once: shown by the race's task pop-up and
        // not again by the map's task row.
        Assert.Equal(2, output.Split("Coins x200").Length);
        int coins = int.Parse(PlayerRun.Shown(output, "m_coinCount"));
        // Shown reads the last m_coinCount line; from 100 coins, more than 300 means the 200-coin
        // award and the race's winnings both arrived.
        Assert.True(coins > 300, output);
        // Three pieces means two tree lines show the same count, before and after clicking the
        // task row, so that click gave nothing.
        Assert.Equal(3, output.Split("m_coinCount \"" + coins + "\"").Length);
        // Only text after the last Task0(Clone) line is searched, so the mark must be on the row
        // printed last.
        Assert.Contains("m_FinishedMark", output.Substring(output.LastIndexOf("Task0(Clone)")));
    }

    // Day tasks are rebuilt (progress back to 0) once the last build is before the latest 05:00; a build
    // after it keeps the progress.
    [Fact]
    public void DayTasksResetAfterTheLatestFiveOClock()
    {
        string[] commands = { "wait 20", "click Map/UICanvas/_mainmap/m_task_button", "wait 1", "tree Map/UICanvas/TaskPanel/m_scrollRect/Tasks" };
        // 2099 keeps the progress: task 2002 shows 2 of 3 and task 2003 shows 1 of 2.
        string kept = PlayerRun.Run(PlayerRun.NewDataPath(Profile("12/31/2099 00:00:00", 0, 2)), commands);
        Assert.Contains("m_progressTxtItem \"2/3\"", kept);
        Assert.Contains("m_progressTxtItem \"1/2\"", kept);
        // 06:00 on 01/01/2020 is before the latest 05:00, so both tasks are rebuilt and show 0.
        string reset = PlayerRun.Run(PlayerRun.NewDataPath(Profile("01/01/2020 06:00:00", 0, 2)), commands);
        Assert.Contains("m_progressTxtItem \"0/3\"", reset);
        Assert.Contains("m_progressTxtItem \"0/2\"", reset);
    }
}
