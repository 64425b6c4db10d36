using Xunit;

// The garage and the car economy, through the Player's map scene as the player meets them (each run its own
// process: the game's singletons live for a whole process).
public class GarageTests
{
    const string Garage = "Map/UICanvas/WorldMap/CarSelection";

    // Boots with a profile past the tutorials (the buy-car and upgrade steps too), runs to the map, then the commands.
    static string RunAtMap(string profile, params string[] commands)
    {
        string data = PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,131,141,142]," + profile + "}");
        var all = new System.Collections.Generic.List<string> { "wait 30", "click Map/UICanvas/WorldMap/Garage", "wait 5" };
        foreach (string c in commands) { all.Add(c); if (c.StartsWith("click")) all.Add("wait 5"); }
        return PlayerRun.Run(data, all.ToArray());
    }

    [Fact]
    public void SecondCarIsBoughtWithCoinsAndTheNextOneRefusedWithTooFew()
    {
        string output = RunAtMap("\"Coin\":350", "click " + Garage + "/ArrowRight", "tree " + Garage + "/Title/Name", "tree " + Garage + "/Buy",
            "click " + Garage + "/Buy", "tree Map/UICanvas/WorldMap/m_coinCount", "tree " + Garage + "/Title/Name",
            "click " + Garage + "/ArrowRight", "click " + Garage + "/Buy", "tree Map/UICanvas/WorldMap/m_coinCount", "tree " + Garage + "/Buy");
        Assert.Contains("Name \"Falcon\"", output);
        Assert.Contains("text \"300\"", output);
        // Bought: coins fall by its price; the next car costs more than the 50 left: refused, still for sale.
        Assert.Equal("50", PlayerRun.Shown(output, "m_coinCount"));
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, "m_coinCount \"50\"").Count);
        Assert.Equal("", PlayerRun.Shown(output, "Buy"));
    }

    [Fact]
    public void UpgradeRaisesTheLevelAndTheShownTopSpeed()
    {
        string speed = Garage + "/m_carStatsComponent/m_maxSpeedElement/m_txtInfo";
        string output = RunAtMap("\"Coin\":250", "tree " + Garage + "/Title/Level", "tree " + speed,
            "click " + Garage + "/Upgrade/Button", "tree Map/UICanvas/WorldMap/m_coinCount", "tree " + Garage + "/Title/Level", "tree " + speed);
        Assert.Contains("Level \" Lv1\"", output);
        Assert.Contains("m_txtInfo \"172 km/h\"", output);
        Assert.Equal("150", PlayerRun.Shown(output, "m_coinCount"));
        Assert.Equal(" Lv2", PlayerRun.Shown(output, "Level"));
        Assert.Equal("178 km/h", PlayerRun.Shown(output, "m_txtInfo"));
    }
}
