using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The activities as the Player runs them: the map of a profile past the tutorial opens the daily gift,
// then the news; the activity tabs claim through the server stand-in, which keeps each user's claims.
public class ActivityTests : IDisposable
{
    const string Activity = "Map/UICanvas/Activity_UI_Activity";

    // Each test runs in a process of its own (Isolated), with one server, on a new device.
    public ActivityTests()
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

    // A profile past the tutorials of the map's first steps, with the given extra JSON fields.
    static string Profile(string extra = "")
    {
        return "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,111,112,131,141,142]" + extra + "}";
    }

    // Boots a new device (its own persistent data path) to the map with the profile's extra JSON fields.
    static void BootToMap(string extra = "")
    {
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "activity-test-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.SetInt("CacheVersionCode", 37);
        PlayerPrefs.SetString("user_profile", Profile(extra));
        SceneManager.LoadSceneAsync(Program.FirstScene, LoadSceneMode.Single);
        EngineHost.Run(25);
        Assert.Equal("map", SceneManager.GetActiveScene().name);
    }

    // Opens the activity view from the map's button on the tab of that name.
    static void OpenTab(string name)
    {
        Click("Map/UICanvas/_mainmap/Activity");
        Transform tabs = GameObject.Find(Activity + "/Tabs").transform;
        Click(Enumerable.Range(0, tabs.childCount).Select(i => tabs.GetChild(i).gameObject)
            .First(t => t.activeSelf && t.transform.Find("m_name").GetComponent<Text>().text == name));
    }

    static void Click(string path) { Click(GameObject.Find(path)); }

    static void Click(GameObject go)
    {
        Button button = go.GetComponent<Button>();
        if (button != null) button.onClick.Invoke();
        else go.GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Run(3);
    }

    static string Shown(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    static GameServer.Account Account()
    {
        lock (GameServer.State.Lock) return GameServer.State.Accounts[HAccountManager.Instance.UserId];
    }

    static ActivityData Reload(int templateId)
    {
        ActivityManager.instance.SendGetActivityList();
        EngineHost.Run(1);
        return ActivityManager.instance.GetActivityData(templateId);
    }

    [Fact]
    public void DailyGiftGivesTheDaysRewardOnceADayAndOpensTheNextDayTomorrow()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        OpenTab("Daily gift");
        Click(Activity + "/Panels/DayGift(Clone)/Days/slot0");
        Assert.Equal("200", Shown("Map/UICanvas/_mainmap/m_coinCount"));
        Click(Activity + "/Panels/DayGift(Clone)/Days/slot0");
        Click(Activity + "/Panels/DayGift(Clone)/Days/slot1");
        Assert.Equal("200", Shown("Map/UICanvas/_mainmap/m_coinCount"));
        Assert.Equal(new[] { 3, 2 }, Reload(1).data.Take(2).Select(d => d.status));

        // The next day (the claim a day older) opens day 2 and only day 2.
        lock (GameServer.State.Lock) Account().ClaimsOf(1)[0].time = DateTime.UtcNow.AddDays(-1);
        Assert.Equal(new[] { 3, 1, 2 }, Reload(1).data.Take(3).Select(d => d.status));
    }

    // A day's tasks built without the daily gift's task (its config deleted, or not for this channel): the gift
    // tab opens again after the day's claim.
    [Fact]
    public void DailyGiftTabOpensAgainAfterTheClaimWhenTheDayHasNoGiftTask()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap(",\"DayTaskInitTime\":\"12/31/2099 00:00:00\",\"DayTasks\":[{\"Id\":2002,\"Condition\":\"\",\"CurValue\":0,\"Desc\":\"Finish 3 races\",\"Status\":0,\"AwardId\":1001,\"Order\":2}]");
        OpenTab("Daily gift");
        Click(Activity + "/Panels/DayGift(Clone)/Days/slot0");
        Click(Activity + "/m_closeBtn");
        OpenTab("Daily gift");
        Assert.True(GameObject.Find(Activity + "/Panels/DayGift(Clone)/Days/slot0").activeInHierarchy);
    }

    [Fact]
    public void FreeGiftTabIsClaimedOnce()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        OpenTab("Free gift");
        Click(Activity + "/Panels/FreeGift(Clone)/m_drawBtn");
        Assert.Equal("20", Shown("Map/UICanvas/_mainmap/m_diamondsCount"));
        Assert.Equal(3, Reload(7).status);
        bool again = false;
        ActivityManager.instance.SendGetActivityAward(HDelegateReference.Build(() => again = true), 7);
        EngineHost.Run(1);
        Assert.False(again);
    }

    // The map's start shows the day's gift, and once it is closed the server's news.
    [Fact]
    public void MapOpensTheDailyGiftThenTheServersNews()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        // The server's package pop-up (Seed/shop.json) comes first; the daily gift follows once it is closed.
        Click("Map/UICanvas/UI_CoinPackage/m_closeBtn");
        Assert.Equal("Daily gift", Shown(Activity + "/m_title"));
        Assert.Null(GameObject.Find("Map/UICanvas/NewsPanel"));
        Click(Activity + "/m_closeBtn");
        Assert.Equal("Season start", Shown("Map/UICanvas/NewsPanel/Pages/slot0/m_title"));
        Assert.Equal("Lucky wheel", Shown("Map/UICanvas/NewsPanel/Pages/slot1/m_title"));
    }

    [Fact]
    public void TreasureHuntRollSpendsPointsForAServerPickedSlotAndBuysThePointsItLacks()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap(",\"Diamond\":100,\"Items\":[{\"ID\":40090001,\"Count\":12}]");
        OpenTab("Treasure hunt");
        string panel = Activity + "/Panels/TreasureHunt(Clone)";
        Click(panel + "/m_huntBtn");
        EngineHost.Run(12);
        Assert.Equal("7", Shown(panel + "/m_pointCount"));
        int won = Account().ClaimsOf(4).Single().awardId;
        Assert.Equal(3, Reload(4).data[0].content.Single(c => c.place == won).status);
        Click(panel + "/m_huntBtn");
        Assert.Single(Account().ClaimsOf(4));
        // The second roll costs 10: the buy view offers the 3 points missing, at 2 diamonds each.
        int diamonds = CurrencyManager.Instance.GetDiamond();
        Click("Map/UICanvas/Activity_UI_BuyTreasureHuntPoint/m_buyBtn");
        Assert.Equal(10, ActivityManager.instance.GetTreasureHuntPointCount());
        Assert.Equal(diamonds - 6, CurrencyManager.Instance.GetDiamond());
    }

    [Fact]
    public void TurntableGivesOneFreeSpinThenAsksTheCostAndTheServerStopsAtTheDailyMax()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        OpenTab("Lucky wheel");
        string panel = Activity + "/Panels/TurnTable(Clone)";
        Func<int> wealth = () => CurrencyManager.Instance.GetCoin() + CurrencyManager.Instance.GetDiamond()
            + ItemManager.Instance.GetItemCount(40010001) + ItemManager.Instance.GetItemCount(40020001);
        int before = wealth();
        Click(panel + "/m_button_click");
        EngineHost.Run(12);
        // The prize the server drew shows in the rewards panel and is given when it closes.
        int prize;
        lock (GameServer.State.Lock) prize = (int)((Newtonsoft.Json.Linq.JArray)GameServer.State.Turntables[0]["award"])
            .Single(g => (int)g["goodsId"] == (int)GameServer.State.TurntableWins.Last()["goodsId"])["goodsNum"];
        Click("Map/UICanvas/ItemRewards/m_button_close");
        Assert.Equal(before + prize, wealth());
        Assert.Equal("Spins left today: 2", Shown(panel + "/m_text_times"));
        Assert.Equal("x50", Shown(panel + "/m_text_price"));

        int answers = 0;
        for (int i = 0; i < 3; i++) ActivityManager.instance.SendStartTurntable((ok, down, awards) => answers += ok ? 1 : 100);
        EngineHost.Run(2);
        Assert.Equal(2 + 100, answers);
    }

    // A server that offers the turntable and no other activity: the activity view opens on the wheel.
    [Fact]
    public void TurntableAloneOpensTheActivityViewOnTheWheel()
    {
        if (Isolated.Elsewhere(this)) return;
        lock (GameServer.State.Lock) GameServer.State.Activities.Clear();
        BootToMap();
        Click("Map/UICanvas/_mainmap/Activity");
        Assert.NotNull(GameObject.Find(Activity + "/Panels/TurnTable(Clone)/m_button_click"));
    }

    // Two Player runs, two devices, one server: the first account upgrades its car to the top level in the
    // garage, which posts a broadcast; the second account's map shows it.
    [Fact]
    public void BroadcastPostedByOneAccountShowsOnAnothersMap()
    {
        string ann = PlayerRun.NewDataPath(Profile(",\"Coin\":300,\"CarUpgradeInfo\":[{\"CarId\":10060,\"Level\":2}]"));
        PlayerRun.Run(ann, "wait 30", "click Map/UICanvas/UI_CoinPackage/m_closeBtn", "click " + Activity + "/m_closeBtn", "wait 2",
            "click Map/UICanvas/_mainmap/Garage", "wait 2", "click Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade", "wait 3");
        string bob = PlayerRun.NewDataPath(Profile());
        File.Copy(Path.Combine(ann, "game-server.json"), Path.Combine(bob, "game-server.json"));
        string shown = PlayerRun.Run(bob, "wait 30", "tree Map/UICanvas/Broadcast");
        Assert.Equal("Road Hawk upgraded the 1-star Legend to the top level!", PlayerRun.Shown(shown, "m_text"));
    }

    // The Share tab's share button opens the share panel; the device answers the WeChat share, the game
    // records it in the profile and the tab's reward (30 diamonds) is claimed once.
    [Fact]
    public void ShareTabSharesThroughTheDeviceThenGivesItsRewardOnce()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        OpenTab("Share");
        Click(Activity + "/Panels/Share(Clone)/m_shareBtn");
        Click("Map/UICanvas/ShareSelectPanel/m_button_wechat");
        Assert.Null(GameObject.Find("Map/UICanvas/ShareSelectPanel"));
        Assert.Equal(1, UserProfilePersistence.Instance.UserProfile.share);
        Click(Activity + "/Panels/Share(Clone)/m_drawBtn");
        Assert.Equal("30", Shown("Map/UICanvas/_mainmap/m_diamondsCount"));
        Assert.NotNull(GameObject.Find(Activity + "/Panels/Share(Clone)/m_hasDrawBtn"));
        Assert.Equal(3, Reload(6).status);
    }

    // A profile without the Fury (car 10010; the starter Legend is another car) is offered the Fury package tab
    // beside the other packages; the Royal package is bought with diamonds and gives its car.
    [Fact]
    public void PackageTabsOfferTheFuryAndSellTheRoyalForDiamonds()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap(",\"Diamond\":300");
        Assert.False(CarConfigManager.Instance.HasCar(10010));
        OpenTab("Fury package");
        Assert.Equal("Fury", Shown(Activity + "/Panels/FuryPackage(Clone)/m_carName"));
        OpenTab("Royal package");
        Click(Activity + "/Panels/RoyalPackage(Clone)/m_buyBtn");
        Assert.True(CarConfigManager.Instance.HasCar(10180));
        Assert.Equal(300 - 300 + 100, CurrencyManager.Instance.GetDiamond());
    }

    // The first top-up tab sends the player to the diamond shop; a paid pack of 6 or more opens the
    // tab's reward, which is then claimed.
    [Fact]
    public void FirstTopUpOpensItsRewardAfterAPaidPack()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        OpenTab("First top-up");
        Click(Activity + "/Panels/FirstCharge(Clone)/m_chargeBtn");
        AndroidDevice.PayAnswer = "OK";
        Click("Map/UICanvas/shopCommodity/Scroll/Content/92030009/m_button");
        Assert.Null(GameObject.Find(Activity + "/Panels/FirstCharge(Clone)/m_drawBtn"));
        Click("Map/UICanvas/shopCommodity/Scroll/Content/92030016/m_button");
        Click(Activity + "/Panels/FirstCharge(Clone)/m_drawBtn");
        Assert.Equal(2000 + 100, CurrencyManager.Instance.GetCoin());
        Assert.Equal(3, Reload(2).status);
    }

    // The map's firecracker gives a coin a tap (or, on the code's own chance, an envelope) up to the
    // day's caps: 1000 coins, 3 envelopes; the next day starts again.
    [Fact]
    public void RedEnvelopeGivesCoinsUpToTheDailyCap()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        UserProfile profile = UserProfilePersistence.Instance.UserProfile;
        profile.RedEnvelopeGetCoinCount = 999;
        profile.RedEnvelopeGetCoinTime = profile.RedEnvelopeGetRedEnvelopeTime = HTimeManager.Now;
        profile.RedEnvelopeGetRedEnvelopeCount = 3;
        Click("Map/UICanvas/_mainmap/RedEnvelope/m_button");
        Assert.Equal("101", Shown("Map/UICanvas/_mainmap/m_coinCount"));
        Assert.True(RedEnvelopeManager.Instance.IsGotCoinMax());
        Click("Map/UICanvas/_mainmap/RedEnvelope/m_button");
        Assert.Equal("101", Shown("Map/UICanvas/_mainmap/m_coinCount"));

        profile.RedEnvelopeGetCoinTime = HTimeManager.Now.AddDays(-1);
        Assert.False(RedEnvelopeManager.Instance.IsGotCoinMax());
    }

    // The timed gift: the play time counted since login (and kept from the last session) opens the
    // first gift of the day after its CD; a collected gift starts the next one's CD from zero.
    [Fact]
    public void RandomGiftOpensAfterItsPlayTimeAndCollectingStartsTheNextOne()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap();
        UserProfile profile = UserProfilePersistence.Instance.UserProfile;
        profile.RandomGiftStartCDTime = HTimeManager.Now.AddSeconds(-500);
        profile.RandomGiftEndCDTime = profile.RandomGiftStartCDTime.AddSeconds(250);
        profile.RandomGiftCDCount = 0;
        RandomGiftManager.Instance.LoginInitRandomGiftTime();
        Assert.Null(RandomGiftManager.Instance.GetCurrentGift());
        profile.RandomGiftStartCDTime = profile.RandomGiftStartCDTime.AddSeconds(-60);
        Assert.Equal(10001, RandomGiftManager.Instance.GetCurrentGift().Id);

        RandomGiftManager.Instance.CollectRandomGift(10001);
        Assert.Null(RandomGiftManager.Instance.GetCurrentGift());
        profile.RandomGiftStartCDTime = profile.RandomGiftStartCDTime.AddSeconds(-601);
        Assert.Equal(10002, RandomGiftManager.Instance.GetCurrentGift().Id);
    }

    // A due timed gift rides the track of a career race; driving into it keeps it for the results and
    // restarts its CD; a collected gift is not on the track again.
    [Fact]
    public void DueRandomGiftIsOnTheRaceTrackAndCollectedOnTheWay()
    {
        if (Isolated.Elsewhere(this)) return;
        BootToMap(",\"InputType\":2,\"Coin\":300");
        UserProfile profile = UserProfilePersistence.Instance.UserProfile;
        profile.CompleteTutorials.AddRange(new[] { HTutorialType.BuyCar, HTutorialType.BuyCar_2 });
        profile.RandomGiftStartCDTime = HTimeManager.Now.AddSeconds(-400);
        StaticData.RaceType = RaceType.Normal;
        StaticData.Race = GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.race.Race>("san_francisco_01");
        StaticData.CarId = "legend";
        UserProfilePersistence.Instance.SetLastChosenCar("legend");
        RRMap.Instance.WorldMap.OnRaceClick();
        EngineHost.Run(10);
        Assert.Contains(RRApplication.Instance.RaceDataManager.Data.PropData, p => p.Prefab != null && p.Prefab.name == "gift_fu_coin");
        // The car steers from its start lane to the middle of the road, where the gift comes up, and drives into it.
        GameManager game = RRApplication.Instance.Game;
        EngineHost.HoldKey(KeyCode.LeftArrow);
        EngineHost.Run(1);
        EngineHost.ReleaseKey(KeyCode.LeftArrow);
        for (int i = 0; i < 400 && profile.RandomGiftId == 0 && !game.HasGameFinished; i++) EngineHost.Run(0.5f);
        Assert.Equal(10001, profile.RandomGiftId);
        Assert.Null(RandomGiftManager.Instance.GetCurrentGift());
        // Picked up once: the next laps don't bring it again, and the race ends holding it.
        while (!game.HasGameFinished) EngineHost.Run(1);
        Assert.Equal(10001, game.GotGift.Id);
        // The results offer it for 200 coins; opened, it gives the award its list shows (rolled once).
        EngineHost.Run(20);
        Click("IngameUI/ResultsAndRewards/Results/Next");
        EngineHost.Run(5);
        int shown = int.Parse(GameObject.Find("IngameUI/ResultsAndRewards/Rewards").transform.Find("m_giftParent/awardList/Award/Text").GetComponent<Text>().text);
        int coins = CurrencyManager.Instance.GetCoin();
        Click("IngameUI/UI_IOSRandomGift/m_coinBtn");
        EngineHost.Run(5);
        Assert.Equal(coins - 200 + shown, CurrencyManager.Instance.GetCoin());
        Assert.Null(game.GotGift);
    }
}
