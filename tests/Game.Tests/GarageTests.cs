using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The garage and the car economy, through the Player's map scene as the player meets them, each test in a
// process of its own (Isolated).
public class GarageTests : IDisposable
{
    const string Garage = "Map/UICanvas/_mainmap/select_car";

    // Boots with a profile past the tutorials (the buy-car and upgrade steps too) and runs to the map.
    static void StartAtMap(string profile)
    {
        Isolated.StartAtMap("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,131,141,142]," + profile + "}");
    }

    public void Dispose()
    {
        if (!Isolated.InChild) return;
        GameServer.Stop();
        EngineHost.Reset();
    }

    // As the Player clicks: an exception of a handler is logged and the game goes on, as in Unity.
    static void Click(string path)
    {
        var go = GameObject.Find(path);
        try
        {
            if (go.GetComponent<Button>() is Button button) button.onClick.Invoke();
            else go.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(null);
        }
        catch (NotImplementedException e) { Console.WriteLine(e); }
        EngineHost.Run(5);
    }

    static string Shown(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void SecondCarIsBoughtWithCoinsAndTheNextOneRefusedWithTooFew()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"Coin\":350");
        Click("Map/UICanvas/_mainmap/Garage");
        Click(Garage + "/ArrowRight");
        Assert.Equal("Falcon", Shown(Garage + "/Title/Name"));
        Assert.Equal("300", Shown(Garage + "/Buy/imagePanel/image/text"));

        Click(Garage + "/Buy");
        Assert.True(CarConfigManager.Instance.HasCar(10020));
        Assert.Equal(50, CurrencyManager.Instance.GetCoin());
        Assert.Equal("50", Shown("Map/UICanvas/_mainmap/m_coinCount"));
        Assert.Equal("falcon", UserProfilePersistence.Instance.GetLastChosenCar());
        Assert.False(GameObject.Find(Garage + "/Buy") != null);

        Click(Garage + "/ArrowRight");
        Click(Garage + "/Buy");
        Assert.False(CarConfigManager.Instance.HasCar(10120));
        Assert.Equal(50, CurrencyManager.Instance.GetCoin());
    }

    [Fact]
    public void UpgradeRaisesTheLevelAndTheShownTopSpeed()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"Coin\":250");
        Click("Map/UICanvas/_mainmap/Garage");
        string speed = Garage + "/m_carStatsComponent/m_maxSpeedElement/m_txtInfo";
        Assert.Equal(" Lv1", Shown(Garage + "/Title/Level"));
        Assert.Equal("172 km/h", Shown(speed));

        Click(Garage + "/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade");
        Assert.Equal(2, CarUpgradeManager.Instance.GetPlayerCarLevel("legend"));
        Assert.Equal(150, CurrencyManager.Instance.GetCoin());
        Assert.Equal(" Lv2", Shown(Garage + "/Title/Level"));
        Assert.Equal("178 km/h", Shown(speed));

        // The max upgrade has a money price, asked of the device's Pay: unpaid, the level stays; paid, it is the top.
        Click(Garage + "/MaxUpgrade/Button");
        Assert.Equal(2, CarUpgradeManager.Instance.GetPlayerCarLevel("legend"));
        AndroidDevice.PayAnswer = "OK";
        Click(Garage + "/MaxUpgrade/Button");
        Assert.Equal(CarUpgradeManager.Instance.GetUpgradeConfig("legend", 1).MaxLevel, CarUpgradeManager.Instance.GetPlayerCarLevel("legend"));
    }

    // From the map through the race selection and the garage to the race shop, as the player goes.
    static void ToRaceShop()
    {
        Click("Map/UICanvas/_mainmap/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races");
        Click("Map/UICanvas/_mainmap/select_track/Next");
        Click(Garage + "/Next");
    }

    [Fact]
    public void RaceShopNitroIsBoughtWithCoinsAndTakenIntoTheRace()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"Coin\":150");
        // The shop's gift video takes the place of one slot's buy button at random: this seed gives it to another.
        UnityEngine.Random.seed = 4;
        ToRaceShop();
        Assert.Equal("One nitro", Shown("Map/UICanvas/_mainmap/RaceShop/Slots/slot0/m_text_desc"));
        Click("Map/UICanvas/_mainmap/RaceShop/Slots/slot0/m_button");
        Assert.Equal(50, CurrencyManager.Instance.GetCoin());
        Assert.Equal("1", Shown("Map/UICanvas/_mainmap/RaceShop/Slots/slot0/Count/Text"));

        Click("Map/UICanvas/_mainmap/RaceShop/m_button_normal_race");
        EngineHost.Run(10);
        Assert.Equal("san_francisco_01", SceneManager.GetActiveScene().name);
        PlayerCar car = RRApplication.Instance.Game.PlayerCar;
        Assert.Equal(1, car.TakeItemNitro);
        Assert.Equal(1, car.PropertyManager.RemainingNitroUses);

        // Used in the race (the HUD's nitro button), it lifts the speed past the car's top speed for its time.
        EngineHost.HoldKey(KeyCode.UpArrow);
        EngineHost.Run(20);
        float top = car.PropertyManager.GetCarMaxSpeedKPH();
        GameObject.Find("IngameUI/HUD/Nitro").GetComponent<Button>().onClick.Invoke();
        EngineHost.Run(2f);
        Assert.True(car.IsNitroOn && car.CurrentSpeedKPH > top);
        Assert.Equal(0, car.PropertyManager.RemainingNitroUses);
    }

    [Fact]
    public void WithNoStrengthTheAddStrengthPanelOpensInsteadOfTheRaceAndARaceSpendsOne()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"Strength\":0");
        ToRaceShop();
        Click("Map/UICanvas/_mainmap/RaceShop/m_button_normal_race");
        Assert.Equal("map", SceneManager.GetActiveScene().name);
        Click("Map/UICanvas/add_strength/m_button_vedio");
        Assert.Null(GameObject.Find("Map/UICanvas/add_strength"));
        Assert.Equal(5, CurrencyManager.Instance.GetStrength().Strength);

        Click("Map/UICanvas/_mainmap/RaceShop/m_button_normal_race");
        Assert.Equal("san_francisco_01", SceneManager.GetActiveScene().name);
        Assert.Equal(4, CurrencyManager.Instance.GetStrength().Strength);
    }

    // Below the cap a point comes back every Strength_Intervals_Seconds (300) and the part of an interval
    // already waited is kept; at the cap (5) the clock restarts and nothing more is added.
    [Fact]
    public void StrengthRegrowsByWholeIntervalsUpToTheCap()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"Strength\":1");
        UserProfile profile = UserProfilePersistence.Instance.UserProfile;
        DateTime now = HTimeManager.instance.now;
        profile.LastIntTimeOfStrength = now.AddSeconds(-700);
        StrengthAndIntervalSeconds strength = CurrencyManager.Instance.GetStrength();
        Assert.Equal(3, strength.Strength);
        Assert.InRange(strength.StrengthRiseSeconds, 199, 200);

        profile.LastIntTimeOfStrength = HTimeManager.instance.now.AddSeconds(-3000);
        Assert.Equal((5, 0), (CurrencyManager.Instance.GetStrength().Strength, CurrencyManager.Instance.GetStrength().StrengthRiseSeconds));
        CurrencyManager.Instance.AddStrength(2);
        Assert.Equal(7, CurrencyManager.Instance.GetStrength().Strength);
    }

    // A car is paid once: buying an owned car takes nothing, and a second copy given as a reward turns into
    // its price.
    [Fact]
    public void CarIsPaidOnceAndASecondCopyTurnsIntoItsPrice()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"Coin\":400,\"Diamond\":70");
        CarConfigManager.Instance.BuyCar("jewel", true);
        Assert.Equal((400, 10), (CurrencyManager.Instance.GetCoin(), CurrencyManager.Instance.GetDiamond()));
        CarConfigManager.Instance.BuyCar("jewel", true);
        Assert.Equal(10, CurrencyManager.Instance.GetDiamond());

        ItemManager.Instance.AddItems(new FreeGiftResource { cars = new[] { new FreeGiftItem { id = 10030, num = 1 } } });
        Assert.Equal(70, CurrencyManager.Instance.GetDiamond());
        Assert.Single(UserProfilePersistence.Instance.UserProfile.Cars.FindAll(c => c.BaseGameItemId == "jewel"));
    }

    [Fact]
    public void TrialCarOfferedBeforeTheRaceIsDrivenAtItsTopLevel()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"trial_car_san_francisco_02\":2");
        StaticData.RaceType = RaceType.Normal;
        StaticData.Race = GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.race.Race>("san_francisco_03");
        UserProfilePersistence.Instance.SetLastChosenCar("legend");
        RRMap.Instance.WorldMap.OnRaceClick();
        EngineHost.Run(1);
        Assert.Equal("Royal", Shown("Map/UICanvas/UI_TrailCar/m_text_car_name"));

        Click("Map/UICanvas/UI_TrailCar/m_trailBtn");
        EngineHost.Run(10);
        Assert.Equal("san_francisco_03", SceneManager.GetActiveScene().name);
        Assert.True(StaticData.IsTrialCar);
        PlayerCar car = RRApplication.Instance.Game.PlayerCar;
        Assert.Equal("royal", car.PropertyManager.CarModel.ItemId);
        Assert.Equal(5, car.PropertyManager.CarLevel);
        Assert.Equal(240f + 12f, car.PropertyManager.GetCarMaxSpeedKPH());
        Assert.False(CarConfigManager.Instance.HasCar(10180));
    }

    // Out of fuel in the race, the relive package holds the race, then the panel offers fuel for diamonds and a video; the watched
    // video refuels (watch_fuel_count 3 x fuel_unit 10) and the server counts the watch.
    [Fact]
    public void OutOfFuelHoldsTheRaceUnderTheOffersAndAWatchedVideoRefuels()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"Diamond\":0,\"InputType\":2");
        ToRaceShop();
        Click("Map/UICanvas/_mainmap/RaceShop/m_button_normal_race");
        EngineHost.Run(15);
        CarFuelTank tank = RRApplication.Instance.Game.PlayerCar.FuelTank;
        while (tank.CurrentTotalFuelLevel > 0) tank.LoseCarCollisionFuel();
        EngineHost.Run(1);
        // The server's relive package (its popup place 14) is offered first and holds the race; closed, the panel follows.
        float raceTime = RRApplication.Instance.Game.PlayerCar.LapTimes.CurrentTime;
        EngineHost.Run(10);
        Assert.Equal(raceTime, RRApplication.Instance.Game.PlayerCar.LapTimes.CurrentTime);
        Assert.False(RRApplication.Instance.Game.HasGameFinished);
        Click("IngameUI/UI_InGameRelivePackage/m_closeBtn");
        Assert.NotNull(GameObject.Find("IngameUI/OutOfFuel/_view"));
        Assert.NotNull(GameObject.Find("IngameUI/OutOfFuel/_view/Watch"));

        Click("IngameUI/OutOfFuel/_view/Watch");
        Assert.InRange(tank.FuelLevelNumber, 1f, 30f);
        Assert.Null(GameObject.Find("IngameUI/OutOfFuel/_view"));
        GameServer.Account account;
        lock (GameServer.State.Lock) account = GameServer.State.Accounts.Values.Single();
        Assert.Equal(1, account.VideoWatches.Values.Single()[(int)VideoIdentifier.Revive_NormalGame]);
    }

    // A career race that stops on an empty tank, the offers declined, ends unfinished: no results screen, prize or record; the
    // HUD's race-over view retries it.
    [Fact]
    public void EmptyTankEndsTheCareerRaceUnfinishedAndItsRetryStartsItAgain()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"InputType\":2");
        ToRaceShop();
        Click("Map/UICanvas/_mainmap/RaceShop/m_button_normal_race");
        EngineHost.Run(15);
        int coins = CurrencyManager.Instance.GetCoin();
        GameManager game = RRApplication.Instance.Game;
        while (game.PlayerCar.FuelTank.CurrentTotalFuelLevel > 0) game.PlayerCar.FuelTank.LoseCarCollisionFuel();
        EngineHost.Run(1);
        Click("IngameUI/UI_InGameRelivePackage/m_closeBtn");
        Click("IngameUI/OutOfFuel/_view/Close");
        EngineHost.Run(20);

        Assert.True(game.HasGameFinished);
        Assert.Null(GameObject.Find("IngameUI/ResultsAndRewards"));
        Assert.Equal(coins, CurrencyManager.Instance.GetCoin());
        var race = com.branevia.platform.PlayerItemContainer.Instance.GetPlayerItemByTypeId<com.branevia.retroracers.model.item.player.race.PlayerRace>("san_francisco_01");
        Assert.True(race == null || (race.BestPosition == 0 && race.BestTime == 0), "no place or best time kept");

        Click("IngameUI/HUD/RaceOver/Retry");
        if (GameObject.Find("IngameUI/UI_TrailCar") != null) Click("IngameUI/UI_TrailCar/m_trailBtn");
        EngineHost.Run(15);
        Assert.NotSame(game, RRApplication.Instance.Game);
        Assert.True(RRApplication.Instance.Game.HasGameStarted && !RRApplication.Instance.Game.HasGameFinished);
    }

    // The pickup buffs on the player's view, in an endless run: the top speed rises by the buff's speed for
    // its time, the car is invincible for its time, the magnet draws what is within its distance, and the
    // super nitro ends with its buff.
    [Fact]
    public void PickupBuffsActOnTheCarForTheirTime()
    {
        if (Isolated.Elsewhere(this)) return;
        StartAtMap("\"InputType\":2");
        UserProfilePersistence.Instance.UserProfile.CompleteTutorials.AddRange(new[] { HTutorialType.Endless_Control, HTutorialType.Endless_Buy, HTutorialType.Endless_PropCar_Coming, HTutorialType.Endless_PropCar_Trace, HTutorialType.Endless_PropCar_Coin });
        RRMap.Instance.WorldMap.OnShowEndlessGarage();
        EngineHost.Run(1);
        RRMap.Instance.WorldMap.OnRaceClick();
        EngineHost.Run(20);
        PlayerCar car = RRApplication.Instance.Game.PlayerCar;
        float top = car.PropertyManager.GetCarMaxSpeedKPH();
        car.PlayerView.ModifyMaxSpeedBuff.Init(5f, 30f);
        car.PlayerView.InvincibleBuff.Init(5f);
        car.PlayerView.MagnetBuff.Init(5f, 50f);
        car.DoSuperNitro();
        car.PlayerView.gameObject.AddComponent<NitroBuff>().Init(5f);
        var near = new GameObject("near").transform;
        near.position = car.PlayerView.CarTransform.position + new Vector3(0f, 0f, 40f);
        Assert.Equal(top + 30f, car.PropertyManager.GetCarMaxSpeedKPH());
        Assert.True(car.IsInvincible && car.IsSuperNitroOn);
        Assert.True(car.PlayerView.MagnetBuff.IsInMagnetScope(near));
        near.position += new Vector3(0f, 0f, 20f);
        Assert.False(car.PlayerView.MagnetBuff.IsInMagnetScope(near));

        EngineHost.Run(6);
        Assert.Equal(top, car.PropertyManager.GetCarMaxSpeedKPH());
        Assert.False(car.IsInvincible || car.IsSuperNitroOn || car.PlayerView.MagnetBuff.isActive);
    }
}
