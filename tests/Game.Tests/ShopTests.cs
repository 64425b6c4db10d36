using Xunit;

// The shop as the Player shows it, for a saved profile past the tutorial.
public class ShopTests
{
    static string Profile(int coin, int diamond)
    {
        return "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Coin\":" + coin + ",\"Diamond\":" + diamond + "}";
    }

    // 20 coins for 1 diamond (CommodityConfig 92020017); with no diamond left the same slot opens the diamond shop.
    [Fact]
    public void ShopBuysCoinsWithDiamondsAndOpensTheDiamondShopWhenShort()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(Profile(100, 1)), "wait 30", "click Map/UICanvas/WorldMap/CoinShop", "wait 1",
            "click Map/UICanvas/shopCommodity/Scroll/Content/92020017/m_button", "wait 2", "tree Map/UICanvas/WorldMap/m_coinCount",
            "tree Map/UICanvas/WorldMap/m_diamondsCount", "click Map/UICanvas/shopCommodity/Scroll/Content/92020017/m_button", "wait 2",
            "tree Map/UICanvas/shopCommodity", "tree Map/UICanvas/WorldMap/m_coinCount");
        Assert.Equal("0", PlayerRun.Shown(output, "m_diamondsCount"));
        Assert.Equal("120", PlayerRun.Shown(output, "m_coinCount"));
        Assert.NotNull(PlayerRun.Shown(output, "92030009"));
        Assert.Null(PlayerRun.Shown(output, "92020017"));
    }

    // 200 coins for money (92020018): the device's Pay is asked and answers unpaid, so nothing is given.
    [Fact]
    public void MoneyItemAsksTheDeviceAndGivesNothingUnpaid()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(Profile(100, 0)), "wait 30", "click Map/UICanvas/WorldMap/CoinShop", "wait 1",
            "click Map/UICanvas/shopCommodity/Scroll/Content/92020018/m_button", "wait 2", "tree Map/UICanvas/WorldMap/m_coinCount");
        Assert.Contains("[Device] Pay ", output);
        Assert.Contains("\"cancelBuy\"", output);
        Assert.Equal("100", PlayerRun.Shown(output, "m_coinCount"));
    }
}
