using System;
using UnityEngine;
using Xunit;

// The shop as the Player shows it, for a saved profile past the tutorial.
public class ShopTests
{
    static string Profile(int coin, int diamond)
    {
        return "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Coin\":" + coin + ",\"Diamond\":" + diamond + "}";
    }

    // 20 coins for 1 diamond (CommodityConfig 92020017); with no diamond left the same slot opens the diamond shop
    // (its diamond packs only).
    [Fact]
    public void ShopBuysCoinsWithDiamondsAndOpensTheDiamondShopWhenShort()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(Profile(100, 1)), "wait 30", "click Map/UICanvas/_mainmap/CoinShop", "wait 1",
            "click Map/UICanvas/shopCommodity/Scroll/Content/92020017/m_button", "wait 2", "tree Map/UICanvas/_mainmap/m_coinCount",
            "tree Map/UICanvas/_mainmap/m_diamondsCount", "click Map/UICanvas/shopCommodity/Scroll/Content/92020017/m_button", "wait 2",
            "tree Map/UICanvas/shopCommodity", "tree Map/UICanvas/_mainmap/m_coinCount");
        Assert.Equal("0", PlayerRun.Shown(output, "m_diamondsCount"));
        Assert.Equal("120", PlayerRun.Shown(output, "m_coinCount"));
        Assert.NotNull(PlayerRun.Shown(output, "92030009"));
        Assert.Null(PlayerRun.Shown(output, "92020017"));
        Assert.DoesNotContain("Exception", output);
    }

    // 200 coins for money (92020018): the device's Pay is asked and answers unpaid, so nothing is given.
    [Fact]
    public void MoneyItemAsksTheDeviceAndGivesNothingUnpaid()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(Profile(100, 0)), "wait 30", "click Map/UICanvas/_mainmap/CoinShop", "wait 1",
            "click Map/UICanvas/shopCommodity/Scroll/Content/92020018/m_button", "wait 2", "tree Map/UICanvas/_mainmap/m_coinCount");
        Assert.Contains("[Device] Pay ", output);
        Assert.Contains("\"cancelBuy\"", output);
        Assert.Equal("100", PlayerRun.Shown(output, "m_coinCount"));
    }
}

public class PackageTests
{
    const string Profile = "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Coin\":100,\"Diamond\":60";

    // The server offers a coin package pop-up on the map (Seed/shop.json), priced at 1280 coins for 50 diamonds (92020032).
    [Fact]
    public void CoinPackagePopupOnTheMapIsBoughtWithDiamonds()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(Profile + "}"), "wait 30", "tree Map/UICanvas/UI_CoinPackage",
            "click Map/UICanvas/UI_CoinPackage/m_buyBtn", "wait 2", "tree Map/UICanvas/_mainmap/m_coinCount", "tree Map/UICanvas/_mainmap/m_diamondsCount");
        Assert.Equal("1280 coins for 50 diamonds", PlayerRun.Shown(output, "m_buyText"));
        Assert.Equal(("1380", "10"), (PlayerRun.Shown(output, "m_coinCount"), PlayerRun.Shown(output, "m_diamondsCount")));
    }

    // With 10 of the 50 diamonds the urgent top-up offers the smallest diamond pack covering the 40 missing
    // (70 diamonds, 92030010); taking it asks the device's Pay, unpaid: nothing changes.
    [Fact]
    public void PackagePriceAboveThePurseOffersATopUpThatStaysUnpaid()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath(Profile.Replace("\"Diamond\":60", "\"Diamond\":10") + "}"), "wait 30",
            "click Map/UICanvas/UI_CoinPackage/m_buyBtn", "wait 2", "click Map/UICanvas/urgentCommodity/m_button_yes", "wait 2",
            "tree Map/UICanvas/_mainmap/m_coinCount", "tree Map/UICanvas/_mainmap/m_diamondsCount");
        Assert.Matches("\\[Device\\] Pay \"\\d+\", \"92030010\"", output);
        Assert.Equal(("100", "10"), (PlayerRun.Shown(output, "m_coinCount"), PlayerRun.Shown(output, "m_diamondsCount")));
    }

    // The pop-up is shown PopupNum (1) times a day: the profile's PackageOpenList counts today's showings, and
    // a count from an earlier day no longer holds it back.
    [Fact]
    public void PackagePopupCountResetsOnANewDay()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string Shown(long lastOpen)
        {
            string opened = ",\"PackageOpenList\":[{\"GiftType\":\"coin\",\"PopupPlace\":1,\"PopupType\":1,\"PopupNum\":1,\"lastOpenTime\":" + lastOpen + "}]}";
            return PlayerRun.Shown(PlayerRun.Run(PlayerRun.NewDataPath(Profile + opened), "wait 30", "tree Map/UICanvas/UI_CoinPackage"), "m_buyText");
        }
        Assert.Null(Shown(now));
        Assert.NotNull(Shown(now - 2 * 86400));
    }
}

public class MembershipTests
{
    // A profile holding a month card (expiring in 10 days, last drawn yesterday) claims the card's daily
    // diamonds (switch month_card_day_diamond) in the VIP panel once: then the claim button is gone.
    [Fact]
    public void MonthCardDailyDiamondsAreClaimedOnceADay()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string data = PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Diamond\":60,\"MonthCardExpireTime\":"
            + (now + 10 * 86400) + ",\"MonthCardDrawTime\":" + (now - 86400) + "}");
        string output = PlayerRun.Run(data, "wait 30", "click Map/UICanvas/_mainmap/m_vip_btn", "wait 2", "click Map/UICanvas/UI_Vip/m_drawMonthCardBtn",
            "wait 2", "click Map/UICanvas/UI_Vip/m_drawMonthCardBtn", "wait 2", "tree Map/UICanvas/UI_Vip", "tree Map/UICanvas/_mainmap/m_diamondsCount");
        Assert.Equal("70", PlayerRun.Shown(output, "m_diamondsCount"));
        Assert.Contains("[Player] no active object at Map/UICanvas/UI_Vip/m_drawMonthCardBtn", output);
        Assert.NotNull(PlayerRun.Shown(output, "m_drawedMonthCardBtn"));
    }
}

public class RedeemTests
{
    // The device's redeem view holds no code, so the code typed is refused: the game shows its redeem failure
    // and gives nothing.
    [Fact]
    public void RedeemCodeTheDeviceDoesNotHoldIsRefused()
    {
        string output = PlayerRun.Run(PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Diamond\":60}"),
            "wait 30", "click Map/UICanvas/_mainmap/m_ui_tween_optionMenu/Options", "click Map/UICanvas/Options/m_redeemButton", "wait 1", "tree Map/UICanvas/UI_HintPanel(Clone)", "tree Map/UICanvas/_mainmap/m_diamondsCount");
        Assert.Contains("[Device] ShowRedeemView", output);
        Assert.Equal(TextLocalization.Localize("redeem_fail"), PlayerRun.Shown(output, "_content"));
        Assert.Equal("60", PlayerRun.Shown(output, "m_diamondsCount"));
    }
}

// The car packages: a server pop-up of type "cg" offers the Royal package (89010007: 300 diamonds for the car
// royal and 100 diamonds); buying it gives the car once and closes the panel after the rewards.
public class FirstPackageTests : IDisposable
{
    public FirstPackageTests()
    {
        if (!Isolated.InChild) return;
        EngineHost.Reset();
        Program.StartServer();
        Scenes.RegisterAll();
    }

    public void Dispose()
    {
        if (!Isolated.InChild) return;
        GameServer.Stop();
        EngineHost.Reset();
    }

    [Fact]
    public void RoyalPackagePopupIsBoughtWithDiamondsAndGivesItsCar()
    {
        if (Isolated.Elsewhere(this)) return;
        lock (GameServer.State.Lock)
            GameServer.State.Popups.Add(Newtonsoft.Json.Linq.JObject.Parse("{\"GiftType\":\"cg\",\"PopupPlace\":1,\"PopupType\":1,\"PopupOrder\":0,\"PopupNum\":1}"));
        EngineHost.PersistentDataPath = PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Diamond\":400}");
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(Program.FirstScene, UnityEngine.SceneManagement.LoadSceneMode.Single);
        EngineHost.Run(30);
        Assert.False(CarConfigManager.Instance.HasCar(10180));
        Click("Map/UICanvas/UI_FirstPackage/m_carGroup/FirstPackageroyal(Clone)/m_buyBtn");
        Click("Map/UICanvas/ShareGetCarPanel/m_button_yes");
        Click("Map/UICanvas/ItemRewards/m_button_close");
        Assert.True(CarConfigManager.Instance.HasCar(10180));
        Assert.Equal(200, (int)UserProfilePersistence.Instance.UserProfile.Diamond);
        Assert.Null(GameObject.Find("Map/UICanvas/UI_FirstPackage"));
    }

    static void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        UnityEngine.UI.Button button = go.GetComponent<UnityEngine.UI.Button>();
        if (button != null) button.onClick.Invoke();
        else go.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        EngineHost.Run(3);
    }
}
